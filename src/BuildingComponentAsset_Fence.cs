using UnityEngine;
using System;

/// <summary>
/// Fence component holding the repair cost.
/// </summary>
public class BuildingComponentAsset_Fence : BuildingComponentAsset
{
    [Header("Component Specific")]
    public Cost repairCost;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Fence);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "fence";
    }
    #endregion
}
