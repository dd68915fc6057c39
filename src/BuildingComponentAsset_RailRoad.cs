/*
 * Serializable settings for a railroad building component, mapped to BuildingComponent_RailRoad by
 * GetAssociatedComponent. Rail tile prefabs and terrain sprites are each keyed by a neighbour
 * string. The asset also holds a link to the railroad tool asset and three strings for the barrier
 * raise trigger, lower trigger and time property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_RailRoad : BuildingComponentAsset
{ 
    [Header("Component Specific")]
    public List<RailroadTiles> railRoadTiles;
    /// <summary>
    /// Uses the same neighbour-string keyed entry type as railRoadTiles, as a separate list for
    /// rail cells that also carry a road.
    /// </summary>
    public List<RailroadTiles> railTileWithRoad;
    public List<RailroadTerrainTiles> terrainTiles;

    public BuildingAsset railRoadTool;

    public string raiseBarrierTrigger;
    public string lowerBarrierTrigger;
    public string barrierTimeProperty;

    [Serializable]
    public class RailroadTiles 
    {
        [Tooltip(
            "north, south, west ,east ; 1 : has ; 0 : doesn't have"
        )]
        public string neighbours;
        public GameObject prefab;
    }

    [Serializable]
    public class RailroadTerrainTiles
    {
        [Tooltip(
            "north, south, west ,east ; 1 : has ; 0 : doesn't have"
        )]
        public string neighbours;
        public Sprite terrain;
        public Sprite mask;
        /// <summary>
        /// Blend flags applied to this terrain entry's sprite and mask.
        /// </summary>
        public BlendModeFlags Rotation;
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_RailRoad);
    }

    public override string GetAssetName()
    {
        return "RailRoad";
    }
}
