using System.Linq;
using UnityEngine;
using Xunit;

public class NotificationTests
{
	[Fact]
	public void GoingToTheBackgroundHandsTheRemindersToThePhoneAndComingBackCancelsThem()
	{
		using (new ParkWorld())
		{
			AndroidJavaObject.calls.Clear();
			LocalNotificationManager.Instance.ScheduleSimpleNotification(600, "0", LocalNotificationManager.NotificationType.TokenReady);
			Assert.Empty(AndroidJavaObject.calls);

			FrameDriver.SendApplicationPause(true);
			AndroidJavaObject.Call set = Assert.Single(AndroidJavaObject.calls, c => c.methodName == "SetNotification");
			long delay = (long)set.args[1];
			Assert.InRange(delay, 598000, 600000);

			AndroidJavaObject.calls.Clear();
			FrameDriver.SendApplicationPause(false);
			Assert.Contains(AndroidJavaObject.calls, c => c.methodName == "CancelNotification" && (int)c.args[0] == (int)set.args[0]);
			Assert.Contains(AndroidJavaObject.calls, c => c.methodName == "CancelAllNotifications");
		}
	}
}
