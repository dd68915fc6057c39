using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the components whose work a drone from the drone building does: it finds the drone
/// action the component uses, requests a drone for it and releases the drone again. The timing of
/// the work belongs to the subclasses; this base has none and saves nothing.
/// </summary>
public class BuildingComponent_DroneAction : BuildingComponent
{
	public BuildingComponentAsset_DroneAction droneActionAsset { get { return asset as BuildingComponentAsset_DroneAction; } }

	/// <summary>
	/// Action type used when the asset names none.
	/// </summary>
	public virtual System.Type GetDefaultDroneActionType()
	{
		return null;
	}

	/// <summary>
	/// The drone building's action of the type the asset names (a drone client asset's action type
	/// first, then the asset's own action), else of the default type; without a drone building
	/// it is the asset's own action.
	/// </summary>
	public virtual DroneAction GetDroneAction()
	{
		System.Type actionType = null;
		BuildingComponentAsset_DroneClient clientAsset = asset as BuildingComponentAsset_DroneClient;
		if (clientAsset != null)
		{
			actionType = clientAsset.GetDroneActionType();
		}
		if (actionType == null && droneActionAsset != null && droneActionAsset.droneAction != null)
		{
			actionType = droneActionAsset.droneAction.GetType();
		}
		if (actionType == null)
		{
			actionType = GetDefaultDroneActionType();
		}

		if (actionType != null && BuildingManager.Instance != null && BuildingManager.Instance.droneBuilding != null)
		{
			DroneAction droneAction = BuildingManager.Instance.droneBuilding.GetAction(actionType);
			if (droneAction != null)
			{
				return droneAction;
			}
		}
		return droneActionAsset != null ? droneActionAsset.droneAction : null;
	}

	/// <summary>
	/// Starts the drone action; iParam is the instance index its cost is priced for. An action the
	/// player's level has not unlocked yet shows the level it needs instead.
	/// </summary>
	public virtual void OnStartDroneAction(int iParam)
	{
		DroneAction droneAction = GetDroneAction();
		if (droneAction == null)
		{
			Debug.LogError("no drone action for " + buildingInstance.name);
			return;
		}

		BuildingComponent_Drone droneBuilding = BuildingManager.Instance.droneBuilding;
		if (droneBuilding != null && droneBuilding.GetDroneActionIndex(droneAction) >= 0 && !droneBuilding.IsActionAvailable(droneAction))
		{
			MessageBox.MessageBoxData messageBoxData = new MessageBox.MessageBoxData();
			messageBoxData.messageParams.Add(droneBuilding.GetDroneActionLevelRequirement(droneAction).ToString());
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.ActionLocked, messageBoxData);
			return;
		}

		OnDroneActionValid(droneAction, iParam);
	}

	/// <summary>
	/// The action may run: a drone is requested, and the plate shows the building waiting in the
	/// drones' queue.
	/// </summary>
	public virtual void OnDroneActionValid(DroneAction droneAction, int iInstance)
	{
		DroneLogic.helper.AddBuildingRequest(buildingInstance, droneAction, GetDroneActionDuration(), GetComponentName());
		buildingInstance.model.ShowIcon(true);
	}

	/// <summary>
	/// Called when the drone sent for this component reaches the building: it is no longer queued.
	/// </summary>
	public virtual void OnDroneArrival(DroneLogic _drone)
	{
		buildingInstance.model.ShowIcon(false);
	}

	/// <summary>
	/// Called when the building leaves the drones' queue before the action is done.
	/// </summary>
	public virtual void OnCancelAction()
	{
		buildingInstance.model.ShowIcon(false);
		buildingInstance.model.SetBuildingQuePos(string.Empty);
	}

	/// <summary>
	/// True while a drone is requested for, or working on, this component.
	/// </summary>
	public virtual bool IsDroneActionInProgress()
	{
		return false;
	}

	/// <summary>
	/// Seconds the action takes.
	/// </summary>
	public virtual int GetActionTime()
	{
		return 0;
	}

	/// <summary>
	/// Seconds a drone stays busy with the action.
	/// </summary>
	public virtual int GetDroneActionDuration()
	{
		return GetActionTime();
	}

	/// <summary>
	/// UTC time the drone's work is done; 0 when there is no timed work.
	/// </summary>
	public virtual double GetReadyTime()
	{
		return 0.0d;
	}

	/// <summary>
	/// Sets the time the drone started, as the drone building works it out on load.
	/// </summary>
	public virtual void SetDroneActionStartTime(double ts)
	{
	}

	/// <summary>
	/// Sends back every drone working on this component of the building.
	/// </summary>
	protected void ReleaseDrone()
	{
		if (BuildingManager.Instance == null || BuildingManager.Instance.droneBuilding == null || DroneLogic.helper == null)
		{
			return;
		}

		BuildingComponent_Drone droneBuilding = BuildingManager.Instance.droneBuilding;
		List<DroneLogic> drones = new List<DroneLogic>();
		for (int i = 0; i < droneBuilding.GetDroneCount(); i++)
		{
			DroneLogic drone = droneBuilding.GetDrone(i);
			if (drone != null && drone.targetBuilding == buildingInstance && drone.droneActionComponentType == GetComponentName())
			{
				drones.Add(drone);
			}
		}
		foreach (DroneLogic drone in drones)
		{
			DroneLogic.helper.ReleaseDrone(drone);
		}
	}

	/// <summary>
	/// A building removed while its drone action runs leaves the drones' queue, which cancels the
	/// action.
	/// </summary>
	public override void OnRemove()
	{
		base.OnRemove();
		if (IsDroneActionInProgress())
		{
			EventManager.TriggerEvent(EventManager.EventTypes.BUILDING_REMOVE_DRONE_QUEUE, buildingInstance);
		}
	}
}
