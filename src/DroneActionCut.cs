using UnityEngine;

/// <summary>
/// Drone action: cutting trees and clearing debris.
/// </summary>
[CreateAssetMenu(fileName = "DroneActionCut", menuName = "Builder/Drones/DroneActionCut", order = 1)]
public class DroneActionCut : DroneAction
{
    public override DroneActionType GetActionType()
    {
        return DroneActionType.Cut;
    }
}
