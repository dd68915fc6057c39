/// <summary>
/// Marks the missions building; it has no state, and its menu buttons come from the building
/// menu asset.
/// </summary>
public class BuildingComponent_Missions : BuildingComponent
{
}
