/*
 * Workshop component settings: per-level requirements, order unlock data, rewards, available
 * products and custom orders. Each list uses types nested in BuildingComponent_Workshop and starts
 * empty on a new instance. Maps to BuildingComponent_Workshop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Workshop : BuildingComponentAsset
{ 
    /// <summary>
    /// Members after None take implicit values: Locked 1, Unlocked 2, Bussy 3, Done 4, so
    /// reordering them changes any stored numbers.
    /// </summary>
    public enum OrderStatus { None = 0, Locked, Unlocked, Bussy, Done }

    [Header("Component Specific")]
    public List<BuildingComponent_Workshop.ProductsRequirementsData> requirementsPerLevel = new List<BuildingComponent_Workshop.ProductsRequirementsData>();
    public List<BuildingComponent_Workshop.OrderUnlockData> unlockOrderLevel = new List<BuildingComponent_Workshop.OrderUnlockData>();
    public List<BuildingComponent_Workshop.RewardProduct> rewards = new List<BuildingComponent_Workshop.RewardProduct>();
    public List<BuildingComponent_Workshop.ProductData> productsAvailable = new List<BuildingComponent_Workshop.ProductData>();

    public List<BuildingComponent_Workshop.CustomProductData> customOrders = new List<BuildingComponent_Workshop.CustomProductData>();

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Workshop);
    }

    public override string GetAssetName()
    {
        return "Workshop";
    }
}
