/// <summary>
/// A building offered in the build menu, with its build cost.
/// </summary>
public class BuildingWidgetBuildingItemData : Gfx2DListItemData
{
	public BuildingAsset building;

	public BuildingWidgetBuildingItemData(BuildingAsset _building)
	{
		building = _building;
	}

	/// <summary>
	/// The cost of the next instance, as the menu row shows it; free without a build component.
	/// </summary>
	public Cost GetBuildCost()
	{
		BuildingComponentAsset_Build buildAsset = building.GetSubAsset<BuildingComponentAsset_Build>();
		return buildAsset == null ? new Cost() : buildAsset.GetActionCost(0);
	}

	public bool CanAfford()
	{
		return StorageManager.Instance.CanAfford(GetBuildCost());
	}
}
