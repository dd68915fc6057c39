// The engine's part for quests as the player meets them: the HUD's quest and event buttons (each opens its window by
// its id, as the project's CustomWidget does), the quests window (with its filter by kind) and the timed events window
// with their rows, the event's vehicle, and the data the windows show: skip costs, kinds and a go-to on the quest line,
// a timed event (its second quest of the event kind), a Galaga quest and a multi quest of a hero, a hero task, a vehicle
// and a workshop quest that level 2 opens, and an achievement of two levels reached by harvesting.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		public const string QuestsWindowId = "quests", EventsWindowId = "events";
		public const int SkipCost = 3;

		public ProductQuestAsset fairQuest;
		public MinigameQuestAsset galagaQuest;
		public QuestManagerAsset.AchievementData harvestAchievement;

		/// <summary>Runs after the managers and the Galaga data are made.</summary>
		void MakeQuestData()
		{
			AddValues(globalValues.windowIdEnumData, QuestsWindowId, EventsWindowId);
			foreach (SimpleQuestAsset q in new SimpleQuestAsset[] { fruitQuest, roadQuest, levelQuest })
			{
				q.skipCost = new ProductAmount(gems, SkipCost);
				q.sprite = blankSprite;
				q.description = q.questId;
				q.category = q == roadQuest ? QuestCategoryEnum.building : QuestCategoryEnum.product;
			}
			// The harvest's go-to selects the farm.
			fruitQuest.goToAction.Add(new GoToActions.ActionData { actionType = GoToActions.GoToActionType.SelectBuilding, targetBuildings = { farm } });

			// Level 2 opens a Galaga quest: a round played, and a round ended with a star at least.
			galagaQuest = Asset<MinigameQuestAsset>("quest_galaga");
			galagaQuest.questId = galagaQuest.questTitle = galagaQuest.description = "quest_galaga";
			galagaQuest.sprite = blankSprite;
			galagaQuest.reward = new List<ProductAmount> { new ProductAmount(gems, 2) };
			galagaQuest.skipCost = new ProductAmount(gems, SkipCost);
			galagaQuest.eventList.Add(GalagaRounds(Statistics.EventOpType.minigamePlay, 0));
			galagaQuest.eventList.Add(GalagaRounds(Statistics.EventOpType.minigameCollect, 1));
			questManagerAsset.storyQuests.Add(new QuestManagerAsset.QuestTreeRoot { startQuest = galagaQuest, questTrigger = new QuestTrigger { triggerMode = QuestTrigger.TriggerMode.level, value = 2 } });

			// A timed event of an hour: harvest 5 fruit while it runs.
			fairQuest = FruitQuest("fair", new ProductAmount(gems, 4));
			fairQuest.sprite = blankSprite;
			fairQuest.eventDuration = 3600;
			questManagerAsset.eventQuests.Add(fairQuest);

			// An achievement: 5 fruit harvested, then 10, counted over the park's whole history.
			harvestAchievement = new QuestManagerAsset.AchievementData { achievementId = "harvester" };
			ProductQuestAsset second = FruitQuest("harvester_2", new ProductAmount(gems, 1));
			var ten = new QuestAsset.LevelValue { value = 10 };
			second.productList[0].amount = new QuestAsset.QuestValue { minValue = ten, maxValue = ten };
			harvestAchievement.AchiLevelQuest = new List<SimpleQuestAsset> { FruitQuest("harvester_1", new ProductAmount(coins, 5)), second };
			questManagerAsset.achievements.Add(harvestAchievement);

			// Level 2 opens the park's quest, made of four others opened with it: the ranger hired, a patrol of his done, a truck
			// bought and a workshop order fulfilled (a hire or a truck counted whenever it was).
			var hire = Quest<HeroQuestAsset>("quest_hire", new ProductAmount(coins, 10));
			hire.heroList.Add(new QuestAsset.HeroInfo { hero = rangerAsset, amount = Count(1) });
			hire.operation = Statistics.HeroOpType.unlock;
			hire.mode = SimpleQuestAsset.Mode.Lifetime;
			var patrolQuest = Quest<HeroTaskQuestAsset>("quest_patrol", new ProductAmount(gems, 1));
			patrolQuest.heroTasksList.Add(new QuestAsset.HeroTaskInfo { hero = rangerAsset, task = patrol, amount = Count(1) });
			patrolQuest.operation = Statistics.HeroTaskOpType.taskComplete;
			var truckQuest = Quest<VehicleQuestAsset>("quest_truck", new ProductAmount(coins, 15));
			truckQuest.productList.Add(new QuestAsset.VehicleProductInfo { product = truck, amount = Count(1) });
			truckQuest.sourceEvent = Statistics.EventOpType.market;
			truckQuest.operation = Statistics.ProductOpType.earn;
			truckQuest.mode = SimpleQuestAsset.Mode.Lifetime;
			var ordersQuest = Quest<WorkshopQuestAsset>("quest_orders", new ProductAmount(gems, 2));
			ordersQuest.ordersToFullfill = 1;
			var parkQuest = Quest<MultiQuestAsset>("quest_park", new ProductAmount(gems, 5));
			parkQuest.subQuests.AddRange(new SimpleQuestAsset[] { hire, patrolQuest, truckQuest, ordersQuest });
			questManagerAsset.storyQuests.Add(new QuestManagerAsset.QuestTreeRoot { startQuest = parkQuest, questTrigger = new QuestTrigger { triggerMode = QuestTrigger.TriggerMode.level, value = 2 } });

			// The fair's second quest, once its harvest is delivered: another harvest while it runs.
			var fairHarvest = Quest<EventQuestAsset>("fair_harvest", new ProductAmount(coins, 25));
			fairHarvest.eventList.Add(new EventQuestAsset.EventData { eventType = Statistics.EventOpType.productCollect, count = 1, title = "Harvests" });
			fairQuest.unlockQuests.Add(fairHarvest);

			// The HUD's buttons (made with the HUD, before these window ids were known).
			foreach (CustomWidget button in mainAppAsset.hudPrefab.GetComponentsInChildren<CustomWidget>(true))
				button.customWindowId.Value = button.name == "QuestButton" ? QuestsWindowId : EventsWindowId;
			// The Galaga HUD's close clip, which hides it (else, closed, it stays in front of the park's HUD).
			galaga.hudPrefab.gameObject.AddComponent<HudCloseClip>();
			GameObject managers = mainAppAsset.managersPrefab;
			managers.GetComponent<QuestManager>().questsWindowId.Value = QuestsWindowId;
			var vehicles = managers.AddComponent<VehicleController_Quest>();
			vehicles.eventVehicles.Add(Obj("FairVehicle", managers.transform));
			vehicles.eventVehicles[0].SetActive(false);
			List<WindowManager.WindowData> windows = managers.GetComponent<WindowManager>().windowList;
			windows.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = QuestsWindowId }, prefab = Prefabs.QuestsWindow() });
			windows.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = EventsWindowId }, prefab = Prefabs.EventsWindow() });
		}

		/// <summary>A quest of the kind, its id its title and description, with its reward and skip cost.</summary>
		T Quest<T>(string id, ProductAmount reward) where T : SimpleQuestAsset
		{
			var q = Asset<T>(id);
			q.questId = q.questTitle = q.description = id;
			q.sprite = blankSprite;
			q.reward = new List<ProductAmount> { reward };
			q.skipCost = new ProductAmount(gems, SkipCost);
			return q;
		}

		static QuestAsset.QuestValue Count(int n)
		{
			var value = new QuestAsset.LevelValue { value = n };
			return new QuestAsset.QuestValue { minValue = value, maxValue = value };
		}

		static MinigameQuestAsset.MinigameEventData GalagaRounds(Statistics.EventOpType eventType, int stars)
		{
			return new MinigameQuestAsset.MinigameEventData { eventType = eventType, count = 1, starsNeeded = stars, minigameId = new MinigameIdEnum { Value = GalagaId }, minigameSprite = data.galagaArcade.uiSprite };
		}
	}

	public static partial class Prefabs
	{

		/// <summary>The HUD's quest button (the quest star its child) and events button, at the left edge; MakeQuestData names their windows.</summary>
		static void QuestButtons(MainHud hud)
		{
			var quests = Area(Rect<CustomWidget>("QuestButton", hud.transform), 0.01f, 0.5f, 0.055f, 0.09f);
			Sprite(quests.gameObject);
			hud.questButtonStar.transform.SetParent(quests.transform, false);
			var events = Area(Rect<CustomWidget>("EventsButton", hud.transform), 0.01f, 0.4f, 0.055f, 0.09f);
			Sprite(events.gameObject);
		}

		static Gfx2DRect Layer(string name, Transform parent) { return Rect<Gfx2DRect>(name, parent); }

		/// <summary>
		/// The quests window: the quest list on the left; on the right the selected quest's description, its requirements
		/// (one layer per kind of quest), its rewards with the deliver and skip buttons, and the go-to button.
		/// </summary>
		public static QuestsWindowContent QuestsWindow()
		{
			var content = (QuestsWindowContent)Content<QuestsWindowContent>("QuestsWindow", "Quests");
			Transform t = content.transform;
			content.filterWidget = QuestFilter(content);
			content.questList = Area(List<Gfx2DListCtrl>("Quests", t), 0f, 0f, 0.3f, 0.9f);
			var row = Template<QuestListItem>(content.questList.templateItem);
			content.questList.templateItem = row;
			Rows(content.questList, row, 4f);
			row.questBkg = Sprite(row.gameObject);
			row.questIconBkg = Sprite(Layer("IconBkg", row.transform).gameObject);
			row.questIcon = Sprite(Layer("Icon", row.transform).gameObject);
			row.questName = Text("Name", row.transform);
			row.newIcon = Sprite(Layer("New", row.transform).gameObject);
			row.completedIcon = Sprite(Layer("Completed", row.transform).gameObject);
			row.failedIcon = Sprite(Layer("Failed", row.transform).gameObject);
			row.questExirationTime = Text("Expiration", row.transform);
			row.normalSprite = row.selectedSprite = data.blankSprite;
			content.questNotAvailable = Text("NoQuests", t);
			PersistentCalls.Add(content.questList.gameObject, content.questList, "onSelectionChanged", content, "OnChangeSelection");

			content.detailsPanel = Area(Layer("Details", t), 0.3f, 0f, 0.7f, 0.9f);
			Transform d = content.detailsPanel.transform;
			content.questDescription = Text("Description", d);
			content.questDefaultImageHolder = Layer("DefaultImage", d);
			content.questDefaultImage = Sprite(content.questDefaultImageHolder.gameObject);
			content.questRequirementsHolder = Area(Layer("Requirements", d), 0f, 0.35f, 0.7f, 0.3f); // above the rewards, left of the go-to
			Transform r = content.questRequirementsHolder.transform;
			content.productLayer = Layer("Products", r);
			content.productList = List<Gfx2DListCtrlLite>("ProductList", content.productLayer.transform);
			content.productList.templateItem = AmountRow(content.productList.templateItem);
			content.productList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the requirements side by side
			content.buildingLayer = Layer("Buildings", r);
			content.buildingList = List<Gfx2DListCtrlLite>("BuildingList", content.buildingLayer.transform);
			var building = Template<BuildingListItem>(content.buildingList.templateItem);
			content.buildingList.templateItem = building;
			content.buildingList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			building.buildingIcon = Sprite(building.gameObject);
			building.buildingCount = Text("Count", building.transform);
			building.buildingName = Text("Name", building.transform);
			building.checkIcon = Sprite(Layer("Check", building.transform).gameObject);
			content.minigameLayer = Layer("Minigames", r);
			content.minigameList = List<Gfx2DListCtrlLite>("MinigameList", content.minigameLayer.transform);
			var game = Template<QuestMinigameListItem>(content.minigameList.templateItem);
			content.minigameList.templateItem = game;
			content.minigameList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			game.minigameIcon = Sprite(Layer("Icon", game.transform).gameObject); // hidden alone where a quest shows no icon
			game.minigameCount = Text("Count", game.transform);
			content.textLayer = Layer("Texts", r);
			content.textItemList = List<Gfx2DListCtrlLite>("TextList", content.textLayer.transform);
			var text = Template<TextListItem>(content.textItemList.templateItem);
			content.textItemList.templateItem = text;
			content.textItemList.gameObject.AddComponent<Gfx2DLayoutGroupVertical>(); // a line each
			text.image = Sprite(Layer("Image", text.transform).gameObject);
			text.itemText = Text("Text", text.transform);
			text.checkIcon = Sprite(Layer("Check", text.transform).gameObject);
			content.heroLayer = Layer("Heroes", r);
			content.heroList = List<Gfx2DListCtrlLite>("HeroList", content.heroLayer.transform);
			var hero = Template<HeroQuestListItem>(content.heroList.templateItem);
			content.heroList.templateItem = hero;
			content.heroList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			hero.heroIcon = Sprite(hero.gameObject);
			hero.heroCount = Text("Count", hero.transform);
			hero.checkIcon = Sprite(Layer("Check", hero.transform).gameObject);
			content.heroTaskLayer = Layer("HeroTasks", r);
			content.heroTaskList = List<Gfx2DListCtrlLite>("HeroTaskList", content.heroTaskLayer.transform);
			var task = Template<HeroTaskQuestListItem>(content.heroTaskList.templateItem);
			content.heroTaskList.templateItem = task;
			content.heroTaskList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			task.taskIcon = Sprite(task.gameObject);
			task.taskCount = Text("Count", task.transform);
			task.checkIcon = Sprite(Layer("Check", task.transform).gameObject);

			content.rewardLayer = Area(Layer("RewardLayer", d), 0f, 0f, 1f, 0.3f);
			Transform rw = content.rewardLayer.transform;
			content.rewardsList = Area(List<Gfx2DListCtrlLite>("Rewards", rw), 0f, 0f, 0.4f, 1f);
			content.rewardsList.templateItem = AmountRow(content.rewardsList.templateItem);
			content.rewardsList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>(); // the rewards side by side, where they fly from
			content.deliverButton = Area(GameButton("Deliver", rw, content, "OnCollectReward"), 0.5f, 0f, 0.2f, 1f);
			content.skipButton = Area(GameButton("Skip", rw, content, "OnSkipQuest"), 0.75f, 0f, 0.2f, 1f);
			content.skipCurrencyIcon = Sprite(Layer("Currency", content.skipButton.transform).gameObject);
			content.skipAmount = Text("Amount", content.skipButton.transform);
			content.statusLayer = Layer("Status", d);
			content.goToButton = Area(GameButton("GoTo", d, content, "ExecuteGoToAction"), 0.75f, 0.4f, 0.2f, 0.2f);
			content.tutorialTrigger = GameSetup.Child<TutorialItem>("TutorialTrigger", t);
			Area(Button("Close", t, content, "OnBtnClose"), 0.9f, 0.9f, 0.1f, 0.1f);
			return content;
		}

		/// <summary>The quest filter above the list: a button per kind of quest (products, buildings); one pressed lists that kind alone.</summary>
		static QuestFilterWidget QuestFilter(QuestsWindowContent content)
		{
			var filter = Area(Rect<QuestFilterWidget>("Filter", content.transform), 0f, 0.9f, 0.3f, 0.1f);
			filter.normalButtonSprite = filter.pressedButtonSprite = data.blankSprite;
			filter.normalAlpha = 0.5f;
			filter.pressedAlpha = 1f;
			PersistentCalls.Add(filter.gameObject, filter, "onChangeSelection", content, "OnFilterChange");
			QuestCategoryEnum[] kinds = { QuestCategoryEnum.product, QuestCategoryEnum.building };
			for (int i = 0; i < kinds.Length; i++)
			{
				var button = Area(Rect<QuestFilterButton>(kinds[i].ToString(), filter.transform), 0.5f * i, 0f, 0.5f, 1f);
				button.category = kinds[i];
				button.bkgImage = Sprite(button.gameObject);
				button.icon = Sprite(Layer("Icon", button.transform).gameObject);
				filter.filterButtons.Add(button);
			}
			return filter;
		}

		/// <summary>The list's rows stacked down it, each as wide as the list and a fraction (1 / aspect) as high, so a click on a row lands on it.</summary>
		static void Rows(Gfx2DListCtrl list, Gfx2DListItem row, float aspect)
		{
			list.contentRect.gameObject.AddComponent<Gfx2DLayoutGroupVertical>();
			row.GetComponent<Gfx2DRect>().aspectRatio = aspect;
		}

		/// <summary>A row that shows an icon alone (a dish unlocked, what the next level unlocks).</summary>
		static GfxMeshSpriteListItem IconRow(Gfx2DListItem template)
		{
			var row = Template<GfxMeshSpriteListItem>(template);
			row.itemIcon = Sprite(row.gameObject);
			return row;
		}

		/// <summary>A row of a product and its amount (a requirement or a reward; with requirementsOnly the amount asked alone).</summary>
		static ItemWithAmountListItem AmountRow(Gfx2DListItem template, bool requirementsOnly = false)
		{
			var row = Template<ItemWithAmountListItem>(template);
			row.productIcon = Sprite(row.gameObject);
			row.amountText = Text("Amount", row.transform);
			row.showRequirementsOnly = requirementsOnly;
			return row;
		}

		/// <summary>The timed events window: a row per event (its start button), the view button (the event's quests) and close.</summary>
		public static EventWindowContent EventsWindow()
		{
			var content = (EventWindowContent)Content<EventWindowContent>("EventsWindow", "Events");
			Transform t = content.transform;
			content.questWindowId = new WindowIdEnum { Value = GameData.QuestsWindowId };
			content.questList = Area(List<Gfx2DListCtrl>("Events", t), 0f, 0f, 0.7f, 0.9f);
			var row = Template<EventListItem>(content.questList.templateItem);
			content.questList.templateItem = row;
			Rows(content.questList, row, 6f);
			row.questIcon = Sprite(row.gameObject);
			row.questTitle = Text("Title", row.transform);
			row.duration = Text("Duration", row.transform);
			row.status = Text("Status", row.transform);
			row.startTimestamp = Text("End", row.transform);
			row.startButton = Area(Button("Start", row.transform, row, "OnStart"), 0.8f, 0f, 0.2f, 1f);
			Area(Button("View", t, content, "ViewQuests"), 0.75f, 0.4f, 0.2f, 0.2f);
			Area(Button("Close", t, content, "OnCloseWindow"), 0.9f, 0.9f, 0.1f, 0.1f);
			return content;
		}
	}

	/// <summary>Stands in for a building HUD's close clip: at its end the HUD is hidden, until it is opened again.</summary>
	public class HudCloseClip : MonoBehaviour
	{
		void Awake()
		{
			GetComponent<BuildingHud>().closeEvent.AddListener(() => gameObject.SetActive(false));
		}
	}
}
