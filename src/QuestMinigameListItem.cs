/*
 * Shows a minigame requirement of a quest as an icon and a "count/total" text, rebuilt whenever an
 * item is assigned.
 */
using UnityEngine;

public class QuestMinigameListItem : Gfx2DListItem
{

	public Gfx2DMesh_Text minigameCount;

	public Gfx2DMesh_Sprite minigameIcon;

       

    public override void SetItem( Gfx2DListItemData itemData )
    {
        base.SetItem(itemData);
        RefreshContent();
    }

    public override void RefreshContent()
    {        
        QuestMinigameItemData i = ((QuestMinigameItemData)data);
        if (i.image != null)
        {
            minigameIcon.SetSprite(i.image);
        }
        else
        {
            // Without an image the icon object is deactivated, and this method never activates it
            // again.
            minigameIcon.gameObject.SetActive(false);
        }

        // A total of zero or less clears the text, while otherwise it reads like "2/5".
        if (i.total > 0)
        {
            minigameCount.SetText(i.count + "/" + i.total);
        }
        else
        {
            minigameCount.SetText(string.Empty);
        }
    }        
}
