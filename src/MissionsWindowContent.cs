/*
 * Runs the missions window, which has a mission list on one side, a details panel for the selected
 * mission (widget, description, rewards and team slots) and a hero roster whose rows are dragged
 * onto the team slots. `OnOpen` builds the list through `RefreshMissions`. That selects the first
 * mission and calls `OnChangeSelection`, which fills the details and then runs `UpdateHeroList`
 * and `UpdateButtons`. Most handlers read the current mission through
 * `missionListCtrl.SelectedIndex`, so they depend on a valid selection. The button row shows
 * start, skip or collect according to mission status. Start, skip and refresh each check
 * affordability before running their confirm method. `Update` rebuilds the list when the refresh
 * timer runs out, shows a countdown while no missions exist, and ticks timers and updates buttons
 * and rewards as missions change.
 */
using UnityEngine;
using System.Collections.Generic;


//------------------------------------------------------------------------------
// MissionsWindowContent
//------------------------------------------------------------------------------

public class MissionsWindowContent : NWPWindowContent
{
    public Gfx2DListCtrl missionListCtrl;
    public Gfx2DListCtrl heroesListCtrl;
    public Gfx2DMesh_Text description;
    public Gfx2DListCtrlLite	rewardsList;
    public TeamEditPanel teamWidget;
    public Gfx2DRect detailsPanel;
    public MissionWidget missionWidget;
    public Gfx2DRect missionListPanel;

    public Gfx2DButton startButton;
    public Gfx2DMesh_Sprite startCostIcon;
    public Gfx2DMesh_Text startCostAmount;

    public Gfx2DButton skipButton;
    public Gfx2DMesh_Sprite skipCostIcon;
    public Gfx2DMesh_Text skipCostValue;

    public Gfx2DRect refreshCostHolder;
    public Gfx2DMesh_Text refreshTimer;
    public Gfx2DMesh_Sprite refreshCostIcon;
    public Gfx2DMesh_Text refreshCostAmount;
    public Gfx2DMesh_Text refreshTimerActive;
    public Gfx2DMesh_Sprite refreshCostIconActive;
    public Gfx2DMesh_Text refreshCostAmountActive;

    public Gfx2DButton collectButton;

    public Gfx2DRect buttonsHolder;


    /// <summary>
    /// `firstTapTime` and `firstTapTile` are the double-tap state used by `OnTapHeroList`: the time
    /// of the last tap and the slot it hit. A tile of -1 means no tap has been recorded.
    /// </summary>
    private float firstTapTime = 0.0f;
    private float firstTapTile = -1.0f;
    /// <summary>
    /// Measured in seconds, because it is compared with differences of `Time.realtimeSinceStartup`.
    /// </summary>
    public float doubleTapTime = 0.5f;

    public void OnBtnClose ()
    {
        WindowManager.Instance.CloseWindow();
    }

    /// <summary>
    /// Empty-list mode: hides the details and list panels and shows the forced-regeneration cost
    /// with its product sprite.
    /// </summary>
    public void SetRefreshMode()
    {
        detailsPanel.gameObject.SetActive(false);
        missionListPanel.gameObject.SetActive(false);
        refreshCostHolder.gameObject.SetActive(true);

        ProductAmount refreshCost = MissionManager.Instance.asset.forceRegenCost;
        refreshCostIcon.SetSprite(refreshCost.product.uiSprite);
        refreshCostAmount.SetText(refreshCost.amount.ToString());
        refreshCostHolder.RefreshLayout();
    }

    public override void OnOpen()
    {
        // Passes false, so the window's own layout is not refreshed here; the mission list's
        // layout is still refreshed inside `RefreshMissions`.
        RefreshMissions(false);

        // The labels for the non-empty state are filled once per open; the empty-state labels are
        // filled in `SetRefreshMode`.
        ProductAmount refreshCost = MissionManager.Instance.asset.forceRegenCost;
        refreshCostIconActive.SetSprite(refreshCost.product.uiSprite);
        refreshCostAmountActive.SetText(refreshCost.amount.ToString());

        // `RestoreHungCharacters` only calls `MissionManager.GetMissionList` and discards the
        // returned list.
        RestoreHungCharacters();
    }

    public void OnChangeSelection()
    {
        Mission  mission        = null;

        // A negative `SelectedIndex` leaves `mission` null, and the branch below then hides the
        // mission widget.
        if (missionListCtrl.SelectedIndex >= 0)
        {
            mission = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;
        }

        if (mission == null)
        {
            missionWidget.gameObject.SetActive(false);
        }
        else
        {
            // Roster heroes can be dragged out only while the selected mission has not started or
            // finished.
            heroesListCtrl.dragOut = mission.status == MissionStatusEnum.available;

            missionWidget.gameObject.SetActive(true);
            missionWidget.SetMission(mission);
            missionWidget.GetComponent<Gfx2DRect>().RefreshLayout();

            description.SetText(mission.asset.description);

            // Reward List
            rewardsList.Clear();

            // First we add the fixed rewards which are always displayed as "accepted"
            ProductAmount reward = mission.asset.guaranteedReward;
            // The guaranteed reward is always the first entry (colour index 0). The reward refresh
            // in `Update` relies on this when it offsets win rewards by one.
            RewardListItemData data = new RewardListItemData(reward.product, reward.amount, RewardStatusEnum.accepted);
            data.colorIdx = 0;
            rewardsList.AddItem(data, false);

            // Now we add the win-only rewards
            int iWinReward = 0;
            // Win-reward status depends on the mission. A failed mission rejects every entry. A
            // succeeded mission accepts only the entry whose position equals `mission.iWinReward`.
            // Any other status shows unknown. For example, with three win rewards and `iWinReward`
            // 1, the second is accepted and the first and third are rejected.
            foreach (ProductAmount reward2 in mission.asset.winRewards)
            {
                RewardListItemData data2 = new RewardListItemData(reward2.product, reward2.amount);
                data2.colorIdx = 1;
                switch (mission.status)
                {
                case MissionStatusEnum.failed :
                        data2.status = RewardStatusEnum.rejected;
                        break;
                case MissionStatusEnum.succeded :
                        data2.status = (iWinReward == mission.iWinReward) ? RewardStatusEnum.accepted : RewardStatusEnum.rejected;
                        break;
                    default:
                        data2.status = RewardStatusEnum.unknown;
                        break;
                }

                rewardsList.AddItem(data2, false);
            
                iWinReward++;
            }

            rewardsList.GetComponent<Gfx2DRect>().RefreshLayout();


            // One team slot is made per element of `heroArr`; empty (null) slots count too.
            teamWidget.SetSize(mission.heroArr.Length);

            UpdateHeroList();

            UpdateButtons();
            
            buttonsHolder.RefreshLayout();
        }
    }

    /// <summary>
    /// Shows only the start button. It is interactive only if stored stock covers the start cost
    /// and every team slot holds a hero. For example, a cost of 50 with 40 stored disables it even
    /// when the team is full.
    /// </summary>
    public void SetStartButton(Mission mission)
    {
        startButton.gameObject.SetActive(true);
        skipButton.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(false);

        bool interactive = true;
        ProductAmount cost = mission.asset.startCost;
        int stored = StorageManager.Instance.GetStoredAmount(cost.product);

        startCostIcon.SetSprite(cost.product.uiSprite);
        startCostAmount.SetText(cost.amount.ToString());

        if (stored < cost.amount)
        {
            interactive = false;
        }

        // The scan stops at the first empty slot, since one empty slot is enough to disable the
        // button.
        for (int i = 0, c = mission.heroArr.Length; i < c; ++i)
        {
            if (mission.heroArr[i] == null)
            {
                interactive = false;
                break;
            }
        }

        startButton.SetInteractive(interactive, true);
    }

    public void SetCollectButton(Mission mission)
    {
        startButton.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows only the skip button, labelled with the amount and sprite of the mission's skip cost.
    /// </summary>
    public void SetSkipButton(Mission mission)
    {
        startButton.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(true);
        collectButton.gameObject.SetActive(false);

        skipCostValue.SetText("" + mission.asset.skipCost.amount);
        skipCostIcon.SetSprite(mission.asset.skipCost.product.uiSprite);
    }

    /// <summary>
    /// Maps mission status to the button set: available shows start, started shows skip, and both
    /// succeeded and failed show collect. Any other status leaves the buttons as they were. Reads
    /// the selected row directly, so a selection must exist.
    /// </summary>
    public void UpdateButtons()
    {
        Mission mission = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        switch (mission.status)
        {
        case MissionStatusEnum.available :
                SetStartButton(mission);
                break;
        case MissionStatusEnum.succeded :
                SetCollectButton(mission);
                break;
        case MissionStatusEnum.failed :
                SetCollectButton(mission);
                break;
        case MissionStatusEnum.started :
                SetSkipButton(mission);
                break;
        }
    }

    private void RestoreHungCharacters()
    {
        MissionManager.Instance.GetMissionList();
    }

    /// <summary>
    /// Re-evaluates the mission's requirements first, then copies every slot (nulls included) into
    /// the team widget. It then redraws the details widget and the selected list row so they show
    /// the new team.
    /// </summary>
    public void UpdateHeroList()
    {
        Mission mission = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        // Validate Requirements
        mission.UpdateReqStatus ();

        for (int i = 0, c = mission.heroArr.Length; i < c; ++i)
        {
            teamWidget.SetCharacter(i, mission.heroArr[i]);
        }

        missionWidget.SetMission(mission);
        missionWidget.GetComponent<Gfx2DRect>().RefreshLayout();
        missionListCtrl.itemList[missionListCtrl.SelectedIndex].RefreshContent();
    }

    /// <summary>
    /// Ignores drops that carry no roster row. Otherwise it finds the target slot from the touch's
    /// horizontal position alone. The buttons are refreshed whether or not a slot was hit.
    /// </summary>
    public void OnDropHero()
    {
        if (heroesListCtrl.dragItem.data == null)
        {
            return;
        }

        Mission mission = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        int nCount = mission.heroArr.Length;
        Vector2 touchPos = Gfx2DInputManager.Instance.GetActiveInput(0).position;
        Rect rect = teamWidget.GetComponent<Gfx2DRect>().GetRect();
        // The slot width is the team widget width divided by the slot count. For example, with
        // xMin 100, width 300 and 3 slots, the width is 100, and a touch at x 250 gives floor(1.5)
        // = 1, the second slot. A touch left or right of the widget gives an index out of range,
        // and nothing changes.
        float f = rect.width / nCount;
        int selectedIdx = Mathf.FloorToInt((touchPos.x - rect.xMin) / f);
        if (selectedIdx >= 0 && selectedIdx < nCount)
        {
            HeroActor hero = CharacterManager.Instance.GetHero(heroesListCtrl.dragItem.data.itemIndex);
            // The dropped hero replaces the slot's occupant. Any other slot holding the same hero
            // is then cleared, so a hero fills at most one slot of this mission.
            mission.heroArr[selectedIdx] = hero;

            for (int i = 0; i < nCount; i++)
            {
                if (i != selectedIdx)
                {
                    if (ReferenceEquals(hero, mission.heroArr[i]))
                    {
                        mission.heroArr[i] = null;
                    }
                }
            }

            UpdateHeroList();

            missionListCtrl.itemList[missionListCtrl.SelectedIndex].GetComponent<Gfx2DRect>().RefreshLayout();
        }

            
        UpdateButtons();

        buttonsHolder.RefreshLayout();

    }

    /// <summary>
    /// Clears a team slot on a double tap, and only while the mission is still available. A tap
    /// counts as the second tap if it hits the same slot as the recorded tap within
    /// `doubleTapTime`.
    /// </summary>
    public void OnTapHeroList()
    {
        Mission mission = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;
        if (mission.status != MissionStatusEnum.available)
        {
			return;
        }

        int nCount = mission.heroArr.Length;
        Vector2 touchPos = Gfx2DInputManager.Instance.GetActiveInput(0).position;
        Rect rect = teamWidget.GetComponent<Gfx2DRect>().GetRect();
        float f = rect.width / nCount;
        int selectedIdx = Mathf.FloorToInt((touchPos.x - rect.xMin) / f);
        // For example, with `doubleTapTime` 0.5, taps on slot 2 at 10.0 s and 10.3 s clear slot 2.
        // The state then resets, so a third tap starts a new pair. `firstTapTile` is a float
        // compared with the int index.
        if (selectedIdx >= 0 && selectedIdx < nCount && (Time.realtimeSinceStartup - firstTapTime <= doubleTapTime) && (firstTapTile == selectedIdx))
        {
            mission.heroArr[selectedIdx] = null;

            UpdateHeroList();

            firstTapTime = 0.0f;
            firstTapTile = -1.0f;

            UpdateButtons();

            missionListCtrl.itemList[missionListCtrl.SelectedIndex].GetComponent<Gfx2DRect>().RefreshLayout();
            buttonsHolder.RefreshLayout();
            return;
        }

        // Every tap that does not clear a slot is recorded as a first tap, including taps outside
        // the slots (index out of range).
        firstTapTime = Time.realtimeSinceStartup;
        firstTapTile = selectedIdx;

        UpdateButtons();

        buttonsHolder.RefreshLayout();
    }

    /// <summary>
    /// Starts the selected mission. It marks the mission started and saves it, schedules its end
    /// notification, marks each team hero busy with the same start timestamp, saves the heroes and
    /// deducts the start cost. It then redraws the widgets, empties other available teams and
    /// refreshes the roster.
    /// </summary>
    public void OnConfirmStartMission()
    {
        Mission mission         = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        mission.status          = MissionStatusEnum.started;
        mission.startTime       = TimeManager.UtcTime;

        SerializationManager.Instance.SaveMission(mission);
        LocalNotificationManager.Instance.ScheduleMissionEndNotification(mission);
        
        // Every slot is dereferenced, so each must hold a hero; `SetStartButton` disables the
        // start button otherwise.
        for (int i = 0, c = mission.heroArr.Length; i < c; ++i)
        {
            mission.heroArr[i].heroStatus = HeroActor.HeroStatusEnum.mission;
            mission.heroArr[i].busyTimeStamp = mission.startTime;
        }

        CharacterManager.Instance.SaveHeroes();

        // Deduct resources from resource manager
        StorageManager.Instance.DeductCost(mission.asset.startCost);

        // Update Mission Widget
        missionWidget.SetMission(mission);

        (missionListCtrl.itemList[missionListCtrl.SelectedIndex] as MissionListItem).missionWidget.SetMission(mission);

        // Update Mission Heroes that are unavailable
        foreach(Gfx2DListItem currItem in missionListCtrl.itemList)
        {
            // Teams of the other missions not yet started are emptied, because their heroes may now
            // be busy on this one; started and returned missions keep their teams.
            Mission currMission = (currItem.data as MissionListItemData).mission;
            if (!ReferenceEquals(mission, currMission) && currMission.status == MissionStatusEnum.available)
            {
                for (int i = 0, c = currMission.heroArr.Length; i < c; ++i)
                {
                    currMission.heroArr[i] = null;
                }
            }
        }

        // Redraws every roster row so heroes now on this mission show their badge and colour.
        foreach(Gfx2DListItem currItem in heroesListCtrl.itemList)
        {
            currItem.RefreshContent();
        }

        // The started mission's team can no longer be edited by dragging from the roster.
        heroesListCtrl.dragOut  = false;
    }

    /// <summary>
    /// Calls `OnConfirmStartMission` directly when the start cost is affordable. Otherwise it opens
    /// an insufficient-resources message carrying the start cost.
    /// </summary>
    public void OnStartMission()
    {
        Mission mission         = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        if (StorageManager.Instance.CanAfford(mission.asset.startCost))
        {
            OnConfirmStartMission();      
        }
        else
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(mission.asset.startCost), null, null, null, 0);
        }
    }

    /// <summary>
    /// Deducts the skip cost before `mission.OnSkip`, cancels the pending end notification and
    /// redraws both mission widgets. Buttons are not switched here: if the status changes, `Update`
    /// shows the collect button on a later frame.
    /// </summary>
    public void OnConfirmSkipMission()
    {
        Mission mission             = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        // Deduct resources from resource manager
        StorageManager.Instance.DeductCost(mission.asset.skipCost);
        mission.OnSkip();
        LocalNotificationManager.Instance.CancelMissionEndNotification(mission);
        missionWidget.SetMission(mission);
        (missionListCtrl.itemList[missionListCtrl.SelectedIndex] as MissionListItem).missionWidget.SetMission(mission);
    }

    /// <summary>
    /// Same affordability gate as starting, using the skip cost.
    /// </summary>
    public void OnSkipMission()
    {
        Mission mission             = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        if (StorageManager.Instance.CanAfford(mission.asset.skipCost))
        {
            OnConfirmSkipMission();
        }
        else
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(mission.asset.skipCost), null, null, null, 0);
        }
    }

    /// <summary>
    /// Collects a finished mission. If storage cannot take the whole reward list, a storage-full
    /// message is shown and nothing is stored or finalized. Otherwise the rewards are stored, the
    /// mission is finalized and its row is removed.
    /// </summary>
    public void OnCollectMission()
    {
        Mission mission                 = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;

        //Storage Mission Rewards
        List<ProductAmount> rewardList  = mission.GetRewardList();

        if (!StorageManager.Instance.CanStore(rewardList))
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.StorageFull, new MessageBox.MessageBoxData(), null, null, null, 0);
            return;
        }

        foreach (var item in rewardList)
        {
			// The product configured as hero XP is not stored; it is handed to the mission for its
			// heroes. Every other product goes into storage.
			if (item.product.id == CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct.id)
            {
                mission.OnCollectCharacterXP(item.amount);
            }
            else
            {
                StorageManager.Instance.StoreProduct(item.product, item.amount);
            }
        }

        // Remove Mission
        LocalNotificationManager.Instance.CancelMissionEndNotification(mission);
        mission.FinalizeMission();

        // The index is captured before `DisposeItem` removes the row; it is used to choose the
        // next selection.
        int selectedIdx  = missionListCtrl.SelectedIndex;

        missionListCtrl.DisposeItem(missionListCtrl.SelectedIndex, true);

        // Update Hero List
        if (missionListCtrl.itemList.Count > 0)
        {
            // The next selection is the old position clamped to the shortened list. For example,
            // removing index 3 of 4 leaves 3 rows and selects index 2, while removing index 0
            // selects the new index 0.
            int newIndex = Mathf.Clamp(selectedIdx, 0, missionListCtrl.itemList.Count - 1);

            //fix wrong selection bug
            missionListCtrl.SelectItem(newIndex, false);
            missionListCtrl.itemList[newIndex].RefreshContent();

            OnChangeSelection();
        }
        else
        {
            // With no missions left, the window switches to the refresh-cost view.
            SetRefreshMode();
        }

        // Roster rows are redrawn, since finalizing may change hero statuses.
        foreach(Gfx2DListItem currItem in heroesListCtrl.itemList)
        {
            currItem.RefreshContent();
        }

    }

    /// <summary>
    /// Only asks MissionManager to refresh. This method neither deducts the cost nor rebuilds the
    /// list itself; `Update` rebuilds once the refresh duration reaches zero.
    /// </summary>
    public void OnConfirmRefresh()
    {
        MissionManager.Instance.ForceRefresh();
    }

    /// <summary>
    /// Runs `OnConfirmRefresh` only when the forced-regeneration cost is affordable. Otherwise it
    /// shows an insufficient-resources message carrying that cost.
    /// </summary>
    public void OnRefreshMissions()
    {
        if (StorageManager.Instance.CanAfford(MissionManager.Instance.asset.forceRegenCost))
        {
            OnConfirmRefresh();      
        }
        else
        {
            WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(MissionManager.Instance.asset.forceRegenCost), null, null, null, 0);
        }
    }

    // Refresh List
    public void RefreshMissions(bool bRefreshLayout)
    {
        // Refresh Mission List
        List<Mission> missionList           = MissionManager.Instance.GetMissionList();
        // Rebuilds the mission list from MissionManager. With missions, it restores the panels,
        // selects the first mission and rebuilds the roster. Without missions, it enters refresh
        // mode and leaves the roster as it was.
        int count                           = missionList.Count;

        // Clear List because we'll rebuild it
        missionListCtrl.Clear ();

        for (int i = 0; i < count; ++i)
        {
            MissionListItemData itemData    = new MissionListItemData();

            itemData.mission                = missionList[i];

            missionListCtrl.AddItem(itemData, false);
        }

        if (missionListCtrl.itemList.Count > 0)
        {
            detailsPanel.gameObject.SetActive(true);
            missionListPanel.gameObject.SetActive(true);
            refreshCostHolder.gameObject.SetActive(false);

            // The first item is selected before `OnChangeSelection` because that method reads
            // `SelectedIndex`.
            missionListCtrl.SelectItem(0, false);
            missionListCtrl.itemList[0].RefreshContent();
            OnChangeSelection();


            heroesListCtrl.Clear();

            // One empty roster row is added per unlocked hero; rows take their hero
            // from their list index.
            foreach(HeroActor hero in CharacterManager.Instance.heroList)
            {
                if (hero.heroStatus != HeroActor.HeroStatusEnum.locked)
                {
                    heroesListCtrl.AddItem(new Gfx2DListItemData(), false);
                }
            }
        
            heroesListCtrl.Rect2D.RefreshLayout();
		} else
		{
            SetRefreshMode();
        }

        // `Update` passes true so the whole window is laid out again after a timed rebuild;
        // `OnOpen` passes false.
        if (bRefreshLayout)
        {
            GetComponent<Gfx2DRect>().RefreshLayout();
        }

        // Refresh
        missionListCtrl.Rect2D.RefreshLayout();      
    }

    /// <summary>
    /// Each frame, the refresh timer is checked first. Once it is at or below zero, the list is
    /// rebuilt and the rest of the frame is skipped.
    /// </summary>
    void Update()
    {
        // Update Timer and check mission success or fail
        int missionCount = missionListCtrl.itemList.Count;
        int refreshTime = MissionManager.Instance.GetRefreshDuration();
        if (refreshTime <= 0)
        {
            RefreshMissions(true);
            return;
        }

        // With no missions, `SetRefreshMode` runs only when the cost holder is not already active,
        // so it does not run every frame, while the countdown text updates every frame.
        if (missionCount == 0)
        {
            if (!refreshCostHolder.gameObject.activeSelf)
            {
                SetRefreshMode();
            }

            refreshTimer.SetText("New Missions In: " + Util.DurationToString(refreshTime));
        }
        else
        {
            refreshTimerActive.SetText("New Missions\n" + Util.DurationToString(refreshTime));

            // The list-row timer ticks for every started mission, and the details widget ticks for
            // the selected one. Unselected started rows with a positive `dirtyCounter` are fully
            // redrawn with `SetMission`.
            for (int i = 0; i < missionCount; ++i)
            {
                Mission mission = (missionListCtrl.itemList[i].data as MissionListItemData).mission;
                if (mission.status == MissionStatusEnum.started)
                {
                    (missionListCtrl.itemList[i] as MissionListItem).missionWidget.UpdateTimer();

                    if (i == missionListCtrl.SelectedIndex)
                    {
                        missionWidget.UpdateTimer();
                    }
                    else if (mission.dirtyCounter > 0)
                    {
                        (missionListCtrl.itemList[i] as MissionListItem).missionWidget.SetMission(mission);
                    }
                }
            }

            if (missionListCtrl.SelectedIndex >= 0)
            {
                Mission mission = (missionListCtrl.itemList[missionListCtrl.SelectedIndex].data as MissionListItemData).mission;
                switch (mission.status)
                {
                case MissionStatusEnum.started:
                        if (!skipButton.gameObject.activeInHierarchy)
                        {
                            SetSkipButton(mission);
                            buttonsHolder.RefreshLayout();
                        }
                        break;
                case MissionStatusEnum.failed:
                case MissionStatusEnum.succeded:
                        if (!collectButton.gameObject.activeInHierarchy)
                        {
                            SetCollectButton(mission);
                            buttonsHolder.RefreshLayout();
                        }
                        // When the selected finished mission has a positive `dirtyCounter`, both
                        // widgets and the reward statuses are redrawn. Entry 0 is the guaranteed
                        // reward and is accepted. The win reward sits at position `iWinReward + 1`
                        // because of that first entry, and it is accepted only on success. For
                        // example, `iWinReward` 0 marks entry 1; every other entry is rejected.
                        if (mission.dirtyCounter > 0)
                        {
                            missionWidget.SetMission(mission);
                            (missionListCtrl.itemList[missionListCtrl.SelectedIndex] as MissionListItem).missionWidget.SetMission(mission);
                            int iWinReward = 0;
                            foreach(Gfx2DListItem item in rewardsList.itemList)
                            {
                                RewardListItemData data = item.data as RewardListItemData;
                                if (iWinReward == 0)
                                {
                                    data.status = RewardStatusEnum.accepted;
                                }
                                else if (iWinReward == (mission.iWinReward + 1))
                                {
                                    data.status = (mission.status == MissionStatusEnum.succeded) ? RewardStatusEnum.accepted : RewardStatusEnum.rejected;
                                }
                                else
                                {
                                    data.status = RewardStatusEnum.rejected;
                                }
                                item.RefreshContent();
                                iWinReward++;
                            }
                        }
                        break;
                }
            }
        }
    }
}
