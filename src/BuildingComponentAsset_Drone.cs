/*
 * Configures the drone component: a count of starting slots, purchasable expansion slots that each
 * carry a cost and a level, the drone actions on offer, the window and prefab it uses, and
 * analytics categories.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingComponentAsset_Drone : BuildingComponentAsset
{
    [Serializable]
    public class DroneData
    {
        public Cost cost;
        public int level;
    }

    [Header("Component Specific")]
    public int startSlots;
    public List<DroneData> expansionSlots;
    public List<DroneAction> actionList;
    public WindowIdEnum dronesWindowId;
    public DroneLogic dronePrefab = null;

    [Header("Analytics Data")]    
    public DDNAProductCategoryIdEnum ddnaProductCategory;
    public DDNAProductTypeIdEnum ddnaProductType;

    //=============================================================================================
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Drone);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "drone";
    }
    #endregion

    public BuildingComponentAsset_Drone.DroneData GetDroneData(int iDrone)
    {
        // Indices below startSlots are starting slots with no purchase data, so they return null.
        // Example: with startSlots 2 and three expansions, index 3 maps to expansionSlots[1] and
        // index 5 is past the end, so it also returns null.
        if (iDrone - startSlots < 0 || iDrone - startSlots >= expansionSlots.Count)
            return null;
        return expansionSlots[iDrone - startSlots];
    }


}
