/*
 * Shows one quest hero requirement in a list row: SetItem stores the data, then RefreshContent
 * sets the icon, a current/total count and a check mark.
 */
using UnityEngine;

public class HeroQuestListItem : Gfx2DListItem 
{
	public Gfx2DMesh_Sprite heroIcon;
	public Gfx2DMesh_Text heroCount;
	public Gfx2DMesh_Sprite checkIcon;

	public override void SetItem(Gfx2DListItemData itemData) 
	{
		base.SetItem(itemData);
		RefreshContent();
	}

	public override void RefreshContent ()
	{
		QuestHeroItemData heroData = data as QuestHeroItemData;
		// With neither sprite set, the icon keeps its old sprite.
		if(heroData.heroAsset != null && heroData.heroAsset.icon != null)
		{
			heroIcon.SetSprite(heroData.heroAsset.icon);
		}
		else if(heroData.defaultSprite != null)
		{
			heroIcon.SetSprite(heroData.defaultSprite);
		}
		heroCount.SetText(heroData.currentCount.ToString() + "/" + heroData.totalCount);
		
		checkIcon.gameObject.SetActive((heroData.currentCount >= heroData.totalCount));
	}
}
