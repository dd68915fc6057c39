/*
 * Configures a downgrade component that names the building asset it comes from and maps to
 * BuildingComponent_Downgrade.
 */
using UnityEngine;
using System;

public class BuildingComponentAsset_Downgrade : BuildingComponentAsset
{
    public BuildingAsset fromBuilding;

    public override string GetAssetName() { return "AssetDowngrade"; }
    public override Type GetAssociatedComponent() { return typeof(BuildingComponent_Downgrade); }
}
