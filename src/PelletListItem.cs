using UnityEngine;

/// <summary>
/// One pellet of the loading screen's progress row: the full pellet until the progress has passed it, the small one after.
/// </summary>
public class PelletListItem : Gfx2DListItem
{
	public Gfx2DMesh_Sprite pelletIcon;
	public Gfx2DMesh_Sprite smallPelletIcon;

	public override void RefreshContent()
	{
		base.RefreshContent();

		bool bSmall = ((PelletListItemData)data).bSmall;
		pelletIcon.gameObject.SetActive(!bSmall);
		smallPelletIcon.gameObject.SetActive(bSmall);
	}
}
