using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drone action with a price, a duration and a reward: starting it charges the cost and requests
/// a drone; the drone starts the timer on arrival and is released when the time is up; a tap then
/// completes the action and gives the reward. The running action can be sped up.
/// </summary>
public class BuildingComponent_DroneClient : BuildingComponent_DroneAction, IBuildingComponent_SpeedUp
{
	/// <summary>
	/// 0 while no action runs, -1 while the drone is requested but has not arrived, otherwise the
	/// UTC time the drone started. Values between -0.5 and 0.5 count as "not started".
	/// </summary>
	[HideInInspector]
	public double UtcStartTime = 0.0d;

	/// <summary>
	/// Set once the drone's time is up and it was released, until the action is completed.
	/// </summary>
	private bool m_bDroneDone = false;

	public BuildingComponentAsset_DroneClient droneClientAsset { get { return asset as BuildingComponentAsset_DroneClient; } }

	public override string GetComponentName()
	{
		return "droneClient";
	}

	public override string SaveToString()
	{
		return UtcStartTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public override void LoadFromString(string strVal)
	{
		UtcStartTime = Util.ParseDouble(strVal);
		m_bDroneDone = false;
	}

	/// <summary>
	/// A building made by an upgrade or a repair shows the drone action that made it.
	/// </summary>
	public override DroneAction GetDroneAction()
	{
		if (buildingInstance.oldBuildingAsset != null && buildingInstance.fromDroneAction != null)
		{
			return buildingInstance.fromDroneAction;
		}
		return base.GetDroneAction();
	}

	/// <summary>
	/// Charges the action cost for iInstance and requests the drone; without a drone building the
	/// timer starts at once.
	/// </summary>
	public override void OnDroneActionValid(DroneAction droneAction, int iInstance)
	{
		// An action the drone already works on, or has finished, is not started again.
		if (m_bDroneDone || IsDroneClientActive())
		{
			return;
		}
		Cost cost = droneClientAsset.GetActionCost(iInstance);
		if (!StorageManager.Instance.CanAfford(cost))
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost.mainCosts));
			return;
		}
		StorageManager.Instance.DeductCost(cost);

		m_bDroneDone = false;
		if (BuildingManager.Instance.droneBuilding == null || DroneLogic.helper == null)
		{
			UtcStartTime = TimeManager.UtcTime;
			return;
		}
		UtcStartTime = -1.0d;
		base.OnDroneActionValid(droneAction, iInstance);
	}

	/// <summary>
	/// The first arrival starts the timer. A drone coming for an action that no longer needs it
	/// (sped up meanwhile) is sent back at once.
	/// </summary>
	public override void OnDroneArrival(DroneLogic _drone)
	{
		base.OnDroneArrival(_drone);
		if (UtcStartTime < -0.5)
		{
			UtcStartTime = TimeManager.UtcTime;
			m_bDroneDone = false;
			SaveBuilding();
		}
		else if (m_bDroneDone || UtcStartTime < 0.5)
		{
			ReleaseDrone();
		}
	}

	public override void OnCancelAction()
	{
		base.OnCancelAction();
		UtcStartTime = 0.0d;
		m_bDroneDone = false;
		buildingInstance.model.ShowProgressBar(false);
		if (LocalNotificationManager.Instance != null)
		{
			LocalNotificationManager.Instance.CancelDroneNotification(buildingInstance.id.ToString());
		}
	}

	public override int GetActionTime()
	{
		return droneClientAsset.actionTime;
	}

	public override double GetReadyTime()
	{
		return UtcStartTime + GetDroneActionDuration();
	}

	public override void SetDroneActionStartTime(double ts)
	{
		UtcStartTime = ts;
		m_bDroneDone = false;
	}

	/// <summary>
	/// True while the drone works on the action (its time may be up already).
	/// </summary>
	public virtual bool IsDroneClientActive()
	{
		return UtcStartTime > 0.5 && !m_bDroneDone;
	}

	public bool IsDroneClientDone()
	{
		return TimeManager.UtcTime >= GetReadyTime();
	}

	public override bool IsDroneActionInProgress()
	{
		return UtcStartTime < -0.5 || IsDroneClientActive();
	}

	/// <summary>
	/// Seconds left for the drone: the whole duration while it has not arrived, 0 with no action.
	/// </summary>
	public int GetBusyTime()
	{
		if (UtcStartTime < -0.5)
		{
			return GetDroneActionDuration();
		}
		if (UtcStartTime > 0.5 && !m_bDroneDone)
		{
			return Mathf.Max(0, Mathf.CeilToInt((float)(GetReadyTime() - TimeManager.UtcTime)));
		}
		return 0;
	}

	public ProductAsset GetSpeedUpCurrency()
	{
		return droneClientAsset.speedUpCurrency != null ? droneClientAsset.speedUpCurrency : GameplayManager.Instance.GetSpeedUpCurrency();
	}

	/// <summary>
	/// Price of finishing the drone's work now; null when no drone work is pending.
	/// </summary>
	public ProductAmount GetSpeedUpCost()
	{
		if (!IsDroneActionInProgress())
		{
			return null;
		}
		return GameplayManager.GetSpeedUpCost(GetSpeedUpCurrency(), GetBusyTime(), droneClientAsset.speedUpCostMultiplier);
	}

	/// <summary>
	/// Pays the speed-up price and moves the start back so the drone's time is up.
	/// </summary>
	public void OnSpeedUp()
	{
		ProductAmount cost = GetSpeedUpCost();
		if (cost == null)
		{
			return;
		}
		if (!StorageManager.Instance.CanAfford(cost))
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost, false));
			return;
		}
		StorageManager.Instance.DeductCost(cost);

		// A building still waiting in the queue leaves it; a drone that comes anyway is sent back.
		if (UtcStartTime < -0.5 && DroneLogic.helper != null)
		{
			DroneLogic.helper.RemoveBuildingFromQueue(buildingInstance);
			DroneLogic.helper.UpdateBuildingsQueue();
			buildingInstance.model.ShowIcon(false);
			buildingInstance.model.SetBuildingQuePos(string.Empty);
		}
		UtcStartTime = TimeManager.UtcTime - GetDroneActionDuration();
		if (LocalNotificationManager.Instance != null)
		{
			LocalNotificationManager.Instance.CancelDroneNotification(buildingInstance.id.ToString());
		}
		SaveBuilding();
	}

	/// <summary>
	/// The buttons of the drone client are its speed-up buttons.
	/// </summary>
	public override void SpecificFunction(int iParam, System.Type componentType)
	{
		OnSpeedUp();
	}

	public override void SetupCustomMenuButton(BuildingMenuButton button, System.Type componentType)
	{
		ProductAmount cost = GetSpeedUpCost();
		if (cost != null)
		{
			button.ChangeButtonPreset(BuildingMenuButton.PresetTypes.WithPrice, button.data, GetSpeedUpText);
			button.currency.SetSprite(cost.product.uiSprite);
			button.price.SetText(GetSpeedUpText());
		}
	}

	private string GetSpeedUpText()
	{
		ProductAmount cost = GetSpeedUpCost();
		return cost != null && cost.amount > 0 ? cost.amount.ToString() : "FREE";
	}

	/// <summary>
	/// Shows the drone's progress while it works.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (m_bDroneDone)
		{
			UpdateBuildingPlateSprite();
		}
		else if (IsDroneClientActive() && !IsDroneClientDone())
		{
			int duration = GetDroneActionDuration();
			buildingInstance.model.ShowProgressBar(true);
			buildingInstance.model.SetProgressBuildingMesh(duration > 0 ? (float)((TimeManager.UtcTime - UtcStartTime) / duration) : 1.0f);
			buildingInstance.model.SetProgressBarText(Util.DurationToString(GetBusyTime()));
		}
	}

	/// <summary>
	/// The drone's time is up: it is released and the building waits for a tap to complete.
	/// </summary>
	public void OnDroneClientDone()
	{
		m_bDroneDone = true;
		ReleaseDrone();
		buildingInstance.model.SetProgressBuildingMesh(1.0f);
		buildingInstance.model.ShowProgressBar(false);
		UpdateBuildingPlateSprite();
	}

	/// <summary>
	/// Refreshes, every update while the building waits to be completed, what its plate shows;
	/// nothing here.
	/// </summary>
	public virtual void UpdateBuildingPlateSprite()
	{
	}

	public void SetActivitySprite(Sprite sprite)
	{
		buildingInstance.model.ShowIcon(true);
		buildingInstance.model.SetIcon(buildingInstance.model.BuildingPlate.buildingPlateAsset.buildingQueueBkgSprite, sprite);
	}

	/// <summary>
	/// A tap on a building whose drone is done completes the action.
	/// </summary>
	public override bool ProcessTap()
	{
		if (m_bDroneDone)
		{
			OnCompleteAction();
			return true;
		}
		return base.ProcessTap();
	}

	public virtual void OnCompleteAction()
	{
		OnRewardAction();
		SaveBuilding();
	}

	/// <summary>
	/// Ends the action: its state is cleared, its reward stored and flown to the top bar.
	/// </summary>
	public void OnRewardAction()
	{
		UtcStartTime = 0.0d;
		m_bDroneDone = false;
		List<ProductAmount> rewards = droneClientAsset.GetActionReward(buildingInstance.GetInstanceCount());
		if (rewards.Count > 0)
		{
			StorageManager.Instance.Store(rewards);
			StartCoroutine(DisplayHudItems(rewards));
		}
	}
}
