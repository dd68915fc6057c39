using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The progress area's steps: the quest list, xp, missions and the tutorial as the player meets them.</summary>
static class Progress
{
	public static GameData D { get { return GameSetup.data; } }

	public static string[] StoryQuests() { return QuestManager.Instance.GetActiveStoryQuests().Select(q => q.questAsset.questId).ToArray(); }

	/// <summary>What the quest window shows as collectable once it has refreshed the quests.</summary>
	public static string[] Completable()
	{
		QuestManager.Instance.RefreshQuestStatusImpl();
		return QuestManager.Instance.GetCompletableQuests().Select(q => q.questId).ToArray();
	}

	/// <summary>A minute passes while the game is closed, then the player taps the farm: 5 fruit harvested.</summary>
	public static void HarvestFarm(ParkWorld world)
	{
		BuildingInstance farm = Prod.Reopen(world, "farm", "prodsimple", Prod.Ago(61) + ",0,0");
		Ui.Tap(farm);
	}

	/// <summary>A click on the middle of the screen, which the tutorial overlay takes while it is shown.</summary>
	public static void TapTutorial() { Clicks.At(new Vector2(Screen.width / 2, Screen.height / 2)); }

	/// <summary>The player closes the level-up window once it has opened; the window's clips play out.</summary>
	public static void CloseLevelUp()
	{
		ParkWorld.Frames(30);
		Ui.Click(Ui.Window.mainPanel.panelContentWithFrameRect, "Close");
		ParkWorld.Frames(30);
	}

	public static int Stage { get { return TutorialManager.Instance.GetCurrentTutorialStage(); } }

	/// <summary>The player taps the HUD's button (by name) and its window's clips play out.</summary>
	public static T Open<T>(string button) where T : Gfx2DWindowContent
	{
		Tap(MainGameObject.Instance.hudObject.GetComponentsInChildren<CustomWidget>().First(b => b.name == button));
		ParkWorld.Frames(30);
		return Assert.IsType<T>(WindowManager.Instance.window.GetContent());
	}

	/// <summary>The share of the bar's length that its fill covers on the screen.</summary>
	public static float Filled(UIProgressBar bar) { return bar.progressFillItem.GetScreenRect().width / bar.Rect2D.GetScreenRect().width; }

	/// <summary>A click on the middle of the component's element.</summary>
	public static void Tap(Component c) { Clicks.On(c.GetComponent<Gfx2DElement>()); }

	public static QuestsWindowContent OpenQuests() { return Open<QuestsWindowContent>("QuestButton"); }

	/// <summary>The quests the window lists, each with its mark.</summary>
	public static string[] Listed(QuestsWindowContent w)
	{
		return w.questList.itemList.Select(i => ((QuestListItemData)i.data).asset.questId + ":" + ((QuestListItemData)i.data).mode).ToArray();
	}

	/// <summary>A click on the quest's row in the window's list, which shows its requirements and rewards.</summary>
	public static void Select(QuestsWindowContent w, string questId)
	{
		Clicks.On(w.questList.itemList.First(i => ((QuestListItemData)i.data).asset.questId == questId).Rect2D);
	}

	/// <summary>The requirement rows the window shows for the selected quest: each text, with a check where it shows one.</summary>
	public static string[] Rows(QuestsWindowContent w)
	{
		if (w.heroLayer.gameObject.activeSelf) return w.heroList.itemList.Select(i => ((HeroQuestListItem)i).heroCount.text + (((HeroQuestListItem)i).checkIcon.gameObject.activeSelf ? "+" : "")).ToArray();
		if (w.heroTaskLayer.gameObject.activeSelf) return w.heroTaskList.itemList.Select(i => ((HeroTaskQuestListItem)i).taskCount.text + (((HeroTaskQuestListItem)i).checkIcon.gameObject.activeSelf ? "+" : "")).ToArray();
		if (w.productLayer.gameObject.activeSelf) return w.productList.itemList.Select(i => ((ItemWithAmountListItem)i).amountText.text).ToArray();
		return w.textItemList.itemList.Select(i => ((TextListItem)i).itemText.text + (((TextListItem)i).checkIcon.gameObject.activeSelf ? "+" : "")).ToArray();
	}

	/// <summary>The farm's fruit ready to harvest (a minute passed while the game was closed).</summary>
	public static void FarmReady(ParkWorld world) { Prod.Reopen(world, "farm", "prodsimple", Prod.Ago(61) + ",0,0"); }
}

public class ProgressTests
{
	static GameData D { get { return Progress.D; } }

	// --- Quests ---

	[Fact]
	public void StartUpQuestCompletesOnceItsHarvestIsDonePaysItsRewardUnlocksTheNextQuestAndTheLineResumesFromTheSave()
	{
		using (var world = new ParkWorld())
		{
			Assert.Equal(new[] { "quest_fruit" }, Progress.StoryQuests());
			Assert.Equal(new[] { "quest_fruit" }, QuestManager.Instance.GetNewQuests().Select(q => q.questId));
			Assert.Empty(Progress.Completable());

			Progress.HarvestFarm(world);
			Assert.Equal(new[] { "quest_fruit" }, Progress.Completable());
			int coins = ParkWorld.Amount("coins");
			Progress.Tap(Progress.OpenQuests().deliverButton);

			Assert.Equal(coins + 20, ParkWorld.Amount("coins"));
			Assert.Equal(10, ParkWorld.Amount("xp"));
			Assert.Equal(new[] { "quest_road" }, Progress.StoryQuests());
			Assert.Empty(Progress.Completable());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);

			// Started again: the line goes on from the next quest, without the finished one or its reward.
			world.Restart();
			Assert.Equal(new[] { "quest_road" }, Progress.StoryQuests());
			Assert.Empty(QuestManager.Instance.GetNewQuests()); // the next quest was seen in the window it was delivered in
			Assert.Empty(Progress.Completable());
			Assert.Equal(coins + 20, ParkWorld.Amount("coins"));
		}
	}

	[Fact]
	public void QuestCountsOnlyWhatWasHarvestedAfterItStarted()
	{
		using (var world = new ParkWorld())
		{
			Progress.HarvestFarm(world);
			// The level quest (harvest 5 fruit) opens at level 1, after the first harvest.
			StorageManager.Instance.StoreProduct(D.xp, 100);
			Assert.Contains("quest_level", Progress.StoryQuests());
			Assert.Equal(new[] { "quest_fruit" }, Progress.Completable());

			Progress.HarvestFarm(world);
			Assert.Equal(new[] { "quest_fruit", "quest_level" }, Progress.Completable().OrderBy(x => x));

			// Both listed in the window: a click on the second row selects it, and its deliver pays its reward.
			QuestsWindowContent w = Progress.OpenQuests();
			Assert.Equal(new[] { "quest_fruit:completedQuest", "quest_level:completedQuest" }, Progress.Listed(w));
			Clicks.On(w.questList.itemList[1].Rect2D);
			Assert.Equal(1, w.questList.SelectedIndex);
			int gems = ParkWorld.Amount("gems");
			Progress.Tap(w.deliverButton);
			Assert.Equal(gems + 1, ParkWorld.Amount("gems"));
			Assert.Equal(new[] { "quest_fruit:completedQuest" }, Progress.Listed(w));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void QuestButtonOpensTheWindowShowingTheQuestItsGoToHarvestsAndItsDeliverPaysAndOpensTheNextQuest()
	{
		using (var world = new ParkWorld())
		{
			Progress.FarmReady(world);
			QuestsWindowContent w = Progress.OpenQuests();
			Assert.Equal(new[] { "quest_fruit:availableQuest" }, Progress.Listed(w));
			Assert.Empty(QuestManager.Instance.GetNewQuests());
			Assert.Equal("0/5", ((ItemWithAmountListItem)w.productList.itemList[0]).amountText.text);
			// Collect before the harvest: there is no deliver button to tap.
			int coins = ParkWorld.Amount("coins");
			Progress.Tap(w.deliverButton);
			Assert.False(w.deliverButton.gameObject.activeSelf);
			Assert.Equal(coins, ParkWorld.Amount("coins"));
			Assert.Equal(new[] { "quest_fruit" }, Progress.StoryQuests());

			// The go-to closes the window and taps the farm, which harvests.
			Progress.Tap(w.goToButton);
			ParkWorld.Frames(60);
			Assert.False(WindowManager.Instance.HasWindowOpened());
			Assert.Equal(5, ParkWorld.Amount("fruit"));

			w = Progress.OpenQuests();
			Assert.Equal(new[] { "quest_fruit:completedQuest" }, Progress.Listed(w));
			Assert.True(w.deliverButton.gameObject.activeInHierarchy);
			// The rewards stand side by side in their list, where their flight to the top bar starts.
			Rect[] rewards = w.rewardsList.itemList.Select(i => i.Rect2D.GetScreenRect()).ToArray();
			Assert.All(rewards, r => Assert.True(w.rewardsList.Rect2D.GetScreenRect().Contains(r.center) && r.width > 1f));
			Assert.False(rewards[0].Overlaps(rewards[1]));
			Progress.Tap(w.deliverButton);
			Assert.Equal(coins + 20, ParkWorld.Amount("coins"));
			Assert.Equal(new[] { "quest_road:availableQuest" }, Progress.Listed(w));
			Assert.Equal(new[] { "quest_road" }, Progress.StoryQuests());
			// The filter's products button lists no building quest; its buildings button (in place of products) the road quest.
			Progress.Tap(w.filterWidget.filterButtons[0]);
			Assert.Empty(Progress.Listed(w));
			Assert.True(w.questNotAvailable.gameObject.activeSelf);
			Progress.Tap(w.filterWidget.filterButtons[1]);
			Assert.Equal(new[] { "quest_road:availableQuest" }, Progress.Listed(w));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);

			world.Restart();
			Assert.Equal(coins + 20, ParkWorld.Amount("coins"));
			Assert.Equal(new[] { "quest_road:availableQuest" }, Progress.Listed(Progress.OpenQuests()));
		}
	}

	[Fact]
	public void SkippingAQuestNeedsItsGemsAndOnConfirmChargesThemOncePaysOnceAndOpensTheNextQuest()
	{
		using (var world = new ParkWorld())
		{
			// Too few gems: the skip asks nothing and changes nothing.
			StorageManager.Instance.SetAmountTo(D.gems, GameData.SkipCost - 1);
			QuestsWindowContent w = Progress.OpenQuests();
			Assert.Equal("3", w.skipAmount.text);
			Progress.Tap(w.skipButton);
			Assert.Null(Ui.Shown);
			Assert.Equal(new[] { "quest_fruit" }, Progress.StoryQuests());
			Progress.Tap(Ui.Button(w, "Close"));
			ParkWorld.Frames(30);

			StorageManager.Instance.SetAmountTo(D.gems, 10);
			int coins = ParkWorld.Amount("coins");
			w = Progress.OpenQuests();
			Progress.Tap(w.skipButton);
			ParkWorld.Frames(30);
			Ui.Click(Ui.Shown, "Yes");
			ParkWorld.Frames(30);
			Assert.Equal(10 - GameData.SkipCost, ParkWorld.Amount("gems"));
			Assert.Equal(coins + 20, ParkWorld.Amount("coins"));
			Assert.Equal(new[] { "quest_road" }, Progress.StoryQuests());
			Assert.Equal(new[] { "quest_road:availableQuest" }, Progress.Listed(w));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);

			world.Restart();
			Assert.Equal(new[] { "quest_road" }, Progress.StoryQuests());
			Assert.Equal(10 - GameData.SkipCost, ParkWorld.Amount("gems"));
			Assert.Equal(coins + 20, ParkWorld.Amount("coins"));
		}
	}

	[Fact]
	public void AchievementLevelIsReachedByHarvestingOfferedOnceCollectedForItsRewardAndKept()
	{
		using (var world = new ParkWorld())
		{
			QuestManager.AchievementData harvester = QuestManager.Instance.Achievements.Single();
			Progress.Completable();
			Assert.Empty(QuestManager.Instance.GetAvailableAchievements());

			Progress.HarvestFarm(world);
			Progress.Completable();
			Progress.Completable();
			Assert.Equal(new[] { "harvester" }, QuestManager.Instance.GetAvailableAchievements().Select(a => a.questId));
			// No screen lists achievements: the collect is the manager's own call.
			int coins = ParkWorld.Amount("coins");
			harvester = QuestManager.Instance.Achievements.Single();
			QuestManager.Instance.OnCollectAchievement(harvester);
			Assert.Equal(coins + 5, ParkWorld.Amount("coins"));
			Assert.Equal(1, harvester.level);
			Progress.Completable();
			Assert.Empty(QuestManager.Instance.GetAvailableAchievements());

			world.Restart();
			Assert.Equal(1, QuestManager.Instance.Achievements.Single().level);
			Assert.Equal(coins + 5, ParkWorld.Amount("coins"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void EventsButtonOpensTheEventsWhoseStartRunsTheTimedQuestOnceAndItsViewListsItForDelivery()
	{
		using (var world = new ParkWorld())
		{
			Progress.FarmReady(world);
			EventWindowContent events = Progress.Open<EventWindowContent>("EventsButton");
			var row = (EventListItem)events.questList.itemList.Single();
			Assert.Equal(("fair", "Available"), (row.questTitle.text, row.status.text));
			Clicks.At(events.questList.Rect2D.GetScreenRect().max - new Vector2(40f, 40f)); // the first row's start, at the list's top right
			Assert.Equal("Active", row.status.text);
			Assert.True(QuestManager.Instance.eventVehicleController.eventVehicles[0].activeSelf);
			double end = QuestManager.Instance.GetEndTimestamp("fair");
			// Started again: the running event is left as it is.
			Progress.Tap(row.startButton);
			Assert.Equal(end, QuestManager.Instance.GetEndTimestamp("fair"));
			Assert.Single(Progress.StoryQuests(), "fair");

			Progress.Tap(Ui.Button(events, "View"));
			ParkWorld.Frames(30);
			var quests = Assert.IsType<QuestsWindowContent>(Ui.Window.GetContent());
			Assert.Equal(new[] { "fair:availableQuest" }, Progress.Listed(quests));
			Assert.False(quests.deliverButton.gameObject.activeSelf);
			WindowManager.Instance.CloseAllWindows();
			Ui.Clips();
			// The quest button lists the general quests again, not the event's.
			Assert.Equal(new[] { "quest_fruit:availableQuest" }, Progress.Listed(Progress.OpenQuests()));
			WindowManager.Instance.CloseAllWindows();
			Ui.Clips();

			Ui.Tap(Prod.Building("farm"));
			events = Progress.Open<EventWindowContent>("EventsButton");
			Progress.Tap(Ui.Button(events, "View"));
			ParkWorld.Frames(30);
			quests = Assert.IsType<QuestsWindowContent>(Ui.Window.GetContent());
			int gems = ParkWorld.Amount("gems");
			Progress.Tap(quests.deliverButton);
			Assert.Equal(gems + 4, ParkWorld.Amount("gems"));
			Assert.DoesNotContain("fair", Progress.StoryQuests());
			Assert.True(QuestManager.Instance.eventVehicleController.eventVehicles[0].activeSelf); // the event goes on

			// The fair's next quest (of the event kind) counts the harvests from its start: its line reads 0 / 1.
			Assert.Equal(new[] { "fair_harvest:availableQuest" }, Progress.Listed(quests));
			var line = (TextListItem)quests.textItemList.itemList.Single();
			Assert.Equal(("Harvests: 0 / 1", false), (line.itemText.text, line.checkIcon.gameObject.activeSelf));
			Assert.False(quests.deliverButton.gameObject.activeSelf);
			Progress.FarmReady(world);
			Assert.Equal("Active", ((EventListItem)Progress.Open<EventWindowContent>("EventsButton").questList.itemList.Single()).status.text);
			WindowManager.Instance.CloseAllWindows();
			Ui.Clips();
			Ui.Tap(Prod.Building("farm"));
			Progress.Tap(Ui.Button(Progress.Open<EventWindowContent>("EventsButton"), "View"));
			ParkWorld.Frames(30);
			quests = Assert.IsType<QuestsWindowContent>(Ui.Window.GetContent());
			line = (TextListItem)quests.textItemList.itemList.Single();
			Assert.Equal(("Harvests: 1 / 1", true), (line.itemText.text, line.checkIcon.gameObject.activeSelf));
			int coins = ParkWorld.Amount("coins");
			Progress.Tap(quests.deliverButton);
			Assert.Equal(coins + 25, ParkWorld.Amount("coins"));
			Assert.Empty(Progress.Listed(quests));
			Progress.Tap(quests.deliverButton);
			Assert.Equal(coins + 25, ParkWorld.Amount("coins"));
			Assert.False(QuestManager.Instance.eventVehicleController.eventVehicles[0].activeSelf); // the event is over
			Assert.Equal(0, ParkWorld.ExceptionsLogged);

			world.Restart();
			row = (EventListItem)Progress.Open<EventWindowContent>("EventsButton").questList.itemList.Single();
			Assert.Equal("Complete", row.status.text);
			Assert.Equal(gems + 4, ParkWorld.Amount("gems"));
			Assert.Equal(coins + 25, ParkWorld.Amount("coins"));
		}
	}

	[Fact]
	public void GalagaQuestOpensAtLevelTwoCountsRealRoundsAndNeedsARoundWithAStar()
	{
		using (var world = new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(D.xp, 300);
			Progress.CloseLevelUp();
			Progress.CloseLevelUp();
			Assert.Contains("quest_galaga", Progress.StoryQuests());

			// A round lost without a point: played, but no star.
			MinigameGalagaManager game = Galaga.LoseTheOnlyShip();
			MinigameGalagaManager.UI ui = Galaga.Hud(game);
			Galaga.FramesUntil(() => ui.scoreWindowCollect.activeInHierarchy, 150);
			Ui.Click(ui.scoreWindow, "Collect");
			ParkWorld.Frames(10);
			Assert.Empty(Progress.Completable());

			// Another round: a bug shot (a star), then the ship lost.
			Ui.Click(ui.newGameWindow, "NewGame");
			Galaga.FramesUntil(() => !game.IsInvincible() && Galaga.Flying(game).Length > 1);
			Galaga.Flying(game)[0].Hit();
			Galaga.Trigger(game.playerShip, Galaga.Flying(game)[0]);
			Galaga.FramesUntil(() => ui.scoreWindowCollect.activeInHierarchy, 150);
			Ui.Click(ui.scoreWindow, "Collect");
			ParkWorld.Frames(10);
			Ui.Click(ui.newGameWindow, "Close");
			ParkWorld.Frames(10);

			QuestsWindowContent w = Progress.OpenQuests();
			Assert.Contains("quest_galaga:completedQuest", Progress.Listed(w));
			Assert.Equal(new[] { "galaga 2/1", "galaga 1/1" }, Ui.Rows(w.minigameList.itemList));
			int gems = ParkWorld.Amount("gems");
			Progress.Tap(w.deliverButton);
			Assert.Equal(gems + 2, ParkWorld.Amount("gems"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);

			world.Restart();
			Assert.DoesNotContain("quest_galaga", Progress.StoryQuests());
			Assert.Equal(gems + 2, ParkWorld.Amount("gems"));
		}
	}

	[Fact]
	public void LevelTwoOpensTheParksMultiQuestAndItsHireTaskTruckAndOrderQuestsWhichCountByPlayAndEachDeliverPaysOnce()
	{
		using (var world = new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(D.xp, 300);
			Progress.CloseLevelUp();
			Progress.CloseLevelUp();
			string[] kinds = { "quest_hire", "quest_patrol", "quest_truck", "quest_orders" };
			QuestsWindowContent w = Progress.OpenQuests();
			Assert.Subset(Progress.Listed(w).ToHashSet(), kinds.Concat(new[] { "quest_park" }).Select(q => q + ":newQuest").ToHashSet());
			foreach (string quest in kinds)
			{
				Progress.Select(w, quest);
				Assert.Equal(new[] { "0/1" }, Progress.Rows(w));
				Assert.False(w.deliverButton.gameObject.activeSelf);
			}
			Progress.Select(w, "quest_park");
			Assert.Equal(kinds, Progress.Rows(w));
			Progress.Tap(Ui.Button(w, "Close"));
			ParkWorld.Frames(30);

			// The workshop's first order given its bread (the workshop away from the road, where the guests with orders walk), the
			// ranger hired and sent on a patrol, the truck bought at the depot.
			Prod.Place(D.workshop, 5, 6);
			ParkWorld.Frames(30);
			var hud = Prod.OpenHud<WorkshopHud>(Prod.Building("workshop"));
			Prod.Storage.StoreProduct(D.bread, 2);
			Clicks.On(Ui.Button(((WorkshopOrderListItem)hud.orderList.itemList[0]).requiredProductsList.itemList[0], "Tap").Rect2D);
			Clicks.On(Ui.Button(hud.buyPopup, "Give").Rect2D);
			Clicks.At(new Vector2(5, 5));
			BuildingInstance depot = ParkWorld.Place(D.depot, -1, 2);
			ParkWorld.Frames(30);
			Ui.Click(Prod.OpenHud<SuppliesHud>(depot), "Buy");
			Prod.Answer("Yes");
			Clicks.At(new Vector2(5, 5));
			Characters.Lodge();
			Characters.OpenTasks();
			Characters.Press(Characters.Row("patrol").startButton);
			Characters.Ranger.busyTimeStamp -= D.patrol.duration + 0.1;
			ParkWorld.Frames(2);
			Characters.Press(Characters.Row("patrol").collectButton);
			WindowManager.Instance.CloseAllWindows();
			Ui.Clips();

			w = Progress.OpenQuests();
			Assert.Subset(Progress.Listed(w).ToHashSet(), kinds.Select(q => q + ":completedQuest").ToHashSet());
			Progress.Select(w, "quest_park");
			Assert.Equal(kinds, Progress.Rows(w)); // its quests done, none delivered yet
			Assert.False(w.deliverButton.gameObject.activeSelf);
			int coins = ParkWorld.Amount("coins"), gems = ParkWorld.Amount("gems");
			foreach (string quest in kinds)
			{
				Progress.Select(w, quest);
				Assert.Equal(new[] { quest == "quest_orders" || quest == "quest_truck" ? "1/1" : "1/1+" }, Progress.Rows(w));
				Progress.Tap(w.deliverButton);
				Assert.DoesNotContain(quest, Progress.StoryQuests());
			}
			Assert.Equal((coins + 10 + 15, gems + 1 + 2), (ParkWorld.Amount("coins"), ParkWorld.Amount("gems")));
			Progress.Select(w, "quest_park");
			Assert.Equal(kinds.Select(q => q + "+"), Progress.Rows(w));
			Progress.Tap(w.deliverButton);
			Assert.Equal(gems + 1 + 2 + 5, ParkWorld.Amount("gems"));
			Progress.Tap(w.deliverButton);
			Assert.Equal((coins + 10 + 15, gems + 1 + 2 + 5), (ParkWorld.Amount("coins"), ParkWorld.Amount("gems")));
			Assert.Equal(new[] { "quest_fruit", "quest_galaga", "quest_level" }, Progress.Listed(w).Select(q => q.Split(':')[0]).OrderBy(q => q)); // the story quests
			Assert.Equal(0, ParkWorld.ExceptionsLogged);

			world.Restart();
			Assert.Equal(new[] { "quest_fruit", "quest_galaga", "quest_level" }, Progress.StoryQuests().OrderBy(q => q));
			Assert.Equal((coins + 10 + 15, gems + 1 + 2 + 5), (ParkWorld.Amount("coins"), ParkWorld.Amount("gems")));
		}
	}

	// --- XP and levels ---

	[Fact]
	public void XpReachingTheNextLevelRaisesTheLevelPaysItsRewardUnlocksItsBuildingAndOpensItsQuest()
	{
		using (var world = new ParkWorld())
		{
			int coins = ParkWorld.Amount("coins");
			StorageManager.Instance.StoreProduct(D.xp, 99);
			Assert.Equal(0, GameplayManager.Instance.player.CurrentLevel);
			Assert.False(WindowManager.Instance.HasWindowOpened());

			StorageManager.Instance.StoreProduct(D.xp, 1);
			ParkWorld.Frames(2);
			Assert.Equal(1, GameplayManager.Instance.player.CurrentLevel);
			Assert.True(WindowManager.Instance.HasWindowOpened());
			var up = (LevelUpWindowContent)Ui.Window.GetContent();
			Assert.Equal(new[] { "fountain" }, up.itemList.itemList.Select(i => ((LevelUpListItem)i).itemText.text));
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));
			Assert.Equal(new[] { D.fountain }, UnlockedManager.Instance.unlockedBuildings);
			Assert.Equal(new[] { "quest_fruit", "quest_level" }, Progress.StoryQuests());
			Assert.Equal(new[] { "levelup" }, NotificationManager.Instance.activeNotifications.Keys);

			world.Restart();
			Assert.Equal(1, GameplayManager.Instance.player.CurrentLevel);
			Assert.Equal(new[] { D.fountain }, UnlockedManager.Instance.unlockedBuildings);
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void XpForTwoLevelsAtOnceShowsEachLevelInTurnAndPaysBothLevelsRewards()
	{
		using (new ParkWorld())
		{
			int coins = ParkWorld.Amount("coins"), gems = ParkWorld.Amount("gems");
			StorageManager.Instance.StoreProduct(D.xp, 300);
			ParkWorld.Frames(2);
			Assert.Equal(1, GameplayManager.Instance.player.CurrentLevel);
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));
			Assert.Equal(gems, ParkWorld.Amount("gems"));

			Progress.CloseLevelUp();
			Assert.Equal(2, GameplayManager.Instance.player.CurrentLevel);
			Assert.True(WindowManager.Instance.HasWindowOpened());
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));
			Assert.Equal(gems + 5, ParkWorld.Amount("gems"));
		}
	}

	[Fact]
	public void LevelUpNoticeDismissedStaysAwayForItsCooldown()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(D.xp, 100);
			NotificationManager.Instance.DeleteNotification(NotificationManager.NotificationType.LevelUp, "levelup");
			Assert.Empty(NotificationManager.Instance.activeNotifications);
			StorageManager.Instance.StoreProduct(D.xp, 200);
			Progress.CloseLevelUp();
			Assert.Equal(2, GameplayManager.Instance.player.CurrentLevel);
			Assert.Empty(NotificationManager.Instance.activeNotifications);
		}
	}

	[Fact]
	public void LevelUpWindowOpenedAgainShowsTheLevelsRewardsWithoutPayingThemAgain()
	{
		using (var world = new ParkWorld())
		{
			int coins = ParkWorld.Amount("coins");
			StorageManager.Instance.StoreProduct(D.xp, 100);
			Progress.CloseLevelUp();
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));

			// What the level-up notice's go-to does: the window again, its rewards listed and not paid.
			WindowManager.Instance.OpenWindow(GameData.LevelUpWindowId);
			Progress.CloseLevelUp();
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));

			world.Restart();
			WindowManager.Instance.OpenWindow(GameData.LevelUpWindowId);
			ParkWorld.Frames(30);
			Assert.Single(((LevelUpWindowContent)Ui.Window.GetContent()).rewardItemList.itemList);
			Assert.Equal(coins + 50, ParkWorld.Amount("coins"));
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void PlayerPlateShowsLevelAndXpAndOpensTheParkInfoWhoseNameTapRenamesThePark()
	{
		using (var world = new ParkWorld())
		{
			PlayerNamePlate plate = Hud.Main.GetComponentInChildren<PlayerNamePlate>();
			Assert.Equal("0", plate.playerLevel.text);
			Assert.Equal(0f, Progress.Filled(plate.xpProgressBar));

			// A delivered quest's 10 XP moves the bar.
			Progress.HarvestFarm(world);
			plate = Hud.Main.GetComponentInChildren<PlayerNamePlate>();
			QuestsWindowContent w = Progress.OpenQuests();
			Progress.Tap(w.deliverButton);
			Assert.Equal(0.1f, Progress.Filled(plate.xpProgressBar), 3); // 10 of level 0's 100
			Progress.Tap(Ui.Button(w, "Close"));
			ParkWorld.Frames(30);

			// The plate's tap opens the panel: level, bar and the fountain that level 1 unlocks; the HUD and currencies go.
			Progress.Tap(plate);
			ParkInfo info = Hud.Main.GetComponentInChildren<ParkInfo>();
			Assert.True(info.rewardList.gameObject.activeInHierarchy);
			Assert.Equal("0", info.curretLevel.text);
			Assert.Equal(0.1f, Progress.Filled(info.currentXPProgress), 3);
			Assert.Equal(new[] { D.blankSprite }, info.rewardList.itemList.Select(i => ((GfxMeshSpriteListItem)i).itemIcon.GetSprite()));
			Assert.IsType<MainHudState_Hidden>(Hud.Main.currentState);
			Assert.False(MainGameObject.Instance.topBar.coinsItem.GetScreenRect().Overlaps(new Rect(0, 0, Screen.width, Screen.height)));
			Hud.Press("Storage");
			ParkWorld.Frames(30);
			Assert.Null(Ui.Window.GetContent());

			// A tap on the name opens the keyboard; the text done names the park, a cancelled one changes nothing.
			Progress.Tap(info.parkNameTxt);
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.opened;
			Assert.Equal(20, keyboard.characterLimit);
			keyboard.Type("Sunny Park");
			keyboard.Done();
			ParkWorld.Frames(2);
			Assert.Equal("Sunny Park", info.parkNameTxt.text);
			Progress.Tap(info.parkNameTxt);
			Assert.Equal("Sunny Park", TouchScreenKeyboard.opened.text);
			TouchScreenKeyboard.opened.Type("Rainy Park");
			TouchScreenKeyboard.opened.Cancel();
			ParkWorld.Frames(2);
			Assert.Equal("Sunny Park", info.parkNameTxt.text);
			Assert.Equal("Sunny Park", GameplayManager.Instance.player.parkName);

			// The close button brings the HUD and the currencies back.
			Ui.Click(info, "Close");
			ParkWorld.Frames(2);
			Assert.IsType<MainHudState_Default>(Hud.Main.currentState);
			Assert.True(MainGameObject.Instance.topBar.coinsItem.GetScreenRect().Overlaps(new Rect(0, 0, Screen.width, Screen.height)));
			Assert.False(WindowManager.Instance.HasWindowOpened());

			StorageManager.Instance.StoreProduct(D.xp, 90);
			ParkWorld.Frames(1);
			Assert.Equal("1", plate.playerLevel.text);
			Assert.Equal(0f, Progress.Filled(plate.xpProgressBar)); // level 1's start
			Progress.CloseLevelUp();
			world.Restart();
			Assert.Equal("1", Hud.Main.GetComponentInChildren<PlayerNamePlate>().playerLevel.text);
			Progress.Tap(Hud.Main.GetComponentInChildren<PlayerNamePlate>());
			Assert.Equal("Sunny Park", Hud.Main.GetComponentInChildren<ParkInfo>().parkNameTxt.text);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	// --- Missions ---

	[Fact]
	public void MissionsAreGeneratedForThePlayersLevelAndKeptAcrossARestart()
	{
		using (var world = new ParkWorld())
		{
			var missions = MissionManager.Instance.GetMissionList();
			Assert.Equal(new[] { "scout" }, missions.Select(m => m.asset.id));
			Assert.Equal(MissionStatusEnum.available, missions[0].status);
			int id = missions[0].id;

			world.Restart();
			missions = MissionManager.Instance.GetMissionList();
			Assert.Equal(new[] { "scout" }, missions.Select(m => m.asset.id));
			Assert.Equal(id, missions[0].id);
			Assert.True(MissionManager.Instance.GetRefreshDuration() > 0);
		}
	}

	[Fact]
	public void ForcedMissionRefreshCostsItsPriceAndDealsNewMissions()
	{
		using (new ParkWorld())
		{
			int first = MissionManager.Instance.GetMissionList()[0].id;
			StorageManager.Instance.StoreProduct(D.xp, 100);
			int gems = ParkWorld.Amount("gems");
			MissionManager.Instance.ForceRefresh();
			var missions = MissionManager.Instance.GetMissionList();
			Assert.Equal(gems - 1, ParkWorld.Amount("gems"));
			Assert.Equal(new[] { "expert", "scout" }, missions.Select(m => m.asset.id).OrderBy(x => x));
			Assert.DoesNotContain(first, missions.Select(m => m.id));
		}
	}

	// --- Tutorial ---

	[Fact]
	public void NewPlayerTapsThroughTheStoryboardThenTheTutorialWhichResumesAtTheSavedPageAndPlacesItsStandOnlyOnThePlotThenAKitchenOnItsPlot()
	{
		GameData.withTutorial = true;
		try
		{
			using (var world = new ParkWorld())
			{
				Storyboard story = MainGameObject.Instance.storyboard;
				Assert.Equal(0, story.CurrentIdx);
				ParkWorld.Frames(120);
				Assert.Equal(GameData.StoryboardMusic, AudioManager.Instance.currentMusicCategId);
				Assert.False(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf);
				// A tap moves on (also one where the HUD's Build button stands under the story), back goes back, skip ends the
				// story before its last scene.
				Hud.Press("Build");
				Assert.Equal(1, story.CurrentIdx);
				Assert.IsType<MainHudState_Default>(Hud.Main.currentState);
				Ui.Click(story, "Back");
				Assert.Equal(0, story.CurrentIdx);
				Ui.Click(story, "Tap");
				Ui.Click(story, "Skip");
				Assert.False(story.gameObject.activeSelf);
				ParkWorld.Frames(120);
				Assert.Equal(GameData.MapMusic, AudioManager.Instance.currentMusicCategId);
				Assert.True(TutorialManager.HasActiveTutorial());
				Assert.True(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf);
				Assert.Equal(0, Progress.Stage);
				// The page's text shows in its box on the screen.
				Gfx2DMesh_Text text = MainGameObject.Instance.tutorialWidget.GetComponent<TutorialWidget>().tutorialText;
				Rect box = text.Rect2D.GetScreenRect();
				Assert.Equal("page 0", text.text);
				Assert.True(box.width > 100f && new Rect(0f, 0f, Screen.width, Screen.height).Contains(box.min) && new Rect(0f, 0f, Screen.width, Screen.height).Contains(box.max), "the page's text box is " + box);
				Progress.TapTutorial();
				Progress.TapTutorial();
				Assert.Equal(2, Progress.Stage);

				// Started again: the storyboard was seen, the tutorial resumes at its save point.
				world.Restart();
				Assert.False(MainGameObject.Instance.storyboard.gameObject.activeSelf);
				ParkWorld.Frames(120);
				Assert.Equal(1, Progress.Stage);
				Progress.TapTutorial();
				Progress.TapTutorial();
				Assert.Equal(3, Progress.Stage);
				Assert.False(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf);

				// The stand dragged out of the build list onto grass or moved onto a later step's plot cannot be accepted; moved
				// onto the step's plot, the page comes back and its accept button builds it.
				int coins = Builder.Coins;
				BuildingInstance stand = Builder.Drop(D.tutorialStand, 0, 6);
				Assert.Same(D.tutorialStand, stand.buildingAsset);
				Builder.Press("accept");
				Assert.Same(stand, Builder.Buildings.m_tempBuilding);
				Builder.Move(0, 6, 6, 0);
				Builder.Press("accept");
				Assert.Same(stand, Builder.Buildings.m_tempBuilding);
				Assert.False(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf);
				Builder.Move(6, 0, 6, 5);
				ParkWorld.Frames(2);
				Assert.True(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf);
				Builder.Press("accept");
				Assert.Equal(coins - GameData.StandCost, Builder.Coins);
				Assert.False(stand.IsBuilding());
				Assert.Equal(4, Progress.Stage);
				Progress.TapTutorial();

				// The stand's own tutorial follows: a tap on the grass beside it does not move it on, a tap on
				// the stand (which took the plot's cells) ends it.
				ParkWorld.Frames(30);
				Assert.True(TutorialManager.HasActiveTutorial());
				Assert.Equal(0, Progress.Stage);
				Clicks.OnWorld(Builder.Map.LocalToWorld(new Vector2(0.5f, 2.5f)));
				Assert.True(TutorialManager.HasActiveTutorial());
				Clicks.OnWorld(Builder.Map.LocalToWorld(new Vector2(1.5f, 2.5f)));
				Assert.False(TutorialManager.HasActiveTutorial());
				Assert.Same(stand, Builder.Buildings.GetBuildingAtCanvasPos(Builder.CellPoint(7, 6)));
				Assert.False(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf);

				world.Restart();
				ParkWorld.Frames(120);
				Assert.False(TutorialManager.HasActiveTutorial());
				Assert.Equal(new Vector3(1, 0, 2), Builder.Buildings.buildingList.Single(b => b.buildingAsset == D.tutorialStand).transform.localPosition);
				Assert.Same(Builder.Buildings.buildingList.Single(b => b.buildingAsset == D.tutorialStand), Builder.Buildings.GetBuildingAtCanvasPos(Builder.CellPoint(6, 5)));

				// The kitchen dragged out of the build list onto grass cannot be accepted; moved onto its plot, it is.
				BuildingInstance kitchen = Builder.Drop(D.kitchen, 0, 6);
				Assert.Same(D.kitchen, kitchen.buildingAsset);
				Builder.Press("accept");
				Assert.Same(kitchen, Builder.Buildings.m_tempBuilding);
				Builder.Move(0, 6, 6, 1);
				Assert.True(Builder.Press("accept"));
				Assert.True(Builder.Buildings.m_tempBuilding == null);
				Assert.Same(kitchen, BuildingInstance.GetBuildingAtCoord(6, 1).GetComponent<BuildingInstance>());
				Assert.Equal(0, ParkWorld.ExceptionsLogged);
			}
		}
		finally { GameData.withTutorial = false; }
	}

	[Fact]
	public void NewPlayerStartedAgainOnceTheStandIsBuiltResumesAfterItsPlacementAndATapEndsTheTutorial()
	{
		GameData.withTutorial = true;
		try
		{
			using (var world = new ParkWorld())
			{
				ParkWorld.Frames(120);
				Ui.Click(MainGameObject.Instance.storyboard, "Skip");
				ParkWorld.Frames(120);
				for (int i = 0; i < 3; i++) Progress.TapTutorial();
				Builder.Drop(D.tutorialStand, 6, 5);
				Builder.Press("accept");
				Assert.Equal(4, Progress.Stage);

				// Started again before the last page's tap: the stand stands, so the tutorial does not ask for it again.
				world.Restart();
				ParkWorld.Frames(120);
				Assert.Equal(4, Progress.Stage);
				Progress.TapTutorial();
				Assert.False(TutorialManager.HasActiveTutorial());
				Assert.Equal(0, ParkWorld.ExceptionsLogged);
			}
		}
		finally { GameData.withTutorial = false; }
	}

	[Fact]
	public void WithTheTutorialALevelUpLaunchesTheWorkshopsUnlockTutorialOnceAndAWorkingRideLaunchesItsOwnOnce()
	{
		GameData.withTutorial = true;
		try
		{
			using (new ParkWorld())
			{
				System.Func<TutorialAsset, int> launched = a => Object.FindObjectsOfType<TutorialItem>().Count(t => t.tutorialAsset == a);
				// The ride works once built: its tutorial is launched on its first update and not on the next ones.
				ParkWorld.Place(D.ride, 5, 5);
				ParkWorld.Frames(5);
				Assert.Equal(1, launched(D.rideTutorial));

				ParkWorld.Place(D.workshop, 1, 0);
				Assert.Equal(0, launched(D.workshopTutorial));
				StorageManager.Instance.StoreProduct(D.xp, 100);
				Progress.CloseLevelUp();
				Assert.Equal(1, launched(D.workshopTutorial));
				Assert.Contains(TutorialManager.Instance.tutorialList, t => t.id == D.workshopTutorial.id.Value);
				StorageManager.Instance.StoreProduct(D.xp, 200);
				Progress.CloseLevelUp();
				Assert.Equal(2, GameplayManager.Instance.player.CurrentLevel);
				Assert.Equal(1, launched(D.workshopTutorial));
				Assert.Equal(0, ParkWorld.ExceptionsLogged);
			}
		}
		finally { GameData.withTutorial = false; }
	}
}
