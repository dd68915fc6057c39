/// <summary>
/// Marks the building the player goes exploring from; it has no state, and its menu buttons
/// come from the building menu asset.
/// </summary>
public class BuildingComponent_Exploring : BuildingComponent
{
}
