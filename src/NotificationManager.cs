using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that turns game events into queued notices, keyed by NotificationData.key, and
/// persists per-key cooldown start times in settingsData.notificationTimers.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    #region Fields
    //Used to assign notification settings from editor
    public NotificationSettings notificationSettings = null;

    public static NotificationManager Instance;
    //Needed by DialogNotification to access gotToAction coroutine
    [HideInInspector]
    public GoToActions goToActions = new GoToActions();
    
    [HideInInspector]
    public NotificationData openedNotification;
    //Currently active notifications in game, works as queue
    [HideInInspector]
    public Dictionary<string, NotificationData> activeNotifications = new Dictionary<string, NotificationData>();
    #endregion

    #region Awake Start
    void Awake()
    {
        // A second manager only removes this component, not its GameObject, so the first Instance
        // stays in use.
        if (Instance != null)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        //Make sure we have notification setting assigned
        if(notificationSettings == null)
        {
            Debug.LogError("No notification settings set up");
        }
    }

    void Start()
    {
        AddListeners();
    }
    #endregion

    //Gets called from buttons on notification window. goTo explained at GoToAction class
    //Also deletes opened notification since it is only called if a button is pressed
    public void StartGoTo(List<GoToActions.ActionData> goTo)
    {
        // The coroutine starts before the notice is deleted, but it needs only the goTo list, so
        // clearing openedNotification afterwards does not affect it.
        StartCoroutine(goToActions.ExecuteAction(goTo));
        // Deleting by key removes the opened notice even while its conditions still hold, and
        // stamps its cooldown timer.
        DeleteNotification(openedNotification.notificationType, openedNotification.key);
        openedNotification = null;
    }

    //Gets notification with highest priority from queue
    public NotificationData GetFirstNotification()
    {
        // -1 marks "nothing picked yet". Lower numbers win, and because of >= a tie goes to the
        // entry met later in the dictionary.
        int priority = -1;
        NotificationData ret = null;

        foreach(var notification in activeNotifications)
        {
            if(priority >= notification.Value.priority || priority == -1)
            {
                priority = notification.Value.priority;
                ret = notification.Value;
            }
        }

        // Null when the queue is empty.
        return ret;
    }

    #region Helper methods
    void AddNotification(NotificationData data)
    {
        if(data == null )
        {
            return;
        }
        //If we already have a notification with the same key just update its condition
        if(activeNotifications.ContainsKey(data.key))
        {
            activeNotifications[data.key] = data;
        }
        else
        {
            activeNotifications.Add(data.key, data);
        }
    }

    /**
     * Deletes the notification with the given key.
     * It also resets its start time and saves it to the settings so we cannot "cheat" timers by restarting the app
     */
    void RemoveNotification(string notificationTag)
    {
        if(activeNotifications.ContainsKey(notificationTag))
        {
            // Stamped before removal so the preset object, which stays in notificationSettings,
            // keeps its cooldown start for HasCooldown.
            activeNotifications[notificationTag].startTime = TimeManager.UtcTime;
            activeNotifications.Remove(notificationTag);

            // Only updates the in-memory settings. The disk write happens in DeleteNotification's
            // Save call.
            if (MainGameObject.Instance.settingsData.notificationTimers.ContainsKey(notificationTag))
            {
                MainGameObject.Instance.settingsData.notificationTimers[notificationTag] = TimeManager.UtcTime;
            }
            else
            {
                MainGameObject.Instance.settingsData.notificationTimers.Add(notificationTag, TimeManager.UtcTime);
            }
        }
    }

    //Add different trigger events here
    private void AddListeners()
    {
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_READY, this.OnBuildingReady);
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_FINISHED, this.OnBuildingFinished);
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_CAN_COLLECT, this.OnBuildingCanCollect);
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_COLLECTED, this.OnBuildinCollected);

        EventManager.AddEventListener(EventManager.EventTypes.DRONE_BUILDING_COLLECTED, this.OnDroneCollect);
        EventManager.AddEventListener(EventManager.EventTypes.DRONE_REWARDS_COLLECTED, this.OnDroneRewardsCollected);

        EventManager.AddEventListener(EventManager.EventTypes.PRODUCT_STORED, this.OnStoredProduct);
        EventManager.AddEventListener(EventManager.EventTypes.LEVELUP, this.OnLevelUp);
    }

    //Check if notification has cooldown currently
    private bool HasCooldown(NotificationData data)
    {
        //if startTime is negative then we either never start it or its timer was cleared
        //by clear notification. Check if we have timer stored and if so use it. Otherwise
        //notification start would be set to current time so we would always have cooldown
        if(data.startTime < 0)
        {
            double timer = -1;
            // TryGetValue sets timer to 0 when no key is stored, so a never-cleared notice starts
            // with no cooldown.
            MainGameObject.Instance.settingsData.notificationTimers.TryGetValue(data.key, out timer);
            data.startTime = timer;
        }

        // Cooldown is in seconds on the TimeManager.UtcTime scale. For example, startTime 1000 and
        // cooldown 60 keep it cooling until UtcTime passes 1060.
        if (data.startTime + data.cooldown < TimeManager.UtcTime)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    #endregion

    #region Event listeners triggers
    private void OnLevelUp(object arg0)
    {
        GenerateNotification(NotificationType.LevelUp);
    }

    //Triggered when building got infinite lifetime
    void OnBuildingReady(object building)
    {
        // The as-cast gives null for a non-building argument, and then no dynamic move-to target
        // is set.
        GenerateNotification(NotificationType.BuildingReady, building as BuildingInstance);
    }

    //Called when a new product is stored
    void OnStoredProduct(object obj)
    {
        GenerateNotification(NotificationType.TestProduct);
    }

    //Called when buildings lifetime is finished
    void OnBuildingFinished(object building)
    {
        // No key is passed, so only BuildingReady presets whose conditions no longer hold are
        // removed.
        DeleteNotification(NotificationType.BuildingReady);
    }

    //Triggered when production time is finished
    void OnBuildingCanCollect(object building)
    {
        GenerateNotification(NotificationType.BuildingCollect, building as BuildingInstance);
    }

    //Triggered when building is collected
    void OnBuildinCollected(object building)
    {
        DeleteNotification(NotificationType.BuildingCollect);
    }

    //Triggered when drone progress can be collected
    void OnDroneCollect(object arg0)
    {
        GenerateNotification(NotificationType.DroneCollect);
    }

    //When all groups are currently done we delete notification
    void OnDroneRewardsCollected(object building)
    {
        DeleteNotification(NotificationType.DroneCollect);
    }
    #endregion

    #region Notifications
    //Generates notifications from preset if the building criteria is already given
    //For explanation how listed notifications are activated visit NotificationType
    void GenerateNotification(NotificationType type, BuildingInstance dynamicMoveToBuilding = null)
    {
        bool bGeneratedOrUpdated = false;

        // FindAll never returns null; with no match the list is empty and nothing is raised.
        List<NotificationData> results = notificationSettings.notificationPresets.FindAll(x => x.notificationType == type);

        if(results == null)
        {
            return;
        }

        //Check every notification if its condition is already reached
        foreach(NotificationData data in results)
        {
            // Cooldown is checked first because it fills startTime from saved timers before any
            // use.
            if (!HasCooldown(data) && ConditionChecker.CheckAll(data.conditions, data.conditionType))
            {
                //Set building to reach in dynamicMoveTo. Needed for building related notifications like done or producing
                if (dynamicMoveToBuilding != null)
                {
                    List<GoToActions.ActionData> goTo = new List<GoToActions.ActionData>();
                    goTo.Add(new GoToActions.ActionData());
                    goTo[0].actionType = GoToActions.GoToActionType.MoveToBuildingDynamic;
                    goTo[0].targetBuilding = dynamicMoveToBuilding;
                    // Writes the event's building into the preset's own goToActions, so the preset
                    // keeps the last building that raised it.
                    goToActions.PrepareDynamicGoTo(data.goToActions, goTo);
                }

                bGeneratedOrUpdated = true;
                AddNotification(data);
            }
        }

        //Update view if we generated notification
        if (bGeneratedOrUpdated)
        {
            EventManager.TriggerEvent(EventManager.EventTypes.NOTIFICATION_ADDED);
        }
    }

    //Deletes or update generated notification from queue that are already taken care of
    //Optionally also resets its timer
    public void DeleteNotification(NotificationType type, string notificationKey = null)
    {
        bool bDeletedOrUpdated = false;

        // Presets are matched by type; the key argument only forces removal of the one preset with
        // that key.
        List<NotificationData> results = notificationSettings.notificationPresets.FindAll(x => x.notificationType == type);

        if(results == null)
        {
            return;
        }

        foreach (NotificationData data in results)
        {
            //Update / remove stuff if conditions not given or we notification is linked for deleting specific notification
            if (!ConditionChecker.CheckAll(data.conditions, data.conditionType) || notificationKey == data.key)
            {
                bDeletedOrUpdated = true;
                RemoveNotification(data.key);
            }
        }

        //Update view if we deleted or updated anything
        if (bDeletedOrUpdated)
        {
            // Saved only when something changed, so timers written by RemoveNotification survive
            // an app restart.
            MainGameObject.Instance.settingsData.Save();

            EventManager.TriggerEvent(EventManager.EventTypes.NOTIFICATION_REMOVED);
        }
    }

    //Different cases based on implementation of NotificationType
    public static NotificationType StringToNotificationType(string type)
    {
        //Assign null so we can assign enum NotificationType.None
        if(type == null)
        {
            // Goes through the default branch on purpose and yields None with a warning.
            type = "Null";
        }

        // Matching is case-insensitive but needs the exact spacing, for example "Level Up" becomes
        // LevelUp.
        type = type.ToLower();
        switch (type)
        {
            case "building collect":
                return NotificationType.BuildingCollect;
            case "drone collect":
                return NotificationType.DroneCollect;
            case "building ready":
                return NotificationType.BuildingReady;
            case "test product":
                return NotificationType.TestProduct;
            case "level up":
                return NotificationType.LevelUp;
            default:
                Debug.LogWarning("Notification type converted to none. Wrong conversion if not intended");
                return NotificationType.None;
        }
    }
    #endregion

    #region Serializable classes

    //Tips are the explanations showing up on mouseover in editor
    [System.Serializable]
    public class NotificationData
    {
        [Tooltip("Notification window title text")]
        public string title;
        [Tooltip("Used to group notifications so only one with same key is displayed at a time")]
        public string key;
        [Tooltip("Used to know what events to listen to")]
        public NotificationType notificationType;

        [Tooltip("Notification window message")]
        public string message;
        [Tooltip("Display priority (bigger = less priority)")]
        public int priority;

        [Tooltip("How much seconds till next notification of this type can be showned")]
        public int cooldown;
        [Tooltip("Notification window icon to display")]
        public Sprite icon;
        [Tooltip("How to interpret multiple condition")]
        public ConditionChecker.ConditionOperator conditionType;

        [Tooltip("Action for go to command")]
        public List<GoToActions.ActionData> goToActions;
        [Tooltip("Conditions to fulfill before notification is displayed (conditionType dictates how multiple condition are checked)")]
        public List<ConditionChecker.ConditionData> conditions;

        [HideInInspector]
        public double startTime;
        [HideInInspector]
        public string[] textArgs;
    }

    public enum NotificationType
    {
        None,
        BuildingCollect, //When any building can be collected. Notification gets removed if notification for building is deleted. filter with conditions for building (type and level)
        BuildingReady, //started building has no lifetime countdown
        DroneCollect, //Drones gain progress that can be collected back to one of your units. Notification gets removed if all units are done
        LevelUp,
        TestProduct,
    }
    #endregion
}
