using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The program as the host starts it: the legal scene against a local legal server, then the main scene, run until the
/// park is loaded (AtLegalScreen: only to its legal scene). Each world has its own save folder; Restart starts the program
/// again on the same save. The shared steps of the tests: frames, placing a building, amounts stored, exceptions logged.
/// </summary>
public sealed class ParkWorld : IDisposable
{
	public readonly LegalServer server = new LegalServer();
	readonly string m_root = Path.Combine(Path.GetTempPath(), "parktests-" + Guid.NewGuid().ToString("N"));

	public ParkWorld() { Restart(); }

	ParkWorld(string address) { Start(address); }

	/// <summary>The program started only as far as loading its legal scene, against the address (the world's own server by default).</summary>
	public static ParkWorld AtLegalScreen(string address = null) { return new ParkWorld(address); }

	/// <summary>Starts the program on this world's save: the host's setup against the address, then the legal scene is loaded.</summary>
	public void Start(string address = null)
	{
		FrameDriver.Reset();
		Debug.printToConsole = false;
		Debug.ClearLoggedLines();
		Application.SetPersistentDataPath(Path.Combine(m_root, "data"));
		Application.SetStreamingAssetsPath(Path.Combine(m_root, "StreamingAssets"));
		GameSetup.Setup(address ?? server.Address);
		SceneManager.LoadScene(GameSetup.LegalSceneName);
	}

	public void Restart()
	{
		Start();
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

	/// <summary>Frames, each after the requests on their way are answered, until done holds (false if it never does).</summary>
	public static bool RunUntil(Func<bool> done, int frames = 100)
	{
		for (int i = 0; i < frames; i++)
		{
			Frames(1);
			if (done()) return true;
		}
		return false;
	}

	/// <summary>
	/// Drops the building on the map cell whose south-west corner is (x, z) in map space and accepts it, as the building menu does: a
	/// test's setup, directly (the player's drag out of the build panel is Builder.Drop; with the tutorial running only its rows drag).
	/// </summary>
	public static BuildingInstance Place(BuildingAsset asset, float x, float z)
	{
		TownMap map = LevelManager.Instance.townMap;
		BuildingManager.Instance.CreateBuilding(Camera.main.WorldToScreenPoint(map.LocalToWorld(new Vector2(x + 0.5f, z + 0.5f))), asset);
		BuildingManager.Instance.OnMenuAccept();
		Frames(5);
		return BuildingManager.Instance.buildingList.Last(b => b.buildingAsset == asset);
	}

	public static int ExceptionsLogged { get { return Debug.loggedLines.FindAll(l => l.StartsWith("Exception: ")).Count; } }

	public static ProductAsset Product(string id) { return GameSetup.data.builderAsset.productList.Find(p => p.id == id); }

	public static int Amount(string productId) { return StorageManager.Instance.GetStorageItemAmount(Product(productId)); }

	public void Dispose()
	{
		FrameDriver.Reset();
		server.Dispose();
		try { Directory.Delete(m_root, true); } catch (IOException) { }
	}
}
