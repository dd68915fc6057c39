using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part of a bridge model: makes the bridge's cells walkable and gives its deck the sprite of the
/// road it joins.
/// </summary>
public class BridgeRoadHelper : MonoBehaviour
{
    [Serializable]
    public class RoadSprite
    {
        public string roadId;
        public Sprite sprite;
    }

    public List<Sprite3D> deckSprites;
    public List<RoadSprite> roadSprites;
    public Sprite defaultSprite;

    private List<int> m_navMeshTiles = new List<int>();

    private TownMap GetTownMap()
    {
        if (LevelManager.Instance != null)
        {
            return LevelManager.Instance.townMap;
        }
        return MapEditor.Instance != null ? MapEditor.Instance.townMap : null;
    }

    private List<int> GetBridgeCells(TownMap townMap)
    {
        List<int> cells = new List<int>();
        BuildingInstance building = GetComponentInParent<BuildingInstance>();
        for (int iCell = 0; building != null && iCell < townMap.m_townMapCells.Length; iCell++)
        {
            if (townMap.m_townMapCells[iCell].gameObject == building.gameObject)
            {
                cells.Add(iCell);
            }
        }
        return cells;
    }

    /// <summary>
    /// Takes the nav mesh tiles the bridge added last time away and, with bAdd, adds those of the
    /// cells it stands on now.
    /// </summary>
    public void UpdateBridge(bool bAdd)
    {
        TownMap townMap = GetTownMap();
        if (townMap == null)
        {
            return;
        }

        foreach (int iCell in m_navMeshTiles)
        {
            townMap.RemoveNavMeshTile(iCell);
        }
        m_navMeshTiles.Clear();

        if (bAdd)
        {
            m_navMeshTiles.AddRange(GetBridgeCells(townMap));
            foreach (int iCell in m_navMeshTiles)
            {
                townMap.AddNavMeshTile(iCell);
            }
        }
        townMap.UpdateNavMesh(false);
    }

    /// <summary>
    /// Shows on the deck the sprite set for the road roadID, by default the first road that
    /// touches the bridge; the default sprite when no sprite is set for it.
    /// </summary>
    public void UpdateBridgeSprite(string roadID = null)
    {
        if (string.IsNullOrEmpty(roadID))
        {
            roadID = GetConnectedRoadId();
        }

        RoadSprite roadSprite = roadSprites == null ? null : roadSprites.Find(x => x.roadId == roadID);
        Sprite sprite = roadSprite != null ? roadSprite.sprite : defaultSprite;
        if (deckSprites != null)
        {
            foreach (Sprite3D deckSprite in deckSprites)
            {
                deckSprite.sprite = sprite;
            }
        }
    }

    private string GetConnectedRoadId()
    {
        TownMap townMap = GetTownMap();
        if (townMap == null)
        {
            return null;
        }

        List<int> cells = GetBridgeCells(townMap);
        foreach (int iCell in cells)
        {
            int[] neighbours = { iCell + townMap.ColumnsEx, iCell + 1, iCell - townMap.ColumnsEx, iCell - 1 };
            foreach (int iNeighbour in neighbours)
            {
                if (iNeighbour < 0 || iNeighbour >= townMap.m_townMapCells.Length || cells.Contains(iNeighbour))
                {
                    continue;
                }
                GameObject obj = townMap.m_townMapCells[iNeighbour].gameObject;
                if (obj != null && obj.GetComponent<BuildingComponent_Road>() != null)
                {
                    return obj.GetComponent<BuildingInstance>().buildingAsset.id;
                }
            }
        }
        return null;
    }
}
