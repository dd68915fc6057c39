using UnityEngine;

/// <summary>
/// Root of the game's content, loaded from the DLC asset bundle or set in the scene: the app's
/// prefabs and the builder data.
/// </summary>
[CreateAssetMenu(fileName = "MainDlcAsset", menuName = "MainDlcAsset", order = 0)]
public class MainDlcAsset : ScriptableObject
{
	public MainAppAsset mainAppAsset;
	public BuilderAsset builderAsset;
	public AudioManager audioManagerPrefab;
	public LoadingScreen loadingScreenPrefab;
	public Storyboard storyboard;
}
