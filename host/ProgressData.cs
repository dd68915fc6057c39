// The engine's part: the player's progress data as the project's assets would hold it: a two-step quest line and a
// level-triggered quest, a building unlocked at level 1, the level-up window, two missions, a level-up notice and (when
// a test asks for it) the first tutorial with its widget.
using System.Collections.Generic;
using UnityEngine;
using static Host.GameSetup;

namespace Host
{
	public partial class GameData
	{
		/// <summary>Whether the data holds the first tutorial; off by default, as it takes the player's input.</summary>
		public static bool withTutorial;

		public const string LevelUpWindowId = "levelup";

		public ProductQuestAsset fruitQuest, levelQuest;
		public BuildingQuestAsset roadQuest;
		public BuildingAsset fountain;
		public BuildingCategory decoCategory;
		public MissionAsset scoutMission, expertMission;
		public TutorialAsset introTutorial;

		static BuildingQuestAsset BuildQuest(string id, BuildingAsset building, int count, params ProductAmount[] reward)
		{
			var q = Asset<BuildingQuestAsset>(id);
			q.questId = id;
			q.questTitle = id;
			q.buildingList.Add(new BuildingQuestAsset.BuildingInfo { building = building, count = count });
			q.reward = new List<ProductAmount>(reward);
			return q;
		}

		/// <summary>Harvest 5 fruit (counted from the quest's start).</summary>
		ProductQuestAsset FruitQuest(string id, params ProductAmount[] reward)
		{
			var q = Asset<ProductQuestAsset>(id);
			q.questId = q.questTitle = id;
			q.sourceEvent = Statistics.EventOpType.productCollect;
			q.productOperation = Statistics.ProductOpType.produce;
			var five = new QuestAsset.LevelValue { value = 5 };
			q.productList.Add(new QuestAsset.ProductInfo { product = fruit, amount = new QuestAsset.QuestValue { minValue = five, maxValue = five } });
			q.reward = new List<ProductAmount>(reward);
			return q;
		}

		internal static MissionAsset Mission(string id, int minTownLevel, params ProductAmount[] winRewards)
		{
			var m = Asset<MissionAsset>(id);
			m.id = id;
			m.time = 60;
			m.maxLevel = 1;
			m.minTownLevel = minTownLevel;
			m.refProbability = 50;
			m.maxCount = 10;
			m.startCost = new ProductAmount(null, 0);
			m.guaranteedReward = new ProductAmount(null, 0);
			m.winRewards = new List<ProductAmount>(winRewards);
			return m;
		}

		/// <summary>Runs after MakeBuilderData: the quest line, and its part of the builder data.</summary>
		void MakeProgressData()
		{
			// The quest line: harvest 5 fruit, then build a road; and a second harvest that level 1 opens.
			fruitQuest = FruitQuest("quest_fruit", new ProductAmount(coins, 20), new ProductAmount(xp, 10));
			roadQuest = BuildQuest("quest_road", road, 1, new ProductAmount(coins, 30));
			fruitQuest.unlockQuests.Add(roadQuest);
			levelQuest = FruitQuest("quest_level", new ProductAmount(gems, 1));
			questManagerAsset = Asset<QuestManagerAsset>("QuestManagerAsset");
			questManagerAsset.storyQuests = new List<QuestManagerAsset.QuestTreeRoot>
			{
				new QuestManagerAsset.QuestTreeRoot { startQuest = fruitQuest, questTrigger = new QuestTrigger { triggerMode = QuestTrigger.TriggerMode.startUp } },
				new QuestManagerAsset.QuestTreeRoot { startQuest = levelQuest, questTrigger = new QuestTrigger { triggerMode = QuestTrigger.TriggerMode.level, value = 1 } },
			};
			// Side quests (the visitors' orders) open at level 2, the last level.
			questManagerAsset.proceduralQuestsData.unlockLevel = 2;

			// A fountain that level 1 unlocks.
			var build = Asset<BuildingComponentAsset_Build>("fountain_build");
			build.playerLevelRestrictions.Add(new RestrictionPlayerXP { playerLevel = 1, maximumCount = -1 });
			fountain = Building("fountain", 1, 1, build);
			fountain.uiSprite = blankSprite; // its icon, which the park info shows among the next level's unlocks
			decoCategory = Category("decorations", true, fountain);
			builderAsset.categoryList.Add(decoCategory);

			AddValues(globalValues.windowIdEnumData, LevelUpWindowId);
			if (withTutorial) MakeTutorial();
		}

		/// <summary>Three pages, each ended by a tap; the second is a save point.</summary>
		void MakeTutorial()
		{
			AddValues(globalValues.tutorialAssetIdEnumData, "intro");
			AddValues(globalValues.tutorialItemIdEnumData);
			AddValues(globalValues.tutorialEventEnumData);
			AddValues(globalValues.tutorialBuildingEnumData);
			introTutorial = Asset<TutorialAsset>("intro");
			introTutorial.id.Value = "intro";
			for (int i = 0; i < 3; i++)
			{
				TutorialAsset.TutorialPage page = Page("page " + i, TutorialAsset.InputType.click, null);
				page.savePoint = i == 1;
				introTutorial.pageList.Add(page);
			}
		}
	}

	public static partial class Prefabs
	{
		/// <summary>The progress parts of the managers: missions, the level-up window, the notice and the tutorial starter.</summary>
		static void ProgressManagers(GameData d, GameObject managers)
		{
			MissionManagerAsset missions = managers.GetComponent<MissionManager>().asset;
			missions.missionsCount = new QuestAsset.LevelValue { value = 2 };
			missions.regenTime = 3600;
			missions.forceRegenCost = new ProductAmount(d.gems, 1);
			d.scoutMission = GameData.Mission("scout", 0, new ProductAmount(d.coins, 40));
			d.expertMission = GameData.Mission("expert", 1, new ProductAmount(d.gems, 2));
			missions.missionList = new List<MissionAsset> { d.scoutMission, d.expertMission };

			managers.GetComponent<GameplayManager>().levelUpWindowId.Value = GameData.LevelUpWindowId;
			managers.GetComponent<WindowManager>().windowList.Add(new WindowManager.WindowData { windowId = new WindowIdEnum { Value = GameData.LevelUpWindowId }, prefab = LevelUpWindow() });

			managers.GetComponent<NotificationManager>().notificationSettings.notificationPresets.Add(new NotificationManager.NotificationData
				{
					key = "levelup", title = "Level up", message = "You reached a new level: new buildings to build!", notificationType = NotificationManager.NotificationType.LevelUp,
					cooldown = 600, startTime = -1, textArgs = new string[0], conditions = new List<ConditionChecker.ConditionData>(),
					goToActions = new List<GoToActions.ActionData> { new GoToActions.ActionData { actionType = GoToActions.GoToActionType.OpenBuildMenu } },
				});

			if (d.introTutorial == null) return;
			var starter = GameSetup.Child<TutorialStarter>("TutorialStarter", managers.transform);
			var item = GameSetup.Child<TutorialItem>("Intro", starter.transform);
			item.tutorialAsset = d.introTutorial;
			managers.GetComponent<TutorialManager>().tutorialStarter = starter;
		}

		static LevelUpWindowContent LevelUpWindow()
		{
			GameObject go = Prefab("LevelUpWindow");
			go.AddComponent<Gfx2DRect>();
			var content = go.AddComponent<LevelUpWindowContent>();
			// The unlocked buildings and products in rows down the left, the level's rewards side by side on the right.
			content.itemList = Area(List<Gfx2DListCtrl>("Unlocked", go.transform), 0.1f, 0.1f, 0.4f, 0.7f);
			var unlocked = Template<LevelUpListItem>(content.itemList.templateItem);
			content.itemList.templateItem = unlocked;
			Rows(content.itemList, unlocked, 4f);
			unlocked.itemIcon = Sprite(unlocked.gameObject);
			unlocked.itemText = Text("Name", unlocked.transform);
			content.rewardItemList = Area(List<Gfx2DListCtrlLite>("Rewards", go.transform), 0.55f, 0.5f, 0.35f, 0.2f);
			content.rewardItemList.templateItem = AmountRow(content.rewardItemList.templateItem);
			content.rewardItemList.gameObject.AddComponent<Gfx2DLayoutGroupHorizontal>();
			content.levelText = Text("Level", go.transform);
			content.newLevelText = "Level {0}";
			return content;
		}

		/// <summary>The tutorial widget's panel: the text holder, the narrator, the fade and the input it takes.</summary>
		static void TutorialWidgetParts(TutorialWidget widget)
		{
			widget.gameObject.AddComponent<TutorialInputReceiver>();
			widget.fadeLayer = Sprite(Rect<Gfx2DRect>("Fade", widget.transform).gameObject);
			widget.tutorialHolder = Rect<Gfx2DRect>("Holder", widget.transform);
			widget.textLayout = Rect<Gfx2DLayoutGroupStack>("TextLayout", widget.tutorialHolder.transform);
			widget.tutorialText = Text("Text", widget.textLayout.transform);
			widget.prefabHolder = Rect<Gfx2DRect>("PrefabHolder", widget.tutorialHolder.transform);
			widget.narratorWidget = Rect<Gfx2DRect>("Narrator", widget.transform);
			widget.narratorIcon = Sprite(widget.narratorWidget.gameObject);
			widget.defaultNarratorSprite = GameSetup.data.blankSprite;
		}
	}
}
