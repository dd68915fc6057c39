/*
 * Holds per-product sell multipliers and turns a product's base reward into a sell list, scaling
 * each entry by a matching multiplier or else by a default one. The caravan component asset owns
 * one such block and deep-copies it from another caravan asset in CopyValues, so its lists and
 * level values are separate from the source's. GetSellList reads every multiplier through
 * GetValueF, so the result depends on whatever that call takes into account.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ProductBaseRewardData
{
    [Serializable]
    public class MapProductData
    {
        public ProductAsset product;
        public QuestAsset.LevelValue sellMultiplier;

        ///<summary>
        ///Clone this instance.
        ///Copy all the value from this instance into a new instance and return it.
        ///</summary>
        public MapProductData Clone()
        {
            // The product reference is shared, while the multiplier gets a fresh LevelValue, so
            // the clone and the source never point at the same one.
            MapProductData mapProductData = new MapProductData();
            mapProductData.product = product;
            mapProductData.sellMultiplier = new QuestAsset.LevelValue();
            mapProductData.sellMultiplier.value = sellMultiplier.value;
            mapProductData.sellMultiplier.incrementPerUserLevel = sellMultiplier.incrementPerUserLevel;

            return mapProductData;
        }
    }

    public QuestAsset.LevelValue defaultSellMultiplier;
    public List<MapProductData> sellMultiplierList;
    ///<summary>
    ///Clone this instance.
    ///Copy all the value from this instance into a new instance and return it.
    ///</summary>
    public ProductBaseRewardData Clone()
    {
        ProductBaseRewardData productBaseRewardData = new ProductBaseRewardData();
        // Each entry is cloned through MapProductData.Clone, so the new list holds new entries
        // rather than the original objects.
        productBaseRewardData.sellMultiplierList = Util.CloneList(sellMultiplierList, delegate (MapProductData mapProductData){
            return mapProductData.Clone();
        });
        productBaseRewardData.defaultSellMultiplier = new QuestAsset.LevelValue();
        productBaseRewardData.defaultSellMultiplier.value = defaultSellMultiplier.value;
        productBaseRewardData.defaultSellMultiplier.incrementPerUserLevel = defaultSellMultiplier.incrementPerUserLevel;
        return productBaseRewardData;
    }

    ///<summary>
    ///Get the product list of product selling in the building.
    ///</summary>
    public List<ProductAmount> GetSellList(ProductAsset product)
    {
        List<ProductAmount> sellList = new List<ProductAmount>();
        
        QuestAsset.LevelValue defaultSellValue = defaultSellMultiplier;
        // The default multiplier is computed once, before the loop, and used for every reward
        // entry that has no mapping.
        float multiplier = (float)defaultSellValue.GetValueF();
        
        foreach (ProductAmount prodAmount in product.baseReward)
        {
            // Matching is by reference identity of the product asset, not by id; if several
            // entries name the same product, Find returns the first.
            MapProductData mapProductData = sellMultiplierList.Find(delegate (MapProductData x)
            {
                return object.ReferenceEquals(x.product, prodAmount.product);
            });

            float realMultiplier = mapProductData == null ? multiplier : mapProductData.sellMultiplier.GetValueF(); 
            // Example: base amount 10 with multiplier 1.25 gives 12.5, which Mathf.RoundToInt
            // rounds to the even neighbour, 12.
            sellList.Add(new ProductAmount(prodAmount.product, Mathf.RoundToInt(realMultiplier * prodAmount.amount)));
        }

        return sellList;
    }
}

public class BuildingComponentAsset_Caravan : BuildingComponentAsset
{
    [Header("Component Specific")]
    public ProductBaseRewardData productBaseReward;

    //=============================================================================================
    public override void CopyValues(SubAsset other)
    {
        BuildingComponentAsset_Caravan componentAsset = other as BuildingComponentAsset_Caravan;

        // A source of another type is ignored, and this asset keeps its current values.
        if (componentAsset == null)
            return;

        // This is a deep copy, so later edits to this asset's reward data do not reach the source
        // asset.
        productBaseReward = componentAsset.productBaseReward.Clone();
    }

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override System.Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Caravan);
    }
    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "Caravan";
    }
    #endregion
}
