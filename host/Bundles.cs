// The content bundles example (`dotnet run --project host -- bundles`): the host's part of a built game's bundle download,
// as its scene would hold it: the AssetBundlesManager with its data asset pointed at a bundle folder served as file://.
using System;
using System.Collections.Generic;
using System.IO;
using PELDENOR.AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Bundles
	{
		public const AssetBundlesGroupsTypes Group = AssetBundlesGroupsTypes.IGNORED_GENERIC;
		public const string TextBundle = "texts.bundle", SceneBundle = "scenes.bundle", SceneName = "BundleScene";
		public const string AssetName = "welcome";
		/// <summary>The bundle scene's object, once the scene has loaded.</summary>
		public static GameObject sceneRoot;

		/// <summary>The bundle server's folder: {root}/Android/AssetBundlesList.json and {root}/Android/{group}/{bundle}, as
		/// AssetBundlesSettings reads it. The list holds each bundle's size and MD5 and the group's hash, as a build writes it.</summary>
		public static void WriteServerFolder(string root)
		{
			string platform = Path.Combine(root, AssetBundlesTarget.Android.ToString());
			string group = Path.Combine(platform, ((int)Group).ToString());
			Directory.CreateDirectory(group);
			File.WriteAllText(Path.Combine(group, TextBundle), "{\"texts\": {\"Assets/Bundles/" + AssetName + ".txt\": \"Welcome to the park\"}}");
			File.WriteAllText(Path.Combine(group, SceneBundle), "{\"scenes\": [\"Assets/Bundles/" + SceneName + ".unity\"]}");

			var utils = new AssetBundlesUtils();
			var list = new AssetBundlesList(1);
			foreach (string name in new[] { TextBundle, SceneBundle })
			{
				string path = Path.Combine(group, name);
				list.AddAssetBundlesListElementAsset(new AssetBundlesListElementAsset(name, (ulong)new FileInfo(path).Length, utils.GetFileMD5(path), string.Empty, AssetBundleLocation.TO_DOWNLOAD), Group);
			}
			list.UpdateAssetsHash(utils);
			File.WriteAllText(Path.Combine(platform, "AssetBundlesList.json"), JsonUtility.ToJson(list, true));
		}

		/// <summary>The manager's object as the scene holds it, its data asset set before Awake; the bundle scene registered.</summary>
		public static AssetBundlesManager MakeManager(string serverRoot)
		{
			var data = GameSetup.Asset<AssetBundlesSpecificData>("AssetBundlesSpecificData");
			data.serverAddress = new Uri(Path.GetFullPath(serverRoot)).AbsoluteUri;
			data.embeddedLocation = Path.Combine(Application.streamingAssetsPath, "AssetBundles");
			var go = new GameObject("AssetBundlesManager");
			go.SetActive(false);
			var manager = go.AddComponent<AssetBundlesManager>();
			manager.abSpecificData = data;
			manager.enableDebug = false;
			go.SetActive(true);
			// What the bundle's scene holds (the stand-in's scenes are builders).
			sceneRoot = null;
			SceneManager.RegisterScene(SceneName, () => sceneRoot = new GameObject(SceneName + "Root"));
			return manager;
		}

		/// <summary>Frames, each after the requests on their way are answered, until the manager is in the state (false if never).</summary>
		public static bool RunUntil(AssetBundlesManager manager, AssetBundlesManagerAbstract.ABState state, int frames = 200)
		{
			for (int i = 0; i < frames && manager.GetState() != state; i++)
			{
				FrameDriver.WaitForWebRequests(10000);
				FrameDriver.RunFrame();
			}
			return manager.GetState() == state;
		}

		/// <summary>The example: list, group (first with the scene bundle away from the server, then Retry), asset, scene.</summary>
		public static int Run()
		{
			string server = Application.persistentDataPath + "-BundleServer";
			WriteServerFolder(server);
			string scenes = Path.Combine(server, "Android", ((int)Group).ToString(), SceneBundle);
			File.Move(scenes, scenes + ".away");

			AssetBundlesManager manager = MakeManager(server);
			var state = AssetBundlesManagerAbstract.ABState.READY_TO_USE;
			bool ok = RunUntil(manager, state);
			if (ok)
			{
				manager.StartCoroutine(manager.DownloadList(new List<AssetBundlesGroupsTypes> { Group }));
				ok = RunUntil(manager, state = AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_DONE);
				Print("List " + manager.GetSettings().listFileName + ": " + manager.GetState() + ", " + manager.GetRMSAssetBundlesListElement(Group).assets.Count + " bundles in group " + Group);
			}
			if (ok)
			{
				manager.StartDownloadAllAssetsFromGroup(Group);
				ok = RunUntil(manager, state = AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_ERROR);
				Print("Group download with " + SceneBundle + " missing from the server: " + manager.GetState());
			}
			if (ok)
			{
				File.Move(scenes + ".away", scenes);
				manager.Retry();
				ok = RunUntil(manager, state = AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_DONE);
				Print("After putting it back, Retry(): " + manager.GetState());
			}
			if (!ok)
			{
				Print("--- " + state + " not reached, the manager is in " + manager.GetState());
				return 1;
			}

			Console.WriteLine("Downloaded from " + manager.abSpecificData.serverAddress + " to " + manager.GetSettings().rmsLocation() + ":");
			foreach (AssetBundlesListElementAsset bundle in manager.GetRMSAssetBundlesListElement(Group).assets)
				Console.WriteLine("  " + bundle.name + " " + bundle.size + " bytes, " + bundle.loc);
			TextAsset text = manager.LoadAsset<TextAsset>(AssetName, TextBundle);
			Console.WriteLine("Asset " + AssetName + " from " + TextBundle + ": " + (text != null ? "\"" + text.text + "\"" : "not found"));
			string scenePath = manager.GetScenePath(SceneName, SceneBundle);
			bool loading = manager.LoadScene(scenePath, LoadSceneMode.Additive);
			FrameDriver.RunFrame();
			bool loaded = sceneRoot != null;
			Print("Scene " + scenePath + " from " + SceneBundle + ": " + (loaded ? "loaded" : "not loaded"));
			return loading && loaded && text != null ? 0 : 1;
		}

		/// <summary>What the game logged since the last line, then the line.</summary>
		static void Print(string line)
		{
			foreach (string logged in Debug.loggedLines) Console.WriteLine("  " + logged);
			Debug.ClearLoggedLines();
			Console.WriteLine(line);
		}
	}
}
