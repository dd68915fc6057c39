/// <summary>
/// Production-building variant whose empty OnCollectEvents raises no can-collect event.
/// </summary>
public class BuildingComponent_ProdSimple_Entrance : BuildingComponent_ProdSimple
{

	public BuildingComponent_ProdSimple_Entrance ()
	{
	}

	public override void OnCollectEvents ()
	{
	}
}
