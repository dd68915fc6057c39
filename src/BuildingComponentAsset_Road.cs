/*
 * Road component settings: a road id, a road tool asset and a list of road and mask sprite pairs.
 * GetRoadItems turns a cell's four neighbour values into indices into the town map config's blend
 * sprites and road colour sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Road : BuildingComponentAsset
{ 
    [Header("Component Specific")]
    public RoadIdEnum roadId;
    public BuildingAsset roadTool;

    public List<TileData> tileList;

    [Serializable]
    public class TileData
    {
        public Sprite roadSprite;
        public Sprite maskSprite;
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Road);
    }

    public override string GetAssetName()
    {
        return "Road";
    }

    /// <summary>
    /// Walks tileList in order and resolves each mask sprite to a blend sprite index by sprite
    /// name, skipping entries with no match. The first blend sprite whose GetBlendMode accepts the
    /// neighbour values wins. It sets blendSprite and finds the road sprite's index among the road
    /// cell type's colour sprites, which is -1 if no sprite has that name. With no match, iSprite
    /// and blendSprite stay 0.
    /// </summary>
    public void GetRoadItems(TownMap townMap, int roadNorth, int roadEast, int roadSouth, int roadWest, out int iSprite, out int blendSprite, out int blendMode)
    {
        iSprite = 0;
        blendSprite = 0;
        blendMode = 0;
        int count = tileList.Count;
        for (int i = 0; i < count; i++)
        {
            int map_blend = townMap.townMapConfig.GetBlendSpriteIndex(tileList[i].maskSprite);
            if (map_blend < 0)
                continue;
            BlendSprite b_sprite = townMap.townMapConfig.blendSprites[map_blend];
            // The neighbours are passed in north, east, south, west order, and blendMode receives
            // whatever this call writes even when it returns false.
            if (b_sprite.GetBlendMode(roadNorth, roadEast, roadSouth, roadWest, out blendMode))
            {
                blendSprite = map_blend;
                iSprite = townMap.townMapConfig.GetSpriteIndex(BuildingManager.Instance.roadCellType.Value, tileList[i].roadSprite);
                return;
            }
        }
    }
}
