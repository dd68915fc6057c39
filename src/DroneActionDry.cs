using UnityEngine;

/// <summary>
/// Drone action: drying a lake.
/// </summary>
[CreateAssetMenu(fileName = "DroneActionDry", menuName = "Builder/Drones/DroneActionDry", order = 1)]
public class DroneActionDry : DroneAction
{
    public override DroneActionType GetActionType()
    {
        return DroneActionType.Dry;
    }
}
