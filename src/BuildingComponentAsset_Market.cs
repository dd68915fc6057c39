using UnityEngine;
using System;

/// <summary>
/// Market component; it only binds the runtime type and the display key.
/// </summary>
public class BuildingComponentAsset_Market : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent() { return typeof(BuildingComponent_Market); }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName() { return "Market"; }
    #endregion
}
