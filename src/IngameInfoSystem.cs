using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DeltaDNA;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class IngameInfoSystem : MonoBehaviour {

	public class Notification
	{
		public Sprite icon;
		public string message;
	}
	public List<Notification> notificationsList = new List<Notification>();
	public float notificationDisplayTime = 2.0f;
	public IngameMessage messageTemplate;
	public IngameNotificationWidget notificationWidget;
	public bool isNotifOpen;
	float notifStartTime;
	List<IngameMessage> messageTemplatePool = new List<IngameMessage>();

	public void DisplayNextNotification()
	{
		if (notificationsList.Count > 0)
		{
			notificationsList.RemoveAt(0);
			if (notificationsList.Count > 0)
			{
				Notification notif = notificationsList[0];
				notificationWidget.DisplayNotification(notif.icon, notif.message);
			}
		}
	}

	public void DisplayNotification(Sprite sprite, string text)
	{
		gameObject.SetActive(true);
		MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(true);

		Notification newNotif = new Notification();
		newNotif.icon = sprite;
		newNotif.message = text;
		notificationsList.Add(newNotif);
		if (notificationsList.Count == 1)
		{
			notificationWidget.DisplayNotification(newNotif.icon, newNotif.message);
		}
	}

	public void DisplayMessage(string text)
	{
		gameObject.SetActive(true);
		MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(true);

		IngameMessage newMessage = null;
		if (messageTemplatePool.Count == 0)
		{
			newMessage = Instantiate<IngameMessage>(messageTemplate);
			newMessage.transform.parent = messageTemplate.transform.parent;
		}
		else
		{
			newMessage = messageTemplatePool[messageTemplatePool.Count - 1];
			messageTemplatePool.RemoveAt(messageTemplatePool.Count - 1);
		}
		newMessage.Display(text);
	}

	public void OnMessageDisplayEnd(IngameMessage message)
	{
		message.gameObject.SetActive(false);
		messageTemplatePool.Add(message);
	}

	public void OnNotificationClose()
	{
		isNotifOpen = false;
		DisplayNextNotification();
	}

	public void OnNotificationOpen()
	{
		notifStartTime = Time.time;
		isNotifOpen = true;
	}

	void Update()
	{
		if (isNotifOpen)
		{
			if (Time.time - notifStartTime >= notificationDisplayTime)
			{
				notificationWidget.CloseNotification();
			}
		}
	}
}
