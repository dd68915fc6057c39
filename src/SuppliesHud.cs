/*
 * Runs the supplies building window. The fleet widget selects a vehicle slot, the cargo widget
 * holds what will be loaded, and SupplyManager and StorageManager perform dispatch, speed-up and
 * collection. Each vehicle action first checks that the selected slot maps to a vehicle, then
 * checks cost or storage space, and shows a message box when that check fails; cost checks are
 * skipped while a tutorial is active. Collected products appear as reward popups at the HUD's
 * position. Actions that must wait until the window is fully hidden are queued on a one-shot event
 * fired by OnCloseAnimationComplete.
 */
using DorlaBex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuppliesHud : BuildingHud
{
	public SuppliesFleetWidget fleetWidget;
	public SuppliesProductWidget productWidget;
	public SuppliesCargoWidget cargoWidget;

	[Header("Helpers")]
	public SuppliesProductItemTooltip productItemTooltip;

	public Gfx2DButtonFast backButton;

	//This bool is to use back button on this window even if there is no returnBuilding() object. Ex. window is opened via offer. We dont have own building.
	public bool useBackButton;

	/// <summary>
	/// Listeners queued here run after the close animation and are removed after each invocation.
	/// </summary>
	private UnityEngine.Events.UnityEvent onExitCloseTransitionDel = new UnityEngine.Events.UnityEvent();

	private static bool isFirstTime = true;

	/// <summary>
	/// Write-only: assigning an index collects that single cargo item from the selected vehicle.
	/// </summary>
	public int OnCollectSingleProductInCurrentVehicle 
	{
		set { OnCollect(value); }
	}

    public override void OnOpen()
    {
		// While isFirstTime is set, each opening initializes SupplyManager and points it at its
		// supplies building instance.
		if (isFirstTime)
		{
			SupplyManager.Instance.OnInit();
			SupplyManager.Instance.SetBuilding(SupplyManager.Instance.suppliesBuildingInstance);
		}

		// With no return building the back button is hidden; with one, it is shown only if
		// useBackButton is set, and otherwise keeps its current state.
		if (WindowManager.returnBuilding == null)
		{
			backButton.gameObject.SetActive(false);
		}
		else
		{
			if (useBackButton)
			{
				backButton.gameObject.SetActive(true);
				backButton.Rect2D.RefreshLayout();
			}
		}
		Rect2D.RefreshLayout();
		base.OnOpen();
    }

    //This is done for the case we would also open this window from
    //offer shortcuts window and we would cache wrong window info.
    public override void Back()
    {
        cargoWidget.ResetCache();
        base.Back();
    }

    public override void Refresh(bool bKeepSelection)
	{
		// The fleet is refreshed first, so the cargo widget is rebuilt for the slot that is
		// selected after that refresh.
		fleetWidget.Refresh();
		cargoWidget.InitWidget(fleetWidget.GetSelectedSlot());
	}

	public void ForceRefreshProducts()
	{
		productWidget.Refresh();
	}

	public void OnSelectVehicle()
	{
		cargoWidget.InitWidget(fleetWidget.GetSelectedSlot());
	}

	public void DispatchVehicle()
	{
		int selectedItemIndex = fleetWidget.GetSelectedSlot();
		// A -1 from either lookup means there is no valid selection, and the dispatch is ignored
		// without a message.
		if (selectedItemIndex == -1)
		{
			return;
		}
		int vehicleIndex = SupplyManager.Instance.GetVehicleIndex(selectedItemIndex);
		if (vehicleIndex == -1)
		{
			return;
		}
		//check if there are products in cargo
		if (cargoWidget.GetCount() <= 0)
		{
			//show message window
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.CurrierEmpty);
			return;
		}

        //add products to vehicle
        Vehicle selectedVehicle = SupplyManager.Instance.GetVehicle(selectedItemIndex);
		// Cargo is loaded into the vehicle before the cost check; if payment is not affordable,
		// InitCargo below resets the vehicle's cargo.
		cargoWidget.SetProductsInVehicle(selectedVehicle);

		ProductAmount payment = cargoWidget.GetCost();
		// During an active tutorial the vehicle is dispatched without checking whether the cost
		// can be paid.
		if (TutorialManager.HasActiveTutorial())
		{
			SupplyManager.Instance.DispatchVehicle(selectedItemIndex, cargoWidget.GetCost(), OnDispatch);
		}
		else
		{
			if (StorageManager.Instance.CanAfford(payment) == true)
			{
				SupplyManager.Instance.DispatchVehicle(selectedItemIndex, cargoWidget.GetCost(), OnDispatch);
			}
			else
			{
                selectedVehicle.InitCargo();
				MessageBox.MessageBoxData data = new MessageBox.MessageBoxData(payment);
				WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, data);
			}

		}
	}

	public void OnDispatch()
	{
		BuildingManager.Instance.RefreshBuildingHud();
	}

	public void SpeedUpVehicle()
	{
		Util.Assert(fleetWidget.SelectedIndex >= 0, "Speed up was pressed but there was no valid vehicle selected!");
		int selectedItemIndex = fleetWidget.GetSelectedSlot();
		if (selectedItemIndex == -1)
		{
			return;
		}
		int vehicleIndex = SupplyManager.Instance.GetVehicleIndex(selectedItemIndex);
		if (vehicleIndex == -1)
		{
			return;
		}

		ProductAmount speedUpCost = SupplyManager.Instance.GetSpeedUpCost(vehicleIndex);
		// As with dispatch, an active tutorial bypasses the affordability check, and the HUD
		// refresh is passed as the completion callback.
		if(TutorialManager.HasActiveTutorial()) 
		{
			SupplyManager.Instance.SpeedUpVehicle(vehicleIndex, BuildingManager.Instance.RefreshBuildingHud);
			return;
		}

		if(StorageManager.Instance.CanAfford(speedUpCost))
		{
			SupplyManager.Instance.SpeedUpVehicle(vehicleIndex, BuildingManager.Instance.RefreshBuildingHud);
		}
		else
		{
			MessageBox.MessageBoxData data = new MessageBox.MessageBoxData(speedUpCost);
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, data);
		}
	}

	private void OnCollect(int itemIndexInCurrentVehicle)
	{
		int selectedItemIndex = fleetWidget.GetSelectedSlot();
		if (selectedItemIndex == -1)
		{
			return;
		}
		int vehicleIndex = SupplyManager.Instance.GetVehicleIndex(selectedItemIndex);
		if (vehicleIndex == -1)
		{
			return;
		}
		Vehicle selectedVehicle = SupplyManager.Instance.GetVehicle(selectedItemIndex);
		// itemIndexInCurrentVehicle indexes productList directly, so it must lie within the
		// vehicle's list.
		if (selectedVehicle != null && selectedVehicle.HasProducts() && selectedVehicle.productList[itemIndexInCurrentVehicle] != null)
		{
			ProductAsset product = selectedVehicle.productList[itemIndexInCurrentVehicle].productAsset;
			// Space for exactly one unit is required, matching the single-item reward list built
			// below.
			if (StorageManager.Instance.CanStoreProduct(product, 1))
			{
				if (SupplyManager.Instance.CollectSingleProductInVehicle(vehicleIndex, itemIndexInCurrentVehicle))
				{
					List<ProductAmount> prodList = new List<ProductAmount>();
					prodList.Add(new ProductAmount()
					{
						product = product,
						amount = 1
					});
					//Hide Icon in products list
					cargoWidget.ClearProduct(itemIndexInCurrentVehicle);
					StartCoroutine(DisplayProducts(prodList));
				}
			}
			else
			{
				WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull, new MessageBox.MessageBoxData(), OnTapStorageButton);
			}
			// Refresh button states
			cargoWidget.PopulateStatusListFromVehicle(selectedVehicle);
		}
	}

	public void OnCollect()
	{
		int selectedItemIndex = fleetWidget.GetSelectedSlot();
		// The vehicle lookup runs before any index check, and a null vehicle ends the collection.
		Vehicle selectedVehicle = SupplyManager.Instance.GetVehicle(selectedItemIndex);
		if (selectedVehicle == null)
		{
			return;
		}
		int vehicleIndex = SupplyManager.Instance.GetVehicleIndex(selectedItemIndex);
		// The vehicle index must also lie within the fleet list's item count.
		if (vehicleIndex < 0 || vehicleIndex >= fleetWidget.itemList.Count)
		{
			return;
		}
		List<ProductAmount> compactProdList = selectedVehicle.GetCompactProductList();
		// Storage is checked against the whole compacted list, so either all products fit or none
		// are collected.
		if (StorageManager.Instance.CanStore(compactProdList))
		{
			if (SupplyManager.Instance.CollectVehicleProducts(vehicleIndex))
			{
				StartCoroutine(DisplayProducts(compactProdList));
			}
			// The cargo cache is reset and the building HUD refreshed whenever storage had room,
			// even if collection returned false.
			cargoWidget.ResetCacheForVehicle(selectedItemIndex);
			//refresh fleet list
			BuildingManager.Instance.RefreshBuildingHud();
		}
		else
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull, new MessageBox.MessageBoxData(), OnTapStorageButton);
		}
	}
	/// <summary>
	/// Shows one reward popup per entry at the HUD's canvas position, waiting 0.5 s after each;
	/// three entries appear at 0, 0.5 and 1.0 s.
	/// </summary>
	public IEnumerator DisplayProducts(List<ProductAmount> prodList)
	{
		TopBar topBar = MainGameObject.Instance.topBar;
		Vector2 canvasPoint = this.Rect2D.position;
		foreach (var prodAmount in prodList)
		{
			topBar.DisplayReward(prodAmount, canvasPoint);
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void OpenProductItemTooltip()
	{
		ProductWithDuration prod = null;
		Vector3 pos = Vector3.zero;
		if (productWidget.SelectedIndex >= 0)
		{
			Gfx2DListItem item = productWidget.GetItem(productWidget.SelectedIndex);
			prod = (item.data as SuppliesProductItemData).product;
			// Offset from the pivot to the top centre: a pivot of (0.5, 0.5) gives (0, 0.5), which
			// TransformPoint treats as a local point and maps to world space.
			Vector2 offset = new Vector2(0.5f - item.Rect2D.pivot.x, 1.0f - item.Rect2D.pivot.y);
			pos = item.Rect2D._transform.TransformPoint(offset);
		}
		// With no selected product the tooltip is not opened.
		if (prod != null)
			productItemTooltip.Open(prod, pos);
	}

	public void CloseProductItemTooltip()
	{
		productItemTooltip.Close();
	}

	void Start()
	{
		Rect2D.RefreshLayout();
	}

	public void OnCloseAnimationComplete()
	{
		// Deactivating first means queued listeners run only once the HUD is hidden, and clearing
		// afterwards makes each listener fire a single time.
		gameObject.SetActive(false);

		//This event is triggered on close animation complete but it is intended 
		//for actions which require hud object to be completely hidden. Ex. SwapHud.
		onExitCloseTransitionDel.Invoke();
		onExitCloseTransitionDel.RemoveAllListeners();

	}

	public void OnBack()
	{
		// Does nothing without a return building; otherwise this window is replaced, the current
		// building is unselected and the return building is tapped.
		if (WindowManager.returnBuilding != null)
		{
			Replace();
			BuildingManager.Instance.UnselectCurrentBuilding();
			WindowManager.returnBuilding.OnTap();
		}
	}

	public void OnTapStorageButton()
	{
		//we close the current window
		//and open store window as transition
		onExitCloseTransitionDel.AddListener(MainGameObject.Instance.hudObject.OnOpenStorageWindow);

		// The storage window opens only when OnCloseAnimationComplete later invokes the queued
		// listener.
		Back();
    }

    /// <summary>
    /// Call after Hud object is open to hide currencies and show all upper left windows like diamonds, gold, food.
    /// </summary>
    public void HideCurrenciesUI()
    {
        MainGameObject.Instance.hudObject.HideCurrenciesUI();
    }
}
