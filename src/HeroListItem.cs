/*
 * Drives one row of a hero roster list. Each method looks up its hero again from CharacterManager
 * using `data.itemIndex`, so the row holds no hero reference of its own. `SetItem` stores the row
 * data and then redraws the row through `RefreshContent`, which sets the icons and the lock badge
 * from the hero's status. `Select` changes the background colour and draw depth, and for a
 * selected row it raises `onSelectHero`. `Update` recomputes `isDraggable` every frame, so
 * dragging follows status changes made between refreshes.
 */
using UnityEngine;
using DorlaBex.Utils;

public class HeroListItem : Gfx2DListItem
{
    public Color normalColor;
    public Color selectedColor;
    public Color disabledColor;
    public Color lowStaminaColor;

    public Gfx2DMesh_Sprite	characterIcon;
    public Gfx2DMesh_Sprite	lockIcon;
    public Gfx2DMesh_Sprite	bkgImg;
    public Gfx2DMesh_Sprite	abilityIcon;
    public Gfx2DMesh_Text	levelText;

    public Sprite doneSprite;
    public Sprite busySprite;
    public Sprite lockSprite;
    public Sprite unavailableSprite;

    public int unselectZOffset;

    public StringEvent onSelectHero =  new StringEvent();

    /// <summary>
    /// A selected row is drawn with zOffset -1 and `selectedColor`. A deselected row goes back to
    /// `unselectZOffset`, with `normalColor` if the hero is available and `disabledColor`
    /// otherwise. Both paths end with `UpdateZOffset`, which applies the new offset.
    /// </summary>
    public override void Select(bool bSelect)
    {
        HeroActor hero = CharacterManager.Instance.GetHero(data.itemIndex);

        if (bSelect)
        {
            bkgImg.SetColor(selectedColor);
            Rect2D.zOffset = -1;

            // Focus camera on hero if on building
            if (hero.heroStatus != HeroActor.HeroStatusEnum.available)
            {
                BuildingManager.Instance.FocusOnPosition(hero.transform.position);
            }

            // Listeners receive the hero asset's id string, not the row index.
            onSelectHero.Invoke(hero.heroAsset.id.Value);

        } else
        {
            Rect2D.zOffset = unselectZOffset;

            if (hero.heroStatus == HeroActor.HeroStatusEnum.available)
            {
                bkgImg.SetColor(normalColor);
            }
            else
            {
                bkgImg.SetColor(disabledColor);
            }
        }


        Rect2D.UpdateZOffset();
    }

    public override void SetItem(Gfx2DListItemData itemData )
    {
        // The base call stores `itemData` first, so the `data.itemIndex` lookup in
        // `RefreshContent` uses the new index.
        base.SetItem(itemData);

        RefreshContent();
    }

    public override void RefreshContent()
    {
        HeroActor hero					= CharacterManager.Instance.GetHero(data.itemIndex);
        characterIcon.SetSprite(hero.icon);
        if (abilityIcon != null)
        {
            abilityIcon.SetSprite(hero.heroUniverse.sprite);
        }

        // Only available heroes can be dragged out of the roster.
        isDraggable                     = (hero.heroStatus == HeroActor.HeroStatusEnum.available);

        // Update Icon Lock
        if (lockIcon != null)
        {
            if (hero.heroStatus == HeroActor.HeroStatusEnum.available)
            {
                lockIcon.gameObject.SetActive(false);
            }
            else
            {
                // The badge is shown for every non-available status. The locked case then hides it
                // again and swaps the portrait for `iconUnavailable`, so a locked hero has no
                // badge.
                lockIcon.gameObject.SetActive(true);

                switch (hero.heroStatus)
                {
                    case HeroActor.HeroStatusEnum.locked:
						characterIcon.SetSprite(hero.iconUnavailable);
                        lockIcon.gameObject.SetActive(false);
                    break;
                    // Heroes on a mission and heroes on a task share one badge rule: `doneSprite`
                    // once `IsTaskDone` reports true, `busySprite` until then.
                    case HeroActor.HeroStatusEnum.mission:
                    case HeroActor.HeroStatusEnum.task:
                    {
                        if (hero.IsTaskDone())
                        {
                            lockIcon.SetSprite(doneSprite);
                        }
                        else
                        {
                            lockIcon.SetSprite(busySprite);
                        }
                        break;
                    }
                    // Any other non-available status gets `unavailableSprite`.
                    default:
                        lockIcon.SetSprite(unavailableSprite);
                    break;
                }    
            }
        }
    }

    /// <summary>
    /// Recomputes draggability every frame without redrawing, so a hero whose status changes is
    /// blocked from dragging before the next `RefreshContent`.
    /// </summary>
    void Update()
    {
        HeroActor hero					= CharacterManager.Instance.GetHero(data.itemIndex);
        isDraggable                     = (hero.heroStatus == HeroActor.HeroStatusEnum.available);
    }
}
