/// <summary>
/// Component whose only own behaviour is returning the name "rail".
/// </summary>
public class BuildingComponent_Rail : BuildingComponent
{
	public BuildingComponent_Rail ()
	{
	}

	public override string GetComponentName ()
	{
		return "rail";
	}
}
