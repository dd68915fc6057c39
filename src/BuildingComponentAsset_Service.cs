/*
 * Service extends the Build asset with a completionCost list, initialised empty so it is not null
 * on a new instance, mapped to BuildingComponent_Service.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Service : BuildingComponentAsset_Build
{ 
    public List<ProductAmount> completionCost = new List<ProductAmount>();

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Service);
    }

    public override string GetAssetName()
    {
        return "Service";
    }
}
