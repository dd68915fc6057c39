/*
 * Plain field-only records describing a mission and its details, with no methods; both types carry
 * a status.
 */
using System;
using System.Collections.Generic;

public class MissionInfo {
    public int missionId;
    public string assetId;
    public double startTime; //超过1000年的时间需要用double存储
    public double endTime;
    public double genTime;
    public string details;

    public MissionStatusEnum status;
}

/// <summary>
/// The Serializable attribute applies only to MissionDetails, not MissionInfo.
/// </summary>
[System.Serializable]
public class MissionDetails {
    public List<string> heroes;
    public int iWinReward;
    public int level;
    public int duration;
    public MissionStatusEnum status;
}
