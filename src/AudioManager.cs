using System;
using UnityEngine;

/// <summary>
/// Plays the sound events and the music categories of the AudioManagerAsset on three tracks that
/// can be muted. The engine plays no sound here, so what plays is kept as state: the music
/// category, its clip and volume, the ambient clip and the last sound event.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public enum TrackId
	{
		music,
		sfxMain,
		ambientMain,
	}

	public AudioManagerAsset audioManagerAsset;

	[NonSerialized]
	public bool ambientEnabled;

	[NonSerialized]
	public string currentMusicCategId = string.Empty;
	[NonSerialized]
	public AudioClip currentMusicClip;
	[NonSerialized]
	public float musicVolume;
	[NonSerialized]
	public AudioClip currentAmbientClip;
	[NonSerialized]
	public string lastSfxEventId = string.Empty;
	[NonSerialized]
	public AudioClip lastSfxClip;

	bool[] m_muted = new bool[Enum.GetValues(typeof(TrackId)).Length];
	bool m_bFadingOut;
	/// <summary>
	/// The category started when the running fade-out ends; none means silence.
	/// </summary>
	string m_nextCategId;

	static AudioManager ms_instance;
	public static AudioManager Instance { get { return ms_instance; } }

	/// <summary>
	/// The player's music and sound settings apply from the start.
	/// </summary>
	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else if (ms_instance != this)
		{
			Destroy(this);
			return;
		}
		if (MainGameObject.Instance != null)
		{
			Mute(TrackId.music, !MainGameObject.Instance.settingsData.music);
			Mute(TrackId.sfxMain, !MainGameObject.Instance.settingsData.sound);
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
	/// A muted track keeps running silently, so unmuting the music brings back what plays.
	/// </summary>
	public void Mute(TrackId trackId, bool bMute)
	{
		m_muted[(int)trackId] = bMute;
	}

	/// <summary>
	/// Plays one clip of the event; unknown or default ids and a muted sound track play nothing.
	/// </summary>
	public void OnEvent(string eventId)
	{
		if (audioManagerAsset == null || m_muted[(int)TrackId.sfxMain] || string.IsNullOrEmpty(eventId) || eventId == AudioEventIdEnum.DefaultValue)
		{
			return;
		}
		AudioManagerAsset.SfxEvent sfxEvent = audioManagerAsset.sfxData.eventList.Find(x => x.id.Value == eventId);
		if (sfxEvent == null || sfxEvent.clips.Count == 0)
		{
			return;
		}
		lastSfxEventId = eventId;
		lastSfxClip = sfxEvent.clips[UnityEngine.Random.Range(0, sfxEvent.clips.Count)];
	}

	/// <summary>
	/// skipSameCategory leaves the category playing (or coming next) alone. With fadeOutOthers,
	/// music that plays fades out first and the category starts after; skipFadeOut starts no new
	/// fade-out, so the category then waits only for one already running, or starts now.
	/// </summary>
	public void SetMusicCategory(string categId, bool fadeOutOthers, bool skipSameCategory, bool skipFadeOut)
	{
		if (skipSameCategory && categId == (m_bFadingOut ? m_nextCategId : currentMusicCategId))
		{
			return;
		}
		if (fadeOutOthers && currentMusicClip != null && (m_bFadingOut || !skipFadeOut))
		{
			m_nextCategId = categId;
			m_bFadingOut = true;
		}
		else
		{
			PlayCategory(categId);
		}
	}

	/// <summary>
	/// With bStop the music ends when faded out; without, the category restarts on a new clip.
	/// </summary>
	public void StartFadeOutMusic(bool bStop)
	{
		m_nextCategId = bStop ? null : currentMusicCategId;
		m_bFadingOut = true;
	}

	void PlayCategory(string categId)
	{
		m_bFadingOut = false;
		m_nextCategId = null;
		currentMusicCategId = categId ?? string.Empty;
		AudioManagerAsset.MusicCategory category = audioManagerAsset == null ? null : audioManagerAsset.musicData.categoryList.Find(x => x.id.Value == categId);
		MusicClip musicClip = category == null ? null : category.GetClip();
		currentMusicClip = musicClip == null ? null : musicClip.clip;
		musicVolume = currentMusicClip == null ? 0 : 1;
	}

	void Update()
	{
		if (m_bFadingOut)
		{
			float fadeTime = audioManagerAsset == null ? 0 : audioManagerAsset.musicData.fadeTime;
			musicVolume = fadeTime > 0 ? musicVolume - Time.deltaTime / fadeTime : 0;
			if (musicVolume <= 0)
			{
				string nextCategId = m_nextCategId;
				PlayCategory(nextCategId);
			}
		}

		currentAmbientClip = (ambientEnabled && !m_muted[(int)TrackId.ambientMain] && audioManagerAsset != null) ? audioManagerAsset.musicData.ambientClip : null;
	}
}
