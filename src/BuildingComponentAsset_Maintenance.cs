using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Maintenance component: breakdown timing, repair duration, rewards and alternate costs.
/// </summary>
public class BuildingComponentAsset_Maintenance : BuildingComponentAsset_DroneAction
{
    public int breakDownTime;
    public int maintenanceDuration;
    public List<ProductAmountF> RewardProducts;
    public  List<ProductAmountF> AlternateCosts;
    public  Sprite activitySprite = default;
    public ProductAsset speedUpCurrency;
    public BuildingStateEnum brokenState;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName() { return "Maintenance"; }
    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent() { return typeof(BuildingComponent_Maintenance); }

    #endregion
}
