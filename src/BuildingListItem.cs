/*
 * Shows one quest building requirement in a list row: SetItem stores the data through the base
 * class, then RefreshContent draws the icon, a current/total count and a check mark.
 */
using UnityEngine;

public class BuildingListItem : Gfx2DListItem 
{
	public Gfx2DMesh_Sprite buildingIcon;
	public Gfx2DMesh_Text buildingCount;
	public Gfx2DMesh_Text buildingName;
	public Gfx2DMesh_Sprite checkIcon;

	public override void SetItem(Gfx2DListItemData itemData) 
	{
		base.SetItem(itemData);
		RefreshContent();
	}

	public override void RefreshContent ()
	{
		QuestBuildingItemData buildingData = data as QuestBuildingItemData;
		buildingName.gameObject.SetActive(false);
		
		// Image wins over category, and category over asset; with all three null the icon keeps
		// its previous sprite.
		if(buildingData.image != null)
		{
			buildingIcon.SetSprite(buildingData.image);
		}
		else if(buildingData.category != null)
		{
			buildingIcon.SetSprite(buildingData.category.uiSprite);
		}
		else if(buildingData.buildingAsset != null)
		{
			buildingIcon.SetSprite(buildingData.buildingAsset.uiSprite);
		}
		
		buildingCount.SetText(buildingData.currentCount.ToString() + "/" + buildingData.totalCount);
		
		checkIcon.gameObject.SetActive((buildingData.currentCount >= buildingData.totalCount));
	}
}
