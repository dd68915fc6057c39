using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A finished building breaks down after working for breakDownTime seconds and shows its broken
/// state until a drone repairs it in maintenanceDuration seconds; the repair gives the reward
/// products. A broken building can be repaired at once for the alternate costs, and a running
/// repair sped up in the speed-up currency.
/// </summary>
public class BuildingComponent_Maintenance : BuildingComponent_DroneAction, IBuildingComponent_SpeedUp
{
	public enum RepairState
	{
		WORKING,
		BROKEN,
		REPAIRING
	}

	public RepairState repairState = RepairState.WORKING;

	/// <summary>
	/// UTC time the building started working since it was built or last repaired; 0 until then.
	/// </summary>
	private double m_workStartTime = 0.0d;

	/// <summary>
	/// -1 while the repair drone is requested, otherwise the UTC time it started the repair.
	/// </summary>
	private double m_repairStartTime = 0.0d;

	BuildingComponentAsset_Maintenance maintenanceAsset { get { return asset as BuildingComponentAsset_Maintenance; } }

	public override string GetComponentName()
	{
		return "maintenance";
	}

	public override System.Type GetDefaultDroneActionType()
	{
		return typeof(DroneActionMaintenance);
	}

	public override string SaveToString()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
		return ((int)repairState).ToString() + "," + m_workStartTime.ToString(culture) + "," + m_repairStartTime.ToString(culture);
	}

	public override void LoadFromString(string strVal)
	{
		string[] split = strVal.Split(',');
		if (split.Length != 3)
		{
			return;
		}
		repairState = (RepairState)Util.ParseInt(split[0]);
		m_workStartTime = Util.ParseDouble(split[1]);
		m_repairStartTime = Util.ParseDouble(split[2]);
	}

	public override void AfterLoad()
	{
		base.AfterLoad();
		if (repairState == RepairState.BROKEN)
		{
			ShowBroken();
		}
	}

	public override void OnFinishBuilding()
	{
		base.OnFinishBuilding();
		repairState = RepairState.WORKING;
		m_workStartTime = TimeManager.UtcTime;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (IsPlacing || buildingInstance.IsBuilding())
		{
			return;
		}

		double utcTime = TimeManager.UtcTime;
		if (repairState == RepairState.WORKING)
		{
			if (m_workStartTime < 0.5)
			{
				m_workStartTime = utcTime;
				SaveBuilding();
			}
			else if (!IsSuspended && maintenanceAsset.breakDownTime > 0 && utcTime >= m_workStartTime + maintenanceAsset.breakDownTime)
			{
				BreakDown();
			}
		}
		else if (repairState == RepairState.REPAIRING && m_repairStartTime > 0.5)
		{
			if (utcTime >= GetReadyTime())
			{
				OnRepairDone();
			}
			else
			{
				buildingInstance.model.ShowProgressBar(true);
				buildingInstance.model.SetProgressBuildingMesh(GetDroneActionDuration() > 0 ? (float)((utcTime - m_repairStartTime) / GetDroneActionDuration()) : 1.0f);
				buildingInstance.model.SetProgressBarText(Util.DurationToString(Mathf.CeilToInt((float)(GetReadyTime() - utcTime))));
			}
		}
	}

	private void BreakDown()
	{
		repairState = RepairState.BROKEN;
		buildingInstance.SetState(maintenanceAsset.brokenState.Value, true);
		ShowBroken();
		SaveBuilding();
	}

	private void ShowBroken()
	{
		buildingInstance.model.ShowIcon(true);
		buildingInstance.model.SetIcon(buildingInstance.model.BuildingPlate.buildingPlateAsset.buildingQueueBkgSprite, maintenanceAsset.activitySprite);
	}

	/// <summary>
	/// The repair is done: the drone goes back, the building works again and the reward goes to
	/// the hangar's custom storage, where the drones window collects it.
	/// </summary>
	private void OnRepairDone()
	{
		ReleaseDrone();
		repairState = RepairState.WORKING;
		m_repairStartTime = 0.0d;
		m_workStartTime = TimeManager.UtcTime;
		buildingInstance.model.ShowProgressBar(false);
		buildingInstance.model.ShowIcon(false);
		buildingInstance.SetState(BuildingManager.Instance.buildingStates.normalState.stateId.Value, true);

		List<ProductAmount> rewards = ToProductAmounts(maintenanceAsset.RewardProducts);
		if (rewards.Count > 0)
		{
			EventManager.TriggerEvent(EventManager.EventTypes.BUILDING_REWARD_READY, rewards);
		}
		SaveBuilding();
	}

	private static List<ProductAmount> ToProductAmounts(List<ProductAmountF> products)
	{
		List<ProductAmount> result = new List<ProductAmount>();
		foreach (ProductAmountF product in products)
		{
			int amount = Mathf.RoundToInt(product.amount);
			if (amount > 0)
			{
				result.Add(new ProductAmount(product.product, amount));
			}
		}
		return result;
	}

	/// <summary>
	/// A tap on a broken building sends for the repair drone.
	/// </summary>
	public override bool ProcessTap()
	{
		if (repairState == RepairState.BROKEN && !IsPlacing)
		{
			OnStartDroneAction(0);
			return true;
		}
		return base.ProcessTap();
	}

	public override void OnDroneActionValid(DroneAction droneAction, int iInstance)
	{
		if (repairState != RepairState.BROKEN)
		{
			return;
		}
		repairState = RepairState.REPAIRING;
		if (BuildingManager.Instance.droneBuilding == null || DroneLogic.helper == null)
		{
			m_repairStartTime = TimeManager.UtcTime;
		}
		else
		{
			m_repairStartTime = -1.0d;
			base.OnDroneActionValid(droneAction, iInstance);
		}
		SaveBuilding();
	}

	public override void OnDroneArrival(DroneLogic _drone)
	{
		base.OnDroneArrival(_drone);
		if (repairState != RepairState.REPAIRING)
		{
			ReleaseDrone();
		}
		else if (m_repairStartTime < -0.5)
		{
			m_repairStartTime = TimeManager.UtcTime;
			SaveBuilding();
		}
	}

	/// <summary>
	/// A cancelled repair leaves the building broken.
	/// </summary>
	public override void OnCancelAction()
	{
		base.OnCancelAction();
		if (repairState == RepairState.REPAIRING)
		{
			repairState = RepairState.BROKEN;
			m_repairStartTime = 0.0d;
			buildingInstance.model.ShowProgressBar(false);
			ShowBroken();
		}
	}

	public override bool IsDroneActionInProgress()
	{
		return repairState == RepairState.REPAIRING;
	}

	public override int GetActionTime()
	{
		return maintenanceAsset.maintenanceDuration;
	}

	public override double GetReadyTime()
	{
		return m_repairStartTime + GetDroneActionDuration();
	}

	public override void SetDroneActionStartTime(double ts)
	{
		if (repairState == RepairState.REPAIRING)
		{
			m_repairStartTime = ts;
		}
	}

	/// <summary>
	/// Price of repairing now: the alternate costs while broken or waiting for the drone, else the
	/// time left in the speed-up currency; null while working.
	/// </summary>
	public List<ProductAmount> GetSpeedUpCost()
	{
		if (repairState == RepairState.BROKEN || (repairState == RepairState.REPAIRING && m_repairStartTime < 0.5))
		{
			return ToProductAmounts(maintenanceAsset.AlternateCosts);
		}
		if (repairState == RepairState.REPAIRING)
		{
			ProductAsset currency = maintenanceAsset.speedUpCurrency != null ? maintenanceAsset.speedUpCurrency : GameplayManager.Instance.GetSpeedUpCurrency();
			float seconds = Mathf.Max(0.0f, (float)(GetReadyTime() - TimeManager.UtcTime));
			return new List<ProductAmount>() { GameplayManager.GetSpeedUpCost(currency, seconds, 1.0f) };
		}
		return null;
	}

	public void OnSpeedUp()
	{
		List<ProductAmount> cost = GetSpeedUpCost();
		if (cost == null)
		{
			return;
		}
		if (!StorageManager.Instance.CanAfford(cost))
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost));
			return;
		}
		StorageManager.Instance.DeductCost(cost);

		// Waiting for the drone, the building leaves the queue; a drone that comes anyway goes back.
		if (repairState == RepairState.REPAIRING && m_repairStartTime < -0.5 && DroneLogic.helper != null)
		{
			DroneLogic.helper.RemoveBuildingFromQueue(buildingInstance);
			DroneLogic.helper.UpdateBuildingsQueue();
			buildingInstance.model.SetBuildingQuePos(string.Empty);
		}
		repairState = RepairState.REPAIRING;
		m_repairStartTime = TimeManager.UtcTime - GetDroneActionDuration();
		SaveBuilding();
	}

	/// <summary>
	/// The maintenance buttons show while the building is not working.
	/// </summary>
	public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
	{
		if (repairState != RepairState.WORKING)
		{
			base.AddMenuButtons(menuAsset, menu);
		}
	}

	/// <summary>
	/// A broken building's button sends for the drone, a repairing one's speeds the repair up.
	/// </summary>
	public override void SpecificFunction(int iParam, System.Type componentType)
	{
		if (repairState == RepairState.BROKEN)
		{
			OnStartDroneAction(0);
		}
		else if (repairState == RepairState.REPAIRING)
		{
			OnSpeedUp();
		}
	}
}
