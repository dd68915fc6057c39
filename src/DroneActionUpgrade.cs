using UnityEngine;

/// <summary>
/// Drone action: upgrading a building.
/// </summary>
[CreateAssetMenu(fileName = "DroneActionUpgrade", menuName = "Builder/Drones/DroneActionUpgrade", order = 1)]
public class DroneActionUpgrade : DroneAction
{
    public override DroneActionType GetActionType()
    {
        return DroneActionType.Upgrade;
    }
}
