using System;
using UnityEngine;
using PlayerData = GameplaySaveData.PlayerData;

/// <summary>
/// The player's XP, level and park name. XP is the stored amount of GameplayManager.xpProduct;
/// the levels are the running sums of the builder asset's xpLevels. The level is raised one step
/// at a time by StorageManager.OnLevelUp, so each level-up is handled once.
/// </summary>
[Serializable]
public class Player
{
	public int parkNameMaxLength = 20;

	[NonSerialized]
	GameplaySaveData m_saveData = new GameplaySaveData();

	PlayerData Data
	{
		get { return m_saveData.player; }
	}

	BuilderAsset builderAsset
	{
		get { return MainGameObject.Instance.mainDlcAsset.builderAsset; }
	}

	public string parkName
	{
		get { return Data.parkName; }
		set { Data.parkName = value; }
	}

	public int CurrentXP
	{
		get { return StorageManager.Instance.GetStorageItemAmount(GameplayManager.Instance.xpProduct); }
	}

	/// <summary>
	/// Until Load has run, the level is the one the XP gives.
	/// </summary>
	public int CurrentLevel
	{
		get { return (Data.level >= 0) ? Data.level : builderAsset.GetLevelForXP(CurrentXP); }
		set
		{
			Data.level = value;
			Save();
		}
	}

	/// <summary>
	/// The XP at which the current level starts and the one at which the next level starts.
	/// </summary>
	public int LevelMinXP
	{
		get { return GetXPNeededForLevel(CurrentLevel); }
	}

	public int LevelMaxXP
	{
		get { return GetXPNeededForLevel(CurrentLevel + 1); }
	}

	public int GetXPNeededForLevel(int iLevel)
	{
		return builderAsset.GetXPForLevel(iLevel);
	}

	/// <summary>
	/// Runs once the storage, and with it the XP, is loaded. A level never saved, or above what the
	/// XP gives (the database was reset), is taken from the XP without any level-up.
	/// </summary>
	public void Load()
	{
		m_saveData.Load();
		int xpLevel = builderAsset.GetLevelForXP(CurrentXP);
		if (Data.level < 0 || Data.level > xpLevel)
		{
			CurrentLevel = xpLevel;
		}
	}

	public void Save()
	{
		m_saveData.Save();
	}
}
