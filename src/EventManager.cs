using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Global game events: any object can listen to an event type and any object can trigger it,
/// passing one optional argument (usually the BuildingInstance concerned, or a cost list).
/// </summary>
public static class EventManager
{
    public enum EventTypes
    {
        BUILDING_SELECT,
        BUILDING_READY,
        BUILDING_FINISHED,
        BUILDING_DESTROY,
        BUILDING_CAN_COLLECT,
        BUILDING_COLLECTED,
        BUILDING_REWARD_READY,
        BUILDING_REMOVE_DRONE_QUEUE,
        DRONE_BUILDING_COLLECTED,
        DRONE_REWARDS_COLLECTED,
        PRODUCT_STORED,
        LEVELUP,
        REFUND,
        NOTIFICATION_ADDED,
        NOTIFICATION_REMOVED,
    }

    static Dictionary<EventTypes, UnityAction<object>> ms_listeners = new Dictionary<EventTypes, UnityAction<object>>();

    /// <summary>
    /// A listener added twice is called twice.
    /// </summary>
    public static void AddEventListener(EventTypes eventType, UnityAction<object> listener)
    {
        UnityAction<object> listeners;
        ms_listeners.TryGetValue(eventType, out listeners);
        ms_listeners[eventType] = listeners + listener;
    }

    /// <summary>
    /// Calls the listeners in the order they were added. Listeners belong to objects that never
    /// unregister, so one whose object has been destroyed is dropped instead of called. Listeners
    /// added while the event runs are called from the next trigger on.
    /// </summary>
    public static void TriggerEvent(EventTypes eventType, object arg = null)
    {
        UnityAction<object> listeners;
        if (!ms_listeners.TryGetValue(eventType, out listeners) || listeners == null)
        {
            return;
        }

        foreach (UnityAction<object> listener in listeners.GetInvocationList())
        {
            UnityEngine.Object target = listener.Target as UnityEngine.Object;
            if (listener.Target is UnityEngine.Object && target == null)
            {
                ms_listeners[eventType] -= listener;
                continue;
            }
            listener(arg);
        }
    }
}
