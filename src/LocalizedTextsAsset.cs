/*
 * A ScriptableObject asset that holds texts keyed by an id, each with a list of per-language
 * versions. A lookup first finds the entry whose id matches, then finds the version for the
 * requested language. It returns null when either the id or the language is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalizedTextsAsset", menuName = "Texts/LocalizedTextsAsset", order = 1)]
public class LocalizedTextsAsset : ScriptableObject
{
	[Serializable]
	public class TextForLanguage {
		public SystemLanguage language;
		[TextArea(1,10)]
		public string text;
	}
	
	[Serializable]
	public class LocalizedText {
		public string textId;
		public List<TextForLanguage> localizations = new List<TextForLanguage>();
		
		public string GetTextForLanguage(SystemLanguage lang) {
			TextForLanguage ret = localizations.Find(x => x.language == lang);
			if(ret != null) {
				return ret.text;
			}
			return null;
		}
	}
	
	public List<LocalizedText> text_data = new List<LocalizedText>();
	
	public string GetTextForLanguage(string textId, SystemLanguage lang) {
		LocalizedText ret = text_data.Find(x=>x.textId == textId);
		if(ret != null) {
			return ret.GetTextForLanguage(lang);
		}
		return null;
	}
}
