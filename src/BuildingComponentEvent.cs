/// <summary>
/// Moments of a building's life that can start a tutorial item.
/// </summary>
public enum BuildingComponentEvent
{
    ON_ACCEPT,
    ON_FINISH,
    ON_DEMAND,
    ON_BUILDING_UNLOCK
}
