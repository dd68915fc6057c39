/*
 * Placement tool settings for railroads: start and end geometry, a placement mesh and its colour,
 * a placement rule, and links back to the railroad component asset and building asset, mapped to
 * BuildingComponent_RailRoadTool.
 */
using System;
using UnityEngine;

public class BuildingComponentAsset_RailRoadTool : BuildingComponentAsset
{
    [Header("Component Specific")]
    public GameObject startGeometry;
    public GameObject endGeometry;
    public GameObject placementMesh;
    public Color placementColor;
    public BuildingComponentAsset_RailRoad asset;
    public SubclassPropertyPlacementRule placementRule;
    public BuildingAsset railRoadAsset;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_RailRoadTool);
    }

    public override string GetAssetName()
    {
        return "RailRoadTool";
    }
}
