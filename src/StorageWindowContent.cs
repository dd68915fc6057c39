/*
 * Runs the storage window. It lists each stored product with a positive amount, shows used against
 * total capacity, and shows the upgrade button only while MaxLevel reports false for the next
 * level. ShowSellPopup tries to place the sell popup right of the selected item, then left, above
 * and below. The first side whose probe point lies inside popupPosRect is used. SellPopup calls
 * RefreshStorageWindow again after each sale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = System.Collections.Generic.Dictionary<string,object>;
using ArrayList = System.Collections.Generic.List<object>;

public class StorageWindowContent : NWPWindowContent {
    public Gfx2DListCtrl productList;
    public Gfx2DMesh_Text capacityText;
    public SellPopup sellPopup;
    public Gfx2DRect popupPosRect;
    public StorageUpgradeHud upgradeHud;
    public GameObject upgradeButton;

    /// <summary>
    /// The side of the selected item that the sell popup is placed on; SellPopup uses it to pick
    /// its arrow.
    /// </summary>
    public enum SelPopupPosition
    {
        Left,
        Right,
        Up,
        Down
    };

    public override void OnOpen()
    {
        base.OnOpen();
        // A popup or upgrade panel left open from an earlier visit is closed before the list is
        // rebuilt.
        sellPopup.HidePopup();
        upgradeHud.Close();
        RefreshStorageWindow();
    }

    void ShowUpgradeButton()
    {
        // When the storage building has no endless-upgrade component, the button keeps whatever
        // state it already had.
        var building = BuildingManager.Instance.storage.GetComponent<BuildingComponent_EndlessUpgrade>();
        if( building == null )
        {
            return;
        }

        var asset = building.asset as BuildingComponentAsset_EndlessUpgrade;
        if( asset != null )
        {
            // Checks the level after the current one, so at level 4 the button is hidden when
            // MaxLevel reports true for 5.
            upgradeButton.SetActive(!asset.MaxLevel(building.GetLevel()+1));
        }

    }

    public void RefreshStorageWindow()
    {
        // Cleared first so that refreshes, including the one after each sale, never list a product
        // twice.
        productList.Clear();
        foreach (var item in StorageManager.Instance.storageItemList)
        {
            var behavior = item.productAmount.product.behavior.GetObject();
            // The amount comes from the product's behavior; products at zero are left out, so
            // sold-out items drop from the list.
            int storageAmount = behavior.GetStorageAmount(item.productAmount.product);
            if (storageAmount > 0)
            {
                // The amount is passed twice; SellPopup reads only the product from this data.
                productList.AddItem(new ProductAmountListItemData(item.productAmount.product, storageAmount, storageAmount));
            }
        }
        RefreshCapacity();
        ShowUpgradeButton();
        productList.Rect2D.RefreshLayout();
    }

    public void RefreshCapacity()
    {
        // Produces text such as "Capacity: 40 / 100" from StorageManager's stored amount and total
        // space.
        string content = "Capacity: " + StorageManager.Instance.GetStoredAmount() + " / " + StorageManager.Instance.GetTotalStorageSpace(); ;
        capacityText.SetText(content);
    }

    public void OnUpgrade()
    {
        // Hides the sell popup, which also clears the list selection, before the upgrade starts.
        sellPopup.HidePopup();
        BuildingManager.Instance.OnEndlessUpgrade();
    }

    public override void OnRefresh()
    {
        base.OnRefresh();
        RefreshStorageWindow();
    }

    public void ShowSellPopup()
    {
        // A negative index means nothing is selected, which includes the reset done by HidePopup.
        if ( productList.SelectedIndex < 0 )
        {
            sellPopup.HidePopup();
            return;
        }
        // Short-circuit order gives the preference right, left, up, down; if even the Down test
        // fails, no popup is set up.
        if ( !PlaceSellPopup( SelPopupPosition.Right ) && !PlaceSellPopup( SelPopupPosition.Left ) && 
            !PlaceSellPopup( SelPopupPosition.Up ) )
        {
            PlaceSellPopup(SelPopupPosition.Down);
        }
    }

    /// <summary>
    /// Passing false for testInsideRect skips the fit test and forces the given side.
    /// </summary>
    public bool PlaceSellPopup( SelPopupPosition position, bool testInsideRect = true)
    {
        Vector2 popupPos = new Vector2();
        Gfx2DRect item = productList.itemList[productList.SelectedIndex].Rect2D;
        switch ( position )
        {
            case SelPopupPosition.Right:
                // The probe is one full popup width past the item's right edge, while the centre
                // goes half a width out: item x 100, width 50 and popup width 80 give a probe at
                // 230 and a centre at 190.
                popupPos.x = item.position.x + item.width + sellPopup.Rect2D.width;
                popupPos.y = item.position.y + item.height / 2.0f;
                if ( IsInsideRect( popupPos ) || !testInsideRect )
                {
                    popupPos.x = item.position.x + item.width + sellPopup.Rect2D.width/2.0f;
                    popupPos.y = item.position.y + item.height / 2.0f;
                    sellPopup.SetupPopup(item, popupPos, position, productList.itemList[productList.SelectedIndex]);
                    return true;
                }
                break;
            case SelPopupPosition.Left:
                // Mirrors the right side: the probe sits one popup width left of the item and the
                // centre half a popup width left.
                popupPos.x = item.position.x - sellPopup.Rect2D.width;
                popupPos.y = item.position.y + item.height / 2.0f;
                if (IsInsideRect(popupPos) || !testInsideRect)
                {
                    popupPos.x = item.position.x - sellPopup.Rect2D.width / 2.0f;
                    popupPos.y = item.position.y + item.height / 2.0f;
                    sellPopup.SetupPopup(item, popupPos, position, productList.itemList[productList.SelectedIndex]);
                    return true;
                }
                break;
            case SelPopupPosition.Up:
                popupPos.x = item.position.x + item.width / 2.0f;
                // Up probes half an item height above the item's top rather than a popup height,
                // then centres the popup half a popup height above the top.
                popupPos.y = item.position.y + item.height * 1.5f;
                if (IsInsideRect(popupPos) || !testInsideRect)
                {
                    popupPos.x = item.position.x + item.width / 2.0f;
                    popupPos.y = item.position.y + item.height + sellPopup.Rect2D.height / 2.0f;
                    sellPopup.SetupPopup(item, popupPos, position, productList.itemList[productList.SelectedIndex]);
                    return true;
                }
                break;
            case SelPopupPosition.Down:
                popupPos.x = item.position.x + item.width / 2.0f;
                // Down probes half an item height below position.y, then places the centre half a
                // popup height below it.
                popupPos.y = item.position.y - item.height / 2.0f;
                if (IsInsideRect(popupPos) || !testInsideRect)
                {
                    popupPos.x = item.position.x + item.width / 2.0f;
                    popupPos.y = item.position.y - sellPopup.Rect2D.height / 2.0f;
                    sellPopup.SetupPopup(item, popupPos, position, productList.itemList[productList.SelectedIndex]);
                    return true;
                }
                break;
        }
        return false;
    }

    public bool IsInsideRect( Vector2 position )
    {
        // The probe must fall inside popupPosRect; Contains with allowInverse true also accepts a
        // rect with negative width or height.
        Rect myRect = new Rect(popupPosRect.position.x, popupPosRect.position.y, popupPosRect.width, popupPosRect.height);
        return myRect.Contains(position, true);
    }
}
