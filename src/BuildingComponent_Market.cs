/// <summary>
/// Marks the market building; it has no state, and its menu buttons come from the building
/// menu asset.
/// </summary>
public class BuildingComponent_Market : BuildingComponent
{
}
