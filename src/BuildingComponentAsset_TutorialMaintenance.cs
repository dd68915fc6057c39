/*
 * Maintenance variant of the tutorial asset that adds a repair state as TriggerState and maps to
 * BuildingComponent_TutorialMaintenance.
 */
using System;
using UnityEngine;


public class BuildingComponentAsset_TutorialMaintenance : BuildingComponentAsset_Tutorial
{
    public BuildingComponent_Maintenance.RepairState TriggerState;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_TutorialMaintenance);
    }

    public override string GetAssetName()
    {
        return "ComponentTutorialMaintenance";
    }
}
