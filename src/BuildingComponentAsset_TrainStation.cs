using System;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Train station component settings: a rail layer, peep prefabs, train prefabs, a move interval as
/// a Vector2 and a wagon limit. Maps to BuildingComponent_TrainStation.
/// </summary>
public class BuildingComponentAsset_TrainStation : BuildingComponentAsset
{
    [Header("Component Specific")]
    public BuildingLayer railLayer;
    public List<GameObject> peepPrefabs;
    public List<GameObject> train;
    public Vector2 trainMoveInterval;
    public int maxWagons;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_TrainStation);
    }

    public override string GetAssetName()
    {
        return "TrainStation";
    }
}
