/*
 * Placement tool settings for roads: start and end geometry, a placement mesh and its colour, a
 * placement rule and links to the road assets, plus roadTiles defaulting to 16. Maps to
 * BuildingComponent_RoadTool.
 */
using System;
using UnityEngine;


public class BuildingComponentAsset_RoadTool : BuildingComponentAsset
{
    [Header("Component Specific")]
    public GameObject startGeometry;
    public GameObject endGeometry;
    public GameObject placementMesh;
    public Color placementColor;
    public BuildingComponentAsset_Road asset;
    public SubclassPropertyPlacementRule placementRule;
    public BuildingAsset roadAsset;

    public int roadTiles = 16;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_RoadTool);
    }

    public override string GetAssetName()
    {
        return "RoadTool";
    }
}
