using System;
using UnityEngine;

/// <summary>
/// Gameplay state kept outside the database, in gameplay.json under persistentDataPath, the same
/// way SettingsData keeps the settings.
/// </summary>
[Serializable]
public class GameplaySaveData
{
	[Serializable]
	public class PlayerData
	{
		public string parkName = string.Empty;
		/// <summary>
		/// The last level whose level-up was handled; -1 until the player is first saved.
		/// </summary>
		public int level = -1;
	}

	public PlayerData player = new PlayerData();

	public static string FileName
	{
		get { return Application.persistentDataPath + "/gameplay.json"; }
	}

	/// <summary>
	/// Fields missing from the file keep their defaults; without a file nothing changes.
	/// </summary>
	public void Load()
	{
		if (System.IO.File.Exists(FileName))
		{
			JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(FileName), this);
		}
	}

	public void Save()
	{
		System.IO.File.WriteAllText(FileName, JsonUtility.ToJson(this, true));
	}
}
