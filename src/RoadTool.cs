using UnityEngine;

/// <summary>
/// Draws a road of up to roadTiles cells and builds the road asset on each valid cell.
/// </summary>
public class RoadTool : PathTool
{
    public void Init(BuildingComponentAsset_RoadTool asset)
    {
        InitTool(asset.startGeometry, asset.endGeometry, asset.placementMesh, asset.placementColor,
            asset.placementRule, new PlacementRule_RoadTool(), asset.roadAsset, asset.roadTiles);
    }

    public void PlaceRoadAt(Vector3 position)
    {
        PlaceAt(position, false);
    }

    public void ResetRoad(bool bKeepStart = true)
    {
        ResetPath(bKeepStart);
    }

    public void CreateRoad()
    {
        CreatePath();
    }

    protected override bool IsBuilt(TownMap townMap, int iCell)
    {
        GameObject obj = townMap.m_townMapCells[iCell].gameObject;
        return obj != null && obj.GetComponent<BuildingComponent_Road>() != null;
    }
}
