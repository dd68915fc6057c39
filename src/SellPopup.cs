/*
 * Drives a popup for selling part of one stored product. StorageWindowContent positions it through
 * SetupPopup, which finds the matching storage item, remembers where the anchor list item sits and
 * shows the arrow for the chosen side. UpdateContent then sets the count to half the stored
 * amount, never less than one. AddToSelling and RemoveFromSelling step the count and recompute the
 * reward. SellProducts stores the reward, deducts the goods, refreshes the window and hides.
 * Update hides the popup as soon as its anchor is destroyed or moves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SellPopup : Gfx2DComponent
{
    public StorageWindowContent storageWindow;

    public GameObject arrowLeft;
    public GameObject arrowRight;
    public GameObject arrowUp;
    public GameObject arrowDown;

    public Gfx2DMesh_Sprite productIcon;
    public Gfx2DMesh_Sprite costIcon;

    public Gfx2DMesh_Text productName;
    public Gfx2DMesh_Text productAmount;
    public Gfx2DMesh_Text cost;

    /// <summary>
    /// The list item the popup is anchored to; Update hides the popup when it is gone or has left
    /// startPosition.
    /// </summary>
    private Gfx2DRect item = null;
    private Vector2 startPosition;
    private StorageManager.StorageItem itemData = null;
    /// <summary>
    /// Kept between 1 and maxSellingAmount by the add and remove buttons; when the maximum is 0 it
    /// stays at 1, because both buttons then return early.
    /// </summary>
    private int currentSelling = 0;
    private int maxSellingAmount = 0;
    /// <summary>
    /// Reward for the current count; only the first reward entry is ever kept here.
    /// </summary>
    private ProductAmount sellCost = new ProductAmount();

    public void SetupPopup(Gfx2DRect parentItem, Vector2 position, StorageWindowContent.SelPopupPosition direction, Gfx2DListItem storageItem)
    {
        ShowPopup();

        // The list item carries a new ProductAmountListItemData, so the storage item is found
        // again by matching its product.
        itemData = GetStorageProduct((ProductAmountListItemData)storageItem.data);
        item = parentItem;
        // Stored so that Update can tell when the anchor item has moved and close the popup.
        startPosition = parentItem.position;
        Rect2D.position = position;
        SetDirectionArrow(direction);

        UpdateContent();
    }

    /// <summary>
    /// Linear search that returns the first storage item whose product matches, or null.
    /// </summary>
    StorageManager.StorageItem GetStorageProduct(ProductAmountListItemData data)
    {
        foreach (var itm in StorageManager.Instance.storageItemList)
        {
            if ( itm.productAmount.product == data.product )
            {
                return itm;
            }
        }
        return null;
    }

    private void UpdateContent()
    {
        productIcon.SetSprite(itemData.productAmount.product.uiSprite);
        productName.SetText(itemData.productAmount.product.displayName);
        // Reads the stored amount through the product's behavior, the same way the storage window
        // computes the amounts it lists.
        foreach (var item in StorageManager.Instance.storageItemList)
        {
            if ( item == itemData )
            {
                ProductBehavior productBehavior = item.productAmount.product.behavior.GetObject();
                maxSellingAmount = productBehavior.GetStorageAmount(item.productAmount.product);
                break;
            }
        }
        // Starts at half the stock by integer division, so 7 stored gives 3, and never goes below
        // 1.
        currentSelling = Mathf.Max(1, maxSellingAmount / 2);
        UpdateSellCost();
        Rect2D.RefreshLayout();
    }

    private void UpdateSellCost()
    {
        var product = itemData.productAmount.product;
        // Scales the base reward by the global sell multiplier and then by the count; if the
        // scaled reward is 10 coins, selling 3 units gives 30.
        List<ProductAmount> amount = Util.MultiplyCost(product.baseReward, StorageManager.Instance.sellRewardMultiplier);
        foreach (var costUnit in amount)
        {
            costUnit.amount *= currentSelling;
        }
        // Reset first so that an empty reward list leaves a zero amount; the text and icon then
        // keep their previous values.
        sellCost.amount = 0;
        if (amount.Count > 0)
        {
            // Only the first reward entry is shown and later paid out.
            sellCost = amount[0];
            productAmount.SetText("x" + currentSelling);
            cost.SetText(sellCost.amount.ToString());
            costIcon.SetSprite(sellCost.product.uiSprite);
        }
    }

    public void AddToSelling()
    {
        if (currentSelling >= maxSellingAmount)
            return;
        currentSelling++;
        UpdateSellCost();
        Rect2D.RefreshLayout();
    }

    public void RemoveFromSelling()
    {
        if (currentSelling <= 1)
            return;
        currentSelling--;
        UpdateSellCost();
        Rect2D.RefreshLayout();
    }

    public void SellProducts()
    {
        ProductAmount sellProduct = new ProductAmount(itemData.productAmount.product, currentSelling);
        // Pays the reward before deducting the sold units, then rebuilds the storage list so the
        // amounts and capacity update.
        StorageManager.Instance.StoreProduct(sellCost);
        StorageManager.Instance.DeductCost(sellProduct);
        storageWindow.RefreshStorageWindow();
        
        if(NWPDDNA.Instance)
            NWPDDNA.Instance.SendSellFromWarehouseEvent(sellProduct, sellCost);

        // StartCoroutine runs the coroutine up to its first yield at once, so the reward is
        // displayed before HidePopup deactivates this object.
        StartCoroutine(DisplayProducts(sellCost));

        HidePopup();
    }

    /// <summary>
    /// Shows the arrow on the side that faces the anchor item: a popup placed to the right points
    /// left, and one placed above points down.
    /// </summary>
    private void SetDirectionArrow(StorageWindowContent.SelPopupPosition direction)
    {
        switch (direction)
        {
            case StorageWindowContent.SelPopupPosition.Right:
                arrowLeft.SetActive(true);
                arrowRight.SetActive(false);
                arrowUp.SetActive(false);
                arrowDown.SetActive(false);
                break;
            case StorageWindowContent.SelPopupPosition.Left:
                arrowLeft.SetActive(false);
                arrowRight.SetActive(true);
                arrowUp.SetActive(false);
                arrowDown.SetActive(false);
                break;
            case StorageWindowContent.SelPopupPosition.Up:
                arrowLeft.SetActive(false);
                arrowRight.SetActive(false);
                arrowUp.SetActive(false);
                arrowDown.SetActive(true);
                break;
            case StorageWindowContent.SelPopupPosition.Down:
                arrowLeft.SetActive(false);
                arrowRight.SetActive(false);
                arrowUp.SetActive(true);
                arrowDown.SetActive(false);
                break;
        }
    }

    public void ShowPopup()
    {
        gameObject.SetActive(true);
    }

    public void HidePopup()
    {
        // Clears the list selection, so ShowSellPopup treats nothing as chosen until the player
        // selects again.
        storageWindow.productList.SelectedIndex = -1;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Unity's bool check on item is false once the anchor object has been destroyed.
        if ( !item || item.position != startPosition )
        {
            HidePopup();
        }
    }

    /// <summary>
    /// Passes the popup's position to the top bar's reward display, then waits half a second;
    /// nothing follows the wait.
    /// </summary>
    public IEnumerator DisplayProducts(ProductAmount prod)
	{
		var topBar = MainGameObject.Instance.topBar;
		var canvasPoint = Rect2D.position;
		topBar.DisplayReward(prod, canvasPoint);
		yield return new WaitForSeconds(0.5f);
	}
}
