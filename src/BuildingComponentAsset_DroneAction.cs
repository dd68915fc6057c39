using System;
using UnityEngine;

/// <summary>
/// Component that binds a building to one drone action.
/// </summary>
public class BuildingComponentAsset_DroneAction : BuildingComponentAsset
{

    [Header("DroneAction Specific")]
    public DroneAction droneAction;
    //=============================================================================================

    #region Implementation of BuildingComponentAsset
    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "DroneAction";
    }

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_DroneAction);
    }
    #endregion

    ///<summary>
    /// Return true if the drone action is available (e.g. appartments) for current player.
    ///</summary>
    public virtual bool IsActionAvailable()
    {
        // Without a building manager the action is reported as unavailable.
        if(BuildingManager.Instance != null)
        {
            return BuildingManager.Instance.droneBuilding.IsActionAvailable(droneAction);
        }
        return false;
    }
}
