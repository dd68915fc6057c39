/*
 * Takeaway component settings holding one building state value, mapped to
 * BuildingComponent_Takeaway.
 */
using System;

public class BuildingComponentAsset_Takeaway : BuildingComponentAsset
{
    public BuildingStateEnum disabledState;

    public override string GetAssetName()
    {
        return "takeaway";
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Takeaway);
    }
}
