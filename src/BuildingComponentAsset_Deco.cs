using UnityEngine;
using System;

/// <summary>
/// Deco component; it only binds the runtime type and the display key "deco".
/// </summary>
public class BuildingComponentAsset_Deco : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Deco);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "deco";
    }

    #endregion
}
