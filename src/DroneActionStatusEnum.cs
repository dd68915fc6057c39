/// <summary>
/// State of a drone action in the hangar: locked below its park level, buyable once reached,
/// pending while its unlock timer runs, ready when drones can do it.
/// </summary>
public enum DroneActionStatusEnum
{
    locked,
    buyable,
    pending,
    ready
}
