/*
 * Runs the workshop building's HUD: a list with one item per workshop order, and a popup for
 * handing over one required product. OnOpen looks up the selected building's workshop component,
 * refreshes its orders and builds or refills the list. Later calls address an order by the same
 * index across workshop.orders, the asset's unlockOrderLevel and orderList.itemList.
 * CreateGivePopup records the order and product in the shared PopupData, which GiveItems and the
 * popup button read back; giving a product zeroes that requirement, grants any per-unit reward and
 * asks the workshop to try starting the order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WorkshopHud : BuildingHud
{
	/// <summary>
	/// State of the give popup, replaced on each OnOpen and filled by CreateGivePopup.
	/// </summary>
	public class PopupData
	{
		public int orderID;
		public int itemIndex;

		public ProductAmount item;
		public ProductAmount storedProduct;
		public ProductAmount alternateCost;
	}

	[UnityLayerAtribute] public int popupLayer;
	public Gfx2DListCtrl orderList;
	public Gfx2DMesh_Text title;

	public Gfx2DRect buyPopup;
	public Gfx2DMesh_Sprite productIcon;
	public Gfx2DMesh_Text productAmount;

	public AudioEventIdEnum musicCategId;
	public AudioEventIdEnum workshopPopupFx;

	/// <summary>
	/// Set in OnOpen; it stays null if the selected building has no workshop component, which
	/// GiveItems checks for.
	/// </summary>
	BuildingComponent_Workshop workshop;

	PopupData popup;

	public void RefreshContent()
	{
		Rect2D.RefreshLayout();
	}

	public override void OnOpen()
	{
		base.OnOpen();

		popup = new PopupData();

		buyPopup.gameObject.SetActive(false);
		title.SetText(BuildingManager.Instance.m_selectedBuilding.buildingAsset.displayName);

		workshop = BuildingManager.Instance.
			m_selectedBuilding.
			GetComponent<BuildingComponent_Workshop>();

		if (workshop == null)
		{
			Debug.LogError("No workshop building selected");
			return;
		}

		workshop.RefreshOrders();

		GenerateOrders();

		buyPopup.gameObject.SetLayer(popupLayer, true);
	}

	public void HideCurrency()
	{
		MainGameObject.Instance.hudObject.HideCurrenciesUI();
	}

	public void UpdateOrderStatus(int orderID, BuildingComponentAsset_Workshop.OrderStatus status)
	{
		WorkshopOrderListItem item = this.orderList.itemList[orderID] as WorkshopOrderListItem; 
		if (item != null)
			StartCoroutine(item.SetOrderStatus(status, false));
	}

	public void UpdateStarNotification()
	{
		BuildingManager.Instance.workshopBuildingInstance.WorkshopComponent.CheckStarCollectNotification();
	}
	
	/// <summary>
	/// Besides the base close, shuts any 3D HUD, fades music back to the map category and rechecks
	/// the workshop's star notification.
	/// </summary>
	public override void Back()
	{
		base.Back();

		if (Hud3DManager.instance)
		{
			Hud3DManager.instance.Close();
		}

		AudioManager.Instance.SetMusicCategory(
			AudioManager.Instance.audioManagerAsset.musicData.mapCategId.m_value, 
			fadeOutOthers: true, 
			skipSameCategory: true, 
			skipFadeOut: false);

		workshop.CheckStarGiveProductNotification(null);
	}

	public void ClosePopup()
	{
		buyPopup.gameObject.SetActive(false);
	}
    
	public void CreateGivePopup(Vector3 position, ProductAmount productRequired, int orderID, int itemIndex)
	{
		WorkshopOrderListItem item = this.orderList.itemList[orderID] as WorkshopOrderListItem;
		// Clears the selection in that order's required-products list.
		item.requiredProductsList.SelectedIndex = -1;
		
		buyPopup.gameObject.SetActive(true);
		buyPopup.transform.position = position;

		// A new ProductAmount is stored, so the popup's request is not the caller's object.
		popup.item = new ProductAmount(productRequired.product, productRequired.amount);
		popup.orderID = orderID;
		popup.itemIndex = itemIndex;

		productIcon.SetSprite(productRequired.product.uiSprite);

		popup.storedProduct = StorageManager.Instance.GetStorageProductAmount(productRequired.product);
		// Shows stored over required, e.g. 3/5; a product not in storage shows as 0.
		productAmount.SetText((popup.storedProduct != null ? popup.storedProduct.amount : 0) + "/" + productRequired.amount);
		
		buyPopup.UpdateFromTransform();
		buyPopup.RefreshLayout();
	}

	/// <summary>
	/// Rebuilds one order's item from new OrderData and Cost objects built from the workshop's
	/// order and unlock entry, then finishes it with OnDone, animated or not.
	/// </summary>
	public void UpdateOrder(int orderID, bool animated)
	{
		WorkshopOrderListItem.WorkshopOrderItemData orderItem = new WorkshopOrderListItem.WorkshopOrderItemData();

		orderItem.orderData = new BuildingComponent_Workshop.OrderData(workshop.orders[orderID]);
		orderItem.levelUnlock = workshop.workshopAsset.unlockOrderLevel[orderID].unlockLevel;
		orderItem.cost = new Cost();
		orderItem.cost.CopyFrom(workshop.workshopAsset.unlockOrderLevel[orderID].cost);
		orderItem.itemIndex = orderID;

		orderList.itemList[orderID].SetItem(orderItem);
		orderList.itemList[orderID].OnDone(animated);
	}

	public void GiveItems()
	{
		if (workshop == null || StorageManager.Instance == null)
		{
			return;
		}

		// If TestConvertProducts returns false the product is handed over directly here; otherwise
		// GiveItemsImp is passed to it as the callback.
		if (StorageManager.Instance.TestConvertProducts(
			new ProductAmount(popup.item.product, popup.item.amount), 
			GiveItemsImp, 
			NWPDDNA.TransactionEvent.BUY_MISSING_TO_START_WORKSHOP_PRODUCTION,
			true,
			true) == false)
		{
			StorageManager.Instance.DeductCost(popup.item);

			Statistics.OnEvenWorkshopRequiredProductGiven();
			if (NWPDDNA.Instance)
				NWPDDNA.Instance.SendWorkshopGiveRequiredProduct(NWPDDNA.TransactionEvent.CONSUME_WORKSHOP_PRODUCT, workshop.orders[popup.orderID].productsRequired[popup.itemIndex]);

			if (workshop.orders[popup.orderID].giveProductReward.Count > popup.itemIndex)
			{
				// The reward is scaled by the required amount, read here before the next line sets
				// it to 0; swapping the two lines would grant nothing.
				StartCoroutine(GiveProductReward(workshop.orders[popup.orderID].giveProductReward[popup.itemIndex], workshop.orders[popup.orderID].productsRequired[popup.itemIndex].amount));
			}

			// A zero amount marks this requirement as given before TryStartOrder checks the order.
			workshop.orders[popup.orderID].productsRequired[popup.itemIndex].amount = 0;

			workshop.TryStartOrder(popup.orderID);

			ClosePopup();
		}
	}

	/// <summary>
	/// Each reward entry is multiplied by the amount handed over, e.g. 2 of a product per unit for
	/// 5 units displays and stores 10; entries are spaced 0.2 s apart, and a null reward or entry
	/// list grants nothing.
	/// </summary>
	IEnumerator GiveProductReward(Cost giveProductReward, int productsAmount)
	{
		if (giveProductReward == null || giveProductReward.mainCosts == null)
		{
			yield break;
		}

		foreach (var reward in giveProductReward.mainCosts) {
			MainGameObject.Instance.topBar.
                DisplayReward(new ProductAmount(reward.product, reward.amount * productsAmount), buyPopup.position);
			StorageManager.Instance.StoreProduct(new ProductAmount(reward.product, reward.amount * productsAmount), false);
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Same hand-over as the direct branch of GiveItems, but without deducting the product or
	/// sending the consume event.
	/// </summary>
	void GiveItemsImp()
    {
        if (workshop.orders[popup.orderID].giveProductReward.Count > popup.itemIndex)
        {
	        StartCoroutine(GiveProductReward(workshop.orders[popup.orderID].giveProductReward[popup.itemIndex], workshop.orders[popup.orderID].productsRequired[popup.itemIndex].amount));
        }
        
        workshop.orders[popup.orderID].productsRequired[popup.itemIndex].amount = 0;

        Statistics.OnEvenWorkshopRequiredProductGiven();
        workshop.TryStartOrder(popup.orderID);

        ClosePopup();
    }

	void GenerateOrders()
	{
		for (int i = 0; i < workshop.orders.Count; ++i)
		{
			WorkshopOrderListItem.WorkshopOrderItemData orderItem = new WorkshopOrderListItem.WorkshopOrderItemData();

			orderItem.orderData = new BuildingComponent_Workshop.OrderData(workshop.orders[i]);
			orderItem.levelUnlock = workshop.workshopAsset.unlockOrderLevel[i].unlockLevel;
			orderItem.cost = new Cost();
			orderItem.cost.CopyFrom(workshop.workshopAsset.unlockOrderLevel[i].cost);
			// Existing items are refilled and missing ones added, so reopening the HUD reuses
			// items; items beyond the order count are left as they are.
			if (orderList.itemList.Count > i)
			{
				(orderList.itemList[i] as WorkshopOrderListItem).SetItem(orderItem);
			}
			else
			{
				orderList.AddItem(orderItem);
			}
		}

		// OnDone runs only after every item has its data, and the foreach cast expects every list
		// item to be a WorkshopOrderListItem.
		foreach (WorkshopOrderListItem item in orderList.itemList)
		{
			item.OnDone(false);
		}

		orderList.contentRect.RefreshLayout();
	}


	/// <summary>
	/// Sends the player to the product's source: for a processed product, the first building whose
	/// advanced-production asset lists it; for an ingredient, the supplies building. currentHud is
	/// cleared after closing the HUDs and before the tap, and a processed product no building lists
	/// leaves the HUD open.
	/// </summary>
	public void OnPopupProductPressed()
	{
		if (BuildingManager.Instance && popup.item != null && popup.item.product != null)
		{
			if (popup.item.product.behavior.GetObject() is ProductBehavior_Processed)
			{
				foreach (BuildingInstance buiding in BuildingManager.Instance.buildingList)
				{
					BuildingComponent_ProdAdvanced prodAdvComp = buiding.GetComponent<BuildingComponent_ProdAdvanced>();
					if (prodAdvComp == null)
						continue;

					BuildingComponentAsset_ProdAdvanced productAsst = (BuildingComponentAsset_ProdAdvanced)prodAdvComp.asset;
					foreach (ProductWithDuration prodDur in productAsst.productList)
					{
						if (prodDur.productAsset == popup.item.product)
						{
							CloseAll();

							BuildingManager.Instance.currentHud = null;

							BuildingManager.Instance.TapOnBuilding(buiding);
							return;
						}
					}
				}
			}
			else if (popup.item.product.behavior.GetObject() is ProductBehavior_Ingredient)
			{
				CloseAll();

				MainGameObject.Instance.hudObject.ShowCurrenciesUI();
				BuildingManager.Instance.currentHud = null;
				
				SupplyManager.Instance.suppliesBuildingInstance.OnTap();
			}
		}
	}

	/// <summary>
	/// Refreshes the state of each required-product row of one order.
	/// </summary>
	internal void UpdateRequiredListProducts(int orderID)
	{
		WorkshopOrderListItem item = this.orderList.itemList[orderID] as WorkshopOrderListItem;
		foreach (WorkshopProductRequiredListItem itemRequiredItem in item.requiredProductsList.itemList)
		{
			itemRequiredItem.UpdateState();
		}
	}
}
