/*
 * Window content for the drone building. On open it rebuilds the drone rows, the action rows and a
 * rewards list from the building's custom storage, and chooses a collect popup or a generic popup
 * depending on whether anything is stored. While open it listens to the building's drone acquired
 * and released events and refreshes the single affected row. OnClose removes those listeners and
 * closes the 3D HUD. CollectMaintenanceRewards moves the stored products into player storage,
 * clears and saves the building store, and closes the window after the HUD display coroutine
 * completes.
 */
using UnityEngine;

public class DronesWindowContent : NWPWindowContent
{
	public Gfx2DListCtrlLite dronesList;
	public Gfx2DListCtrlLite actionList;
	public Gfx2DListCtrlLite rewardsList;

	[Space]
	public Gfx2DRect popupWithCollect;
	public Gfx2DRect popupWithoutCollect;

	[Space]
	public string txtDroneWinCollectItems;
	public string txtDroneWinGeneric;

	public Gfx2DMesh_Text popupTextCollectItems;
	public Gfx2DMesh_Text popupTextGeneric;
		
	public GameObject WorkerModelPrefab;
	
	private void RefreshContent()
	{
		BuildingComponent_Drone drone = BuildingManager.Instance.droneBuilding;

		dronesList.Clear();
		actionList.Clear();
		rewardsList.Clear();

		// The lists were just cleared, so the row added in pass i is itemList[i], and it gets its
		// worker model right away.
		for (int i = 0; i < drone.GetMaxDrones(); i++)
		{
			dronesList.AddItem( new DroneListItemData(), false);

			(dronesList.itemList[i] as DroneListItem).Create3dWorkerModel(WorkerModelPrefab);
		}

		for (int i = 0; i < drone.GetMaxActions(); i++)
		{
			actionList.AddItem( new DroneActionItemData(), false);
		}

		BuildingComponent_CustomStorage custom = drone.GetComponent<BuildingComponent_CustomStorage>();

		System.Collections.Generic.List<ProductAmount> storedProducts = custom.GetStoredProducts();

		// A null list and an empty list both select the generic popup.
		bool hasStoredProducts = storedProducts != null && storedProducts.Count > 0;

		popupWithCollect.gameObject.SetActive(hasStoredProducts);
		popupWithoutCollect.gameObject.SetActive(!hasStoredProducts);

		if (hasStoredProducts)
		{
			popupTextCollectItems.SetText(LocalizedTextsManager.Instance.GetLocalizedText(txtDroneWinCollectItems));

			foreach (ProductAmount amount in storedProducts)
			{
				rewardsList.AddItem( new ProductAmountListItemData(amount.product, StorageManager.Instance.GetStoredAmount(amount.product), amount.amount), false);
			}

		}
		else
		{
			popupTextGeneric.SetText(LocalizedTextsManager.Instance.GetLocalizedText(txtDroneWinGeneric));
		}

		Rect2D.RefreshLayout();
	}

	public void CollectMaintenanceRewards()
	{
		BuildingComponent_CustomStorage custom = BuildingManager.Instance.droneBuilding.GetComponent<BuildingComponent_CustomStorage>();

		System.Collections.Generic.List<ProductAmount> storedProducts = custom.GetStoredProducts();

		// Only a non-empty store triggers collection, an event, a save and the window close.
		if (storedProducts.Count > 0)
		{
			System.Collections.Generic.List<ProductAmount> executedList =
				new System.Collections.Generic.List<ProductAmount>();
			foreach (ProductAmount amount in storedProducts)
			{
				StorageManager.Instance.StoreProduct(amount, false);
				// executedList is filled before storedProducts is cleared below, and it is what
				// the analytics event and the HUD display receive.
				executedList.Add(amount.Clone());
			}

			// The analytics event is sent only when that instance exists.
			if(NWPDDNA.Instance)
				NWPDDNA.Instance.SendCollectProductFromBuildingsEvent(custom.buildingInstance.buildingAsset, executedList);
			
			storedProducts.Clear();
			custom.buildingInstance.Save();

			EventManager.TriggerEvent(EventManager.EventTypes.DRONE_REWARDS_COLLECTED);

			// The window closes only from the coroutine's completion callback, after the collected
			// items have been shown.
			StartCoroutine(custom.DisplayHudItems(executedList, ()=>
            {
                WindowManager.Instance.CloseWindow();
            }));
		}
	}

	public override void OnOpen()
	{
		base.OnOpen();

		RefreshContent();
		
		// The listeners are added after the rows exist. OnClose must remove them, or they stay
		// attached to the building's events after the window closes.
		BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneAquired.AddListener(OnDroneAquired);
		BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneReleased.AddListener(OnDroneReleased);
	}

	public override void OnClose()
	{
		BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneAquired.RemoveListener(OnDroneAquired);
		BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneReleased.RemoveListener(OnDroneReleased);

		Hud3DManager.instance.Close();

		base.OnClose();
	}
	
	void OnDroneAquired(int _droneId)
	{
		// Ids outside 0 to max-1 are ignored. For example, with 3 drones, ids 0 to 2 refresh a row
		// and 3 does nothing.
		if ((_droneId >= 0) && (_droneId < BuildingManager.Instance.droneBuilding.GetMaxDrones()))
		{
			dronesList.itemList[_droneId].RefreshContent();
		}
	}
	
	void OnDroneReleased(int _droneId)
	{
		if ((_droneId >= 0) && (_droneId < BuildingManager.Instance.droneBuilding.GetMaxDrones()))
		{
			dronesList.itemList[_droneId].RefreshContent();
		}
	}
}
