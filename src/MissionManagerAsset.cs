/*
 * Holds mission settings and the mission list, with lookup by id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MissionManagerAsset", menuName = "Builder/Missions/MissionManagerAsset", order = 0)]
public class MissionManagerAsset : ScriptableObject
{
    public QuestAsset.LevelValue missionsCount;
    public int regenTime;
    public ProductAmount forceRegenCost;

    public List<MissionAsset> missionList;

    /// <summary>
    /// Linear search that returns the first mission with this id, or null.
    /// </summary>
    public MissionAsset GetMissionAsset(string assetId)
    {
        return missionList.Find (x => x.id == assetId);
    }
}
