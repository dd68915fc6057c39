using UnityEngine;
using System;

/// <summary>
/// Daily chest component; it only binds the runtime type and the display key.
/// </summary>
public class BuildingComponentAsset_DailyChest : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override System.Type GetAssociatedComponent() { return typeof(BuildingComponent_DailyChest); }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName() { return "DailyChest"; }

    #endregion
}
