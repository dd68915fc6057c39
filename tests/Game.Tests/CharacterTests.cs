using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The player's steps with heroes and animals: building the lodge or the meadow, tapping the hero, the hero tasks window's buttons.</summary>
static class Characters
{
	static GameData D { get { return GameSetup.data; } }

	/// <summary>The ranger's lodge east of the road's north end (cell row 5, column 4).</summary>
	public static BuildingInstance Lodge() { return ParkWorld.Place(D.lodge, 0, 1); }

	public static HeroActor Ranger { get { return CharacterManager.Instance.GetHero("ranger"); } }

	/// <summary>Taps the hero's body and lets the hero tasks window open; its rows.</summary>
	public static HeroTaskListItem[] OpenTasks()
	{
		ParkWorld.Frames(30); // the camera settles after a building is placed
		// Half a unit up, so the tap lands on his body rather than at his feet.
		Clicks.OnWorld(Ranger.transform.position + Vector3.up * 0.5f);
		ParkWorld.Frames(30);
		// Fails the test if any other window opened instead.
		return Assert.IsType<HeroTasksWindowContent>(WindowManager.Instance.window.GetContent()).taskList.itemList.Cast<HeroTaskListItem>().ToArray();
	}

	public static HeroTaskListItem Row(string taskId)
	{
		// Throws when no row carries the id.
		return ((HeroTasksWindowContent)WindowManager.Instance.window.GetContent()).taskList.itemList.Cast<HeroTaskListItem>().First(r => r.taskAsset.id == taskId);
	}

	public static void Press(Gfx2DRect button) { Clicks.On(button); }

	/// <summary>The meadow north-east of the road (cells rows 6-7, columns 4-5).</summary>
	public static BuildingInstance Meadow() { return ParkWorld.Place(D.meadow, 0, 2); }

	public static AnimalActor[] Animals { get { return CharacterManager.Instance.animalActorsList.Cast<AnimalActor>().ToArray(); } }
}

public class CharacterTests
{
	static GameData D { get { return GameSetup.data; } }

	// --- Heroes ---

	[Fact]
	public void BuildingTheLodgeUnlocksItsHeroOnTheRoadBesideIt()
	{
		using (new ParkWorld())
		{
			Assert.False(CharacterManager.Instance.IsHeroUnlocked(D.ranger));
			int coins = ParkWorld.Amount("coins");
			BuildingInstance lodge = Characters.Lodge();
			HeroActor ranger = Characters.Ranger;
			Assert.NotNull(ranger);
			// The hero in the park is an instance of his own, not the asset.
			Assert.NotSame(D.ranger, ranger);
			Assert.True(CharacterManager.Instance.IsHeroUnlocked(D.ranger));
			Assert.Equal(HeroActor.HeroStatusEnum.available, ranger.heroStatus);
			Assert.Same(lodge, ranger.parentBuilding);
			Assert.Empty(CharacterManager.Instance.lockedHeroList);
			// The lodge costs 10 coins.
			Assert.Equal(coins - 10, ParkWorld.Amount("coins"));
			// The ranger starts with 5 energy.
			Assert.Equal(5, ranger.inventory.GetAmount(D.energy));
			// Put on the road cell west of the lodge (centre -0.5, 1.5), which he may have started to leave.
			Vector3 at = ranger.transform.localPosition;
			// He may already be walking, so any point within 0.25 of the cell centre passes.
			Assert.InRange(Vector2.Distance(new Vector2(at.x, at.z), new Vector2(-0.5f, 1.5f)), 0f, 0.25f);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void UnlockedHeroStrollsTheRoadsAndShowsHisTaskPlate()
	{
		using (new ParkWorld())
		{
			Characters.Lodge();
			HeroActor ranger = Characters.Ranger;
			Assert.Same(ranger, ranger.plate.actor);
			Assert.True(ranger.plate.gameObject.activeSelf);
			var zs = new System.Collections.Generic.HashSet<int>();
			// 1200 frames give him time to stroll.
			for (int i = 0; i < 1200; i++)
			{
				ParkWorld.Frames(1);
				Vector3 at = ranger.transform.localPosition;
				// x stays at -0.5, so he never leaves the road's column.
				Assert.Equal(-0.5f, at.x, 1);
				Assert.InRange(at.z, -2f, 2f);
				// Whole cells passed: z 1.5 gives 1 and z 0.7 gives 0. More than one cell means he
				// walked.
				zs.Add(Mathf.FloorToInt(at.z));
			}
			Assert.True(zs.Count > 1, "the ranger never left his road cell");
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void TappingTheHeroOpensHisTasksAndAStartedTaskFinishesAfterItsTimeAndCollectingStoresItsRewardsAndDrop()
	{
		using (new ParkWorld())
		{
			Characters.Lodge();
			HeroActor ranger = Characters.Ranger;
			int coins = ParkWorld.Amount("coins"), fruit = ParkWorld.Amount("fruit");
			HeroTaskListItem[] rows = Characters.OpenTasks();
			Assert.Equal(new[] { "patrol", "expedition", "rescue" }, rows.Select(r => r.taskAsset.id));
			var tasks = ((HeroTasksWindowContent)Ui.Window.GetContent()).taskList;
			// Ten points in from the row's left edge, so the tap selects the row without pressing
			// its button.
			Clicks.At(new Vector2(rows[1].Rect2D.GetScreenRect().xMin + 10, rows[1].Rect2D.GetScreenRect().center.y)); // a tap on the row, left of its button
			Assert.Equal(1, tasks.SelectedIndex);
			var heroRow = Assert.IsType<HeroListItem>(Assert.Single(((HeroTasksWindowContent)Ui.Window.GetContent()).heroesList.itemList));
			Assert.Same(ranger.icon, heroRow.characterIcon.GetSprite()); // the roster's row shows him
			Assert.True(heroRow.Rect2D.GetScreenRect().height > 32);
			Assert.True(rows[0].startButton.gameObject.activeSelf);
			Assert.False(rows[0].taskLocked.activeSelf);
			Assert.True(rows[2].taskLocked.activeSelf);
			Assert.Equal("Unlocks at Hero level 1", rows[2].taskLockedLevelUnlock.text);
			// He holds 5 energy and the patrol asks for 2.
			Assert.Equal("5/2", Assert.IsType<ItemWithAmountListItem>(Assert.Single(rows[0].costList.itemList)).amountText.text); // energy held / asked
			Characters.Press(Characters.Row("patrol").startButton);
			Assert.Equal(HeroActor.HeroStatusEnum.task, ranger.heroStatus);
			Assert.Same(D.patrol, ranger.currentTask);
			// Starting the patrol takes its 2 energy: 5 - 2 = 3.
			Assert.Equal(3, ranger.inventory.GetAmount(D.energy));
			Gfx2DMesh_Sprite busy = ((HeroTasksWindowContent)Ui.Window.GetContent()).statusSprite;
			Assert.True(busy.gameObject.activeSelf && busy.GetSprite() != null); // the hero panel marks him busy
			// The drop is rolled when the task starts. It is kept here to check the fruit gained
			// on collecting.
			Assert.InRange(ranger.randomDropAmount, 2, 3);
			int drop = ranger.randomDropAmount;
			Assert.False(Characters.Row("patrol").collectButton.gameObject.activeSelf);

			// Moving the start time back past the patrol's duration makes the task due without
			// waiting for it.
			ranger.busyTimeStamp -= D.patrol.duration + 0.1; // the patrol's time passes
			ParkWorld.Frames(2);
			Assert.True(ranger.IsTaskDone());
			Assert.True(MainGameObject.Instance.hudObject.IsHeroStarVisible());
			Assert.True(Characters.Row("patrol").collectButton.gameObject.activeSelf);
			// The rewards fly off from their rows, which stand side by side in the task's reward list.
			Gfx2DListCtrlLite rewards = Characters.Row("patrol").rewardList;
			// Three rewards, each with its own centre inside the list's rect. Stacked rows would
			// share a centre and count as one.
			Assert.Equal(3, rewards.itemList.Select(r => r.Rect2D.GetScreenRect().center).Where(c => rewards.Rect2D.GetScreenRect().Contains(c)).Distinct().Count());
			Characters.Press(Characters.Row("patrol").collectButton);
			// The patrol pays 15 coins and the dropped fruit. Its 10 xp lift him to level 1, which
			// unlocks the rescue.
			Assert.Equal(coins + 15, ParkWorld.Amount("coins"));
			Assert.Equal(fruit + drop, ParkWorld.Amount("fruit"));
			Assert.Equal(10, ranger.inventory.GetAmount(D.heroXp));
			Assert.Equal(1, CharacterManager.Instance.GetHeroLevel(ranger));
			Assert.Equal(HeroActor.HeroStatusEnum.available, ranger.heroStatus);
			Assert.Null(ranger.currentTask);
			Assert.False(Characters.Row("rescue").taskLocked.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void SpeedingUpATaskIsConfirmedPaidInGemsAndFinishesIt()
	{
		using (new ParkWorld())
		{
			Characters.Lodge();
			HeroActor ranger = Characters.Ranger;
			Characters.OpenTasks();
			Characters.Press(Characters.Row("expedition").startButton);
			int gems = ParkWorld.Amount("gems");
			// The speed-up asks for confirmation first, so the task is still running until "Yes".
			Characters.Press(Characters.Row("expedition").speedUpButton);
			Assert.False(ranger.IsTaskDone());
			Ui.Click(Ui.Shown, "Yes");
			// Speeding up this task costs 5 gems.
			Assert.Equal(gems - 5, ParkWorld.Amount("gems"));
			Assert.True(ranger.IsTaskDone());
			ParkWorld.Frames(2);
			Assert.True(Characters.Row("expedition").collectButton.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void ThePatrolOpensWithTheRangersShotAndBugsWhichStopWhenHeIsCalledBack()
	{
		using (new ParkWorld())
		{
			Characters.Lodge();
			var ranger = Assert.IsType<HeroActor_Galaga>(Characters.Ranger);
			Characters.OpenTasks();
			Assert.False(ranger.bugs.activeSelf);
			Clicks.On(Characters.Row("patrol").startButton);
			Assert.Same(D.patrol, ranger.currentTask);
			// Two frames for the shot and the bugs to appear.
			ParkWorld.Frames(2);
			Assert.True(ranger.shootFx.activeSelf);
			Assert.True(ranger.bugs.activeSelf);
			ranger.busyTimeStamp -= D.patrol.duration + 0.1; // the patrol's time passes
			ParkWorld.Frames(2);
			Clicks.On(Characters.Row("patrol").collectButton);
			Assert.Null(ranger.currentTask);
			Assert.False(ranger.bugs.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	// --- The rules heroes rest on ---

	[Fact]
	public void HeroAtHisTopLevelOnATaskIsRestoredOnReloadWithHisTaskAndBuilding()
	{
		using (var world = new ParkWorld())
		{
			string lodge = Characters.Lodge().name;
			Characters.Ranger.inventory.Store(D.heroXp, 30, Inventory.StoreModeEnum.set); // his top level's xp
			Characters.OpenTasks();
			Characters.Press(Characters.Row("patrol").startButton);
			// Kept to show that the reload restores the start time instead of restarting the
			// clock.
			double started = Characters.Ranger.busyTimeStamp;
			world.Restart();
			HeroActor ranger = Characters.Ranger;
			Assert.Equal(30, ranger.inventory.GetAmount(D.heroXp));
			Assert.True(CharacterManager.Instance.IsHeroUnlocked(D.ranger));
			Assert.Equal(HeroActor.HeroStatusEnum.task, ranger.heroStatus);
			Assert.Same(D.patrol, ranger.currentTask);
			Assert.Equal(started, ranger.busyTimeStamp, 3);
			// The patrol's 2 energy stays spent after the reload.
			Assert.Equal(3, ranger.inventory.GetAmount(D.energy));
			Assert.Equal(lodge, ranger.parentBuilding.name);
			// Exactly one hero: the reload must not add a second ranger.
			Assert.Single(CharacterManager.Instance.heroList);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void HeroTakesOneTaskAtATimeAndNoneAboveHisLevel()
	{
		using (new ParkWorld())
		{
			Characters.Lodge();
			HeroActor ranger = Characters.Ranger;
			ranger.OnStartTask(D.rescue); // the rescue wants hero level 1; called directly: no click reaches it (its locked row hides its start button)
			Assert.Equal(HeroActor.HeroStatusEnum.available, ranger.heroStatus);
			Assert.Null(ranger.currentTask);
			Characters.OpenTasks();
			Characters.Press(Characters.Row("patrol").startButton);
			// Pressed while he is busy, so the expedition does not start.
			Characters.Press(Characters.Row("expedition").startButton);
			Assert.Same(D.patrol, ranger.currentTask);
			// Still 3 energy, so the ignored start took nothing.
			Assert.Equal(3, ranger.inventory.GetAmount(D.energy));
			HeroTaskListItem expedition = Characters.Row("expedition");
			Assert.True(expedition.unavailableButton.gameObject.activeSelf);
			Assert.False(expedition.startButton.gameObject.activeSelf);
		}
	}

	[Fact]
	public void StartingATaskWithoutEnoughEnergyShowsTheMessageAndTakesNothing()
	{
		using (new ParkWorld())
		{
			Characters.Lodge();
			HeroActor ranger = Characters.Ranger;
			// 5 - 4 = 1 energy, less than the patrol's 2.
			ranger.UpdateAmount(D.energy, -4);
			Characters.OpenTasks();
			Characters.Press(Characters.Row("patrol").startButton);
			Assert.True(WindowManager.Instance.messageBox.gameObject.activeSelf);
			Assert.Equal(HeroActor.HeroStatusEnum.available, ranger.heroStatus);
			Assert.Equal(1, ranger.inventory.GetAmount(D.energy));
		}
	}

	// --- Guests with orders ---

	[Fact]
	public void OrdersOpenAtLevelTwoAndATapOnAGuestCarryingOneOpensTheNoticeBoardOnItsOrder()
	{
		using (new ParkWorld())
		{
			StorageManager.Instance.StoreProduct(D.xp, 300); // the player reaches the last level
			Progress.CloseLevelUp();
			Progress.CloseLevelUp();
			Assert.Equal(2, GameplayManager.Instance.player.CurrentLevel);
			ParkWorld.Frames(2);
			var visitors = QuestManager.Instance.specialGuestList;
			Assert.Equal(2, visitors.Count);
			Assert.All(visitors, v => Assert.True(v.plate.gameObject.activeSelf && v.plate.actor == v));
			Assert.Equal(new[] { 0, 1 }, visitors.Select(v => v.procQuestDataIdx));

			TestActor visitor = visitors[1];
			Clicks.OnWorld(visitor.transform.position + Vector3.up * 0.5f); // his body, which passes the tap on to his order plate
			var board = Assert.IsType<NoticeBoardWindowContent>(BuildingManager.Instance.currentHud);
			Assert.True(board.gameObject.activeSelf);
			var order = QuestManager.Instance.GetActiveSideQuest(visitor.procQuestDataIdx);
			Assert.Same(order, QuestManager.Instance.GetCurrentSideQuest());
			Assert.Equal("#" + order.visualQuestID, board.detailsPanel.questIndex.text);

			// Its forward arrow pages on to the other visitor's order.
			Orders.Click(board.forwardArrow.GetComponentInChildren<Gfx2DButton>());
			ParkWorld.Frames(10);
			// Paging forward from the second of the two visitors comes round to the first.
			Assert.Same(visitors[0], QuestManager.Instance.GetCurrentVisitorWithQuest());
			Assert.Equal("#" + QuestManager.Instance.GetActiveSideQuest(0).visualQuestID, board.detailsPanel.questIndex.text);

			// A click on the park beside it closes the board, which goes; a click on the visitor opens it again.
			Clicks.At(new Vector2(5, 5));
			ParkWorld.Frames(10);
			Assert.Null(BuildingManager.Instance.currentHud);
			Assert.False(board.gameObject.activeSelf);
			Clicks.OnWorld(visitor.transform.position + Vector3.up * 0.5f);
			Assert.Same(board, BuildingManager.Instance.currentHud);
			Assert.True(board.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	// --- Animals ---

	[Fact]
	public void BuildingTheMeadowSpawnsItsDeerWhichWalksItsLoop()
	{
		using (new ParkWorld())
		{
			BuildingInstance meadow = Characters.Meadow();
			AnimalActor deer = Assert.Single(Characters.Animals);
			Assert.IsType<AnimalActor_Deer>(deer);
			Assert.Same(AnimalsManager.Instance.FaunaContainer.transform, deer.transform.parent);
			Transform loop = meadow.GetComponentInChildren<AnimalsWaypoints>().transform;
			var seen = new System.Collections.Generic.HashSet<Vector2Int>();
			// 300 frames for the deer to walk its loop.
			for (int i = 0; i < 300; i++)
			{
				ParkWorld.Frames(1);
				Vector3 at = loop.InverseTransformPoint(deer.transform.position);
				// Positions are in the loop's own space, so the deer stays within 0.49 to 1.51 on
				// both axes.
				Assert.InRange(at.x, 0.49f, 1.51f);
				Assert.InRange(at.z, 0.49f, 1.51f);
				seen.Add(new Vector2Int(Mathf.FloorToInt(at.x), Mathf.FloorToInt(at.z)));
			}
			// Flooring maps each axis to 0 or 1, for example 0.8 to 0 and 1.2 to 1. Four cells
			// means the deer reached every side of the loop.
			Assert.Equal(4, seen.Count);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MeadowsDeerComesBackOnceOnReloadAndLeavesWithTheMeadow()
	{
		using (var world = new ParkWorld())
		{
			Characters.Meadow();
			world.Restart();
			// A single deer: the reload must not spawn the meadow's deer twice.
			AnimalActor deer = Assert.Single(Characters.Animals);
			Vector3 at = deer.transform.position;
			ParkWorld.Frames(30);
			Assert.NotEqual(at, deer.transform.position);
			BuildingManager.Instance.RemoveBuilding(BuildingManager.Instance.buildingList.Last(b => b.buildingAsset == D.meadow));
			ParkWorld.Frames(2);
			Assert.Empty(Characters.Animals);
			// Unity's == reports a destroyed object as null even though the reference is still
			// set.
			Assert.True(deer == null);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void HiddenAnimalsStandStillUntilShownAgainWhileTheGuestsWalkOn()
	{
		using (new ParkWorld())
		{
			Characters.Meadow();
			AnimalActor deer = Characters.Animals[0];
			AnimalsManager.Instance.ToggleAnimalActors(false);
			Assert.False(deer.gameObject.activeSelf);
			Vector3 at = deer.transform.position;
			Actor guest = CharacterManager.Instance.crowdList[0];
			Vector3 guestAt = guest.transform.position;
			ParkWorld.Frames(30);
			Assert.Equal(at, deer.transform.position);
			// A guest may pause on its own. It gets up to 270 frames more, 300 in all, to move.
			Assert.True(guest.transform.position != guestAt || ParkWorld.RunUntil(() => guest.transform.position != guestAt, 270), "the park's guests stand still too");
			AnimalsManager.Instance.ToggleAnimalActors(true);
			ParkWorld.Frames(30);
			Assert.True(deer.gameObject.activeSelf);
			Assert.NotEqual(at, deer.transform.position);
		}
	}
}
