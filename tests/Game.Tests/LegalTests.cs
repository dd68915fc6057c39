using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Host;
using Legal;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game started as the host starts it: its own data folder, a local legal server, the legal scene loaded.
/// Start again on the same folder to act as the next start of the app on the same device.
/// </summary>
public sealed class LegalGate : IDisposable
{
	public readonly LegalServer server = new LegalServer();
	readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "legaltests-" + Guid.NewGuid().ToString("N"));

	public LegalGate(string address = null) { Start(address); }

	public void Start(string address = null)
	{
		FrameDriver.Reset();
		Debug.printToConsole = false;
		Debug.ClearLoggedLines();
		Application.SetPersistentDataPath(m_dataPath);
		GameSetup.Setup(address ?? server.Address);
		SceneManager.LoadScene(GameSetup.LegalSceneName);
	}

	/// <summary>Frames, each after the requests on their way are answered, until done holds (false if it never does).</summary>
	public static bool RunUntil(Func<bool> done, int frames = 100)
	{
		for (int i = 0; i < frames; i++)
		{
			FrameDriver.WaitForWebRequests(10000);
			FrameDriver.RunFrame();
			if (done()) return true;
		}
		return false;
	}

	/// <summary>Where the game sends its legal requests from now on (the server going away or coming back).</summary>
	public static void PointAt(string address) { GameSetup.data.requestsDataAsset.serverAddress = address; }

	/// <summary>An address where nothing listens.</summary>
	public static string DeadAddress()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "127.0.0.1:" + port;
	}

	public static LegalManager Legal { get { return LegalManager.Instance; } }
	public static bool EulaShown { get { return Legal != null && Legal.legalPanel.gameObject.activeInHierarchy; } }
	public static bool ErrorShown { get { return Legal != null && Legal.errorPanel.activeInHierarchy; } }
	public static bool InMainScene { get { return MainGameObject.Instance != null; } }
	public static string SavedUser { get { UserTokenHelper c = LegalHandler.LoadCredentialsData(); return c == null ? null : c.user_id.uuid; } }

	public static void TapPlay() { GameSetup.LegalPlayButton().onClick.Invoke(); }
	public static void TapRetry() { Legal.errorPanel.GetComponentInChildren<Button>().onClick.Invoke(); }

	/// <summary>The first start: the EULA shows, the player taps play, the game goes on to the main scene.</summary>
	public void AcceptOnce()
	{
		Assert.True(RunUntil(() => EulaShown), "the EULA screen never showed");
		TapPlay();
		Assert.True(RunUntil(() => InMainScene), "the main scene never loaded");
	}

	public void Dispose()
	{
		FrameDriver.Reset();
		server.Dispose();
		try { Directory.Delete(m_dataPath, true); } catch (IOException) { }
	}
}

public class LegalTests
{
	[Fact]
	public void NewPlayerAcceptsTheServersEulaAndTheGameMovesToTheMainScene()
	{
		using (var gate = new LegalGate())
		{
			Assert.True(LegalGate.RunUntil(() => LegalGate.EulaShown), "the EULA screen never showed");
			Assert.Equal(gate.server.ShortEula, LegalGate.Legal.eulaText.text);
			Assert.Equal(gate.server.Play, LegalGate.Legal.playTextList[0].text);
			// Nothing is accepted or saved, and the game waits, until the player taps play.
			LegalGate.RunUntil(() => false, 5);
			Assert.False(LegalGate.InMainScene);
			Assert.Empty(gate.server.Acceptances);
			Assert.Null(LegalGate.SavedUser);

			LegalGate.TapPlay();
			Assert.True(LegalGate.RunUntil(() => LegalGate.InMainScene), "the main scene never loaded");
			Assert.NotNull(LegalGate.SavedUser);
			Assert.Equal(gate.server.EulaVersion, gate.server.AcceptedVersion(LegalGate.SavedUser));
			Assert.Single(gate.server.Acceptances);
		}
	}

	[Fact]
	public void AcceptedAgreementKeepsItsLinksForTheSettingsWindow()
	{
		using (var gate = new LegalGate())
		using (var http = new HttpClient())
		{
			gate.AcceptOnce();
			// The links saved in legal.data open the server's own pages, each the right one.
			Assert.Equal(gate.server.ShortEula, http.GetStringAsync(LegalHandler.GetEulaURLOpenBeta()).Result);
			Assert.Equal(gate.server.PrivacyPolicy, http.GetStringAsync(LegalHandler.GetPrivacyURLOpenBeta()).Result);
		}
	}

	[Fact]
	public void PlayerWhoAcceptedTheCurrentVersionIsNotAskedAgainOnTheNextStart()
	{
		using (var gate = new LegalGate())
		{
			gate.AcceptOnce();
			string user = LegalGate.SavedUser;

			gate.Start();
			bool asked = false;
			Assert.True(LegalGate.RunUntil(() => { asked |= LegalGate.EulaShown; return LegalGate.InMainScene; }), "the main scene never loaded");
			Assert.False(asked, "the EULA was asked again");
			Assert.Single(gate.server.Acceptances);
			Assert.Equal(user, LegalGate.SavedUser);
		}
	}

	[Fact]
	public void NewEulaVersionOnTheServerIsAskedAgainAndAcceptedForTheSameUser()
	{
		using (var gate = new LegalGate())
		{
			gate.AcceptOnce();
			string user = LegalGate.SavedUser;
			gate.server.EulaVersion = "2";

			gate.Start();
			gate.AcceptOnce();
			Assert.Equal("2", gate.server.AcceptedVersion(user));
			Assert.Equal(2, gate.server.Acceptances.Count);
		}
	}

	[Fact]
	public void UnreachableServerShowsTheErrorAndRetryGetsTheEulaOnceTheServerAnswers()
	{
		using (var gate = new LegalGate(LegalGate.DeadAddress()))
		{
			Assert.True(LegalGate.RunUntil(() => LegalGate.ErrorShown), "no error shown");
			Assert.False(LegalGate.EulaShown);
			Assert.NotEmpty(LegalGate.Legal.errorText.text);

			LegalGate.PointAt(gate.server.Address);
			LegalGate.TapRetry();
			Assert.True(LegalGate.RunUntil(() => LegalGate.EulaShown), "retry did not bring the EULA");
			Assert.Equal(gate.server.ShortEula, LegalGate.Legal.eulaText.text);
			// A failed request reports its error once and ends cleanly.
			Assert.DoesNotContain(Debug.loggedLines, line => line.StartsWith("Exception: "));
		}
	}

	[Fact]
	public void AcceptanceThatDoesNotReachTheServerSavesNothingAndRetrySendsItAgain()
	{
		using (var gate = new LegalGate())
		{
			Assert.True(LegalGate.RunUntil(() => LegalGate.EulaShown), "the EULA screen never showed");
			LegalGate.PointAt(LegalGate.DeadAddress());
			LegalGate.TapPlay();
			Assert.True(LegalGate.RunUntil(() => LegalGate.ErrorShown), "no error shown");
			LegalGate.RunUntil(() => false, 5);
			Assert.False(LegalGate.InMainScene);
			Assert.Null(LegalGate.SavedUser);

			LegalGate.PointAt(gate.server.Address);
			LegalGate.TapRetry();
			Assert.True(LegalGate.RunUntil(() => LegalGate.InMainScene), "retry did not get the game going");
			Assert.Equal(gate.server.EulaVersion, gate.server.AcceptedVersion(LegalGate.SavedUser));
		}
	}

	[Fact]
	public void DeviceLanguageWithoutALocaleStillGetsThroughWithTheFallbackLocale()
	{
		SystemLanguage before = Application.systemLanguage;
		// 40 is Unity's ChineseSimplified, which the locale table does not list (the stand-in names only what the game uses).
		Application.systemLanguage = (SystemLanguage)40;
		try
		{
			using (var gate = new LegalGate())
			{
				gate.AcceptOnce();
				Assert.Equal("zz_US", gate.server.Acceptances[0]["lang"]);
			}
		}
		finally { Application.systemLanguage = before; }
	}
}
