/*
 * Shows the cargo grid of one supply vehicle and lets the player load products into it, unload
 * them, and collect them once delivery is done. InitWidget picks the vehicle, derives the order
 * state in orderHelper, then builds the grid: a fixed pool of maxRows*maxColumns items mirrors
 * statusList, which holds one product or null per slot. Drags, taps and swipes read and write
 * statusList, and UpdateCargo then refreshes the cost, time and speed-up texts. While an order is
 * still being assembled, statusList is kept in a per-slot cache, so a half-filled grid survives
 * switching vehicles; once the vehicle has products, the grid is rebuilt from the vehicle instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DorlaBex.Utils;
using DorlaBex.UI;

public class SuppliesCargoWidget : SwipeHandler
{
    /// <summary>
    /// Shown instead of the countdown once the remaining time reaches zero, and for as long as the
    /// order is complete.
    /// </summary>
    public const string ORDER_COMPLETE_TEXT = "DONE";
    public Gfx2DLayoutGroupGrid cargoLayoutItem;
    public SuppliesProductCargoItem templateItem;

    public GameObject upgradePossibleLayer;
    public UICost upgradeCost;

    public GameObject upgradeLockedLayer;
    public GfxMeshTextWithFormat upgradeLockedLevel;

    /// <summary>
    /// Pool of cargo slot items created once by InitItems; only the first rows*columns of them are
    /// active.
    /// </summary>
    private List<SuppliesProductCargoItem> itemList;
    /// <summary>
    /// One entry per pool slot, null meaning empty. When taken from the cache, or once stored by
    /// UpdateCargo, this is the same list object the cache holds, so later edits reach the cache
    /// too.
    /// </summary>
    private List<ProductWithDuration> statusList;

    /// <summary>
    /// Visible grid size, clamped to maxRows and maxColumns; the hit tests and the count, cost and
    /// time loops only look at the first rows*columns slots.
    /// </summary>
    private int rows = 0;
    private int columns = 0;

    private Vehicle currentVehicle;
    private VehicleAsset currentVehicleAsset = null;
    private VehicleAsset upgradedVehicleAsset = null;

    /// <summary>
    /// The slot id keys the cache and the SupplyManager vehicle lookups; the slot index is used for
    /// the speed-up cost and for DestroyVehicle.
    /// </summary>
    private int currentVehicleSlotId;
    private int currentVehicleSlotIndex;
    /// <summary>
    /// Last speed-up cost shown; Update compares against it so the cost widget is re-initialised
    /// only when the amount changes.
    /// </summary>
    private ProductAmount lastSpeedupCost;
    /// <summary>
    /// Product placed by the next OnSupplyItemDrag; it must be set through SetCurrentProduct before
    /// a drag lands on an empty slot, since its productAsset is read there.
    /// </summary>
    private ProductWithDuration currentProduct = null;

    public SuppliesCargoOrderHelper orderHelper;

    public string lockedCourierString = "";

    /// <summary>
    /// Raised with the slot index when a product is collected from a completed order by tap or
    /// drag.
    /// </summary>
    public IntEvent onCollectSingleProductInCurrentVehicle = new IntEvent();

    /// <summary>
    /// These fix the size of the item pool and of statusList (2*10 = 20 slots by default); larger
    /// vehicles are clamped to them.
    /// </summary>
    public int maxRows = 2;
    public int maxColumns = 10;

    private SuppliesCargoCache suppliesCargoCache = new SuppliesCargoCache();

    /// <summary>
    /// When the slot has no vehicle or no vehicle asset, only currentVehicle is set to null and the
    /// previous grid stays as it was.
    /// </summary>
    public void InitWidget(int slotId)
    {
        Vehicle vehicle = SupplyManager.Instance.GetVehicle(slotId);
        currentVehicle = vehicle;

        if (vehicle != null && vehicle.vehicleAsset != null)
        {
            currentVehicleAsset = vehicle.vehicleAsset;
            currentVehicleSlotId = slotId;
            // The slot id must be set before UpdateCargoArea, whose InitItems loads statusList
            // from the cache by this id.
            currentVehicleSlotIndex = SupplyManager.Instance.GetVehicleIndex(slotId);
            upgradedVehicleAsset = SupplyManager.Instance.GetNextVehicleUpgrade(slotId);
            // The order state has to be known first, because UpdateCargoArea,
            // UpdateVehicleUpgradeArea and UpdateCargo all branch on it.
            InitCargoOrderHelper();
            UpdateCargoArea(currentVehicleAsset.rows, currentVehicleAsset.columns);
            UpdateVehicleUpgradeArea();
            UpdateCargo();
            Rect2D.RefreshLayout();
        }
    }

    /// <summary>
    /// Rebuilds the visible grid for a vehicle of _rows by _cols slots. Example: a 3x4 vehicle with
    /// the default 2x10 limits gives rows 2 and columns 4, so items 0 to 7 are shown, and items 8
    /// to 19 are hidden with their entries nulled.
    /// </summary>
    private void UpdateCargoArea(int _rows, int _cols)
    {
        InitItems();

        rows = Mathf.Min(_rows, maxRows);
        columns = Mathf.Min(_cols, maxColumns);

        cargoLayoutItem.rows = _rows;
        cargoLayoutItem.columns = _cols;

        int len = rows * columns;

        // For an ongoing or complete order, the vehicle's own product list replaces whatever the
        // cache held; in ReadyToSend the cached, player-edited list is kept, and in None there is
        // no vehicle to read from.
        if (currentVehicle != null && orderHelper.currentState != SuppliesCargoOrderHelper.OrderState.OrderReadyToSend
            && orderHelper.currentState != SuppliesCargoOrderHelper.OrderState.None)
        {
            PopulateStatusListFromVehicle(currentVehicle);
        }

        for (int i = 0; i < len; i++)
        {
            itemList[i].gameObject.SetActive(true);
            if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
            {
                if (statusList[i] == null)
                {
                    itemList[i].SetItem(SuppliesProductCargoItem.ItemState.State_Empty, null);
                }
                else
                {
                    itemList[i].SetItem(SuppliesProductCargoItem.ItemState.State_FullInOrder, statusList[i].productAsset);
                }
            }
            else
            {
                if (statusList[i] != null)
                {
                    if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderComplete)
                    {
                        itemList[i].SetItem(SuppliesProductCargoItem.ItemState.State_FullOrderComplete, statusList[i].productAsset);
						// The completed-courier-order tutorial callback fires at most once,
						// because it is cleared right after the call.
						if (TutorialManager.HasActiveTutorial() && TutorialManager.Instance.onCourierOrderCompleteTutorialDelegate != null)
						{
							TutorialManager.Instance.onCourierOrderCompleteTutorialDelegate();
							TutorialManager.Instance.onCourierOrderCompleteTutorialDelegate = null;
					    }
					}
                    else
                    {
                        itemList[i].SetItem(SuppliesProductCargoItem.ItemState.State_FullInOrder, statusList[i].productAsset);
                    }
                }
                else
                {
                    itemList[i].SetItem(SuppliesProductCargoItem.ItemState.State_Empty, null);
                }
            }
        }

        // Slots past the visible grid are hidden and nulled, so hidden slots carry no product into
        // the cache or into SetProductsInVehicle.
        for (int i = len; i < maxRows * maxColumns; i++)
        {
            itemList[i].gameObject.SetActive(false);
            statusList[i] = null;
        }
    }

    /// <summary>
    /// Empties one slot both in statusList and on screen; it expects an index inside the pool.
    /// </summary>
    public void ClearProduct(int itemIndexInCurrentVehicle)
    {
        statusList[itemIndexInCurrentVehicle] = null;
        SetItemState(itemIndexInCurrentVehicle, SuppliesProductCargoItem.ItemState.State_Empty);
    }

    /// <summary>
    /// Creates the item pool on the first call only. It then points statusList at the cached list
    /// for the current slot, or at a fresh empty one, and pads it with nulls up to the pool size so
    /// every pool index can be read and written.
    /// </summary>
    private void InitItems()
    {
        int len = maxRows * maxColumns;
        if (itemList == null)
        {
            itemList = new List<SuppliesProductCargoItem>();
            for (int i = 0; i < len; i++)
            {
                SuppliesProductCargoItem item = GameObject.Instantiate(templateItem) as SuppliesProductCargoItem;
                item.Rect2D.SetParent(cargoLayoutItem.Rect2D);
                itemList.Add(item);
                item.SetItem(SuppliesProductCargoItem.ItemState.State_Empty, null);
            }
        }

        statusList = suppliesCargoCache.GetProductsInSlot(currentVehicleSlotId);

        for (int i = 0; i < len; i++)
        {
            // A list that is already long enough is left unchanged; padding a cached list extends
            // the cached object itself.
            if (i >= statusList.Count)
            {
                statusList.Add(null);
            }
        }
    }

    /// <summary>
    /// Shows the upgrade offer only when a next vehicle exists, SupplyManager allows buying it and
    /// the order is ReadyToSend. Otherwise, in ReadyToSend, a positive unlock level for the next
    /// vehicle shows the locked layer instead, and during an order both layers stay hidden.
    /// </summary>
    private void UpdateVehicleUpgradeArea()
    {
        bool canUpgradeVehicle = upgradedVehicleAsset != null;
        if (canUpgradeVehicle)
        {
            canUpgradeVehicle = SupplyManager.Instance.CanBuyNewSlotsForVehicle(upgradedVehicleAsset);
        }

        canUpgradeVehicle &= (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderReadyToSend);

        upgradePossibleLayer.SetActive(canUpgradeVehicle);
        upgradeLockedLayer.SetActive(false);

        if (canUpgradeVehicle)
        {
            // Only the first main cost of the upgrade is displayed.
            upgradeCost.Init(upgradedVehicleAsset.buyCost.mainCosts[0], "FREE");
        }
        else
        {
            // This branch is also reached when no upgrade exists, and then upgradedVehicleAsset is
            // passed as null.
            int unlockLevel = SupplyManager.Instance.GetUnlockLevelForVehicle(upgradedVehicleAsset);
            if (unlockLevel > 0 && orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
            {
                upgradeLockedLayer.SetActive(true);
                upgradeLockedLevel.SetText(new object[] { unlockLevel });
            }
        }
    }

    /// <summary>
    /// upgradeLocked chooses between trying the purchase and explaining the lock. BuyVehicle is
    /// handed OnConfirmVehicleUpgradeDelegate as its callback, and a false return shows the
    /// upgrade's full list of main costs as missing resources.
    /// </summary>
    public void UpgradeVehicle(bool upgradeLocked)
    {
        if (upgradeLocked == false)
        {
            bool bought = SupplyManager.Instance.BuyVehicle(currentVehicleSlotId, upgradedVehicleAsset.vehicleId, OnConfirmVehicleUpgradeDelegate);
            if (bought == false)
            {
                if(upgradedVehicleAsset.buyCost != null)
                {
                    WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(upgradedVehicleAsset.buyCost.mainCosts, false), null);
                }
            }
        }
        else
        {
            MessageBox.MessageBoxData msgBoxData = new MessageBox.MessageBoxData(lockedCourierString);
            // The unlock level comes from the asset SupplyManager finds by the upgrade's vehicle
            // id in this slot, and is passed as text into the message.
            msgBoxData.messageParams.Add(SupplyManager.Instance.GetUnlockLevelForVehicle(SupplyManager.Instance.FindVehicleAsset(upgradedVehicleAsset.vehicleId, currentVehicleSlotId)).ToString());
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ActionLocked, msgBoxData, null);
        }
    }

    /// <summary>
    /// Uses the slot index captured by InitWidget, so the widget must have been initialised for the
    /// vehicle being upgraded; the old vehicle is destroyed before the manager's purchase handler
    /// runs.
    /// </summary>
    private void OnConfirmVehicleUpgradeDelegate()
    {
        SupplyManager.Instance.DestroyVehicle(currentVehicleSlotIndex);
        SupplyManager.Instance.OnBuyVehicleDelegate();
    }

    /// <summary>
    /// Maps the slot's vehicle to an order state: no vehicle gives None, no products gives
    /// ReadyToSend, products ready for collection give OrderComplete, and anything else gives
    /// OrderOngoing.
    /// </summary>
    private void InitCargoOrderHelper()
    {
        Vehicle vehicle = SupplyManager.Instance.GetVehicle(currentVehicleSlotId);
        if (vehicle != null)
        {
            if (vehicle.HasProducts() == false)
            {
                orderHelper.currentState = SuppliesCargoOrderHelper.OrderState.OrderReadyToSend;
            }
            else
            {
                if (vehicle.ReadyForCollect())
                {
                    orderHelper.currentState = SuppliesCargoOrderHelper.OrderState.OrderComplete;
                }
                else
                {
                    orderHelper.currentState = SuppliesCargoOrderHelper.OrderState.OrderOngoing;
                }
            }
        }
        else
        {
            orderHelper.currentState = SuppliesCargoOrderHelper.OrderState.None;
        }
    }

    /// <summary>
    /// In ReadyToSend, shows the order duration and cost derived from the loaded slots; in
    /// OrderOngoing, shows the speed-up cost and stores it for Update; in other states no text
    /// changes.
    /// </summary>
    private void UpdateCargoOrderTexts()
    {
        if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
        {
            orderHelper.orderTimeText.SetText(Util.DurationToString(GetTime()));
            orderHelper.orderCost.Init(GetCost(), "FREE");
        }
        else
        {
            if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderOngoing)
            {
                lastSpeedupCost = SupplyManager.Instance.GetSpeedUpCost(currentVehicleSlotIndex);
                orderHelper.orderSpeedUpCost.Init(lastSpeedupCost, "FREE");
            }
        }
    }

    /// <summary>
    /// Returns the first visible slot, in index order, whose rect contains the canvas point, or -1
    /// when none does.
    /// </summary>
    private int GetCargoItem(Vector2 canvasPosition)
    {
        int len = rows * columns;
        for (int i = 0; i < len; i++)
        {
            if (itemList[i].Rect2D.IsCanvasPointInRect(canvasPosition) == true)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The lowest-index visible slot that the dragged rect overlaps wins, even if it is full. A
    /// drop over two slots therefore targets the lower index, and OnSupplyItemDrag ignores it if
    /// that slot is taken.
    /// </summary>
    private int GetCargoItem(Rect canvasRect)
    {
        int len = rows * columns;
        for (int i = 0; i < len; i++)
        {
            if (itemList[i].Rect2D.OverlapsRect(canvasRect) == true)
            {
                return i;
            }
        }
        return -1;
    }

    public void OnSupplyItemDrag(Rect itemRect)
    {
        if (orderHelper.currentState != SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
        {
            return;
        }
        // Transforms are refreshed first so the overlap test sees up-to-date slot rects.
        Rect2D.UpdateFromTransformRecursive();
        int itemIndex = GetCargoItem(itemRect);

        if (itemIndex < 0)
        {
        }
        else
        {
            if (statusList[itemIndex] == null)
            {
                // Stores the very object held in currentProduct, so several slots can share one
                // instance.
                statusList[itemIndex] = currentProduct;
                itemList[itemIndex].SetItem(SuppliesProductCargoItem.ItemState.State_FullInOrder, currentProduct.productAsset);

                // Refreshes the order time and cost texts and writes statusList into the cache for
                // this slot.
                UpdateCargo();

                // The cargo-full tutorial callback fires once, on the drop that fills the last
                // empty slot, and is then cleared.
                if (TutorialManager.Instance != null && TutorialManager.Instance.onCourierCargoFullTutorialDelegate != null &&  IsCargoFilled())
                {
	                TutorialManager.Instance.onCourierCargoFullTutorialDelegate();
	                TutorialManager.Instance.onCourierCargoFullTutorialDelegate = null;
					
                }
            }
        }
    }

	/// <summary>
	/// Checks the vehicle asset's full rows*columns rather than the clamped grid; any null entry
	/// among them returns false. A 2x3 vehicle needs entries 0 to 5 all set.
	/// </summary>
	public bool IsCargoFilled()
	{
		bool valid = true;
		int cargoSize = currentVehicleAsset.rows * currentVehicleAsset.columns;
		for (int i = 0; i < cargoSize; i++)
		{
			if (statusList[i] == null)
			{
				valid = false;
				break;
			}
		}
		return valid;
	}

    /// <summary>
    /// Counts the loaded visible slots; an empty grid gives 0.
    /// </summary>
    public int GetCount()
    {
        int count = 0;

        int len = rows * columns;
        for (int i = 0; i < len; i++)
        {
            if (statusList[i] != null)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Starts from the vehicle's run cost amount, whatever product prod is. For every loaded slot,
    /// it adds each main cost entry of that slot's product that uses prod. Example: run cost 10 and
    /// two slots whose product costs 5 of prod and 2 of another product give 10 + 5 + 5 = 20.
    /// </summary>
    private int GetCostAmount(ProductAsset prod)
    {
        int count = rows * columns;
        int resultAmount = currentVehicleAsset.runCost.amount;
        for (int i = 0; i < count; i++)
        {
            if (statusList[i] != null)
            {
                foreach (ProductAmount prodAmount in statusList[i].productAsset.cost.mainCosts)
                {
                    if (prodAmount.product == prod)
                    {
                        resultAmount += prodAmount.amount;
                    }
                }
            }
        }
        return resultAmount;
    }

    /// <summary>
    /// During any active tutorial the order is free: the run cost product is kept, with amount 0.
    /// </summary>
    public ProductAmount GetCost()
    {
	    if (TutorialManager.HasActiveTutorial())
	    {
		    return new ProductAmount(currentVehicleAsset.runCost.product, 0);
	    }
        return new ProductAmount(currentVehicleAsset.runCost.product, GetCostAmount(currentVehicleAsset.runCost.product));
    }

    /// <summary>
    /// The order takes as long as its slowest product, not the sum: durations 60 and 300 give 300,
    /// and an empty grid gives 0.
    /// </summary>
    private int GetTime()
    {
        int count = rows * columns;
        int maxDur = 0;
        for (int i = 0; i < count; i++)
        {
            if (statusList[i] != null)
            {
                maxDur = Mathf.Max(maxDur, statusList[i].duration);
            }
        }
        return maxDur;
    }

    /// <summary>
    /// In ReadyToSend the current statusList object is stored for the slot. In any other state the
    /// slot's cache entry is dropped, so the next InitItems for that slot starts from a new list.
    /// </summary>
    private void UpdateCargo()
    {
        UpdateCargoOrderTexts();

        if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
        {
            suppliesCargoCache.SetCacheForSlot(currentVehicleSlotId, statusList);
        }
        else
        {
            suppliesCargoCache.ResetCacheForSlot(currentVehicleSlotId);
        }
    }

    /// <summary>
    /// Returns true only in ReadyToSend or OrderComplete.
    /// </summary>
    public override bool IsOperationValid()
    {
        if(orderHelper.currentState != SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
        {
            if(orderHelper.currentState != SuppliesCargoOrderHelper.OrderState.OrderComplete)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// When storage can take one of the tapped product, the slot is emptied. When it cannot, the
    /// slot is emptied in ReadyToSend and given the complete look in OrderComplete, though
    /// SetItemState nulls the entry either way. In OrderComplete the collect event is raised
    /// afterwards, so listeners get only the index, because the entry is already null.
    /// </summary>
    public override void OnPointerDownInput(Vector2 canvasPosition)
    {
        int itemIndex = GetCargoItem(canvasPosition);

        if (itemIndex < 0)
        {
        }
        else
        {
            if (statusList[itemIndex] != null)
            {
                if (StorageManager.Instance.CanStoreProduct(statusList[itemIndex].productAsset, 1))
                {
                    SetItemState(itemIndex, SuppliesProductCargoItem.ItemState.State_Empty);
                }
                else 

                {
                    if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderReadyToSend)
                    {
                        SetItemState(itemIndex, SuppliesProductCargoItem.ItemState.State_Empty);
                    }
                    if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderComplete)
                    {
                        SetItemState(itemIndex, SuppliesProductCargoItem.ItemState.State_FullOrderComplete);
                    }
                }
                if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderComplete)
                {
                    onCollectSingleProductInCurrentVehicle.Invoke(itemIndex);
                }
                UpdateCargo();
            }
        }
    }

    /// <summary>
    /// Always nulls the entry, whatever visual state is chosen, and shows the item without a
    /// product asset.
    /// </summary>
    private void SetItemState(int itemIndex, SuppliesProductCargoItem.ItemState itemState)
    {
        itemList[itemIndex].SetItem(itemState, null);
        statusList[itemIndex] = null;
    }

    /// <summary>
    /// Swiping across a completed order raises the collect event for each loaded slot touched. This
    /// method does not null the entry, so the event repeats for the same slot on every drag update
    /// while its entry stays set.
    /// </summary>
    public override void OnPointerDragInput(Vector2 canvasPosition)
    {
        if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderComplete)
        {
            int itemIndex = GetCargoItem(canvasPosition);
            if (itemIndex >= 0)
            {
                if (statusList[itemIndex] != null)
                {
                    onCollectSingleProductInCurrentVehicle.Invoke(itemIndex);
                    UpdateCargo();
                }
            }
        }
    }

    public void SetCurrentProduct(ProductWithDuration _prod)
    {
        currentProduct = _prod;
    }

    /// <summary>
    /// Hands the whole padded statusList to the vehicle, including the nulls for empty and hidden
    /// slots.
    /// </summary>
    public void SetProductsInVehicle(Vehicle vehicle)
    {
        vehicle.SetProducts(statusList);
    }

    /// <summary>
    /// Nulls every entry, then copies the vehicle's products into slots 0 onward, in order.
    /// statusList must already be padded at least as long as the vehicle's product list.
    /// </summary>
    public void PopulateStatusListFromVehicle(Vehicle vehicle)
    {
        ClearCargo();
        int len = vehicle.productList.Count;
        for (int i = 0; i < len; i++)
        {
            statusList[i] = vehicle.productList[i];
        }
    }

    private void ClearCargo()
    {
        int len = statusList.Count;
        for (int i = 0; i < len; i++)
        {
            statusList[i] = null;
        }
    }

    /// <summary>
    /// Drops the saved grid of one slot.
    /// </summary>
    public void ResetCacheForVehicle(int slotId)
    {
        suppliesCargoCache.ResetCacheForSlot(slotId);
    }

    /// <summary>
    /// Drops the saved grids of every slot.
    /// </summary>
    public void ResetCache()
    {
        suppliesCargoCache.Reset();
    }

    /// <summary>
    /// Each frame during OrderOngoing, the speed-up cost widget is re-initialised only when the
    /// amount changes, and the countdown is recomputed from the vehicle's start time.
    /// </summary>
    void Update()
    {
        if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderOngoing)
        {
            ProductAmount amount = SupplyManager.Instance.GetSpeedUpCost(currentVehicleSlotIndex);
            if (amount.amount != lastSpeedupCost.amount)
            {
                lastSpeedupCost = amount;
                orderHelper.orderSpeedUpCost.Init(lastSpeedupCost, "FREE");
            }

            Vehicle vehicle = SupplyManager.Instance.GetVehicle(currentVehicleSlotId);
            // Remaining time is start time plus total product duration minus the current UTC time,
            // truncated to int; start 1000, duration 300 and now 1250 give 50.
            int remainingTime = (int)((vehicle.startTime + SupplyManager.Instance.GetProductDuration(vehicle.productList)) - TimeManager.UtcTime);
            if (remainingTime > 0)
            {
                orderHelper.SetTimeRemaining(Util.DurationToString(remainingTime));
            }
            else
            {
                // The state itself is not changed here, so while it stays OrderOngoing after the
                // time has run out, the building HUD refresh is requested every frame.
                orderHelper.SetTimeRemaining(ORDER_COMPLETE_TEXT);
                BuildingManager.Instance.RefreshBuildingHud();
            }
        }

        if (orderHelper.currentState == SuppliesCargoOrderHelper.OrderState.OrderComplete)
        {
            orderHelper.SetTimeRemaining(ORDER_COMPLETE_TEXT);
        }
    }

    /// <summary>
    /// Keeps, per slot id, the list object of a cargo still being assembled. It stores references,
    /// not copies, so the widget's statusList and the cached list are one object.
    /// </summary>
    public class SuppliesCargoCache
    {
        private Dictionary<int, List<ProductWithDuration>> cacheDict = new Dictionary<int, List<ProductWithDuration>>();

        public void SetCacheForSlot(int slot, List<ProductWithDuration> products)
        {
            if (cacheDict.ContainsKey(slot) == false)
            {
                cacheDict.Add(slot, products);
            }
            else
            {
                cacheDict[slot] = products;
            }
        }

        public void Reset()
        {
            // Replaces the whole dictionary, dropping every slot at once.
            cacheDict = new Dictionary<int, List<ProductWithDuration>>();
        }

        public void ResetCacheForSlot(int slotId)
        {
            if (cacheDict.ContainsKey(slotId))
            {
                cacheDict.Remove(slotId);
            }
        }

        /// <summary>
        /// An unknown slot gets a new empty list that is not stored; it enters the cache only
        /// through SetCacheForSlot.
        /// </summary>
        public List<ProductWithDuration> GetProductsInSlot(int slot)
        {
            if (cacheDict.ContainsKey(slot))
            {
                return cacheDict[slot];
            }
            else
            {
                return new List<ProductWithDuration>();
            }
        }
    }


}
