using UnityEngine;

/// <summary>
/// Drone action: building or repairing a building.
/// </summary>
[CreateAssetMenu(fileName = "DroneActionBuild", menuName = "Builder/Drones/DroneActionBuild", order = 1)]
public class DroneActionBuild : DroneAction
{
    /// <summary>
    /// Plate icon of a building waiting for a repair.
    /// </summary>
    public Sprite buildingRepairSprite;

    public override DroneActionType GetActionType()
    {
        return DroneActionType.Build;
    }
}
