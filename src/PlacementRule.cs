/*
 * Decides which town map cells accept a placed object, with one rule class per kind of object. The
 * rules index cells row-major over the extended width and read the map from LevelManager, or else
 * MapEditor. Most treat a cell as flat when its height is within 0.01 of zero. IsUpdatingCell and
 * IsUpdatingLinksCell say whether a placement should update the cell and its links; the base class
 * returns true for both and rejects every cell. The railroad rule also asks the active BuildTool
 * about the cells it holds, when that tool is a RailRoadTool.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class PlacementRule {
    /// <summary>
    /// The base rule accepts no cell; subclasses override it.
    /// </summary>
    public virtual bool IsValidCell(int iRow, int iCol) {
        return false;
    }
    public virtual bool IsUpdatingCell(int iRow, int iCol) {
        return true;
    }
    public virtual bool IsUpdatingLinksCell(int iRown, int iCol) {
        return true;
    }

    /// <summary>
    /// Prefers the level's map over the editor's and returns null when neither exists.
    /// </summary>
    public TownMap GetTownMap(){
        if (LevelManager.Instance != null) {
            return LevelManager.Instance.townMap;
        } else  if (MapEditor.Instance != null) {
            return MapEditor.Instance.townMap;
        } else {
            return null;
        }
    }
}

public class PlacementRule_Default: PlacementRule {

    public override bool IsValidCell(int iRow, int iCol) {
        TownMap townMap = GetTownMap();
        // Example: with ColumnsEx 20, row 3 column 5 is cell 65.
        int iCell = iRow * townMap.ColumnsEx + iCol;

        if (Mathf.Abs(townMap.m_townMapCells[iCell].height) > 0.01f) {
            return false;
        }

        // Any object or expansion already on the cell blocks placement.
        if (townMap.m_townMapCells[iCell].gameObject != null ||
            townMap.m_townMapCells[iCell].expansionObject != null) 
        {
            return false;
        }

        return true;
    }
}

public class PlacementRule_NoRailRoad : PlacementRule
{
    public override bool IsValidCell(int iRow, int iCol)
    {
        TownMap townMap = GetTownMap();
        int iCell = iRow * townMap.ColumnsEx + iCol;

        if (Mathf.Abs(townMap.m_townMapCells[iCell].height) > 0.01f)
        {
            return false;
        }

        // Only a railroad on the expansion object blocks; other objects and expansions are
        // allowed.
        if (townMap.m_townMapCells[iCell].expansionObject != null)
        {
            BuildingComponent_RailRoad railroad = townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_RailRoad>();
            if (railroad != null)
            {
                return false;
            }
        }

        return true;
    }
	public override bool IsUpdatingCell(int iRow, int iCol) { return false; }
}

public class PlacementRule_RailRoad : PlacementRule {
    public override bool IsValidCell(int iRow, int iCol) {
        TownMap townMap = GetTownMap();
        RailRoadTool railTool = BuildTool.Instance as RailRoadTool;
        int iCell = iRow * townMap.ColumnsEx + iCol;
        if (Mathf.Abs(townMap.m_townMapCells[iCell].height) > 0.01f) {
            return false;
        }
        // A regular object is allowed only if it is a road, so rails may cross a road.
        if (townMap.m_townMapCells[iCell].gameObject != null) {
            BuildingComponent_Road road = townMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_Road>();
            if (road == null) {
                return false;
            }
        }
        // A cell already holding an expansion is accepted without neighbour checks.
        if (townMap.m_townMapCells[iCell].expansionObject != null) {
            return true;
        }

        return TestNeighbours(townMap, iCell) && TestRoads(townMap, iCell);
    }

    /// <summary>
    /// With a road on the cell, counts road neighbours. More than two, or any two at right angles,
    /// is rejected, so only a straight road or a lone road end remains. Example: north and east
    /// give 1 + 1 = 2 and fail; north and south pass.
    /// </summary>
    private bool TestRoads(TownMap townMap, int iCell) {
        if (townMap.m_townMapCells[iCell].gameObject == null) {
            return true;
        }
        int isNorthRoad = IsNeighbour(townMap, iCell, 0, 1, true);
        int isSouthRoad = IsNeighbour(townMap, iCell, 0, -1, true);
        int isEastRoad = IsNeighbour(townMap, iCell, 1, 0, true);
        int isWestRoad = IsNeighbour(townMap, iCell, -1, 0, true);
        if (isNorthRoad + isSouthRoad + isEastRoad + isWestRoad > 2) {
            return false;
        }
        if (isNorthRoad + isEastRoad > 1) {
            return false;
        }
        if (isNorthRoad + isWestRoad > 1) {
            return false;
        }
        if (isSouthRoad + isEastRoad > 1) {
            return false;
        }
        if (isSouthRoad + isWestRoad > 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// With no object on the cell and no active build tool, any layout is accepted.
    /// </summary>
    private bool TestNeighbours(TownMap townMap, int iCell) {
        if (townMap.m_townMapCells[iCell].gameObject == null && !BuildTool.Instance) {
            return true;
        }

        int isNorthRoad = IsNeighbour(townMap, iCell, 0, 1);
        int isSouthRoad = IsNeighbour(townMap, iCell, 0, -1);
        int isEastRoad = IsNeighbour(townMap, iCell, 1, 0);
        int isWestRoad = IsNeighbour(townMap, iCell, -1, 0);

        int isNorthRoad2 = IsNeighbour(townMap, iCell, 0, 1, true);
        int isSouthRoad2 = IsNeighbour(townMap, iCell, 0, -1, true);
        int isEastRoad2 = IsNeighbour(townMap, iCell, 1, 0, true);
        int isWestRoad2 = IsNeighbour(townMap, iCell, -1, 0, true);
        // Offset 0,0 checks whether the cell itself holds a road.
        int isCenterRoad2 = IsNeighbour(townMap, iCell, 0, 0, true);

        // On a road cell, no side may have both a rail or station neighbour and a road neighbour.
        if (isCenterRoad2 == 1) {
            if (isNorthRoad + isNorthRoad2 > 1) {
                return false;
            }
            if (isSouthRoad + isSouthRoad2 > 1) {
                return false;
            }
            if (isEastRoad + isEastRoad2 > 1) {
                return false;
            }
            if (isWestRoad + isWestRoad2 > 1) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns 1 or 0. Offsets are column (X) and row (Z) steps. The cell is turned into map
    /// coordinates by subtracting the south and west extension, checked against Rows and Columns,
    /// then turned back. Example: with ColumnsEx 12, south 1 and west 2, cell 27 is row 1, column
    /// 1, and offset (1,0) gives (0+1+1)*12 + 1+1+2 = 28.
    /// </summary>
    private int IsNeighbour(TownMap townMap, int iCell, int offsetX, int offsetZ, bool getRoads = false) {
        int iRow = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
        int iCol = iCell % townMap.ColumnsEx - townMap.mapExtension.west;
        if (iRow + offsetZ >= townMap.Rows || iRow + offsetZ < 0) { return 0; }
        if (iCol + offsetX >= townMap.Columns || iCol + offsetX < 0) { return 0; }
        int offsetCell =
            (offsetZ + iRow + townMap.mapExtension.south) * townMap.ColumnsEx +
            offsetX + iCol + townMap.mapExtension.west;

        // Road mode counts the neighbour only if both it and this cell hold objects and the
        // neighbour's object is a road.
        if (getRoads) {
            if (townMap.m_townMapCells[offsetCell].gameObject != null
               && townMap.m_townMapCells[iCell].gameObject != null) {
                BuildingComponent_Road road = townMap.m_townMapCells[offsetCell].gameObject.GetComponent<BuildingComponent_Road>();
                if (road != null) {
                    return 1;
                }
            }
            return 0;

        }

        // Unity's bool conversion makes !BuildTool.Instance true when no tool exists.
        if (townMap.m_townMapCells[offsetCell].expansionObject == null && !BuildTool.Instance) {
            return 0;
        }
        BuildingComponent_TrainStation station = null;
        if (townMap.m_townMapCells[offsetCell].expansionObject) {
            station = townMap.m_townMapCells[offsetCell].expansionObject.GetComponent<BuildingComponent_TrainStation>();
        }

        // A neighbouring station counts.
        if (station != null) {
            return 1;
        }

        BuildingComponent_RailRoad rail = null;
        if (townMap.m_townMapCells[offsetCell].expansionObject) {
            rail = townMap.m_townMapCells[offsetCell].expansionObject.GetComponent<BuildingComponent_RailRoad>();
        }

        RailRoadTool railTool = BuildTool.Instance as RailRoadTool;
        // A built rail counts only with at most one neighbour, and a cell held by the rail tool
        // counts on the same terms.
        if (
            (rail && rail.GetNeighbours() <= 1)
            ||
            (railTool && railTool.IsCell(offsetCell) && railTool.CellHasObject(offsetCell) && railTool.CellNeighboursCount(offsetCell) <= 1)
            ) 
        {
            return 1;
        }
        return 0;
    }

    public override bool IsUpdatingCell(int iRow, int iCol) { return false; }
}

public class PlacementRule_Bridge : PlacementRule {
    public override bool IsValidCell(int iRow, int iCol) {
        TownMap townMap = GetTownMap();
        int iCell = iRow * townMap.ColumnsEx + iCol;

        // Only cells below height -0.5 with no object take a bridge.
        bool wasCell = (townMap.m_townMapCells[iCell].height < -0.5f);
        bool isExpansion = (townMap.m_townMapCells[iCell].gameObject != null);

        return wasCell && !isExpansion;
    }
}

/// <summary>
/// Accepts the same cells as a bridge, but placing it updates neither the cell nor its links.
/// </summary>
public class PlacementRule_BridgeSide : PlacementRule_Bridge {
    public override bool IsUpdatingCell(int iRow, int iCol) { return false; }
    public override bool IsUpdatingLinksCell(int iRown, int iCol) { return false; }
}

public class PlacementRule_BridgeEnd : PlacementRule {
    public override bool IsValidCell(int iRow, int iCol) {
        TownMap townMap = GetTownMap();
        int iCell = iRow * townMap.ColumnsEx + iCol;

        // Any flat cell is valid; objects on it are not checked.
        bool isCell = (Mathf.Abs(townMap.m_townMapCells[iCell].height) < 0.01f);

        return isCell;
    }
    public override bool IsUpdatingCell(int iRow, int iCol) { return false; }
    public override bool IsUpdatingLinksCell(int iRown, int iCol) { return false; }
}
