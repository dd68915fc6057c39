using UnityEngine;

/// <summary>
/// Lays a railroad along the drawn cells and builds the railroad asset on each valid cell.
/// </summary>
public class RailRoadTool : PathTool
{
    public void Init(BuildingComponentAsset_RailRoadTool asset)
    {
        InitTool(asset.startGeometry, asset.endGeometry, asset.placementMesh, asset.placementColor,
            asset.placementRule, new PlacementRule_RailRoad(), asset.railRoadAsset, 0);
    }

    /// <summary>
    /// With bFirst the path starts again from the position.
    /// </summary>
    public void PlaceRailRoadAt(Vector3 position, bool bFirst)
    {
        PlaceAt(position, bFirst);
    }

    public void ResetRailRoad(bool bKeepStart)
    {
        ResetPath(bKeepStart);
    }

    public void CreateRailRoad()
    {
        CreatePath();
    }

    protected override bool IsBuilt(TownMap townMap, int iCell)
    {
        GameObject obj = townMap.m_townMapCells[iCell].expansionObject;
        return obj != null && obj.GetComponent<BuildingComponent_RailRoad>() != null;
    }
}
