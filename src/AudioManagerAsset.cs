using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AudioManager's data: music categories with their clips, the categories the game switches
/// to, and the clips each sound event plays.
/// </summary>
[CreateAssetMenu(fileName = "AudioManagerAsset", menuName = "Builder/Audio/AudioManagerAsset", order = 1)]
public class AudioManagerAsset : ScriptableObject
{
	[Serializable]
	public class MusicCategory
	{
		public MusicCategIdEnum id;
		public List<MusicClip> clips = new List<MusicClip>();

		/// <summary>
		/// Weighted pick among the clips in use; when every weight is 0 each one is as likely.
		/// Null when no clip is in use.
		/// </summary>
		public MusicClip GetClip()
		{
			List<MusicClip> usable = clips.FindAll(x => x.use && x.clip != null);
			float total = 0;
			foreach (MusicClip musicClip in usable)
			{
				total += musicClip.probability;
			}
			if (total <= 0)
			{
				return usable.Count > 0 ? usable[UnityEngine.Random.Range(0, usable.Count)] : null;
			}
			float randomPoint = UnityEngine.Random.Range(0.0f, total);
			foreach (MusicClip musicClip in usable)
			{
				if (randomPoint < musicClip.probability)
				{
					return musicClip;
				}
				randomPoint -= musicClip.probability;
			}
			return usable[usable.Count - 1];
		}
	}

	[Serializable]
	public class MusicData
	{
		public MusicCategIdEnum loadingCategId;
		public MusicCategIdEnum storyboardCategId;
		public MusicCategIdEnum mapCategId;
		/// <summary>
		/// Seconds a fade-out takes from full volume.
		/// </summary>
		public float fadeTime = 1.0f;
		public List<MusicCategory> categoryList = new List<MusicCategory>();
		public AudioClip ambientClip;
	}

	[Serializable]
	public class SfxEvent
	{
		public AudioEventIdEnum id;
		/// <summary>
		/// One is picked at random each time the event plays.
		/// </summary>
		public List<AudioClip> clips = new List<AudioClip>();
	}

	[Serializable]
	public class SfxData
	{
		public DefaultSfx defaultSfx;
		public List<SfxEvent> eventList = new List<SfxEvent>();
	}

	public MusicData musicData;
	public SfxData sfxData;
}
