/// <summary>
/// Test building: every tap launches the fireworks a finished building gets.
/// </summary>
public class BuildingComponent_FireworkTester : BuildingComponent
{
	public override bool ProcessTap()
	{
		buildingInstance.InitFireworks();
		return base.ProcessTap();
	}
}
