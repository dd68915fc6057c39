/*
 * Links a building to tutorial items. It registers the building with TutorialManager after load
 * and on accept, and spawns tutorial objects on the accept, finish and unlock events.
 * LaunchTutorial is the one spawn path, and it guards against duplicates in two ways: by item id
 * in this building's own list, and by asset id in the manager's tutorialList. Lock status compares
 * the player's level with a required level, and subclasses override how that level is found.
 */
using PlayerData = GameplaySaveData.PlayerData;
using System.Collections.Generic;
using System;
using UnityEngine;

public class BuildingComponent_Tutorial : BuildingComponent
{
	/// <summary>
	/// Items this building has spawned; LaunchTutorial searches it by itemId, so each item spawns
	/// at most once per building instance.
	/// </summary>
	public List<TutorialItem> InstantiatedTutorialsList = new List<TutorialItem>();
	/// <summary>
	/// Only written by OnLevelUp, from GetLockStatus.
	/// </summary>
	public LockStatus lockStatus;
	public enum LockStatus
	{
		LOCKED,
		UNLOCKED,
	}

	public BuildingComponentAsset_Tutorial buildingComponentAsset_Tutorial { get { return asset as BuildingComponentAsset_Tutorial; } }

	public string GetTutorialId() {
		return buildingComponentAsset_Tutorial.tutorialBuildingId.Value;
	}

	public override void AfterLoad ()
	{
		TutorialManager.Instance.RegisterBuilding(this);
	}

	public override void OnAccept(TownMap townMap)
	{
		TutorialManager.Instance.RegisterBuilding(this);
		LaunchTutorial(buildingComponentAsset_Tutorial.GetTutorialItem(BuildingComponentEvent.ON_ACCEPT));
	}

	public override void OnFinishBuilding ()
	{
		base.OnFinishBuilding();
		LaunchTutorial(GetTutorialItem(BuildingComponentEvent.ON_FINISH));
	}

	public void LaunchTutorial(TutorialItemHelper tutorialItemObject) {
		// Spawns only if the helper and manager exist, this building hasn't spawned the same item
		// id, and the manager holds no entry with the asset's id.
		if (
			tutorialItemObject != null &&
			TutorialManager.Instance != null &&
			InstantiatedTutorialsList.Find(x => x.itemId == tutorialItemObject.turorialItemId) == null &&
			TutorialManager.Instance.tutorialList.Find(x => x.id == tutorialItemObject.asset.id.Value) == null
		) {			
			
			GameObject spawnedTutorialObj = UnityEngine.Object.Instantiate(TutorialManager.Instance.TutorialTemplate.gameObject);
			TutorialItem tutorialScriptFromObj = spawnedTutorialObj.GetComponent<TutorialItem>();
			tutorialScriptFromObj.itemId = tutorialItemObject.turorialItemId;
			tutorialScriptFromObj.apartOfAsset = tutorialItemObject.asset.id;
			tutorialScriptFromObj.tutorialAsset = tutorialItemObject.asset;
			// Recorded before parenting, so a repeat call with the same item id is refused even if
			// no starter exists.
			InstantiatedTutorialsList.Add(tutorialScriptFromObj);

			// Without a tutorial starter the spawned object stays at the scene root.
			if (TutorialManager.Instance != null && TutorialManager.Instance.tutorialStarter != null) {
				spawnedTutorialObj.transform.SetParent(
					TutorialManager.Instance.tutorialStarter.transform
				);
			}
		}
	}

	internal TutorialItemHelper GetTutorialItem (BuildingComponentEvent onEvent)
	{
		return buildingComponentAsset_Tutorial.GetTutorialItem (onEvent);
	}

	public virtual LockStatus GetLockStatus() {

		BuildingComponent_Build buildingComponentBuild = gameObject.GetComponent<BuildingComponent_Build>();
		int levelRequired = 0;
		// Only the first restriction is read, and with none the required level stays 0. Example:
		// restriction level 5 gives LOCKED at player level 4 and UNLOCKED at level 5.
		if (asset.buildingAsset.BuildComponent.playerLevelRestrictions != null && asset.buildingAsset.BuildComponent.playerLevelRestrictions.Count > 0) {
			levelRequired = asset.buildingAsset.BuildComponent.playerLevelRestrictions[0].playerLevel;
		}
		return GameplayManager.Instance.player.CurrentLevel >= levelRequired ? LockStatus.UNLOCKED : LockStatus.LOCKED;
	}

	public virtual void OnLevelUp() {
		// Buildings whose asset lists no ON_BUILDING_UNLOCK item skip this entirely.
		if (buildingComponentAsset_Tutorial.TutorialItems.Find(x => x.OnEvent == BuildingComponentEvent.ON_BUILDING_UNLOCK) != null) {
			lockStatus = GetLockStatus();
			var unlockTutorialItemHelper = GetTutorialItem(BuildingComponentEvent.ON_BUILDING_UNLOCK);
			var tutorialDone = GetTutorialProgress(unlockTutorialItemHelper);

			// A LOCKED building does nothing here, so the unlock tutorial waits for a later
			// level-up.
			if (!tutorialDone) {
				switch (lockStatus) {
					case LockStatus.LOCKED:
						break;
					case LockStatus.UNLOCKED:
						LaunchTutorial(unlockTutorialItemHelper);
						OnBuildingUnlocked();
						break;
				}
			}
		}
	}

	/// <summary>
	/// Called right after the unlock tutorial is launched.
	/// </summary>
	public virtual void OnBuildingUnlocked() {

	}

	private bool GetTutorialProgress(TutorialItemHelper unlockTutorialItemHelper) {
		var tutorialDone = false;
		if (TutorialManager.Instance != null) {
			var tutorialData = TutorialManager.Instance.tutorialList.Find(x => x.id == unlockTutorialItemHelper.asset.id.Value);
			if (tutorialData != null) {
				// A negative stage counts as done; a missing entry or a missing manager counts as
				// not done.
				tutorialDone = tutorialData.stage < 0;
			}
		}
		return tutorialDone;
	}
}
