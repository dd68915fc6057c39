/// <summary>
/// Gives a building the info buttons of the building menu; it has no state, and the buttons
/// come from the building menu asset.
/// </summary>
public class BuildingComponent_Info : BuildingComponent
{
}
