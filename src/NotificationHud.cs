/*
 * HUD popup for one notification. OnOpen hides the main HUD, resets goTo, and fills the title and
 * a message formatted with textArgs. RemoveNotificaton deletes the manager's opened notification
 * and closes; GoToAction closes with goTo set, and OnCloseDone then starts the notification's
 * go-to actions before deactivating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationHud : BuildingHud
{
	[HideInInspector]
    public NotificationManager.NotificationData notificationData;	
    public Gfx2DMesh_Text title;
    public Gfx2DMesh_Text message;

    private bool goTo =false;
    private bool isOpened = false;

    public override void OnOpen()
    {
        base.OnOpen();
        MainGameObject.Instance.hudObject.Hide();
        goTo = false;
        UpdateContent();
    }

    void UpdateContent()
    {
        title.SetText(notificationData.title);
        // String.Format puts textArgs into the {0}, {1}… placeholders of the message; a
        // placeholder index beyond textArgs throws a FormatException.
        string messageString = String.Format(notificationData.message, notificationData.textArgs);

        message.SetText(messageString);
    }
    public void RemoveNotificaton()
    {
        // Does nothing until SetIsOpened(true) has been called, and also does nothing while the
        // main HUD is open.
        if (isOpened == false || MainGameObject.Instance.hudObject.IsOpen())
            return;
        NotificationManager.Instance.DeleteNotification(NotificationManager.Instance.openedNotification.notificationType, NotificationManager.Instance.openedNotification.key);
        Back();
    }

    public void SetIsOpened(bool newValue)
    {
        isOpened = newValue;
    }
    public void GoToAction()
    {
        goTo = true;
        Back();
    }

    public void OnCloseDone()
    {
        // Both branches deactivate the object; the go-to actions start only after GoToAction and
        // only when notificationData is set.
        if (notificationData ==null || goTo == false)
        {
            gameObject.SetActive(false);
        }
        else
        {
            NotificationManager.Instance.StartGoTo(notificationData.goToActions);
            gameObject.SetActive(false);
        }
    }
}
