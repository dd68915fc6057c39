using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared part of RoadTool and RailRoadTool: a path of cells drawn with the finger from a start
/// cell, first along the columns then along the rows, shown with a coloured placement tile per
/// cell and start and end markers, and turned into one building per valid cell on accept. The tool
/// sits in the children of its own temporary building, which Close removes.
/// </summary>
public abstract class PathTool : BuildTool
{
    [Serializable]
    public class AssetTile
    {
        public int iCell;
        public bool valid;
        public GameObject placement;
    }

    /// <summary>
    /// When set, the start cell stays where it is and drags move the end of the path; when not,
    /// the first drag moves the whole one-cell path, and fixes its start when it ends.
    /// </summary>
    [HideInInspector]
    public bool freezFirstPosition = false;

    [NonSerialized]
    public List<AssetTile> assetTiles = new List<AssetTile>();
    [NonSerialized]
    public List<int> temporaryTiles = new List<int>();

    public Color invalidColor = new Color(1.0f, 0.0f, 0.0f, 0.5f);

    private GameObject m_startGeometry;
    private GameObject m_endGeometry;
    private GameObject m_placementPrefab;
    private Color m_placementColor;
    private PlacementRule m_placementRule;
    private BuildingAsset m_buildingAsset;
    private int m_maxTiles;
    private int m_startCell = -1;
    private int m_endCell = -1;
    private bool m_bDragging = false;

    /// <summary>
    /// Whether the cell already holds what the tool builds, so no building is made for it.
    /// </summary>
    protected abstract bool IsBuilt(TownMap townMap, int iCell);

    protected void InitTool(GameObject startGeometry, GameObject endGeometry, GameObject placementPrefab, Color placementColor,
        SubclassPropertyPlacementRule placementRule, PlacementRule defaultRule, BuildingAsset buildingAsset, int maxTiles)
    {
        ms_instance = this;
        if (m_startGeometry == null && startGeometry != null)
        {
            m_startGeometry = Instantiate(startGeometry, GetTownMap().transform);
        }
        if (m_endGeometry == null && endGeometry != null)
        {
            m_endGeometry = Instantiate(endGeometry, GetTownMap().transform);
        }
        m_placementPrefab = placementPrefab;
        m_placementColor = placementColor;
        m_placementRule = placementRule != null ? placementRule.GetObject() : null;
        if (m_placementRule == null)
        {
            m_placementRule = defaultRule;
        }
        m_buildingAsset = buildingAsset;
        m_maxTiles = maxTiles;
    }

    protected TownMap GetTownMap()
    {
        if (LevelManager.Instance != null)
        {
            return LevelManager.Instance.townMap;
        }
        return MapEditor.Instance != null ? MapEditor.Instance.townMap : null;
    }

    /// <summary>
    /// The cell a building placed at the position would start at.
    /// </summary>
    private int GetCellAt(TownMap townMap, Vector3 worldPos)
    {
        return townMap.GetCellFromLocalCoord(townMap.WorldToLocal(worldPos) - Vector3.one * townMap.CellSize);
    }

    public void PlaceFirtsTile()
    {
        PlaceAt(transform.position, true);
    }

    /// <summary>
    /// Moves the end of the path to the cell under the position, and the start too when bFirst,
    /// when there is no start yet or while the start is not fixed.
    /// </summary>
    protected void PlaceAt(Vector3 worldPos, bool bFirst)
    {
        TownMap townMap = GetTownMap();
        int iCell = GetCellAt(townMap, worldPos);
        if (iCell < 0)
        {
            return;
        }
        if (bFirst || m_startCell < 0 || !freezFirstPosition)
        {
            m_startCell = iCell;
        }
        m_endCell = iCell;
        UpdatePath(townMap);
    }

    private void UpdatePath(TownMap townMap)
    {
        int columnsEx = townMap.ColumnsEx;
        int startRow = m_startCell / columnsEx, startCol = m_startCell % columnsEx;
        int endRow = m_endCell / columnsEx, endCol = m_endCell % columnsEx;

        temporaryTiles.Clear();
        for (int iCol = startCol; ; iCol += Math.Sign(endCol - startCol))
        {
            temporaryTiles.Add(startRow * columnsEx + iCol);
            if (iCol == endCol)
            {
                break;
            }
        }
        for (int iRow = startRow; iRow != endRow; )
        {
            iRow += Math.Sign(endRow - startRow);
            temporaryTiles.Add(iRow * columnsEx + endCol);
        }
        if (m_maxTiles > 0 && temporaryTiles.Count > m_maxTiles)
        {
            temporaryTiles.RemoveRange(m_maxTiles, temporaryTiles.Count - m_maxTiles);
        }

        // All tiles of the path are listed before any is tested, as the rules look at the
        // planned neighbours.
        ClearTiles();
        foreach (int iCell in temporaryTiles)
        {
            AssetTile tile = new AssetTile();
            tile.iCell = iCell;
            assetTiles.Add(tile);
        }

        foreach (AssetTile tile in assetTiles)
        {
            int iRow = tile.iCell / columnsEx, iCol = tile.iCell % columnsEx;
            tile.valid = townMap.IsInPlayableArea(iRow, iCol) && m_placementRule.IsValidCell(iRow, iCol);
            Vector3 corner = townMap.GetCellCoord(tile.iCell) - new Vector3(0.5f, 0, 0.5f) * townMap.CellSize;
            if (m_placementPrefab != null)
            {
                tile.placement = Instantiate(m_placementPrefab, townMap.transform);
                tile.placement.transform.localPosition = corner;
                foreach (Renderer renderer in tile.placement.GetComponentsInChildren<Renderer>())
                {
                    renderer.material.color = tile.valid ? m_placementColor : invalidColor;
                }
            }
        }

        PlaceMarker(townMap, m_startGeometry, temporaryTiles[0]);
        PlaceMarker(townMap, m_endGeometry, temporaryTiles[temporaryTiles.Count - 1]);
    }

    private static void PlaceMarker(TownMap townMap, GameObject marker, int iCell)
    {
        if (marker != null)
        {
            marker.SetActive(true);
            marker.transform.localPosition = townMap.GetCellCoord(iCell);
        }
    }

    private void ClearTiles()
    {
        foreach (AssetTile tile in assetTiles)
        {
            if (tile.placement != null)
            {
                Destroy(tile.placement);
            }
        }
        assetTiles.Clear();
    }

    public bool IsCell(int iCell)
    {
        return temporaryTiles.Contains(iCell);
    }

    /// <summary>
    /// Whether the path's tile at the cell is valid, so a building will stand there.
    /// </summary>
    public bool CellHasObject(int iCell)
    {
        AssetTile tile = assetTiles.Find(x => x.iCell == iCell);
        return tile != null && tile.valid;
    }

    /// <summary>
    /// Number of path tiles next to the cell, leaving out the north, south, west or east side
    /// when its ignore value is not 0.
    /// </summary>
    public int CellNeighboursCount(int iCell, int ignoreNorth = 0, int ignoreSouth = 0, int ignoreWest = 0, int ignoreEast = 0)
    {
        TownMap townMap = GetTownMap();
        int count = 0;
        count += (ignoreNorth == 0 && IsCell(iCell + townMap.ColumnsEx)) ? 1 : 0;
        count += (ignoreSouth == 0 && IsCell(iCell - townMap.ColumnsEx)) ? 1 : 0;
        count += (ignoreWest == 0 && iCell % townMap.ColumnsEx > 0 && IsCell(iCell - 1)) ? 1 : 0;
        count += (ignoreEast == 0 && iCell % townMap.ColumnsEx < townMap.ColumnsEx - 1 && IsCell(iCell + 1)) ? 1 : 0;
        return count;
    }

    /// <summary>
    /// Clears the path; with bKeepStart the start cell stays for a new drag.
    /// </summary>
    protected void ResetPath(bool bKeepStart)
    {
        ClearTiles();
        temporaryTiles.Clear();
        m_endCell = bKeepStart ? m_startCell : -1;
        if (!bKeepStart)
        {
            m_startCell = -1;
            freezFirstPosition = false;
        }
        m_bDragging = false;
    }

    /// <summary>
    /// Makes and accepts a building on each valid tile that does not hold one yet, as the tool's
    /// own temporary building would be accepted, then closes the tool. As the building list's drop,
    /// a piece the player can't pay for is not laid and the message shows; the path stops there.
    /// </summary>
    protected void CreatePath()
    {
        TownMap townMap = GetTownMap();
        BuildingManager buildingManager = BuildingManager.Instance;
        // The tool is no longer the active one: each piece joins the pieces accepted before it, as
        // when they are laid one by one (a planned tile would count only at the path's ends).
        if (ms_instance == this)
        {
            ms_instance = null;
        }
        BuildingWidgetBuildingItemData itemData = new BuildingWidgetBuildingItemData(m_buildingAsset);
        foreach (AssetTile tile in assetTiles)
        {
            if (!tile.valid || IsBuilt(townMap, tile.iCell) || m_buildingAsset == null)
            {
                continue;
            }
            if (!itemData.CanAfford())
            {
                WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(itemData.GetBuildCost().mainCosts, false));
                break;
            }

            Vector3 position = townMap.GetCellCoord(tile.iCell) - new Vector3(0.5f, 0, 0.5f) * townMap.CellSize;
            BuildingInstance building = BuildingInstance.CreateInstance(m_buildingAsset, position, 0, townMap.gameObject);
            if (buildingManager != null)
            {
                building.id = buildingManager.m_crtBuildingId++;
                building.SetName();
                buildingManager.buildingList.Add(building);
                if (building.GetComponent<BuildingComponent_Build>() == null)
                {
                    building.SetSuspended(false);
                    building.currentState = buildingManager.buildingStates.normalState.stateId.Value;
                }
            }
            building.OnAccept(townMap, m_buildingAsset.serializeObject, m_buildingAsset.serializeObject);
        }
        SaveJoinedPieces(townMap);
        Close();
    }

    /// <summary>
    /// A piece's saved data was written when it was accepted; the pieces on and next to the path
    /// joined the later ones since, so they are saved again.
    /// </summary>
    private void SaveJoinedPieces(TownMap townMap)
    {
        if (m_buildingAsset == null || !m_buildingAsset.serializeObject)
        {
            return;
        }
        HashSet<GameObject> saved = new HashSet<GameObject>();
        foreach (AssetTile tile in assetTiles)
        {
            foreach (int iCell in new[] { tile.iCell, tile.iCell - 1, tile.iCell + 1, tile.iCell - townMap.ColumnsEx, tile.iCell + townMap.ColumnsEx })
            {
                GameObject obj = iCell >= 0 && iCell < townMap.m_townMapCells.Length ? townMap.m_townMapCells[iCell].GetObjectBylayer(m_buildingAsset.buildingLayer) : null;
                BuildingInstance piece = obj != null ? obj.GetComponent<BuildingInstance>() : null;
                if (piece != null && piece.buildingAsset == m_buildingAsset && saved.Add(obj))
                {
                    piece.Save();
                }
            }
        }
    }

    /// <summary>
    /// Removes the path, the markers and the tool's building, and gives the input back.
    /// </summary>
    public void Close()
    {
        ResetPath(false);
        if (m_startGeometry != null)
        {
            Destroy(m_startGeometry);
        }
        if (m_endGeometry != null)
        {
            Destroy(m_endGeometry);
        }
        if (ms_instance == this)
        {
            ms_instance = null;
        }
        freezInput = false;
        Gfx2DInputManager.ReleaseInput();

        BuildingInstance toolBuilding = GetComponentInParent<BuildingInstance>();
        if (toolBuilding != null)
        {
            GetTownMap().UpdateMap(toolBuilding, null);
            BuildingManager buildingManager = BuildingManager.Instance;
            if (buildingManager != null)
            {
                // m_tempBuilding stays: the menu's accept or reject that closes the tool still reads it.
                buildingManager.buildingList.Remove(toolBuilding);
                if (buildingManager.m_selectedBuilding == toolBuilding)
                {
                    buildingManager.SetSelectedBuilding(null);
                }
            }
            Destroy(toolBuilding.gameObject);
        }
    }

    /// <summary>
    /// A touch that starts on the path draws it and keeps the map from moving until it ends.
    /// </summary>
    public override void OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        TownMap townMap = GetTownMap();
        Vector3 worldPos = townMap.ScreenToWorld(Gfx2DInputManager.Instance.canvas.CanvasToScreen(canvasPosition));
        switch (inputType)
        {
            case Gfx2DInputTypeEnum.down:
                m_bDragging = IsCell(GetCellAt(townMap, worldPos));
                freezInput = m_bDragging;
                break;
            case Gfx2DInputTypeEnum.beginDrag:
            case Gfx2DInputTypeEnum.drag:
                if (m_bDragging)
                {
                    PlaceAt(worldPos, false);
                }
                break;
            case Gfx2DInputTypeEnum.up:
            case Gfx2DInputTypeEnum.endDrag:
            case Gfx2DInputTypeEnum.cancelDrag:
                if (m_bDragging)
                {
                    m_bDragging = false;
                    freezInput = false;
                    freezFirstPosition = true;
                }
                break;
        }
    }
}
