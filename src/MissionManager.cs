/*
 * Keeps the current mission offer and regenerates it on a timer. Loaded missions are restored from
 * serialization. When GetMissionList finds the refresh period over, available missions are dropped
 * and replaced with random eligible assets, falling back to ignoring cooldowns and counts when
 * none qualify. Update returns started missions whose time has run out and ticks each mission's
 * dirty counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour
{
	public MissionManagerAsset asset;

	[HideInInspector]
	public double lastRegenTime;

	[HideInInspector]
	public int currentId;

	[HideInInspector]
	public List<Mission> missionList = new List<Mission>();

	public static MissionManager Instance
	{
		get { return (GameplayManager.Instance != null) ? GameplayManager.Instance.missionManager : null; }
	}

	public void UpdateRefreshTime()
	{
		lastRegenTime = TimeManager.UtcTime;
	}

	/// <summary>
	/// Time left until regeneration, in TimeManager.UtcTime units and truncated toward zero. For
	/// example, lastRegenTime 1000, regenTime 600 and now 1500 give 100; a remainder of 0.5
	/// truncates to 0 and counts as due.
	/// </summary>
	public int GetRefreshDuration()
	{
		return (int)(lastRegenTime + asset.regenTime - TimeManager.UtcTime);
	}

	public void ForceRefresh()
	{
		StorageManager.Instance.DeductCost(asset.forceRegenCost);
		// Moving lastRegenTime back a full period makes the next GetMissionList regenerate.
		lastRegenTime -= asset.regenTime;
	}

	public void RemoveMission(Mission mission)
	{
		missionList.Remove(mission);
	}

	public void LoadMissions()
	{
		List<MissionInfo> misingList = SerializationManager.Instance.GetMissions();

		var missionSize = misingList.Count;
		for (var i = 0; i < missionSize; i++) {
			Mission mission = new Mission();
			mission.Init(misingList[i], asset.GetMissionAsset(misingList[i].assetId));
			missionList.Add(mission);
		}

		lastRegenTime = Statistics.GetLastMissionRegenTime();
	}

	bool IsMissionAvailable(MissionAsset missionAsset, int iLevel, bool bForce)
	{
		// A maxTownLevel of 0 or less means no upper level limit.
		if (iLevel < missionAsset.minTownLevel || (iLevel > missionAsset.maxTownLevel && missionAsset.maxTownLevel > 0))
			return false;

		// An asset already in the list is rejected even when forced.
		if (missionList.Find( (x) => object.ReferenceEquals(x.asset, missionAsset) ) != null)
			return false;

		MissionStats missionStats = Statistics.GetMissionStats(missionAsset.id);

		// bForce bypasses only the cooldown and start-count checks.
		if (TimeManager.UtcTime - missionStats.lastMissionTime < missionAsset.cooldown && !bForce)
			return false;

		if (missionStats.missionStartCount >= missionAsset.maxCount && !bForce)
			return false;

		return true;
	}

	List<MissionAsset> GetEligibleMissions(bool bForce)
	{
		var mlist = new List<MissionAsset>();
		var level = GameplayManager.Instance.player.CurrentLevel;
		foreach (var la in asset.missionList)
		{
			if (IsMissionAvailable(la, level, bForce))
				mlist.Add(la);
		}
		return mlist;
	}

	public void GenerateMissions()
	{
		// The value is the remaining refresh time, not a count; generation proceeds only at 0 or
		// less.
		var missionCount = GetRefreshDuration();
		if (missionCount > 0)
		{
			return;
		}
		int index = 0;
		while (index < missionList.Count)
		{
			// Only missions still available are dropped; started or finished ones stay.
			if (missionList[index].status == MissionStatusEnum.available)
				missionList.RemoveAt(index);
			else
				index++;
		}

		var missionLimit = asset.missionsCount.GetValue();

		var mlist = GetEligibleMissions(false);

		if (mlist.Count <= 0)
		{
			mlist = GetEligibleMissions(true);
		}

		// For example, a limit of 3 with 2 eligible assets creates 2 missions.
		if (missionLimit > mlist.Count)
			missionLimit = mlist.Count;

		if (missionLimit > 0)
		{
			Statistics.OnEventGeneric(37);
			for (var i = 0; i < missionLimit; i++)
			{
				// Picked assets are removed from mlist, so no asset is drawn twice.
				var iLeg = UnityEngine.Random.Range(0, mlist.Count);
				Mission leg = new Mission();
				leg.Init(mlist[iLeg], currentId++);
				SerializationManager.Instance.SaveMission(leg);
				missionList.Add(leg);
				mlist.RemoveAt(iLeg);
			}
			// The timer restarts only when something was created, so an empty round is retried on
			// the next call.
			UpdateRefreshTime();
		}

	}

	public List<Mission> GetMissionList()
	{
		var missionCount = GetRefreshDuration();
		if (missionCount <= 0)
		{
			GenerateMissions();
		}

		return missionList;
	}

	void Update()
	{
		var mCount = missionList.Count;
		for (var i = 0; i < mCount; i++)
		{
			if (missionList[i].status == MissionStatusEnum.started)
			{
				// Expiry is checked before OnUpdate, so the SetDirty(3) from a return is already
				// down to 2 after this frame.
				if (missionList[i].startTime + missionList[i].duration < TimeManager.UtcTime)
				{
					missionList[i].OnReturnFromMission();
				}
			}

			missionList[i].OnUpdate();
		}
	}
}
