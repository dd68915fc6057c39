/*
 * Repair reuses every field and method of the Upgrade asset and changes only the associated
 * component type and the asset name.
 */
using System;

public class BuildingComponentAsset_Repair : BuildingComponentAsset_Upgrade
{

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Repair);
    }

    public override string GetAssetName()
    {
        return "Repair";
    }

}
