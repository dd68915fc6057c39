/*
 * On creation, gathers the Sprite3D children of the building model and paints each one with the
 * main sprite of the town map cell under it. The placeholder therefore shows the ground it covers.
 * The map is taken from the level, or from the map editor when one is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponent_PlaceHolder : BuildingComponent
{
    /// <summary>
    /// Filled only when the model has a transform object; otherwise it stays null.
    /// </summary>
    private List<Sprite3D> sprites;

    public override void OnCreate(BuildingComponentAsset _asset)
    {
        base.OnCreate(_asset);

        TownMap townMap = GetTownMap();

        BuildingComponentAsset_PlaceHolder asset = (BuildingComponentAsset_PlaceHolder)_asset;

        if (buildingInstance.model.transformObject != null)
        {
            sprites = new List<Sprite3D>();
            for (int i = 0; i < buildingInstance.model.transformObject.childCount; i++)
            {
                Transform child = buildingInstance.model.transformObject.GetChild(i);
                Sprite3D sprite3d = child.GetComponent<Sprite3D>();

                if (sprite3d != null)
                {
                    sprites.Add(sprite3d);

                    // Without a map, the sprite is still collected but keeps its current image.
                    if (townMap == null)
                    {
                        continue;
                    }

                    Vector3 worldCoords = buildingInstance.transform.TransformPoint(child.localPosition);

                    Vector3 localCoords = townMap.WorldToLocal(worldCoords);
                    int x, z;
                    // The lookup writes the row to z and the column to x. Values outside the
                    // extended grid mean the child lies off the map, and its sprite is left as it
                    // is.
                    townMap.GetCellFromLocalCoord(localCoords, out z, out x);
                    int cellIdx = 0;
                    if ((z < 0) || (z >= townMap.RowsEx) || (x < 0) || (x >= townMap.ColumnsEx))
                    {
                        cellIdx = -1;
                    }
                    else
                    {
                        // Row-major index: with ColumnsEx 10, the cell at z=2, x=3 gives 23.
                        cellIdx = (z * townMap.ColumnsEx) + x;
                    }

                    if (cellIdx >= 0)
                    {
                        sprite3d.sprite = townMap.m_townMapCells[cellIdx].GetSprite(townMap.townMapConfig, TownMapCell.SpriteMode.main, townMap.defaultSprite);
                    }
                }
            }
        }
    }

    private TownMap GetTownMap()
    {
        TownMap townMap = null;

        if (LevelManager.Instance != null)
        {
            townMap = LevelManager.Instance.townMap;
        }

        // The map editor wins when both instances exist, because it is checked last.
        if (MapEditor.Instance != null)
        {
            townMap = MapEditor.Instance.townMap;
        }

        return townMap;
    }
}
