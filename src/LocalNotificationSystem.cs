/*
 * Base notification backend that only records each scheduled channel once in notificationIds; Init
 * and cancel do nothing here.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalNotificationSystem {
	public List<int> notificationIds 	= new List<int>();

	public virtual void Init()
	{

	}
	
	public virtual void ScheduleLocalNotification(int channel, double time, string title, string message, bool isRepeating, ELocalNotificationRepeatInterval repeatingInterval, bool hasSound)
	{
		if(!notificationIds.Contains(channel))
		{
			notificationIds.Add(channel);
		}
	}

    public virtual void CancelAllScheduledNotifications()
    {

    }
	
	
}
