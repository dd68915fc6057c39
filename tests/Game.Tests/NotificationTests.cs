using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own ParkWorld inside a using block, so every park is disposed before the
/// next test starts.
/// </summary>
public class NotificationTests
{
	[Fact]
	public void GoingToTheBackgroundHandsTheRemindersWithTheirTextsToThePhoneAndComingBackCancelsThem()
	{
		using (new ParkWorld())
		{
			// Only calls made from here on count, so the checks below see just these two
			// buildings' reminders.
			AndroidJavaObject.calls.Clear();
			// A farm for the drones to build and a token machine: each schedules its reminder.
			Builder.Drop(GameSetup.data.farm, 5, 1);
			Assert.True(Builder.Press("accept"));
			Builder.Drop(GameSetup.data.tokenMachine, 5, 4);
			Assert.True(Builder.Press("accept"));
			// Nothing reaches the phone while the game is in the foreground; reminders are only
			// handed over on pause.
			Assert.Empty(AndroidJavaObject.calls);

			FrameDriver.SendApplicationPause(true);
			var sent = AndroidJavaObject.calls.Where(c => c.methodName == "SetNotification").ToList();
			// The reminders go out in the order their buildings were placed, each as title and
			// text.
			Assert.Equal(new[] { "Construction finished: Your farm is built.", "Token ready: The token machine has made a token." }, sent.Select(c => c.args[2] + ": " + c.args[3]));
			AndroidJavaObject.Call set = sent[1];
			long delay = (long)set.args[1];
			// The upper bound is the full wait; the slack below it covers frames already run since
			// the machine was accepted.
			Assert.InRange(delay, 58000, 60000);

			AndroidJavaObject.calls.Clear();
			FrameDriver.SendApplicationPause(false);
			// Resuming cancels each handed-over reminder by the same id it was set with, not only
			// all at once.
			Assert.Contains(AndroidJavaObject.calls, c => c.methodName == "CancelNotification" && (int)c.args[0] == (int)set.args[0]);
			Assert.Contains(AndroidJavaObject.calls, c => c.methodName == "CancelAllNotifications");
		}
	}

	[Fact]
	public void LevelUpNoticeOpensFromItsButtonAndGoesToTheBuildPanelAndAnUnlinkedBuildingShowsAToast()
	{
		using (new ParkWorld())
		{
			MainHud hud = MainGameObject.Instance.hudObject;
			// The button only appears while a notice is waiting.
			Assert.False(hud.notificationButton.gameObject.activeSelf);
			StorageManager.Instance.StoreProduct(GameSetup.data.xp, 100);
			// Closing the level-up popup leaves its notice queued behind the button.
			Progress.CloseLevelUp();
			Clicks.On(hud.notificationButton);
			var notice = Assert.IsType<NotificationHud>(BuildingManager.Instance.currentHud);
			Assert.Equal("Level up", notice.title.text);
			// Its panel shows in the middle of the screen, its go-to on it.
			Rect panel = notice.GetComponentsInChildren<Gfx2DRect>().First(r => r.name == "Panel").GetScreenRect();
			Assert.True(panel.Contains(new Vector2(Screen.width / 2, Screen.height / 2)) && panel.Contains(Ui.Button(notice, "GoTo").Rect2D.GetScreenRect().center), "the notice is not on the screen");
			Ui.Clips();
			Ui.Click(notice, "GoTo");
			// The frames let the notice close and the panel open before anything is checked.
			ParkWorld.Frames(60);
			Assert.False(notice.gameObject.activeSelf);
			Assert.IsType<MainHudState_PanelOpen>(hud.currentState);
			// Going to the panel removes the notice, so with none left the button hides again.
			Assert.Empty(NotificationManager.Instance.activeNotifications);
			Assert.False(hud.notificationButton.gameObject.activeSelf);

			// A lodge accepted away from the roads is cut off from the entrance: a toast says so, then goes.
			BuildingInstance lodge = Builder.Drop(GameSetup.data.lodge, 6, 6);
			Assert.True(Builder.Press("accept"));
			Assert.True(lodge.IsDisabled);
			// Single also checks that the lodge raised exactly one toast.
			IngameMessage toast = MainGameObject.Instance.ingameInfoSystem.GetComponentsInChildren<IngameMessage>().Single();
			Assert.Equal("No road connection to the entrance!", toast.textItem.text);
			Rect shown = toast.GetComponent<Gfx2DRect>().GetScreenRect();
			Assert.True(shown.width > Screen.width / 4 && new Rect(0, 0, Screen.width, Screen.height).Contains(shown.center), "the toast is not on the screen");
			// The toast must be gone within these 150 frames.
			ParkWorld.Frames(150);
			Assert.False(toast.gameObject.activeSelf);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}

	[Fact]
	public void NoticesQueuedOnTheInfoWidgetShowTheFirstThenTheNextOnceItCloses()
	{
		using (new ParkWorld())
		{
			IngameInfoSystem info = MainGameObject.Instance.ingameInfoSystem;
			info.DisplayNotification(GameSetup.data.blankSprite, "first");
			info.DisplayNotification(GameSetup.data.blankSprite, "second");
			Assert.Equal("first", info.notificationWidget.textItem.text);
			Assert.True(ParkWorld.RunUntil(() => info.notificationWidget.textItem.text == "second", 300), "the second notice never showed");
			Assert.True(ParkWorld.RunUntil(() => info.notificationsList.Count == 0, 300), "the second notice never closed");
		}
	}
}
