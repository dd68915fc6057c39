/// <summary>
/// A building category shown as a tab of the build menu.
/// </summary>
public class BuildingWidgetCategoryItemData : Gfx2DListItemData
{
	public BuildingCategory category;

	public BuildingWidgetCategoryItemData(BuildingCategory _category)
	{
		category = _category;
	}
}
