/*
 * Resource component settings, mapped to BuildingComponent_Resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BuildingComponentAsset_Resource : BuildingComponentAsset
{

    [Header("Component Specific")]
    public List<ResourceData> resourcesList;

    /// <summary>
    /// One generated product entry: which product, how many units and the generateTime value, all
    /// set per entry in the inspector.
    /// </summary>
    [Serializable]
    public class ResourceData
    {
        public ProductAsset product;
        public int quantity;
        public float generateTime;
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Resource);
    }

    public override string GetAssetName()
    {
        return "Resource";
    }
}
