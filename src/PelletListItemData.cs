/// <summary>
/// One pellet of the loading screen's progress row; bSmall is set once the progress has passed it.
/// </summary>
public class PelletListItemData : Gfx2DListItemData
{
	public bool bSmall;
}
