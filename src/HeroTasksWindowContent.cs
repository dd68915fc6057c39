/*
 * Hero tasks window: a hero selector list, a hero panel (level, XP, busy status) or a locked
 * panel, and the task rows for the selected hero. OnOpen saves the window title colors and swaps
 * in this window's colors, and OnClose puts the saved colors back. OnOpen then rebuilds the hero
 * list, selects the flagged hero, and calls OnSelectHero to rebuild the task rows. Task rows call
 * OnRefreshTask after starting or collecting, and they read rewardTargetList and
 * defaultRewardTarget to place their reward animations.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;

public class HeroTasksWindowContent : NWPWindowContent
{
    public GameObject       heroPanel;
    public GameObject       heroPanelLocked;

    public Gfx2DListCtrl    heroesList;
    public Gfx2DListCtrl    taskList;

    //--------------------------------------
    //Hero Panel
    //--------------------------------------
    public Gfx2DMesh_Sprite heroIcon;

    public UIProgressBar    energyBar;
    public UIProgressBar    xpBar;

    public Gfx2DMesh_Text   levelText;
    public Gfx2DMesh_Text   energyAmountText;

    public Gfx2DMesh_Text   energyRegenTimeText;
    public Gfx2DMesh_Text   energyRegenAmountText;
    public Gfx2DMesh_Sprite energyRegenCurrencyIcon;

    //Locked Panel
    public Gfx2DMesh_Text   unlockDescrition;
    public Gfx2DMesh_Sprite unlockBuilding;
    
    public Gfx2DRect            infoPanel;
    public Gfx2DListCtrlLite    abilitiesList;
    public Gfx2DListCtrlLite    inventoryList;

    public Gfx2DMesh_Sprite statusSprite;
    public Sprite           lockSprite;
    public Sprite           busySprite;
    public Gfx2DButtonFast  energySpeedUpButton;

    public Color titleEdgeColor;
    public Color titleGradientColor1;
    public Color titleGradientColor2;
    
    /// <summary>
    /// These backups are filled in OnOpen and restored in OnClose.
    /// </summary>
    Color       titleEdgeColorBkp;
    Color       titleGradientColor1Bkp;
    Color       titleGradientColor2Bkp;

    public List<TopBar.TargetItem>  rewardTargetList;
    public TopBar.TargetItem        defaultRewardTarget;

    public void OnInfo()
    {
        // Toggles the info panel, and lays it out only when it becomes visible.
        infoPanel.gameObject.SetActive (!infoPanel.gameObject.activeSelf);
        if (infoPanel.gameObject.activeSelf)
        {
            infoPanel.RefreshLayout ();
        }
    }

    public override void OnClose()
    {
        base.OnClose ();
        window.mainPanel.windowTitle.SetColors (titleEdgeColorBkp, titleGradientColor1Bkp, titleGradientColor2Bkp);
    }

    public override void OnOpen()
    {
        base.OnOpen ();

        List<HeroActor>         heroList = CharacterManager.Instance.GetHeroList ();

        // The backup must be taken before SetColors below, or OnClose would restore this window's
        // own colors.
        titleEdgeColorBkp = window.mainPanel.windowTitle.edgeColor;
        titleGradientColor1Bkp = window.mainPanel.windowTitle.gradientColor1;
        titleGradientColor2Bkp = window.mainPanel.windowTitle.gradientColor2;
        window.mainPanel.windowTitle.SetColors (titleEdgeColor, titleGradientColor1, titleGradientColor2);

        heroesList.Clear ();

        // The counter tracks each hero's index. If no hero is flagged, selection falls back to 0;
        // if several are flagged, the last one wins. Every hero's flag is cleared, so the
        // selection request is used only once.
        int     counter = 0;
        int     selectedItem = 0;
        foreach (HeroActor hero in heroList)
        {
            Gfx2DListItemData   itemData = new Gfx2DListItemData();
            heroesList.AddItem (itemData,false);
            
            if (hero.heroSelected)
            {
                selectedItem = counter;
            }
            hero.heroSelected = false;

            ++counter;

            // Copies the hero's tutorial identity onto the row just added, which is the last item
            // in the list.
            TutorialItem    srcTutI = hero.gameObject.GetComponent<TutorialItem>();
            if (srcTutI != null)
            {
                TutorialItem    dstTutI = heroesList.itemList[heroesList.itemList.Count-1].GetComponent<TutorialItem>();
                if (dstTutI != null)
                {
                    dstTutI.itemId = srcTutI.itemId;
                    dstTutI.apartOfAsset = srcTutI.apartOfAsset;
                    dstTutI.rect2D = dstTutI.GetComponent<Gfx2DRect>();
                }
            }    
        }
        heroesList.SelectItem (selectedItem, false);
        OnSelectHero ();

        Rect2D.RefreshLayout ();
    }

    /// <summary>
    /// The energy speed-up price uses the shared multiplier from the character asset and the
    /// speed-up time of the hero's energy item.
    /// </summary>
    ProductAmount   GetEnergySpeedUpCost( HeroActor heroActor)
    {
        Inventory.Item      item = heroActor.inventory.GetItem( CharacterManager.energyProduct.id );

        ProductAmountF  productAmountF = CharacterManager.Instance.characterManagerAsset.heroesData.energyRegenSpeedUpMultiplier;
        ProductAsset    currencyAsset = productAmountF.product;

        return GameplayManager.GetSpeedUpCost (productAmountF.product, item.GetSpeedUpTime(), productAmountF.amount);                
    }

    public void OnSpeedUpDelegate()
    {
        // This is the confirm callback. It reads the selected hero and the price again at the
        // moment of confirming. The selected row index is passed to GetHero, and the rows were
        // added in GetHeroList order in OnOpen.
        HeroActor   heroActor = CharacterManager.Instance.GetHero(heroesList.SelectedIndex);
    
        ProductAmount   speedUpCost = GetEnergySpeedUpCost (heroActor);
        StorageManager.Instance.DeductCost (speedUpCost);

        heroActor.OnSpeedUpEnergyRegen ();
        RefreshHeroPanel (heroActor);
    }
    
    public void OnSpeedUp()
    {
        HeroActor   heroActor = CharacterManager.Instance.GetHero(heroesList.SelectedIndex);
    
        ProductAmount   speedUpCost = GetEnergySpeedUpCost (heroActor);
        if (StorageManager.Instance.CanAfford (speedUpCost ))
        {
            MessageBox.MessageBoxData   msgData = new MessageBox.MessageBoxData (speedUpCost, true);
            msgData.heroActor = heroActor;
            WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.SpeedUp, msgData, OnSpeedUpDelegate, null, null);
        }else{
            WindowManager.Instance.messageBox.ShowMessageByAction (MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(speedUpCost, false),null,null,null);
        }
    }

    /// <summary>
    /// Updates level and XP, and shows the busy sprite for any status other than available. For a
    /// non-available hero whose energy timestamp is positive, it also brings that timestamp up to
    /// the current time.
    /// </summary>
    public void RefreshHeroPanel (HeroActor heroActor)
    {
        levelText.SetText (CharacterManager.Instance.GetHeroLevel (heroActor).ToString ());
        xpBar.SetValue (CharacterManager.Instance.GetHeroXpData (heroActor));

        if (heroActor.heroStatus == HeroActor.HeroStatusEnum.available)
        {
            statusSprite.gameObject.SetActive (false);
        }else{
            statusSprite.gameObject.SetActive (true);
            statusSprite.SetSprite (busySprite);
        }

        if (heroActor.heroStatus != HeroActor.HeroStatusEnum.available)
        {
            Inventory.Item      item = heroActor.inventory.GetItem( CharacterManager.energyProduct.id );
            if (item.timestamp > 0)
            {
                item.UpdateTimeStamp();
            }
        }
    }

    public void OnSelectHero()
    {
        taskList.Clear ();

        // A negative index means no hero is selected, and the task list stays empty.
        if (heroesList.SelectedIndex >= 0)
        {
            HeroActor  heroActor = CharacterManager.Instance.GetHero( heroesList.SelectedIndex );

            heroIcon.SetSprite ( heroActor.heroAsset.portraintIcon );
            if (CharacterManager.Instance.IsHeroUnlocked (heroActor))
            {
                heroPanel.SetActive (true);
                heroPanelLocked.SetActive (false);

                RefreshHeroPanel( heroActor );

                // This local hides the taskList field; this.taskList below is the list control.
                List<TaskAsset>   taskList = heroActor.heroAsset.taskList;
                foreach (TaskAsset taskAsset in taskList)
                {
                    HeroTaskListItemData       itemData = new HeroTaskListItemData();
                    itemData.taskAsset = taskAsset;
                    itemData.hero = heroActor;
                    
                    this.taskList.AddItem (itemData,false);
                }
                // The foreach cast expects every task row to be a HeroTaskListItem.
                foreach (HeroTaskListItem taskItem in this.taskList.itemList)
                {
                    taskItem.RefreshRewards ();
                }
            }else{
                // A locked hero shows the unlock building and description instead of the hero
                // panel, and gets no task rows.
                unlockBuilding.SetSprite (heroActor.heroAsset.unlockBuildingSprite);
                unlockDescrition.SetText (heroActor.heroAsset.unlockDescritionSprite);
    
                heroPanel.SetActive (false);
                heroPanelLocked.SetActive (true);
            }
        }

        // The size and layout update runs on every path, including when no hero is selected.
        taskList.UpdateSize();
        Rect2D.RefreshLayout ();
    }

    public void OnSelectTask()
    {
        taskList.Rect2D.RefreshLayout ();
        taskList.EnsureVisible (taskList.SelectedIndex);
    }
    
    public void OnRefreshTask(HeroActor hero)
    {
        //Refresh HeroSelect List
        List<HeroActor>         heroList = CharacterManager.Instance.GetHeroList ();
        // The hero's position in GetHeroList is its row index, matching the order OnOpen added the
        // rows.
        int     counter = heroList.FindIndex (x => x.id == hero.id);
        heroesList.itemList[ counter ].RefreshContent ();

        // Every task row is redrawn, because a change in one hero's status changes the buttons on
        // all of that hero's rows.
        foreach (Gfx2DListItem task in taskList.itemList)
        {
            task.RefreshContent ();
        }

        RefreshHeroPanel (hero);
    }

    /// <summary>
    /// Refreshes the panel every frame only while the selected hero is busy and energy is
    /// regenerating; a locked hero (whose inventory is not set up) is not busy.
    /// </summary>
    void Update()
    {
        if (heroesList.SelectedIndex >= 0)
        {
            HeroActor   heroActor = CharacterManager.Instance.GetHero (heroesList.SelectedIndex);
                
            if (heroActor.heroStatus != HeroActor.HeroStatusEnum.available && heroActor.heroStatus != HeroActor.HeroStatusEnum.locked)
            { 
                // A positive energy timestamp is the condition for a per-frame redraw of the hero
                // panel.
                Inventory.Item      item = heroActor.inventory.GetItem( CharacterManager.energyProduct.id );
                if (item.timestamp > 0)
                {
                    RefreshHeroPanel (heroActor);
                }
            }
        }
    }
}
