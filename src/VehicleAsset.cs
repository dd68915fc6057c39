using System;
using UnityEngine;

/// <summary>
/// A courier vehicle: its cargo grid, what it costs to buy and to send out, and its icons.
/// </summary>
[CreateAssetMenu(fileName = "VehicleAsset", menuName = "Builder/Supplies/VehicleAsset", order = 1)]
public class VehicleAsset : ScriptableObject
{
    [Serializable]
    public class VisualAsset
    {
        public Sprite sprite;
        public Sprite spriteOnOrder;
        public Sprite spriteOrderComplete;
    }

    public string vehicleId;
    public string vehicleName;
    public int unlockLevel;

    [Header("Cargo")]
    public int rows = 1;
    public int columns = 1;

    [Header("Costs")]
    public Cost buyCost;
    /// <summary>
    /// Paid for every trip, on top of the cost of each product loaded.
    /// </summary>
    public ProductAmount runCost;

    public VisualAsset visualAsset;
}
