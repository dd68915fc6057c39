using UnityEngine;
using System;

/// <summary>
/// Pac-Man style mini-game variant. It reuses the base fields but binds its own runtime type.
/// </summary>
public class BuildingComponentAsset_MiniGame_Pacman : BuildingComponentAsset_MiniGame
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_MiniGame_Pacman);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "miniGame_Pacman";
    }
    #endregion
}
