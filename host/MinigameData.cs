// The engine's part for the Prepelix game and the minigames' clips: a building offering Prepelix (its minigame asset
// names the Prepelix window), the window's content (game manager, spawner config and its asset, score manager, a layer
// with two spawners, the timer and score texts, a close button), the creature prefabs, and the small components that
// stand in for the inspector-wired events and the animation clips (the gauge's beat, a creature's die clip).
using System.Collections;
using System.Collections.Generic;
using DorlaBex.MiniGames.Prepelix;
using DorlaBex.MiniGames.Utils;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string PrepelixWindowId = "prepelix";

		public BuildingAsset prepelixHouse;
		public MinigamePrepelixWndContent prepelixWindow;

		/// <summary>Called last: the building joins the games category, the window the managers' window list.</summary>
		void MakeMinigameData()
		{
			AddValues(globalValues.windowIdEnumData, PrepelixWindowId);
			AddValues(globalValues.audioEventIdEnumData, "prepelix_spawn", "prepelix_hit", "prepelix_shoot");

			// A tap offers the game for a token; a round lasts 10 s.
			var game = Asset<MinigameProperties>("prepelix_game");
			// The box shows the top reward level's rewards: none (the round's code gives none).
			game.rewards.Add(new MinigameProperties.RewardLevels { reward = new List<ProductAmount>() });
			prepelixHouse = MinigameBuilding("prepelix", game, "Tap the creatures", PrepelixWindowId);
			gamesCategory.buildingList.Add(prepelixHouse);

			prepelixWindow = Prefabs.PrepelixWindow(PrepelixSpawning());
			mainAppAsset.managersPrefab.GetComponent<WindowManager>().windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = PrepelixWindowId }, prefab = prepelixWindow });
		}

		/// <summary>
		/// One spawner type: a creature every second (10 points), flying the layer's diagonal in 4 s; its visual is a
		/// tenth of the layer wide and takes the taps.
		/// </summary>
		SpawnerConfigAsset PrepelixSpawning()
		{
			var asset = Asset<SpawnerConfigAsset>("prepelix_spawning");
			asset.defaultSoundData.spawn.Value = "prepelix_spawn";
			asset.defaultSoundData.kill.Value = "prepelix_hit";
			asset.defaultSoundData.shoot.Value = "prepelix_shoot";
			asset.agentPrefab = Prefabs.PrepelixAgent();
			asset.movementConfigs.Add(new DynamicAgentMovementConfig { moveType = "fly", movementDuration = 4f, movementScale = new DynamicAgentMovementConfig.ScaleRange() });
			var type = new SpawnerTypeConfig { type = new SpawnerType { type = "ground" }, spawnConfig = new AnimationCurve(new Keyframe(0.2f, 0f), new Keyframe(1f, 0f)) };
			type.spawnableAgents = new List<DynamicAgentConfig> { new DynamicAgentConfig { visualPrefab = Prefabs.PrepelixCreature(), baseScore = 10f, moveType = "fly" } };
			asset.spawnersTypeConfig.Add(type);
			return asset;
		}
	}

	public static partial class Prefabs
	{
		public static MinigamePrepelixWndContent PrepelixWindow(SpawnerConfigAsset spawning)
		{
			var content = (MinigamePrepelixWndContent)Content<MinigamePrepelixWndContent>("PrepelixWindow", "Prepelix");
			content.disableWinFrame = true;
			content.gameTime = 10f;
			Transform t = content.transform;
			content.gameObject.AddComponent<SpawnerConfig>().asset = spawning;
			content.gameObject.AddComponent<GameManager>();
			content.gameObject.AddComponent<ScoreManager>();
			var layer = Rect<LayerComponent>("Layer", t);
			// A tap anywhere on the layer is a shot (its sound); the creatures in front take the hits.
			Rect<UserShootInputReceiver>("Shoot", layer.transform);
			Spawner(layer.transform, 0.4f);
			Spawner(layer.transform, 0.6f);
			var calls = content.gameObject.AddComponent<PrepelixCalls>();
			calls.timerText = Text("Timer", t);
			calls.scoreText = Text("Score", t);
			var close = Button("Close", t, content, "OnCloseWindow");
			Area(close, 0.9f, 0.9f, 0.1f, 0.1f);
			return content;
		}

		/// <summary>A small spawner at the left edge of the layer, at the height given; its creatures fly right and up.</summary>
		static void Spawner(Transform layer, float y)
		{
			var spawner = Rect<SpawnerXY>("Spawner", layer);
			Area(spawner, 0f, y, 0.05f, 0.05f);
			spawner.type = new SpawnerType { type = "ground" };
			spawner.gameObject.AddComponent<WeightComponent>().weight = 1f;
			spawner.gameObject.AddComponent<ScoreMultiplierComponent>().scoreMultiplier = 1f;
		}

		/// <summary>
		/// The agent: its rect, score and move, and the visual's parent (a rect covering the agent, so that the visual finds its
		/// canvas and takes clicks); the spawner config adds the visual.
		/// </summary>
		public static GameObject PrepelixAgent()
		{
			GameObject go = Prefab("PrepelixAgent");
			go.AddComponent<Gfx2DRect>();
			var agent = go.AddComponent<DynamicAgent>();
			agent.visualParent = Rect<Gfx2DRect>("Visual", go.transform).gameObject;
			go.AddComponent<ScoreComponent>();
			go.AddComponent<DynamicAgentMoveComponent>().scaleRootObject = agent.visualParent;
			go.AddComponent<PrepelixAgentCalls>();
			return go;
		}

		/// <summary>A creature's look: a sprite a tenth of the layer that takes taps, with its die clip.</summary>
		public static GameObject PrepelixCreature()
		{
			GameObject go = Prefab("PrepelixCreature");
			go.transform.localScale = new Vector3(0.1f, 0.15f, 1f);
			go.AddComponent<Gfx2DRect>();
			Sprite(go);
			var receiver = go.AddComponent<Gfx2DInputReceiverGeneric>();
			receiver.pointerDown = receiver.pointerUp = receiver.pointerClick = true;
			go.AddComponent<DynamicAgentUIComponent>();
			go.AddComponent<DieClip>();
			return go;
		}
	}

	/// <summary>
	/// Stands in for the Prepelix window's inspector-wired events: the game's start starts the spawners at its level (and
	/// clears the score), its end stops them; the timer and the score show in their texts; a tap on the layer shoots.
	/// </summary>
	public class PrepelixCalls : MonoBehaviour
	{
		public Gfx2DMesh_Text timerText, scoreText;

		void Awake()
		{
			var game = GetComponent<GameManager>();
			var spawning = GetComponent<SpawnerConfig>();
			var score = GetComponent<ScoreManager>();
			game.onGameStart.AddListener(level => spawning.Start = level);
			game.onGameStart.AddListener(level => score.Reset());
			game.onGameEnd.AddListener(spawning.Stop);
			game.onTimerUpdated.AddListener(timerText.SetText);
			score.scoreChanged.AddListener(scoreText.SetText);
			GetComponentInChildren<UserShootInputReceiver>().onUserTap.AddListener(spawning.OnUserClicked);
		}
	}

	/// <summary>Stands in for the agent prefab's inspector-wired events: its spawn starts its move, its hit adds its score.</summary>
	public class PrepelixAgentCalls : MonoBehaviour
	{
		void Awake()
		{
			var agent = GetComponent<DynamicAgent>();
			var move = GetComponent<DynamicAgentMoveComponent>();
			agent.onAgentSpawn.AddListener(target => move.StartMove = target);
			agent.onAgentHit.AddListener(GetComponent<ScoreComponent>().AddScore);
		}
	}

	/// <summary>Stands in for a creature's die clip: played on a hit, its end event returns the agent to the pool.</summary>
	public class DieClip : MonoBehaviour
	{
		void Awake()
		{
			var ui = GetComponent<DynamicAgentUIComponent>();
			ui.onAgentHit.AddListener(() => StartCoroutine(Clips.After(0.5f, ui.OnAgentDieAnimFinished)));
		}
	}

	/// <summary>
	/// Stands in for a looping clip with one animation event: while its object is active, once a loop the event calls the
	/// method of that name on the object's scripts (the gauge's cursor highlight beats this way).
	/// </summary>
	public class LoopClip : MonoBehaviour
	{
		public float length = 0.5f;
		public string eventName;
		float m_time;

		void OnEnable() { m_time = 0f; }

		void Update()
		{
			m_time += Time.deltaTime;
			if (m_time < length) return;
			m_time -= length;
			SendMessage(eventName);
		}
	}
}
