/*
 * Decides whether a road may go on one town map cell. IsValidCell rejects sloped cells and cells
 * holding anything but a railroad, then TestRoads scores the four direct neighbours and the cell
 * itself through IsNeighbour and refuses cells where railroad pieces would meet at a corner.
 * Nothing is stored between calls.
 */
using UnityEngine;

public class PlacementRule_Road : PlacementRule
{

    /// <summary>
	///     Stateless rule: use same instance:
	/// </summary>

    #region Constructor

    /// <summary>
    /// PlacementRule_Road constructor.
    /// </summary>
    public PlacementRule_Road()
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
        // Index into the extended grid, whose rows are ColumnsEx wide, so iRow and iCol include
        // the map extension.
        int iCell = iRow * townMap.ColumnsEx + iCol;
        if (Mathf.Abs(townMap.m_townMapCells[iCell].height) > 0.01f)
        {
            return false;
        }

        // An occupied cell is acceptable only when its regular object carries a railroad
        // component.
        if (townMap.m_townMapCells[iCell].gameObject != null)
        {
            var railroad = townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_RailRoad>();
            if (railroad == null)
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
        // With a railroad on this cell's expansion layer, each side is multiplied by that
        // railroad's neighbour entry, so a zero entry discards that side.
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


        // Offset 0,0 scores the cell itself: 1 for a train station or a railroad without a road, 2
        // for a road on a railroad.
        int isneavel = IsNeighbour(townMap, iCell, 0, 0);

        // Only perpendicular pairs are tested, never top with down or left with right. Example:
        // the cell holds a lone railroad (isneavel 1), and top and right each score 1, so 2 > 1
        // refuses it; one side scoring 2 is enough on its own.
        if ((top + right > 1) && isneavel == 1)
        {
            return false;
        }
        if ((top + left > 1) && isneavel == 1)
        {
            return false;
        }
        if ((down + right > 1) && isneavel == 1)
        {
            return false;
        }
        if ((down + left > 1) && isneavel == 1)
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
        // Removes the south and west extension bands to get playable coordinates. Example:
        // ColumnsEx 10, south 1, west 2 and iCell 35 give row 2, column 3.
        int iRow = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
        int iCol = iCell % townMap.ColumnsEx - townMap.mapExtension.west;

        // Neighbours outside the playable Rows by Columns area score 0.
        if ((iRow + offsetZ) >= townMap.Rows || (iRow + offsetZ) < 0)
        {
            return (0);
        }
        if ((iCol + offsetX) >= townMap.Columns || (iCol + offsetX) < 0)
        {
            return (0);
        }
        // Rebuilds the neighbour's extended index; in the example, offset (1, 0) gives 3 * 10 + 6
        // = 36.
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
        // Road plus railroad is tested first so it scores 2; a station or bare railroad scores 1,
        // and a road alone scores 0.
        if (road != null && railroad != null)
        {
            return (2);
        }
        if (trainStation != null || railroad != null)
        {
            return (1);
        }
        return 0;
    }

}
