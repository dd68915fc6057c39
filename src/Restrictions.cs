/*
 * Restriction records for building rules. Each Clone returns a new object with the same field
 * values, and the building and category references still point to the same assets. The -1 defaults
 * mark maximum counts that have not been set.
 */
using System;

[Serializable]
public class RestrictionPlayerXP
{
    public int playerLevel;
    public bool countInCategory;
    public int maximumCount;

    public RestrictionPlayerXP Clone()
    {
        return new RestrictionPlayerXP
        {
            playerLevel = playerLevel,
            countInCategory = countInCategory,
            maximumCount = maximumCount
        };
    }
}

[Serializable]
public class RestrictionBuildings
{
    public BuildingAsset building;
    public BuildingCategory category;
    public int minRequiredCount;
    public int maxRequiredCount = -1;
    public int maxAllowedCount = -1;

    public RestrictionBuildings Clone()
    {
        return new RestrictionBuildings
        {
            building = building,
            category = category,
            minRequiredCount = minRequiredCount,
            maxRequiredCount = maxRequiredCount,
            maxAllowedCount = maxAllowedCount
        };
    }
}
