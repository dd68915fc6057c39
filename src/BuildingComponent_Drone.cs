/*
 * Runs the drone hub building. Persistent state lives in droneComponentHelper: one target entry
 * per owned drone, one unlock record per drone action, pending building requests and a ts value.
 * That state is JSON-encoded by SaveToString and LoadFromString. DroneLogic objects are spawned
 * from a prefab, one for every possible slot. Loading creates the drones; AfterLoad then registers
 * this building with BuildingManager and calls UpdateRequests, which replays elapsed time by
 * resuming or freeing assigned drones, pairing queued requests with idle drones, and passing
 * leftovers to DroneLogic.helper. Purchases deduct cost through StorageManager and save the
 * building.
 */
using System.Collections.Generic;
using DorlaBex.Utils;
using UnityEngine;

public class BuildingComponent_Drone : BuildingComponent
{
	[HideInInspector]
	public IntEvent droneBuildingEvent_onDroneAquired = new IntEvent();
	[HideInInspector]
	public IntEvent droneBuildingEvent_onDroneReleased = new IntEvent();
	/// <summary>
	/// The serialized state. targets.Count is the number of owned drones.
	/// </summary>
	public BuildingComponent_Drone.Helper droneComponentHelper = new Helper();

	/// <summary>
	/// droneList[i] is the drone with id i and matches targets[i]. It holds GetMaxDrones entries,
	/// so it includes slots not yet bought.
	/// </summary>
	private List<DroneLogic> droneList = new List<DroneLogic>();
	/// <summary>
	/// While true, AddRequest ignores calls so the request list is not changed while UpdateRequests
	/// rebuilds it.
	/// </summary>
	private bool bIsUpdatingRequests;

	public BuildingComponentAsset_Drone droneAsset { get { return asset as BuildingComponentAsset_Drone; } }

	/// <summary>
	/// Discards the existing state. It creates startSlots empty targets and one ActionData per
	/// asset action in asset order, so ActionData.idx equals its list position, and readiness comes
	/// from the asset status. Saving happens only when a BuildingManager exists.
	/// </summary>
	void Init()
	{
		droneComponentHelper.targets.Clear();
		for (int i = 0; i < droneAsset.startSlots; i++)
		{
			droneComponentHelper.targets.Add(Helper.CreateDroneTargetDetails());
		}

		int maxActions = GetMaxActions();
		droneComponentHelper.actions.Clear();
		for (int i = 0; i < maxActions; i++)
		{
			var ad = new ActionData();
			ad.idx = i;
			ad.ts = 0;
			ad.ready = droneAsset.actionList[i].status == DroneActionStatusEnum.ready;
			droneComponentHelper.actions.Add(ad);
		}

		if (BuildingManager.Instance != null)
			SaveBuilding();
	}

	/// <summary>
	/// Only one request per building name is kept, and later duplicates are dropped. RequestData
	/// stamps the current time as ts and keeps actionDuration in its startTime field.
	/// </summary>
	public void AddRequest(BuildingInstance buildingInstance, double actionDuration, string componentType)
	{
		if (bIsUpdatingRequests)
			return;

		int idx = droneComponentHelper.requests.FindIndex(delegate (RequestData x) { return x.bId == buildingInstance.name; });
		if (idx >= 0)
			return;
		droneComponentHelper.requests.Add(new RequestData(buildingInstance.name, actionDuration, componentType));
		SaveBuilding();
	}


	/// <summary>
	/// Consumes the request for the drone's target building, if one exists. The tutorial arrival
	/// delegate runs once and is then cleared.
	/// </summary>
	public void OnDroneArrival(DroneLogic drone)
	{
		int idx = droneComponentHelper.requests.FindIndex(delegate (RequestData x) { return x.bId == drone.targetBuilding.name; });
		if (idx >= 0)
			droneComponentHelper.requests.RemoveAt(idx);
		SaveBuilding();
		if (TutorialManager.Instance != null && TutorialManager.Instance.droneArivalDelegate != null)
		{
			TutorialManager.Instance.droneArivalDelegate.Invoke();
			TutorialManager.Instance.droneArivalDelegate = null;
		}
	}

	/// <summary>
	/// With a GameplayManager but no BuildingManager, Init runs first, so default state is what
	/// gets written. The JSON is wrapped with Util.EncodeJson, which LoadFromString reverses with
	/// DecodeJson.
	/// </summary>
	public override string SaveToString()
	{
		if (GameplayManager.Instance != null && BuildingManager.Instance == null)
			Init();
		string strVal = JsonUtility.ToJson(droneComponentHelper);
		return Util.EncodeJson(strVal);
	}

	/// <summary>
	/// Appends without clearing. Each drone starts inactive, with its id set to its index.
	/// </summary>
	public void CreateDrones()
	{
		var maxDrones = GetMaxDrones();
		for (int i = 0; i < maxDrones; i++)
		{
			var fsm = Instantiate(droneAsset.dronePrefab);
			fsm.gameObject.SetActive(false);
			fsm.id = i;
			droneList.Add(fsm);
		}
	}

	/// <summary>
	/// If the loaded state has fewer targets than startSlots, Init replaces all of it, including
	/// the action data and requests.
	/// </summary>
	public override void LoadFromString(string strVal)
	{
		JsonUtility.FromJsonOverwrite(Util.DecodeJson(strVal), droneComponentHelper);
		if (GameplayManager.Instance != null)
		{
			if (BuildingManager.Instance != null)
				CreateDrones();
			if (droneComponentHelper.targets.Count < droneAsset.startSlots)
				Init();
		}
	}

	/// <summary>
	/// Replays drone work in three passes. First, each owned drone with a target is either resumed,
	/// if its action is still running, or freed. Second, queued requests are handed in FIFO order
	/// to idle drones, earliest-free first, in simulated time. Third, the remaining requests go to
	/// DroneLogic.helper. It requires droneList to have at least targets.Count entries, so
	/// CreateDrones must have run.
	/// </summary>
	public void UpdateRequests()
	{
		bIsUpdatingRequests = true;
		var prevBuildings = droneComponentHelper.targets.Count;
		for (int j = 0; j < prevBuildings; j++)
		{
			if (string.IsNullOrEmpty(droneComponentHelper.targets[j].targetStr))
			{
				// An idle drone takes helper.ts as the time it became free.
				droneList[j].lastAvailableTime = droneComponentHelper.ts;
				continue;
			}

			// If the target building no longer exists, the slot is reset to empty and the drone is
			// treated as idle.
			var building = BuildingManager.Instance.GetBuilding(delegate (BuildingInstance x) { return x.name == droneComponentHelper.targets[j].targetStr; });
			if (building == null)
			{
				Debug.LogError("building " + droneComponentHelper.targets[j].ToString() + " not found on map");
				droneComponentHelper.targets[j] = Helper.CreateDroneTargetDetails();
				droneList[j].lastAvailableTime = droneComponentHelper.ts;
				continue;
			}

			var droneActComponents = building.GetComponents<BuildingComponent_DroneAction>();

			// If a queued request belongs to this same building, it is consumed here, and its
			// timestamp becomes the drone's last available time.
			int k = 0;
			for (; k < droneComponentHelper.requests.Count; k++)
			{
				if (droneComponentHelper.requests[k].bId == droneComponentHelper.targets[j].targetStr)
				{
					droneList[j].lastAvailableTime = droneComponentHelper.requests[k].ts;
					droneComponentHelper.requests.RemoveAt(k);
					break;
				}
			}

			BuildingComponent_DroneAction droneAct = null;
			// The component is matched by name. If several match, the last one wins.
			for (int i = 0; i < droneActComponents.Length; i++)
			{
				if (droneActComponents[i].GetComponentName().Equals(droneComponentHelper.targets[j].componentType))
					droneAct = droneActComponents[i];
			}


			if (droneAct == null)
				// building of type Debris is marked as drone client, but there is no component that can drive the drones
				continue;

			var targetBuilding = droneAct.buildingInstance;
			var droneActionData = droneAct.GetDroneAction();
			var droneActCompName = droneAct.GetComponentName();
			// Only a positive time moves the action's start time to when the drone became
			// available.
			if (droneList[j].lastAvailableTime > 0)
			{
				droneAct.SetDroneActionStartTime(droneList[j].lastAvailableTime);
			}

			// A finished action frees the drone; an unfinished one is resumed on its building.
			if (droneAct.GetReadyTime() < TimeManager.UtcTime)
			{
				droneComponentHelper.targets[j].targetStr = string.Empty;
				droneList[j].lastAvailableTime = droneComponentHelper.ts;
			}
			else
			{
				droneList[j].ResumeAction(targetBuilding, droneActionData, droneActCompName);
			}
		}
		// Only drones left idle by the first pass can take queued requests.
		if (droneComponentHelper.requests.Count > 0)
		{
			var lastAvailableDrones = new List<DroneLogic>();
			//create a list of drones that have no targets
			for (int i = 0; i < prevBuildings; i++)
				if (string.IsNullOrEmpty(droneComponentHelper.targets[i].targetStr))
					lastAvailableDrones.Add(droneList[i]);

			while (lastAvailableDrones.Count > 0 && droneComponentHelper.requests.Count > 0)
			{
				// Re-sorted on every loop because drones that finish in simulated time are added
				// back at the end.
				lastAvailableDrones.Sort(delegate (DroneLogic x, DroneLogic y) { return x.lastAvailableTime.CompareTo(y.lastAvailableTime); });

				var building = BuildingManager.Instance.GetBuilding(delegate (BuildingInstance x) { return x.name == droneComponentHelper.requests[0].bId; });
				// Requests for missing buildings, or for buildings without the named component,
				// are dropped without using a drone.
				if (!building)
				{
					droneComponentHelper.requests.RemoveAt(0);
					continue;
				}
				var droneActComponents = building.GetComponents<BuildingComponent_DroneAction>();

				BuildingComponent_DroneAction droneAct = null;
				for (int i = 0; i < droneActComponents.Length; i++)
				{
					if (droneActComponents[i].GetComponentName().Equals(droneComponentHelper.requests[0].componentType))
						droneAct = droneActComponents[i];
				}

				if (droneAct == null)
				{
					droneComponentHelper.requests.RemoveAt(0);
					continue;
				}
				var targetBuilding = droneAct.buildingInstance;
				var droneActionData = droneAct.GetDroneAction();
				var droneActCompName = droneAct.GetComponentName();
				DroneLogic drone = null;
				drone = lastAvailableDrones[0];
				lastAvailableDrones.RemoveAt(0);


				// The start is the later of the request time and the drone's free time. Example:
				// drone free at 100, request at 90, duration 60 gives start 100 and ready at 160.
				// If the current time is 200, the drone returns to the pool with free time 160 and
				// takes the next request.
				double timeToStart = droneComponentHelper.requests[0].ts > drone.lastAvailableTime ? droneComponentHelper.requests[0].ts : drone.lastAvailableTime;
				droneComponentHelper.requests.RemoveAt(0);
				int actionDuration = droneAct.GetDroneActionDuration();
				double readyTime = timeToStart + actionDuration;
				droneAct.SetDroneActionStartTime(timeToStart);
				if (readyTime > TimeManager.UtcTime)
				{
					drone.ResumeAction(targetBuilding, droneActionData, droneActCompName);
				}
				else
				{
					drone.lastAvailableTime = readyTime;
					lastAvailableDrones.Add(drone);
				}
			}
		}
		// The remaining requests are forwarded whenever their building and component exist. Here
		// the first matching component is used.
		foreach (var reqData in droneComponentHelper.requests)
		{
			var building = BuildingManager.Instance.GetBuilding(delegate(BuildingInstance x) { return x.name == reqData.bId; });
			if (building == null)
				continue;
			var droneActComponents = building.GetComponents<BuildingComponent_DroneAction>();

			BuildingComponent_DroneAction droneAct = null;
			for (int i = 0; i < droneActComponents.Length; i++)
			{
				if (droneActComponents[i].GetComponentName().Equals(reqData.componentType))
				{
					droneAct = droneActComponents[i];
					break;
				}
			}
			if (droneAct == null)
				continue;
			DroneLogic.helper.AddBuildingRequest(building, droneAct.GetDroneAction(), droneAct.GetDroneActionDuration(), droneAct.GetComponentName());
		}
		bIsUpdatingRequests = false;
	}

	#region BuildingComponent_Drone

	#region Drone
	public override string GetComponentName()
	{
		return "drone";
	}

	/// <summary>
	/// The price depends on the current drone count. On success, a new empty target is added, the
	/// building is saved, and the drone at the new index is handed to DroneLogic.helper. NWPDDNA is
	/// told only when an instance exists.
	/// </summary>
	public void OnBuyDrone()
	{
		var cost = GetDroneCost();
		if (StorageManager.Instance.CanAfford(cost))
		{
			StorageManager.Instance.DeductCost(cost);
			droneComponentHelper.targets.Add(Helper.CreateDroneTargetDetails());
			buildingInstance.Save();
			DroneLogic.helper.OnBuyDrone(droneList[droneComponentHelper.targets.Count - 1]);
			Statistics.OnSpecificEvent(Statistics.EventOpType.droneBuy);

			if (NWPDDNA.Instance)
			{
				NWPDDNA.Instance.SendBuyDroneEvent(droneComponentHelper.targets.Count - 1, droneAsset.ddnaProductCategory, droneAsset.ddnaProductType, cost);
			}
		}
		else
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost.mainCosts), null, null, null, 0);
		}
	}

	/// <summary>
	/// Uses the position in helper actions as an index into the asset's actionList. These agree
	/// when actions were built in asset order by Init.
	/// </summary>
	internal int GetDroneActionLevelRequirement(DroneAction droneAction)
	{
		int idx = GetDroneActionIndex(droneAction);
		var level = droneAsset.actionList[idx].parkLevel;
		return level;
	}

	/// <summary>
	/// The data looked up with targets.Count is the data for the next drone to buy.
	/// </summary>
	public Cost GetDroneCost()
	{
		var data = droneAsset.GetDroneData(droneComponentHelper.targets.Count);
		return data.cost;
	}

	public DroneAction GetActionData(int idx)
	{
		return droneAsset.actionList[idx];
	}


	/// <summary>
	/// Registers itself with BuildingManager before UpdateRequests, then refreshes the drone
	/// displays and raises DRONE_BUILDING_COLLECTED.
	/// </summary>
	public override void AfterLoad()
	{
		BuildingManager.Instance.droneBuilding = this;
		UpdateRequests();
		DroneLogic.helper.UpdateBulbs();
		DroneLogic.helper.InitDroneLists();
		// rebuild all hud items to represent dron levels
		EventManager.TriggerEvent(EventManager.EventTypes.DRONE_BUILDING_COLLECTED);
	}

	public int GetMaxDrones()
	{
		return droneAsset.startSlots + droneAsset.expansionSlots.Count;
	}

	public int GetMaxActions()
	{
		return droneAsset.actionList.Count;
	}

	public override bool ProcessTap()
	{
		WindowManager.Instance.OpenWindow(droneAsset.dronesWindowId.Value);

		return true;
	}

	/// <summary>
	/// Owned indices (below targets.Count) are available or busy. The next index is buyable once
	/// the player reaches its expansion slot level. Higher indices are locked. Example: with
	/// startSlots 2 and 3 owned, index 3 checks expansionSlots[1], and index 4 is locked.
	/// </summary>
	public DroneStatusEnum GetDroneStatus(int idx)
	{
		if (idx > droneComponentHelper.targets.Count)
		{
			return DroneStatusEnum.locked;
		}
		if (idx == droneComponentHelper.targets.Count)
		{
			var idxIn = idx - droneAsset.startSlots;
			if (idxIn < 0)
			{
				return DroneStatusEnum.locked;
			}
			var level = GameplayManager.Instance.player.CurrentLevel;
			var expLevel = droneAsset.expansionSlots[idxIn].level;
			return level >= expLevel ? DroneStatusEnum.buyable : DroneStatusEnum.locked;
		}

		return string.IsNullOrEmpty(droneComponentHelper.targets[idx].targetStr) ? DroneStatusEnum.available : DroneStatusEnum.busy;
	}

	public void SetDroneTarget(DroneLogic drone)
	{
		droneComponentHelper.targets[drone.id] = Helper.CreateDroneTargetDetails(drone.targetBuilding == null ? string.Empty : drone.targetBuilding.name, drone.droneActionComponentType);
		SaveBuilding();
	}
	#endregion DRONE

	#region Drone actions

	/// <summary>
	/// Checked in this order: ready flag, timer elapsed, timer running, player level. A timer that
	/// has elapsed sets ready here without saving. Example: ts 1000 with unlockTime 300 is pending
	/// at 1200 and ready at 1300.
	/// </summary>
	public DroneActionStatusEnum GetDroneActionStatus(int idx)
	{
		if (droneComponentHelper.actions[idx].ready)
			return DroneActionStatusEnum.ready;
		if (droneComponentHelper.actions[idx].ts > 0 && droneComponentHelper.actions[idx].ts + droneAsset.actionList[droneComponentHelper.actions[idx].idx].unlockTime <= TimeManager.UtcTime)
		{
			droneComponentHelper.actions[idx].ready = true;
			return DroneActionStatusEnum.ready;
		}
		if (droneComponentHelper.actions[idx].ts > 0)
			return DroneActionStatusEnum.pending;
		var level = GameplayManager.Instance.player.CurrentLevel;
		return level >= droneAsset.actionList[droneComponentHelper.actions[idx].idx].parkLevel ? DroneActionStatusEnum.buyable : DroneActionStatusEnum.locked;
	}

	/// <summary>
	/// Acts only on actions not yet bought. The purchase time is recorded in ts, and an unlockTime
	/// of 0 makes the action ready at once. The building is saved in every case, even after a
	/// refusal.
	/// </summary>
	public void OnBuyAction(int idx)
	{
		if (droneComponentHelper.actions[idx].ts <= 0 && !droneComponentHelper.actions[idx].ready)
		{
			if (StorageManager.Instance.CanAfford(droneAsset.actionList[idx].cost))
			{
				StorageManager.Instance.DeductCost(droneAsset.actionList[idx].cost);
				droneComponentHelper.actions[idx].ts = TimeManager.UtcTime;
				if (droneAsset.actionList[idx].unlockTime == 0)
				{
					droneComponentHelper.actions[idx].ready = true;

					if (NWPDDNA.Instance)
					{
						NWPDDNA.Instance.SendBuyDroneActionEvent(droneAsset.actionList[idx], droneAsset.actionList[idx].cost);
					}
				}
				else
				{
					if (NWPDDNA.Instance)
					{
						NWPDDNA.Instance.SendStartBuyDroneActionEvent(droneAsset.actionList[idx], droneAsset.actionList[idx].cost);
					}
				}
				Statistics.OnSpecificEvent(Statistics.EventOpType.droneUpgraded);
			}
			else
			{
				WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(droneAsset.actionList[idx].cost.mainCosts), null, null, null, 0);
			}
		}
		buildingInstance.Save();
	}

	/// <summary>
	/// Only an action whose timer is still running can be sped up. Remaining time is ts +
	/// unlockTime minus now; for example, ts 1000, unlock 300 at 1100 leaves 200 seconds to price.
	/// </summary>
	public void OnSpeedUpAction(int idx)
	{
		var da = droneAsset.actionList[droneComponentHelper.actions[idx].idx];
		if (droneComponentHelper.actions[idx].ts + da.unlockTime > TimeManager.UtcTime)
		{
			var remainingTime = (float)(droneComponentHelper.actions[idx].ts + da.unlockTime - TimeManager.UtcTime);
			var cost = GameplayManager.GetSpeedUpCost(da.speedUpCurrency, remainingTime, da.speedUpMultiplier);

			if (StorageManager.Instance.CanAfford(cost))
			{
				if (NWPDDNA.Instance)
				{
					NWPDDNA.Instance.SendSpeedUpBuyDroneActionEvent(droneAsset.actionList[idx], cost);
				}
				StorageManager.Instance.DeductCost(cost);
				// Moves ts back by the whole unlock time so that later status checks also see the
				// timer as elapsed.
				droneComponentHelper.actions[idx].ts -= da.unlockTime;
				droneComponentHelper.actions[idx].ready = true;
			}
			else
			{
				WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost), null, null, null, 0);
			}
		}

		buildingInstance.Save();
	}

	#endregion DRONE_ACTIONS

	/// <summary>
	/// Returns null for any index outside droneList.
	/// </summary>
	public DroneLogic GetDrone(int idx)
	{
		return idx < 0 || idx >= droneList.Count ? null : droneList[idx];
	}

	public int GetDroneCount()
	{
		return droneList.Count;
	}

	/// <summary>
	/// Counts owned drones, whether idle or busy.
	/// </summary>
	public int GetAvailableDronesCount()
	{
		return droneComponentHelper.targets.Count;
	}

	public DroneAction GetAction(System.Type actionType)
	{
		// Matches on the exact runtime type and returns the first match, or null.
		return droneAsset.actionList.Find(delegate (DroneAction x) { return x.GetType() == actionType; });
	}

	public bool IsActionAvailable(DroneAction droneAction)
	{
		// Reads the level requirement through BuildingManager's registered drone building, not
		// through this instance.
		return GameplayManager.Instance.player.CurrentLevel >= BuildingManager.Instance.droneBuilding.GetDroneActionLevelRequirement(droneAction);
	}

	/// <summary>
	/// Two lookups: first the asset position by action name, then the helper action whose idx
	/// equals it. Returns -1 when either lookup fails.
	/// </summary>
	public int GetDroneActionIndex(DroneAction droneAction)
	{
		var idx = droneAsset.actionList.FindIndex(delegate (DroneAction x) { return x.name == droneAction.name; });
		idx = droneComponentHelper.actions.FindIndex(delegate (ActionData x) { return x.idx == idx; });
		return idx;
	}

	/// <summary>
	/// Start slots need level 0; later slots use their expansion entry.
	/// </summary>
	public int GetDroneUnlockLevel(int idx)
	{
		if (idx < droneAsset.startSlots)
			return 0;
		return droneAsset.expansionSlots[idx - droneAsset.startSlots].level;
	}

	/// <summary>
	/// Returns 0 for an idle drone or a missing building. Otherwise it asks the target's
	/// DroneClient component.
	/// </summary>
	public int GetBusyTime(int idx)
	{
		if (string.IsNullOrEmpty(droneComponentHelper.targets[idx].targetStr))
			return 0;

		var building = BuildingManager.Instance.GetBuilding(delegate (BuildingInstance x) { return x.name == droneComponentHelper.targets[idx].targetStr; });
		if (building == null)
			return 0;

		var droneClientComponent = building.GetComponent<BuildingComponent_DroneClient>();
		return droneClientComponent.GetBusyTime();
	}

	/// <summary>
	/// Returns null only when the building is missing. When the client has no speed-up cost, it
	/// returns a zero amount in the client's speed-up currency.
	/// </summary>
	public ProductAmount GetBusySpeedUpCost(int idx)
	{
		var building = BuildingManager.Instance.GetBuilding(delegate (BuildingInstance x) { return x.name == droneComponentHelper.targets[idx].targetStr; });
		if (building == null)
			return null;

		var droneClientComponent = building.GetComponent<BuildingComponent_DroneClient>();
		var speedUpCost = droneClientComponent.GetSpeedUpCost();
		if (speedUpCost == null)
			speedUpCost = new ProductAmount(droneClientComponent.GetSpeedUpCurrency(), 0);
		return speedUpCost;
	}

	public void OnSpeedUp(int idx)
	{
		var building = BuildingManager.Instance.GetBuilding(delegate (BuildingInstance x) { return x.name == droneComponentHelper.targets[idx].targetStr; });
		if (building == null)
			return;

		var speedUp = building.GetComponent<IBuildingComponent_SpeedUp>();
		speedUp.OnSpeedUp();
	}

	/// <summary>
	/// Runs a single MoveToBuilding step as a coroutine on this component.
	/// </summary>
	public void GoToBuilding(int droneIdx)
	{
		var building = BuildingManager.Instance.GetBuilding(delegate (BuildingInstance x) { return x.name == droneComponentHelper.targets[droneIdx].targetStr; });
		if (building == null)
			return;

		var goToActions = new GoToActions();
		var actionList = new List<GoToActions.ActionData>();
		actionList.Add(new GoToActions.ActionData() { actionType = GoToActions.GoToActionType.MoveToBuilding, heroTargets = null, targetBuilding = building, targetBuildings = new List<BuildingAsset>(), useClosest = false });
		StartCoroutine(goToActions.ExecuteAction(actionList));
	}
	#endregion

	#region Cheats
	/// <summary>
	/// Adds every remaining slot, saving and notifying DroneLogic.helper for each, then refreshes
	/// the bulbs once if any slot was added.
	/// </summary>
	public void ForceUnlockDrones()
	{
		var maxDrones = GetMaxDrones();
		var prevDrone = droneComponentHelper.targets.Count;
		for (int i = prevDrone; i < maxDrones; i++)
		{
			droneComponentHelper.targets.Add(Helper.CreateDroneTargetDetails());
			buildingInstance.Save();
			DroneLogic.helper.OnBuyDrone(droneList[droneComponentHelper.targets.Count - 1]);
		}
		if (prevDrone < maxDrones)
			DroneLogic.helper.UpdateBulbs();
	}

	/// <summary>
	/// Marks every action not yet bought as bought now and ready, and saves only if anything
	/// changed.
	/// </summary>
	public void ForceUnlockDroneActions()
	{
		var notify = false;
		foreach (var da in droneComponentHelper.actions)
		{
			if (da.ts <= 0 && !da.ready)
			{
				notify = true;
				da.ts = TimeManager.UtcTime;
				da.ready = true;
			}
		}
		if (notify)
			buildingInstance.Save();
	}
	#endregion

	#region Helpers
	/// <summary>
	/// idx indexes the asset actionList; a ts of 0 or less means the action is not bought.
	/// </summary>
	[System.Serializable]
	public class ActionData
	{
		public int idx;
		public double ts;
		public bool ready; //I added these so we can skip timers
	}

	/// <summary>
	/// ts is the creation time and is later used as the earliest start for the action.
	/// </summary>
	[System.Serializable()]
	public class RequestData
	{
		public string componentType;
		public string bId;
		public double ts, startTime;
		public RequestData(string id, double _startTime, string _componentType)
		{
			componentType = _componentType;
			bId = id;
			ts = TimeManager.UtcTime;
			startTime = _startTime;
		}

		//казаш на ниже тва ми е за да изпадам log инфо при обмяна на данни
		public override string ToString()
		{
			string resultLog = string.Empty;
			resultLog = bId + ", " + ts + ", " + startTime + ", " + componentType + "\n";
			return resultLog;
		}
	}

	/// <summary>
	/// Root object for JsonUtility. Its ts is the fallback free time for idle drones in
	/// UpdateRequests.
	/// </summary>
	[System.Serializable]
	public class Helper
	{
		public double ts;
		public List<ActionData> actions = new List<ActionData>();

		public List<DroneTargetDetails> targets = new List<DroneTargetDetails>();

		/// <summary>
		/// An empty targetStr marks an idle drone. componentType names the component on the target
		/// that drives the action.
		/// </summary>
		[System.Serializable]
		public class DroneTargetDetails
		{
			public string targetStr = string.Empty;
			public string componentType = string.Empty;
			public DroneTargetDetails(string _targetStr, string _componentType)
			{
				targetStr = _targetStr;
				componentType = _componentType;
			}

			public override string ToString()
			{
				string resultLog = string.Empty;
				resultLog = targetStr + " - " + componentType + " | ";
				return resultLog;
			}
		}

		public List<RequestData> requests = new List<RequestData>();

		public static DroneTargetDetails CreateDroneTargetDetails(string _targetStr, string _componentType)
		{
			return new DroneTargetDetails(_targetStr, _componentType);
		}

		public static DroneTargetDetails CreateDroneTargetDetails()
		{
			return new DroneTargetDetails(string.Empty, string.Empty);
		}

		/// <summary>
		/// Builds a one-line dump of targets and requests for logging.
		/// </summary>
		public override string ToString()
		{
			string resultSt = string.Empty;
			resultSt += "targets: ";
			for (int i = 0; i < targets.Count; i++)
			{
				resultSt += targets[i].ToString();
			}

			resultSt += "requests: ";
			for (int i = 0; i < requests.Count; i++)
			{
				resultSt += requests[i].ToString();
			}
			return resultSt;
		}
	}
	#endregion
}
