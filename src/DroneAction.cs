using UnityEngine;

/// <summary>
/// A kind of work the hangar's drones can do on a building, bought once in the hangar: its price,
/// the park level and time it needs to unlock, and how it is shown. Each subclass is one kind of
/// work.
/// </summary>
public abstract class DroneAction : ScriptableObject
{
    public enum DroneActionType
    {
        Build,
        Break,
        Cut,
        Dry,
        Maintenance,
        Upgrade
    }

    /// <summary>
    /// ready makes the action available from the start, without buying it.
    /// </summary>
    [Header("Unlock")]
    public DroneActionStatusEnum status = DroneActionStatusEnum.locked;
    public int parkLevel;
    public Cost cost;
    /// <summary>
    /// Seconds from buying the action until drones can do it.
    /// </summary>
    public int unlockTime;
    public ProductAsset speedUpCurrency;
    public float speedUpMultiplier = 1.0f;

    [Header("Visuals")]
    public string alternateName;
    public Sprite actionSprite;
    public Sprite buildingSprite;
    public Color actionSpriteColor = Color.white;
    /// <summary>
    /// Localized text id shown on a drone busy with this action.
    /// </summary>
    public string droneActionBusyText;

    [Header("Tutorial")]
    public TutorialItemIdEnum tutorialItemId;
    public TutorialAsset tutorialAsset;

    public abstract DroneActionType GetActionType();
}
