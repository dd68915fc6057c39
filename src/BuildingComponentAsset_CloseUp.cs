using UnityEngine;
using System;

/// <summary>
/// Close-up component; its display key is lower camel case, "closeUp".
/// </summary>
public class BuildingComponentAsset_CloseUp : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override System.Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_CloseUp);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "closeUp";
    }

    #endregion
}
