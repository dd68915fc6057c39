/*
 * Workshop tutorial whose lock status comes from the workshop asset's first unlock order level,
 * not from build restrictions. Three properties lazily cache related objects: the Workshop
 * component found on this object, that component's workshop asset, and this object's tutorial
 * workshop asset. Each setter replaces its cache, and the getter only looks up again while the
 * cache is null.
 */
using UnityEngine;

public class BuildingComponent_TutorialWorkshop : BuildingComponent_Tutorial
{
	public BuildingComponent_TutorialWorkshop ()
	{
	}

	private BuildingComponentAsset_Workshop buildingComponentAsset_Workshop;
	private BuildingComponent_Workshop buildingComponent_Workshop;
	private BuildingComponentAsset_TutorialWorkshop buildingComponentAsset_TutorialWorkshop;

	public BuildingComponentAsset_Workshop BuildingComponentAsset_Workshop {
		get {
			if (buildingComponentAsset_Workshop == null) {
				// Reads through BuildingComponentWorkshop, so it needs a
				// BuildingComponent_Workshop on the same object.
				buildingComponentAsset_Workshop = BuildingComponentWorkshop.workshopAsset;
			}
			return buildingComponentAsset_Workshop;
		}
		set {
			buildingComponentAsset_Workshop = value;
		}
	}
		
	public BuildingComponent_Workshop BuildingComponentWorkshop {
		get {
			if (buildingComponent_Workshop == null) {
				buildingComponent_Workshop = GetComponent<BuildingComponent_Workshop>();
			}
			return buildingComponent_Workshop;
		}
		set {
			buildingComponent_Workshop = value;
		}
	}

	public BuildingComponentAsset_TutorialWorkshop BuildingComponentAsset_TutorialWorkshop {
		get {
			if (buildingComponentAsset_TutorialWorkshop == null) {
				// GetComponent returns the first BuildingComponent_TutorialWorkshop on the object,
				// so with one such component this is this instance's own asset.
				buildingComponentAsset_TutorialWorkshop = ((gameObject.GetComponent<BuildingComponent_TutorialWorkshop>()).asset as BuildingComponentAsset_TutorialWorkshop);
			}
			return buildingComponentAsset_TutorialWorkshop;
		}
		set {
			buildingComponentAsset_TutorialWorkshop = value;
		}
	}

		

	/// <summary>
	/// Get the lock status of the building
	/// </summary>
	public override LockStatus GetLockStatus ()
	{
		int levelRequired = 0;
		// An empty or null list leaves the required level at 0. Example: unlockLevel 3 gives
		// LOCKED at player level 2 and UNLOCKED at level 3.
		if (BuildingComponentAsset_Workshop.unlockOrderLevel != null && BuildingComponentAsset_Workshop.unlockOrderLevel.Count > 0) {
			levelRequired = BuildingComponentAsset_Workshop.unlockOrderLevel[0].unlockLevel;
		}
		return GameplayManager.Instance.player.CurrentLevel >= levelRequired ? LockStatus.UNLOCKED : LockStatus.LOCKED;
	}

}
