/*
 * Drives one task row in the hero tasks window, with the item data pairing a task asset with a
 * hero. RefreshContent either shows a lock panel based on the hero's level, or fills the cost and
 * reward lists and picks one of four buttons from the hero's status. Start checks and deducts the
 * cost and then starts the task. Speed-up asks for confirmation through the message box and
 * charges a price based on the hero's busy time. Collect finishes the task and animates the
 * guaranteed rewards toward top-bar targets. After start or collect the row asks
 * HeroTasksWindowContent to redraw all rows and the hero panel. Update ticks the countdown and
 * switches to Collect when the task is done.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroTaskListItemData :Gfx2DListItemData
{
    public TaskAsset    taskAsset;
    public HeroActor    hero;
}

public class HeroTaskListItem : Gfx2DListItem
{
    public Gfx2DMesh_Text       taskName;
    public Gfx2DMesh_Sprite     energyProductIcon;
    public Gfx2DMesh_Text       energyAmount;
    public Gfx2DMesh_Text       durationText;
    public Gfx2DMesh_Text       remainingTimeText;
    public Gfx2DMesh_Text       timeLockedText;
    public Gfx2DListCtrlLite    rewardList;
    public Gfx2DListCtrlLite    costList;
    public Gfx2DRect            detailsPanel;
    public Gfx2DMesh_Sprite     lockIcon;
    public Gfx2DMesh_Text       taskLevel;

    public Color                availableColor = Color.white;
    public Color                unavailableColor = new Color(1,1,1,.5f);

    public Gfx2DRect            startButton;
    public Gfx2DRect            collectButton;
    public Gfx2DRect            speedUpButton;
    public Gfx2DRect            unavailableButton;
    public Gfx2DMesh_Sprite     speedUpCurrency;
    public Gfx2DMesh_Text       speedUpAmount;

    public GameObject            taskDetails;
    public GameObject            taskLocked;
    public Gfx2DMesh_Text        taskLockedName;
    public Gfx2DMesh_Text        taskLockedLevelUnlock;

    public HeroTaskListItemData itemData 
    {
        get { return data as HeroTaskListItemData; }
    }
    public TaskAsset taskAsset
    {
        get { return itemData.taskAsset; }
    }
    
    /// <summary>
    /// Unlike the other list rows here, SetItem does not draw the row. Content appears only when
    /// RefreshContent is called, for example from HeroTasksWindowContent.OnRefreshTask.
    /// </summary>
    public override void SetItem (Gfx2DListItemData itemData)
    {
        base.SetItem (itemData);
    }

    /// <summary>
    /// A task is locked below minHeroLevel and, when maxHeroLevel is zero or more, above
    /// maxHeroLevel; a negative maximum means there is no upper limit. For example, with a minimum
    /// of 3 and a maximum of 5, level 2 gives false, level 4 gives true and level 6 gives false.
    /// With a maximum of -1, level 20 gives true.
    /// </summary>
    public bool TestTaskUnlockLevel()
    {
        int heroLevel = CharacterManager.Instance.GetHeroLevel (itemData.hero);

        //Locked
        if (taskAsset.minHeroLevel > heroLevel)
        {
            return false;
        }
        
        //Locked
        if (taskAsset.maxHeroLevel >= 0 && taskAsset.maxHeroLevel < heroLevel)
        {
            return false;
        }        

        return true;
    }

    public override void RefreshContent ()
    {
        // Makes this row's hero the storage manager's active hero before drawing, as OnStartTask
        // does before its affordability check.
        StorageManager.Instance.SetActiveHero (itemData.hero);

        taskName.SetText (taskAsset.displayName);
        durationText.SetText (Util.DurationToString (taskAsset.duration));

        // For a locked task the method returns early, so the cost list, the reward list and the
        // buttons are left unchanged.
        if (!TestTaskUnlockLevel ())
        {
            taskDetails.SetActive (false);
            taskLocked.SetActive (true);

            taskLockedName.SetText (taskAsset.displayName);
            taskLockedLevelUnlock.SetText ("Unlocks at Hero level " + taskAsset.minHeroLevel);
            
            Rect2D.RefreshLayout ();
            return;
        }

        taskDetails.SetActive (true);
        taskLocked.SetActive (false);

        costList.Clear ();
        foreach (ProductAmount productAmount in taskAsset.cost.mainCosts)
        {
            ProductAmountListItemData costData = new ProductAmountListItemData (productAmount.product, -1, productAmount.amount);
            costList.AddItem (costData, false);
        }

        rewardList.Clear ();
        // Reward rows hold only the task and the hero. The guaranteed rewards are added first, so
        // HeroTaskRewardListItem can tell from its own index whether it shows a guaranteed reward
        // or a random one.
        foreach (ProductAmount productAmount in taskAsset.guaranteedReward)
        {
            HeroTaskRewardListItemData  rewardData = new HeroTaskRewardListItemData ();
            rewardData.task = taskAsset;
            rewardData.actor = itemData.hero;
            rewardList.AddItem (rewardData, false);
        }

        // Only the number of random rewards matters here; each row works out its own product from
        // its index.
        foreach (ProductRange productAmount in taskAsset.randomRewards)
        {
            HeroTaskRewardListItemData  rewardData = new HeroTaskRewardListItemData ();
            rewardData.task = taskAsset;
            rewardData.actor = itemData.hero;
            rewardList.AddItem (rewardData, false);
        }

        //Switch what buton is visible
        switch (itemData.hero.heroStatus)
        {
        case HeroActor.HeroStatusEnum.available:
            startButton.gameObject.SetActive (true);
            collectButton.gameObject.SetActive (false);
            speedUpButton.gameObject.SetActive (false);
            unavailableButton.gameObject.SetActive (false);
            break;
        case HeroActor.HeroStatusEnum.task:
            // While the hero is busy, only the row for the current task shows Collect or Speed Up.
            // Every other task row shows the unavailable button.
            if (itemData.hero.currentTask.id == itemData.taskAsset.id)
            {
                if (itemData.hero.IsTaskDone ())
                {
                    startButton.gameObject.SetActive (false);
                    collectButton.gameObject.SetActive (true);
                    speedUpButton.gameObject.SetActive (false);
                    unavailableButton.gameObject.SetActive (false);
                    durationText.SetText (Util.DurationToString(0));
                }else{
                    startButton.gameObject.SetActive (false);
                    collectButton.gameObject.SetActive (false);
                    speedUpButton.gameObject.SetActive (true);
                    unavailableButton.gameObject.SetActive (false);
                }
            }else{
                startButton.gameObject.SetActive (false);
                collectButton.gameObject.SetActive (false);
                speedUpButton.gameObject.SetActive (false);
                unavailableButton.gameObject.SetActive (true);
            }
            break;
        // Any other hero status hides all four buttons.
        default:
            startButton.gameObject.SetActive (false);
            collectButton.gameObject.SetActive (false);
            speedUpButton.gameObject.SetActive (false);
            unavailableButton.gameObject.SetActive (false);
            break;
        }

        Rect2D.RefreshLayout ();
    }

    /// <summary>
    /// Adds up the top and bottom padding of each layout group, starting at the details panel's
    /// parent and going up to and including this row's Rect2D. If Rect2D is not an ancestor, the
    /// walk goes on to the root.
    /// </summary>
    float   GetTotalVerticalPadding ()
    {
        float   verticalPadding = 0;
        
        Gfx2DRect   parentRect = detailsPanel.parentRect;
        
        while (parentRect != null)
        {
            Gfx2DLayoutGroup    layoutGroup = parentRect.GetComponent<Gfx2DLayoutGroup>();
            if (layoutGroup != null)
            {
                 verticalPadding += layoutGroup.paddingBottom+layoutGroup.paddingTop;
            }
            
            if (System.Object.ReferenceEquals(parentRect, Rect2D))
            {
                break;
            }
            
            parentRect = parentRect.parentRect;
        }
        
        return verticalPadding;
    }
    
    public override void Select (bool bSelect)
    {
        base.Select (bSelect);

    }

    public void OnStartTask()
    {
        // Taps are ignored unless the hero is available.
        if (itemData.hero.heroStatus == HeroActor.HeroStatusEnum.available)
        {
            StorageManager.Instance.SetActiveHero (itemData.hero);

            // When the hero cannot afford the task, nothing is deducted and the message lists the
            // task's main costs.
            if (!StorageManager.Instance.CanAfford (itemData.taskAsset.cost))
            {
                WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(itemData.taskAsset.cost.mainCosts, false),null,null,null);
            }else{
                StorageManager.Instance.DeductCost (itemData.taskAsset.cost);

                // The row's item index is passed as the task index. This works because
                // OnSelectHero adds the rows in the same order as heroAsset.taskList.
                itemData.hero.StartTask( itemData.itemIndex );

                //Refresh HeroTasksWindowContent
                HeroTasksWindowContent  heroTaskWindowContent = WindowManager.Instance.window.GetContent (true) as HeroTasksWindowContent;
                if (heroTaskWindowContent != null)
                {
                    heroTaskWindowContent.OnRefreshTask (itemData.hero);
                }
            }
        }
    }

    public void OnSpeedUpDelegate()
    {
        // This is the confirm callback, so the price is worked out again at the moment of
        // confirming. It then follows the busy time left at that point, not at the time the dialog
        // opened.
        ProductAmount   speedUpCost = GetTaskSpeedUpCost ();
        StorageManager.Instance.DeductCost (speedUpCost);

        itemData.hero.OnSpeedUp ();
        durationText.SetText (Util.DurationToString(0));
    }

    public void OnSpeedUp()
    {
        ProductAmount   speedUpCost = GetTaskSpeedUpCost ();
        if (StorageManager.Instance.CanAfford (speedUpCost ))
        {
            MessageBox.MessageBoxData   msgData = new MessageBox.MessageBoxData (speedUpCost, true);
            msgData.heroActor = itemData.hero;
            WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.SpeedUp, msgData, OnSpeedUpDelegate, null, null);
        }else{
            WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(speedUpCost, false),null,null,null);
        }
    }

    public void OnCollect ()
    {
        // Only the guaranteed rewards are collected into the list for the animation; random
        // rewards are not animated.
        itemData.hero.OnCollectTask();

        //Show Resource awarded
        List<ProductAmount>	prodList = new List<ProductAmount>();
        foreach (ProductAmount productAmount in itemData.taskAsset.guaranteedReward)
        {
            prodList.Add (productAmount);
        }

        // Brings the window's rects up to date from their transforms before DisplayProducts reads
        // the reward rows' positions.
        WindowManager.Instance.window.Rect2D.UpdateFromTransformRecursive();

        StartCoroutine (DisplayProducts(prodList));

        //Refresh HeroTasksWindowContent
        HeroTasksWindowContent  heroTaskWindowContent = WindowManager.Instance.window.GetContent (true) as HeroTasksWindowContent;
        if (heroTaskWindowContent != null)
        {
            heroTaskWindowContent.OnRefreshTask (itemData.hero);
        }

        CharacterManager.Instance.SaveHeroes ();
    }

    /// <summary>
    /// Starts one HUD item per product, half a second apart. Each item flies from reward row i to
    /// the target whose product id matches, or to the default target if none matches. Reward row i
    /// lines up with product i because the guaranteed rewards are the first rows.
    /// </summary>
    public System.Collections.IEnumerator DisplayProducts (List<ProductAmount> prodList)
    {
        TopBar  topBar = MainGameObject.Instance.topBar;
        HeroTasksWindowContent  taskWindowContent = WindowManager.Instance.window.GetContent (true) as HeroTasksWindowContent;
        
        for (int i=0; i<prodList.Count; i++)
        {
            RewardHudItem   hudItem = topBar.AcquireHudItem ();

            // List.Find returns null when no target matches.
            TopBar.TargetItem   targetItem = taskWindowContent.rewardTargetList.Find ( x=>x.product.id == prodList[i].product.id);
            if (targetItem == null)
            {
                targetItem = taskWindowContent.defaultRewardTarget;
            }
            hudItem.Set (prodList[i], rewardList.itemList [i].Rect2D.position, targetItem.target.position, .5f, -1, -1);

            yield return new WaitForSeconds (.5f);
        }
    }

    /// <summary>
    /// Redraws every reward row. This is how random rewards change from "?" or "???" to their
    /// amounts once the task has finished.
    /// </summary>
    public void RefreshRewards ()
    {
        foreach (Gfx2DListItem  listItem in rewardList.itemList)
        {
            listItem.RefreshContent();
        }
    }

    ProductAmount   GetTaskSpeedUpCost()
    {
        // The price uses the task's multiplier product and amount together with the hero's
        // remaining busy time.
        return GameplayManager.GetSpeedUpCost (itemData.taskAsset.speedUpMultiplier.product, itemData.hero.GetBusyTime(), itemData.taskAsset.speedUpMultiplier.amount);
    }

    void Update()
    {
        // Per-frame work applies only to the row of the task the hero is doing right now.
        if (itemData.hero.heroStatus == HeroActor.HeroStatusEnum.task && itemData.taskAsset.id == itemData.hero.currentTask.id)
        {
            if (itemData.hero.IsTaskDone())
            {
                //Avoid re-rendering the layout when it hasn't changed    
                if (!collectButton.gameObject.activeSelf)
                {
                    // The button switch and reward redraw happen once, in the first frame after
                    // the task finishes.
                    startButton.gameObject.SetActive (false);
                    collectButton.gameObject.SetActive (true);
                    speedUpButton.gameObject.SetActive (false);
                    unavailableButton.gameObject.SetActive (false);
                    RefreshRewards();
                }
            }
            else
            {
                remainingTimeText.SetText (Util.DurationToString(itemData.hero.GetBusyTime()));

                ProductAmount   speedUpCost = GetTaskSpeedUpCost ();
                speedUpCurrency.SetSprite(speedUpCost.product.uiSprite);
                // A price of zero or less shows "FREE".
                speedUpAmount.SetText ( speedUpCost.amount>0 ? speedUpCost.amount.ToString() : "FREE" );
                speedUpButton.RefreshLayout();
            }
        }else{
            // Rows that are not the current task show a zero duration.
            timeLockedText.SetText (Util.DurationToString(0));
            unavailableButton.RefreshLayout();
        }
    }
}
