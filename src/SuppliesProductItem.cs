/*
 * Defines the list entry data for a supplied product and the list item that renders it. SetItem
 * stores the data, updates a TutorialItem id when the product has one, and calls RefreshContent.
 * RefreshContent sets the product icons and shows either the lock layer with its unlock level or
 * the unlock layer. Locked items cannot be selected or dragged, and dragging an unlocked item
 * hands its product and screen rect to the cargo widget.
 */
using DorlaBex.UI;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is only a data container that the Supplies UI Widget use in this game.
/// </summary>
public class SuppliesProductItemData : Gfx2DListItemData
{
	public ProductWithDuration product;
	public SuppliesProductItemData(ProductWithDuration _product)
	{
		product = _product;
	}
}

public class SuppliesProductItem : Gfx2DListItem
{
	private SuppliesHud _hud;

	public List<Gfx2DMesh_Sprite> productIcons;
	public Gfx2DMesh_Sprite lockLayer;
	public Gfx2DMesh_Sprite unlockLayer;
	public Gfx2DMesh_Text unlockText;
    public SuppliesCargoWidget suppliesCargoWidget;

    public bool IsLocked
    {
		get
        {
			SuppliesProductItemData itemData = data as SuppliesProductItemData;
			//if product does not have unlocked time defined, it is not part of supply. Ex. soft_currency
			return itemData.product != null && itemData.product.productAsset != null && itemData.product.productAsset.IsLocked();
		}
	}

    public SuppliesHud SuppliesHud
	{
        get
		{
			if (_hud == null)
			{
                // Found on first access by searching the parents, then cached.
                _hud = gameObject.FindFirstParentWithComponent<SuppliesHud>();
			}
			return _hud;
		}
    }

    public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);
		SuppliesProductItemData castData = data as SuppliesProductItemData;
		if (castData != null && castData.product != null)
		{
			ProductAsset prodAsset = castData.product.productAsset;
			TutorialItem tutItem = gameObject.GetComponent<TutorialItem>();
			if (tutItem != null && prodAsset.tutorialID.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
			{
				tutItem.itemId = prodAsset.tutorialID;
				// Toggling the object off and on reruns its components' OnDisable and OnEnable
				// after the id change.
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			}
		}
		RefreshContent();
	}

	public void SetProductIcons(Sprite sprite)
	{
		foreach (var elem in productIcons)
		{
			// A null sprite hides every product icon instead of clearing it.
			if (sprite != null)
			{
				elem.gameObject.SetActive(true);
				elem.SetSprite(sprite);
			}
			else
			{
				elem.gameObject.SetActive(false);
			}
		}
	}

	public override void RefreshContent()
	{
		if (data == null)
			return;

		SuppliesProductItemData castData = data as SuppliesProductItemData;
		ProductAsset prodAsset = castData.product.productAsset;

        // Both layers are made active while the icons are set and then hidden again; at most one
        // is shown again below.
        lockLayer.gameObject.SetActive(true);
        unlockLayer.gameObject.SetActive(true);

		SetProductIcons(prodAsset.uiSprite);
		lockLayer.gameObject.SetActive(false);
		unlockLayer.gameObject.SetActive(false);

        if (prodAsset == null)
        {
            return;
        }

        if (IsLocked)
        {
            lockLayer.gameObject.SetActive(true);
            unlockText.SetText(prodAsset.GetUnlockCharacterLevel().ToString());
        }
        else
        {
            unlockLayer.gameObject.SetActive(true);
        }

        // Locked items can't be dragged, and CanSelect applies the same rule to selection.
        isDraggable = !IsLocked;
        Rect2D.RefreshLayout();
	}
    //we will check if it is legal to toggle a selection
	//In this case - it cannot be selected if it is locked. 
	public override bool CanSelect()
	{
		return data != null && !IsLocked;
	}

	public override void OnDrag ()
	{
		if (suppliesCargoWidget != null)
		{
			suppliesCargoWidget.SetCurrentProduct((data as SuppliesProductItemData).product);
            // Transforms are synced first so that the unlock layer's screen rect is current when
            // it is passed to the cargo widget.
            Rect2D.UpdateFromTransformRecursive();
			suppliesCargoWidget.OnSupplyItemDrag (unlockLayer.Rect2D.GetScreenRect());
		}
	}



}
