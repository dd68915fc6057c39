// The engine's part for the Galaga game: an arcade offering it (its minigame asset names the Galaga HUD prefab), the
// game's properties (ship, bullets, a bug and a boss, the power-up, rewards, sounds) and the HUD prefab: the gameplay
// layer with its spawn point and path, the scrolling decor, and the interface parts the manager reads, each in its
// plainest form. The ship, bullets, enemies and power-up carry a trigger box whose contacts call their trigger handlers.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string GalagaId = "galaga";

		public BuildingAsset galagaArcade;
		public MinigameGalagaProperties galaga;

		/// <summary>Called after MakeInterfaceData: the arcade joins the games category.</summary>
		void MakeGalagaData()
		{
			AddValues(globalValues.minigameIdData, GalagaId);
			AddValues(globalValues.audioEventIdEnumData, "galaga_start", "galaga_fire", "galaga_bug", "galaga_boss", "galaga_powerup", "galaga_dead", "galaga_over");
			AddValues(globalValues.musicCategIdEnumData, "galaga_ambient", "galaga_win", "galaga_lose");

			// A round of 4 s: waves of 3 bugs (10 points) from the right, then a boss of 2 hp (25 points); 3 lives. A power-up
			// comes from the right after 1 s and reaches the ship about 2 s later.
			galaga = Asset<MinigameGalagaProperties>("galaga_game");
			galaga.minigameID.Value = GalagaId;
			galaga.minigameDuration = 4f;
			galaga.firstPowerUpAfter = 1f;
			galaga.enemiesInWave = 3;
			galaga.bossLifetime = 10f;
			// Speeds in world units a second (the UI camera shows the canvas 1280 wide).
			galaga.enemyProjectileSpeed = 576f;
			galaga.powerUpSpeed = 576f;
			galaga.playerStats.playerBulletSpeed = 864f;
			galaga.defaultReward = new ProductAmount(coins, 1);
			foreach (int[] level in new[] { new[] { 10, 5 }, new[] { 30, 10 }, new[] { 50, 20 } })
				galaga.rewards.Add(new MinigameProperties.RewardLevels { scoreLimit = level[0], reward = new List<ProductAmount> { new ProductAmount(coins, level[1]) } });
			galaga.playerStats.playerShip = Prefabs.GalagaShip();
			galaga.playerStats.playerBullet = Prefabs.GalagaBullet("GalagaPlayerBullet");
			galaga.enemyProjectile = Prefabs.GalagaBullet("GalagaEnemyBullet");
			galaga.powerUpPrefab = Prefab("GalagaPowerUp");
			galaga.powerUpPrefab.AddComponent<GalagaPowerUp>();
			Prefabs.Box(galaga.powerUpPrefab, 0.04f, 0.07f, false);
			galaga.enemies.Add(Enemy("bug", MinigameGalagaManager.EnemyTier.First, 1, 10));
			galaga.enemies.Add(Enemy("boss", MinigameGalagaManager.EnemyTier.Boss, 2, 25));
			MinigameGalagaProperties.SoundProperties sounds = galaga.soundProperties;
			sounds.playerFire.Add(new AudioEventIdEnum { Value = "galaga_fire" });
			sounds.minigameStart.Value = "galaga_start";
			sounds.bugsDeathSound.Value = "galaga_bug";
			sounds.bossDeathSound.Value = "galaga_boss";
			sounds.powerUpSound.Value = "galaga_powerup";
			sounds.playerDead.Value = "galaga_dead";
			sounds.gameOver.Value = "galaga_over";
			sounds.ambient.Value = "galaga_ambient";
			sounds.creditsMusic1.Value = "galaga_win";
			sounds.creditsMusic2.Value = "galaga_lose";
			galaga.hudPrefab = Prefabs.GalagaHud(galaga);

			galagaArcade = MinigameBuilding("galaga", galaga, "Shoot the bugs");
			gamesCategory.buildingList.Add(galagaArcade);
		}

		/// <summary>An enemy of the tier: the body (hit, moved through its parent) under a root that is placed and moved.</summary>
		MinigameGalagaProperties.GalagaEnemyProperties Enemy(string name, MinigameGalagaManager.EnemyTier tier, int hp, int points)
		{
			GameObject root = Prefab("Galaga_" + name);
			GameObject body = Sprite(Rect<Gfx2DRect>("Body", root.transform).gameObject).gameObject;
			body.AddComponent<GalagaEnemy>();
			// The body spans its layer (its root is a plain transform): the box is the bug's size in layer units.
			float size = tier == MinigameGalagaManager.EnemyTier.Boss ? 0.12f : 0.06f;
			Prefabs.Box(body, size, size * 16f / 9f, false);
			var stats = new MinigameGalagaProperties.EnemyStats { hp = hp, killPoints = points, moveSpeed = 432f, rotationSpeed = 8f, stopThreshold = 36f, fireChance = 0.5f };
			return new MinigameGalagaProperties.GalagaEnemyProperties { name = name, tier = tier, prefab = root, stats = stats };
		}
	}

	public static partial class Prefabs
	{
		public static GameObject GalagaShip()
		{
			// A rect of 6% x 10% of the gameplay layer; it fires from the middle of its right edge.
			GameObject go = Prefab("GalagaShip");
			go.transform.localScale = new Vector3(0.06f, 0.1f, 1f);
			go.AddComponent<Gfx2DRect>();
			Sprite(go);
			Box(go, 1f, 1f, true);
			var ship = go.AddComponent<MinigameGalagaPlayer>();
			ship.upgradeTrail = Obj("UpgradeTrail", go.transform);
			ship.shootPosition = Obj("ShootPosition", go.transform).transform;
			ship.shootPosition.localPosition = new Vector3(1f, 0.5f, 0f);
			return go;
		}

		public static GameObject GalagaBullet(string name)
		{
			GameObject go = Prefab(name);
			go.transform.localScale = new Vector3(0.02f, 0.01f, 1f);
			go.AddComponent<Gfx2DRect>();
			go.AddComponent<MinigameGalagaProjectile>();
			Box(go, 1f, 1f, true);
			return go;
		}

		/// <summary>A trigger box of the size in the object's space, around its origin or (for a rect, whose origin is its corner) its middle.</summary>
		internal static void Box(GameObject go, float width, float height, bool rect)
		{
			var box = go.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = new Vector2(width, height);
			if (rect) box.offset = new Vector2(width / 2f, height / 2f);
		}

		/// <summary>
		/// The HUD: the window and the manager on one object; its content holds the gameplay layer (input, a spawn point
		/// off its right edge, a path across it, the ship's spawn and the view) and the two layouts of the interface.
		/// </summary>
		public static MinigameGalagaWindow GalagaHud(MinigameGalagaProperties properties)
		{
			GameObject go = Prefab("GalagaHud");
			go.AddComponent<Gfx2DRect>();
			var window = go.AddComponent<MinigameGalagaWindow>();
			var manager = go.AddComponent<MinigameGalagaManager>();
			manager.minigameProperties = properties;
			manager.timerNormalColor = Color.white;
			manager.timerEndColor = Color.red;
			// The HUD covers the screen; its content keeps the ratio the window sets, inside it.
			FitToScreen(go);
			window.aspectRatioFilter = Rect<Gfx2DAspectRatioFilter>("Content", go.transform);
			window.aspectRatioFilter.mode = Gfx2DAspectRatioFilter.ModeEnum.fitInParent;
			window.aspectRatioFilter.aspectRatio = 16f / 9f;
			window.content = window.aspectRatioFilter.Rect2D;
			Transform content = window.content.transform;
			manager.gameplayLayer = Rect<MinigameGalagaInputReceiver>("GameplayLayer", content).Rect2D;
			Transform layer = manager.gameplayLayer.transform;
			manager.playerSpawn = Rect<Gfx2DRect>("PlayerSpawn", layer);
			manager.playerSpawn.transform.localPosition = new Vector3(0f, 0.45f, 0f);
			manager.viewRect = Rect<Gfx2DRect>("View", layer);
			manager.spawnPoints.Add(Point("SpawnPoint", layer, 1.1f, 0.5f));
			var path = Obj("Path", layer).AddComponent<GalagaPath>();
			path.path.Add(Point("Point", path.transform, 0.8f, 0.5f));
			path.path.Add(Point("Point", path.transform, 0.5f, 0.5f));
			manager.generatedPaths.Add(path);
			Decor(layer);
			manager.uiVertical = GalagaUi("Vertical", content, manager);
			manager.uiHorizontal = GalagaUi("Horizontal", content, manager);
			return window;
		}

		/// <summary>
		/// The parallax decor: three layers of sprites spawned at a point off the right edge, across its height, drifting
		/// left (speeds in world units a second) and removed once past the left edge (distance from the spawn point, in
		/// layer units, at any height).
		/// </summary>
		static void Decor(Transform layer)
		{
			var decor = Obj("Decor", layer).AddComponent<MinigameRandomBGObjects>();
			Transform t = decor.transform;
			decor.backgroundLayer = Obj("Background", t).transform;
			decor.centerLayer = Obj("Center", t).transform;
			decor.forgroundLayer = Obj("Foreground", t).transform;
			decor.spawnLocation = Point("DecorSpawn", t, 1.1f, 0f);
			decor.orientation = MinigameRandomBGObjects.moveOrientation.Horizontal;
			decor.spawnWidth = 1f;
			decor.maxMoveDistance = 1.7f;
			decor.backgroundLayerSpeed = -72f;
			decor.centerLayerSpeed = -144f;
			decor.forgroundLayerSpeed = -288f;
			decor.spawnBGInterval = 3f;
			decor.spawnCGInterval = 2f;
			decor.spawnFGInterval = 1f;
			decor.backgroundLayerObject.Add(DecorSprite("Star"));
			decor.backgroundLayerObject.Add(DecorSprite("Planet"));
			decor.centerLayerObject.Add(DecorSprite("Cloud"));
			decor.forgroundLayerObject.Add(DecorSprite("Rock"));
		}

		static GameObject DecorSprite(string name)
		{
			GameObject go = Prefab("GalagaDecor" + name);
			go.AddComponent<SpriteRenderer>().sprite = data.blankSprite;
			return go;
		}

		static Transform Point(string name, Transform parent, float x, float y)
		{
			Transform t = Obj(name, parent).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}

		static MinigameGalagaManager.UI GalagaUi(string name, Transform parent, MinigameGalagaManager manager)
		{
			var ui = new MinigameGalagaManager.UI();
			ui.parent = Rect<Gfx2DRect>(name, parent).gameObject;
			Transform t = ui.parent.transform;
			ui.startMessage = Text("StartMessage", t);
			ui.remainingTime = Text("Time", t);
			ui.score = Text("Score", t);
			ui.playerHP = List<Gfx2DListCtrl>("Lives", t);
			// The strip along the top left, above the gameplay layer's input.
			Area(ui.playerHP, 0.02f, 0.9f, 0.2f, 0.08f);
			ui.playerHP.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // a ship's icon a life, side by side
			SetSerialized(Sprite(ui.playerHP.templateItem.gameObject), "sprite", GameData.OwnIcon("life"));
			ui.pauseWindow = Rect<Gfx2DRect>("PauseWindow", t);
			ui.pauseMesage = Text("Message", ui.pauseWindow.transform);
			// Resume: the button's call passes false, as the inspector's static argument would.
			Gfx2DButtonFast resume = Area(Button("Resume", ui.pauseWindow.transform, null, null), 0.35f, 0.3f, 0.3f, 0.1f);
			PersistentCalls.Add(resume.gameObject, resume, "onClick", manager, "SetPause", false);
			ui.scoreWindow = Rect<Gfx2DRect>("ScoreWindow", t);
			ui.rewardScore = Text("Score", ui.scoreWindow.transform);
			ui.rewardList = Area(List<Gfx2DListCtrl>("Rewards", ui.scoreWindow.transform), 0.1f, 0.4f, 0.8f, 0.3f);
			ui.rewardList.templateItem = RewardRow(ui.rewardList.templateItem);
			ui.rewardList.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the rewards side by side, where they fly from
			ui.scoreWindowCollect = Area(Button("Collect", ui.scoreWindow.transform, manager, "OnCollect"), 0.35f, 0.2f, 0.3f, 0.1f).gameObject;
			ui.newGameWindow = Rect<Gfx2DRect>("NewGameWindow", t);
			ui.newGame = Area(Button("NewGame", ui.newGameWindow.transform, manager, "TryAgain"), 0.2f, 0.2f, 0.25f, 0.1f);
			Area(Button("Close", ui.newGameWindow.transform, manager, "CloseMinigame"), 0.55f, 0.2f, 0.25f, 0.1f);
			// The tokens held, with the add-tokens button beside them (it opens the token popup).
			ui.tokensAmount = Area(GalagaCost("Tokens", ui.newGameWindow.transform), 0.2f, 0.35f, 0.2f, 0.1f);
			Area(Button("AddTokens", ui.newGameWindow.transform, manager, "AddToken"), 0.42f, 0.35f, 0.08f, 0.1f);
			ui.tokensCost = Area(GalagaCost("Cost", ui.newGameWindow.transform), 0.55f, 0.35f, 0.2f, 0.1f); // a round's price
			ui.powerup = Rect<CircularFill>("PowerUp", t);
			ui.powerup.fill = Rect<Gfx2DRect>("Fill", ui.powerup.transform).gameObject.AddComponent<Gfx2DMesh_SpritePie>();
			ui.powerup.fill.material = data.spriteMaterial;
			SetSerialized(ui.powerup.fill, "sprite", data.blankSprite);
			ui.bossHp = Rect<GalagaHpBar>("BossHp", t);
			ui.bossHp.fill = Rect<Gfx2DRect>("Fill", ui.bossHp.transform);
			ui.bossHp.padding = Rect<Gfx2DRect>("Padding", ui.bossHp.transform);
			ui.scoreBar = ScoreBar(t);
			return ui;
		}

		static DorlaBex.UI.UICost GalagaCost(string name, Transform parent)
		{
			var cost = Rect<DorlaBex.UI.UICost>(name, parent);
			cost.costIcon = Sprite(Rect<Gfx2DRect>("Icon", cost.transform).gameObject);
			cost.costValue = Text("Amount", cost.transform);
			return cost;
		}

		/// <summary>
		/// The score bar up the left edge: behind, the empty area above the fill; in front, top to bottom, the third stage's
		/// padding, the second stage's mark, its padding, the first stage's mark and its padding. A column shares each out by
		/// the weights the bar sets. A star per stage, the first two moved up to their marks.
		/// </summary>
		static FillBar ScoreBar(Transform parent)
		{
			var bar = Area(Rect<FillBar>("ScoreBar", parent), 0.02f, 0.1f, 0.03f, 0.75f);
			Transform t = bar.transform;
			Transform back = Rect<Gfx2DLayoutGroupVertical>("Back", t).transform;
			bar.emptyarea = Weighted("Empty", back);
			bar.fill = Weighted("Fill", back);
			FillBar.ForegroundProps f = bar.forground;
			Transform front = Rect<Gfx2DLayoutGroupVertical>("Front", t).transform;
			f.paddingStage3 = Weighted("Padding3", front);
			f.stage2pos = Weighted("Stage2", front);
			f.paddingStage2 = Weighted("Padding2", front);
			f.stage1pos = Weighted("Stage1", front);
			f.paddingStage1 = Weighted("Padding1", front);
			f.starIcon1 = Rect<Gfx2DRect>("StarIcon1", t);
			f.starIcon2 = Rect<Gfx2DRect>("StarIcon2", t);
			f.star1 = Sprite(f.starIcon1.gameObject);
			f.star2 = Sprite(f.starIcon2.gameObject);
			f.star3 = Sprite(Rect<Gfx2DRect>("StarIcon3", t).gameObject);
			f.emptyStar = data.blankSprite;
			f.normalStar = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			return bar;
		}

		/// <summary>A rect that its column sizes by its weight (flexFactor): no aspect ratio of its own.</summary>
		static Gfx2DRect Weighted(string name, Transform parent)
		{
			var rect = Rect<Gfx2DRect>(name, parent);
			rect.aspectRatio = 0f;
			return rect;
		}
	}
}
