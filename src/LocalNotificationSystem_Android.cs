/*
 * Android backend that forwards scheduling and cancelling to a Java plugin class through static
 * calls, converting delays from seconds to milliseconds. Channel ids stay tracked in the base
 * list, so a later cancel can clear each one by id.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalNotificationSystem_Android : LocalNotificationSystem {
	/// <summary>
	/// Passed to the plugin as its int value; only Inexact is used here.
	/// </summary>
	public enum NotificationExecuteMode
	{
		Inexact					= 0,
		Exact					= 1,
		ExactAndAllowWhileIdle	= 2,
    };

    static private string fullClassName = "com.galtano.local.notification.MainActivity";
    static string mainActivityClassName = "com.unity3d.player.UnityPlayerActivity";
    static string smallIconName			= "notify_icon_small";

    public override void Init()
	{
        base.Init();
	}
	
	public override void ScheduleLocalNotification(int channel, double time, string title, string message, bool isRepeating, ELocalNotificationRepeatInterval repeatingInterval, bool hasSound)
	{
		// Records the channel in notificationIds before calling the plugin.
		base.ScheduleLocalNotification(channel, time, title, message, isRepeating, repeatingInterval, hasSound);

        if(!isRepeating)
        {
            // The cast drops the fraction, so 59.8 s becomes 59 and then 59000 ms.
            SendNotification(channel, (long)time, title, message, Color.white, hasSound, true, true, smallIconName, string.Empty, NotificationExecuteMode.Inexact);
        }
        else
        {
            SendRepeatingNotification(channel, (long)time, (long)LocalNotificationManager.Instance.GetTimeFromRepeatingInterval(repeatingInterval), title, message, Color.white, hasSound, true, true, smallIconName, string.Empty);
        }
    }

    public override void CancelAllScheduledNotifications()
    {
        base.CancelAllScheduledNotifications();
        // Cancels each tracked id, then resets the list and asks the plugin to cancel all as well.
        foreach (int id in notificationIds)
        {
            CancelNotification(id);
        }
        notificationIds = new List<int>();
        CancelAllNotifications();
    }

    void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string smallIcon, string bigIcon, NotificationExecuteMode executeMode)
	{
		AndroidJavaClass notificationPlugin = new AndroidJavaClass(fullClassName);

		if (notificationPlugin != null)
		{
            // Colour is packed as r*65536 + g*256 + b, so white gives 16777215.
            notificationPlugin.CallStatic("SetNotification", id, delay*1000, title, message, message,
                                    sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, smallIcon,
                                    bgColor.r*65536 + bgColor.g*256 + bgColor.b, (int)executeMode, LocalNotificationSystem_Android.mainActivityClassName);
        }
	}
	
	void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string smallIcon, string bigIcon)
	{
		AndroidJavaClass notificationPlugin = new AndroidJavaClass(fullClassName);

		if (notificationPlugin != null)
		{
			// The repeat interval, in seconds, is also converted to milliseconds.
			notificationPlugin.CallStatic("SetRepeatingNotification", id, delay*1000, title, message, message, timeout*1000,
			                        sound?1:0, vibrate?1:0, lights?1:0, bigIcon, smallIcon,
			                        bgColor.r*65536+bgColor.g*256+bgColor.b,LocalNotificationSystem_Android.mainActivityClassName);
		}
	}
	
	void CancelNotification(int id)
	{
		AndroidJavaClass notificationPlugin = new AndroidJavaClass(fullClassName);

		if (notificationPlugin != null)
		{
			notificationPlugin.CallStatic("CancelNotification", id);
		}
	}
	
	void CancelAllNotifications()
	{
		AndroidJavaClass notificationPlugin = new AndroidJavaClass(fullClassName);
		
		if (notificationPlugin != null)
		{
			notificationPlugin.CallStatic("CancelAllNotifications");
		}
	}
	
	
}
