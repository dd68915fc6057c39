/*
 * Plain record of a mission's start count and last mission time.
 */
using UnityEngine;

public class MissionStats
{
    public string missionId;
    public double lastMissionTime;
    public int missionStartCount;
}
