using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Configuration of the courier depot: the products couriers can fetch, the depot's vehicle slots
/// and the price of speeding a courier up.
/// </summary>
[CreateAssetMenu(fileName = "SupplyManagerAsset", menuName = "Builder/Supplies/SupplyManagerAsset", order = 0)]
public class SupplyManagerAsset : ScriptableObject
{
    /// <summary>
    /// One vehicle place of the depot: the level that unlocks it, its price, and the vehicles it can
    /// hold, each one the upgrade of the one before.
    /// </summary>
    [Serializable]
    public class SupplySlot
    {
        public int slotId;
        public int unlockLevel;
        public ProductAmount cost;
        public List<VehicleAsset> vehicles;
    }

    /// <summary>
    /// Products a courier can bring, each with the seconds it takes.
    /// </summary>
    public List<ProductWithDuration> suppliedProducts;
    public List<SupplySlot> supplySlots;
    /// <summary>
    /// The first slots come with their first vehicle for free.
    /// </summary>
    public int startSlots = 1;
    public ProductAsset speedUpCurrency;
    public float speedUpMultiplier = 1.0f;
}
