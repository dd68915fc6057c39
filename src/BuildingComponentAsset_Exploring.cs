using UnityEngine;
using System;

/// <summary>
/// Exploring component; it only binds the runtime type and the display key.
/// </summary>
public class BuildingComponentAsset_Exploring : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Exploring);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "Exploring";
    }

    #endregion
}
