using UnityEngine;
using System;

/// <summary>
/// Move component, with a cooldown between moves.
/// </summary>
public class BuildingComponentAsset_Move : BuildingComponentAsset
{
    [Header("Component Specific")]
    public float cooldown = 0.0f;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Move);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "Move";
    }
    #endregion
}
