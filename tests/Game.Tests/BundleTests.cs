using System;
using System.IO;
using Host;
using PELDENOR.AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BundleTests
{
	[Fact]
	public void GroupDownloadsRetriesAMissingBundleAndLoadsAnAssetAndASceneFromIt()
	{
		// A fresh folder for each run, so leftovers from other runs cannot be picked up.
		string root = Path.Combine(Path.GetTempPath(), "bundletests-" + Guid.NewGuid().ToString("N"));
		FrameDriver.Reset();
		Debug.ClearLoggedLines();
		// The downloads and the local copies land under root, so the finally removes them all.
		Application.SetPersistentDataPath(Path.Combine(root, "data"));
		Application.SetStreamingAssetsPath(Path.Combine(root, "StreamingAssets"));
		try
		{
			string server = Path.Combine(root, "server");
			Bundles.WriteServerFolder(server);
			string scenes = Path.Combine(server, "Android", ((int)Bundles.Group).ToString(), Bundles.SceneBundle);
			// Renaming the scene bundle makes its download fail until it is moved back.
			File.Move(scenes, scenes + ".away");
			AssetBundlesManager manager = Bundles.MakeManager(server);
			Assert.True(Bundles.RunUntil(manager, AssetBundlesManagerAbstract.ABState.READY_TO_USE));
			manager.StartCoroutine(manager.DownloadList(new System.Collections.Generic.List<AssetBundlesGroupsTypes> { Bundles.Group }));
			Assert.True(Bundles.RunUntil(manager, AssetBundlesManagerAbstract.ABState.LIST_DOWNLOAD_DONE));

			// The missing bundle is reported and the group stays incomplete until Retry fetches it.
			manager.StartDownloadAllAssetsFromGroup(Bundles.Group);
			Assert.True(Bundles.RunUntil(manager, AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_ERROR));
			Assert.Contains(Debug.loggedLines, l => l.Contains("OnCommunicationError(ASSET_BUNDLE)"));
			Assert.False(manager.CheckGroupIntegrity(Bundles.Group));
			File.Move(scenes + ".away", scenes);
			manager.Retry();
			Assert.True(Bundles.RunUntil(manager, AssetBundlesManagerAbstract.ABState.BUNDLES_DOWNLOAD_DONE));
			Assert.True(manager.CheckGroupIntegrity(Bundles.Group));

			// Loaded from the downloaded copies, not the server's.
			Directory.Delete(server, true);
			Assert.Equal("Welcome to the park", manager.LoadAsset<TextAsset>(Bundles.AssetName, Bundles.TextBundle).text);
			Assert.True(manager.LoadScene(manager.GetScenePath(Bundles.SceneName, Bundles.SceneBundle), LoadSceneMode.Additive));
			FrameDriver.RunFrame();
			Assert.NotNull(Bundles.sceneRoot);
		}
		finally
		{
			FrameDriver.Reset();
			// A file that is still held open leaves the folder behind rather than failing the
			// test.
			try { Directory.Delete(root, true); } catch (IOException) { }
		}
	}
}
