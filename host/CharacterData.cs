// The engine's part for the park's characters (made after the main assets, into whose prefabs it adds): the ranger hero (of the Galaga kind, his shoot clip's events playing his effects) with his lodge, tasks, levels and inventory, the hero
// tasks window, and the deer meadow whose deer walk their path.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string HeroTasksWindowId = "heroTasks";

		public BuildingAsset lodge, meadow;
		public BuildingCategory characterCategory;
		public HeroActor_Galaga ranger;
		public HeroAsset rangerAsset;
		public ProductAsset energy, heroXp;
		public TaskAsset patrol, expedition, rescue;
		public AnimalActor_Deer deer;
		public HeroTasksWindowContent heroTasksWindow;

		static TaskAsset Task(string id, int duration, int minHeroLevel)
		{
			var t = Asset<TaskAsset>(id);
			t.id = t.displayName = id;
			t.duration = duration;
			t.minHeroLevel = minHeroLevel;
			t.animationList = new List<TaskAsset.AnimationProperties> { new TaskAsset.AnimationProperties { triggerName = "Walk" } };
			return t;
		}

		void MakeCharacterData()
		{
			AddValues(globalValues.heroIdEnumData, "ranger");
			AddValues(globalValues.windowIdEnumData, HeroTasksWindowId);
			// The hero's own products, carried in his inventory: energy (5, one back every 10 minutes) and hero xp.
			energy = Product("energy");
			heroXp = Product("heroXp");
			foreach (ProductAsset p in new[] { energy, heroXp })
				p.behavior = new SubclassPropertyProductBehavior { Value = typeof(ProductBehavior_HeroItem).Name };
			builderAsset.productList.AddRange(new[] { energy, heroXp });
			var inventory = Asset<HeroInventoryAsset>("RangerInventory");
			inventory.itemList.Add(new HeroInventoryAsset.Item { product = energy, defaultAmount = 5, defaultCapacity = 5, defaultGenTime = 600 });
			inventory.itemList.Add(new HeroInventoryAsset.Item { product = heroXp, defaultAmount = 0, defaultCapacity = -1, defaultGenTime = 0 });

			// Tasks: a one-second patrol for 2 energy (coins and hero xp, and a basket of 2-3 fruit), a five-minute
			// expedition sped up for gems, and a rescue from hero level 1.
			patrol = Task("patrol", 1, 0);
			// The patrol opens with the ranger's shot (his Galaga effects), then he walks.
			patrol.animationList.Insert(0, new TaskAsset.AnimationProperties { triggerName = "Shoot" });
			patrol.cost = new Cost { mainCosts = { new ProductAmount(energy, 2) } };
			patrol.guaranteedReward = new List<ProductAmount> { new ProductAmount(coins, 15), new ProductAmount(heroXp, 10) };
			patrol.randomRewards = new List<ProductRange> { new ProductRange { product = fruit, weight = 1, minAmount = 2, maxAmount = 3 } };
			expedition = Task("expedition", 300, 0);
			expedition.cost = new Cost { mainCosts = { new ProductAmount(energy, 1) } };
			expedition.guaranteedReward = new List<ProductAmount> { new ProductAmount(coins, 40) };
			expedition.speedUpMultiplier = new ProductAmountF(gems, 1f);
			rescue = Task("rescue", 60, 1);
			rescue.cost = new Cost();
			rescue.guaranteedReward = new List<ProductAmount> { new ProductAmount(coins, 5) };

			// Level 1 at 10 hero xp, level 2 at 30; each level raises the energy's capacity.
			var levels = Asset<HeroAsset>("RangerAsset");
			levels.id.Value = "ranger";
			levels.displayName = "Ranger";
			levels.icon = levels.portraintIcon = levels.taskDoneSprite = levels.taskAvailableSprite = blankSprite;
			levels.taskList = new List<TaskAsset> { patrol, expedition, rescue };
			levels.inventoryAsset = inventory;
			foreach (int xp in new[] { 10, 20, 0 })
				levels.heroLevelList.Add(new HeroLevelData { xp = xp, abilityValue = 1, ability = new SubclassPropertyHeroAbility { Value = typeof(HeroAbility_CapacityEnergy).Name } });
			rangerAsset = Loaded(levels);
			ranger = Prefabs.Hero("Ranger", rangerAsset);

			// The ranger's lodge, built at once for 10 coins: finishing it unlocks him.
			var lodgeBuild = Asset<BuildingComponentAsset_Build>("lodge_build");
			lodgeBuild.actionTime = -1;
			lodgeBuild.actionCost.mainCosts.Add(new ProductAmount(coins, 10));
			var unlock = Asset<BuildingComponentAsset_HeroUnlock>("lodge_hero");
			unlock.hero = ranger;
			lodge = Building("lodge", 1, 1, lodgeBuild, unlock, Link("lodge_link", BuildingComponentAsset_Link.LinkTypeEnum.endPoint));

			// The meadow, built at once for 10 coins: a deer walks its loop, a second path names no known animal.
			var meadowBuild = Asset<BuildingComponentAsset_Build>("meadow_build");
			meadowBuild.actionTime = -1;
			meadowBuild.actionCost.mainCosts.Add(new ProductAmount(coins, 10));
			meadow = Building("meadow", 2, 2, meadowBuild, Asset<BuildingComponentAsset_Animal>("meadow_animals"));
			Prefabs.Meadow(meadow.model);
			deer = Prefabs.Deer();

			characterCategory = Category("characters", true, lodge, meadow);
			builderAsset.categoryList.Add(characterCategory);
			heroTasksWindow = Prefabs.HeroTasksWindow(this);
			Prefabs.Characters(mainAppAsset.managersPrefab, this);
			mainAppAsset.hudPrefab.heroTasksWindowId.Value = HeroTasksWindowId;
		}
	}

	public static partial class Prefabs
	{
		static List<AnimatorData> States() { return new List<AnimatorData> { new AnimatorData { stateTrigger = "Idle", minMaxTime = new Vector2(2f, 4f) }, new AnimatorData { stateTrigger = "Walk", movingSpeed = 1f }, new AnimatorData { stateTrigger = "Shoot", minMaxTime = new Vector2(1f, 1f) } }; }

		/// <summary>
		/// A hero of the Galaga kind: he stands and strolls the roads by his building, on his agent, and a tap opens his tasks;
		/// his body's states follow the triggers, and its Shoot clip's events play his shot and show his bugs, then stop them.
		/// </summary>
		public static HeroActor_Galaga Hero(string name, HeroAsset asset)
		{
			GameObject go = Prefab(name);
			var hero = go.AddComponent<HeroActor_Galaga>();
			hero.shootFx = GameSetup.Child<ParticleSystem>("ShootFx", go.transform).gameObject;
			hero.shootFx.SetActive(false);
			hero.bugs = GameSetup.Obj("Bugs", go.transform);
			hero.bugs.SetActive(false);
			hero.heroAsset = asset;
			hero.navMeshAgent = go.AddComponent<UnityEngine.AI.NavMeshAgent>();
			hero.navMeshAgent.stoppingDistance = 0.1f;
			hero.animator = GameSetup.Child<Animator>("Body", go.transform);
			var body = new RuntimeAnimatorController { name = name };
			body.AddState("Idle");
			body.AddState("Walk");
			body.AddState("Shoot", 0f, ClipEvents(new[] { "PlayShootFx", "SpawnBugs" }, new[] { "StopShootFx", "DespawnBugs" }));
			foreach (RuntimeAnimatorController.State state in body.states)
				body.AddTransition(null, state.name, state.name);
			hero.animator.runtimeAnimatorController = body;
			hero.animatorDataList = States();
			hero.defaultAnimationList = new List<TaskAsset.AnimationProperties> { new TaskAsset.AnimationProperties { triggerName = "Idle" }, new TaskAsset.AnimationProperties { triggerName = "Walk" } };
			hero.returnAnimationList = new List<TaskAsset.AnimationProperties> { new TaskAsset.AnimationProperties { triggerName = "Walk" } };
			go.AddComponent<InputHandler_Hero>();
			Body(go);
			return hero;
		}

		/// <summary>Stands in for a clip's animation events at its start and end: sent to the object the animated part belongs to.</summary>
		public class ClipEventsAtEnds : StateMachineBehaviour
		{
			public string[] onEnter, onExit;

			public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				foreach (string message in onEnter) animator.transform.parent.SendMessage(message);
			}

			public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				foreach (string message in onExit) animator.transform.parent.SendMessage(message);
			}
		}

		static ClipEventsAtEnds ClipEvents(string[] onEnter, string[] onExit)
		{
			var e = ScriptableObject.CreateInstance<ClipEventsAtEnds>();
			e.onEnter = onEnter;
			e.onExit = onExit;
			return e;
		}

		/// <summary>A deer: it walks its path and now and then stands.</summary>
		public static AnimalActor_Deer Deer()
		{
			GameObject go = Prefab("Deer");
			var deer = go.AddComponent<AnimalActor_Deer>();
			deer.mode = ActorModeEnum.custom;
			deer.animator = GameSetup.Child<Animator>("Body", go.transform);
			deer.animatorDataList = new List<AnimatorData> { new AnimatorData { stateTrigger = "Walk", movingSpeed = 1f, minMaxTime = new Vector2(5f, 5f) } };
			return deer;
		}

		/// <summary>The meadow's model: a square loop for a deer round its middle and a path for a boar, in its own space.</summary>
		public static void Meadow(BuildingModel model)
		{
			var helper = GameSetup.Child<AnimalsBuildingHelper>("Animals", model.transform);
			var loop = GameSetup.Child<AnimalsWaypoints>("Loop", helper.transform);
			loop.Animals.Add(typeof(AnimalActor_Deer).Name);
			loop.CircularPath = true;
			loop.positions = new[] { new Vector3(0.5f, 0, 0.5f), new Vector3(1.5f, 0, 0.5f), new Vector3(1.5f, 0, 1.5f), new Vector3(0.5f, 0, 1.5f) };
			var trail = GameSetup.Child<AnimalsWaypoints>("Trail", helper.transform);
			trail.Animals.Add(typeof(AnimalActor_Boar).Name);
			trail.positions = new[] { new Vector3(0.2f, 0, 0.2f), new Vector3(1.8f, 0, 1.8f) };
			helper.Paths = new List<AnimalsWaypoints> { loop, trail };
		}

		/// <summary>Managers' part for characters: the ranger among the asset's heroes, the hero tasks window, the animals.</summary>
		internal static void Characters(GameObject managers, GameData d)
		{
			CharacterManagerAsset.HeroesData heroes = managers.GetComponent<CharacterManager>().characterManagerAsset.heroesData;
			heroes.heroList.Add(d.ranger);
			heroes.heroXpProduct = d.heroXp;
			heroes.heroEnergyProduct = d.energy;
			heroes.energyRegenSpeedUpMultiplier = new ProductAmountF(d.gems, 1f);
			managers.GetComponent<WindowManager>().windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = GameData.HeroTasksWindowId }, prefab = d.heroTasksWindow });
			var animals = managers.GetComponent<AnimalsManager>();
			animals.GenericAnimalPrefabs.Add(d.deer.gameObject);
			animals.AnimalWaypointPrefab = Prefab("AnimalWaypoint");
			animals.AnimalWaypointPrefab.AddComponent<VehicleWaypoint>();
			// A plate over a hero is a tutorial item of its own, as over a building.
			global::BuildingPlate plate = managers.GetComponent<BuildingManager>().buildingPlatePrefab;
			if (plate.tutorialItem == null) plate.tutorialItem = plate.gameObject.AddComponent<TutorialItem>();
		}

		/// <summary>A list's item template made an item of the given kind.</summary>
		static T Template<T>(Gfx2DListItem template) where T : Gfx2DListItem
		{
			GameObject go = template.gameObject;
			Object.DestroyImmediate(template);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// The hero tasks window: the hero list and the selected hero's panel (level, xp bar, status) above his tasks, each
		/// task a row with its cost, rewards and start, speed-up and collect buttons.
		/// </summary>
		public static HeroTasksWindowContent HeroTasksWindow(GameData d)
		{
			var content = (HeroTasksWindowContent)Content<HeroTasksWindowContent>("HeroTasksWindow", "Heroes");
			Transform t = content.transform;
			content.heroPanel = Rect<Gfx2DRect>("HeroPanel", t).gameObject;
			content.heroPanelLocked = Rect<Gfx2DRect>("LockedPanel", t).gameObject;
			content.heroesList = Area(List<Gfx2DListCtrl>("Heroes", t), 0.05f, 0.1f, 0.2f, 0.8f);
			HeroRoster(content.heroesList); // as the missions' roster
			// The task rows stack down the list on the right, each its own area.
			content.taskList = Area(List<Gfx2DListCtrl>("Tasks", t), 0.3f, 0.1f, 0.65f, 0.6f);
			content.taskList.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>();
			content.heroIcon = Sprite(Rect<Gfx2DRect>("HeroIcon", t).gameObject);
			content.xpBar = XpBar(content.heroPanel.transform);
			content.levelText = Text("Level", content.heroPanel.transform);
			content.statusSprite = Sprite(Rect<Gfx2DRect>("Status", content.heroPanel.transform).gameObject);
			content.busySprite = d.blankSprite;
			content.unlockDescrition = Text("UnlockText", content.heroPanelLocked.transform);
			content.unlockBuilding = Sprite(Rect<Gfx2DRect>("UnlockBuilding", content.heroPanelLocked.transform).gameObject);
			content.defaultRewardTarget = new TopBar.TargetItem { target = Rect<Gfx2DRect>("RewardTarget", t) };

			var task = Template<HeroTaskListItem>(content.taskList.templateItem);
			content.taskList.templateItem = task;
			Transform r = task.transform;
			task.taskDetails = Rect<Gfx2DRect>("Details", r).gameObject;
			task.taskLocked = Rect<Gfx2DRect>("Locked", r).gameObject;
			task.detailsPanel = task.taskDetails.GetComponent<Gfx2DRect>();
			task.taskName = Text("Name", r);
			task.durationText = Text("Duration", r);
			task.remainingTimeText = Text("Remaining", r);
			task.timeLockedText = Text("TimeLocked", r);
			task.taskLockedName = Text("LockedName", task.taskLocked.transform);
			task.taskLockedLevelUnlock = Text("LockedLevel", task.taskLocked.transform);
			// The cost and the rewards side by side, left of the buttons.
			task.costList = Area(List<Gfx2DListCtrlLite>("Cost", task.taskDetails.transform), 0.3f, 0.1f, 0.15f, 0.8f);
			task.costList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			task.costList.templateItem = AmountRow(task.costList.templateItem); // the energy asked: held / cost
			task.rewardList = Area(List<Gfx2DListCtrlLite>("Rewards", task.taskDetails.transform), 0.45f, 0.1f, 0.3f, 0.8f);
			task.rewardList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			var reward = Template<HeroTaskRewardListItem>(task.rewardList.templateItem);
			task.rewardList.templateItem = reward;
			reward.currencyIcon = Sprite(Rect<Gfx2DRect>("Currency", reward.transform).gameObject);
			reward.amountText = Text("Amount", reward.transform);
			// Its buttons (one shown at a time) at the row's right end.
			task.startButton = Area(Button("Start", task.taskDetails.transform, task, "OnStartTask"), 0.75f, 0.1f, 0.2f, 0.8f).Rect2D;
			task.speedUpButton = Area(Button("SpeedUp", task.taskDetails.transform, task, "OnSpeedUp"), 0.75f, 0.1f, 0.2f, 0.8f).Rect2D;
			task.collectButton = Area(Button("Collect", task.taskDetails.transform, task, "OnCollect"), 0.75f, 0.1f, 0.2f, 0.8f).Rect2D;
			task.unavailableButton = Area(Rect<Gfx2DRect>("Unavailable", task.taskDetails.transform), 0.75f, 0.1f, 0.2f, 0.8f);
			task.speedUpCurrency = Sprite(Rect<Gfx2DRect>("Currency", task.speedUpButton.transform).gameObject);
			task.speedUpAmount = Text("Amount", task.speedUpButton.transform);
			PersistentCalls.Add(content.heroesList.gameObject, content.heroesList, "onSelectionChanged", content, "OnSelectHero");
			PersistentCalls.Add(content.taskList.gameObject, content.taskList, "onSelectionChanged", content, "OnSelectTask");
			return content;
		}
	}
}
