/*
 * Forwards sound requests to AudioManager.Instance.OnEvent by string id, by enum id, or by index
 * or label in a configured list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SfxPlayer : MonoBehaviour {

	[System.Serializable]
	public class SfxData {
		public string label;
		public AudioEventIdEnum sfxId;
	}

	public List<SfxData> sfxList;
	//sets id for audio manager
	public string SfxId {
		set{AudioManager.Instance.OnEvent (value);}
	}

	public void PlaySfx(string _sfxId){
		AudioManager.Instance.OnEvent (_sfxId);
    }

    public AudioEventIdEnum SfxIdEnum
    {
        set { AudioManager.Instance.OnEvent(value.Value); }
    }

    public void PlaySfx(AudioEventIdEnum _sfxId)
    {
        AudioManager.Instance.OnEvent(_sfxId.Value);
    }

	/// <summary>
	/// Out-of-range indexes are ignored without any message, including the -1 that FindIndex gives
	/// for an unknown label.
	/// </summary>
	public void PlaySfxFromList(int idx){
		if (idx >= 0 && idx < sfxList.Count) {
            AudioManager.Instance.OnEvent (sfxList [idx].sfxId.Value);
		}
	}

	public void PlaySfxFromList(string label){
		// With duplicate labels, the first matching entry is played.
		int idx = sfxList.FindIndex (x => x.label == label);
		PlaySfxFromList (idx);
	}
}
