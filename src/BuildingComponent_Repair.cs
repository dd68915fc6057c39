/*
 * Runs a repair as an upgrade done by a build drone action. Cancelling also triggers the downgrade
 * confirmation, and the plate shows the action's repair sprite.
 */
using System;
using UnityEngine;

public class BuildingComponent_Repair : BuildingComponent_Upgrade {
	public override string GetComponentName() {
		return base.GetComponentName();
	}

	public override Type GetDefaultDroneActionType() {
		return typeof(DroneActionBuild);
	}

	public override void OnCancelAction() {
		base.OnCancelAction();
		
		OnDowngradeConfirmation(); 
	}

	public override Sprite GetBuildingPlateSprite() {
		DroneActionBuild buildAction = GetDroneAction() as DroneActionBuild;
		if (buildAction != null) {
			return buildAction.buildingRepairSprite;
		}
		// No plate sprite when the drone action is missing or is not a DroneActionBuild.
		return null;
	}
}
