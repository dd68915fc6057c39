/*
 * Loads a town map and then initializes the game systems that depend on it. LoadMap creates the
 * town map once and reuses it on later loads. It validates the save database, loads storage, the
 * map and its saved buildings, and waits for BuildingManager to finish before loading quests,
 * characters and heroes. AfterLoad then records exploration and tutorial statistics for the
 * current map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : ManagerBase
{
	public TownMap townMapPrefab;

	[System.NonSerialized]
	public int currentExplorationId;

	public BuilderAsset builderAsset
	{
		get
		{
			return MainGameObject.Instance.mainDlcAsset.builderAsset;
		}
	}

	public static LevelManager Instance
	{
		get
		{
			// Returns null while no GameplayManager exists, so callers must check before use.
			if (GameplayManager.Instance == null)
			{
				return null;
			}
			return GameplayManager.Instance.levelManager;
		}
	}

	public TownMap townMap { get; set; }

	public string CurrentMapId { get; set; }

	public IEnumerator LoadMap(string mapId)
	{
		if (townMap == null)
		{
			townMap = Object.Instantiate(townMapPrefab);
			townMap.transform.localPosition = Vector3.zero;
			townMap.transform.localRotation = Quaternion.identity;
			townMap.transform.localScale = Vector3.one;
		}
		if (NWPDDNA.Instance && MainGameObject.Instance.isNewPlayer)
		{
			NWPDDNA.Instance.SendNewPlayerEvent();
		}
		SerializationManager.Instance.UseOriginalDB = false;
		SerializationManager.Instance.ValidateDatabaseVersion();
		CurrentMapId = mapId;
		StorageManager.Instance.LoadStorageItems();
		townMap.LoadMap(mapId);
		townMap.transform.localEulerAngles = Vector3.zero;
		List<BuildingInfo> infoList = SerializationManager.Instance.LoadBuildings(mapId);
		// Quests and characters are set up only after building loading completes, since the
		// coroutine waits here.
		yield return StartCoroutine(BuildingManager.Instance.OnLoad(infoList));
		QuestManager.Instance.OnLoadMap();
		CharacterManager.Instance.OnAfterLoad();
		CharacterManager.Instance.LoadHeroes();
		AfterLoad();
	}

	public void AfterLoad()
	{
		// The exploration id is the number of exploreStart events recorded for this map.
		currentExplorationId = Statistics.GetEventsCount(Statistics.EventOpType.exploreStart, -1.0, -1.0, CurrentMapId);
		// Generic event 48 is sent only when no tutorialStart event exists for the map.
		if (Statistics.GetEventsCount(Statistics.EventOpType.tutorialStart, 0.0, -1.0, Instance.CurrentMapId) <= 0)
		{
			Statistics.OnEventGeneric(48);
		}
	}
}
