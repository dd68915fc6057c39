/*
 * Keeps a list of notification presets in an asset made from the Unity editor menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NotificationSettings", menuName = "Notifications/Notification Settings")]
public class NotificationSettings : ScriptableObject
{
    public List<NotificationManager.NotificationData> notificationPresets;
}
