/*
 * Fills a product tooltip in one of two layouts. Locked items show their name and the character
 * level that unlocks them; available items show name, production duration, first main cost and
 * stored amount. Open picks the layout from the product's lock state before opening at the given
 * position.
 */
using DorlaBex.UI;
using UnityEngine;

//This class is intended to display tool tip (brief description, time, cost) of each product item. 
//The type of display is controlled from the list it is part of. 
public class SuppliesProductItemTooltip : ProductItemTooltip 
{
    //Available State
    [Header("Available State")]
    public Gfx2DMesh_Text itemTitle;
    public Gfx2DMesh_Text itemDuration;
    public UICost itemCost;
    public GfxMeshTextWithFormat itemStorage;

    //Locked State
    [Header("Locked State")]
    public Gfx2DMesh_Text itemTitleLocked;
    public GfxMeshTextWithFormat itemLockedMessage;

    private ProductWithDuration prod;

    public void Open(ProductWithDuration _prod, Vector3 _pos)
    {
        prod = _prod;
        bool bLocked = false;
        if (prod != null)
        {
            bLocked = prod.productAsset.IsLocked();
        }
        // A null product opens in the Available layout with nothing filled in.
        currentType = bLocked ? TooltipType.Locked : TooltipType.Available;
        Open(_pos);
    }

    protected override void DoRefreshContent()
    {
        if (prod != null)
        {
            if (currentType == TooltipType.Locked)
            {
                itemTitleLocked.SetText(prod.productAsset.displayName);
                itemLockedMessage.SetText(prod.productAsset.GetUnlockCharacterLevel().ToString());
            }
            else
            {
                itemTitle.SetText(prod.productAsset.displayName);
                itemDuration.SetText(Util.DurationToString(prod.duration));
                // The duration's parent is laid out again after its text changes.
                itemDuration.Rect2D.parentRect.RefreshLayout(false);
                if (prod.productAsset.cost.mainCosts.Count > 0)
                {
                    // Only the first main cost is displayed; an empty cost list triggers an assert
                    // instead.
                    itemCost.Init(prod.productAsset.cost.mainCosts[0]);
                }
                else
                {
                    Util.Assert(false, "Product " + prod.productAsset.displayName + " has no mainCost");
                }
                itemStorage.SetText(StorageManager.Instance.GetStoredAmount(prod.productAsset));
            }
            Rect2D.RefreshLayout();
        }
        // The base refresh runs even when no product is set.
        base.DoRefreshContent();
    }
}
