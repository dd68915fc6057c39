/*
 * Player settings saved as indented JSON in settings.json; Load overwrites fields from the file
 * only when it exists, keeping the defaults otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

#region Class
[System.Serializable]
public class SettingsData
{
    public SettingsData()
    {
    }

	public string FileName
	{
		get { return Application.persistentDataPath + "/settings.json"; }
	}

	public void Load()
	{
		if (System.IO.File.Exists(FileName))
		{
			string file = System.IO.File.ReadAllText(FileName);
			JsonUtility.FromJsonOverwrite(file, this);
		}
	}

	public void Save()
	{
		string file = JsonUtility.ToJson(this, true);
		System.IO.File.WriteAllText(FileName, file);
	}

	public bool sound = true;
	public bool music = true;
	/// <summary>
	/// Checked by LocalNotificationManager before any native alarm is sent.
	/// </summary>
	public bool notifications = true;
	public List<string> loadigSequencesViewed = new List<string>();
	public Dictionary<string, double> notificationTimers = new Dictionary<string, double>();

}
#endregion
