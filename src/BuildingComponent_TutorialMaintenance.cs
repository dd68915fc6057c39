/*
 * Launches the ON_DEMAND tutorial while the building's Maintenance component reports WORKING. The
 * component is looked up on create and again after building finishes, and the update check runs on
 * every frame. Repeat calls don't respawn, because LaunchTutorial refuses item ids already
 * spawned.
 */
using UnityEngine;

public class BuildingComponent_TutorialMaintenance : BuildingComponent_Tutorial
{
	BuildingComponent_Maintenance BuildingComponentMaintenance;

	BuildingComponentAsset_TutorialMaintenance tutorialMaintenanceAsset{ get { return asset as BuildingComponentAsset_TutorialMaintenance; } }

	public BuildingComponent_TutorialMaintenance ()
	{
	}

	public override void OnFinishBuilding()
	{
		base.OnFinishBuilding();
		GetBuildingComponent();
	}

	public override void OnCreate(BuildingComponentAsset _asset)
	{
		base.OnCreate(_asset);
		GetBuildingComponent();

	}

	private void GetBuildingComponent()
	{
		// Looked up once; if the building has no Maintenance component it stays null and OnUpdate
		// never launches.
		if (BuildingComponentMaintenance == null) {
			BuildingComponentMaintenance = buildingInstance.gameObject.GetComponent<BuildingComponent_Maintenance>();
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();

		if (BuildingComponentMaintenance != null && 
			!IsSuspended &&
			!buildingInstance.IsBuilding() && 
			!IsPlacing && 
			BuildingComponentMaintenance.repairState == BuildingComponent_Maintenance.RepairState.WORKING) {
			LaunchTutorial(buildingComponentAsset_Tutorial.GetTutorialItem(BuildingComponentEvent.ON_DEMAND));
		}
	}
}
