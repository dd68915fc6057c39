using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The Galaga arcade placed in the park and its game launched through the minigame box; Trigger brings two colliders
/// together for the engine's 2D physics.
/// </summary>
static class Galaga
{
	public static MinigameGalagaManager Launch()
	{
		Minigames.Launch<Gfx2DWindowContent>(GameSetup.data.galagaArcade);
		return MinigameGalagaManager.galagaInstance;
	}

	/// <summary>A finger put on (or lifted from) the middle of the rect, through the input manager, and a frame.</summary>
	public static void Press(Gfx2DRect rect, bool down)
	{
		Input.mousePosition = rect.GetScreenRect().center;
		Input.SetMouseButton(0, down);
		ParkWorld.Frames(1);
	}

	/// <summary>A tap on the play area: the round starts and the ship fires (a finger lifted stops nothing).</summary>
	public static void Touch(MinigameGalagaManager game)
	{
		Press(game.gameplayLayer, true);
		Press(game.gameplayLayer, false);
	}

	/// <summary>The other is moved onto the one: the engine's 2D physics reports their overlap in the frame.</summary>
	public static void Trigger(Component one, Component other)
	{
		other.transform.position = one.transform.position;
		ParkWorld.Frames(1);
	}

	/// <summary>The enemies on screen still alive (the boss last).</summary>
	public static GalagaEnemy[] Flying(MinigameGalagaManager game)
	{
		return game.gameplayLayer.GetComponentsInChildren<GalagaEnemy>().Where(e => !e.dead).ToArray();
	}

	public static MinigameGalagaManager.UI Hud(MinigameGalagaManager game) { return game.uiVertical.parent.activeSelf ? game.uiVertical : game.uiHorizontal; }

	public static MinigameGalagaProjectile[] PlayerShots(MinigameGalagaManager game)
	{
		return game.gameplayLayer.GetComponentsInChildren<MinigameGalagaProjectile>().Where(p => p.name.StartsWith("GalagaPlayerBullet")).ToArray();
	}

	/// <summary>Starts a round of one life and loses it to a bug once the ship can be hit: the round ends there.</summary>
	public static MinigameGalagaManager LoseTheOnlyShip()
	{
		GameSetup.data.galaga.playerLives = 1;
		MinigameGalagaManager game = Launch();
		Touch(game);
		// The ship holds its fire, so no shot scores.
		game.playerFireing = false;
		FramesUntil(() => !game.IsInvincible() && Flying(game).Length > 0);
		Trigger(game.playerShip, Flying(game)[0]);
		return game;
	}

	public static void FramesUntil(System.Func<bool> done, int max = 900) { Assert.True(done() || ParkWorld.RunUntil(done, max)); }
}

public class GalagaTests
{
	// --- The job ---

	[Fact]
	public void GalagaRoundScoresRealHitsOnTheScoreBarLosesALifeCatchesAPowerUpPausesAndResumesByClicks()
	{
		using (new ParkWorld())
		{
			MinigameGalagaManager game = Galaga.Launch();
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Assert.Equal(2, ParkWorld.Amount("tokens"));
			Assert.Equal(0f, ui.scoreBar.fill.GetScreenRect().height);
			// The player holds a finger on the play area: the round starts and the ship keeps firing.
			Galaga.Press(game.gameplayLayer, true);
			Assert.Equal(MinigameGalagaManager.MinigameState.Running, game.state);
			Galaga.FramesUntil(() => ui.score.text != "0", 300);
			// 10 points of the top reward's 50: the fill takes a fifth of the bar, the empty part the rest.
			Assert.Equal(0.2f, ui.scoreBar.fill.GetScreenRect().height / ui.scoreBar.Rect2D.GetScreenRect().height, 3);
			Assert.Equal(0.8f, ui.scoreBar.emptyarea.GetScreenRect().height / ui.scoreBar.Rect2D.GetScreenRect().height, 3);
			Galaga.FramesUntil(() => ui.playerHP.itemList.Count < 2, 300);
			Galaga.FramesUntil(() => ui.powerup.gameObject.activeSelf, 300);
			Galaga.Press(game.gameplayLayer, false);

			// To the background and back: paused, then running again; paused again, the pause window's button resumes.
			FrameDriver.SendApplicationPause(true);
			Assert.True(game.paused);
			Assert.True(ui.pauseWindow.gameObject.activeSelf);
			string time = ui.remainingTime.text;
			ParkWorld.Frames(60);
			Assert.Equal(time, ui.remainingTime.text);
			FrameDriver.SendApplicationPause(false);
			Assert.False(game.paused);
			FrameDriver.SendApplicationPause(true);
			Clicks.At(new Vector2(Screen.width / 2, Screen.height * 0.8f)); // off the Resume button
			Assert.True(game.paused);
			Clicks.On(Ui.Button(ui.pauseWindow, "Resume").Rect2D);
			Assert.False(game.paused);
			Assert.False(ui.pauseWindow.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void DecorScrollsLeftAcrossThePlayAndIsRemovedOncePastIt()
	{
		using (new ParkWorld())
		{
			MinigameGalagaManager game = Galaga.Launch();
			Transform decor = game.GetComponentInChildren<MinigameRandomBGObjects>().transform;
			ParkWorld.Frames(1);
			SpriteRenderer first = decor.GetComponentsInChildren<SpriteRenderer>().First(s => s.transform.parent.name == "Foreground");
			float x = first.transform.localPosition.x;
			ParkWorld.Frames(30);
			Assert.True(first.transform.localPosition.x < x);
			// Removed only once past the left edge (x 0 of the play area).
			Galaga.FramesUntil(() => { if (first != null) x = first.transform.localPosition.x; return first == null; }, 300);
			Assert.InRange(x, -0.7f, 0f);
			Assert.True(decor.GetComponentsInChildren<SpriteRenderer>().Length > 3);
		}
	}

	// --- The rules it rests on ---

	[Fact]
	public void PlayerShotKillsTheBugItTouchesAndIsRecycledWhileEnemyShotsPassTheBlinkingShipThenCostALife()
	{
		using (new ParkWorld())
		{
			MinigameGalagaManager game = Galaga.Launch();
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Galaga.Touch(game);
			Galaga.FramesUntil(() => Galaga.PlayerShots(game).Length > 0 && Galaga.Flying(game).Length > 0);
			MinigameGalagaProjectile shot = Galaga.PlayerShots(game)[0];
			GalagaEnemy bug = Galaga.Flying(game)[0];
			Assert.Equal(1, game.bulletsCount);
			Galaga.Trigger(shot, bug);
			Assert.True(bug.dead);
			Assert.False(bug.gameObject.activeSelf);
			Assert.False(shot.gameObject.activeSelf);
			Assert.Equal(0, game.bulletsCount);
			Assert.Equal("10", ui.score.text);

			// The ship blinks, invincible, for a while after it appears: an enemy shot flies through it.
			Assert.True(game.IsInvincible());
			var enemyShot = game.GetBulletFromEnemyPool().GetComponent<MinigameGalagaProjectile>();
			enemyShot.Fire(MinigameGalagaProjectile.ProjectileType.Enemy, Vector3.left, game.GetEnemyBulletSpeed());
			Galaga.Trigger(enemyShot, game.playerShip);
			Assert.True(enemyShot.gameObject.activeSelf);
			Assert.True(game.playerShip.gameObject.activeSelf);
			Assert.Equal(new[] { "life", "life" }, Ui.Rows(ui.playerHP.itemList)); // a ship's icon a life in store

			Galaga.FramesUntil(() => !game.IsInvincible());
			enemyShot.Fire(MinigameGalagaProjectile.ProjectileType.Enemy, Vector3.left, game.GetEnemyBulletSpeed());
			Galaga.Trigger(enemyShot, game.playerShip);
			Assert.False(enemyShot.gameObject.activeSelf);
			Assert.False(game.playerShip.gameObject.activeSelf);
			Assert.Equal(new[] { "life" }, Ui.Rows(ui.playerHP.itemList));
			Assert.Equal(MinigameGalagaManager.MinigameState.Running, game.state);
			// It comes back after the spawn delay, blinking again.
			Galaga.FramesUntil(() => game.playerShip.gameObject.activeSelf, 90);
			Assert.True(game.IsInvincible());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void BugsTouchingTheBlinkingShipAreIgnoredAndLosingTheLastShipEndsTheRoundWithTheDefaultReward()
	{
		using (new ParkWorld())
		{
			GameSetup.data.galaga.playerLives = 1;
			MinigameGalagaManager game = Galaga.Launch();
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Assert.Empty(ui.playerHP.itemList);
			Galaga.Touch(game);
			game.playerFireing = false;
			Galaga.FramesUntil(() => game.playerShip != null && game.playerShip.gameObject.activeSelf && Galaga.Flying(game).Length > 0);
			GalagaEnemy bug = Galaga.Flying(game)[0];
			Galaga.Trigger(game.playerShip, bug);
			Assert.False(bug.dead);
			Assert.True(game.playerShip.gameObject.activeSelf);

			Galaga.FramesUntil(() => !game.IsInvincible());
			bug = Galaga.Flying(game)[0];
			Galaga.Trigger(game.playerShip, bug);
			Assert.True(bug.dead);
			Assert.Equal(MinigameGalagaManager.MinigameState.Done, game.state);
			Galaga.FramesUntil(() => ui.scoreWindowCollect.activeInHierarchy, 150);
			Assert.False(ui.bossHp.gameObject.activeSelf);
			Assert.Equal("0", ui.rewardScore.text);
			// Below every limit: the default reward.
			Assert.Equal(new[] { "coins 1" }, Ui.Rows(ui.rewardList.itemList));
			Ui.Click(ui.scoreWindow, "Collect");
			Assert.Equal(101, Builder.Coins);
		}
	}

	[Fact]
	public void NewGamePaysTheCostAndStartsAFreshRoundUnlessItCannotBePaidAndCloseReturnsToThePark()
	{
		using (new ParkWorld())
		{
			MinigameGalagaManager game = Galaga.LoseTheOnlyShip();
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Galaga.FramesUntil(() => ui.scoreWindowCollect.activeInHierarchy, 150);
			Ui.Click(ui.scoreWindow, "Collect");
			ParkWorld.Frames(10);
			Assert.Equal(101, Builder.Coins);

			Ui.Click(ui.newGameWindow, "NewGame");
			Assert.Equal(1, ParkWorld.Amount("tokens"));
			Assert.Equal(MinigameGalagaManager.MinigameState.Running, game.state);
			Assert.False(ui.newGameWindow.gameObject.activeSelf);
			Assert.False(ui.scoreWindow.gameObject.activeSelf);
			Assert.Equal("0", ui.score.text);

			// No token for another round: the button does nothing.
			Galaga.FramesUntil(() => !game.IsInvincible() && Galaga.Flying(game).Length > 0);
			Galaga.Trigger(game.playerShip, Galaga.Flying(game)[0]);
			Galaga.FramesUntil(() => ui.scoreWindowCollect.activeInHierarchy, 150);
			Ui.Click(ui.scoreWindow, "Collect");
			ParkWorld.Frames(10);
			StorageManager.Instance.SetAmountTo(GameSetup.data.tokens, 0);
			Ui.Click(ui.newGameWindow, "NewGame");
			Assert.Equal(0, ParkWorld.Amount("tokens"));
			Assert.Equal(MinigameGalagaManager.MinigameState.Done, game.state);

			Ui.Click(ui.newGameWindow, "Close");
			Assert.Null(MinigameGalagaManager.galagaInstance);
			Assert.True(MainGameObject.Instance.gameplayCamera.gameObject.activeSelf);
			Assert.False(MainGameObject.Instance.windowCamera.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void PowerUpCaughtByTheShipLastsItsDurationThenGoes()
	{
		using (new ParkWorld())
		{
			GameSetup.data.galaga.powerUpDuration = 1f;
			MinigameGalagaManager game = Galaga.Launch();
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Galaga.Press(game.gameplayLayer, true);
			// It comes during the round and drifts onto the ship.
			Galaga.FramesUntil(() => game.gameplayLayer.GetComponentInChildren<GalagaPowerUp>() != null, 60);
			GalagaPowerUp powerUp = game.gameplayLayer.GetComponentInChildren<GalagaPowerUp>();
			Galaga.FramesUntil(() => ui.powerup.gameObject.activeSelf, 120);
			Assert.True(powerUp == null);
			ParkWorld.Frames(20);
			Assert.True(ui.powerup.gameObject.activeSelf);
			ParkWorld.Frames(15);
			Assert.False(ui.powerup.gameObject.activeSelf);
			Assert.False(game.playerShip.upgradeTrail.activeSelf);
		}
	}
}
