/*
 * Lists the products a hero inventory starts with, each with a default amount, capacity and
 * generation time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HeroInventoryAsset", menuName = "Characters/HeroInventoryAsset", order = 3)]
public class HeroInventoryAsset : ScriptableObject {

    [Serializable]
    public class Item
    {
        public ProductAsset product;
        public int defaultAmount = 5;
        public int defaultCapacity = 5;
        public int defaultGenTime = 600;
    }

    public List<Item> itemList;

    /// <summary>
    /// Returns the first item whose product id equals productId, or null when none does.
    /// </summary>
    public Item GetItem(string productId)
    {
        return itemList.Find(x => x.product.id == productId);
    }
}
