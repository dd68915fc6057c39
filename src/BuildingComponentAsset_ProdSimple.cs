/*
 * Configures simple production: a main product with extra products, a gacha asset, an icon amount,
 * flags for saving on suspend and for token buildings, and production times.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuildingComponentAsset_ProdSimple : BuildingComponentAsset
{
    [Header("Component Specific")]
    public ProductAmount mainProduct;
    public List<ProductAmount> extraProducts = new List<ProductAmount>();
    public CollectGashaAsset gashaAsset;
    public int amountForIcon = 0;

    public bool ignoreSaveOnSuspend = false;
    public bool isTokenBuilding = false;

    /// <summary>
    /// Both production times are -1 unless the asset sets them.
    /// </summary>
    public int firstProductProductionTime = -1;
    public int productionTime = -1;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_ProdSimple);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "ProdSimple";
    }
    #endregion
}
