using UnityEngine;

/// <summary>
/// Drone action: maintaining a building.
/// </summary>
[CreateAssetMenu(fileName = "DroneActionMaintenance", menuName = "Builder/Drones/DroneActionMaintenance", order = 1)]
public class DroneActionMaintenance : DroneAction
{
    public override DroneActionType GetActionType()
    {
        return DroneActionType.Maintenance;
    }
}
