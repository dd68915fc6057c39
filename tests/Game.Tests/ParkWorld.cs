using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The program as the host starts it: the legal scene against a local legal server, then the main scene, run until the
/// park is loaded. Each world has its own save folder; Restart starts the program again on the same save.
/// </summary>
public sealed class ParkWorld : IDisposable
{
	public readonly LegalServer server = new LegalServer();
	readonly string m_root = Path.Combine(Path.GetTempPath(), "parktests-" + Guid.NewGuid().ToString("N"));

	public ParkWorld() { Restart(); }

	public void Restart()
	{
		FrameDriver.Reset();
		Debug.printToConsole = false;
		Debug.ClearLoggedLines();
		Application.SetPersistentDataPath(Path.Combine(m_root, "data"));
		Application.SetStreamingAssetsPath(Path.Combine(m_root, "StreamingAssets"));
		GameSetup.Setup(server.Address);
		SceneManager.LoadScene(GameSetup.LegalSceneName);
		string state;
		Assert.True(Program.Run(2000, out state), state);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			FrameDriver.WaitForWebRequests(10000);
			FrameDriver.RunFrame();
		}
	}

	public static int ExceptionsLogged { get { return Debug.loggedLines.FindAll(l => l.StartsWith("Exception: ")).Count; } }

	public static ProductAsset Product(string id) { return GameSetup.data.builderAsset.productList.Find(p => p.id == id); }

	public void Dispose()
	{
		FrameDriver.Reset();
		server.Dispose();
		try { Directory.Delete(m_root, true); } catch (IOException) { }
	}
}
