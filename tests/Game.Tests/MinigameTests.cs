using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorlaBex.MiniGames.Prepelix;
using DorlaBex.MiniGames.Utils;
using UnityEngine;
using Host;
using Xunit;

/// <summary>
/// What the agent prefab wires in the inspector: its spawn starts its move, its hit adds its score.
/// Done in Awake because Instantiate does not copy runtime listeners.
/// </summary>
public class PrepelixAgentWiring : MonoBehaviour
{
	void Awake()
	{
		var agent = GetComponent<DynamicAgent>();
		var move = GetComponent<DynamicAgentMoveComponent>();
		agent.onAgentSpawn.AddListener(target => move.StartMove = target);
		agent.onAgentHit.AddListener(GetComponent<ScoreComponent>().AddScore);
	}
}

/// <summary>
/// A Prepelix scene built in code: camera, canvas, game root (GameManager, SpawnerConfig), one layer
/// of 1280x720 and the spawners under it; the asset's agent prefab sits in an inactive holder.
/// </summary>
public class PrepelixWorld
{
	public GameManager game;
	public SpawnerConfig spawning;
	public ScoreManager score;
	public Transform layer;
	public SpawnerConfigAsset asset;
	public int ends;
	readonly Transform m_prefabs;

	public PrepelixWorld()
	{
		FrameDriver.Reset();
		Debug.ClearLoggedLines();
		var cam = new GameObject("Camera").AddComponent<Camera>();
		cam.orthographic = true;
		cam.tag = "MainCamera";
		score = new GameObject("Score").AddComponent<ScoreManager>();
		var canvasObject = new GameObject("Canvas");
		canvasObject.transform.SetParent(cam.transform, false);
		var canvas = canvasObject.AddComponent<Gfx2DCanvas>();
		canvas.theCamera = cam;
		canvas.size = new Vector2(1280f, 720f);
		GameObject root = Rect("Prepelix", canvas.transform, Vector3.one, Vector3.zero);
		spawning = root.AddComponent<SpawnerConfig>();
		game = root.AddComponent<GameManager>();
		GameObject layerObject = Rect("Layer", root.transform, Vector3.one, Vector3.zero);
		layerObject.AddComponent<LayerComponent>();
		layer = layerObject.transform;
		// Sets the camera's orthographic size to the canvas height, as the scene's layout does.
		canvas.RefreshLayout();

		var holder = new GameObject("Prefabs");
		holder.SetActive(false);
		m_prefabs = holder.transform;
		asset = ScriptableObject.CreateInstance<SpawnerConfigAsset>();
		GameObject agentPrefab = Rect("Agent", m_prefabs, Vector3.one, Vector3.zero);
		var agent = agentPrefab.AddComponent<DynamicAgent>();
		agent.visualParent = new GameObject("Visual");
		agent.visualParent.transform.SetParent(agentPrefab.transform, false);
		agentPrefab.AddComponent<ScoreComponent>();
		agentPrefab.AddComponent<DynamicAgentMoveComponent>().scaleRootObject = agent.visualParent;
		agentPrefab.AddComponent<PrepelixAgentWiring>();
		asset.agentPrefab = agentPrefab;
		asset.movementConfigs.Add(new DynamicAgentMovementConfig { moveType = "m", movementDuration = 2f, movementScale = new DynamicAgentMovementConfig.ScaleRange() });
		// One spawn at 0.5 s and one at 1 s of a loop of 1 s.
		asset.spawnersTypeConfig.Add(new SpawnerTypeConfig
		{
			type = new SpawnerType { type = "a" },
			spawnConfig = new AnimationCurve(new Keyframe(0.5f, 0f), new Keyframe(1f, 0f)),
			spawnableAgents = new List<DynamicAgentConfig>(),
		});
		AddAgentConfig(1f, 10f);
		spawning.asset = asset;

		game.onGameStart.AddListener(level => spawning.Start = level);
		game.onGameEnd.AddListener(spawning.Stop);
		game.onGameEnd.AddListener(() => ends++);
	}

	/// <summary>
	/// A 100x100 spawner in the middle of the layer. Its agents fly 1.3 layer diagonals in their 2 s,
	/// so they leave the layer within a second.
	/// </summary>
	public SpawnerXY AddSpawner(string type, float? weight, float? multiplier, int minLevel = 0)
	{
		GameObject go = Rect("Spawner", layer, new Vector3(100f / 1280f, 100f / 720f, 1f), new Vector3(0.5f, 0.5f, 0f));
		var spawner = go.AddComponent<SpawnerXY>();
		spawner.type.type = type;
		spawner.minLevel = minLevel;
		if (weight.HasValue) go.AddComponent<WeightComponent>().weight = weight.Value;
		if (multiplier.HasValue) go.AddComponent<ScoreMultiplierComponent>().scoreMultiplier = multiplier.Value;
		return spawner;
	}

	public void AddAgentConfig(float weight, float baseScore)
	{
		GameObject visual = Rect("Visual", m_prefabs, new Vector3(50f / 1280f, 50f / 720f, 1f), Vector3.zero);
		asset.spawnersTypeConfig[0].spawnableAgents.Add(new DynamicAgentConfig { visualPrefab = visual, weight = weight, baseScore = baseScore, moveType = "m" });
	}

	/// <summary>
	/// Every agent created so far, in spawn order, active or not.
	/// </summary>
	public List<DynamicAgent> Agents()
	{
		return layer.GetComponentsInChildren<DynamicAgent>(true).ToList();
	}

	public static bool OnScreen(DynamicAgent agent)
	{
		return agent.Rect2D.parentRect.GetScreenRect().Overlaps(agent.Rect2D.GetScreenRect());
	}

	/// <summary>
	/// A rect whose size and position come from its transform, in units of its parent.
	/// </summary>
	static GameObject Rect(string name, Transform parent, Vector3 localScale, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localScale = localScale;
		go.transform.localPosition = localPosition;
		go.AddComponent<Gfx2DRect>();
		return go;
	}
}

/// <summary>
/// The gauge game's window content on a minigame building, with what its end of round reaches: the
/// storage (saving into a fresh database), the window manager's message box and the MainGameObject
/// holding the message box camera. That MainGameObject only wakes: its Start would load the park.
/// </summary>
public class GaugeWorld
{
	public MinigamePacmanWindowContent content;
	public MinigameGaugeWidget widget;
	public PacmanMinigameAsset asset;
	public Camera messageBoxCamera;

	public GaugeWorld()
	{
		FrameDriver.Reset();
		Debug.ClearLoggedLines();
		Application.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "GameTests_Minigame"));
		SerializationManager.ResetData();
		new GameObject("Storage").AddComponent<StorageManager>();

		var holder = new GameObject("Prefabs");
		holder.SetActive(false);
		var mainObject = new GameObject("Main");
		mainObject.SetActive(false);
		var main = mainObject.AddComponent<MainGameObject>();
		main.reqManagerControllerPrefab = new GameObject("ReqController").AddComponent<RequestManagerController>();
		main.reqManagerControllerPrefab.transform.SetParent(holder.transform, false);
		messageBoxCamera = new GameObject("MessageBoxCamera").AddComponent<Camera>();
		messageBoxCamera.gameObject.SetActive(false);
		main.messageBoxCamera = messageBoxCamera;
		mainObject.SetActive(true);
		main.enabled = false;
		var windows = new GameObject("Windows").AddComponent<WindowManager>();
		windows.messageBox = new GameObject("MessageBox").AddComponent<MessageBox>();

		asset = ScriptableObject.CreateInstance<PacmanMinigameAsset>();
		asset.greenMultiIncrement = 0.5f;
		asset.useCurve = true;
		asset.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		asset.curve2 = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 0.5f));
		asset.minigameLength = 1f;
		asset.rewardProduct = ScriptableObject.CreateInstance<ProductAsset>();
		asset.rewardProduct.id = "gaugeReward";
		var model = new GameObject("Model");
		model.SetActive(false);
		model.AddComponent<MinigameBuilding>().minigameAssets.Add(asset);
		var building = new GameObject("Building");
		building.SetActive(false);
		WindowManager.currentBuilding = building.AddComponent<BuildingInstance>();
		WindowManager.currentBuilding.model = model.AddComponent<BuildingModel>();

		var window = new GameObject("GaugeContent");
		window.AddComponent<Gfx2DRect>();
		content = window.AddComponent<MinigamePacmanWindowContent>();
		widget = new GameObject("Gauge").AddComponent<MinigameGaugeWidget>();
		content.widget = widget;
		var cursor = new GameObject("CursorHighlight");
		cursor.AddComponent<Gfx2DRect>();
		content.cursorHighlight = cursor.AddComponent<Gfx2DMesh_Sprite>();
		content.cursorHighlight.material = new Material(new Shader("Gfx2D/Sprite"));
	}

	public int Stored()
	{
		return StorageManager.Instance.GetStorageItemAmount(asset.rewardProduct);
	}
}

/// <summary>The minigames launched from their buildings in the park.</summary>
static class Minigames
{
	/// <summary>Places the building and clicks it, accepts the game in the minigame box and lets the window open: its content.</summary>
	public static T Launch<T>(BuildingAsset building) where T : Gfx2DWindowContent
	{
		BuildingInstance placed = ParkWorld.Place(building, 3, 1);
		Ui.Tap(placed);
		Clicks.On(Ui.GameBox.content.acceptButton.Rect2D);
		Ui.Clips();
		return (T)Ui.Window.GetContent();
	}
}

public class MinigameTests
{
	[Fact]
	public void GaugeRoundFromTheArcadeScoresTapsOnTheBeatAndStoresItsReward()
	{
		using (new ParkWorld())
		{
			var gauge = Minigames.Launch<MinigamePacmanWindowContent>(GameSetup.data.arcade);
			Assert.Equal(2, ParkWorld.Amount("tokens"));
			Gfx2DButtonFast tap = Ui.Button(gauge, "Tap");
			int frames = 0;
			while (Builder.Coins == 100 && frames++ < 200)
			{
				Clicks.On(tap.Rect2D);
			}
			Assert.True(gauge.widget.score > 0 && gauge.widget.cursorPos > 0f);
			Assert.Equal(100 + gauge.widget.score / 10, Builder.Coins);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void PrepelixFromItsBuildingScoresATappedCreatureAndEndsAtItsTime()
	{
		using (new ParkWorld())
		{
			var prepelix = Minigames.Launch<MinigamePrepelixWndContent>(GameSetup.data.prepelixHouse);
			Assert.Equal(2, ParkWorld.Amount("tokens"));
			var calls = prepelix.GetComponent<PrepelixCalls>();
			Galaga.FramesUntil(() => prepelix.GetComponentInChildren<DynamicAgent>() != null, 60);
			ParkWorld.Frames(10);
			Clicks.On(prepelix.GetComponentInChildren<DynamicAgent>().GetComponentInChildren<Gfx2DInputReceiverGeneric>().GetComponent<Gfx2DRect>());
			Assert.Equal("10", calls.scoreText.text);
			Galaga.FramesUntil(() => !GameManager.Instance.IsGameActve, 400);
			Assert.Equal("0s", calls.timerText.text);
			// Closed, the park's HUD is back: its build button opens the panel.
			Ui.Click(prepelix, "Close");
			Ui.Clips();
			Hud.Press("Build");
			Assert.True(Hud.Main.currentState.IsOpen());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TokensBoughtWithGemsInTheTokenPopupPayTheMinigameBoxAndGalagasNewGame()
	{
		using (new ParkWorld())
		{
			// A player whose tokens are spent, with 5 gems: two 5-token packages (2 gems each), short of 20 tokens (6).
			StorageManager.Instance.SetAmountTo(GameSetup.data.tokens, 0);
			StorageManager.Instance.SetAmountTo(GameSetup.data.gems, 5);
			GameSetup.data.galaga.playerLives = 1;
			Ui.Tap(ParkWorld.Place(GameSetup.data.galagaArcade, 3, 1));
			MinigameMessageBox box = Ui.GameBox;
			Assert.Equal(("1", "0"), (box.content.costText.text, box.content.creditsText.text));
			Clicks.On(box.content.acceptButton.Rect2D);
			Ui.Clips();
			Assert.True(box.gameObject.activeSelf, "Accept took a round with no tokens");

			Ui.Click(box, "AddTokens");
			BuyTokenPopup popup = MainGameObject.Instance.topBar.buyTokenWindow;
			Assert.True(popup.gameObject.activeSelf);
			// The popup shows on the screen, though the HUD it belongs to is slid off while the box asks.
			Assert.True(new Rect(0f, 0f, Screen.width, Screen.height).Contains(Ui.Button(popup, "Close").Rect2D.GetScreenRect().center), "the popup is off the screen");
			TokenListItem[] rows = popup.itemList.GetComponentsInChildren<TokenListItem>();
			Clicks.On(rows[0].price.Rect2D);
			Assert.Equal((3, 5), (ParkWorld.Amount("gems"), ParkWorld.Amount("tokens")));
			Clicks.On(rows[1].price.Rect2D);
			Assert.True(Builder.Showing(MessageBox.MessageActionType.InsufficientResources));
			Ui.Click(Ui.Shown, "Ok");
			Assert.Equal((3, 5), (ParkWorld.Amount("gems"), ParkWorld.Amount("tokens")));
			Ui.Click(popup, "Close");
			Assert.Equal("5", box.content.creditsText.text);
			Clicks.On(box.content.acceptButton.Rect2D);
			Ui.Clips();
			MinigameGalagaManager game = MinigameGalagaManager.galagaInstance;
			Assert.NotNull(game);
			Assert.Equal(4, ParkWorld.Amount("tokens"));

			// As if the round had taken the player's last token: at its end NewGame is off until a package is bought.
			StorageManager.Instance.SetAmountTo(GameSetup.data.tokens, 0);
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Galaga.Touch(game);
			game.playerFireing = false;
			Galaga.FramesUntil(() => !game.IsInvincible() && Galaga.Flying(game).Length > 0);
			Galaga.Trigger(game.playerShip, Galaga.Flying(game)[0]);
			Galaga.FramesUntil(() => ui.scoreWindowCollect.activeInHierarchy, 150);
			Ui.Click(ui.scoreWindow, "Collect");
			ParkWorld.Frames(10);
			Assert.Equal("0", ui.tokensAmount.costValue.text);
			Assert.Equal("1", ui.tokensCost.costValue.text);
			Assert.False(ui.tokensCost.Rect2D.GetScreenRect().Overlaps(ui.newGame.Rect2D.GetScreenRect()), "the round's price covers NewGame");
			Assert.Equal(ui.newGame.buttonStates.disabled.color, ui.newGame.icon.color);
			Ui.Click(ui.newGameWindow, "AddTokens");
			Assert.True(popup.gameObject.activeSelf);
			Clicks.On(popup.itemList.GetComponentsInChildren<TokenListItem>()[0].price.Rect2D);
			Ui.Click(popup, "Close");
			Assert.Equal((1, 5), (ParkWorld.Amount("gems"), ParkWorld.Amount("tokens")));
			Assert.Equal("5", ui.tokensAmount.costValue.text);
			Assert.Equal(ui.newGame.buttonStates.normal.color, ui.newGame.icon.color);
			Ui.Click(ui.newGameWindow, "NewGame");
			Assert.Equal(MinigameGalagaManager.MinigameState.Running, game.state);
			Assert.Equal(4, ParkWorld.Amount("tokens"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void PrepelixRoundSpawnsAgentsScoresAHitTimesTheSpawnerMultiplierAndStopsAtItsTime()
	{
		var world = new PrepelixWorld();
		world.AddSpawner("a", 1f, 2f);
		FrameDriver.RunFrame();
		world.game.GameStart(1, 3f);

		FrameDriver.RunFrames(20);
		DynamicAgent agent = Assert.Single(world.Agents());
		Assert.True(world.game.IsGameActve);
		agent.OnAgentHit();
		Assert.Equal(20f, world.score.CurrentScore);

		FrameDriver.RunFrames(80);
		Assert.Equal(1, world.ends);
		Assert.False(world.game.IsGameActve);
		int spawned = world.Agents().Count;
		// Two keys per loop of 1 s over 3 s.
		Assert.InRange(spawned, 5, 6);
		FrameDriver.RunFrames(60);
		Assert.Equal(spawned, world.Agents().Count);
		Assert.Equal(0, ParkWorld.ExceptionsLogged);
	}

	[Fact]
	public void PrepelixHitCountsOncePerSpawnOnlyWhileOnTheLayerAndOnlyWhileTheGameRuns()
	{
		var world = new PrepelixWorld();
		world.AddSpawner("a", 1f, 2f);
		FrameDriver.RunFrame();
		world.game.GameStart(1, 4f);

		FrameDriver.RunFrames(20);
		DynamicAgent first = world.Agents()[0];
		first.OnAgentHit();
		first.OnAgentHit();
		Assert.Equal(20f, world.score.CurrentScore);

		// Its die animation returns it to the pool; the spawn at 1 s reuses it and it scores again.
		first.AgentDie();
		FrameDriver.RunFrames(15);
		Assert.Single(world.Agents());
		Assert.True(first.gameObject.activeSelf);
		first.OnAgentHit();
		Assert.Equal(40f, world.score.CurrentScore);

		// The agent spawned at 1.5 s has flown off the layer by 2.5 s.
		FrameDriver.RunFrames(40);
		DynamicAgent gone = world.Agents()[1];
		Assert.False(PrepelixWorld.OnScreen(gone));
		gone.OnAgentHit();
		Assert.Equal(40f, world.score.CurrentScore);

		FrameDriver.RunFrames(50);
		Assert.False(world.game.IsGameActve);
		DynamicAgent last = world.Agents().Last();
		Assert.True(PrepelixWorld.OnScreen(last));
		last.OnAgentHit();
		Assert.Equal(40f, world.score.CurrentScore);
	}

	[Fact]
	public void PrepelixSpawnsOnlyFromWeightedSpawnersOfItsTypeAndLevelAndOnlyAgentsWithWeight()
	{
		var world = new PrepelixWorld();
		world.AddSpawner("a", 1f, 2f);
		world.AddSpawner("a", 0f, 3f);
		world.AddSpawner("a", null, 4f);
		world.AddSpawner("a", 1f, 5f, 2);
		world.AddSpawner("b", 1f, 6f);
		world.AddAgentConfig(0f, 99f);
		FrameDriver.RunFrame();
		world.game.GameStart(1, 5f);
		FrameDriver.RunFrames(160);

		List<DynamicAgent> agents = world.Agents();
		Assert.InRange(agents.Count, 9, 10);
		// Only the first spawner (multiplier 2) and the first agent config (base 10) are picked.
		Assert.All(agents, agent => Assert.Equal(20f, agent.GetComponent<ScoreComponent>().Score));
	}

	[Fact]
	public void GaugeRoundStoresAndSavesItsScoreTimesTheConversionRateRoundedDown()
	{
		var world = new GaugeWorld();
		world.asset.conversionRate = 0.25f;
		world.content.OnOpen();
		FrameDriver.RunFrame();
		world.content.OnOpenComplete();
		// One action and one tick a frame until the round of 1 s ends.
		int frames = 0;
		while (world.Stored() == 0 && frames < 60)
		{
			world.content.OnAction();
			world.content.OnTick();
			FrameDriver.RunFrame();
			frames++;
		}
		Assert.InRange(frames, 30, 31);

		float units = world.widget.score * world.asset.conversionRate;
		// The rate is chosen so that rounding would give one unit more.
		Assert.NotEqual(Mathf.RoundToInt(units), Mathf.FloorToInt(units));
		Assert.Equal(Mathf.FloorToInt(units), world.Stored());
		Assert.Equal(world.Stored(), SerializationManager.Instance.LoadProducts().Single(row => row.productId == "gaugeReward").amount);
		Assert.Equal(0, world.widget.time);
		Assert.True(world.messageBoxCamera.gameObject.activeSelf);
		int stored = world.Stored();
		FrameDriver.RunFrames(30);
		Assert.Equal(stored, world.Stored());
		Assert.Equal(0, ParkWorld.ExceptionsLogged);
	}

	[Fact]
	public void GaugeTickScoresByZoneTimesTheMultiplierWhichNeverFallsBelowOne()
	{
		var world = new GaugeWorld();
		world.content.OnOpen();
		MinigameGaugeWidget.MultiplierBar bar = world.widget.multiplierBar;
		// Outer zone 0.35..0.65 of the gauge, inner zone 0.35..0.65 of the outer one.
		world.content.OnTick();
		Assert.Equal((1, 1, 0f), (world.widget.score, bar.multiplier, bar.progress));

		Act(world.content, 8);
		world.content.OnTick();
		Assert.Equal((1 + 5, 1), (world.widget.score, bar.multiplier));

		Act(world.content, 2);
		world.content.OnTick();
		world.content.OnTick();
		world.content.OnTick();
		Assert.Equal((6 + 10 + 10 + 2 * 10, 2, 0.5f), (world.widget.score, bar.multiplier, bar.progress));

		// Boosts past the top leave the cursor one boost above it.
		Act(world.content, 12);
		Assert.Equal(1.05f, world.widget.cursorPos, 4);
		world.content.OnTick();
		Assert.Equal((46 + 2 * 1, 1, 0.5f), (world.widget.score, bar.multiplier, bar.progress));
	}

	static void Act(MinigamePacmanWindowContent content, int times)
	{
		for (int i = 0; i < times; i++) content.OnAction();
	}
}
