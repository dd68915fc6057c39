/*
 * Keeps the game's pending local notifications in an in-memory list and saves it as JSON after
 * each change. The list is handed to the native notification system only when the app is paused,
 * and all native alarms are cancelled again on resume. Each kind of notification takes its channel
 * numbers from its own numeric pool, and an entry is found again by pool and emitter id. While the
 * game runs, Update drops entries that are about to fire and pushes repeating ones forward, and
 * pausing an entry freezes its countdown. A time delegate must be set before Init, because every
 * stored time is an absolute value on that clock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationManager : ManagerBase
{
    /// <summary>
    /// Set in Awake and set back to null by Init when no time function was given.
    /// </summary>
    static private LocalNotificationManager s_instance       = null;

    /// <summary>
    /// Channel pools: each kind takes ids upward from its base value, and GetGroupIdforNotification
    /// maps a channel back to its base.
    /// </summary>
    const int CHANNEL_POOL_DEFAULT_FIRST    = 0;

    const int CHANNEL_POOL_PRODUCT_FIRST    = 1000000;

    const int CHANNEL_POOL_DRONE_FIRST      = 2000000;

    const int CHANNEL_POOL_PRODUCTION_FIRST = 3000000;

    const int CHANNEL_POOL_MISSION_FIRST    = 4000000;

    const int CHANNEL_POOL_SHIP_FIRST       = 5000000;

    const int CHANNEL_POOL_CARAVAN_FIRST    = 6000000;

    // Workshop notifications
    const int CHANNEL_POOL_WORKSHOP         = 7000000;

    /// <summary>
    /// Seconds added to a drone's action time before its notification fires.
    /// </summary>
    const int DRONE_ANIMATION_DELAY         = 15;
    /// <summary>
    /// A saved cache whose version differs from this is ignored on load.
    /// </summary>
    const int NOTIFICATIONS_SAVE_VERSION    = 2;
    const string NOTIFICATIONS_SAVE_FILENAME = "/local_notifications.dat";

    /// <summary>
    /// Returns the current time in seconds; timeToShow and pauseTime are absolute values on this
    /// clock.
    /// </summary>
    GetTimeFunction UtcTime;

    [Tooltip("with how many seconds before the alarm will trigger we cancel it, if we are in the game")]
    public float timeRemoveAlarmBeforeTrigger   = 5f;
    /// <summary>
    /// Looked up by type in GetNotificationText, where the first entry with a matching type wins.
    /// </summary>
    public List<NotificationTexts> notificationTexts;

    int notificationSaveVersion;
    LocalNotificationSystem m_notificationSystem;

    [Serializable]
    public class NotificationTexts
    {
        public NotificationType type;
        /// <summary>
        /// Used as a format string; the drone path puts the building display name in as {0}.
        /// </summary>
        public string title = "None";
        [Tooltip("Used for more than one product")]
        public string message = "None";
        [Tooltip("Used for single product")]
        public string secondaryMessage = "None";
    }

    [Serializable]
    public class NotificationsCache
    {
        public int version;
        public List<NotificationData> notificationsList;
        public List<int> channels;
    }

    [Serializable]
    public class NotificationData
    {
        public int      channel;
        /// <summary>
        /// Absolute time on the UtcTime clock; on pause it is turned into a remaining delay.
        /// </summary>
        public double   timeToShow;
        public string   title;
        public string   messgae;
        public string   idEmiterObject;
        /// <summary>
        /// Above 0 means paused at that time; -1 means running.
        /// </summary>
        public double   pauseTime;

        public bool             isRepeating;
        public ELocalNotificationRepeatInterval    repeatingInterval;
        public bool             hasSound;

		/// <summary>
		/// Building instance id, or -1 when the entry is not tied to a building.
		/// </summary>
		public int building;
    };

    public delegate double GetTimeFunction();

    public enum NotificationType
    {
        Drone       = 0,
        Building    = 1,
        HeroTask    = 2,
        Courier     = 3,
        Production  = 4,
        Repair      = 5,
        TokenReady  = 6,
        Workshop    = 7,
    }

    List<NotificationData>  m_notificationsList          = new List<NotificationData>();
    /// <summary>
    /// Compares against the pool bases from highest to lowest, so 2000005 maps to 2000000, and any
    /// value below 1000000, including -1, maps to 0.
    /// </summary>
    int GetGroupIdforNotification(int id)
    {
        if(id >= CHANNEL_POOL_WORKSHOP)
        {
            return CHANNEL_POOL_WORKSHOP;
        }
        else
        if(id >= CHANNEL_POOL_CARAVAN_FIRST)
        {
            return CHANNEL_POOL_CARAVAN_FIRST;
        }
        else
        if(id >= CHANNEL_POOL_SHIP_FIRST)
        {
            return CHANNEL_POOL_SHIP_FIRST;
        }
        else
        if(id >= CHANNEL_POOL_MISSION_FIRST)
        {
            return CHANNEL_POOL_MISSION_FIRST;
        }
        else
        if(id >= CHANNEL_POOL_PRODUCTION_FIRST)
        {
            return CHANNEL_POOL_PRODUCTION_FIRST;
        }
        else
        if(id >= CHANNEL_POOL_DRONE_FIRST)
        {
            return CHANNEL_POOL_DRONE_FIRST;
        }
        else
        if(id >= CHANNEL_POOL_PRODUCT_FIRST)
        {
            return CHANNEL_POOL_PRODUCT_FIRST;
        }

        return CHANNEL_POOL_DEFAULT_FIRST;
    }

    static public LocalNotificationManager Instance
    {
        get { return s_instance; }
    }

    private string notificationsSaveFileName
    {
        get { return Application.persistentDataPath + NOTIFICATIONS_SAVE_FILENAME; }
    }

    public void SetNotificationSaveVersion(int version)
    {
        notificationSaveVersion = version;
    }

    void Awake()
    {
        s_instance = this;
    }

    /// <summary>
    /// Sets the clock and save version first, because Init refuses to run without a time function.
    /// </summary>
    public override void OnInit()
    {
		SetTimeFunction(() => { return TimeManager.UtcTime; });
        SetNotificationSaveVersion(NOTIFICATIONS_SAVE_VERSION);
        Init();
    }
    
    void OnEnable()
    {
		SetTimeFunction(() => { return TimeManager.UtcTime; });
        SetNotificationSaveVersion(NOTIFICATIONS_SAVE_VERSION);
    }

    void OnDisable()
    {
		Instance.SetTimeFunction(() => { return TimeManager.UtcTime; });
        SetNotificationSaveVersion(NOTIFICATIONS_SAVE_VERSION);
    }

    /// <summary>
    /// On pause, each running entry is sent natively with delay timeToShow minus now (1000 - 940
    /// sends 60 s); paused entries are skipped so frozen timers don't fire. The save then also
    /// records the native channel ids. On resume all native alarms are cancelled, since in-game
    /// tracking takes over again.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)//pause
        {
            for(int i = 0; i < m_notificationsList.Count; i ++)
            {
                if(m_notificationsList[i].pauseTime > 0)
                {
                    continue;
                }
                SendNotification(m_notificationsList[i].channel, 
                    m_notificationsList[i].timeToShow - UtcTime(), 
                    m_notificationsList[i].title, 
                    m_notificationsList[i].messgae, 
                    m_notificationsList[i].isRepeating, 
                    m_notificationsList[i].repeatingInterval, 
                    m_notificationsList[i].hasSound);
            }

            SaveNotificationsList();
        }
        else//activate
        {            
            CancelAllNotifications();
        }
    }

    /// <summary>
    /// Returns the highest channel already used in the pool plus one, or the pool base plus one
    /// when the pool is empty; drone channels 2000001 and 2000003 give 2000004.
    /// </summary>
    int GetNextNotificationId(int groupId)
    {
        int max = groupId;
        for(int i = 0; i < GetNotificationListCount(); i ++)
        {
            NotificationData data = GetNotificationData(i);
            int id = GetGroupIdforNotification(data.channel);
            if(id == groupId && max < data.channel)
            {
                max = data.channel;
            }
        }
        int ret = max + 1;
        return ret;
    }

    /// <summary>
    /// Lowest channel in the pool whose emitter matches; an empty idEmiterObject matches every
    /// entry. Returns -1 when nothing matches, and pool channels from GetNextNotificationId are
    /// never -1, so a cancel with it finds nothing.
    /// </summary>
    int GetFirstNotificationId(int groupId, string idEmiterObject)
    {
        int min = int.MaxValue;
        for(int i = 0; i < GetNotificationListCount(); i ++)
        {
            NotificationData data = GetNotificationData(i);
            if(idEmiterObject.Length > 0 && data.idEmiterObject != idEmiterObject)
            {
                continue;
            }

            int id = GetGroupIdforNotification(data.channel);
            if(id == groupId && min > data.channel)
            {
                min = data.channel;
            }
        }

        return min == int.MaxValue ? -1 : min;
    }
	
	public void ScheduleHeroNotification(HeroActor hero, TaskAsset task, NotificationType type)
    {
     }
    
    public void CancelHeroNotification(HeroActor hero)
    {
    }

    /// <summary>
    /// Uses the default pool keyed by itemID; the title and message are used as they are, without
    /// formatting.
    /// </summary>
    public void ScheduleSimpleNotification(double duration, string itemID, NotificationType type)
    {
        NotificationTexts notificationText = GetNotificationText(type);
        ScheduleLocalNotification(
            GetNextNotificationId(CHANNEL_POOL_DEFAULT_FIRST), 
            itemID, 
            duration, 
            notificationText.title, 
            notificationText.message, 
            -1,
            false, 
            ELocalNotificationRepeatInterval.MINUTE, 
            true);
    }

    /// <summary>
    /// Removes only the lowest-channel entry for this item.
    /// </summary>
    public void CancelSimpleNotification(string itemID)
    {
        CancelScheduledNotification(GetFirstNotificationId(CHANNEL_POOL_DEFAULT_FIRST, itemID));
    }

    public void ScheduleCurierNotification(double duration, string itemID, string productsAmounth, NotificationType type)
    {
    }

    public void CancelCurierNotification(string itemID)
    {
    }

    /// <summary>
    /// When no entry matches, returns a fresh object whose texts are "None".
    /// </summary>
    public NotificationTexts GetNotificationText(NotificationType type)
    {
        foreach(NotificationTexts notification in notificationTexts)
        {
            if(notification.type == type)
            {
                return notification;
            }
        }
        return new NotificationTexts();
    }

    // DRONES
    public void ScheduleDroneNotification(BuildingComponent_DroneClient droneClientComp, NotificationType type, DroneLogic ignoreDrone = null)
    {
		// Nothing is scheduled when no action time remains.
		if(droneClientComp.GetActionTime() <= 0)
        {
            return;
        }

        BuildingComponentAsset_DroneClient droneClient = droneClientComp.asset as BuildingComponentAsset_DroneClient;
        
        NotificationTexts notificationTexts         = GetNotificationText(type);
        string title    = string.Format(notificationTexts.title, droneClientComp.buildingInstance.buildingAsset.displayName);      
        string message  = string.Format(notificationTexts.message, droneClientComp.buildingInstance.buildingAsset.displayName);

        // Removes the building's earlier drone entry before adding the new one, so each call
        // leaves one entry for the building.
        CancelDroneNotification(droneClientComp.buildingInstance.id.ToString());
        ScheduleLocalNotification(
            GetNextNotificationId(CHANNEL_POOL_DRONE_FIRST),
            droneClientComp.buildingInstance.id.ToString(),
            droneClientComp.GetActionTime() + DRONE_ANIMATION_DELAY,
            title,
            message,
			droneClientComp.buildingInstance.id,
            false, 
            ELocalNotificationRepeatInterval.MINUTE, 
            true);
    }

    // WORKSHOP
    public void ScheduleWorkshopNotification(BuildingComponent_Workshop workshop, NotificationType type)
    {
        NotificationTexts notificationTexts         = GetNotificationText(type);
        string title    = string.Format(notificationTexts.title);      
        string message  = string.Format(notificationTexts.message);

        CancelWorkshopNotification();
        
        // Ends as the latest remaining finish time among busy orders: busy orders finishing in 120
        // s and 300 s give 300. Orders already past due never lower it below 0.
        double time = 0.0;
        foreach(BuildingComponent_Workshop.OrderData order in workshop.orders)
        {
            if(order.status != BuildingComponentAsset_Workshop.OrderStatus.Bussy)
            {
                continue;
            }
            double newTime = order.startTime + order.duration - TimeManager.UtcTime;
            if(newTime >= time)
            {
                time = newTime;
            }
        }
        
        // Emitter "0" marks the single workshop entry, which CancelWorkshopNotification finds
        // again.
        ScheduleLocalNotification(
            GetNextNotificationId(CHANNEL_POOL_WORKSHOP),
            "0",
            time,
            notificationTexts.title,
            message,
			-1, 
            false, 
            ELocalNotificationRepeatInterval.MINUTE, 
            true);
    }

    public void CancelWorkshopNotification()
    {
        CancelScheduledNotification(GetFirstNotificationId(CHANNEL_POOL_WORKSHOP, "0"));
    }

    /// <summary>
    /// For each entry tied to a building, finds that building by id and has DroneLogic.helper
    /// recompute its completion time, passing the given drone on.
    /// </summary>
    public void RecalculateBuildingNotificationTimes(DroneLogic drone = null)
    {
        foreach(NotificationData notificationData in m_notificationsList)
        {
            if(notificationData.building != -1)
            {
                BuildingInstance theBuilding = null;
                foreach(BuildingInstance building in BuildingManager.Instance.buildingList)
                {
                    if(building.id == notificationData.building)
                    {
                        theBuilding = building;
                        break;
                    }
                }
                if(theBuilding)
                {
                   DroneLogic.helper.RecalculateCompletionTime(theBuilding, drone);
                }
            }
        }
    }

    /// <summary>
    /// Removes the lowest drone channel whose emitter is this building id string.
    /// </summary>
    public void CancelDroneNotification(string id)
    {
        CancelScheduledNotification(GetFirstNotificationId(CHANNEL_POOL_DRONE_FIRST, id));
    }
    

    // PRODUCTION
    public void ScheduleAdvancedProductionNotification(double duration, int numberOfProducts, string productName, NotificationType type)
    {
        NotificationTexts notificationText = GetNotificationText(type);
        string message;
        // With more than one product, message gets the count (3 puts "3" in {0}); otherwise
        // secondaryMessage gets the product name.
        if(numberOfProducts > 1)
        {
            message = string.Format(notificationText.message, numberOfProducts.ToString());
        }
        else
        {
            message = string.Format(notificationText.secondaryMessage, productName);
        }
        // Replaces the single production entry keyed "0".
        CancelAdvancedProductionNotification(null);
        ScheduleLocalNotification(
            GetNextNotificationId(CHANNEL_POOL_PRODUCTION_FIRST),
            "0",
            duration,
            notificationText.title,
            message, 
            -1,
            false, 
            ELocalNotificationRepeatInterval.MINUTE, 
            true);
    }

    /// <summary>
    /// Counts filled cook slots across all advanced production components and schedules for the
    /// longest remaining time among them. prodName ends as the last counted product's name. With
    /// nothing cooking, it schedules a delay of 0 with count 0, which uses secondaryMessage with an
    /// empty name.
    /// </summary>
    public void UpdateProductionNotification()    
    {
        List<BuildingComponent_ProdAdvanced> advanceProductionComponents = new List<BuildingComponent_ProdAdvanced>();
        foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
        {
            BuildingComponent_ProdAdvanced prodAdv = building.GetComponent<BuildingComponent_ProdAdvanced>();
            if (prodAdv)
            {
                advanceProductionComponents.Add(prodAdv);
            }
        }

        double duration = 0;
        int products    = 0;
        string prodName = string.Empty;
        foreach(BuildingComponent_ProdAdvanced prodAdv in advanceProductionComponents)
        {
            foreach (BuildingComponent_ProdAdvanced.ProdData prodData in prodAdv.cookList)
            {
                if (prodData.product == null)
                {
                    continue;
                }
                products ++;
                BuildingComponentAsset_ProdAdvanced prodAdvAsset = prodAdv.GetAsset();
                ProductWithDuration productWithDuration = prodAdvAsset.GetProductData(prodData.product);
                // the asset specifys how much it takes to get out
                double prodTime = productWithDuration.duration;
                // put back how much it already did
                prodTime = prodData.startTime + prodTime - TimeManager.UtcTime;
                if(duration < prodTime)
                {
                    duration = prodTime;
                }
                prodName = prodData.product.displayName;
            }
        }
        ScheduleAdvancedProductionNotification(duration, products, prodName, NotificationType.Production);
        
    }

    public void CancelAdvancedProductionNotification(BuildingComponent_ProdAdvanced prodComp)
    {
        CancelScheduledNotification(GetFirstNotificationId(CHANNEL_POOL_PRODUCTION_FIRST, "0"));
    }    

    /// <summary>
    /// Pauses every entry whose emitter is this building's id string.
    /// </summary>
    public void PauseProductionNotifications(BuildingComponent_Production prodComp)
    {
        PauseScheduleNotification(prodComp.buildingInstance.id.ToString());
    }

    public void UnpauseProductionNotifications(BuildingComponent_Production prodComp)
    {
        UnpauseScheduleNotification(prodComp.buildingInstance.id.ToString());
    }

    public void CancelProductionNotification(BuildingComponent_Production prodComp)
    {
        // Targets entries keyed by building id, unlike the advanced production entry keyed "0".
        CancelScheduledNotification(GetFirstNotificationId(CHANNEL_POOL_PRODUCTION_FIRST, prodComp.buildingInstance.id.ToString()));
    }
	
	
    // MISSION NOTIFICATIONS

    public void ScheduleMissionEndNotification(Mission mission)
    {
        // Delay is mission.duration seconds, with fixed English texts.
        ScheduleLocalNotification(
            GetNextNotificationId(CHANNEL_POOL_MISSION_FIRST),
            mission.id.ToString(),
            mission.duration,
            "Mission Completed!",
            "Character returned from mission!",
            -1, 
            false, 
            ELocalNotificationRepeatInterval.MINUTE, 
            true);
    }

    public void CancelMissionEndNotification(Mission mission)
    {
        CancelScheduledNotification(GetFirstNotificationId(CHANNEL_POOL_MISSION_FIRST, mission.id.ToString()));
    }
	
    
    public void SetTimeFunction(GetTimeFunction utcTime)
    {
        UtcTime     = utcTime;
    }


    // Use this for initialization
    public void Init()
    {
        // Without a clock, Init logs an error, clears the singleton and returns before any system
        // is created.
        if(UtcTime == null)
        {
            Debug.LogError(" Get time function should be set BEFORE starting the script.");
            s_instance = null;
            return;
        }

        m_notificationSystem    = new LocalNotificationSystem_Android();
        
        // Loading comes before the native cancel, so channel ids saved in the last session are
        // known and their alarms are cleared.
        LoadNotificationsList();

        if(m_notificationSystem != null)
        {
            m_notificationSystem.Init();
        }

        CancelAllNotifications();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateNotificationsList();
    }

    /// <summary>
    /// Replaces the first entry with the same channel and stores now + time as an absolute time,
    /// unpaused, then saves. Nothing is sent natively here; that happens only on pause.
    /// </summary>
    public void ScheduleLocalNotification(int channel, string idEmiterObject, double time, string title, string message, int buildingInstance = -1, bool isRepeating = false, ELocalNotificationRepeatInterval repeatingInterval = ELocalNotificationRepeatInterval.MINUTE, bool hasSound = true)
    {
        for(int i = 0; i < m_notificationsList.Count; i ++)
        {
            if(m_notificationsList[i].channel == channel)
            {
                m_notificationsList.RemoveAt(i);
                break;
            }
        }

        NotificationData data   = new NotificationData();
        data.channel            = channel;
        data.timeToShow         = UtcTime() + time;
        data.title              = title;
        data.messgae            = message;
        data.isRepeating        = isRepeating;
        data.repeatingInterval  = repeatingInterval;
        data.hasSound           = hasSound;
        data.idEmiterObject     = idEmiterObject;
        data.pauseTime          = -1;
		data.building 			= buildingInstance;
        m_notificationsList.Add(data);

        SaveNotificationsList();
    }

    /// <summary>
    /// Removes the first matching entry and saves; does nothing when there is no match.
    /// </summary>
    public void CancelScheduledNotification(int channel)
    {
        for(int i = 0; i < m_notificationsList.Count; i ++)
        {
            if(m_notificationsList[i].channel == channel)
            {
                m_notificationsList.RemoveAt(i);
                SaveNotificationsList();
                break;
            }
        }
    }

    /// <summary>
    /// Stamps now as pauseTime on running entries for the channel. It returns true only when
    /// something was paused and the caller chose not to save, so batch callers can save once at the
    /// end.
    /// </summary>
    public bool PauseScheduleNotification(int channel, bool shouldSave)
    {
        bool ret    = false;
        for(int i = 0; i < m_notificationsList.Count; i ++)
        {
            if(m_notificationsList[i].channel == channel)
            {
                if(m_notificationsList[i].pauseTime > 0)
                    continue;
                m_notificationsList[i].pauseTime = UtcTime();
                ret = true;
            }
        }

        if(ret && shouldSave)
            SaveNotificationsList();

        return ret && !shouldSave;
    }

    public void PauseScheduleNotification(string idEmiterObject)
    {
        bool ret    = false;
        for(int i = 0; i < m_notificationsList.Count; i ++)
        {
            // An empty id matches and pauses every entry.
            if(idEmiterObject.Length <= 0 || m_notificationsList[i].idEmiterObject == idEmiterObject)
            {
                ret |= PauseScheduleNotification(m_notificationsList[i].channel, false);
            }
        }
        if(ret)
            SaveNotificationsList();
    }

    /// <summary>
    /// Pushes timeToShow forward by the paused span: paused at 100, resumed at 160 with timeToShow
    /// 200 gives 260.
    /// </summary>
    public bool UnpauseScheduleNotification(int channel, bool shouldSave)
    {
        bool ret    = false;
        for(int i = 0; i < m_notificationsList.Count; i ++)
        {
            if(m_notificationsList[i].channel == channel)
            {
                if(m_notificationsList[i].pauseTime <= 0)
                    continue;
                double pauseTime = UtcTime() - m_notificationsList[i].pauseTime;
                m_notificationsList[i].timeToShow += pauseTime;
                m_notificationsList[i].pauseTime = -1;
                ret = true;
            }
        }

        if(ret && shouldSave)
            SaveNotificationsList();

        return ret && !shouldSave;
    }

    public void UnpauseScheduleNotification(string idEmiterObject)
    {
        bool ret    = false;
        for(int i = 0; i < m_notificationsList.Count; i ++)
        {
            // Unlike pause, an empty id here matches only entries whose emitter id is also empty.
            if(m_notificationsList[i].idEmiterObject == idEmiterObject)
            {
                ret |= UnpauseScheduleNotification(m_notificationsList[i].channel, false);
            }
        }
        if(ret)
            SaveNotificationsList();
    }

    /// <summary>
    /// Clears only the in-game list and its save; native alarms are left as they are.
    /// </summary>
    public void CancelAllScheduledNotifications()
    {
        m_notificationsList.Clear();
        SaveNotificationsList();
    }

	/// <summary>
	/// time is a delay in seconds. Nothing is sent when notifications are off in settings or there
	/// is no native system.
	/// </summary>
	private void SendNotification(int channel, double time, string title, string message, bool isRepeating, ELocalNotificationRepeatInterval repeatingInterval = ELocalNotificationRepeatInterval.MINUTE, bool hasSound = true)
    {
		if(!MainGameObject.Instance.settingsData.notifications)
        {
            return;
        }

        if(m_notificationSystem == null)
        {
            return;
        }

        m_notificationSystem.ScheduleLocalNotification(channel, time, title, message, isRepeating, repeatingInterval, hasSound);
    }

    public void CancelAllNotifications()
    {
        if(m_notificationSystem == null)
        {
            return;
        }
        m_notificationSystem.CancelAllScheduledNotifications();
    }

    void UpdateNotificationsList()
    {
        bool hasChanged     = false;
        // Walks backward so RemoveAt doesn't shift entries that are still to be checked.
        for(int i = m_notificationsList.Count - 1; i >= 0; i --)
        {
            if(m_notificationsList[i].pauseTime > 0)
            {
                continue;
            }
            // With timeToShow 1000 and a window of 5, the entry is handled once now reaches 995,
            // so it is gone before any pause could send it natively.
            if(UtcTime() >= m_notificationsList[i].timeToShow - timeRemoveAlarmBeforeTrigger)
            {
                if(m_notificationsList[i].isRepeating)
                {
                    // Moves forward by one interval per frame.
                    m_notificationsList[i].timeToShow += GetTimeFromRepeatingInterval(m_notificationsList[i].repeatingInterval);
                }
                else
                {
                    m_notificationsList.RemoveAt(i);
                }
                hasChanged  = true;
            }
        }

        if(hasChanged)
        {
            SaveNotificationsList();
        }
    }

    /// <summary>
    /// Rewrites the whole file on each call, including the native channel ids.
    /// </summary>
    void SaveNotificationsList()
    {
        NotificationsCache cache    = new NotificationsCache();
        cache.version               = notificationSaveVersion;
        cache.notificationsList     = m_notificationsList;

        if(m_notificationSystem != null)
        {
            cache.channels = m_notificationSystem.notificationIds;
        }
        else
        {
            cache.channels = new List<int>();
        }

        System.IO.File.WriteAllText(notificationsSaveFileName, JsonUtility.ToJson(cache));
    }

    /// <summary>
    /// A missing file keeps the current list; unparsable JSON (ArgumentException) or an old version
    /// leaves the list empty.
    /// </summary>
    void LoadNotificationsList()
    {
        if (System.IO.File.Exists(notificationsSaveFileName))
        {
            m_notificationsList.Clear();
            NotificationsCache cache = null;
            try
            {
                cache = JsonUtility.FromJson<NotificationsCache>(System.IO.File.ReadAllText(notificationsSaveFileName));
            }
            catch (ArgumentException)
            {
                cache = null;
            }
            if(cache != null && cache.version == notificationSaveVersion)
            {
                m_notificationsList = cache.notificationsList;
                if(m_notificationSystem != null)
                {
                    m_notificationSystem.notificationIds = cache.channels;
                }
            }
        }
    }

    /// <summary>
    /// Interval in seconds; an unknown value logs an error and falls back to 60.
    /// </summary>
    public double GetTimeFromRepeatingInterval(ELocalNotificationRepeatInterval repeatInterval)
    {
        switch(repeatInterval)
        {
            case ELocalNotificationRepeatInterval.MINUTE:
            {
                return 60;
            }
            case ELocalNotificationRepeatInterval.HOUR:
            {
                return 3600;
            }
            case ELocalNotificationRepeatInterval.DAY:
            {
                return 86400;
            }
            case ELocalNotificationRepeatInterval.WEEK:
            {
                return 604800;
            }
        }
        Debug.LogError("LocalNotificationManager - repeatInterval " + repeatInterval + " is not treated!");
        return 60;
    }

    public int GetNotificationListCount()
    {
        return m_notificationsList.Count;
    }

    public NotificationData GetNotificationData(int index)
    {
        return m_notificationsList[index];
    }
}
