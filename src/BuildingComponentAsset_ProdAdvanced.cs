/*
 * Configures advanced production run by cooks: hire cost, starting slots, XP thresholds per level
 * with rewards, building-level limits on cook levels, products and reward multipliers. Cook XP is
 * one running total; GetLevelFromXP and GetProgressXp walk xpLevels and subtract each threshold in
 * turn. The level walk also asks CanIncreaseLevel, so a low building level caps the cook. Levels
 * are zero-based, and -1 means no level has been reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingComponentAsset_ProdAdvanced : BuildingComponentAsset
{
    [System.Serializable]
    public class CookXpData
    {
        public int xp = 0;
        public List<ProductAmount> rewards = new List<ProductAmount>();
    }

    [System.Serializable]
    public class RestrictionData
    {
        public int cookLevel;
        public int buildingLevel;
    }

    [Header("Component Specific")]

    public Cost cookHireCost;
    public int cookStartSlots = 2;
    public List<CookXpData> xpLevels;
    public float skipTimeMultiplier = 1.0f;

    public List<RestrictionData> cookLevelRestrictions;

    public List<ProductWithDuration> productList;

    public List<ProductAmountF> cookMultiplierReward;
    public List<ProductAmount> cookExpansionSlotCost;

    public ProductAsset skipTimeCurrency;

    public ProductAsset staffXpProduct = null;

    ///<summary>
    /// Convenient getter removing backward compat.
    ///</summary>
    public ProductAsset StaffXpProduct
    {
        // Falls back to CharacterManager.cookXpProduct when the asset sets no product.
        get { return (staffXpProduct == null) ? CharacterManager.cookXpProduct : staffXpProduct; }
    }

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_ProdAdvanced);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "prodAdvanced";
    }

    #endregion

    public Cost GetCookingCost(ProductAsset product)
    {
        return product.cost;
    }

    public List<ProductAmount> GetCookingReward(ProductAsset product)
    {
        // The base reward is scaled by the cook multipliers, then one unit of the product itself
        // is added.
        List<ProductAmount> rewards = Util.MultiplyCost(product.baseReward, cookMultiplierReward);
        rewards.Add(new ProductAmount(product, 1));
        return rewards;
    }

    public bool CanIncreaseLevel(int level, int buildingLevel)
    {
        // A building level of -1, GetLevelFromXP's default, turns the restriction check off.
        if (buildingLevel == -1)
            return true;

        foreach (RestrictionData restriction in cookLevelRestrictions)
        {
            // Example: a restriction with cookLevel 2 and buildingLevel 3, at building level 2,
            // stops the walk before index 2, so GetLevelFromXP returns at most 1.
            if (restriction.cookLevel <= level && restriction.buildingLevel > buildingLevel)
                return false;
        }
        return true;
    }

    public int GetLevelFromXP(int xp, int buildingLevel = -1)
    {
        int iLevel = 0;
        while (iLevel < xpLevels.Count)
        {
            if (xp < xpLevels[iLevel].xp)
                break;

            if (CanIncreaseLevel(iLevel, buildingLevel))
            {
                xp -= xpLevels[iLevel++].xp;
            }
            else
                break;
        }
        // Example: with thresholds 100 and 200, xp 250 passes 100 and leaves 150, which is below
        // 200, so the result is 0. Any xp under 100 gives -1.
        return iLevel - 1;
    }

    public bool IsMaxLevel(int level)
    {
        // The last index of xpLevels is the top level.
        return level >= xpLevels.Count - 1;
    }

    public int GetMaxXP()
    {
        int sum = 0;
        xpLevels.ForEach(x => sum += x.xp);
        return sum;
    }

    public void GetProgressXp(int xp, out int crtVal, out int maxVal)
    {
        crtVal = 0;
        maxVal = 0;
        int iLevel = 0;
        while (iLevel < xpLevels.Count)
        {
            // Example: with thresholds 100 and 200, xp 250 gives crtVal 150 and maxVal 200. Once
            // every threshold is passed, both stay 0.
            if (xp < xpLevels[iLevel].xp)
            {
                crtVal = xp;
                maxVal = xpLevels[iLevel].xp;
                break;
            }
            else
                xp -= xpLevels[iLevel++].xp;
        }
    }

    public ProductWithDuration GetProductData(ProductAsset product)
    {
        return productList.Find(delegate(ProductWithDuration x)
        {
            return x.productAsset == product;
        });
    }

    public int GetProductIndex(ProductAsset product)
    {
        return productList.FindIndex(delegate (ProductWithDuration x)
        {
            return x.productAsset == product;
        });
    }
}
