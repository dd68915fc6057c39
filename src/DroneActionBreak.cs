/*
 * Rock-breaking drone action, creatable as an asset from the Builder/Drones menu; it only adds its
 * action type.
 */
using UnityEngine;

/// <summary>
/// Drone action: breaking rocks.
/// </summary>
[CreateAssetMenu(fileName = "DroneActionBreak", menuName = "Builder/Drones/DroneActionBreak", order = 1)]
public class DroneActionBreak : DroneAction
{
    public override DroneActionType GetActionType()
    {
        return DroneActionType.Break;
    }
}
