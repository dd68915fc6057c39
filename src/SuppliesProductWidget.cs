/*
 * Rebuilds the product list from SupplyManager's supplied products, keeping only unlocked ones and
 * ordering them by unlock time before adding the list items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SuppliesProductWidget: Gfx2DListCtrl_ReusableItems 
{
	[Tooltip("Controls how many locked items are visible(each step means next unlock level).")]
    public int offsetLevelSteps = 2;
    private List<ProductWithDuration> visibleProd = new List<ProductWithDuration>();

	public override void Refresh()
	{
		// Both the list items and the visible cache are cleared, so repeated refreshes don't
		// duplicate entries.
		Clear();
        visibleProd.Clear();
        foreach (var prod in SupplyManager.Instance.supplyManagerAsset.suppliedProducts)
        {
            if (prod.productAsset.IsLocked() == false)
            {
                visibleProd.Add(prod);
            }
        }

        visibleProd.Sort(SortFunc);

        foreach (var prod in visibleProd)
        {
            AddItem(new SuppliesProductItemData(prod), false);
        }

		base.Refresh();
        Rect2D.RefreshLayout(false);
	}

    private int SortFunc(ProductWithDuration x, ProductWithDuration y)
    {
        // Ascending order: an earlier unlockedTime gives a negative result and places x before y.
        return x.productAsset.unlockedTime.CompareTo(y.productAsset.unlockedTime);
    }
}
