/*
 * Shows one required product as a list row: its icon, held versus required count, and a checkmark
 * or buy button depending on whether storage holds enough. SetItem stores the row data through the
 * base class, then RefreshContent reads current counts from StorageManager. OnBuy hands OnBuyYes
 * to TestConvertProducts as the callback, and OnBuyYes buys the shortfall and refreshes the row.
 */
using UnityEngine;
using static NWPDDNA;
using System.Collections.Generic;
using DorlaBex.UI;

public class RequiredProductListItemData: Gfx2DListItemData
{
	public ProductAmount productAmount;

	public RequiredProductListItemData(ProductAmount _productAmount)
	{
		productAmount = _productAmount;
	}
}

public class RequiredProductListItem: Gfx2DListItem
{
	public Gfx2DMesh_Sprite Icon;
	public Gfx2DMesh_Text Amount;

	public Gfx2DButton buttonBuy;
	public DorlaBex.UI.UICost buttonCost;
	public Gfx2DRect checkmark;

	/// <summary>
	/// Last alternate cost shown on buttonCost; it is updated only when stock is short, so it can
	/// be stale otherwise.
	/// </summary>
	ProductAmount requiredAmount;
	
	public RequiredProductListItemData RequiredProduct
	{
		get{ return data as RequiredProductListItemData;}
	}

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);
		// The row is activated before RefreshContent so the layout refresh runs on a visible
		// object.
		gameObject.SetActive(true);
		
		RefreshContent();
	}

	public override void RefreshContent()
	{
		Icon.SetSprite(RequiredProduct.productAmount.product.uiSprite);

		bool bHasEnough = HasRequired();
		// The buy button and checkmark appear only for products that need storage; for any other
		// product both stay hidden.
		if(StorageManager.Instance.RequiresStorage(RequiredProduct.productAmount.product))
		{
			buttonBuy.gameObject.SetActive(!bHasEnough);
			checkmark.gameObject.SetActive(bHasEnough);
		}
		else
		{
			buttonBuy.gameObject.SetActive(false);
			checkmark.gameObject.SetActive(false);
		}

		if(!bHasEnough)
		{
			// The alternate cost is computed only when stock is short, and it prices the part
			// missing.
			requiredAmount = StorageManager.Instance.GetAlternateCost(new List<ProductAmount>(){RequiredProduct.productAmount});
			buttonCost.Init(requiredAmount);
		}	

		// For example, 4 held of 10 required reads "4 / 10".
		Amount.SetText(StorageManager.Instance.GetStorageItemAmount(RequiredProduct.productAmount.product) + " / " + RequiredProduct.productAmount.amount);

		Rect2D.RefreshLayout();
	}

	bool HasRequired()
	{
		return StorageManager.Instance.GetStorageItemAmount(RequiredProduct.productAmount.product) >= RequiredProduct.productAmount.amount;
	}

	public void OnBuy()
	{
		StorageManager.Instance.TestConvertProducts(RequiredProduct.productAmount, OnBuyYes, TransactionEvent.SELL, false);
	}
	
	/// <summary>
	/// Buys only the shortfall, for example requiring 10 with 4 held stores 6, and alternateCost
	/// prices those 6. The products are stored only after DeductCost succeeds.
	/// </summary>
	void OnBuyYes()
	{
		ProductAmount alternateCost = StorageManager.Instance.GetAlternateCost(new List<ProductAmount>(){RequiredProduct.productAmount});

		int finalAmount = RequiredProduct.productAmount.amount - StorageManager.Instance.GetStorageItemAmount(RequiredProduct.productAmount.product);
		// The shortfall must fit in storage before any cost is deducted.
		if(StorageManager.Instance.CanStoreProduct(RequiredProduct.productAmount.product, finalAmount))
		{
			if(StorageManager.Instance.DeductCost(alternateCost))
			{
				ProductAmount buyItem = new ProductAmount(RequiredProduct.productAmount.product, finalAmount);
				StorageManager.Instance.StoreProduct(buyItem);				

				RefreshContent();
			}
		}
		else
		{
			// On a full store nothing is paid; the message names the product and the shortfall
			// amount.
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull
			 , new MessageBox.MessageBoxData(new ProductAmount(RequiredProduct.productAmount.product, finalAmount)));
		}
	}
}
