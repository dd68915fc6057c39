/*
 * Detail panel of the notice board for one side quest. SetData fills the requirement list (needed
 * against stored amounts) and the reward list, and remembers the quest in m_currentQuest, which
 * OnCollect and OnDiscard then act on. OnCollect first checks that storage has room for the
 * rewards. It then lets StorageManager test a product conversion, passing CollectAlternate as its
 * callback, and collects directly when that test returns false. Both collect paths end in
 * CollectImpl, which starts the reward fly-off coroutine, clears the current quest, and either
 * moves to the next visitor or closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoticeBoardDetailsPanel : MonoBehaviour
{

    public Gfx2DListCtrl requirementsList;
    public Gfx2DListCtrlLite rewardsList;
	public Gfx2DButton skipButton;

	public Gfx2DButton completeQuestButton;
	public Gfx2DMesh_Text questIndex;
    public NoticeBoardWindowContent noticeBoardWindow;

    QuestManager.SideQuestData m_currentQuest;


	/// <summary>
	/// Returns false as soon as any required amount exceeds the stored amount; an empty requirement
	/// list gives true.
	/// </summary>
	bool CanDeliver(QuestManager.SideQuestData quest)
	{
		bool bResult = true;
		
		foreach(ProductAmount ingredientAmount in quest.requiredProducts)
		{
			if (ingredientAmount.amount > StorageManager.Instance.GetStoredAmount(ingredientAmount.product))
			{   
				bResult = false;
			}
		}

		return bResult;
		
	}

    /// <summary>
    /// True only when storage has room for every reward; OnCollect uses it to choose between
    /// collecting and the storage-full message.
    /// </summary>
    bool CanCollect(QuestManager.SideQuestData quest)
    {
        bool bResult = true;

        foreach (ProductAmount rewardAmount in quest.rewardProducts)
        {
            if (!StorageManager.Instance.CanStoreProduct(rewardAmount.product, rewardAmount.amount))
            {
                bResult = false;
            }
        }

        return bResult;

    }
	 
	/// <summary>
	/// Fills the requirements list and returns whether all the requirements can be afforded
	/// </summary>
	/// <returns><c>true</c>, if all requirements are affordable, <c>false</c> otherwise.</returns>
	bool SetRequirements (QuestManager.SideQuestData quest)
	{
		bool bResult = true;
		
		// Cleared first so rows from the previously shown quest do not remain.
		requirementsList.Clear();

		foreach(ProductAmount req in quest.requiredProducts)
		{
			ProductAmountListItemData reqData = new ProductAmountListItemData(req, 0);
			reqData.reqAmount = req.amount;
			// amount shows the current stock next to reqAmount, e.g. 2 stored of 5 required.
			reqData.amount = StorageManager.Instance.GetStoredAmount(req.product);
			
			if (!StorageManager.Instance.CanAfford(req))
			{
				bResult = false;
			}
			
			requirementsList.AddItem(reqData, false);
		}

		
		return bResult;
	}

    bool SetRewards(QuestManager.SideQuestData quest)
    {
		bool bResult = true;

        rewardsList.Clear();

        foreach (ProductAmount rew in quest.rewardProducts)
        {
			// Reward rows pass the reward amount as the constructor's second argument, whereas
			// requirement rows pass 0 and set reqAmount instead.
			ProductAmountListItemData reqData = new ProductAmountListItemData(rew, rew.amount);

			if (!StorageManager.Instance.CanStoreProduct(rew.product, rew.amount))
			{
				bResult = false;
			}

            rewardsList.AddItem(reqData, false);
        }

		
		return bResult;
    }

	public void SetData(QuestManager.SideQuestData quest)
	{
        questIndex.SetText("#" + quest.visualQuestID);
		
		bool setReqMats = SetRequirements(quest);
        bool setRewMats = SetRewards(quest);


        // The complete button is shown for every quest; affordability is checked again in
        // OnCollect.
        completeQuestButton.gameObject.SetActive(true);

        // Set last; OnCollect and OnDiscard do nothing while this is null.
        m_currentQuest = quest;

	}

    public void FocusOnVisitor()
    {

        TestActor visitor = QuestManager.Instance.GetCurrentVisitorWithQuest();
        // Unity's implicit bool conversion is false for a null or destroyed visitor, so focusing
        // is skipped in that case.
        if(visitor)
        {
            BuildingManager.Instance.FocusOnPosition(visitor.transform.position, null);
        }
    }
	
	/// <summary>
	/// Passed to the storage-full message box as its action: it closes this window and then opens
	/// the storage window from the HUD.
	/// </summary>
	private void GoToStorage()
	{
		noticeBoardWindow.Back();
		MainGameObject.Instance.hudObject.OnOpenStorageWindow ();
	}
	
	private void CollectAlternate()
	{
        // The alternate cost and the available products are both read from the original list
        // before it is cleared below. The quest's own requiredProducts list is then overwritten
        // with the available items plus that single alternate cost.
        ProductAmount alternateCost = StorageManager.Instance.GetAlternateCost(m_currentQuest.requiredProducts);
        List<ProductAmount> availableProducts = StorageManager.Instance.GetProductsAvailable(m_currentQuest.requiredProducts);

        m_currentQuest.requiredProducts.Clear();
        m_currentQuest.requiredProducts.AddRange(availableProducts);
        m_currentQuest.requiredProducts.Add(alternateCost);

        // Passes true here, while Collect passes false with the quest's requirements left
        // unchanged.
        QuestManager.Instance.OnCollectSideQuest(m_currentQuest, true);
        CollectImpl();
	}

    private void Collect()
    {
        QuestManager.Instance.OnCollectSideQuest(m_currentQuest, false);
        CollectImpl();
    }

    void CollectImpl()
    {
        //fly off coin animation
        WindowManager.Instance.windowsToClose = 1;

        // Screen positions are taken from the reward rows, in list order, before m_currentQuest is
        // cleared. The reward list itself is handed to the coroutine first.
        var screenPositions = new List<Vector3>();
        foreach(Gfx2DListItem item in rewardsList.itemList)
        {
            screenPositions.Add(item.Rect2D.position);
        }

        StartCoroutine(DisplayProducts(m_currentQuest.rewardProducts,screenPositions));
        m_currentQuest = null;
        // With no special guests left the window closes; otherwise the next visitor's quest is
        // selected.
        if (QuestManager.Instance.specialGuestList.Count <= 0)
        {
            noticeBoardWindow.Back();
        }
        else
        {
            noticeBoardWindow.NextVisitorQuest();
        }

        Statistics.OnEventGeneric(31);
    }

	public void OnCollect()
	{
        if(m_currentQuest!=null)
        {
            if(CanCollect(m_currentQuest))
            {
                // Only a false result leads to Collect here; when the result is true, collection
                // depends on CollectAlternate being invoked as the callback.
                bool canAfford = StorageManager.Instance.TestConvertProducts(m_currentQuest.requiredProducts, CollectAlternate, NWPDDNA.TransactionEvent.SELL, false, true);
                if (canAfford==false)
                {
                    Collect();
                }
            }
            else
            {
                WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull, new MessageBox.MessageBoxData(), GoToStorage);
            }
            
        }
      
    }

    /// <summary>
    /// Spawns one HUD item per reward, one every 0.5 s, flying from its reward row to the top-bar
    /// target with the same product id. Index i pairs prodList with startPositions, so both must be
    /// in the same order and startPositions needs at least as many entries. A product with no
    /// target still acquires a HUD item and still waits.
    /// </summary>
    public IEnumerator DisplayProducts(List<ProductAmount> prodList, List<Vector3> startPositions)
    {
        TopBar topBar = MainGameObject.Instance.topBar;
        // spawn coin fly-off animation
        for (var i=0; i< prodList.Count;i++)
        {
            RewardHudItem hudItem = topBar.AcquireHudItem();
            // setting source position
            Vector2 sourcePos = startPositions[i];

            // setting destination position
            TopBar.TargetItem targetItem = topBar.rewardTargetList.Find(x => x.product.id == prodList[i].product.id);
            if(targetItem!=null)
            {
                hudItem.Set(prodList[i], sourcePos, targetItem.target.position);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }


    /// <summary>
    /// The quest is discarded only if it is not discarded already, but the panel advances to the
    /// next visitor or closes in both cases.
    /// </summary>
    public void OnDiscard()
    {
        if(m_currentQuest!=null)
        {
            if (m_currentQuest.bDiscarded==false)
            {
                // discard the quest
                QuestManager.Instance.OnDiscardSideQuest(m_currentQuest);
            }
            
            //quest discarded ... show next quests
            if (QuestManager.Instance.specialGuestList.Count <= 0)
			{
				noticeBoardWindow.Back();
			}
			else
			{
				noticeBoardWindow.NextVisitorQuest();
			}
        }
       
    }
}
