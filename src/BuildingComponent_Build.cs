/*
 * Drives the construction of a newly placed building as a drone-client action. On acceptance it
 * either starts a timed drone action, which is polled each update until done, or, for an instant
 * build, deducts the cost at once after an optional confirmation. Completion grants rewards, marks
 * the building finished, and fires the finish event and the tutorial callback. Drone activity
 * counts only while the building is in the building state, so the component goes quiet once
 * construction ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingComponent_Build : BuildingComponent_DroneClient
{
    BuildingComponentAsset_Build buildAsset
    {
        get
        {
            return asset as BuildingComponentAsset_Build;
        }
    }

    public override string GetComponentName()
    {
        //if the building was previously upgraded the old building's state should read build from its old component
        if (!string.IsNullOrEmpty(buildingInstance.fromComponentType))
        {
            return buildingInstance.fromComponentType;
        }
        return "build";
    }

    /// <summary>
    /// Kept in a field because the confirmation box calls AcceptBuild later, and AcceptBuild
    /// deducts this cost.
    /// </summary>
    Cost buildCost;

    public override void OnAccept(TownMap townMap)
    {
        base.OnAccept(townMap);

        // -1 marks the action as not started; later checks treat any start time below 0.5 as
        // unstarted.
        UtcStartTime = -1.0d;

        int parametersIndex = 0;
        // An actionTime of -1 means an instant build with no drone timer.
        if (buildAsset.actionTime != -1)
        {
            buildingInstance.SetState(BuildingManager.Instance.buildingStates.buildingState.stateId.Value);
            OnStartDroneAction(parametersIndex);
            SaveBuilding();
            AudioManager.Instance.OnEvent(buildAsset.GetStartBuildingEventId());
        }
        else
        {
            Cost cost = droneClientAsset.GetActionCost(parametersIndex);
            buildCost = cost;

            // Only a first cost entry in the alternate currency asks for confirmation; cancelling
            // or closing the box removes the building. The cost must list at least one entry.
            if (cost.mainCosts[0].product == StorageManager.Instance.alternateCost)
            {
                MessageBox.MessageBoxData msgData = new MessageBox.MessageBoxData(buildCost.mainCosts[0], false);
                WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ConfirmAction,
                    msgData,
                    AcceptBuild,
                    CancelBuild,
                    CancelBuild);
            }
            else
            {
                AcceptBuild();
            }
        }
    }

    public override void LoadFromString(string strVal)
    {
        base.LoadFromString(strVal);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (IsDroneClientActive() == false)
            return;

        // This one needs to stay in Update, because UtcStartTime is not yet initialized in AfterLoad.
        if (IsDroneClientDone())
        {
            OnDroneClientDone();
        }
    }

    void CancelBuild()
    {
        BuildingManager.Instance.RemoveBuilding(buildingInstance);
    }
    /// <summary>
    /// Instant path: enter the building state, pay, then complete right away.
    /// </summary>
    void AcceptBuild()
    {
        buildingInstance.SetState(BuildingManager.Instance.buildingStates.buildingState.stateId.Value);
        StorageManager.Instance.DeductCost(buildCost);
        OnCompleteAction();
    }

    public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
    {
        if (buildingInstance.currentState != BuildingManager.Instance.buildingStates.buildingState.stateId.Value)
        {
            return;
        }

        // Example: a start time of 1000 with an action time of 60 shows the buttons until UtcTime
        // reaches 1060. An unstarted build shows them only when outOfOrderSpeedUp is set.
        if ((UtcStartTime < 0.5 && GameplayManager.Instance.defaultValues.outOfOrderSpeedUp) ||
            ((UtcStartTime > 0.5) && (UtcStartTime + droneClientAsset.actionTime > TimeManager.UtcTime)))
        {
            AddMenuButtons(menuAsset, menu, typeof(BuildingComponentAsset_DroneClient));
        }
    }

    public override void OnCompleteAction()
    {
        OnRewardAction();
        buildingInstance.OnFinishBuilding(true);
        BuildingComponentAsset_Build buildAsset = asset as BuildingComponentAsset_Build;
        AudioManager.Instance.OnEvent(buildAsset.GetCompleteBuildingEventId());
    }

    public override void OnFinishBuilding()
    {
        base.OnFinishBuilding();

        // The tutorial callback fires once and is then cleared, so a later building does not
        // trigger it again.
        if (TutorialManager.Instance != null && TutorialManager.Instance.buildingFinishedTutorialDelegate != null)
        {
            TutorialManager.Instance.buildingFinishedTutorialDelegate();
            TutorialManager.Instance.buildingFinishedTutorialDelegate = null;
        }

        EventManager.TriggerEvent(EventManager.EventTypes.BUILDING_FINISHED, buildingInstance);
    }

    public override bool ProcessTap()
    {
        // Outside the building state this returns false without calling base.
        if (buildingInstance.currentState != BuildingManager.Instance.buildingStates.buildingState.stateId.Value)
        {
            return false;
        }

        BuildingComponentAsset_Build buildAsset = asset as BuildingComponentAsset_Build;

        double utcTime = TimeManager.UtcTime;

        // Plays the still-building sound while unstarted, or before the start time plus the action
        // time.
        if (UtcStartTime < 0.5 || utcTime < UtcStartTime + droneClientAsset.actionTime)
        {
            AudioManager.Instance.OnEvent(buildAsset.GetStillBuildingEventId());
        }

        return base.ProcessTap();
    }

    public override bool IsDroneActionInProgress()
    {
        // Both checks are limited to the building state, so a finished building no longer counts
        // as having drone work.
        return buildingInstance.currentState == BuildingManager.Instance.buildingStates.buildingState.stateId.Value &&
            base.IsDroneActionInProgress();
    }

    public override bool IsDroneClientActive()
    {
        return buildingInstance.currentState == BuildingManager.Instance.buildingStates.buildingState.stateId.Value && base.IsDroneClientActive();
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
    }
    

    public override void OnCancelAction()
    {
        base.OnCancelAction();

        EventManager.TriggerEvent(EventManager.EventTypes.BUILDING_DESTROY, buildingInstance);

        // The refund is the action cost indexed by the building's instance count, and a coroutine
        // shows it as HUD items.
        List<ProductAmount> rewards = droneClientAsset.GetActionCost(buildingInstance.GetInstanceCount()).mainCosts;
        EventManager.TriggerEvent(EventManager.EventTypes.REFUND, rewards);
        StartCoroutine(DisplayHudItems(rewards));
    }
}
