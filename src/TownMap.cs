using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The town's grid of TownMapCell. The playable Rows x Columns are surrounded by the mapExtension
/// band, giving RowsEx x ColumnsEx cells stored row by row: cell = row * ColumnsEx + col. Rows run
/// along local z, columns along local x, and the playable area is centred on the map's origin.
/// Each cell has a top quad in the terrain mesh of its sector, textured from its cell types or from
/// a sprite laid over it (SetSprite).
/// </summary>
public class TownMap : MonoBehaviour
{
    [Serializable]
    public class MapExtension
    {
        public int north;
        public int east;
        public int south;
        public int west;
    }

    /// <summary>
    /// A sprite laid over a block of top quads; cell (iRow, iCol) of an nRows x nCols block shows
    /// its part of the sprite.
    /// </summary>
    class TopQuad
    {
        public Sprite terrain;
        public Sprite mask;
        public int rotation;
        public int iRow, iCol, nRows, nCols;
    }

    class Sector
    {
        public GameObject gameObject;
        public Mesh mesh;
        public List<int> cells = new List<int>();
        public bool dirty;
    }

    public TownMapConfigAsset townMapConfig;

    /// <summary>
    /// Map data, one text asset per map, named as the map id. The first line is
    /// "size;rows;columns;north;east;south;west", each other line one cell:
    /// "row;column;cellType;iSprite;red;iSpriteRed;green;iSpriteGreen;blue;iSpriteBlue;sideN;iSpriteSideN;
    /// sideE;iSpriteSideE;sideS;iSpriteSideS;sideW;iSpriteSideW;iBlendSprite;blendMode;height;flags",
    /// row and column in the extended grid. Cells not listed take the config defaults, and so does
    /// a map with no data, at the size set below. Lines starting with '#' are skipped.
    /// </summary>
    public List<TextAsset> maps;
    public int rows = 32;
    public int columns = 32;
    public MapExtension mapExtension = new MapExtension();
    [SerializeField]
    private float m_cellSize = 1.0f;

    public Sprite defaultSprite;
    public Material terrainMaterial;
    public NavMeshGenerator navMeshGenerator;
    public LocalNavMeshBuilder localNavMeshBuilder;

    [NonSerialized]
    public TownMapCell[] m_townMapCells = new TownMapCell[0];

    private Sector[] m_sectors = new Sector[0];
    private int m_sectorRows = 1;
    private int m_sectorColumns = 1;
    private int m_sectorsPerRow = 1;
    private Dictionary<int, TopQuad> m_topQuads = new Dictionary<int, TopQuad>();
    // Cells each building laid its terrain sprite on: row, column, rows, columns.
    private Dictionary<BuildingInstance, int[]> m_buildingTerrain = new Dictionary<BuildingInstance, int[]>();

    public float CellSize { get { return m_cellSize; } }
    public int Rows { get { return rows; } }
    public int Columns { get { return columns; } }
    public int RowsEx { get { return rows + mapExtension.south + mapExtension.north; } }
    public int ColumnsEx { get { return columns + mapExtension.west + mapExtension.east; } }

    /// <summary>
    /// Extent of the playable area along local x.
    /// </summary>
    public float Width { get { return columns * m_cellSize; } }

    /// <summary>
    /// Extent of the playable area along local z.
    /// </summary>
    public float Depth { get { return rows * m_cellSize; } }

    #region Loading

    /// <summary>
    /// Rebuilds the grid from the map's data. In the game the map config comes from the builder
    /// asset; the map editor uses the one set on the map.
    /// </summary>
    public void LoadMap(string mapId)
    {
        if (LevelManager.Instance != null && LevelManager.Instance.builderAsset.townMapConfigAsset != null)
        {
            townMapConfig = LevelManager.Instance.builderAsset.townMapConfigAsset;
        }

        TextAsset mapData = maps == null ? null : maps.Find(x => x != null && x.name == mapId);
        List<TownMapCellData> cellData = new List<TownMapCellData>();
        if (mapData != null)
        {
            ParseMap(mapData.text, cellData);
        }
        else
        {
            Debug.LogWarning("TownMap: no data for map " + mapId + ", every cell takes the defaults");
        }

        int rowsEx = RowsEx;
        int columnsEx = ColumnsEx;
        m_townMapCells = new TownMapCell[rowsEx * columnsEx];
        for (int iRow = 0; iRow < rowsEx; iRow++)
        {
            for (int iCol = 0; iCol < columnsEx; iCol++)
            {
                TownMapCell cell = new TownMapCell();
                cell.Init(null, townMapConfig, iRow, iCol);
                m_townMapCells[iRow * columnsEx + iCol] = cell;
            }
        }

        // Sorted by row and column, so a cell listed twice keeps its last line.
        cellData.Sort();
        foreach (TownMapCellData data in cellData)
        {
            if (data.row >= 0 && data.row < rowsEx && data.column >= 0 && data.column < columnsEx)
            {
                m_townMapCells[data.row * columnsEx + data.column].Init(data, townMapConfig, data.row, data.column);
            }
        }

        m_topQuads.Clear();
        m_buildingTerrain.Clear();
        BuildMeshes();
        UpdateUVs(true);

        if (navMeshGenerator != null)
        {
            navMeshGenerator.quadList.Clear();
            navMeshGenerator.Resize(rowsEx, columnsEx);
            // The generator centres its grid on its transform; this moves that centre onto the
            // centre of the extended grid.
            navMeshGenerator.transform.localPosition = new Vector3(
                (mapExtension.east - mapExtension.west) * 0.5f * m_cellSize, 0,
                (mapExtension.north - mapExtension.south) * 0.5f * m_cellSize);
        }
    }

    private void ParseMap(string text, List<TownMapCellData> cellData)
    {
        string[] lines = text.Split('\n');
        foreach (string rawLine in lines)
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line[0] == '#')
            {
                continue;
            }

            string[] values = line.Split(';');
            if (values[0] == "size")
            {
                if (values.Length >= 7)
                {
                    rows = Util.ParseInt(values[1]);
                    columns = Util.ParseInt(values[2]);
                    mapExtension.north = Util.ParseInt(values[3]);
                    mapExtension.east = Util.ParseInt(values[4]);
                    mapExtension.south = Util.ParseInt(values[5]);
                    mapExtension.west = Util.ParseInt(values[6]);
                }
                continue;
            }

            if (values.Length < 22)
            {
                Debug.LogWarning("TownMap: skipped cell line " + line);
                continue;
            }

            TownMapCellData data = new TownMapCellData();
            data.row = Util.ParseInt(values[0]);
            data.column = Util.ParseInt(values[1]);
            data.cellType = values[2];
            data.iSprite = Util.ParseInt(values[3]);
            data.cellTypeRed = values[4];
            data.iSpriteRed = Util.ParseInt(values[5]);
            data.cellTypeGreen = values[6];
            data.iSpriteGreen = Util.ParseInt(values[7]);
            data.cellTypeBlue = values[8];
            data.iSpriteBlue = Util.ParseInt(values[9]);
            data.cellTypeSideN = values[10];
            data.iSpriteSideN = Util.ParseInt(values[11]);
            data.cellTypeSideE = values[12];
            data.iSpriteSideE = Util.ParseInt(values[13]);
            data.cellTypeSideS = values[14];
            data.iSpriteSideS = Util.ParseInt(values[15]);
            data.cellTypeSideW = values[16];
            data.iSpriteSideW = Util.ParseInt(values[17]);
            data.iBlendSprite = Util.ParseInt(values[18]);
            data.blendMode = Util.ParseInt(values[19]);
            data.height = Util.ParseFloat(values[20]);
            data.Flags = Util.ParseInt(values[21]);
            cellData.Add(data);
        }
    }

    /// <summary>
    /// Resets sprite indices that fall outside their cell type (or outside the config's blend
    /// sprites) and missing cell types to the defaults, and redraws the map if anything changed.
    /// </summary>
    public void TestTiles()
    {
        int iFixed = 0;
        foreach (TownMapCell cell in m_townMapCells)
        {
            iFixed += TestTile(ref cell.cellType, ref cell.iSprite);
            iFixed += TestTile(ref cell.cellTypeRed, ref cell.iSpriteRed);
            iFixed += TestTile(ref cell.cellTypeGreen, ref cell.iSpriteGreen);
            iFixed += TestTile(ref cell.cellTypeBlue, ref cell.iSpriteBlue);
            if (cell.iBlendSprite >= townMapConfig.blendSprites.Count)
            {
                cell.iBlendSprite = -1;
                iFixed++;
            }
        }

        if (iFixed > 0)
        {
            Debug.LogWarning("TownMap: " + iFixed + " invalid tiles reset");
            UpdateUVs(true);
        }
    }

    private int TestTile(ref TownMapCellType cellType, ref int iSprite)
    {
        int iFixed = 0;
        if (cellType == null)
        {
            cellType = townMapConfig.GetCellType(townMapConfig.defaultCellTypeTag.Value);
            iFixed++;
        }
        if (cellType != null && (iSprite < 0 || iSprite >= cellType.colorSprites.Count))
        {
            iSprite = 0;
            iFixed++;
        }
        return iFixed;
    }

    #endregion

    #region Coordinates

    /// <summary>
    /// The cell lookup is one-based: a point inside the cell (row, col) gives (row + 1, col + 1).
    /// That is why callers subtract one cell from world points and from building positions, whose
    /// footprint starts one row and one column before the cell found for their position. Returns
    /// -1 outside the extended grid; row and col are set either way.
    /// </summary>
    public int GetCellFromLocalCoord(Vector3 localPos, out int row, out int col)
    {
        col = Mathf.FloorToInt(localPos.x / m_cellSize + columns * 0.5f) + mapExtension.west + 1;
        row = Mathf.FloorToInt(localPos.z / m_cellSize + rows * 0.5f) + mapExtension.south + 1;
        if (row < 0 || row >= RowsEx || col < 0 || col >= ColumnsEx)
        {
            return -1;
        }
        return row * ColumnsEx + col;
    }

    public int GetCellFromLocalCoord(Vector3 localPos)
    {
        int row, col;
        return GetCellFromLocalCoord(localPos, out row, out col);
    }

    /// <summary>
    /// Local position of the centre of the cell, on the ground.
    /// </summary>
    public Vector3 GetCellCoord(int iCell)
    {
        int iRow = iCell / ColumnsEx;
        int iCol = iCell % ColumnsEx;
        return new Vector3(GetCellX(iCol) + m_cellSize * 0.5f, 0, GetCellZ(iRow) + m_cellSize * 0.5f);
    }

    private float GetCellX(int iCol)
    {
        return (iCol - mapExtension.west - columns * 0.5f) * m_cellSize;
    }

    private float GetCellZ(int iRow)
    {
        return (iRow - mapExtension.south - rows * 0.5f) * m_cellSize;
    }

    public Vector3 WorldToLocal(Vector3 worldPos)
    {
        return transform.InverseTransformPoint(worldPos);
    }

    /// <summary>
    /// Takes a point of the map plane: x along the columns, y along the rows.
    /// </summary>
    public Vector3 LocalToWorld(Vector2 localPos)
    {
        return transform.TransformPoint(new Vector3(localPos.x, 0, localPos.y));
    }

    /// <summary>
    /// Point of the map's ground plane under the screen point, seen from the main camera.
    /// </summary>
    public Vector3 ScreenToWorld(Vector2 screenPos)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return Vector3.zero;
        }

        Ray ray = camera.ScreenPointToRay(screenPos);
        Plane ground = new Plane(transform.up, transform.position);
        float fDistance;
        if (ground.Raycast(ray, out fDistance))
        {
            return ray.GetPoint(fDistance);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// True when the cell lies in the playable area, outside the extension band.
    /// </summary>
    public bool IsInPlayableArea(int iRow, int iCol)
    {
        return iRow >= mapExtension.south && iRow < mapExtension.south + rows &&
            iCol >= mapExtension.west && iCol < mapExtension.west + columns;
    }

    #endregion

    #region Buildings

    /// <summary>
    /// Takes removeBuilding off the cells of its layer, then puts addBuilding on the cells of its
    /// footprint that the placement mesh updates. Passing the same building for both moves it.
    /// The building's terrain sprite follows it.
    /// </summary>
    public void UpdateMap(BuildingInstance removeBuilding, BuildingInstance addBuilding)
    {
        if (removeBuilding != null)
        {
            BuildingLayer layer = removeBuilding.buildingAsset.buildingLayer;
            GameObject removeObject = removeBuilding.gameObject;
            foreach (TownMapCell cell in m_townMapCells)
            {
                if (cell.GetObjectBylayer(layer) == removeObject)
                {
                    SetCellObject(cell, layer, null);
                }
            }

            int[] terrainRect;
            if (m_buildingTerrain.TryGetValue(removeBuilding, out terrainRect))
            {
                RestoreTopQuads(terrainRect[0], terrainRect[1], terrainRect[2], terrainRect[3]);
                m_buildingTerrain.Remove(removeBuilding);
            }
        }

        if (addBuilding != null)
        {
            BuildingLayer layer = addBuilding.buildingAsset.buildingLayer;
            int row, col;
            GetCellFromLocalCoord(addBuilding.transform.localPosition, out row, out col);
            row--;
            col--;

            PlacementMesh placementMesh = addBuilding.model != null ? addBuilding.model.placementMesh : null;
            int iRows = placementMesh != null ? placementMesh.rows : 1;
            int iColumns = placementMesh != null ? placementMesh.columns : 1;
            for (int a = 0; a < iRows; a++)
            {
                for (int b = 0; b < iColumns; b++)
                {
                    if (row + a < 0 || row + a >= RowsEx || col + b < 0 || col + b >= ColumnsEx)
                    {
                        continue;
                    }
                    if (placementMesh == null || placementMesh.IsUpdatingCell(a, b, row, col))
                    {
                        SetCellObject(m_townMapCells[(row + a) * ColumnsEx + col + b], layer, addBuilding.gameObject);
                    }
                }
            }

            BuildingAsset asset = addBuilding.buildingAsset;
            if (asset.terrainSprite != null)
            {
                // The ignored cells are margins of the footprint: x west, y south, z east, w north.
                Vector4 ignored = asset.ingnoredTerrainSpriteCells;
                int[] terrainRect = new int[] {
                    row + (int)ignored.y, col + (int)ignored.x,
                    iRows - (int)ignored.y - (int)ignored.w, iColumns - (int)ignored.x - (int)ignored.z };
                if (terrainRect[2] > 0 && terrainRect[3] > 0)
                {
                    SetSprite(terrainRect[0], terrainRect[1], terrainRect[2], terrainRect[3], asset.terrainSprite, asset.terrainMaskSprite, (int)addBuilding.Rotation);
                    m_buildingTerrain[addBuilding] = terrainRect;
                }
            }
        }

        UpdateUVs(false);
    }

    private static void SetCellObject(TownMapCell cell, BuildingLayer layer, GameObject obj)
    {
        if (layer == BuildingLayer.expansion)
        {
            cell.expansionObject = obj;
        }
        else
        {
            cell.gameObject = obj;
        }
    }

    /// <summary>
    /// Whether the building's footprint could start at the cell: it must lie in the playable area
    /// and every footprint cell must pass its placement rule. Without a building only the cell
    /// itself is checked against the playable area.
    /// </summary>
    public bool TestCell(int iRow, int iCol, BuildingInstance building)
    {
        if (!IsInPlayableArea(iRow, iCol))
        {
            return false;
        }

        if (building == null || building.model == null || building.model.placementMesh == null)
        {
            return true;
        }

        PlacementMesh placementMesh = building.model.placementMesh;
        for (int a = 0; a < placementMesh.rows; a++)
        {
            for (int b = 0; b < placementMesh.columns; b++)
            {
                if (!placementMesh.IsValidCell(a, b, iRow, iCol))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// First of the north, east, south and west neighbours that passes TestCell, or -1.
    /// </summary>
    public int GetNeighborCell(int iRow, int iCol, BuildingInstance building)
    {
        int[] rowOffsets = { 1, 0, -1, 0 };
        int[] colOffsets = { 0, 1, 0, -1 };
        for (int i = 0; i < 4; i++)
        {
            if (TestCell(iRow + rowOffsets[i], iCol + colOffsets[i], building))
            {
                return (iRow + rowOffsets[i]) * ColumnsEx + iCol + colOffsets[i];
            }
        }
        return -1;
    }

    #endregion

    #region Roads

    private bool IsRoadCell(int iCell)
    {
        GameObject obj = m_townMapCells[iCell].gameObject;
        return obj != null && (obj.GetComponent<BuildingComponent_Road>() != null || obj.GetComponent<BuildingComponent_BridgeRoad>() != null);
    }

    /// <summary>
    /// Road cell nearest to the cell under the world position (in rows and columns), or -1 when
    /// the map has no road.
    /// </summary>
    public int GetClosestRoadCell(Vector3 worldPos)
    {
        int row, col;
        GetCellFromLocalCoord(WorldToLocal(worldPos) - Vector3.one * m_cellSize, out row, out col);

        int iBest = -1;
        int iBestDistance = int.MaxValue;
        for (int iCell = 0; iCell < m_townMapCells.Length; iCell++)
        {
            if (!IsRoadCell(iCell))
            {
                continue;
            }
            int dRow = iCell / ColumnsEx - row;
            int dCol = iCell % ColumnsEx - col;
            int iDistance = dRow * dRow + dCol * dCol;
            if (iDistance < iBestDistance)
            {
                iBestDistance = iDistance;
                iBest = iCell;
            }
        }
        return iBest;
    }

    public int GetRandomConnectedRoadCell(int iCell)
    {
        List<int> pathCells = null;
        return GetRandomConnectedRoadCell(iCell, ref pathCells);
    }

    /// <summary>
    /// A random road cell reachable from iCell over roads, iCell itself included; -1 for a cell
    /// that is not a road. When pathCells is given it receives the cells from iCell to the result.
    /// </summary>
    public int GetRandomConnectedRoadCell(int iCell, ref List<int> pathCells)
    {
        if (pathCells != null)
        {
            pathCells.Clear();
        }
        if (iCell < 0 || iCell >= m_townMapCells.Length || !IsRoadCell(iCell))
        {
            return -1;
        }

        // Breadth-first over the four neighbours, remembering where each cell was reached from.
        Dictionary<int, int> cameFrom = new Dictionary<int, int>();
        List<int> reached = new List<int>();
        cameFrom[iCell] = -1;
        reached.Add(iCell);
        for (int i = 0; i < reached.Count; i++)
        {
            int current = reached[i];
            int row = current / ColumnsEx;
            int col = current % ColumnsEx;
            int[] neighbours = {
                row + 1 < RowsEx ? current + ColumnsEx : -1,
                col + 1 < ColumnsEx ? current + 1 : -1,
                row > 0 ? current - ColumnsEx : -1,
                col > 0 ? current - 1 : -1 };
            foreach (int next in neighbours)
            {
                if (next >= 0 && !cameFrom.ContainsKey(next) && IsRoadCell(next))
                {
                    cameFrom[next] = current;
                    reached.Add(next);
                }
            }
        }

        int result = reached[UnityEngine.Random.Range(0, reached.Count)];
        if (pathCells != null)
        {
            for (int cell = result; cell >= 0; cell = cameFrom[cell])
            {
                pathCells.Insert(0, cell);
            }
        }
        return result;
    }

    #endregion

    #region Navigation

    public void AddNavMeshTile(int iCell)
    {
        navMeshGenerator.AddQuad(iCell / ColumnsEx, iCell % ColumnsEx);
    }

    public void RemoveNavMeshTile(int iCell)
    {
        navMeshGenerator.RemoveQuad(iCell / ColumnsEx, iCell % ColumnsEx);
    }

    /// <summary>
    /// Rebuilds the walkable mesh from the tiles and has the nav mesh built again from it.
    /// </summary>
    public void UpdateNavMesh(bool bAsync)
    {
        navMeshGenerator.CreateMesh();
        if (localNavMeshBuilder != null)
        {
            localNavMeshBuilder.UpdateNavMesh(bAsync);
        }
    }

    #endregion

    #region Terrain mesh

    public int GetSectorByCell(int iCell)
    {
        int iRow = iCell / ColumnsEx;
        int iCol = iCell % ColumnsEx;
        return (iRow / m_sectorRows) * m_sectorsPerRow + iCol / m_sectorColumns;
    }

    /// <summary>
    /// One mesh per sector of sectorRows x sectorColumns cells (the whole map when the config sets
    /// no sector size), with one quad per cell that is not cut out, at the cell's height.
    /// </summary>
    private void BuildMeshes()
    {
        foreach (Sector sector in m_sectors)
        {
            if (sector.gameObject != null)
            {
                Destroy(sector.gameObject);
            }
        }

        m_sectorRows = townMapConfig.sectorRows > 0 ? townMapConfig.sectorRows : Mathf.Max(1, RowsEx);
        m_sectorColumns = townMapConfig.sectorColumns > 0 ? townMapConfig.sectorColumns : Mathf.Max(1, ColumnsEx);
        m_sectorsPerRow = (ColumnsEx + m_sectorColumns - 1) / m_sectorColumns;
        int iSectorRows = (RowsEx + m_sectorRows - 1) / m_sectorRows;
        m_sectors = new Sector[iSectorRows * m_sectorsPerRow];

        for (int i = 0; i < m_sectors.Length; i++)
        {
            Sector sector = new Sector();
            sector.gameObject = new GameObject("Sector" + i);
            sector.gameObject.transform.SetParent(transform, false);
            sector.mesh = new Mesh();
            sector.gameObject.AddComponent<MeshFilter>().sharedMesh = sector.mesh;
            sector.gameObject.AddComponent<MeshRenderer>().sharedMaterial = terrainMaterial;
            m_sectors[i] = sector;
        }

        for (int iCell = 0; iCell < m_townMapCells.Length; iCell++)
        {
            if (!m_townMapCells[iCell].cutOut)
            {
                m_sectors[GetSectorByCell(iCell)].cells.Add(iCell);
            }
        }

        foreach (Sector sector in m_sectors)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            foreach (int iCell in sector.cells)
            {
                float x = GetCellX(iCell % ColumnsEx);
                float z = GetCellZ(iCell / ColumnsEx);
                float y = m_townMapCells[iCell].height;
                int v = vertices.Count;
                // Bottom-left, bottom-right, top-left, top-right, the order of Sprite.uv.
                vertices.Add(new Vector3(x, y, z));
                vertices.Add(new Vector3(x + m_cellSize, y, z));
                vertices.Add(new Vector3(x, y, z + m_cellSize));
                vertices.Add(new Vector3(x + m_cellSize, y, z + m_cellSize));
                triangles.AddRange(new int[] { v, v + 2, v + 1, v + 2, v + 3, v + 1 });
            }
            sector.mesh.vertices = vertices.ToArray();
            sector.mesh.triangles = triangles.ToArray();
            sector.mesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Lays the sprite and its mask over the top quads of rows x columns cells from (row, col),
    /// rotated by quarter turns; cells outside the grid are skipped. Shown at the next UpdateUVs.
    /// </summary>
    public void SetSprite(int iRow, int iCol, int iRows, int iCols, Sprite terrain, Sprite mask, int rotation)
    {
        for (int a = 0; a < iRows; a++)
        {
            for (int b = 0; b < iCols; b++)
            {
                if (iRow + a < 0 || iRow + a >= RowsEx || iCol + b < 0 || iCol + b >= ColumnsEx)
                {
                    continue;
                }
                int iCell = (iRow + a) * ColumnsEx + iCol + b;
                TopQuad quad = new TopQuad();
                quad.terrain = terrain;
                quad.mask = mask;
                quad.rotation = rotation;
                quad.iRow = a;
                quad.iCol = b;
                quad.nRows = iRows;
                quad.nCols = iCols;
                m_topQuads[iCell] = quad;
                MarkDirty(iCell);
            }
        }
    }

    /// <summary>
    /// Gives the top quads back their cells' own sprites.
    /// </summary>
    public void RestoreTopQuads(int iRow, int iCol, int iRows = 1, int iCols = 1)
    {
        for (int a = 0; a < iRows; a++)
        {
            for (int b = 0; b < iCols; b++)
            {
                int iCell = (iRow + a) * ColumnsEx + iCol + b;
                if (iRow + a >= 0 && iRow + a < RowsEx && iCol + b >= 0 && iCol + b < ColumnsEx)
                {
                    m_topQuads.Remove(iCell);
                    MarkDirty(iCell);
                }
            }
        }
    }

    private void MarkDirty(int iCell)
    {
        int iSector = GetSectorByCell(iCell);
        if (iSector < m_sectors.Length)
        {
            m_sectors[iSector].dirty = true;
        }
    }

    /// <summary>
    /// Refreshes the texture coordinates of every sector, or with bRefreshAll false of the sectors
    /// changed since their last refresh.
    /// </summary>
    public void UpdateUVs(bool bRefreshAll = true)
    {
        for (int i = 0; i < m_sectors.Length; i++)
        {
            if (bRefreshAll || m_sectors[i].dirty)
            {
                UpdateSectorUVs(m_sectors[i]);
            }
        }
    }

    public void UpdateUVs(int iSector, bool bRefreshAll)
    {
        if (iSector >= 0 && iSector < m_sectors.Length)
        {
            m_sectors[iSector].dirty = true;
        }
        UpdateUVs(bRefreshAll);
    }

    /// <summary>
    /// Channel 0 holds the main sprite, 1 to 3 the red, green and blue ranges and 4 the blend
    /// sprite, turned by the blend mode (1 to 4 are quarter turns, 5 is unturned; 0 shows none).
    /// A sprite laid over a quad fills channel 0 and its mask channel 4.
    /// </summary>
    private void UpdateSectorUVs(Sector sector)
    {
        List<Vector4>[] channels = new List<Vector4>[5];
        for (int c = 0; c < channels.Length; c++)
        {
            channels[c] = new List<Vector4>(sector.cells.Count * 4);
        }

        foreach (int iCell in sector.cells)
        {
            TownMapCell cell = m_townMapCells[iCell];
            TopQuad quad;
            if (m_topQuads.TryGetValue(iCell, out quad))
            {
                AddQuadUVs(channels[0], quad.terrain, quad.rotation, quad.iRow, quad.iCol, quad.nRows, quad.nCols);
                AddQuadUVs(channels[1], null, 0, 0, 0, 1, 1);
                AddQuadUVs(channels[2], null, 0, 0, 0, 1, 1);
                AddQuadUVs(channels[3], null, 0, 0, 0, 1, 1);
                AddQuadUVs(channels[4], quad.mask, quad.rotation, quad.iRow, quad.iCol, quad.nRows, quad.nCols);
            }
            else
            {
                int blendRotation = (cell.blendMode >= 1 && cell.blendMode <= 4) ? cell.blendMode - 1 : 0;
                AddQuadUVs(channels[0], cell.GetSprite(townMapConfig, TownMapCell.SpriteMode.main, defaultSprite), cell.rotateMainSprite ? blendRotation : 0, 0, 0, 1, 1);
                AddQuadUVs(channels[1], cell.GetSprite(townMapConfig, TownMapCell.SpriteMode.red, defaultSprite), 0, 0, 0, 1, 1);
                AddQuadUVs(channels[2], cell.GetSprite(townMapConfig, TownMapCell.SpriteMode.green, defaultSprite), 0, 0, 0, 1, 1);
                AddQuadUVs(channels[3], cell.GetSprite(townMapConfig, TownMapCell.SpriteMode.blue, defaultSprite), 0, 0, 0, 1, 1);
                AddQuadUVs(channels[4], cell.blendMode == 0 ? null : cell.GetSprite(townMapConfig, TownMapCell.SpriteMode.blend, null), blendRotation, 0, 0, 1, 1);
            }
        }

        for (int c = 0; c < channels.Length; c++)
        {
            sector.mesh.SetUVs(c, channels[c]);
        }
        sector.dirty = false;
    }

    /// <summary>
    /// Adds the four corners (bottom-left, bottom-right, top-left, top-right) of part (iRow, iCol)
    /// of an nRows x nCols split of the sprite, turned clockwise by quarter turns. No sprite gives
    /// zeros.
    /// </summary>
    private static void AddQuadUVs(List<Vector4> uvs, Sprite sprite, int rotation, int iRow, int iCol, int nRows, int nCols)
    {
        if (sprite == null)
        {
            for (int i = 0; i < 4; i++)
            {
                uvs.Add(Vector4.zero);
            }
            return;
        }

        Vector2[] spriteUV = sprite.uv;
        Vector2 uvMin = spriteUV[0];
        Vector2 uvMax = spriteUV[3];
        for (int i = 0; i < 4; i++)
        {
            Vector2 p = new Vector2((float)(iCol + (i & 1)) / nCols, (float)(iRow + (i >> 1)) / nRows);
            for (int r = 0; r < (rotation & 3); r++)
            {
                p = new Vector2(1.0f - p.y, p.x);
            }
            uvs.Add(new Vector4(Mathf.Lerp(uvMin.x, uvMax.x, p.x), Mathf.Lerp(uvMin.y, uvMax.y, p.y), 0, 0));
        }
    }

    #endregion
}
