/*
 * Fills a tooltip-style popup for a cook level-up with the current cook level, the rewards for
 * that level and the products it unlocks. RefreshContent starts a coroutine that waits for the end
 * of the frame. The coroutine then reads the building data from the parent ProductionHud, fills
 * both lists and re-lays out the popup. Open and Close forward to the TooltipWidget on the same
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorlaBex.UI;

public class ProductionCookLevelUpPopup : Gfx2DComponent
{
    #region Public Properties

    public GfxMeshTextWithFormat cookCrtLevelTxt;

    public Gfx2DListCtrlLite rewardItemsList;

    public Gfx2DListCtrl unlockedItemsList;

    #endregion Public Properties

    #region Private Properties

    private ProductionHud _hud;
    /// <summary>
    /// Looked up in the parents on first use and cached once found.
    /// </summary>
    private ProductionHud Hud
    {
        get
        {
            if (_hud == null)
            {
                _hud = gameObject.FindFirstParentWithComponent<ProductionHud>();
            }
            return _hud;
        }
    }

    private TooltipWidget _tooltip;
    private TooltipWidget Tooltip
    {
        get
        {
            if(_tooltip == null)
            {
                _tooltip = GetComponent<TooltipWidget>();
            }
            return _tooltip;
        }
    }

    #endregion Private Properties

    #region Public Methods

    public void Open()
    {
        Tooltip.Open();
    }

    public void Close()
    {
        Tooltip.Close();
    }

    public void RefreshContent()
    {
        StartCoroutine(CoRefreshContent());
    }

    #endregion Public Methods

    #region Private Methods
    private IEnumerator CoRefreshContent()
    {
        // The content is built at the end of the current frame, not at the moment RefreshContent
        // is called.
        yield return new WaitForEndOfFrame();
        if (Hud != null && Hud.BuildingData != null)
        {
            int crtCookLevel = Hud.BuildingData.GetCurrentCookLevel();
            cookCrtLevelTxt.SetText(crtCookLevel);
            // Both lists are cleared before refilling, so repeated refreshes do not stack items.
            rewardItemsList.Clear();
            List<ProductAmount> rewards = Hud.BuildingData.GetCookLevelUpRewards(crtCookLevel);
            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    ProductAmountListItemData data = new ProductAmountListItemData(reward, reward.amount);
                    rewardItemsList.AddItem(data, false);
                    
                }
                // Refreshing the popup is also where the rewards are passed to
                // StorageManager.Store. Every refresh that finds a reward list makes this call.
                StorageManager.Instance.Store(rewards);
            }

            unlockedItemsList.Clear();

            // The unlocked list combines the products unlocked by this building with the supplies
            // unlocked at the same cook level. Both appear as sprites and are laid out by a single
            // Refresh afterwards.
            List<ProductAsset> unlockedProducts = Hud.BuildingData.GetUnlockedProductsForCookLevel(crtCookLevel);

            foreach (ProductAsset product in unlockedProducts)
            {
                GfxMeshSpriteListItemData data = new GfxMeshSpriteListItemData();
                data.sprite = product.uiSprite;
                unlockedItemsList.AddItem(data, false);
            }

            List<ProductWithDuration> unlockedProductsWithMeadow = SupplyManager.Instance.GetSuppliesUnlockedAtShopCookLevel(Hud.BuildingData.buildingInstance.buildingAsset, crtCookLevel);

            foreach (ProductWithDuration product in unlockedProductsWithMeadow)
            {
                GfxMeshSpriteListItemData data = new GfxMeshSpriteListItemData();
                data.sprite = product.productAsset.uiSprite;
                unlockedItemsList.AddItem(data, false);
            }

            unlockedItemsList.Refresh();
        }
        // The layout refresh runs even when no HUD or building data was found.
        Rect2D.RefreshLayout();
    }

    #endregion Private Methods
}
