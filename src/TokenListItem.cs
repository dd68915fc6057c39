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
}
