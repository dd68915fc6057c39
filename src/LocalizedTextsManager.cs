using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks texts up by id in its LocalizedTextsAssets, in the device language.
/// </summary>
public class LocalizedTextsManager : MonoBehaviour
{
	public List<LocalizedTextsAsset> textsAssets = new List<LocalizedTextsAsset>();

	/// <summary>
	/// Used for texts that have no entry in the device language.
	/// </summary>
	public SystemLanguage defaultLanguage = SystemLanguage.English;

	static LocalizedTextsManager ms_instance;
	public static LocalizedTextsManager Instance { get { return ms_instance; } }

	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else if (ms_instance != this)
		{
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// The first asset holding the id in the device language wins, then the same for the default
	/// language; a text found nowhere comes back as its id, so the gap shows on screen.
	/// </summary>
	public string GetLocalizedText(string textId)
	{
		string text = GetText(textId, Application.systemLanguage) ?? GetText(textId, defaultLanguage);
		return text ?? textId;
	}

	string GetText(string textId, SystemLanguage language)
	{
		foreach (LocalizedTextsAsset asset in textsAssets)
		{
			string text = asset != null ? asset.GetTextForLanguage(textId, language) : null;
			if (text != null)
			{
				return text;
			}
		}
		return null;
	}
}
