/*
 * Shows a building's production state and lets the player act on it. The window lists available
 * products, fills the queue and finished-slot lists up to their capacities with empty
 * placeholders, and shows the current product's status along with the costs of skipping and
 * expanding. OnOpen binds to the production component of WindowManager.currentBuilding, draws
 * everything with RefreshContent, and registers that method as the component's refresh delegate.
 * OnClose unregisters it. The skip and slot-purchase buttons open a confirmation box, and the
 * matching Confirmed handler calls the component and redraws. Update only ticks the countdown
 * text.
 */
using UnityEngine;

public class ProductionWindowContent : NWPWindowContent
{
	#region Variables

	public Gfx2DMesh_Sprite currentProductIcon;
	public Gfx2DMesh_Text currentProductAmount;
	public Gfx2DMesh_Text currentProductTime;

	public Gfx2DMesh_Text skipCostText;
	public Gfx2DMesh_Sprite skipCostCurrencyIcon;
	public Gfx2DButton skipButton;

	public Gfx2DMesh_Text queueCostText;
	public Gfx2DMesh_Sprite queueCostCurrencyIcon;
	public Gfx2DButton expandQueueButton;

	public Gfx2DMesh_Text finishCostText;
	public Gfx2DMesh_Sprite finishCostCurrencyIcon;
	public Gfx2DButton expandFinishListButton;

	public Gfx2DListCtrl availableProducts;
	public Gfx2DListCtrl queuedProducts;
	public Gfx2DListCtrl finishedProducts;

	public TextColors normalCostColors;
	public TextColors unavailableCostColors;

	public TutorialItem tutorialTrigger;

	public WindowIdEnum teamSelectionWindowId;

	/// <summary>
	/// Set only by OnOpen when a current building exists. The button handlers use it without a null
	/// check, so they assume OnOpen found a building.
	/// </summary>
	private BuildingComponent_Production m_crtProdComp;

	#endregion

	#region Private methods

	/// <summary>
	/// Rebuilds all three lists from scratch and restyles every cost widget. Static configuration
	/// (product list, starting sizes, expansion costs) comes from the asset, and live state comes
	/// from the component.
	/// </summary>
	void RefreshContent()
	{
		BuildingComponent_Production comp = m_crtProdComp;
		BuildingComponentAsset_Production prodAsset = (BuildingComponentAsset_Production)comp.asset;

		//set available products
		availableProducts.Clear();
		for(int i = 0; i < prodAsset.productList.Count; ++i)
		{
			var item = prodAsset.productList[i];
			availableProducts.AddItem(new AvailableProductListItemData(item, comp), false);
		}

		//set queues
		queuedProducts.Clear();
		int qCount = comp.queuedProducts.Count;
		// The queue list always gets queueSize rows. For example, a queueSize of 4 with 2 queued
		// products gives two product rows followed by two empty rows, so unused capacity stays
		// visible.
		for(int i = 0; i < comp.queueSize; ++i)
		{
			if(i < qCount)
				queuedProducts.AddItem(new ProductAmountListItemData(comp.GetQueuedProduct(i)), false);
			else
				queuedProducts.AddItem(new ProductAmountListItemData(), false);
		}

		//set finised products
		finishedProducts.Clear();
		int fCount = comp.finishedProducts.Count;
		// Same padding rule for finished products, using slotSize as the row count.
		for(int i = 0; i < comp.slotSize; ++i)
		{
			if(i < fCount)
				finishedProducts.AddItem(new ProductAmountListItemData(comp.GetFinishedProduct(i)), false);
			else
				finishedProducts.AddItem(new ProductAmountListItemData(), false);
		}

		//refresh current production
		if(comp.currentProduct < 0)
		{
			// A negative currentProduct index means nothing is being produced, so the icon is
			// hidden and skipping is disabled.
			currentProductIcon.gameObject.SetActive(false);
			currentProductTime.SetText("idle");
			skipButton.SetInteractive(false, false);
		}
		else if(comp.WasFinishedQueueFull)
		{
			// With the finished list full, production is held. The icon stays shown but skipping
			// is disabled.
			currentProductIcon.gameObject.SetActive(true);
			currentProductTime.SetText("paused");
			skipButton.SetInteractive(false, false);
		}
		else
		{
			// currentProduct is an index into the asset's productList.
			BuildingComponentAsset_Production.ProductData currP = prodAsset.productList[comp.currentProduct];

			currentProductIcon.gameObject.SetActive(true);
			currentProductIcon.SetSprite(currP.product.uiSprite);
			currentProductAmount.SetText(comp.GetQuantity(currP).ToString());
			if(comp.WasFinishedQueueFull || comp.currentProductPausedTime > 0)
				currentProductTime.SetText("Paused");
			else
			{
				// Remaining seconds are start plus duration minus now, truncated to an int. For
				// example, start 1000, duration 60 and now 1030 gives 30.
				currentProductTime.SetText(Util.DurationToString((int)(comp.currentProductStartTime + comp.currentProductDuration - TimeManager.UtcTime)));
			}


			// With no skip cost configured, the skip button is disabled and no cost is shown.
			if(currP.skipCost == null || currP.skipCost.product == null)
				skipButton.SetInteractive(false, false);
			else
			{
				skipCostCurrencyIcon.SetSprite(currP.skipCost.product.uiSprite);
				skipCostText.SetText(currP.skipCost.amount.ToString());

				// An affordable cost enables the button and uses the normal colours. Otherwise the
				// button is disabled and the cost is drawn in the unavailable colours.
				if(StorageManager.Instance.CanAfford(currP.skipCost))
				{
					skipButton.SetInteractive(true, true);
					skipCostText.SetColors(normalCostColors);
				}
				else
				{
					skipButton.SetInteractive(false, true);
					skipCostText.SetColors(unavailableCostColors);
				}
			}
		}

		//refresh queue info
		if(comp.queueSize >= prodAsset.startQueueSize + prodAsset.queueExpansionCost.Count)
		{
			// There is one cost entry per expansion step, so capacity tops out at startQueueSize
			// plus the number of entries. For example, a start of 2 with 3 costs caps at 5, and
			// the button is disabled from then on.
			expandQueueButton.SetInteractive(false, false);
		}
		else
		{
			// The next cost's index is the number of expansions bought so far. For example,
			// queueSize 3 with a start of 2 picks entry 1.
			ProductAmount exp = prodAsset.queueExpansionCost[comp.queueSize - prodAsset.startQueueSize];
			queueCostCurrencyIcon.SetSprite(exp.product.uiSprite);
			queueCostText.SetText(exp.amount.ToString());
			if(StorageManager.Instance.CanAfford(exp))
			{
				expandQueueButton.SetInteractive(true, true);
				queueCostText.SetColors(normalCostColors);
			}
			else
			{
				expandQueueButton.SetInteractive(false, true);
				queueCostText.SetColors(unavailableCostColors);
			}
		}

		//refresh finished slots info
		if(comp.slotSize >= prodAsset.startFinishedSlots + prodAsset.slotsExpansionCost.Count)
		{
			expandFinishListButton.SetInteractive(false, false);
		}
		else
		{
			// Same indexing for finished slots: slotSize minus startFinishedSlots.
			ProductAmount exp = prodAsset.slotsExpansionCost[comp.slotSize - prodAsset.startFinishedSlots];
			finishCostCurrencyIcon.SetSprite(exp.product.uiSprite);
			finishCostText.SetText(exp.amount.ToString());
			if(StorageManager.Instance.CanAfford(exp))
			{
				expandFinishListButton.SetInteractive(true, true);
				finishCostText.SetColors(normalCostColors);
			}
			else
			{
				expandFinishListButton.SetInteractive(false, true);
				finishCostText.SetColors(unavailableCostColors);
			}
		}

		// The layout is refreshed last, after list contents and texts have changed size.
		GetComponent<Gfx2DRect>().RefreshLayout();
	}


	#endregion

	#region Public methods

	public override void OnOpen()
	{
		base.OnOpen();

		// Without a current building, the component stays unset and nothing is drawn.
		if(WindowManager.currentBuilding == null)
			return;

		BuildingInstance bi = WindowManager.currentBuilding;
		m_crtProdComp = bi.GetComponent<BuildingComponent_Production>();

		RefreshContent();

		// Registering after the first draw lets the component trigger RefreshContent whenever its
		// state changes.
		m_crtProdComp.SetRefreshDelegate(RefreshContent);
	}

	public override void OnClose()
	{
		// Unregistering stops the component from redrawing a closed window.
		if(m_crtProdComp != null)
			m_crtProdComp.SetRefreshDelegate(null);
	}

	public override void OnOpenComplete()
	{
		tutorialTrigger.gameObject.SetActive(true);
	}

	public void OnSkip()
	{
		// Only asks for confirmation, showing the current product's skip cost. The skip itself
		// happens in OnSkipConfirmed.
		BuildingComponentAsset_Production prodAsset = (BuildingComponentAsset_Production)m_crtProdComp.asset;
		var item = prodAsset.productList[m_crtProdComp.currentProduct];

		WindowManager.Instance.messageBox.ShowMessageByAction(
			MessageBox.MessageActionType.ConfirmAction,
			new MessageBox.MessageBoxData(item.skipCost, false),
			OnSkipConfirmed);
	}

	public void OnSkipConfirmed()
	{
		// The component performs the skip, then the window redraws to reflect the new state.
		m_crtProdComp.OnSkip();
		RefreshContent();
	}

	public void OnPurchaseQueueSlot()
	{
		BuildingComponentAsset_Production prodAsset = (BuildingComponentAsset_Production)m_crtProdComp.asset;
		// Uses the same next-cost index as RefreshContent, so the confirmation shows the price the
		// button displayed.
		ProductAmount exp = prodAsset.queueExpansionCost[m_crtProdComp.queueSize - prodAsset.startQueueSize];

		WindowManager.Instance.messageBox.ShowMessageByAction(
			MessageBox.MessageActionType.ConfirmAction,
			new MessageBox.MessageBoxData(exp, false),
			OnPurchaseQueueSlotConfirmed);	
	}

	public void OnPurchaseQueueSlotConfirmed()
	{
		m_crtProdComp.OnPurchaseQueueSlot();
		RefreshContent();
	}

	public void OnPurchaseFinishedSlot()
	{
		BuildingComponentAsset_Production prodAsset = (BuildingComponentAsset_Production)m_crtProdComp.asset;
		ProductAmount exp = prodAsset.slotsExpansionCost[m_crtProdComp.slotSize - prodAsset.startFinishedSlots];

		// This confirmation uses the default message box and passes no cost data.
		WindowManager.Instance.messageBox.ShowMessageDefault(
			OnPurchaseFinishedSlotConfirmed);
	}

	public void OnPurchaseFinishedSlotConfirmed()
	{
		m_crtProdComp.OnPurchaseFinishedSlot();
		RefreshContent();
	}

	public void OnDropProduct()
	{
		//check if we hit the instance we're dragging from
		if(object.ReferenceEquals(availableProducts.dropTarget, availableProducts.currentDropTarget) && availableProducts.dragItem.customData >= 0)
		{
			// The dragged item's customData is used as the product index. The window redraws only
			// if the component accepted the enqueue.
			if(m_crtProdComp.EnqueueProduct(availableProducts.dragItem.customData))
				RefreshContent();
		}
	}

	void Update()
	{
		// Runs every frame but touches only the timer text, so the lists are not rebuilt per
		// frame.
		if(m_crtProdComp != null && m_crtProdComp.currentProduct >= 0 )
		{
			if(m_crtProdComp.WasFinishedQueueFull || m_crtProdComp.currentProductPausedTime > 0)
				currentProductTime.SetText("Paused");
			else
			{
				int remaining = (int)(m_crtProdComp.currentProductStartTime + m_crtProdComp.currentProductDuration - TimeManager.UtcTime);
				// Once the end time has passed, "Ready" is shown instead of a negative duration.
				if( remaining >= 0)
				{
					currentProductTime.SetText(Util.DurationToString(remaining));
				}
				else
				{
					currentProductTime.SetText("Ready");
				}
			}

		}
	}

	public void OnCollectFinishedProduct()
	{
		// Maps the pointer position to a finished-list row. A negative result means no row was
		// hit, and the row index is passed to CollectProduct.
		Vector2 mousePos = Gfx2DInputManager.Instance.GetActiveInput().position;

		int item = finishedProducts.GetItemFromPos(mousePos);
		if(item >= 0)
		{
			if(m_crtProdComp.CollectProduct(item))
				RefreshContent();
		}

	}

	#endregion
}
