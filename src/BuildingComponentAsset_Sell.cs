/*
 * Sell component settings holding sellFraction, which defaults to 0.2f, mapped to
 * BuildingComponent_Sell.
 */
using System;
using UnityEngine;

public class BuildingComponentAsset_Sell : BuildingComponentAsset
{ 
    [Header("Component Specific")]
    public float sellFraction = 0.2f;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Sell);
    }

    public override string GetAssetName()
    {
        return "Sell";
    }
}
