using UnityEngine;
using System;

/// <summary>
/// Firework tester component; it only binds the runtime type and the display key.
/// </summary>
public class BuildingComponentAsset_FireworkTester : BuildingComponentAsset
{
    #region Implementation of BuildingComponentAsset

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_FireworkTester);
    }

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName()
    {
        return "fireworkTester";
    }
    #endregion
}
