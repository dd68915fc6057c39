// The engine's part: the prefabs MainGameObject and the managers instantiate, each with the components and children
// the code reads from it and nothing more. They live under the inactive "Prefabs" holder, as assets do.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public static partial class Prefabs
	{
		/// <summary>A Gfx2D list with its item template (a prefab of its own); a full list also has its mask and content rects.</summary>
		static T List<T>(string name, Transform parent) where T : Component
		{
			T list = Rect<T>(name, parent);
			GameObject item = Prefab(name + "Item");
			item.AddComponent<Gfx2DRect>();
			Gfx2DListItem template = item.AddComponent<Gfx2DListItem>();
			if (list is Gfx2DListCtrlLite lite) { lite.templateItem = template; return list; }
			var ctrl = list as Gfx2DListCtrl;
			ctrl.maskRect = Mask(list.transform);
			ctrl.contentRect = Rect<Gfx2DRect>("Content", ctrl.maskRect.transform);
			ctrl.templateItem = template;
			return list;
		}

		/// <summary>A list's mask: its rows draw only where its blank sprite (not shown itself) writes the mask's id.</summary>
		internal static Gfx2DRect Mask(Transform list)
		{
			Gfx2DRect mask = Rect<Gfx2DRect>("Mask", list);
			Sprite(mask.gameObject);
			mask.isMask = true;
			mask.maskId = 1;
			return mask;
		}

		// Every manager the code reaches through X.Instance. GetComponents order is the phase order: GameplayManager
		// comes last, so the map's load (its OnPostInit) finds every other manager initialised.
		public static GameObject Managers(GameData d)
		{
			GameObject go = Prefab("Managers");
			var storage = go.AddComponent<StorageManager>();
			storage.alternateCost = d.gems;
			var buildings = go.AddComponent<BuildingManager>();
			buildings.roadCellType = new TerrainTypeEnum { Value = "road" };
			buildings.waterCellType = new TerrainTypeEnum { Value = "water" };
			buildings.buildingPlatePrefab = BuildingPlate();
			// The camera's look-at point may reach every cell of the 8 x 8 map (4 units from centre to edge): a margin of
			// orthographicSize * cameraTiles, 15 units with the default 3, would pin it to one point.
			buildings.cameraTiles = 0f;
			BuildingStates(buildings);
			BuildingManager.BuildingStates states = buildings.buildingStates;
			states.normalState.stateId.Value = "normal";
			states.temporaryState.stateId.Value = "temporary";
			states.buildingState.stateId.Value = "building";
			states.moveState.stateId.Value = "move";
			states.partialState.stateId.Value = "partial";
			states.hazardState.stateId.Value = "hazard";
			states.disabledState.stateId.Value = "disabled";
			var level = go.AddComponent<LevelManager>();
			level.townMapPrefab = TownMap(d);
			var missions = go.AddComponent<MissionManager>();
			missions.asset = GameSetup.Asset<MissionManagerAsset>("MissionManagerAsset");
			var unlocked = go.AddComponent<UnlockedManager>();
			var tutorial = go.AddComponent<TutorialManager>();
			tutorial.EntranceCelFocus = 3; // the load's first look: the entrance's cell (row 0, column 3 of the 8 x 8 map)
			Windows(go.AddComponent<WindowManager>(), d);
			var quests = go.AddComponent<QuestManager>();
			quests.questManagerAsset = d.questManagerAsset;
			var characters = go.AddComponent<CharacterManager>();
			characters.characterManagerAsset = GameSetup.Asset<CharacterManagerAsset>("CharacterManagerAsset");
			characters.characterManagerAsset.heroesData.heroXpProduct = d.xp;
			characters.characterManagerAsset.staffData.staffXPproduct = d.xp;
			// One kind of guest; the park entrance lets guests in and they stay a minute or two.
			CharacterManagerAsset.GuestsData guests = characters.characterManagerAsset.guestsData;
			guests.guestList.Add(d.guest);
			guests.guestTimeToLive = new Vector2(60f, 120f);
			guests.guestUnspawnCount = new Vector2(1f, 2f);
			// One kind of bird crosses the view now and then.
			var birds = characters.characterManagerAsset.flyingUnitsData;
			birds.flyingActorList.Add(Prefab("Bird").AddComponent<FlyingActor>());
			birds.flyingActorList[0].minMaxSpeed = new Vector2(2f, 4f);
			birds.maxUnitsSpawned = 3;
			birds.flightHeight = new Vector2(5f, 8f);
			birds.minMaxSpawnTime = new Vector2(10f, 20f);
			go.AddComponent<SupplyManager>().supplyManagerAsset = d.supplyManagerAsset;
			go.AddComponent<AnimalsManager>().FaunaContainer = Obj("Fauna", go.transform);
			Reminders(go.AddComponent<LocalNotificationManager>().notificationTexts);
			go.AddComponent<NotificationManager>().notificationSettings = GameSetup.Asset<NotificationSettings>("NotificationSettings");
			go.AddComponent<SocialManager>();
			Prefabs.Hud3D(go);
			var gameplay = go.AddComponent<GameplayManager>();
			gameplay.buildingManager = buildings;
			gameplay.levelManager = level;
			gameplay.missionManager = missions;
			gameplay.tutorialManager = tutorial;
			gameplay.unlockedManager = unlocked;
			gameplay.xpProduct = d.xp;
			gameplay.mapId = new MapIdEnum { Value = MapId };
			ProgressManagers(d, go);
			return go;
		}

		/// <summary>
		/// The phone reminders' texts, one for each kind the game schedules ({0}: the building's name; for production the
		/// products' count, or the one product's name).
		/// </summary>
		static void Reminders(List<LocalNotificationManager.NotificationTexts> texts)
		{
			texts.Add(Reminder(LocalNotificationManager.NotificationType.Building, "Construction finished", "Your {0} is built."));
			texts.Add(Reminder(LocalNotificationManager.NotificationType.Repair, "Drones done", "The drones have finished their work on your {0}."));
			texts.Add(Reminder(LocalNotificationManager.NotificationType.Production, "Production finished", "{0} products are ready.", "Your {0} is ready."));
			texts.Add(Reminder(LocalNotificationManager.NotificationType.TokenReady, "Token ready", "The token machine has made a token."));
			texts.Add(Reminder(LocalNotificationManager.NotificationType.Workshop, "Workshop order done", "A workshop order is ready to collect."));
		}

		static LocalNotificationManager.NotificationTexts Reminder(LocalNotificationManager.NotificationType type, string title, string message, string secondaryMessage = "None")
		{
			return new LocalNotificationManager.NotificationTexts { type = type, title = title, message = message, secondaryMessage = secondaryMessage };
		}

		/// <summary>The plate floating above a building or an actor: its background, and its icon group, hidden until there is something to collect.</summary>
		static BuildingPlate BuildingPlate()
		{
			GameObject go = Prefab("BuildingPlate");
			var plate = go.AddComponent<global::BuildingPlate>();
			plate.iconGroup = Obj("Icon", go.transform);
			plate.background = GameSetup.Child<Sprite3D>("Background", go.transform);
			// The face an actor's plate shows (its collect state): a tap on it goes through the plate to the actor.
			var face = GameSetup.Child<Plate>("Collect", go.transform);
			face.parentPlate = plate;
			face.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
			plate.collectGroup = face.gameObject;
			plate.collectGroup.SetActive(false);
			return plate;
		}

		/// <summary>
		/// The entrance model's parts, in its own space (the footprint spans 0..2 on x and z; the road leaves north from
		/// the west cell): a queue with a barrier on each side, the exit queue, the spawner outside and the coin template.
		/// </summary>
		public static void ParkEntrance(BuildingModel model)
		{
			var entrance = model.gameObject.AddComponent<global::ParkEntrance>();
			Gate(entrance.leftEntrance, "Left", model.transform, 0.5f);
			Gate(entrance.rightEntrance, "Right", model.transform, 1.5f);
			entrance.guestExitData.queue = Queue("ExitQueue", model.transform, new Vector3(1f, 0, 2.5f), new Vector3(1f, 0, 1f), new Vector3(1f, 0, -1f), new Vector3(1f, 0, -2f));
			var spawner = GameSetup.Child<CrowdSpawner>("Spawner", model.transform);
			GameSetup.Child<CrowdSpawnPoint>("Point", spawner.transform).transform.localPosition = new Vector3(0.5f, 0, -3f);
			GameSetup.Child<CrowdSpawnPoint>("Point", spawner.transform).transform.localPosition = new Vector3(1.5f, 0, -3f);
			entrance.coinTemplate = Prefab("Coin");
		}

		/// <summary>A way in: guests queue outside, pay at the barrier and are admitted in front of it.</summary>
		static void Gate(global::ParkEntrance.EntranceData gate, string side, Transform parent, float x)
		{
			gate.queue = Queue(side + "Queue", parent, new Vector3(x, 0, -1.5f), new Vector3(x, 0, 0.5f), new Vector3(x, 0, 2.5f));
			Waypoint[] waypoints = gate.queue.GetWaypoints;
			gate.barrier = GameSetup.Child<Animator>(side + "Barrier", parent);
			waypoints[1].barrier = gate.barrier;
			gate.admittedWp = waypoints[2];
			gate.guestAnimationTrigger = "InsertCoin";
		}

		/// <summary>A queue of waypoints at the points, each leading to the next.</summary>
		static WaypointSet Queue(string name, Transform parent, params Vector3[] points)
		{
			var queue = GameSetup.Child<WaypointSet>(name, parent);
			Waypoint previous = null;
			foreach (Vector3 point in points)
			{
				var wp = GameSetup.Child<Waypoint>("Waypoint", queue.transform);
				wp.transform.localPosition = point;
				if (previous != null) previous.nextWp = wp;
				previous = wp;
			}
			return queue;
		}

		/// <summary>A guest: it roams the roads, standing now and then, on its agent, with its animator on the body.</summary>
		public static TestActor Guest(GameData d)
		{
			GameObject go = Prefab("Guest");
			var guest = go.AddComponent<TestActor>();
			guest.mode = ActorModeEnum.roam;
			guest.navMeshAgent = go.AddComponent<UnityEngine.AI.NavMeshAgent>();
			guest.navMeshAgent.stoppingDistance = 0.1f;
			guest.animator = GameSetup.Child<Animator>("Body", go.transform);
			guest.coinHolderNode = Obj("CoinHolder", guest.animator.transform).transform;
			guest.animatorDataList = new List<AnimatorData>
			{
				new AnimatorData { stateTrigger = "Idle", minMaxTime = new Vector2(2f, 4f) },
				new AnimatorData { stateTrigger = "Walk", movingSpeed = 1f },
			};
			// The body's collider passes a tap on to the order plate; the guest enables it while he carries one.
			guest.additionalPlateCollision = GameSetup.Child<Plate>("PlateCollision", go.transform);
			Body(guest.additionalPlateCollision.gameObject).enabled = false;
			return guest;
		}

		/// <summary>A character's body as a tap finds it: half a cell wide, a cell high, standing on the object's origin.</summary>
		public static BoxCollider Body(GameObject go)
		{
			var body = go.AddComponent<BoxCollider>();
			body.center = new Vector3(0, 0.5f, 0);
			body.size = new Vector3(0.5f, 1f, 0.5f);
			return body;
		}

		/// <summary>The map: an 8x8 grid whose cells all take the config's defaults (grass).</summary>
		static TownMap TownMap(GameData d)
		{
			GameObject go = Prefab("TownMap");
			var map = go.AddComponent<TownMap>();
			var text = new TextAsset("size;8;8;0;0;0;0\n") { name = MapId };
			map.maps = new List<TextAsset> { text };
			map.defaultSprite = d.blankSprite;
			map.terrainMaterial = d.terrainMaterial;
			map.navMeshGenerator = GameSetup.Child<NavMeshGenerator>("NavMesh", go.transform);
			map.navMeshGenerator.gameObject.AddComponent<MeshFilter>();
			map.navMeshGenerator.gameObject.AddComponent<MeshRenderer>();
			map.localNavMeshBuilder = GameSetup.Child<LocalNavMeshBuilder>("LocalNavMesh", go.transform);
			return map;
		}

		public static MainHud Hud(GameData d)
		{
			GameObject go = Prefab("MainHud");
			go.AddComponent<Gfx2DRect>();
			var hud = go.AddComponent<MainHud>();
			// The build panel along the bottom of the screen, shown while a panel state is on: the categories under the buildings.
			Transform panel = Area(Rect<Gfx2DRect>("BuildPanel", go.transform), 0f, 0f, 1f, 0.28f).transform;
			hud.headerList = Area(List<Gfx2DListCtrl>("HeaderList", panel), 0f, 0f, 1f, 0.3f);
			hud.contentList = Area(List<Gfx2DListCtrl>("ContentList", panel), 0f, 0.3f, 1f, 0.7f);
			HudStates.Add(hud, panel.gameObject);
			hud.buildingsItem = Rect<Gfx2DRect>("BuildingsItem", go.transform);
			hud.questButtonStar = Rect<Gfx2DRect>("QuestStar", go.transform);
			HudButtons(hud);
			hud.notificationButton = Rect<Gfx2DRect>("NotificationButton", go.transform);

			// The top bar: coins, gems and population, each an item with its amount text.
			TopBar bar = Rect<TopBar>("TopBar", go.transform);
			bar.coinsAsset = d.coins;
			bar.gemsAsset = d.gems;
			bar.populationAsset = d.population;
			bar.coinsItem = Rect<Gfx2DRect>("Coins", bar.transform);
			bar.gemsItem = Rect<Gfx2DRect>("Gems", bar.transform);
			bar.populationItem = Rect<Gfx2DRect>("Population", bar.transform);
			bar.coinsText = Text("Amount", bar.coinsItem.transform);
			bar.gemsText = Text("Amount", bar.gemsItem.transform);
			bar.populationText = Text("Amount", bar.populationItem.transform);
			bar.storageTarget = Rect<Gfx2DRect>("StorageTarget", bar.transform);
			bar.rewardHudItemHolder = Rect<Gfx2DRect>("RewardHudItems", bar.transform);
			HudParts(hud, bar, d);
			BuildingHud(hud);
			QuestButtons(hud);
			BuildLists(hud);
			HudAppParts(hud);
			PlayerPlate(hud);
			return hud;
		}

		public static Gfx2DRect BuildingMenu(GameData d)
		{
			GameObject go = Prefab("BuildingMenu");
			var rect = go.AddComponent<Gfx2DRect>();
			var menu = go.AddComponent<global::BuildingMenu>();
			MenuParts(menu);
			PriceParts(menu);
			// The buttons in a row above the build panel, in the middle of the screen.
			menu.buttonHolder = Rect<Gfx2DRect>("Buttons", go.transform);
			Area(menu.buttonHolder, 0.35f, 0.3f, 0.3f, 0.1f);
			menu.buttonHolder.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>().paddingSpacing = 8f;
			menu.previousBuildingArrow = Rect<Gfx2DRect>("PreviousArrow", go.transform).gameObject;
			menu.nextBuildingArrow = Rect<Gfx2DRect>("NextArrow", go.transform).gameObject;
			return rect;
		}

		public static Gfx2DRect Window(GameData d)
		{
			GameObject go = Prefab("Window");
			var rect = go.AddComponent<Gfx2DRect>();
			rect.zOffset = -5f; // in front of the HUD (input goes to the smallest z first), behind the message box
			var window = go.AddComponent<Gfx2DWindow>();
			window.mainPanel.windowPanel = Sprite(Rect<Gfx2DRect>("Panel", go.transform).gameObject);
			window.mainPanel.windowTitle = Text("Title", go.transform);
			window.mainPanel.contentRect = Rect<Gfx2DRect>("Content", go.transform);
			WindowParts(window);
			return rect;
		}

		public static Gfx2DRect MessageBox(GameData d)
		{
			GameObject go = Prefab("MessageBox");
			var rect = go.AddComponent<Gfx2DRect>();
			rect.zOffset = -70f; // in front of the HUDs, windows and the token popup (60 before its HUD), as the prefab's depth puts it
			MessageBoxParts(go.AddComponent<global::MessageBox>());
			return rect;
		}

		public static Gfx2DRect MinigameMessageBox(GameData d)
		{
			GameObject go = Prefab("MinigameMessageBox");
			var rect = go.AddComponent<Gfx2DRect>();
			MinigameBoxParts(go.AddComponent<global::MinigameMessageBox>());
			return rect;
		}

		public static Gfx2DRect TutorialWidget(GameData d)
		{
			GameObject go = Prefab("TutorialWidget");
			var rect = go.AddComponent<Gfx2DRect>();
			var widget = go.AddComponent<global::TutorialWidget>();
			widget.tutorialSkipButton = Rect<Gfx2DButton>("SkipButton", go.transform);
			TutorialWidgetParts(widget);
			return rect;
		}

		public static IngameInfoSystem IngameInfo(GameData d)
		{
			GameObject go = Prefab("IngameInfo");
			go.AddComponent<Gfx2DRect>();
			return go.AddComponent<IngameInfoSystem>();
		}

		public static AudioManager AudioManager(GameData d)
		{
			GameObject go = Prefab("AudioManager");
			var audio = go.AddComponent<global::AudioManager>();
			audio.audioManagerAsset = GameSetup.Asset<AudioManagerAsset>("AudioManagerAsset");
			audio.audioManagerAsset.sfxData.defaultSfx = GameSetup.Asset<DefaultSfx>("DefaultSfx");
			return audio;
		}

		/// <summary>The loading screen: a row of pellets (list items) and the progress marker.</summary>
		public static LoadingScreen LoadingScreen(GameData d)
		{
			GameObject go = Prefab("LoadingScreen");
			go.AddComponent<Gfx2DRect>();
			var screen = go.AddComponent<global::LoadingScreen>();
			screen.itemCount = 8;
			screen.progressSpeed = 2f;
			// The pellets side by side along the bottom; each the full pellet, or the small one once the progress has passed it.
			screen.progressList = Area(List<Gfx2DListCtrlLite>("Progress", go.transform), 0.1f, 0.1f, 0.8f, 0.1f);
			screen.progressList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			var pellet = Template<PelletListItem>(screen.progressList.templateItem);
			pellet.pelletIcon = Sprite(Rect<Gfx2DRect>("Pellet", pellet.transform).gameObject);
			pellet.smallPelletIcon = Sprite(Area(Rect<Gfx2DRect>("SmallPellet", pellet.transform), 0.25f, 0.25f, 0.5f, 0.5f).gameObject);
			screen.progressList.templateItem = pellet;
			screen.progressItem = Area(Rect<Gfx2DRect>("ProgressItem", go.transform), 0f, 0f, 0.05f, 0.1f); // moved along the row, centred on its place
			screen.progressItem.pivot = new Vector2(0.5f, 0.5f);
			Sprite(screen.progressItem.gameObject);
			return screen;
		}

		/// <summary>The storyboard shown on a first start; it has no scenes here.</summary>
		public static Storyboard Storyboard(GameData d)
		{
			GameObject go = Prefab("Storyboard");
			go.AddComponent<Gfx2DRect>().zOffset = -5f; // in front of the HUD, so its full-screen tap takes the clicks on the HUD's buttons
			return go.AddComponent<global::Storyboard>();
		}
	}
}
