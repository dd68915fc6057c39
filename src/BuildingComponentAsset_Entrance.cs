using UnityEngine;
using System;

/// <summary>
/// Entrance component: plate sprites, coin product, and the minimum amount to collect.
/// </summary>
public class BuildingComponentAsset_Entrance : BuildingComponentAsset
{
    [Header("Component Specific")]
    public int minCollectAmount = 1;
    public Sprite plateBkg;
    public Sprite plateIcon;
    public ProductAsset coinProduct;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override System.Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Entrance);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "entrance";
    }
    #endregion
}
