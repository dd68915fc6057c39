/*
 * Models one hero mission. It is built either fresh from an asset, with a random level and win
 * reward, or from saved info, with details decoded from encoded JSON. The asset's requirements
 * list fixes the team size, while m_reqStatus holds only the requirements naming a hero or
 * universe, indexed in that compacted order. Init must run first because it allocates heroArr and
 * m_reqStatus. UpdateReqStatus fills the statuses that GetProbability uses when the mission
 * returns, and dirtyCounter counts down once per OnUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Mission
{
	public MissionAsset asset;

	public MissionStatusEnum status;

	public HeroActor[] heroArr;

	public double startTime;

	public int iWinReward;

	public int id;

	public int level;

	public int duration;

	public int dirtyCounter;

	bool[] m_reqStatus;

	/// <summary>
	/// Marks the mission dirty for cnt calls to OnUpdate.
	/// </summary>
	public void SetDirty(int cnt = 1)
	{
		dirtyCounter = cnt;
	}

	public void OnUpdate()
	{
		if (dirtyCounter > 0)
			dirtyCounter--;
	}

	public void OnReturnFromMission()
	{
		int probability = GetProbability();
		// Random.Range(0, 100) yields 0 to 99, so a probability of 53 wins on 54 of 100 values.
		var win = UnityEngine.Random.Range(0, 100) <= probability;
		status = (win ? MissionStatusEnum.succeded : MissionStatusEnum.failed);
		SerializationManager.Instance.SaveMission(this);
		SetDirty(3);
	}

	/// <summary>
	/// Matches team heroes to requirements, removing each matched hero so one hero fills only one
	/// requirement.
	/// </summary>
	public void UpdateReqStatus()
	{
		var reqSize = GetRequirementsSize();
		for (var i = 0; i < reqSize; i++)
		{
			m_reqStatus[i] = false;
		}

		var size = GetTeamSize();
		List<HeroActor> heroList = new List<HeroActor>();
		for (var i = 0; i < size; i++)
		{
			if (heroArr[i] != null)
				heroList.Add(heroArr[i]);
		}

		// Hero-specific requirements are matched first so a hero is not used up by a universe
		// slot. offset skips empty requirements to map i to the compacted index. For example, with
		// requirements [hero A, empty, universe U], U at i = 2 maps to index 1.
		int offset = 0;
		for (var i = 0; i < size; i++)
		{
			if (asset.requirements[i].requiredHero != null)
			{
				var idx = heroList.FindIndex((x) => x.id == asset.requirements[i].requiredHero.id);
				if (idx >= 0)
				{
					heroList.RemoveAt(idx);
					m_reqStatus[i-offset] = true;
				}
			}
			else if (asset.requirements[i].requiredUniverse == null)
				offset++;
		}

		offset = 0;
		for (var i = 0; i < size; i++)
		{
			if ((asset.requirements[i].requiredHero == null) && (asset.requirements[i].requiredUniverse != null))
			{
				var idx = heroList.FindIndex((x) => x.heroUniverse.id == asset.requirements[i].requiredUniverse.id);
				if (idx >= 0)
				{
					heroList.RemoveAt(idx);
					m_reqStatus[i-offset] = true;
				}
			}
			else if (asset.requirements[i].requiredHero == null)
				offset++;
		}
	}

	/// <summary>
	/// Creates a fresh available mission. The arrays are allocated before UpdateReqStatus reads
	/// them.
	/// </summary>
	public void Init(MissionAsset _asset, int _id)
	{
		asset = _asset;
		status = MissionStatusEnum.available;
		id = _id;
		duration = _asset.time;
		level = UnityEngine.Random.Range(_asset.minLevel, _asset.maxLevel);
		var size = GetTeamSize();
		heroArr = new HeroActor[size];
		var reqSize = GetRequirementsSize();
		m_reqStatus = new bool[reqSize];
		UpdateReqStatus();
		// Picks which win reward this mission grants, as an index into winRewards.
		iWinReward = UnityEngine.Random.Range(0, asset.winRewards.Count);
	}

	public void Init(MissionInfo missionInfo, MissionAsset _asset)
	{
		asset = _asset;
		id = missionInfo.missionId;
		startTime = missionInfo.startTime;
		var size = GetTeamSize();
		heroArr = new HeroActor[size];
		var reqSize = GetRequirementsSize();
		m_reqStatus = new bool[reqSize];
		// heroArr must already exist, because loading the details writes the saved heroes into it.
		LoadDetailsFromString(missionInfo.details);
		UpdateReqStatus();
	}

	public MissionDetails GetDetails()
	{
		MissionDetails details = new MissionDetails();
		details.heroes = new List<string>();

		var size = GetTeamSize();
		for (var i = 0; i < size; i++)
		{
			// Empty team slots are saved as empty strings to keep slot positions.
			details.heroes.Add((heroArr[i] == null) ? string.Empty : heroArr[i].id.Value);
		}
		details.level = level;
		details.iWinReward = iWinReward;
		details.status = status;
		details.duration = duration;

		return details;
	}

	public void SetDetails(MissionDetails details)
	{
		iWinReward = details.iWinReward;
		level = details.level;
		status = details.status;
		duration = details.duration;
		// Only slots present in both the team and the saved list are restored, so a size mismatch
		// cannot overrun. Ids matching no hero leave the slot null.
		var commonSize = Mathf.Min(GetTeamSize(), details.heroes.Count);
		for (var i = 0; i < commonSize; i++)
		{
			heroArr[i] = CharacterManager.Instance.heroList.Find((x) => x.id.Value == details.heroes[i]);
		}
	}

	public static string DetailsToString(MissionDetails details)
	{
		// The details are written as pretty-printed JSON and then passed through Util.EncodeJson;
		// DetailsFromString reverses both steps.
		var ssave = JsonUtility.ToJson(details, true);
		var esave = Util.EncodeJson(ssave);

		return esave;
	}

	public string SaveDetailsToString()
	{
		MissionDetails details = GetDetails();
		return DetailsToString(details);
	}

	public static MissionDetails DetailsFromString(string str)
	{
		MissionDetails details = new MissionDetails();

		var dsave = Util.DecodeJson(str);
		// The JSON overwrites a fresh instance, so fields absent from the string keep their
		// defaults.
		JsonUtility.FromJsonOverwrite(dsave, details);

		return details;
	}

	public void LoadDetailsFromString(string str)
	{
		MissionDetails details = DetailsFromString(str);
		SetDetails(details);
	}

	/// <summary>
	/// iReq is a compacted requirement index, not a team slot.
	/// </summary>
	public bool CheckRequirement(int iReq)
	{
		return m_reqStatus[iReq];
	}

	public int GetProbability()
	{
		int refPrc = asset.refProbability;

		int heroSize = GetTeamSize();
		int reqSize = GetRequirementsSize();

		// For example, refPrc 40 with 3 requirements gives heroMaxPrc 40 and reqMaxPrc 20. Two met
		// requirements then add 20 * 2 / 3 = 13, returning 53.
		int heroMaxPrc = (reqSize == 0) ? (100 - refPrc) : (2 * (100 - refPrc) / 3);
		int reqMaxPrc = 100 - refPrc - heroMaxPrc;

		int heroPrc = 0;

		if (heroSize > 0)
			heroPrc = (heroMaxPrc * heroPrc) / heroSize;

		if (reqSize > 0)
		{
			int reqCnt = 0;
			for (int i = 0; i < reqSize; i++)
			{
				if (m_reqStatus[i])
					reqCnt++;
			}

			heroPrc += (reqMaxPrc * reqCnt) / reqSize;
		}

		return refPrc + heroPrc;
	}

	public int GetTeamSize()
	{
		return asset.requirements.Count;
	}

	public int GetRequirementsSize()
	{
		int result = 0;

		for (int i = 0; i < asset.requirements.Count; i++)
		{
			if ((asset.requirements[i].requiredHero != null) || (asset.requirements[i].requiredUniverse != null))
				result++;
		}
		return result;
	}

	/// <summary>
	/// Walks only requirements with a hero or universe to find compacted index iReq. A hero's icon
	/// takes priority over the universe sprite.
	/// </summary>
	public Sprite GetReqSprite(int iReq)
	{
		if (iReq < 0)
			return null;
		
		int size = 0;

		for (int i = 0; i < asset.requirements.Count; i++)
		{
			if ((asset.requirements[i].requiredHero != null) || (asset.requirements[i].requiredUniverse != null))
			{
				if (size == iReq)
				{
					return (asset.requirements[i].requiredHero != null) ? asset.requirements[i].requiredHero.icon :
						(asset.requirements[i].requiredUniverse == null) ? null : asset.requirements[i].requiredUniverse.sprite;
				}

				size++;
			}
		}

		return null;
	}

	public List<ProductAmount> GetRewardList()
	{
		List<ProductAmount> rewards = new List<ProductAmount>();
		// The guaranteed reward is always first; the win reward is added only on success.
		rewards.Add(asset.guaranteedReward);

		if (status == MissionStatusEnum.succeded)
		{
			rewards.Add(asset.winRewards[iWinReward]);
		}

		return rewards;
	}

	public void OnCollectCharacterXP(int amount)
	{
	}

	public void FinalizeMission()
	{
		// The finished status is saved before the heroes are freed and the mission leaves the
		// manager's list.
		status = MissionStatusEnum.finished;
		SerializationManager.Instance.SaveMission(this);

		foreach (var heroActor in heroArr)
		{
			if (heroActor != null)
			{
				heroActor.heroStatus = HeroActor.HeroStatusEnum.available;
				CharacterManager.Instance.SaveHeroes();
			}
		}
        MissionManager.Instance.RemoveMission(this);
	}

	public void OnSkip()
	{
		// Moving startTime back by a full duration makes startTime plus duration already past, so
		// the next manager Update returns the mission.
		if (status == MissionStatusEnum.started)
			startTime -= duration;
	}
}
