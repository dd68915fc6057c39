/*
 * Upgrade settings listing target building assets, built on the drone action asset and mapped to
 * BuildingComponent_Upgrade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Upgrade : BuildingComponentAsset_DroneAction
{ 
    [Header("Component Specific")]
    public List<BuildingAsset> upgradeList;

    /// <summary>
    /// Empty body: copying from another asset leaves upgradeList and the other fields unchanged,
    /// and Repair inherits this.
    /// </summary>
    public override void CopyValues(SubAsset other)
    {
    }
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Upgrade);
    }

    public override string GetAssetName()
    {
        return "Upgrade";
    }
}
