/*
 * Drives one takeaway order slot: it shows a side quest's required and reward products, a 3D
 * visitor model and a discard countdown, and moves the slot through order states. SetItem spawns
 * the visitor and picks the starting state from the quest and storage, and every later transition
 * goes through ChangeState. ChangeState swaps the per-state preset containers and runs either the
 * on-open actions (while the item data's onOpen flag is set) or the normal ones. The component's
 * enabled flag gates Update: ChangeState turns it off, and only the Dismised actions and the
 * normal GenerateOrder action turn it back on, so the countdown and the request for a replacement
 * order run only then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorlaBex.UI;
using Random = UnityEngine.Random;


public class TakeAwayOrderListItem : Gfx2DListItem
{
	[Serializable]
	public class TakeAwayOrderItemData : Gfx2DListItemData
	{
		public QuestManager.SideQuestData orderData;
		/// <summary>
		/// Set for data shown as the HUD opens: the visitor starts idle instead of playing Show,
		/// and the first ChangeState uses OnOpenStateActions, which clears this flag.
		/// </summary>
		public bool onOpen;

		public TakeAwayOrderItemData(QuestManager.SideQuestData data)
		{
			orderData = data;
		}
	}

	public enum TakeAwayOrderState
	{
		None,
		RequestProducts,
		Fullfilled,
		Dismised,
		Unavailable,
		Collected,
		GenerateOrder,
	}

	/// <summary>
	/// Groups the UI containers visible while the slot is in one order state; presets are looked up
	/// by state with List.Find, so only the first preset per state counts.
	/// </summary>
	[Serializable]
	public class OrderStatusData
	{
		public TakeAwayOrderState state;
		public List<Gfx2DRect> containers;
	}

	/// <summary>
	/// Maps a visitor animation state to the Animator trigger fired on entering it; an empty
	/// trigger changes the tracked state without animating.
	/// </summary>
	[Serializable]
	public class VisitorState
	{
		public VisitorAnimState state;
		public string animTrigger;
	}

	public enum VisitorAnimState
	{
		None,
		Show,
		Idle,
		Dismiss,
		Hide,
		Collect,
	}

	public List<OrderStatusData> statePresets;

	public Gfx2DMesh_Text     dismissTimer;
	public Gfx2DListCtrlLite requiredProductsList;
	public Gfx2DListCtrlLite rewardProductsList;

	public Gfx2DRect visitorPivot;
	public float visitorModelScale = 1.5f;
	public List<VisitorState> visitorStates;

	public List<Gfx2DRect> onOpenBubbles;

	/// <summary>
	/// Number of idle variants; SetVisitorIdle picks one at random and writes it to the float
	/// parameter named by visitorIdleRandomID.
	/// </summary>
	public int visitorIdles;
	public UICost speedUpCost;

	[HideInInspector]
	public TakeAwayOrderItemData takeAwayItemData;

	public List<AnimationCoordinator.StateData> visitorStateDatas;
	public string visitorIdleRandomID;

	/// <summary>
	/// Last visitor state applied; SetVisitorState skips repeats of it, and in GenerateOrder Update
	/// waits for it to become None before asking for a new order.
	/// </summary>
	VisitorAnimState visitorCurrentState = VisitorAnimState.None;

	TakeAwayOrderState currentState;

	/// <summary>
	/// Null whenever the open building HUD is not a TakeawayHud, in which case Update does nothing
	/// and OnCollectImpl skips the list update and the Collected state.
	/// </summary>
	TakeawayHud takeawayHud
	{
		get
		{
			return BuildingManager.Instance.currentHud as TakeawayHud;
		}
	}

	/// <summary>
	/// Remaining discard seconds last seen; Update only does its work when this whole-second value
	/// changes, so it runs about once a second rather than every frame.
	/// </summary>
	int currentDismisTime;

	GameObject visitorObject;
	Animator   visitorAnimator;

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);

		takeAwayItemData = itemData as TakeAwayOrderItemData;

		// Reset for the new order, so Update compares remaining time against zero rather than the
		// previous order's value.
		currentDismisTime = 0;

		// Hide every preset's containers, because ChangeState only hides the preset of the state
		// held before the call.
		statePresets.ForEach((x) => {
			x.containers.ForEach((y) => { y.gameObject.SetActive(false); });
		});

		visitorCurrentState = VisitorAnimState.None;

		// Visitor
		GameObject visitor = GetVisitorModel(takeAwayItemData.orderData.visitormodelID);
		// An item opened with the HUD starts its visitor idle; otherwise the visitor plays its
		// Show animation.
		AddVisitor(visitor, takeAwayItemData.onOpen ? VisitorAnimState.Idle : VisitorAnimState.Show);

		// currentState is set first, so ChangeState hides and re-shows the same preset instead of
		// one left from an earlier order.
		currentState = TestState();

		ChangeState(currentState);
	}

	public void DiscardOrder()
	{
		// Point the quest manager at this order's index, matched by reference; if the order is not
		// in the list the index keeps its old value.
		for(int i = 0; i < QuestManager.Instance.SideQuests.Count; ++i)
		{
			if (QuestManager.Instance.SideQuests[i] == takeAwayItemData.orderData)
			{
				QuestManager.Instance.currentSideQuestIdx = i;
				break;
			}
		}

		// An order already discarded is not reported again, but the slot still moves to Dismised,
		// which restarts the countdown display.
		if (!(takeAwayItemData.orderData.bDiscarded))
			QuestManager.Instance.OnDiscardSideQuest(takeAwayItemData.orderData);

		ChangeState(TakeAwayOrderState.Dismised);
	}

	public void SpeedUpDiscard()
	{
		// When affordable, the speed-up box reads time and cost through callbacks so both stay
		// current while it is open, and confirming runs OnSpeedUp; otherwise an
		// insufficient-resources box shows the cost.
		ProductAmount cost = GetSpeedUpCost();
		if (StorageManager.Instance.CanAfford(cost))
		{
			MessageBox.MessageBoxData msgBoxData = new MessageBox.MessageBoxData();

			msgBoxData.productAsset = takeAwayItemData.orderData.speedUpProduct;
			msgBoxData.remainingTimeFunction = RemainingTime;
			msgBoxData.speedUpCostFunction = GetSpeedUpCost;

			WindowManager.Instance.messageBox.
				ShowMessageByAction(MessageBox.MessageActionType.SpeedUp, msgBoxData, OnSpeedUp, null);
		}
		else
		{
			MessageBox.MessageBoxData msgBoxData = new MessageBox.MessageBoxData(cost, false);
			WindowManager.Instance.messageBox.
				ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, msgBoxData, null, null);
		}
	}

	public void OnCollect()
	{
		// When TestConvertProducts returns false the collection runs at once; otherwise
		// OnCollectImpl is handed to it as the callback.
		if(StorageManager.Instance.TestConvertProducts(takeAwayItemData.orderData.requiredProducts, OnCollectImpl, NWPDDNA.TransactionEvent.SELL, false, false) == false)
			OnCollectImpl();
	}

	/// <summary>
	/// Re-evaluates a fulfilled order after storage changes, so it can drop back to
	/// RequestProducts. Containers are swapped directly instead of through ChangeState, so no state
	/// actions or visitor animations run; orders in any other state are left alone.
	/// </summary>
	public void RefreshNeededProducts()
	{
		if (currentState != TakeAwayOrderState.Fullfilled)
			return;

		OrderStatusData previous = GetStatusPreset(currentState);

		currentState = TestState();

		OrderStatusData current = GetStatusPreset(currentState);

		if(previous != null)
			previous.containers.ForEach((x) => { x.gameObject.SetActive(false); });

		current.containers.ForEach((x) => { x.gameObject.SetActive(true); });

		UpdateProductList();
		Rect2D.RefreshLayout();
	}

	/// <summary>
	/// Recomputed from the current remaining time and the HUD's multiplier on every call.
	/// </summary>
	ProductAmount GetSpeedUpCost()
	{
		return GameplayManager.GetSpeedUpCost(takeAwayItemData.orderData.speedUpProduct, RemainingTime(), takeawayHud.speedUpCostMultiplier);
	}

	void OnSpeedUp()
	{
		// The cost is recomputed here, so the charge matches the remaining time at confirmation
		// rather than when the box opened.
		StorageManager.Instance.DeductCost(GetSpeedUpCost());

		// With discardTime at 0, RemainingTime reports the order as expired from now on.
		takeAwayItemData.orderData.discardTime = 0;

		QuestManager.Instance.OnSkipSideQuest(takeAwayItemData.orderData);

		enabled = false;

		// GenerateOrder re-enables Update, which requests a replacement once the visitor state is
		// None.
		ChangeState(TakeAwayOrderState.GenerateOrder);
	}

	void GetNewOrder()
	{
		// The slot is identified to the HUD by its sibling position under its parent.
		takeawayHud.GetNewOrder(transform.GetSiblingIndex());
	}    

	void OnCollectImpl()
	{
		// Collected without every product: the requirement list is replaced by what
		// GetProductsAvailable returns plus the single cost from GetAlternateCost, before the
		// quest manager is told of the collection.
		if (currentState != TakeAwayOrderState.Fullfilled)
		{
			ProductAmount altCost = StorageManager.Instance.GetAlternateCost(takeAwayItemData.orderData.requiredProducts);
			List<ProductAmount> products = StorageManager.Instance.GetProductsAvailable(takeAwayItemData.orderData.requiredProducts);

			takeAwayItemData.orderData.requiredProducts.Clear();
			takeAwayItemData.orderData.requiredProducts.AddRange(products);
			takeAwayItemData.orderData.requiredProducts.Add(altCost);
		}

		StartCoroutine(GiveProductReward());

		// The second argument is true exactly when the order was not fulfilled.
		QuestManager.Instance.OnCollectSideQuest(
			takeAwayItemData.orderData, 
			currentState == TakeAwayOrderState.Fullfilled ? false : true);

		// Without an open TakeawayHud the reward and quest collection still happen, but the slot
		// keeps its state.
		if (takeawayHud)
		{
			takeawayHud.UpdateProductLists(transform.GetSiblingIndex());
			ChangeState(TakeAwayOrderState.Collected);
		}		
	}

	/// <summary>
	/// Shows each reward leaving its matching reward-list item, 0.2 s apart; it relies on
	/// UpdateRewardsList having built one list item per reward in the same order.
	/// </summary>
	IEnumerator GiveProductReward()
	{
		for (int i = 0; i < takeAwayItemData.orderData.rewardProducts.Count; ++i)
		{
			MainGameObject.Instance.topBar.
				DisplayReward(takeAwayItemData.orderData.rewardProducts[i], rewardProductsList.itemList[i].Rect2D.position);

			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// A discarded order is Dismised regardless of storage; otherwise it is Fullfilled only when
	/// GetNeededProducts reports nothing missing, so None is never returned.
	/// </summary>
	TakeAwayOrderState TestState()
	{
		TakeAwayOrderState current = TakeAwayOrderState.None;

		if (takeAwayItemData.orderData.bDiscarded)
		{
			current = TakeAwayOrderState.Dismised;
			return current;
		}

		List<ProductAmount> missingProducts = StorageManager.Instance.GetNeededProducts(takeAwayItemData.orderData.requiredProducts);
		if (missingProducts.Count != 0)
		{
			current = TakeAwayOrderState.RequestProducts;
		}
		else
		{
			current = TakeAwayOrderState.Fullfilled;
		}

		return current;
	}

	void StateActions(TakeAwayOrderState state, OrderStatusData statePreset)
	{
		switch (state)
		{
			case TakeAwayOrderState.None: break;

			case TakeAwayOrderState.RequestProducts:
			case TakeAwayOrderState.Fullfilled:
			{
				// The containers ChangeState just showed are hidden again while the visitor plays
				// Show; SetVisitorIdle is what shows them again.
				statePreset.containers.ForEach((x) => { x.gameObject.SetActive(false); });
				UpdateProductList();
				UpdateRewardsList();

				SetVisitorState(VisitorAnimState.Show);
			}
			break;

			case TakeAwayOrderState.Dismised:
			{
				// Re-enabled so Update runs the discard countdown.
				enabled = true;
				SetVisitorState(VisitorAnimState.Dismiss);
			}
			break;

			case TakeAwayOrderState.Unavailable: break;

			case TakeAwayOrderState.Collected:
			{
				SetVisitorState(VisitorAnimState.Collect);
			}
			break;

			case TakeAwayOrderState.GenerateOrder:
			{
				// Re-enabled so Update waits for the visitor state to reach None and then requests
				// a new order.
				enabled = true;
			}
			break;
		}
	}

	void OnOpenStateActions(TakeAwayOrderState state, OrderStatusData statePreset)
	{
		// Cleared first, so every later ChangeState for this data goes through StateActions.
		takeAwayItemData.onOpen = false;

		switch (state)
		{
			case TakeAwayOrderState.None: break;

			case TakeAwayOrderState.RequestProducts:
			case TakeAwayOrderState.Fullfilled:
			{
				// Unlike StateActions, the containers stay visible and the visitor goes straight
				// to Idle with no Show animation.
				UpdateProductList();
				UpdateRewardsList();

				SetVisitorState(VisitorAnimState.Idle);
			}
			break;

			case TakeAwayOrderState.Dismised:
			{
				// A dismissed order opened with the HUD shows no visitor or bubbles, only the
				// countdown that enabling Update starts.
				HideVisitor();
				HideOnOpenBubles();
				enabled = true;
			}
			break;

			case TakeAwayOrderState.Unavailable: break;

			case TakeAwayOrderState.Collected: break;

			case TakeAwayOrderState.GenerateOrder:{}
			break;
		}
	}

	void HideOnOpenBubles()
	{
		onOpenBubbles.ForEach((x) => { x.gameObject.SetActive(false); });
	}


	void ChangeState(TakeAwayOrderState state)
	{

		// The previous preset comes from currentState, which is only overwritten after the actions
		// run.
		OrderStatusData previous = GetStatusPreset(currentState);
		OrderStatusData current = GetStatusPreset(state);

		if (previous != null)
			previous.containers.ForEach((x) => { x.gameObject.SetActive(false); });

		// With no preset for the target state the change is abandoned: currentState keeps its old
		// value, though the old containers are already hidden.
		if(current == null)
		{
			Debug.LogError("No preset for state : " + state.ToString() + " found");
			return;
		}

		current.containers.ForEach((x) => { x.gameObject.SetActive(true); });

		// Update is switched off on every change; only the actions below that need it switch it
		// back on.
		enabled = false;

		if (takeAwayItemData.onOpen)
			OnOpenStateActions(state, current);
		else
			StateActions(state, current);

		currentState = state;

		Rect2D.RefreshLayout();
	}

	void UpdateRewardsList()
	{
		rewardProductsList.Clear();

		foreach (ProductAmount product in takeAwayItemData.orderData.rewardProducts)
		{
			QuestProductItemData questItem = new QuestProductItemData();

			questItem.productAsset = product.product;
			questItem.currentAmount = product.amount;
			
			rewardProductsList.AddItem(questItem, false);
		}
	}

	/// <summary>
	/// Each row shows the stored amount against the requested one, e.g. 3 stored of 5 needed; a
	/// product absent from storage counts as 0.
	/// </summary>
	void UpdateProductList()
	{
		requiredProductsList.Clear();

		foreach (ProductAmount product in takeAwayItemData.orderData.requiredProducts)
		{
			QuestProductItemData questItem = new QuestProductItemData();

			ProductAmount storageProduct = StorageManager.Instance.GetStorageProductAmount(product.product);

			questItem.productAsset = product.product;
			questItem.currentAmount = storageProduct != null ? storageProduct.amount : 0;
			questItem.totalAmount = product.amount;

			requiredProductsList.AddItem(questItem, false);
		}
	}

	/// <summary>
	/// Returns the first preset for the state, or null when none is configured.
	/// </summary>
	OrderStatusData GetStatusPreset(TakeAwayOrderState state)
	{
		OrderStatusData preset =
			 statePresets.Find((x) => { return x.state == state; });

		return preset;
	}


	/// <summary>
	/// Seconds until the order's discardTime, negative once it has passed; the difference is cast
	/// to int.
	/// </summary>
	int RemainingTime()
	{
		return (int)(takeAwayItemData.orderData.discardTime - TimeManager.UtcTime);
	}

	void Update()
	{
		if (takeawayHud != null)
		{
			// Outside GenerateOrder the countdown is tracked, and the body runs only when the
			// whole-second value changes.
			if (currentState != TakeAwayOrderState.GenerateOrder)
			{
				int remainingTime = RemainingTime();

				if (currentDismisTime != remainingTime)
				{
					currentDismisTime = remainingTime;
					if (currentState == TakeAwayOrderState.Dismised)
					{
						// Timer text and speed-up price are refreshed only while the slot is
						// Dismised.
						dismissTimer.SetText(Util.DurationToString(currentDismisTime));

						ProductAmount speedUpProdCost = GetSpeedUpCost();

						if (speedUpProdCost != null)
							speedUpCost.Init(speedUpProdCost, "FREE");
					}

					// Expiry applies in any state other than GenerateOrder, not only Dismised;
					// e.g. discardTime 1000 with UtcTime 1001 gives -1 and moves the slot to
					// GenerateOrder.
					if (currentDismisTime <= 0)
					{
						enabled = false;
						ChangeState(TakeAwayOrderState.GenerateOrder);
					}
				}
			} 
			else
			{
				// Wait until the visitor state is None, which HideVisitor sets, then request one
				// replacement and stop updating.
				if (visitorCurrentState == VisitorAnimState.None)
				{
					GetNewOrder();
					enabled = false;	
				}
			}
		}
	}

	/// <summary>
	/// Replaces any existing visitor with a new instance of the prefab under visitorPivot, scaled
	/// uniformly by visitorModelScale.
	/// </summary>
	public void AddVisitor(GameObject prefab, VisitorAnimState state = VisitorAnimState.Show)
	{
		if(visitorObject != null)
		{
			Hud3DManager.instance.Remove3DObject(visitorObject);
		}

		visitorObject = Hud3DManager.instance.Create3DObject(prefab, visitorPivot);
		visitorObject.transform.localScale = Vector3.one * visitorModelScale;

		visitorAnimator = visitorObject.GetComponentInChildren<Animator>();
		// AlwaysAnimate keeps the animator and its triggers running even when its renderers are
		// not visible.
		visitorAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

		AnimationCoordinator coordinator = visitorAnimator.gameObject.GetComponent<AnimationCoordinator>();
		
		// A coordinator already on the animator's object is reused, and one is added only when
		// missing, before it receives this item's state data.
		if(coordinator == null)
			coordinator = visitorAnimator.gameObject.AddComponent<AnimationCoordinator>();

		SetUpCoordinator(ref coordinator);

		// Because SetVisitorState skips a state equal to the current one, a replacement added
		// outside SetItem with the same state fires no trigger.
		if (state != VisitorAnimState.None)
			SetVisitorState(state);
	}

	public void SetVisitorIdle()
	{
		// Random.Range with ints excludes the upper bound, so with visitorIdles 3 the parameter is
		// 0, 1 or 2.
		visitorAnimator.SetFloat(visitorIdleRandomID, Random.Range(0, visitorIdles));
		SetVisitorState(VisitorAnimState.Idle);
		// Shows the preset containers that StateActions hid while the visitor played Show.
		GetStatusPreset(currentState).containers.ForEach((x) => { x.gameObject.SetActive(true); });
		Rect2D.RefreshLayout();
	}

	public void SetVisitorToHide()
	{
		SetVisitorState(VisitorAnimState.Hide);
	}

	/// <summary>
	/// Moves the slot to GenerateOrder, so Update requests a replacement once the visitor state is
	/// None.
	/// </summary>
	public void SetVisitorCollect()
	{
		ChangeState(TakeAwayOrderState.GenerateOrder);
	}

	/// <summary>
	/// Sets the tracked state to None, the condition Update waits for in GenerateOrder, then
	/// deactivates the model; this needs a visitorStates entry for None, otherwise the tracked
	/// state stays unchanged.
	/// </summary>
	public void HideVisitor()
	{
		SetVisitorState(VisitorAnimState.None);
		visitorObject.SetActive(false);
	}

	public void ShowVisitor()
	{
		visitorObject.SetActive(true);
	}

	/// <summary>
	/// -1 picks a random guest index; the chosen index is stored on the order so later SetItem
	/// calls show the same model.
	/// </summary>
	GameObject GetVisitorModel(int visitorID = -1)
	{
		if(visitorID == -1)
		{
			visitorID = Random.Range(0, CharacterManager.Instance.characterManagerAsset.guestsData.guestList.Count);
		}

		takeAwayItemData.orderData.visitormodelID = visitorID;

		return CharacterManager.Instance.
			characterManagerAsset.guestsData.guestList[visitorID].gameObject;
	}

	void SetVisitorState(VisitorAnimState state)
	{
		// Repeating the current state does nothing, so a trigger is never fired twice in a row.
		if (visitorCurrentState == state)
			return;

		VisitorState pair = visitorStates.Find((x) => { return x.state == state; });

		if(pair == null)
		{
			Debug.LogError("Visitor state " + state + " does not exist");
			return;
		}

		// Show reactivates a model that HideVisitor deactivated.
		if (state == VisitorAnimState.Show)
		{
			ShowVisitor();
		}

		if (!string.IsNullOrEmpty(pair.animTrigger) && visitorAnimator != null)
			visitorAnimator.SetTrigger(pair.animTrigger);

		visitorCurrentState = state;
	}

	/// <summary>
	/// The coordinator receives this item's list by reference, so every visitor it spawns shares
	/// the same state data.
	/// </summary>
	void SetUpCoordinator(ref AnimationCoordinator coordinator)
	{
		coordinator.stateDataList = visitorStateDatas;
	}
}
