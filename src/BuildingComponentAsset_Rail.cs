/*
 * Configures a rail component with per-product sell multipliers, in the same form the caravan
 * uses, and a list of lanes, each with a minimum player level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuildingComponentAsset_Rail : BuildingComponentAsset
{
    [Serializable]
    public class LaneAsset
    {
        public int minPlayerLevel;
    }

    [Header("Component Specific")]
    public ProductBaseRewardData productBaseReward;

    public List<LaneAsset> lanes;

    //=============================================================================================
    public override void CopyValues(SubAsset other)
    {
        BuildingComponentAsset_Rail componentAsset = other as BuildingComponentAsset_Rail;

        if (componentAsset == null)
            return;

        // Lanes are rebuilt as new LaneAsset objects and the reward data is deep-cloned, so this
        // asset shares no list or entry with the source.
        lanes = Util.CloneList(componentAsset.lanes, delegate (LaneAsset laneAsset) {
            return new LaneAsset { minPlayerLevel = laneAsset.minPlayerLevel };
        });

        productBaseReward = componentAsset.productBaseReward.Clone();
    }

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Rail);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "Rail";
    }
    #endregion
}
