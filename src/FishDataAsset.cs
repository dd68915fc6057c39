/*
 * Project asset holding per-fish path records and the materials used for ocean and lake fish.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FishDataAsset", menuName = "Animals/FishDataAsset")]
public class FishDataAsset : ScriptableObject
{
    public List<FishHelper> FishHelpers;

    public Material OceanFishMaterial;
    public Material LakeFishMaterial;
}

[System.Serializable]
public class FishHelper
{
    public string FishType;
    public bool CircularPath;
    public int PathGameObjectInstanceID;
    /// <summary>
    /// Starts as an empty array, so a new record's position list is never null.
    /// </summary>
    public Vector3[] PathWorldPositions = new Vector3[0];
}
