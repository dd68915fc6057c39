/*
 * Fills the level-up window when it opens. It first closes any open building HUD. It then lists
 * buildings whose first player-level restriction equals the new level, and products that were
 * locked one level earlier and unlock now. Finally it shows that level's rewards and formats the
 * title with the level. Closing while a tutorial is active closes every window.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelUpWindowContent : NWPWindowContent
{
	public	Gfx2DListCtrl		itemList;
	public	Gfx2DListCtrlLite	rewardItemList;
	public	Gfx2DMesh_Text		levelText;
	
	public	string			newLevelText;

	/// <summary>
	/// Only the first restriction entry is compared. A building with no build component, or with no
	/// restrictions, is never listed.
	/// </summary>
	bool TestBuilding (BuildingAsset buildingAsset, int iLevel)
	{
		BuildingComponentAsset_Build	buildingBuildAsset = buildingAsset.GetSubAsset<BuildingComponentAsset_Build>();
		if (buildingBuildAsset != null && buildingBuildAsset.playerLevelRestrictions != null && buildingBuildAsset.playerLevelRestrictions.Count > 0)
		{
			return buildingBuildAsset.playerLevelRestrictions[0].playerLevel == iLevel;
		}

		return false;
	}
	
	bool TestProduct (ProductAsset product, int iLevel)
	{
		// A product is listed only if it was locked at the previous level and its unlock level
		// equals the new one. For example, at level 5, a product unlocking at 5 that is locked at
		// level 4 is listed.
		if (!product.IsLocked (GameplayManager.Instance.player.CurrentLevel-1))
		{
			return false;
		}

		return product.GetUnlockCharacterLevel() == iLevel ;
	}

	void AddItem (string text, Sprite sprite)
	{
		LevelUpListItemData itemData = new LevelUpListItemData ();

		itemData.itemName = text;
		itemData.itemSprite = sprite;
		
		itemList.AddItem(itemData, false);
	}

	public override void OnOpen ()
	{
		base.OnOpen ();

		if (BuildingManager.Instance.currentHud != null)
		{
			BuildingManager.Instance.currentHud.Back ();
		}
		
		Player	player = GameplayManager.Instance.player;
		int iLevel = player.CurrentLevel;

		itemList.Clear ();

		BuilderAsset	builerAsset = MainGameObject.Instance.mainDlcAsset.builderAsset;

		foreach (KeyValuePair<string, BuildingAsset> buildItem in builerAsset.buildingDic)
		{
			if (TestBuilding (buildItem.Value, iLevel))
			{
				AddItem (buildItem.Value.displayName, buildItem.Value.uiSprite);
			}
		}
		
		foreach (ProductAsset product in builerAsset.productList)
		{
			if (TestProduct (product, iLevel))
			{
				AddItem (product.displayName, product.uiSprite);
			}
		}

		// xpLevels is indexed directly by the new level.
		List<ProductAmount> productAmountRew = builerAsset.xpLevels[ iLevel ].rewards;

		rewardItemList.Clear ();
		foreach (ProductAmount productAmount in productAmountRew)
		{
	        ProductAmountListItemData   itemData = new ProductAmountListItemData(productAmount, productAmount.amount);
			rewardItemList.AddItem (itemData, false);
		}

		// The rewards are only shown: StorageManager.OnLevelUp stored them once, with the level.
		
        levelText.SetText (string.Format(newLevelText, iLevel));
	}
    
    public override void OnCloseWindow()
    {
        // With an active tutorial, every window closes, not only this one.
        if (TutorialManager.HasActiveTutorial ())
        {
            WindowManager.Instance.CloseAllWindows ();
        }else{
            base.OnCloseWindow ();
        }
    }
}
