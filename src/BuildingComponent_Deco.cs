/// <summary>
/// Building component that declares no members beyond BuildingComponent's.
/// </summary>
public class BuildingComponent_Deco : BuildingComponent
{

}
