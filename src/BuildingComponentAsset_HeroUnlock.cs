using UnityEngine;
using System;

/// <summary>
/// Hero unlock component, naming the hero this building unlocks.
/// </summary>
public class BuildingComponentAsset_HeroUnlock : BuildingComponentAsset
{
    [Header("Component Specific")]
    public HeroActor hero;

    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_HeroUnlock);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "heroUnlock";
    }

    #endregion
}
