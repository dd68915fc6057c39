// The engine's part for sound: the audio asset's sound events (build, collect, button, window, loading, debris) with a
// blank clip each, and its music categories (loading, storyboard, map and the minigame's); the window's open and close clips call its
// sfx player, as their animation events would.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string ButtonSfx = "button_down", CollectSfx = "collect", LoadingSfx = "loading_logo", BuildStartSfx = "build_start",
			BuildStillSfx = "build_still", BuildFinishSfx = "build_finish", DebrisSfx = "debris_clear", WindowOpenSfx = "window_open", WindowCloseSfx = "window_close";
		public const string LoadingMusic = "loading", StoryboardMusic = "storyboard", MapMusic = "map";

		/// <summary>Runs after MakeMainAssets: fills the audio manager prefab's asset and gives the window its sfx player.</summary>
		void MakeAudioData()
		{
			AddValues(globalValues.audioEventIdEnumData, ButtonSfx, CollectSfx, LoadingSfx, BuildStartSfx, BuildStillSfx, BuildFinishSfx, DebrisSfx, WindowOpenSfx, WindowCloseSfx);
			AddValues(globalValues.musicCategIdEnumData, LoadingMusic, StoryboardMusic, MapMusic);
			AudioManagerAsset audio = mainDlcAsset.audioManagerPrefab.audioManagerAsset;
			foreach (string id in globalValues.audioEventIdEnumData.values)
				if (id != "none") audio.sfxData.eventList.Add(new AudioManagerAsset.SfxEvent { id = Sfx(id), clips = new List<AudioClip> { new AudioClip { name = id } } });
			DefaultSfx defaults = audio.sfxData.defaultSfx;
			defaults.buttonDown = Sfx(ButtonSfx);
			defaults.loadingSfxId = Sfx(LoadingSfx);
			defaults.collectProductId = Sfx(CollectSfx);
			defaults.startBuildingId = Sfx(BuildStartSfx);
			defaults.stillBuildingId = Sfx(BuildStillSfx);
			defaults.finalizeBuildingId = Sfx(BuildFinishSfx);
			defaults.debrisFinalizeId = Sfx(DebrisSfx);

			AudioManagerAsset.MusicData music = audio.musicData;
			music.loadingCategId = new MusicCategIdEnum { Value = LoadingMusic };
			music.storyboardCategId = new MusicCategIdEnum { Value = StoryboardMusic };
			music.mapCategId = new MusicCategIdEnum { Value = MapMusic };
			foreach (string id in globalValues.musicCategIdEnumData.values)
				if (id != "none") music.categoryList.Add(new AudioManagerAsset.MusicCategory
					{ id = new MusicCategIdEnum { Value = id }, clips = { new MusicClip { clip = new AudioClip { name = id }, use = true, probability = 1f } } });
			music.ambientClip = new AudioClip { name = "ambient" };

			var sfx = mainAppAsset.windowPrefab.gameObject.AddComponent<SfxPlayer>();
			sfx.sfxList = new List<SfxPlayer.SfxData> { new SfxPlayer.SfxData { label = "open", sfxId = Sfx(WindowOpenSfx) }, new SfxPlayer.SfxData { label = "close", sfxId = Sfx(WindowCloseSfx) } };
			mainAppAsset.windowPrefab.gameObject.AddComponent<WindowSfx>();
		}

		static AudioEventIdEnum Sfx(string id) { return new AudioEventIdEnum { Value = id }; }
	}

	/// <summary>Stands in for the sound events of the window's open and close clips: each calls the window's sfx player.</summary>
	public class WindowSfx : MonoBehaviour
	{
		void Awake()
		{
			var window = GetComponent<Gfx2DWindow>();
			var sfx = GetComponent<SfxPlayer>();
			window.openEvent.AddListener(() => sfx.PlaySfxFromList("open"));
			window.closeEvent.AddListener(() => sfx.PlaySfxFromList("close"));
		}
	}
}
