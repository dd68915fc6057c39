/*
 * Supply component with no extra fields, mapped to BuildingComponent_Supply.
 */
using System;

public class BuildingComponentAsset_Supply : BuildingComponentAsset
{

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Supply);
    }

    public override string GetAssetName()
    {
        return "supply";
    }
}
