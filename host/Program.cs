// The start: does Unity's part (scenes, frames, the player's taps) and lets the game's classes load the park.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		const int FrameLimit = 20000;

		public static int Main(string[] args)
		{
			// As on a player's machine of any language: the game's number formats must not depend on it.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(dataPath))
				dataPath = Path.Combine(Path.GetTempPath(), "parkbuilder-" + Guid.NewGuid().ToString("N"));
			Application.SetPersistentDataPath(dataPath);
			// The build's read-only files (the original database) go next to the data folder, written anew each run.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS")))
				Application.SetStreamingAssetsPath(Application.persistentDataPath + "-StreamingAssets");
			Debug.printToConsole = false;
			if (args.Length > 0 && args[0] == "bundles") return Bundles.Run();

			using (var server = new LegalServer())
			{
				GameSetup.Setup(server.Address);
				SceneManager.LoadScene(GameSetup.LegalSceneName);

				string state;
				bool loaded;
				try { loaded = Run(FrameLimit, out state); }
				catch (Exception e) { loaded = false; state = "stopped by " + e; }
				foreach (string line in Debug.loggedLines) Console.WriteLine(line);
				Console.WriteLine("--- " + state + " after " + Time.frameCount + " frames (" + Time.time.ToString("0.0") + " s), data in " + Application.persistentDataPath);
				if (!loaded) return 1;
				PrintPark();
				return 0;
			}
		}

		/// <summary>Runs frames until the park is loaded or the limit, taking the player's steps on the way.</summary>
		public static bool Run(int frameLimit, out string state)
		{
			for (int i = 0; i < frameLimit; i++)
			{
				// The legal requests go to a real local server: each is answered before the next frame, so runs repeat.
				FrameDriver.WaitForWebRequests(10000);
				FrameDriver.RunFrame();
				TakePlayerSteps();
				if (GameSetup.IsParkLoaded(out state)) return true;
			}
			GameSetup.IsParkLoaded(out state);
			state = "not loaded within " + frameLimit + " frames: " + state;
			return false;
		}

		/// <summary>What a player does: checks agree and taps play on the EULA screen once it shows, and agree on the disclaimer.</summary>
		public static void TakePlayerSteps()
		{
			Legal.LegalManager legal = Legal.LegalManager.Instance;
			if (legal != null && legal.legalPanel != null && legal.legalPanel.gameObject.activeInHierarchy)
			{
				GameSetup.LegalAgreeToggle().isOn = true;
				GameSetup.LegalPlayButton()?.onClick.Invoke();
			}
			Gfx2DButton agree = GameSetup.DisclaimerAgreeButton();
			if (agree != null) agree.OnPressButton();
		}

		static void PrintPark()
		{
			TownMap map = LevelManager.Instance.townMap;
			Console.WriteLine("Map " + LevelManager.Instance.CurrentMapId + ": " + map.Rows + " x " + map.Columns + " cells");
			Console.WriteLine("Buildings: " + BuildingManager.Instance.buildingList.Count);
			foreach (BuildingInstance b in BuildingManager.Instance.buildingList)
				Console.WriteLine("  " + b.buildingAsset.name + " at " + b.transform.localPosition);
			Console.WriteLine("Guests: " + CharacterManager.Instance.crowdList.Count);
			Console.WriteLine("Storage:");
			foreach (ProductAsset product in GameSetup.data.builderAsset.productList)
				Console.WriteLine("  " + product.id + " " + StorageManager.Instance.GetStorageItemAmount(product));
			Console.WriteLine("Level " + GameplayManager.Instance.player.CurrentLevel);
			int exceptions = Debug.loggedLines.FindAll(l => l.StartsWith("Exception: ")).Count;
			Console.WriteLine("Exceptions logged: " + exceptions);
		}
	}
}
