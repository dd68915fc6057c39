/*
 * Editor-created asset holding prefab references for managers, HUD, building menu, windows,
 * message boxes, tutorial widget and in-game info.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[CreateAssetMenu(fileName = "MainAppAsset", menuName = "MainAppAsset", order = 0)]
public class MainAppAsset : ScriptableObject
{
	public GameObject managersPrefab;
	public MainHud hudPrefab;
	public Gfx2DRect buildingMenuPrefab;
	public Gfx2DRect windowPrefab;
	public Gfx2DRect messageBoxPrefab;
	public Gfx2DRect minigameMessageBoxPrefab;
	public Gfx2DRect tutorialWidget;
	public IngameInfoSystem ingameInfoPrefab;
	
}
