/*
 * Fills a quest window. RefreshContent asks QuestManager for the active story quests, keeps those
 * that pass the category filter and the manager's filter mode, and lists them as completable, then
 * new, then available. Selecting a row through OnChangeSelection and SelectItem calls
 * SetQuestData, which fills the description and rewards, shows the requirement panel matching the
 * asset's type and sets the deliver, skip and go-to buttons. Collecting, skipping and filter
 * changes all end in RefreshContent, which rebuilds the list and detail panel from the manager's
 * state. Update swaps the reward area for the status area once a timed quest's end has passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorlaBex.UI;

public class QuestsWindowContent : NWPWindowContent
{
	public QuestFilterWidget filterWidget;
	public Gfx2DListCtrl questList;
	public Gfx2DMesh_Text questNotAvailable;
	
	public Gfx2DMesh_Text questDescription;
	public Gfx2DRect questDefaultImageHolder;
	public Gfx2DMesh_Sprite questDefaultImage;

	public Gfx2DRect questRequirementsHolder;

	public Gfx2DRect productLayer;	
	public Gfx2DListCtrlLite productList;

	public Gfx2DRect buildingLayer;
	public Gfx2DListCtrlLite buildingList;

	public Gfx2DRect minigameLayer;
	public Gfx2DListCtrlLite minigameList;

	public Gfx2DRect textLayer;		
	public Gfx2DListCtrlLite textItemList;

	public Gfx2DRect heroLayer;
	public Gfx2DListCtrlLite heroList;
	
	public Gfx2DRect heroTaskLayer;
	public Gfx2DListCtrlLite heroTaskList;	

	public Gfx2DListCtrlLite rewardsList;

	public Gfx2DButton deliverButton;

	public Gfx2DButton skipButton;
	public Gfx2DMesh_Sprite skipCurrencyIcon;
	public Gfx2DMesh_Text skipAmount;

	public Gfx2DButton goToButton;

	public Gfx2DRect detailsPanel;

	public TutorialItem tutorialTrigger;
	
	public UIProgressBar dayPointProgressBar;
	public Gfx2DMesh_Text dayText;

	public Gfx2DRect rewardLayer;
	public Gfx2DRect statusLayer;
	
	/// <summary>
	/// Asset shown in the detail panel; ExecuteGoToAction and the go-to check in SetQuestData both
	/// read it.
	/// </summary>
	QuestAsset currentQuestAsset;

	public void OnBtnClose()
	{
		WindowManager.Instance.CloseWindow();
	}

	public override void OnOpenComplete()
	{
		tutorialTrigger.gameObject.SetActive(true);
	}

	public override void OnOpen()
	{
		// Reset runs before RefreshContent, so the first list built on opening reads the reset
		// filter categories.
		filterWidget.Reset();
		RefreshContent();
	}

	/// <summary>
	/// The filter an opener set (the events' view, a hero) lasts for that opening: the quest
	/// button's next opening lists the general quests.
	/// </summary>
	public override void OnClose()
	{
		QuestManager.Instance.filterMode = QuestManager.FilterModeEnum._general;
		base.OnClose();
	}

	/// <summary>
	/// Adds one list row per asset, in the given order, all tagged with the same mode.
	/// </summary>
	void AddQuests(List<SimpleQuestAsset> assetList, QuestListItemData.ModeEnum mode)
	{
		foreach(	SimpleQuestAsset asset in assetList)
		{
			QuestListItemData data = new QuestListItemData();
			data.asset = asset;
			data.mode = mode;
			questList.AddItem(data);
		}
	}

	/// <summary>
	/// Applies the manager's filter mode: general keeps quests with no hero and no end time, hero
	/// keeps the current hero's quests with no end time, and event keeps only quests that have an
	/// end time. Any other mode rejects the quest.
	/// </summary>
	bool TestQuest(QuestManager.StoryQuestData questData)
	{
		switch(QuestManager.Instance.filterMode)
		{
			case QuestManager.FilterModeEnum._general:
				return questData.questAsset.heroId.IsNull() && questData.endTime <= 0;

			case QuestManager.FilterModeEnum._hero:
				return (QuestManager.Instance.currentHero != null && questData.questAsset.heroId.Value == QuestManager.Instance.currentHero.id.Value) && questData.endTime <= 0;

			case QuestManager.FilterModeEnum._event:
				return questData.endTime > 0;
		}
		return false;
	}

	public void RefreshContent()
	{
		// Quest status is refreshed first so that the new and completable lists read below match
		// the current state.
		QuestManager.Instance.RefreshQuestStatusImpl();

		questList.Clear();

		List<QuestManager.StoryQuestData> storyQuests = QuestManager.Instance.GetActiveStoryQuests();
		// With no active story quests the list stays empty and the not-available text is shown
		// below.
		bool bSuccess = storyQuests.Count > 0;
		if(bSuccess)
		{
			List<QuestManager.DbQuestData> newQuests = QuestManager.Instance.GetNewQuests();
			List<QuestManager.DbQuestData> completableQuests = QuestManager.Instance.GetCompletableQuests();

            List<SimpleQuestAsset> newAssets = new List<SimpleQuestAsset>();
            List<SimpleQuestAsset> completableAssets = new List<SimpleQuestAsset>();
            List<SimpleQuestAsset> availableAssets = new List<SimpleQuestAsset>();

			List<QuestCategoryEnum> filterCategories = filterWidget.GetFilterCategories();
			int CategoryCount = filterCategories.Count;

			foreach(QuestManager.StoryQuestData questData in storyQuests)
			{
				// An empty category list means no filter, so every category passes.
				if(CategoryCount == 0 || filterCategories.FindIndex(x => (x == questData.questAsset.category)) >= 0)
				{
	            	// A quest in the new list counts as new even if it is also completable; only
	            	// quests in neither list count as available.
	            	if(newQuests.Find(x => x.questId == questData.questAsset.questId) != null)
	            	{
						if(TestQuest(questData))
							newAssets.Add(questData.questAsset);
	            	}
	            	else if(completableQuests.Find(x => x.questId == questData.questAsset.questId) != null)
	            	{
						if(TestQuest(questData))
							completableAssets.Add(questData.questAsset);
	            	}
	            	else
	            	{
						if(TestQuest(questData))
		                	availableAssets.Add(questData.questAsset);
					}
				}
			}

			// The order of these calls sets the on-screen order, with completable quests on top.
			AddQuests(completableAssets, QuestListItemData.ModeEnum.completedQuest);
			AddQuests(newAssets, QuestListItemData.ModeEnum.newQuest);
			AddQuests(availableAssets, QuestListItemData.ModeEnum.availableQuest);
		}


		// With no rows, the detail and reward panels are hidden and only the not-available text is
		// laid out.
		if(questList.itemList.Count <= 0)
		{
			detailsPanel.gameObject.SetActive(false);
			rewardLayer.gameObject.SetActive(false);

			questNotAvailable.gameObject.SetActive(true);

			GetComponent<Gfx2DRect>().RefreshLayout();

		}
		else
		{
			questNotAvailable.gameObject.SetActive(false);

			detailsPanel.gameObject.SetActive(true);

			// Fills the detail panel from the selected row, or from the first row when none is
			// selected.
			OnChangeSelection();
		}
	}

	void SelectItem(int iItem)
	{
		// The list is told to select the row only when it differs from the current selection; the
		// detail panel is filled whenever the index is valid.
		if(iItem != this.questList.SelectedIndex)
		{
			questList.SelectItem(iItem, false);
		}

		if(questList.SelectedIndex >= 0 && questList.SelectedIndex < questList.itemList.Count)
		{
			QuestListItemData questItemData= questList.itemList[questList.SelectedIndex].data as QuestListItemData;
			// Opening a new quest reports it to the manager and downgrades the row to available,
			// so the new marker clears after the first view.
			if(questItemData.mode == QuestListItemData.ModeEnum.newQuest)
			{
				QuestManager.Instance.OnVisualizeQuest(questItemData.asset);
				questItemData.mode = QuestListItemData.ModeEnum.availableQuest;

				questList.itemList[questList.SelectedIndex].RefreshContent();
			}

			SetQuestData(questItemData);		
		}

	}

	public void OnChangeSelection()
	{
		// A negative index means nothing is selected, so the first row is taken.
		if(questList.SelectedIndex < 0)
		{
			SelectItem(0);
		}
		else
		{
			SelectItem(questList.SelectedIndex);
		}

		GetComponent<Gfx2DRect>().RefreshLayout();
	}

	public void OnCollectReward()
	{
		QuestListItemData questItemData= questList.itemList[questList.SelectedIndex].data as QuestListItemData;

		questItemData.mode = QuestListItemData.ModeEnum.collectedQuest;

		QuestManager.Instance.OnCollectQuest(questItemData.asset);

		// Reward row positions are read before RefreshContent rebuilds the lists, so each flying
		// reward starts where its icon was drawn.
		List<Vector2> startPositions = new List<Vector2>();
		foreach(var item in this.rewardsList.itemList) {
			startPositions.Add(item.Rect2D.position);
		}
		StartCoroutine(DisplayProducts(questItemData.asset.reward, startPositions));

		RefreshContent();
	}

	/// <summary>
	/// Launches one HUD reward per product, 0.5 s apart, from startPositions[i] to the top-bar
	/// target with the same product id. startPositions must follow prodList's order, which
	/// SetQuestData's one-row-per-reward order gives. A product with no target gets no flight but
	/// still waits its 0.5 s.
	/// </summary>
	public IEnumerator DisplayProducts(List<ProductAmount> prodList, List<Vector2> startPositions)
	{		
		TopBar topBar = MainGameObject.Instance.topBar;
		for(int i = 0; i < prodList.Count; i++)
		{
			RewardHudItem hudItem = topBar.AcquireHudItem();

			TopBar.TargetItem target = topBar.rewardTargetList.Find(x=>x.product.id == prodList[i].product.id);
			if (target!=null)
			{
				hudItem.Set(prodList[i], startPositions[i], target.target.position);
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	public void OnSkipQuest()
	{
		QuestListItemData questItemData = questList.itemList[questList.SelectedIndex].data as QuestListItemData;

		// Only an affordable skip opens the confirmation box, and OnConfirmSkip runs as its
		// callback.
		if (StorageManager.Instance.CanAfford(questItemData.asset.skipCost)) 
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmSell, new MessageBox.MessageBoxData(questItemData.asset.skipCost), OnConfirmSkip);	
		}
	}

	public void OnConfirmSkip()
	{
		QuestListItemData questItemData = questList.itemList[questList.SelectedIndex].data as QuestListItemData;

		// Affordability is checked again because storage may change while the message box is open.
		if (StorageManager.Instance.CanAfford(questItemData.asset.skipCost)) 
		{
			// The row and detail panel switch to collected before the manager handles the skip,
			// and RefreshContent then rebuilds the list.
			questItemData.mode = QuestListItemData.ModeEnum.collectedQuest;
			questList.itemList[questList.SelectedIndex].RefreshContent();

			SetQuestData(questItemData);

			QuestManager.Instance.OnSkipQuest(questItemData.asset);

			RefreshContent();
		}
	}

	bool UpdateProductRequirements(ProductQuestAsset productQuestAsset)
	{
		// Each requirement helper gets the asset cast to its own type. A null cast returns false
		// and leaves the UI alone. Otherwise the helper shows its layer, rebuilds its list and
		// makes the deliver button visible only when every entry is met. It returns true only if
		// at least one entry was listed.
		bool bSuccess = false;

		if(productQuestAsset == null)
			return bSuccess;

		productLayer.gameObject.SetActive(true);

		productList.Clear();

		List<ProductAmountListItemData> prodList = QuestManager.Instance.GetQuestStatus(productQuestAsset);
		
		bool bCanDeliver = true;
		foreach(ProductAmountListItemData prodData in prodList)
		{	
			bSuccess = true;

			prodData.showItemName = false;

			productList.AddItem(prodData);

			// For example, holding 3 of 5 required hides the deliver button.
			if(prodData.amount < prodData.reqAmount)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}

	bool UpdateVehicleRequirements(VehicleQuestAsset vehicleQuestAsset)
	{
		bool bSuccess = false;

		if(vehicleQuestAsset == null)
			return bSuccess;

		// Vehicle requirements share the product layer and list, wrapped in
		// VehicleAmountListItemData rows.
		productLayer.gameObject.SetActive(true);

		productList.Clear();

		List<QuestVehicleItemData> prodList = QuestManager.Instance.GetQuestStatus(vehicleQuestAsset);

		bool bCanDeliver = true;
		foreach(QuestVehicleItemData prodData in prodList)
		{	
			bSuccess = true;

			VehicleAmountListItemData data = new VehicleAmountListItemData(prodData);

			data.showItemName = false;

			productList.AddItem(data);

			if(prodData.currentCount < prodData.totalCount)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}

	bool UpdateBuildingRequirements(BuildingQuestAsset buildingQuestAsset)
	{
		bool bSuccess = false;

		if(buildingQuestAsset == null)
			return bSuccess;

		buildingLayer.gameObject.SetActive(true);

		buildingList.Clear();

		List<QuestBuildingItemData> buildList = QuestManager.Instance.GetQuestStatus(buildingQuestAsset);
		
		bool bCanDeliver = true;
		foreach(QuestBuildingItemData buildData in buildList)
		{	
			bSuccess = true;
			buildingList.AddItem(buildData);

			if(buildData.currentCount < buildData.totalCount)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}

	bool UpdateEventRequirements(EventQuestAsset eventQuestAsset)
	{
		bool bSuccess = false;

		if(eventQuestAsset == null)
			return bSuccess;

		textLayer.gameObject.SetActive(true);

		textItemList.Clear();

		List<QuestTextItemData> eventList = QuestManager.Instance.GetQuestStatus(eventQuestAsset);

		bool bCanDeliver = true;
		foreach(QuestTextItemData eventData in eventList)
		{	
			bSuccess = true;

			textItemList.AddItem(eventData);

			if(!eventData.bDone)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}

	bool UpdateWorkshopQuestRequirements(WorkshopQuestAsset workshopQuestAsset)
	{
		bool bSuccess = false;

		if(workshopQuestAsset == null)
			return bSuccess;

		// Workshop quests show a single text row and always count as having requirements.
		textLayer.gameObject.SetActive(true);
		textItemList.Clear();

		WorkshopQuestItemData crtData = QuestManager.Instance.GetQuestStatus(workshopQuestAsset);

		QuestTextItemData data = new QuestTextItemData();
		data.image = workshopQuestAsset.questRequestImage;

		// With orders to fulfil, the row reads fulfilled over total, such as "2/5"; otherwise it
		// counts given requests against requirementsToGive.
		if(workshopQuestAsset.ordersToFullfill > 0)
		{
			data.text = crtData.fullfilledOrders + "/" + workshopQuestAsset.ordersToFullfill;
		}
		else
		{
			data.text = crtData.givenRequests + "/" + workshopQuestAsset.requirementsToGive;
		}

		textItemList.AddItem(data, true);

		// Deliverability comes from the asset's own completion check, not from the row's numbers.
		deliverButton.gameObject.SetActive(workshopQuestAsset.CheckForCompletion());
		
		bSuccess = true;

		return bSuccess;
	}

	bool UpdateHeroRequirements(HeroQuestAsset qAsset)
	{
		bool bSuccess = false;

		if(qAsset == null)
			return bSuccess;

		heroLayer.gameObject.SetActive(true);
		heroList.Clear();

		List<QuestHeroItemData> tasksList = QuestManager.Instance.GetQuestStatus(qAsset);

		bool bCanDeliver = true;
		foreach(QuestHeroItemData tasksData in tasksList)
		{	
			bSuccess = true;

			heroList.AddItem(tasksData);

			if(tasksData.currentCount < tasksData.totalCount)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}

	bool UpdateHeroTaskRequirements(HeroTaskQuestAsset qAsset)
	{
		bool bSuccess = false;

		if(qAsset == null)
			return bSuccess;

		heroTaskLayer.gameObject.SetActive(true);
		heroTaskList.Clear();

		List<QuestHeroTaskItemData> tasksList = QuestManager.Instance.GetQuestStatus(qAsset);

		bool bCanDeliver = true;
		foreach(var tasksData in tasksList)
		{	
			bSuccess = true;

			heroTaskList.AddItem(tasksData);

			if(tasksData.currentCount < tasksData.totalCount)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}
	
	bool UpdateQuestRequirements(MinigameQuestAsset qAsset)
	{
		bool bSuccess = false;

		if(qAsset == null)
			return bSuccess;

		minigameLayer.gameObject.SetActive(true);

		minigameList.Clear();

		List<QuestMinigameItemData> list = QuestManager.Instance.GetQuestStatus(qAsset);

		bool bCanDeliver = true;
		foreach(QuestMinigameItemData data in list)
		{	
			bSuccess = true;

			minigameList.AddItem(data, true);

			if(!data.bDone)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}

	bool UpdateMultiRequirements(MultiQuestAsset multiQuestAsset)
	{
		bool bSuccess = false;

		if(multiQuestAsset == null)
			return bSuccess;

		// Multi quests share the text layer and list with event quests.
		textLayer.gameObject.SetActive(true);

		textItemList.Clear();

		List<QuestTextItemData> eventList = QuestManager.Instance.GetQuestStatus(multiQuestAsset);

		bool bCanDeliver = true;
		foreach(QuestTextItemData eventData in eventList)
		{	
			bSuccess = true;

			textItemList.AddItem(eventData);

			if(!eventData.bDone)
				bCanDeliver = false;
		}

		deliverButton.gameObject.SetActive(bCanDeliver);		

		return bSuccess;
	}


	public void SetQuestData(QuestListItemData itemData)
	{
		questDescription.SetText(itemData.asset.description);
		currentQuestAsset = itemData.asset;

		// bCanDeliver turns false if any reward cannot be stored; it later greys out the deliver
		// button rather than hiding it.
		bool bCanDeliver = true;

		rewardsList.Clear();
		if(itemData.asset.reward.Count <= 0)
		{
			rewardsList.gameObject.SetActive(false);
		}
		else
		{
			rewardsList.gameObject.SetActive(true);

			foreach(ProductAmount prood in itemData.asset.reward)
			{
				ProductAmountListItemData data = new ProductAmountListItemData(prood, prood.amount);

				if(!StorageManager.Instance.CanStoreProduct(prood.product, prood.amount))
					bCanDeliver = false;

				rewardsList.AddItem(data);
			}
		}
			
		// Every requirement layer and the skip button are hidden first, so only the panel matching
		// the asset's type is left showing.
		productLayer.gameObject.SetActive(false);
		buildingLayer.gameObject.SetActive(false);
		textLayer.gameObject.SetActive(false);
		heroLayer.gameObject.SetActive(false);
		heroTaskLayer.gameObject.SetActive(false);
		minigameLayer.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(false);

		// All helpers run, because |= on bool does not short-circuit the way || would once one of
		// them returns true.
		bool bHasRequirements = UpdateProductRequirements(itemData.asset as ProductQuestAsset);
		bHasRequirements |= UpdateVehicleRequirements(itemData.asset as VehicleQuestAsset);
		bHasRequirements |= UpdateBuildingRequirements(itemData.asset as BuildingQuestAsset);
		bHasRequirements |= UpdateEventRequirements(itemData.asset as EventQuestAsset);
		bHasRequirements |= UpdateMultiRequirements(itemData.asset as MultiQuestAsset);
		bHasRequirements |= UpdateHeroRequirements(itemData.asset as HeroQuestAsset);
		bHasRequirements |= UpdateHeroTaskRequirements(itemData.asset as HeroTaskQuestAsset);
		bHasRequirements |= UpdateQuestRequirements(itemData.asset as MinigameQuestAsset);
		bHasRequirements |= UpdateWorkshopQuestRequirements(itemData.asset as WorkshopQuestAsset);

		// A quest with no listed requirement shows the default image in place of the requirement
		// holder.
		questRequirementsHolder.gameObject.SetActive(bHasRequirements);
		questDefaultImageHolder.gameObject.SetActive(!bHasRequirements);

		if(itemData.asset.questImage != null)
		{
			questDefaultImage.SetSprite(itemData.asset.questImage);
		}

		// Rewards and buttons are set up when the starting quest has a negative event duration or
		// an end timestamp still in the future; otherwise the reward and status layers are left as
		// they were.
		if(itemData.asset.startQuest.eventDuration < 0 
			|| QuestManager.Instance.GetEndTimestamp(itemData.asset.startQuest.questId) > TimeManager.UtcTime)
		{		
			rewardLayer.gameObject.SetActive(true);
			statusLayer.gameObject.SetActive(false);

			// A collected quest never shows the deliver button.
			if(itemData.mode == QuestListItemData.ModeEnum.collectedQuest)
			{
				deliverButton.gameObject.SetActive(false);
			}

			deliverButton.SetInteractive(bCanDeliver, bCanDeliver);

			// Skip is offered only when the skip has a product and a positive price, and only
			// while delivery is hidden; its button greys out when the cost cannot be paid.
			if(itemData.asset.skipCost.product != null && itemData.asset.skipCost.amount > 0)
			{
				skipButton.gameObject.SetActive(!deliverButton.gameObject.activeSelf);

				if(!deliverButton.gameObject.activeSelf)
				{	
					skipButton.SetInteractive(StorageManager.Instance.CanAfford(itemData.asset.skipCost), true);

					skipAmount.SetText( itemData.asset.skipCost.amount.ToString());
					skipCurrencyIcon.SetSprite(itemData.asset.skipCost.product.uiSprite);
				}
			}
		}

		// This check uses activeInHierarchy, so a deliver button under an inactive parent layer
		// also counts as absent.
		if(!deliverButton.gameObject.activeInHierarchy && itemData.asset.goToAction.Count > 0 && QuestManager.Instance.CanExecuteGotAction(currentQuestAsset))
		{
			goToButton.gameObject.SetActive(true);
		}
		else
		{
			goToButton.gameObject.SetActive(false);
		}
	}

	public void ExecuteGoToAction()
	{
		// The window closes before the manager starts the action.
		OnBtnClose();
		QuestManager.Instance.StartGoToAction(currentQuestAsset);
	}

	public void OnFilterChange()
	{
		RefreshContent();
	}

	void Update()
	{
		// There is nothing to watch when the list is empty.
		if(questList.itemList.Count == 0)
			return;

		QuestListItemData questItemData = questList.itemList[questList.SelectedIndex].data as QuestListItemData;

		// Once a timed quest's end passes while it is shown, the reward area is swapped for the
		// status area; the statusLayer check keeps this to a single swap.
		if(questItemData.asset.startQuest.eventDuration > 0 
			&& QuestManager.Instance.GetEndTimestamp(questItemData.asset.startQuest.questId) < TimeManager.UtcTime 
			&& !statusLayer.gameObject.activeSelf)
		{
			rewardLayer.gameObject.SetActive(false);
			statusLayer.gameObject.SetActive(true);

			Rect2D.RefreshLayout();
		}
	}
}
