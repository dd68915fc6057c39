/*
 * Variant of the road placement rule for the road-drawing tool. IsValidCell accepts cells already
 * holding a road as well as a railroad, and IsNeighbour also treats tiles listed by the active
 * RoadTool, placed or temporary, as road. TestRoads then refuses any cell that itself scores above
 * zero when two perpendicular neighbours sum above 1.
 */
using UnityEngine;

public class PlacementRule_RoadTool : PlacementRule
{

    /// <summary>
	///     Stateless rule: use same instance:
	/// </summary>

    #region Constructor

    /// <summary>
    /// PlacementRule_RoadTool constructor.
    /// </summary>
    public PlacementRule_RoadTool()
    {
    }

    #endregion

    // ------------------------------------------------------------------------
    /// <summary>
    ///     Is the cell valid for placement?
    ///     (GameObject or cellType change).
    /// </summary>
    /// <param name="iRow">Row index.</param>
    /// <param name="iCol">Coloum index.</param>
    public override bool IsValidCell(int iRow, int iCol)
    {
        TownMap townMap = GetTownMap();
        int iCell = iRow * townMap.ColumnsEx + iCol;
        if (Mathf.Abs(townMap.m_townMapCells[iCell].height) > 0.01f)
        {
            return false;
        }

        // An occupied cell passes only if its regular object has a road or railroad component.
        if (townMap.m_townMapCells[iCell].gameObject != null)
        {
            var railroad = townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_RailRoad>();
            var road = townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_Road>();
            if (railroad == null && road == null)
            {
                return false;
            }
        }
        return TestRoads(townMap, iCell);
    }

    private bool TestRoads(TownMap townMap, int iCell)
    {
        BuildingComponent_RailRoad railroad = null;
        if (townMap.m_townMapCells[iCell].expansionObject)
        {
            railroad = townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_RailRoad>();
        }
        int top = 0;
        int down = 0;
        int right = 0;
        int left = 0;
        // Without an expansion railroad each neighbour score counts in full; otherwise each side
        // is scaled by that railroad's neighbour entry.
        if (!railroad)
        {
            top = IsNeighbour(townMap, iCell, 0, 1);
            down = IsNeighbour(townMap, iCell, 0, -1);
            right = IsNeighbour(townMap, iCell, 1, 0);
            left = IsNeighbour(townMap, iCell, -1, 0);
        }
        else
        {
            top = railroad.neighbours[(int)NeighbourEnum.Top] * IsNeighbour(townMap, iCell, 0, 1);
            down = railroad.neighbours[(int)NeighbourEnum.Down] * IsNeighbour(townMap, iCell, 0, -1);
            left = railroad.neighbours[(int)NeighbourEnum.Left] * IsNeighbour(townMap, iCell, -1, 0);
            right = railroad.neighbours[(int)NeighbourEnum.Right] * IsNeighbour(townMap, iCell, 1, 0);
        }


        // The cell's own score: 0 for nothing, 1 for a station or bare railroad, 2 when a railroad
        // meets a road or a tool tile.
        int isneavel = IsNeighbour(townMap, iCell, 0, 0);

        // Unlike the plain road rule, a self score of 2 also refuses. Example: the cell has a
        // railroad under a road (isneavel 2), and down and left each score 1, so 2 > 1 returns
        // false.
        if ((top + right > 1) && isneavel > 0)
        {
            return false;
        }
        if ((top + left > 1) && isneavel > 0)
        {
            return false;
        }
        if ((down + right > 1) && isneavel > 0)
        {
            return false;
        }
        if ((down + left > 1) && isneavel > 0)
        {
            return false;
        }
        return true;
    }
    // Return 0 for not neighbour
    // 1 = railroad neighbour
    // 2 = railroad neighbour with road
    private int IsNeighbour(TownMap townMap, int iCell, int offsetX, int offsetZ)
    {
        // Strips the south and west extension bands to get playable coordinates before the bounds
        // checks.
        int iRow = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
        int iCol = iCell % townMap.ColumnsEx - townMap.mapExtension.west;

        if ((iRow + offsetZ) >= townMap.Rows || (iRow + offsetZ) < 0)
        {
            return (0);
        }
        if ((iCol + offsetX) >= townMap.Columns || (iCol + offsetX) < 0)
        {
            return (0);
        }
        // Equals iCell + offsetZ * ColumnsEx + offsetX once the bounds checks pass.
        int i = ((offsetZ + iRow + townMap.mapExtension.south) * townMap.ColumnsEx) + offsetX + iCol + townMap.mapExtension.west;

        BuildingComponent_Road road = null;
        BuildingComponent_RailRoad railroad = null;
        BuildingComponent_TrainStation trainStation = null;
        if (townMap.m_townMapCells[i].gameObject != null)
        {
            road = townMap.m_townMapCells[i].gameObject.GetComponent<BuildingComponent_Road>();
        }

        if (townMap.m_townMapCells[i].gameObject != null)
        {
            trainStation = townMap.m_townMapCells[i].gameObject.GetComponent<BuildingComponent_TrainStation>();
        }

        if (townMap.m_townMapCells[i].expansionObject != null)
        {
            railroad = townMap.m_townMapCells[i].expansionObject.GetComponent<BuildingComponent_RailRoad>();
        }

        // A neighbour listed among the tool's asset tiles or temporary tiles counts as road even
        // before any road object exists there.
        bool isinAssets = false;
        // BuildTool.Instance must be a RoadTool here; otherwise tool is null and iterating its
        // lists throws.
        RoadTool tool = BuildTool.Instance as RoadTool;
        foreach (RoadTool.AssetTile item in tool.assetTiles)
        {
            if (item.iCell == i)
            {
                isinAssets = true;
            }
        }
        foreach (int item in tool.temporaryTiles)
        {
            if (item == i)
            {
                isinAssets = true;
            }
        }
        // A road or tool tile plus a railroad scores 2; a tool tile without a railroad falls
        // through and scores 0 unless a station is present.
        if (road != null || isinAssets) 
        {
            if (railroad != null)
            {
                return 2;
            }
        }
        if (trainStation != null || railroad != null)
        {
            return(1);
        }
        return 0;
    }

}
