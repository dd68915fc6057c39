/*
 * Storage component settings: capacity per level, a default sell multiplier and per-product
 * multipliers, mapped to BuildingComponent_Storage.
 */
using System;
using System.Collections.Generic;

public class BuildingComponentAsset_Storage : BuildingComponentAsset
{
    [UnityEngine.Header("Component Specific")]
    public List<int> perLevelCapacity;
    public QuestAsset.LevelValue defaultSellMultiplier;
    public List<ItemSellData> sellMultiplierList;

    [Serializable]
    public class ItemSellData
    {
        public ProductAsset product;
        public QuestAsset.LevelValue sellMultiplier;
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Storage);
    }

    public override string GetAssetName()
    {
        return "Storage";
    }
}
