using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The player's steps with missions: the hall's menu button, the missions window's lists and buttons, a hero dragged into a team slot.</summary>
static class Missions
{
	static GameData D { get { return GameSetup.data; } }

	/// <summary>The ranger's lodge (unlocking him), then the hall east of it; the hall tapped and its missions button pressed.</summary>
	public static MissionsWindowContent Open()
	{
		Characters.Lodge();
		return Reopen(ParkWorld.Place(D.missionsHall, 1, 1));
	}

	/// <summary>The hall tapped and its missions button pressed.</summary>
	public static MissionsWindowContent Reopen(BuildingInstance hall)
	{
		Ui.Tap(hall);
		ParkWorld.Frames(30);
		Assert.True(Ui.Press(GameData.MissionsItemId));
		ParkWorld.Frames(30);
		return Assert.IsType<MissionsWindowContent>(WindowManager.Instance.window.GetContent());
	}

	public static Mission Selected(MissionsWindowContent w) { return ((MissionListItemData)w.missionListCtrl.itemList[w.missionListCtrl.SelectedIndex].data).mission; }

	/// <summary>Selects the mission's row by a click on it.</summary>
	public static Mission Select(MissionsWindowContent w, string id)
	{
		Clicks.On(w.missionListCtrl.itemList.Find(r => ((MissionListItemData)r.data).mission.asset.id == id).Rect2D);
		return Selected(w);
	}

	/// <summary>The roster's first hero dragged out and let go over the team slot.</summary>
	public static void DropHero(MissionsWindowContent w, int slot)
	{
		Rect r = w.teamWidget.GetComponent<Gfx2DRect>().GetRect();
		Vector2 at = new Vector2(r.xMin + r.width * (slot + 0.5f) / Selected(w).heroArr.Length, r.center.y);
		Clicks.Drag(w.heroesListCtrl.itemList[0].Rect2D.GetScreenRect().center, Gfx2DInputManager.Instance.canvas.CanvasToScreen(at));
	}

	public static void Press(Gfx2DButton button) { Clicks.On(button.Rect2D); }

	/// <summary>The mission reminders that the game hands to the phone as it goes to the background (their delays in seconds); then it comes back.</summary>
	public static long[] MissionRemindersOnPause()
	{
		AndroidJavaObject.calls.Clear();
		FrameDriver.SendApplicationPause(true);
		long[] delays = AndroidJavaObject.calls.Where(c => c.methodName == "SetNotification" && (string)c.args[2] == "Mission Completed!").Select(c => (long)c.args[1] / 1000).ToArray();
		FrameDriver.SendApplicationPause(false);
		return delays;
	}

	/// <summary>Level 1 reached (its window closed) and the missions dealt again: the scout and the expert.</summary>
	public static void BothMissions()
	{
		StorageManager.Instance.StoreProduct(GameSetup.data.xp, 100);
		Progress.CloseLevelUp();
		MissionManager.Instance.ForceRefresh();
	}

	/// <summary>Seeds the dice so that the next 50 rolls of 0-99 all lose against a chance of the given percent.</summary>
	public static void LosingRolls(int chance)
	{
		int seed = 0;
		while (!Rolls(seed).All(r => r > chance)) seed++;
		Random.InitState(seed);
	}

	static int[] Rolls(int seed)
	{
		Random.InitState(seed);
		return Enumerable.Range(0, 50).Select(i => Random.Range(0, 100)).ToArray();
	}
}

public class MissionTests
{
	[Fact]
	public void MissionsHallButtonOpensTheWindowListingTheMissionsAndTheRoster()
	{
		using (new ParkWorld())
		{
			MissionsWindowContent w = Missions.Open();
			Assert.Equal(new[] { "scout" }, w.missionListCtrl.itemList.Select(r => ((MissionListItemData)r.data).mission.asset.id));
			Assert.Equal("scout", w.missionWidget.missionName.text);
			Assert.Equal("Chance: 99%", w.missionWidget.missionProbability.text);
			Assert.Single(w.heroesListCtrl.itemList);
			// The guaranteed and the win reward, each in the rewards' list.
			Assert.Equal(2, w.rewardsList.itemList.Count(row => w.rewardsList.Rect2D.GetScreenRect().Contains(row.Rect2D.GetScreenRect().center)));
			// The guaranteed 5 xp shows its amount; the win reward, not yet won, its status icon.
			var rewards = w.rewardsList.itemList.Cast<RewardListItem>().ToArray();
			Assert.Equal("5", rewards[0].amountText.text);
			Assert.True(rewards[0].amountText.gameObject.activeSelf);
			Assert.False(rewards[1].amountText.gameObject.activeSelf);
			Assert.True(rewards[1].statusIcon.gameObject.activeSelf);
			Assert.True(w.startButton.gameObject.activeSelf);
			// An empty team slot keeps the start button off.
			int coins = ParkWorld.Amount("coins");
			Missions.Press(w.startButton);
			Assert.Equal(MissionStatusEnum.available, Missions.Selected(w).status);
			Assert.Equal(coins, ParkWorld.Amount("coins"));

			// The ranger on his patrol: his row shows him busy, and done once its time has passed.
			Ui.Click(Ui.Window.mainPanel.panelContentWithFrameRect, "Close");
			Characters.OpenTasks();
			Characters.Press(Characters.Row("patrol").startButton);
			System.Func<string> status = () =>
			{
				Ui.Click(Ui.Window.mainPanel.panelContentWithFrameRect, "Close");
				w = Missions.Reopen(Prod.Building("hall"));
				Gfx2DMesh_Sprite badge = ((HeroListItem)w.heroesListCtrl.itemList[0]).lockIcon;
				return badge.gameObject.activeInHierarchy ? badge.GetSprite().name : null;
			};
			Assert.Equal("busy", status());
			Characters.Ranger.busyTimeStamp -= GameSetup.data.patrol.duration + 0.1;
			Assert.Equal("done", status());
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
		}

	[Fact]
	public void HeroDroppedInTheTeamSlotStartsTheMissionPayingItsCostAndIsBusyUntilItReturns()
	{
		using (new ParkWorld())
		{
			MissionsWindowContent w = Missions.Open();
			HeroActor ranger = Characters.Ranger;
			Missions.DropHero(w, 0);
			Mission scout = Missions.Selected(w);
			Assert.Same(ranger, scout.heroArr[0]);
			// Two taps on the filled slot empty it; the hero is dropped there again.
			Vector2 slot = w.teamWidget.GetComponent<Gfx2DRect>().GetScreenRect().center;
			Clicks.At(slot);
			Clicks.At(slot);
			Assert.Null(scout.heroArr[0]);
			Missions.DropHero(w, 0);
			Assert.True(scout.CheckRequirement(0));
			Assert.Equal("Chance: 100%", w.missionWidget.missionProbability.text);

			int coins = ParkWorld.Amount("coins");
			Missions.Press(w.startButton);
			Assert.Equal(MissionStatusEnum.started, scout.status);
			Assert.Equal(coins - 10, ParkWorld.Amount("coins"));
			Assert.Equal(HeroActor.HeroStatusEnum.mission, ranger.heroStatus);
			ParkWorld.Frames(5);
			Assert.True(w.skipButton.gameObject.activeSelf);
			Assert.Equal(MissionStatusEnum.started, scout.status);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MissionReturnsAfterItsTimeAndCollectingPaysTheGuaranteedAndWinRewardsAndFreesTheHero()
	{
		using (new ParkWorld())
		{
			MissionsWindowContent w = Missions.Open();
			Missions.DropHero(w, 0);
			Missions.Press(w.startButton);
			Mission scout = Missions.Selected(w);
			// Sent to the background, the game leaves the phone a reminder for the mission's end.
			Assert.InRange(Assert.Single(Missions.MissionRemindersOnPause()), scout.duration - 1, scout.duration);
			scout.startTime -= scout.duration + 1; // the mission's time passes
			ParkWorld.Frames(2);
			Assert.Equal(MissionStatusEnum.succeded, scout.status);
			Assert.True(w.collectButton.gameObject.activeSelf);
			Assert.Equal("Success", w.missionWidget.missionTime.text);
			Assert.Equal("40", w.rewardsList.itemList.Cast<RewardListItem>().Last().amountText.text); // the win reward, won

			int coins = ParkWorld.Amount("coins"), xp = ParkWorld.Amount("xp");
			Missions.Press(w.collectButton);
			Assert.Empty(Missions.MissionRemindersOnPause());
			Assert.Equal(coins + 40, ParkWorld.Amount("coins"));
			Assert.Equal(xp + 5, ParkWorld.Amount("xp"));
			Assert.Equal(HeroActor.HeroStatusEnum.available, Characters.Ranger.heroStatus);
			Assert.Empty(MissionManager.Instance.missionList);
			Assert.True(w.refreshCostHolder.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	// --- The rules missions rest on ---

	[Fact]
	public void FailedMissionPaysOnlyItsGuaranteedRewardAndStartingAMissionTakesItsHeroOffTheOtherTeams()
	{
		using (new ParkWorld())
		{
			Missions.BothMissions();
			MissionsWindowContent w = Missions.Open();
			Mission scout = Missions.Select(w, "scout");
			Missions.DropHero(w, 0);
			Mission expert = Missions.Select(w, "expert");
			Missions.DropHero(w, 0);
			Assert.Same(Characters.Ranger, scout.heroArr[0]);
			Assert.Equal("Chance: 0%", w.missionWidget.missionProbability.text);
			Missions.Press(w.startButton);
			Assert.Equal(MissionStatusEnum.started, expert.status);
			Assert.Null(scout.heroArr[0]);

			int coins = ParkWorld.Amount("coins"), gems = ParkWorld.Amount("gems");
			expert.startTime -= expert.duration + 1;
			Missions.LosingRolls(0);
			ParkWorld.Frames(2);
			Assert.Equal(MissionStatusEnum.failed, expert.status);
			Assert.Equal("Failure", w.missionWidget.missionTime.text);
			Missions.Press(w.collectButton);
			Assert.Equal(coins + 3, ParkWorld.Amount("coins"));
			Assert.Equal(gems, ParkWorld.Amount("gems"));
			Assert.Equal(new[] { "scout" }, MissionManager.Instance.missionList.Select(m => m.asset.id));
			Assert.Same(scout, Missions.Selected(w));
			Assert.Equal(HeroActor.HeroStatusEnum.available, Characters.Ranger.heroStatus);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void MissionWhoseCostIsNotStoredDoesNotStartWithAFullTeam()
	{
		using (new ParkWorld())
		{
			MissionsWindowContent w = Missions.Open();
			StorageManager.Instance.DeductCost(new ProductAmount(GameSetup.data.coins, ParkWorld.Amount("coins") - 9));
			Missions.DropHero(w, 0);
			Missions.Press(w.startButton);
			Assert.Equal(MissionStatusEnum.available, Missions.Selected(w).status);
			Assert.Equal(9, ParkWorld.Amount("coins"));
			Assert.Equal(HeroActor.HeroStatusEnum.available, Characters.Ranger.heroStatus);
		}
	}

	[Fact]
	public void SkippingAStartedMissionCostsItsPriceAndBringsItBackOnTheNextFrame()
	{
		using (new ParkWorld())
		{
			MissionsWindowContent w = Missions.Open();
			Missions.DropHero(w, 0);
			Missions.Press(w.startButton);
			ParkWorld.Frames(2);
			int gems = ParkWorld.Amount("gems");
			Missions.Press(w.skipButton);
			Assert.Equal(gems - 2, ParkWorld.Amount("gems"));
			Assert.Empty(Missions.MissionRemindersOnPause());
			ParkWorld.Frames(2);
			Assert.Equal(MissionStatusEnum.succeded, Missions.Selected(w).status);
			Assert.True(w.collectButton.gameObject.activeSelf);
		}
	}

	[Fact]
	public void StartedMissionIsRestoredOnReloadWithItsTeamAndStillReturnsAfterItsTime()
	{
		using (var world = new ParkWorld())
		{
			MissionsWindowContent w = Missions.Open();
			Missions.DropHero(w, 0);
			Missions.Press(w.startButton);
			int id = Missions.Selected(w).id;

			world.Restart();
			Mission scout = Assert.Single(MissionManager.Instance.GetMissionList());
			Assert.Equal(id, scout.id);
			Assert.Equal(MissionStatusEnum.started, scout.status);
			Assert.Same(Characters.Ranger, scout.heroArr[0]);
			Assert.Equal(HeroActor.HeroStatusEnum.mission, Characters.Ranger.heroStatus);
			scout.startTime -= scout.duration + 1;
			ParkWorld.Frames(2);
			Assert.Equal(MissionStatusEnum.succeded, scout.status);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
