using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Host;
using Legal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The legal screen of a program started with ParkWorld.AtLegalScreen (its own data folder and local legal server);
/// world.Start() on the same world acts as the next start of the app on the same device.
/// </summary>
static class LegalGate
{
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

	// The legal scene's buttons are UnityEngine.UI buttons: the stand-in routes clicks to Gfx2D elements only, so they are pressed by their onClick.
	public static void TapPlay() { GameSetup.LegalPlayButton().onClick.Invoke(); }
	// A tap on the agree toggle turns it over, as Unity's Toggle does.
	public static void TapAgree() { Toggle agree = GameSetup.LegalAgreeToggle(); agree.isOn = !agree.isOn; }
	public static void TapRetry() { Legal.errorPanel.GetComponentInChildren<Button>().onClick.Invoke(); }

	/// <summary>The first start: the EULA shows, the player checks agree and taps play, the game goes on to the main scene.</summary>
	public static void AcceptOnce()
	{
		Assert.True(ParkWorld.RunUntil(() => EulaShown), "the EULA screen never showed");
		TapAgree();
		TapPlay();
		Assert.True(ParkWorld.RunUntil(() => InMainScene), "the main scene never loaded");
	}
}

public class LegalTests
{
	[Fact]
	public void NewPlayerAcceptsTheServersEulaAndTheGameMovesToTheMainScene()
	{
		using (var gate = ParkWorld.AtLegalScreen())
		{
			Assert.True(ParkWorld.RunUntil(() => LegalGate.EulaShown), "the EULA screen never showed");
			Assert.Equal(gate.server.ShortEula, LegalGate.Legal.eulaText.text);
			Assert.Equal(gate.server.Play, LegalGate.Legal.playTextList[0].text);
			// Nothing is accepted or saved, and the game waits, until the player checks agree and taps play: play does
			// nothing before agree is checked, nor once it is unchecked again.
			LegalGate.TapPlay();
			LegalGate.TapAgree();
			LegalGate.TapAgree();
			LegalGate.TapPlay();
			ParkWorld.Frames(5);
			Assert.True(LegalGate.EulaShown);
			Assert.False(LegalGate.InMainScene);
			Assert.Empty(gate.server.Acceptances);
			Assert.Null(LegalGate.SavedUser);

			LegalGate.TapAgree();
			LegalGate.TapPlay();
			Assert.True(ParkWorld.RunUntil(() => LegalGate.InMainScene), "the main scene never loaded");
			Assert.NotNull(LegalGate.SavedUser);
			Assert.Equal(gate.server.EulaVersion, gate.server.AcceptedVersion(LegalGate.SavedUser));
			Assert.Single(gate.server.Acceptances);
		}
	}

	[Fact]
	public void AcceptedAgreementSavesTheLinksToTheServersEulaAndPrivacyPages()
	{
		using (var gate = ParkWorld.AtLegalScreen())
		using (var http = new HttpClient())
		{
			LegalGate.AcceptOnce();
			// The links saved in legal.data open the server's own pages, each the right one.
			Assert.Equal(gate.server.ShortEula, http.GetStringAsync(LegalHandler.GetEulaURLOpenBeta()).Result);
			Assert.Equal(gate.server.PrivacyPolicy, http.GetStringAsync(LegalHandler.GetPrivacyURLOpenBeta()).Result);
		}
	}

	[Fact]
	public void PlayerWhoAcceptedTheCurrentVersionIsNotAskedAgainOnTheNextStart()
	{
		using (var gate = ParkWorld.AtLegalScreen())
		{
			LegalGate.AcceptOnce();
			string user = LegalGate.SavedUser;

			gate.Start();
			bool asked = false;
			Assert.True(ParkWorld.RunUntil(() => { asked |= LegalGate.EulaShown; return LegalGate.InMainScene; }), "the main scene never loaded");
			Assert.False(asked, "the EULA was asked again");
			Assert.Single(gate.server.Acceptances);
			Assert.Equal(user, LegalGate.SavedUser);
		}
	}

	[Fact]
	public void NewEulaVersionOnTheServerIsAskedAgainAndAcceptedForTheSameUser()
	{
		using (var gate = ParkWorld.AtLegalScreen())
		{
			LegalGate.AcceptOnce();
			string user = LegalGate.SavedUser;
			gate.server.EulaVersion = "2";

			gate.Start();
			LegalGate.AcceptOnce();
			Assert.Equal("2", gate.server.AcceptedVersion(user));
			Assert.Equal(2, gate.server.Acceptances.Count);
		}
	}

	[Fact]
	public void UnreachableServerShowsTheErrorAndRetryGetsTheEulaOnceTheServerAnswers()
	{
		using (var gate = ParkWorld.AtLegalScreen(LegalGate.DeadAddress()))
		{
			Assert.True(ParkWorld.RunUntil(() => LegalGate.ErrorShown), "no error shown");
			Assert.False(LegalGate.EulaShown);
			Assert.NotEmpty(LegalGate.Legal.errorText.text);

			LegalGate.PointAt(gate.server.Address);
			LegalGate.TapRetry();
			Assert.True(ParkWorld.RunUntil(() => LegalGate.EulaShown), "retry did not bring the EULA");
			Assert.False(LegalGate.ErrorShown, "the error stays over the EULA");
			Assert.Equal(gate.server.ShortEula, LegalGate.Legal.eulaText.text);
			// A failed request reports its error once and ends cleanly.
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void AcceptanceThatDoesNotReachTheServerSavesNothingAndRetrySendsItAgain()
	{
		using (var gate = ParkWorld.AtLegalScreen())
		{
			Assert.True(ParkWorld.RunUntil(() => LegalGate.EulaShown), "the EULA screen never showed");
			LegalGate.PointAt(LegalGate.DeadAddress());
			LegalGate.TapAgree();
			LegalGate.TapPlay();
			Assert.True(ParkWorld.RunUntil(() => LegalGate.ErrorShown), "no error shown");
			ParkWorld.Frames(5);
			Assert.False(LegalGate.InMainScene);
			Assert.Null(LegalGate.SavedUser);

			LegalGate.PointAt(gate.server.Address);
			LegalGate.TapRetry();
			Assert.True(ParkWorld.RunUntil(() => LegalGate.InMainScene), "retry did not get the game going");
			Assert.Equal(gate.server.EulaVersion, gate.server.AcceptedVersion(LegalGate.SavedUser));
		}
	}

	[Fact]
	public void DisclaimerAgreedOnTheFirstStartIsNotShownOnTheNextStartWhichGoesFromTheLogoToTheLoading()
	{
		using (var world = ParkWorld.AtLegalScreen())
		{
			// The first start: only a click on the disclaimer's agree button, not one beside it, lets the loading go on.
			LegalGate.AcceptOnce();
			Assert.True(ParkWorld.RunUntil(() => GameSetup.DisclaimerAgreeButton() != null), "no disclaimer");
			DisclaimerScreen first = MainGameObject.Instance.disclaimer;
			Clicks.At(new Vector2(Screen.width / 2, Screen.height * 0.8f));
			Assert.False(first.done);
			Clicks.On(GameSetup.DisclaimerAgreeButton().Rect2D);
			Assert.True(first.done);
			string state = null;
			Assert.True(ParkWorld.RunUntil(() => GameSetup.IsParkLoaded(out state), 2000), state);
			Assert.Contains(GameSetup.DisclaimerStageId, MainGameObject.Instance.settingsData.loadigSequencesViewed);
			world.Start();
			bool logo = false, disclaimer = false;
			Assert.True(ParkWorld.RunUntil(() =>
			{
				MainGameObject main = MainGameObject.Instance;
				if (main != null)
				{
					logo |= main.gameLogo.gameObject.activeSelf;
					disclaimer |= main.disclaimer.gameObject.activeSelf;
				}
				return GameSetup.IsParkLoaded(out state);
			}, 2000), state);
			Assert.True(logo, "the logo was not shown");
			Assert.False(disclaimer, "the disclaimer was asked again");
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
			using (var gate = ParkWorld.AtLegalScreen())
			{
				LegalGate.AcceptOnce();
				Assert.Equal("zz_US", gate.server.Acceptances[0]["lang"]);
			}
		}
		finally { Application.systemLanguage = before; }
	}
}
