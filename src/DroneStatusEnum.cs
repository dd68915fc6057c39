/// <summary>
/// State of a drone slot: locked and buyable slots have no drone yet, available drones are owned
/// and free, busy ones work on a building, idle ones wait docked in the hangar.
/// </summary>
public enum DroneStatusEnum
{
    locked,
    buyable,
    available,
    busy,
    idle
}
