using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A courier vehicle in a depot slot and its cargo. productList holds one entry per cargo cell, null
/// for an empty one; the cargo is on its way from startTime until the longest product duration has
/// passed.
/// </summary>
public class Vehicle
{
    public VehicleAsset vehicleAsset;
    public int slotId;
    public double startTime;
    public List<ProductWithDuration> productList = new List<ProductWithDuration>();

    public Vehicle(VehicleAsset _vehicleAsset, int _slotId)
    {
        vehicleAsset = _vehicleAsset;
        slotId = _slotId;
    }

    /// <summary>
    /// Empties the cargo.
    /// </summary>
    public void InitCargo()
    {
        productList.Clear();
        startTime = 0;
    }

    /// <summary>
    /// Loads the cells from the list, as many as the vehicle has.
    /// </summary>
    public void SetProducts(List<ProductWithDuration> products)
    {
        productList.Clear();
        int size = Mathf.Min(products.Count, vehicleAsset.rows * vehicleAsset.columns);
        for (int i = 0; i < size; i++)
        {
            productList.Add(products[i]);
        }
    }

    public bool HasProducts()
    {
        return productList.Exists(x => x != null);
    }

    public bool ReadyForCollect()
    {
        return HasProducts() && startTime > 0 && startTime + SupplyManager.Instance.GetProductDuration(productList) <= TimeManager.UtcTime;
    }

    /// <summary>
    /// The cargo as one amount per product, in loading order; e.g. wood, stone, wood gives wood 2,
    /// stone 1.
    /// </summary>
    public List<ProductAmount> GetCompactProductList()
    {
        List<ProductAmount> list = new List<ProductAmount>();
        foreach (ProductWithDuration product in productList)
        {
            if (product == null)
            {
                continue;
            }
            ProductAmount amount = list.Find(x => x.product == product.productAsset);
            if (amount != null)
            {
                amount.amount++;
            }
            else
            {
                list.Add(new ProductAmount(product.productAsset, 1));
            }
        }
        return list;
    }
}
