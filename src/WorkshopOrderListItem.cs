/*
 * Drives one workshop order row through its Locked, Unlocked, Bussy and Done states. SetItem
 * copies the incoming order data, creates or removes the 3D peep and toggles the background.
 * OnDone then runs the SetOrderStatus coroutine, which can wait for PlayEndAnimation to hide the
 * previous state's child rows, then shows the container for the new state and fills the
 * required-products or rewards list. Child rows report finished hide and show animations through
 * ElementHideAnimationDone and ElementShowAnimationDone, which decrement counters that this class
 * polls. While Bussy, Update advances the elapsed time and redraws the timer and speed-up cost
 * once per whole second.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

/* Workshop Order List Item
    *  This will arrange all the UI elements for the order.
    *  
    *  Statuses
    *		- Locked
    *	    - Unlocked
    *		- Bussy
    *		- Done
    */

public class WorkshopOrderListItem : ListItem 
{
    //Main Objects
    public WorkshopCustomList requiredProductsList;
    public WorkshopCustomList rewardProductsList;

	public Gfx2DMesh_Text lockedText;
	public Gfx2DMesh_Text remainingTime;
	public Gfx2DMesh_Text buyAmount;
	public Gfx2DMesh_Sprite buyProduct;

	public Gfx2DRect buyButton;
	public Gfx2DRect object3dPosition;

	public GameObject peepModel;
	public DorlaBex.UI.UICost speedupCost;
	public GameObject objectBackground;
	/// <summary>
	/// Each entry pairs a status with its container; SetOrderStatus hides every container and shows
	/// the first one whose status matches.
	/// </summary>
	public List<OrderStatusData> orderStates;
	/// <summary>
	/// Used as a string.Format pattern whose {0} placeholder receives levelUnlock.
	/// </summary>
	public string lockedMessage;

	/// <summary>
	/// Delay in seconds between starting the hide or show animation of successive child rows.
	/// </summary>
	public float showProductDelayAnimation = 0.01f;
	public GameObject finishTimer;
	public GameObject speedUpButton;
	public GameObject openButton;


	/// <summary>
	/// Raised by ChangePeepAnimation when the status changes to Unlocked, Bussy or Done
	/// respectively.
	/// </summary>
	public UnityEvent OnIdleEvent;
	public UnityEvent OnWorkEvent;
	public UnityEvent OnDoneEvent;
	

	// Private variables 
	// Animations control - Show / Hide
	Gfx2DRect currentStatusContainer;
	/// <summary>
	/// The 3D peep is created through Hud3DManager on the first non-locked SetItem and removed
	/// again for locked orders.
	/// </summary>
	GameObject object3d;
	/// <summary>
	/// Status last applied by SetOrderStatus. None means nothing has been shown yet, so there is
	/// nothing to hide and the next status always gets a peep animation.
	/// </summary>
	BuildingComponentAsset_Workshop.OrderStatus currentStatus;

	/// <summary>
	/// Counts child hide animations still running; PlayEndAnimation sets it and waits for it to
	/// reach zero.
	/// </summary>
	int playingHideAnimations = 0;
	int playingShowAnimations = 0;
	/// <summary>
	/// True while PlayEndAnimation runs; SetOrderStatus polls it once per frame before swapping
	/// containers.
	/// </summary>
	bool endAnimationIsPlayig = false;
	bool startAnimationIsPlaying = false;

	//Number of rewards in each Order
	int rewards =0;
    public delegate void OrderStatusDelegate();
    public OrderStatusDelegate onStatusUpdateDelegate;

	//Cached data
	WorkshopOrderItemData workshopData;

	/// <summary>
	/// Per-row data: the order itself, the player level needed to unlock it and the cost of buying
	/// the slot.
	/// </summary>
	public class WorkshopOrderItemData : Gfx2DListItemData
	{
		public BuildingComponent_Workshop.OrderData orderData;
		public int levelUnlock;
		public Cost cost;

		public WorkshopOrderItemData(){}
		/// <summary>
		/// Field-by-field copy; SetItem stores this copy rather than the caller's object.
		/// </summary>
		public WorkshopOrderItemData (WorkshopOrderItemData itemData)
		{
			orderData = itemData.orderData;
			levelUnlock = itemData.levelUnlock;
			itemIndex = itemData.itemIndex;
			cost = itemData.cost;
		}
	}

	/// <summary>
	/// Serializable so the status-to-container table can be filled in the Unity Inspector.
	/// </summary>
	[System.Serializable]
	public class OrderStatusData
	{
		public BuildingComponentAsset_Workshop.OrderStatus status;
		public Gfx2DRect container;
	}

	// Update List Item contents
	public override void SetItem (Gfx2DListItemData itemData) 
	{
		base.SetItem(itemData);
        // The incoming data is copied. If data is already set after the base call, its itemIndex
        // replaces the copied one, so the row keeps that index.
        workshopData = new WorkshopOrderItemData(itemData as WorkshopOrderItemData);
		if(data != null)
		{
			 workshopData.itemIndex = data.itemIndex;
		}
		data = workshopData;

        // Update stays off until SetOrderStatus reaches Bussy. The reward count below is not
        // updated while the order is Unlocked, so it still holds the number of rewards shown
        // before, which PlayEndAnimation then hides.
        enabled = false;
		//Number of Rewards
		if(workshopData.orderData.status != BuildingComponentAsset_Workshop.OrderStatus.Unlocked)		
			rewards = workshopData.orderData.defaultRewards.Count;

        //First initialization
		if(workshopData.orderData.status != BuildingComponentAsset_Workshop.OrderStatus.Locked)
		{
			// The peep is created only once per row. Resetting currentStatus to None makes the
			// next SetOrderStatus skip the hide step and play the peep animation for the new
			// status.
			if(object3d == null && Hud3DManager.instance)
			{
				object3d = Hud3DManager.instance.Create3DObject(peepModel, object3dPosition);
				currentStatus = BuildingComponentAsset_Workshop.OrderStatus.None;
			}

			// The layout is refreshed only when the background has just been turned on.
			if(!objectBackground.activeInHierarchy)
			{
				objectBackground.SetActive(true);
				objectBackground.GetComponent<Gfx2DRect>().RefreshLayout();
			}
		}
		else
        {
			// Locked orders have no peep and no background.
			if(object3d != null && Hud3DManager.instance)
				Hud3DManager.instance.Remove3DObject(object3d);
			
			objectBackground.SetActive(false);
		}
	}

	public override void OnDone (bool animated) 
	{
		// Re-applies the order's stored status; animated decides whether the elements are hidden
		// and shown with animations.
		StartCoroutine (SetOrderStatus (workshopData.orderData.status, animated));

	}

	// Get the cost of speedup this Order
	public ProductAmount GetSpeedUpCost ()
	{
		// Remaining seconds are truncated to an int before pricing; for example, a duration of 60
		// and an elapsed time of 12.7 give 47.
		return GameplayManager.GetSpeedUpCost (StorageManager.Instance.alternateCost, (int)(workshopData.orderData.duration - workshopData.orderData.elapsedTime), 1.0f);
	}

	// Return the remaining time to finish
	public int GetReturnRemainingTime()
	{
		return (int)(workshopData.orderData.duration - workshopData.orderData.elapsedTime);
	}



	// Animations controls
	public void ElementHideAnimationDone()
	{
		// Called from the child rows' OnHideDone handlers, which find this row through their
		// orderID in the HUD's order list.
		--playingHideAnimations;
	}

	public void ElementShowAnimationDone()
	{
		--playingShowAnimations;
	}
		

	// Change the order status, animating it if it is necessary
	public IEnumerator SetOrderStatus(BuildingComponentAsset_Workshop.OrderStatus status, bool animated)
	{
        // Stops the Update countdown; only the Bussy case turns it back on.
        enabled = false;
		//Get the Order status container
		OrderStatusData orderStatus = orderStates.Find(x => x.status == status);

        //Hide previous elements
        if (animated)
		{
			// The flag is set before the start because StartCoroutine runs PlayEndAnimation up to
			// its first yield at once, and that can clear the flag immediately, for example when
			// currentStatus is None.
			endAnimationIsPlayig = true;
			StartCoroutine(PlayEndAnimation(status));
            
            while (endAnimationIsPlayig == true) yield return 0;

		}

		//Hide all states elements
		foreach (OrderStatusData state in orderStates)      
			state.container.gameObject.SetActive(false);
        
		// With no container for this status the coroutine stops here, leaving every container
		// hidden and currentStatus unchanged.
		if (orderStatus != null)
		{
			currentStatusContainer = orderStatus.container;
			orderStatus.container.gameObject.SetActive (true);
		}
        else yield break;

        //Animations Per Peep Status
        switch (status)
        {
            case BuildingComponentAsset_Workshop.OrderStatus.Unlocked:
                //This animates the list for every element
                UpdateUnlockStatus(animated);
                break;

            // Locked shows the level message when the player is below levelUnlock or the order has
            // no main cost; otherwise it shows a buy button priced with the first main cost only.
            case BuildingComponentAsset_Workshop.OrderStatus.Locked:
                //Update the locked status or the buy button status to unlock the order
                if(workshopData.levelUnlock > GameplayManager.Instance.player.CurrentLevel || workshopData.cost.mainCosts == null || workshopData.cost.mainCosts.Count == 0)
                {
                    lockedText.transform.parent.gameObject.SetActive(true);
                    buyButton.gameObject.SetActive(false);
					lockedText.SetText(string.Format(lockedMessage, workshopData.levelUnlock));
					lockedText.transform.parent.GetComponent<Gfx2DRect>().RefreshLayout(false);

				}
                else
                {
					
					buyButton.gameObject.SetActive(true);
                    lockedText.transform.parent.gameObject.SetActive(false);


						buyButton.transform.parent.GetComponent<Gfx2DRect>().RefreshLayout(false);

					buyAmount.SetText ("x" + workshopData.cost.mainCosts [0].amount.ToString ());
					buyProduct.SetSprite (workshopData.cost.mainCosts [0].product.uiSprite);

				}

				//Remove the 3D Peep
				if(object3d != null && Hud3DManager.instance)
					Hud3DManager.instance.Remove3DObject(object3d);
						break;

            case BuildingComponentAsset_Workshop.OrderStatus.Bussy: 
				// Enables Update, which runs the countdown while the order is busy.
				enabled = true;
				break;

            case BuildingComponentAsset_Workshop.OrderStatus.Done: 
				//This animates the list for every element
				UpdateDoneStatus(animated);
				break;
		}

        // Waits one frame after the containers and lists are set before changing the peep
        // animation.
        yield return 0;
		//If the animation is for new state, play it
		if(currentStatus != status && object3d != null)
		{
            // The peep event is only raised when the status actually changed.
            ChangePeepAnimation(status);      
		}
			
		currentStatus = status;
      
        // The background stays on for every status except Locked.
        objectBackground.SetActive(currentStatus != BuildingComponentAsset_Workshop.OrderStatus.Locked);
        
    }

    private void OnStatusUpdate ()
    {
		if (onStatusUpdateDelegate != null)
			onStatusUpdateDelegate ();
    }

	// Trigger for Peep coming Out of the Chest
	public void SetModelAnimationTrigger(string trigger)
	{
		// Does nothing when there is no peep or no Animator among its children.
		if(object3d == null)
			return;
		
		Animator animator = object3d.GetComponentInChildren<Animator>();
		
		if(animator == null)
			return;
		
		animator.SetTrigger(trigger);
	}
	

	// Button Unlocks
	public void BuyOrderSlot()
	{
		// The slot purchase goes to the workshop component on the selected building, addressed by
		// this row's ItemIndex.
		BuildingComponent_Workshop building = BuildingManager.Instance.m_selectedBuilding.GetComponent<BuildingComponent_Workshop>();
		if (building != null)
			building.BuySlot (ItemIndex);
	}

	//Popup Speed up
	public void SpeedUpOrder()
	{
		// During a tutorial the speed-up is applied straight away, with no affordability check and
		// no confirmation box.
		if(TutorialManager.HasActiveTutorial())
		{
			OnSpeedUpDelegate();
			return;
		}

		ProductAmount speedUpCost = GetSpeedUpCost();
		if (StorageManager.Instance.CanAfford(speedUpCost))
		{
			// The confirmation box carries this row and calls OnSpeedUpDelegate if the player
			// accepts.
			MessageBox.MessageBoxData data = new MessageBox.MessageBoxData(speedUpCost, true);
			data.workshopOrder = this;

			WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.SpeedUp, data,OnSpeedUpDelegate);
		}
		else
			WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(speedUpCost, false));

	}



    //Speed Up the Order and deduct cost to players inventory
    private void OnSpeedUpDelegate()
	{
		// The cost is recomputed here at confirmation time from the remaining time, so it can be
		// lower than the price shown in the box.
		ProductAmount speedUpCost = GetSpeedUpCost();
		StorageManager.Instance.DeductCost(speedUpCost);

		// The analytics event is only sent when that singleton exists.
		if (NWPDDNA.Instance)
			NWPDDNA.Instance.SendWorkshopSpeedUp(speedUpCost);

		BuildingComponent_Workshop building = BuildingManager.Instance.m_selectedBuilding.GetComponent<BuildingComponent_Workshop>();
		if (building != null)
			building.SpeedUpOrder (ItemIndex);
		
		
	}

	// Fill the rewards list, animating it if it is necessary
	void UpdateDoneStatus(bool animated)
	{
		// Animated filling runs as a separate coroutine, while the selection index below is reset
		// right away in both paths.
		if(animated)
		{
			StartCoroutine(UpdateDoneStatusAnimated());
		}
		else
		{
			for(int i = 0; i < workshopData.orderData.rewards.Count; i++)
			{
				WorkshopRewardListItem.RewardItemData rewardData = new WorkshopRewardListItem.RewardItemData();
				rewardData.reward = workshopData.orderData.rewards[i];
				rewardData.orderID = workshopData.itemIndex;
				rewardData.startVisible = true;

				// Existing rows are reused by index and missing ones are added; rows past the
				// reward count are left as they are.
				if(rewardProductsList.itemList.Count > i)
					rewardProductsList.itemList[i].SetItem(rewardData);
				else
					rewardProductsList.AddItem(rewardData, true);

				rewardProductsList.itemList[i].Rect2D.RefreshLayout(false);
			}
		}

		rewardProductsList.SelectedIndex = -1;
	}

	// Fill the required products list, animating it if it is necessary
	void UpdateUnlockStatus(bool animated)
	{
		if(animated)
			StartCoroutine(AnimatedUnlockStatus());
		else
			CreateNewList(animated);
	}

	void CreateNewList(bool animated)
	{
		// One data object is reused and changed on every pass.
		// WorkshopProductRequiredListItem.SetItem copies what it receives, so rows set through it
		// keep their own values.
		WorkshopProductRequiredListItem.WorkshopProductRequiredItemData requiredData = new WorkshopProductRequiredListItem.WorkshopProductRequiredItemData();
		requiredData.orderID = workshopData.itemIndex;

		for(int i = 0; i < workshopData.orderData.productsRequired.Count; i++)
		{
			requiredData.productRequired = new ProductAmount(workshopData.orderData.productsRequired[i].product, workshopData.orderData.productsRequired[i].amount);
			// CreateNewList is only called with animated false, so the rows start visible.
			requiredData.startVisible = !animated;

			if(requiredProductsList.itemList.Count > i)
				requiredProductsList.itemList[i].SetItem(requiredData);
			else
				requiredProductsList.AddItem(requiredData, false);
		}

		// Tutorial ids are assigned after all rows exist, because SetupTutorialIds indexes the
		// list directly.
		SetupTutorialIds();
	}

	// Assign the tutorial ids to the required products
	void SetupTutorialIds()
	{
		// The i-th tutorial id goes to the i-th required-product row, so the list needs at least
		// as many rows as there are ids. Ids that are null or equal the enum default are skipped,
		// as are rows without a TutorialItem.
		for(int i = 0; i < workshopData.orderData.productsTutorialIds.Count; i++)
		{
			Gfx2DRect rect = requiredProductsList.itemList[i].Rect2D;
			TutorialItem tutorialItem = rect.gameObject.GetComponent<TutorialItem>();

			if(tutorialItem != null && workshopData.orderData.productsTutorialIds[i] != null && workshopData.orderData.productsTutorialIds[i].Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
			{
				tutorialItem.itemId = workshopData.orderData.productsTutorialIds[i];
				tutorialItem.rect2D = rect;
			}
		}
	}

	// Play the Peep animation for the new status
	void ChangePeepAnimation(BuildingComponentAsset_Workshop.OrderStatus status)
	{
		// Locked and None raise no peep event.
		switch(status)
		{
			case BuildingComponentAsset_Workshop.OrderStatus.Unlocked:
				if(OnIdleEvent != null)
					OnIdleEvent.Invoke();
				break;

			case BuildingComponentAsset_Workshop.OrderStatus.Bussy:
				if(OnWorkEvent != null)
					OnWorkEvent.Invoke();
				break;

			case BuildingComponentAsset_Workshop.OrderStatus.Done:
				if(OnDoneEvent != null)
					OnDoneEvent.Invoke();
				break;
		}
	}

	// Hide the elements of the previous status
	IEnumerator PlayEndAnimation(BuildingComponentAsset_Workshop.OrderStatus nextStatus)
	{
		// Nothing was shown yet, so there is nothing to hide.
		if(currentStatus == BuildingComponentAsset_Workshop.OrderStatus.None)
		{
			endAnimationIsPlayig = false;
			yield break;
		}

		// Moving to Bussy hides the required-product rows and moving to Unlocked hides the reward
		// rows; any other status hides nothing.
		if(nextStatus == BuildingComponentAsset_Workshop.OrderStatus.Bussy)
		{
			//Hide the required products
			playingHideAnimations = workshopData.orderData.defaultProductsRequired.Count;
			// The counter starts at the row count taken from defaultProductsRequired and falls by
			// one per finished hide. Rows without an onHide handler count down at once; the others
			// count down when their OnHideDone calls back. For example, three rows with one
			// lacking a handler leave the counter at 2 until two callbacks arrive.
			int products = playingHideAnimations;
			for(int i = 0; i < products; i++)
			{
				WorkshopProductRequiredListItem item = requiredProductsList.itemList[i] as WorkshopProductRequiredListItem;
				if(item.onHide != null)
					item.onHide.Invoke();
				else
					--playingHideAnimations;

				// Staggers the rows by showProductDelayAnimation seconds.
				yield return new WaitForSeconds(showProductDelayAnimation);
			}

			while(playingHideAnimations > 0) yield return 0;

			// The flag is cleared first so SetOrderStatus can continue; the tutorial callback is
			// then nulled so that it fires only once.
			endAnimationIsPlayig = false;

			if(TutorialManager.HasActiveTutorial() && TutorialManager.Instance.OnWorkshopOrderCompleteAnimationDone != null)
			{
				TutorialManager.Instance.OnWorkshopOrderCompleteAnimationDone.Invoke();
				TutorialManager.Instance.OnWorkshopOrderCompleteAnimationDone = null;
			}
		}
		else if(nextStatus == BuildingComponentAsset_Workshop.OrderStatus.Unlocked)
		{
			//Hide the rewards
			playingHideAnimations = rewards;
			// Uses the reward count recorded by SetItem before the order became Unlocked.
			int products = playingHideAnimations;
			for(int i = 0; i < products; i++)
			{
				WorkshopRewardListItem reward = rewardProductsList.itemList[i] as WorkshopRewardListItem;
				if(reward.onHide != null)
					reward.onHide.Invoke();
				else
					--playingHideAnimations;

				yield return new WaitForSeconds(showProductDelayAnimation);
			}

			while(playingHideAnimations > 0) yield return 0;

			endAnimationIsPlayig = false;

			if(TutorialManager.HasActiveTutorial() && TutorialManager.Instance.OnSpeedupWorkshopOrder != null)
			{
				TutorialManager.Instance.OnSpeedupWorkshopOrder.Invoke();
				TutorialManager.Instance.OnSpeedupWorkshopOrder = null;
			}
		}

		// Also covers the statuses that hide nothing.
		endAnimationIsPlayig = false;
	}

	IEnumerator UpdateDoneStatusAnimated()
	{
		// All reward rows are first filled hidden, then shown one at a time in the loop below.
		for(int i = 0; i < workshopData.orderData.rewards.Count; i++)
		{
			WorkshopRewardListItem.RewardItemData rewardData = new WorkshopRewardListItem.RewardItemData();
			rewardData.reward = workshopData.orderData.rewards[i];
			rewardData.orderID = workshopData.itemIndex;
			rewardData.startVisible = false;

			if(rewardProductsList.itemList.Count > i)
				rewardProductsList.itemList[i].SetItem(rewardData);
			else
				rewardProductsList.AddItem(rewardData, false);
		}

		for(int i = 0; i < workshopData.orderData.rewards.Count; i++)
		{
			WorkshopRewardListItem element = rewardProductsList.itemList[i] as WorkshopRewardListItem;
			if(element.onShow != null)
				element.onShow.Invoke();

			// One popup sound is played per reward while a HUD is open.
			if(BuildingManager.Instance && BuildingManager.Instance.currentHud)
			{
				WorkshopHud hud = BuildingManager.Instance.currentHud as WorkshopHud;
				AudioManager.Instance.OnEvent(hud.workshopPopupFx.m_value);
			}

			yield return new WaitForSeconds(showProductDelayAnimation);
		}
	}

	IEnumerator AnimatedUnlockStatus()
	{
		// All rows are filled hidden first; the tutorial ids are set after the rows exist and
		// before they are shown.
		for(int i = 0; i < workshopData.orderData.productsRequired.Count; i++)
		{
			WorkshopProductRequiredListItem.WorkshopProductRequiredItemData requiredData = new WorkshopProductRequiredListItem.WorkshopProductRequiredItemData();
			requiredData.orderID = workshopData.itemIndex;
			requiredData.productRequired = new ProductAmount(workshopData.orderData.productsRequired[i].product, workshopData.orderData.productsRequired[i].amount);
			requiredData.startVisible = false;

			if(requiredProductsList.itemList.Count > i)
				requiredProductsList.itemList[i].SetItem(requiredData);
			else
				requiredProductsList.AddItem(requiredData, true);
		}

		SetupTutorialIds();

		for(int i = 0; i < workshopData.orderData.productsRequired.Count; i++)
		{
			WorkshopProductRequiredListItem element = requiredProductsList.itemList[i] as WorkshopProductRequiredListItem;
			if(element.onShow != null)
				element.onShow.Invoke();

			yield return new WaitForSeconds(showProductDelayAnimation);
		}
	}

	/// <summary>
	/// Last whole-second value drawn; -1 forces a redraw on the first frame.
	/// </summary>
	int currentTime = -1;
	void Update()
	{
		// Remaining time is read before elapsedTime advances, so it lags by one frame. The cast
		// truncates: 30 minus 29.2 gives 0, so the done branch starts with under one second left.
		int tempTime = (int)(workshopData.orderData.duration - workshopData.orderData.elapsedTime);
		// This component advances the order's elapsed time itself, for as long as it is enabled.
		workshopData.orderData.elapsedTime += Time.deltaTime;
		// The UI below is only redrawn when the whole-second value changes.
		if(tempTime == currentTime)
			return;
		
		currentTime = tempTime;

		if(tempTime > 0)
		{
			speedUpButton.SetActive(true);
			finishTimer.SetActive(true);
			openButton.SetActive(false);


			remainingTime.SetText (Util.DurationToString (tempTime));

			// The speed-up price follows the remaining seconds and is recomputed once per second.
			ProductAmount cost = GameplayManager.GetSpeedUpCost (StorageManager.Instance.alternateCost, tempTime, 1.0f);
			speedupCost.Init(cost, "FREE");
		}
		else
		{
			// Because tempTime keeps falling below zero, this branch runs again every second,
			// including the tutorial trigger, while the component stays enabled.
			speedUpButton.SetActive(false);

			finishTimer.SetActive(false);
			openButton.SetActive(true);

			//Check if the tutorial is waiting for the buliding to be complete
			TutorialManager.TriggerTimerComplete();
		
		}
	}

	public void OpenChest()
	{
		// Unlike BuyOrderSlot and OnSpeedUpDelegate, this uses workshopBuildingInstance rather
		// than the selected building.
		BuildingComponent_Workshop building = BuildingManager.Instance.workshopBuildingInstance.GetComponent<BuildingComponent_Workshop>();
		if(building)
			building.FinishOrder (ItemIndex);

	}
}
