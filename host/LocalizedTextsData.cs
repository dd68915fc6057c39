// The engine's part for localized texts: the texts asset LocalizedTextsManager looks keys up in (English, the manager's
// default language, and German for some) and the labels of the settings window, whose LocalizedTextsComponent sets them.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string ReachableByVisitorsTextId = "msg_reachable_by_visitors";

		public LocalizedTextsAsset localizedTexts;

		void MakeLocalizedTexts()
		{
			localizedTexts = Asset<LocalizedTextsAsset>("LocalizedTexts");
			Localized("settings_music", "Music", "Musik");
			Localized("settings_sound", "Sound", "Ton");
			Localized("settings_notifications", "Notifications");
			Localized(ReachableByVisitorsTextId, "Visitors must be able to reach this building first.", "Besucher müssen dieses Gebäude zuerst erreichen können.");
		}

		/// <summary>Adds a text id with its English text and, when given, its German one.</summary>
		public void Localized(string textId, string english, string german = null)
		{
			var text = new LocalizedTextsAsset.LocalizedText { textId = textId };
			text.localizations.Add(new LocalizedTextsAsset.TextForLanguage { language = SystemLanguage.English, text = english });
			if (german != null) text.localizations.Add(new LocalizedTextsAsset.TextForLanguage { language = SystemLanguage.German, text = german });
			localizedTexts.text_data.Add(text);
		}

		/// <summary>The settings window's toggle labels, and the manager among the managers with the texts.</summary>
		void MakeLocalizedTextsUsers()
		{
			Label(settingsWindow.toggleMusic.transform, "settings_music");
			Label(settingsWindow.toggleSound.transform, "settings_sound");
			Label(settingsWindow.toggleNotifications.transform, "settings_notifications");
			GameObject managers = mainAppAsset.managersPrefab;
			managers.AddComponent<LocalizedTextsManager>().textsAssets.Add(localizedTexts);
			managers.GetComponent<WindowManager>().messageBoxSettings.reachableByVisitorsString = ReachableByVisitorsTextId;
		}

		static void Label(Transform parent, string textId)
		{
			Text("Label", parent).gameObject.AddComponent<LocalizedTextsComponent>().textId = textId;
		}
	}
}
