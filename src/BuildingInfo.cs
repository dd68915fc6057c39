/*
 * Holds one building's identifiers, asset and category keys, position, rotation and state as plain
 * public fields.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BuildingInfo
{
    public int id;
    public int databaseId;
    public string name;
    public string assetId;
    public string categId;
    public float posX;
    public float posY;
    public int rotation;
    public string compData;
    public string stateId;
}
