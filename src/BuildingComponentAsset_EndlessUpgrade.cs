/*
 * Holds an id and a list of per-level upgrade costs; any level past the end of the list reuses the
 * last cost.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuildingComponentAsset_EndlessUpgrade : BuildingComponentAsset
{
    [Header("Component Specific")]
    public string id;
    public List<Cost> perLevelCost;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_EndlessUpgrade);
    }
    public override string GetAssetName()
    {
        return "EndlessUpgrade";
    }
    public Cost GetCostPerLevel(int iLevel)
    {
        // Example: with three costs, level 5 gets perLevelCost[2]. An empty list throws here.
        if (iLevel >= perLevelCost.Count)
        {
            return perLevelCost[perLevelCost.Count - 1];
        }
        return perLevelCost[iLevel];
    }
    /// <summary>
    /// Any level equal to or above the number of costs counts as the maximum.
    /// </summary>
    public bool MaxLevel(int level)
    {
        return level >= perLevelCost.Count;
    }
}
