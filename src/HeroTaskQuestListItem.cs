/*
 * Shows one hero-task requirement of a quest as an icon, a "current/total" count and a check mark.
 * The check mark appears once the requirement is met, and the content is rebuilt each time an item
 * is assigned.
 */
using UnityEngine;

public class HeroTaskQuestListItem : Gfx2DListItem
{

	public Gfx2DMesh_Sprite taskIcon;

	public Gfx2DMesh_Text taskCount;

	public Gfx2DMesh_Sprite checkIcon;





    public override void SetItem( Gfx2DListItemData itemData )
    {
        base.SetItem(itemData);
        RefreshContent();
    }

	public override void RefreshContent()
	{
        QuestHeroTaskItemData i = data as QuestHeroTaskItemData;
        // The icon is chosen in this order: the task sprite, then the hero icon, then the default
        // sprite. If none of them is set, SetSprite is not called and the previous sprite stays.
        if (i.heroTaskAsset != null && i.heroTaskAsset.sprite != null)
        {
            this.taskIcon.SetSprite(i.heroTaskAsset.sprite);            
        }
        else if (i.heroAsset != null && i.heroAsset.icon != null)
        {
            this.taskIcon.SetSprite(i.heroAsset.icon);
        }
        else if (i.defaultSprite != null)
        {
            this.taskIcon.SetSprite(i.defaultSprite);
        }        
        this.taskCount.SetText(i.currentCount.ToString() + "/" + i.totalCount);
        // The check mark shows when the count reaches or passes the total, for example 3/3 or 4/3,
        // but not 2/3.
        this.checkIcon.gameObject.SetActive(i.currentCount >= i.totalCount);        
    }
        
}
