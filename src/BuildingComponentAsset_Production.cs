/*
 * Configures a production building: each product it makes, with a quantity, time, cost and skip
 * cost, plus the costs to expand the queue and the finished-goods slots, and the starting size of
 * each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Production : BuildingComponentAsset
{
    [Serializable]
    public class ProductData
    {
        public ProductAsset product;
        public int quantity;
        public float productionTime;
        public Cost cost;
        public ProductAmount skipCost;
    }

    [Header("Component Specific")]
    public List<ProductData> productList;
    public List<ProductAmount> queueExpansionCost;
    public List<ProductAmount> slotsExpansionCost;
    /// <summary>
    /// Range limits Inspector input to the values 1 to 4; it does not check values set from code.
    /// </summary>
    [Range(1, 4)]
    public int startQueueSize = 2;
    [Range(1, 4)]
    public int startFinishedSlots = 3;
    //=============================================================================================
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Production);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "Production";
    }
    #endregion
}
