using UnityEngine;

/// <summary>
/// One row of the token shop: the tokens a package gives and its price.
/// </summary>
public class TokenListItem : Gfx2DListItem
{
	public class TokenListItemData : Gfx2DListItemData
	{
		public TokenPackagesAsset.TokenPackage package;

		public TokenListItemData(TokenPackagesAsset.TokenPackage _package)
		{
			package = _package;
		}
	}

	public Gfx2DMesh_Sprite tokenIcon;
	public Gfx2DMesh_Text amountText;
	public DorlaBex.UI.UICost price;

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);
		RefreshContent();
	}

	public override void RefreshContent()
	{
		base.RefreshContent();

		TokenListItemData itemData = data as TokenListItemData;
		if (itemData == null)
		{
			return;
		}
		tokenIcon.SetSprite(itemData.package.tokens.product.uiSprite);
		amountText.SetText("x" + itemData.package.tokens.amount.ToString());
		price.Init(itemData.package.price);
	}

	/// <summary>
	/// A click on the price buys the package with it; short of it, the player is told.
	/// </summary>
	public void OnBuy()
	{
		TokenListItemData itemData = data as TokenListItemData;
		if (StorageManager.Instance.CanAfford(itemData.package.price))
		{
			StorageManager.Instance.DeductCost(itemData.package.price);
			StorageManager.Instance.StoreProduct(itemData.package.tokens);
		}
		else
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(itemData.package.price, false));
		}
	}
}
