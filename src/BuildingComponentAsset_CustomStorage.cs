using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Custom storage component. It holds per-product storage limits for the runtime component.
/// </summary>
public class BuildingComponentAsset_CustomStorage : BuildingComponentAsset
{
    [Header("Component Specific")]
    public List<ProductAmount> specificStorageLimits;

    ///<summary>
    ///Get Asset Name of this instance.
    ///</summary>
    public override string GetAssetName() { return "customStorage"; }

    ///<summary>
    ///Get Associated Component with this instance.
    ///</summary>
    public override System.Type GetAssociatedComponent() { return typeof(BuildingComponent_CustomStorage); }
}
