/*
 * Displays one set of building-item fields. Each reference is optional: a missing one is skipped,
 * and each present element is hidden when its data is null or an empty string, otherwise it is
 * filled and its layout refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingWidgetBuildingItemState : MonoBehaviour
{
    public Gfx2DMesh_Text titleText;
    public ItemWithAmountListItem cost;

    public ItemWithAmountListItem populationRequirement;
    public ItemWithAmountListItem populationReward;
    public Gfx2DMesh_Text restriction;

    public Gfx2DMesh_Text unlockText;
    public Gfx2DMesh_Sprite icon;
    public Gfx2DMesh_Sprite notificationIcon;

    public void SetItem(BuildingWidgetBuildingItemStateData data)
    {
        if (titleText != null)
        {
            titleText.gameObject.SetActive(!string.IsNullOrEmpty(data.TitleString));
            if (!string.IsNullOrEmpty(data.TitleString)) titleText.SetText(data.TitleString);
        }

        if (cost != null)
        {
            // useColors is cleared even when the cost element ends up hidden.
            cost.gameObject.SetActive(data.Cost != null);
            cost.useColors = false;
            if (data.Cost != null)
            {
                cost.SetItem(data.Cost);
                cost.Rect2D.RefreshLayout();
            }
        }

        if (populationRequirement != null)
        {
            populationRequirement.gameObject.SetActive(data.Requirement != null);
            if (data.Requirement != null)
            {
                populationRequirement.SetItem(data.Requirement);
                populationRequirement.Rect2D.RefreshLayout();
            }
        }

        if (populationReward != null)
        {
            populationReward.gameObject.SetActive(data.Reward != null);
            if (data.Reward != null)
            {
                populationReward.SetItem(data.Reward);
                // A "+" is put in front of the text the reward item has just written, so the
                // prefix must come after SetItem.
                populationReward.amountText.SetText("+" + populationReward.amountText.text);
                populationReward.Rect2D.RefreshLayout();
            }
        }

        if (restriction != null)
        {
            restriction.gameObject.SetActive(!string.IsNullOrEmpty(data.RestrictionString));
            if (!string.IsNullOrEmpty(data.RestrictionString))
                restriction.SetText(data.RestrictionString);
        }

        // A null sprite leaves the previous icon in place rather than clearing it.
        if (icon != null && data.IconSprite != null)
        {
            icon.SetSprite(data.IconSprite);
        }

        if(unlockText != null)
        {
            unlockText.gameObject.SetActive(!string.IsNullOrEmpty(data.UnlockString));
            if(!string.IsNullOrEmpty(data.UnlockString))
                unlockText.SetText(data.UnlockString);
        }

        
    }


    internal void RefreshLayout()
    {        
        GetComponent<Gfx2DRect>().RefreshLayout();
    }
}
