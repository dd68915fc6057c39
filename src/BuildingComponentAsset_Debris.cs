using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Debris component: a drone client with a flash colour, an icon and a reward list.
/// </summary>
public class BuildingComponentAsset_Debris : BuildingComponentAsset_DroneClient
{
    public UnityEngine.Color flashColor = new UnityEngine.Color(1f, 1f, 0f, 0.5f);
    public Sprite iconSprite;
    public List<ProductAmount> rewardList;
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent() { return typeof(BuildingComponent_Debris); }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName() { return "Debris"; }
    #endregion


    public override Type GetDroneActionType()
    {
        // The drone action type comes from the assigned action instance. With no action assigned
        // it is null.
        return droneAction == null ? null : droneAction.GetType();
    }
}
