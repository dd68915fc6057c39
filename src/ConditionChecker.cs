using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Conditions on the park's state that a notification preset needs before it is shown, and that
/// remove it again once they no longer hold.
/// </summary>
public static class ConditionChecker
{
    //How the conditions of one list are combined
    public enum ConditionOperator
    {
        And, //every condition must hold
        Or, //one condition is enough
    }

    public enum ConditionType
    {
        None, //always holds
        BuildingPlaced, //a matching building stands in the park
        BuildingCanCollect, //a matching building has finished products waiting to be collected
    }

    //A building matches when its asset is one of targetBuildings (any building if the list is empty) and its level is at least minLevel
    [Serializable]
    public class ConditionData
    {
        [Tooltip("What is checked")]
        public ConditionType conditionType;
        [Tooltip("Buildings the condition is about, empty for any building")]
        public List<BuildingAsset> targetBuildings = new List<BuildingAsset>();
        [Tooltip("Lowest building level that matches")]
        public int minLevel;
    }

    /// <summary>
    /// An empty or missing list holds for either operator, so a preset without conditions is
    /// always shown.
    /// </summary>
    public static bool CheckAll(List<ConditionData> conditions, ConditionOperator conditionOperator)
    {
        if (conditions == null || conditions.Count == 0)
        {
            return true;
        }

        foreach (ConditionData condition in conditions)
        {
            bool result = Check(condition);
            if (conditionOperator == ConditionOperator.Or && result)
            {
                return true;
            }
            if (conditionOperator == ConditionOperator.And && !result)
            {
                return false;
            }
        }
        return conditionOperator == ConditionOperator.And;
    }

    static bool Check(ConditionData condition)
    {
        switch (condition.conditionType)
        {
            case ConditionType.BuildingPlaced:
                return FindBuilding(condition, false) != null;
            case ConditionType.BuildingCanCollect:
                return FindBuilding(condition, true) != null;
            default:
                return true;
        }
    }

    //Null when no building matches, or no park is loaded
    static BuildingInstance FindBuilding(ConditionData condition, bool bCanCollect)
    {
        if (BuildingManager.Instance == null)
        {
            return null;
        }

        return BuildingManager.Instance.GetBuilding(x =>
            (condition.targetBuildings == null || condition.targetBuildings.Count == 0 || condition.targetBuildings.Contains(x.buildingAsset))
            && x.GetBuildingLevel() >= condition.minLevel
            && (!bCanCollect || CanCollect(x)));
    }

    static bool CanCollect(BuildingInstance building)
    {
        BuildingComponent_ProdSimple component = building.GetComponent<BuildingComponent_ProdSimple>();
        return component != null && component.CanCollect();
    }
}
