/*
 * Coordinates a fleet of drones that serve building requests from a single launch platform with
 * doors. Requests are appended to buildingRequests and served first in, first out. Each drone sits
 * in one of four lists: idle inside the platform, busy on a building, available in the field after
 * a task, or docking after arriving back. ProcessBuildingRequests dispatches at most one drone per
 * call. The platform passes one drone at a time: OpenDoors marks it busy, the door callbacks
 * release the launched drone or admit the next docking one, and OnDoorsClosed frees the platform
 * and retries requests. Queued buildings show their 1-based queue position, and status bulbs
 * mirror each drone's stored status.
 */
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;

public class DronesBuildingHelper : MonoBehaviour
{
    [System.Serializable]
    public class Bulb
    {
        public GameObject gameObj;
        /// <summary>
        /// The drone status for which this bulb is lit; SetStatus shows the bulb only while its
        /// set's requested status equals this value.
        /// </summary>
        public BulbStatusEnum status;
    }

    [System.Serializable]
    public class BulbSet
    {
        public List<Bulb> bulbList;

        /// <summary>
        /// Activates each bulb whose configured status equals the requested one and deactivates the
        /// rest, so a set may light several bulbs or none.
        /// </summary>
        public void SetStatus(BulbStatusEnum status)
        {
            foreach (Bulb bulb in bulbList)
            {
                bulb.gameObj.SetActive(bulb.status == status);
            }
        }
    }

    [System.Serializable]
    public class ArrivalPoint {
        public Transform point;
        public DroneLogic currentDrone;
    }

    public enum BulbStatusEnum
    {
        off = 0,
        red = 1,
        yellow = 2,
        green = 3
    }

    public List<BulbSet> bulbs;
    public UnityEvent openDoorsEvent;
    public UnityEvent closeDoorsEvent;
    /// <summary>
    /// Drones parked inside the platform; launching one needs the doors, so these are dispatched
    /// only while the platform is free.
    /// </summary>
    private List<DroneLogic> idleDrones = new List<DroneLogic>();
    /// <summary>
    /// Drones assigned to a building; GetBusyDrone searches them by building name.
    /// </summary>
    private List<DroneLogic> busyDrones = new List<DroneLogic>();
    /// <summary>
    /// Drones that finished a task and are still out, so they can take a new request without
    /// docking first.
    /// </summary>
    private List<DroneLogic> availableDrones = new List<DroneLogic>();
    /// <summary>
    /// Drones that reported arrival and wait for the doors; OnDoorsOpened takes them from the
    /// front, ProcessBuildingRequests from the back.
    /// </summary>
    private List<DroneLogic> dockingDrones = new List<DroneLogic>();
    /// <summary>
    /// A building's position in this list, plus one, is the queue number shown on it.
    /// </summary>
    private List<BuildingInstance> queuedBuildings = new List<BuildingInstance>();
    public DroneLogic currentDrone;
    public Transform dronePlaceholder;
    public Transform departurePoint;
    public List<ArrivalPoint> arrivalPoints;
    /// <summary>
    /// True from OpenDoors until OnDoorsClosed, so only one drone passes the doors at a time.
    /// </summary>
    private bool m_bPlatformBusy = false;
    /// <summary>
    /// Pending requests, always served from index 0 by DispatchDrone.
    /// </summary>
    private List<BuildingRequest> buildingRequests = new List<BuildingRequest>();

    public class BuildingRequest
    {
        public BuildingInstance building;
        public string componentType;
        public DroneAction action;
    }

    /// <summary>
    /// Excludes busy drones; a docking drone still counts because ProcessBuildingRequests can
    /// reassign it before it enters.
    /// </summary>
    public int GetUsableDronesNumber () {
        return idleDrones.Count + availableDrones.Count + dockingDrones.Count;
    }

    /// <summary>
    /// Indices outside the bulb list are ignored, so a drone without a bulb set changes nothing.
    /// </summary>
    public void SetBulbStatus(int idx, BulbStatusEnum status)
    {
        if (idx >= 0 && idx < bulbs.Count)
        {
            bulbs[idx].SetStatus(status);
        }
    }

    /// <summary>
    /// Drones whose stored status is available go into the idle list; the list is appended to
    /// without being cleared first.
    /// </summary>
    public void InitDroneLists()
    {
        int droneCount = BuildingManager.Instance.droneBuilding.GetDroneCount();
        for (int i = 0; i < droneCount; i++)
        {
            if (BuildingManager.Instance.droneBuilding.GetDroneStatus(i) == DroneStatusEnum.available)
            {
                idleDrones.Add(BuildingManager.Instance.droneBuilding.GetDrone(i));
            }
        }
    }

    /// <summary>
    /// Parents the drone to the placeholder at zero offset and rotation, lights its bulb, activates
    /// it and opens the doors; OnDoorsOpened then detaches it and advances its state. An id with no
    /// drone returns before touching the doors.
    /// </summary>
    public void LaunchDrone(int id)
    {
        DroneLogic drone = BuildingManager.Instance.droneBuilding.GetDrone(id);
        if (drone == null)
        {
            return;
        }
        drone.id = id;
        drone.transform.parent = dronePlaceholder;
        drone.transform.localPosition = Vector3.zero;
        drone.transform.localRotation = Quaternion.identity;
        BuildingManager.Instance.droneBuilding.SetDroneTarget(drone);
        UpdateDroneBulb(drone.id);
        currentDrone = drone;
        currentDrone.gameObject.SetActive(true);
        OpenDoors();
    }

    public void OpenDoors()
    {
        openDoorsEvent.Invoke();
        m_bPlatformBusy = true;
    }

    /// <summary>
    /// Doors-open callback: detaches the launched drone and advances its state, then admits the
    /// first docking drone, which stays the current drone until the doors close; with no docking
    /// drone the doors close at once.
    /// </summary>
    public void OnDoorsOpened()
    {
        if (currentDrone != null)
        {
            currentDrone.transform.parent = null;
            currentDrone.currentState.Advance(currentDrone);
            currentDrone = null;
        }
        if (dockingDrones.Count > 0)
        {
            DroneLogic drone = dockingDrones[0];
            dockingDrones.RemoveAt(0);
            drone.Advance();
            currentDrone = drone;
        }
        else
        {
            CloseDoors();
        }
    }

    /// <summary>
    /// A docking drone admitted by OnDoorsOpened is parented back under the placeholder held by
    /// DroneLogic.helper as the doors start closing.
    /// </summary>
    public void CloseDoors()
    {
        closeDoorsEvent.Invoke();
        if (currentDrone != null)
        {
            currentDrone.transform.SetParent(DroneLogic.helper.dronePlaceholder);
        }
    }

    /// <summary>
    /// Doors-closed callback: frees the platform, parks the drone that came in as idle and hidden,
    /// then retries requests. That retry may launch an idle drone and mark the platform busy again,
    /// which is why the doors reopen for waiting docking drones only when it did not.
    /// </summary>
    public void OnDoorsClosed()
    {
        m_bPlatformBusy = false;
        if (currentDrone != null)
        {
            UpdateDroneBulb(currentDrone.id);
            idleDrones.Add(currentDrone);
            currentDrone.gameObject.SetActive(false);
            currentDrone = null;
        }
        ProcessBuildingRequests();
        if (dockingDrones.Count > 0 && !m_bPlatformBusy)
        {
            OpenDoors();
        }
    }

    /// <summary>
    /// Maps the stored status of drone iDrone to its bulb: available yellow, busy red, idle green,
    /// locked off; any other status leaves the bulb as it was. The drone index doubles as the bulb
    /// set index.
    /// </summary>
    public void UpdateDroneBulb(int iDrone)
    {
        DroneLogic drone = BuildingManager.Instance.droneBuilding.GetDrone(iDrone);
        switch (BuildingManager.Instance.droneBuilding.GetDroneStatus(iDrone)) {
            case DroneStatusEnum.available:
                {
                    SetBulbStatus(iDrone, BulbStatusEnum.yellow);
                    break;
                }
            case DroneStatusEnum.busy:
                {
                    SetBulbStatus(iDrone, BulbStatusEnum.red);
                    break;
                }
            case DroneStatusEnum.idle:
                {
                    SetBulbStatus(iDrone, BulbStatusEnum.green);
                    break;
                }
            case DroneStatusEnum.locked:
                {
                    SetBulbStatus(iDrone, BulbStatusEnum.off);
                    break;
                }
        }
    }

    void Start()
    {
        // Bulbs start from the stored drone statuses; UpdateBulbs returns quietly if the managers
        // do not exist yet.
        UpdateBulbs();
        AddEventListeners();
    }

    void AddEventListeners()
    {
        EventManager.AddEventListener(EventManager.EventTypes.BUILDING_REMOVE_DRONE_QUEUE, OnBuildingRemoveFromQueue);
    }

    /// <summary>
    /// Handles a building leaving the drone queue. A busy drone on it is recalled; otherwise its
    /// pending request is dropped. Either way the matching drone-action component, if any, is cancelled.
    /// </summary>
    void OnBuildingRemoveFromQueue(object arg0)
    {
        if (arg0 != null)
        {
            BuildingInstance removedBuilding = arg0 as BuildingInstance;
            // The busy drone is matched by building name, not by reference.
            DroneLogic droneAssigned = GetBusyDrone(removedBuilding);
            RemoveBuildingFromQueue(removedBuilding);
            BuildingRequest buildingRequest = null;
            if (droneAssigned != null)
            {
                // The request is rebuilt from the drone before HandleActionCancel, which clears
                // the drone's targetBuilding.
                buildingRequest = new BuildingRequest();
                buildingRequest.action = droneAssigned.currentAction;
                buildingRequest.building = droneAssigned.targetBuilding;
                buildingRequest.componentType = droneAssigned.droneActionComponentType;
                HandleActionCancel(droneAssigned);
            }
            else
            {
                // With no drone assigned, the pending request is dropped instead; it is null when
                // none matches.
                buildingRequest = GetBuildingRequest(removedBuilding);
                RemoveBuildingRequest(buildingRequest);
            }
            // With no request, componentName is null and only a component reporting a null name
            // would be cancelled.
            string componentName = (buildingRequest != null) ? buildingRequest.componentType : null;
            foreach (BuildingComponent_DroneAction action in removedBuilding.GetComponents<BuildingComponent_DroneAction>())
            {
                if (action.GetComponentName() == componentName)
                {
                    action.OnCancelAction();
                    if (BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneReleased != null)
                    {
                        // The released event passes -1 when the request had no drone yet.
                        BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneReleased.Invoke((droneAssigned == null) ? -1 : droneAssigned.id);
                    }
                }
            }
            // Renumbers the remaining queue, since RemoveBuildingFromQueue does not.
            UpdateBuildingsQueue();
        }
    }

    private void RemoveBuildingRequest(BuildingRequest buildingRequest)
    {
        if (buildingRequests.Count > 0 && buildingRequests.Contains(buildingRequest))
        {
            buildingRequests.Remove(buildingRequest);
        }
    }

    /// <summary>
    /// Returns the first request whose building has the same name, or null.
    /// </summary>
    private BuildingRequest GetBuildingRequest(BuildingInstance removedBuildingFromDroneQueue)
    {
        foreach (BuildingRequest request in buildingRequests)
        {
            if (request.building.name == removedBuildingFromDroneQueue.name)
            {
                return request;
            }
        }
        return null;
    }

    /// <summary>
    /// Points the drone building at this drone before cancelling, reports the drone as arrived, and
    /// clears its target last.
    /// </summary>
    private void HandleActionCancel(DroneLogic droneAssigned)
    {
        BuildingManager.Instance.droneBuilding.SetDroneTarget(droneAssigned);
        droneAssigned.Cancel();
        BuildingManager.Instance.droneBuilding.OnDroneArrival(droneAssigned);
        droneAssigned.targetBuilding = null;
    }

    /// <summary>
    /// Returns the first busy drone whose target building shares the removed building's name, or
    /// null.
    /// </summary>
    private DroneLogic GetBusyDrone(BuildingInstance removedBuildingFromDroneQueue)
    {
        foreach (DroneLogic drone in busyDrones)
        {
            if (drone.targetBuilding.name == removedBuildingFromDroneQueue.name)
            {
                return drone;
            }
        }
        return null;
    }

    /// <summary>
    /// На старт задачи дрона, (начинает выполнять)
    /// </summary>
    public void OnTaskStarted(DroneLogic drone)
    {
        if(buildingRequests.Count > 0)
        {
            // Drops the request for the drone's target building once work starts; when none
            // matches, Find returns null and the list stays unchanged.
            RemoveBuildingRequest(buildingRequests.Find(x => x.building.name.Equals(drone.targetBuilding.name)));
        }
    }

    /// <summary>
    /// Обновление статусов дронов
    /// </summary>
    public void UpdateBulbs()
    {
        // Returns before touching any drone while a manager or the drone building is missing.
        if (GameplayManager.Instance == null)
        {
            return;
        }
        if (BuildingManager.Instance == null || BuildingManager.Instance.droneBuilding == null)
        {
            return;
        }

        int droneNumber = BuildingManager.Instance.droneBuilding.GetDroneCount();
        for (int iDrone = 0; iDrone < droneNumber; iDrone++)
        {
            UpdateDroneBulb(iDrone);
        }
    }

    /// <summary>
    /// Only opens the doors; the drone itself is taken from dockingDrones, which OnArrival fills.
    /// If the platform is busy, OnDoorsClosed reopens the doors for it.
    /// </summary>
    public void AddDockRequest(DroneLogic drone)
    {
        if (!m_bPlatformBusy)
        {
            OpenDoors();
        }
    }

    /// <summary>
    /// В процессе диспетчеризации 
    /// </summary>
    private void DispatchDrone(DroneLogic drone, bool bLaunch)
    {
        // Does nothing when no request waits; callers check this and have already removed the
        // drone from its list.
        if (buildingRequests.Count > 0)
        {
            // Copies the oldest request into the drone and records the drone as busy.
            drone.currentAction = buildingRequests[0].action;
            drone.targetBuilding = buildingRequests[0].building;
            drone.droneActionComponentType = buildingRequests[0].componentType;
            busyDrones.Add(drone);

            // !!!!!!! NOTIFICATION
            if(drone.currentAction.GetActionType() == DroneAction.DroneActionType.Build)
            {
                // A build with no previous asset schedules a Building notification, otherwise a
                // Repair one.
                if (buildingRequests[0].building.oldBuildingAsset == null)
                {
                    LocalNotificationManager.Instance.ScheduleDroneNotification(buildingRequests[0].building.GetComponent<BuildingComponent_Build>(), LocalNotificationManager.NotificationType.Building);
                }
                else
                {
                    LocalNotificationManager.Instance.ScheduleDroneNotification(buildingRequests[0].building.GetComponent<BuildingComponent_Build>(), LocalNotificationManager.NotificationType.Repair);
                }
            }

            // The request leaves the list only after it has been copied and notified.
            buildingRequests.RemoveAt(0);
            UpdateBuildingsQueue();
            // Idle drones sit inside the platform and need a launch through the doors; drones
            // already out go straight to their next task.
            if (bLaunch)
            {
                LaunchDrone(drone.id);
            }
            else
            {
                drone.NextTask();
            }
        }
    }

    /// <summary>
    /// Moves the drone from idle to busy without creating duplicates; the drone building target is
    /// set only when the drone first enters busy.
    /// </summary>
    public void SetDroneBusy(DroneLogic drone, BuildingInstance targetBuilding)
    {
        if (idleDrones.Contains(drone))
        {
            idleDrones.Remove(drone);
        }
        if (!busyDrones.Contains(drone))
        {
            busyDrones.Add(drone);
            BuildingManager.Instance.droneBuilding.SetDroneTarget(drone);
        }
    }

    /// <summary>
    /// Records the target as lastBuilding for OnTaskDone, clears its queue label, fires the
    /// released event with the drone id, then clears the target and advances the drone.
    /// </summary>
    public void ReleaseDrone(DroneLogic droneFromBuilding)
    {
        if (droneFromBuilding == null)
        {
            return;
        }

        if (droneFromBuilding.targetBuilding != null)
        {
            droneFromBuilding.lastBuilding = droneFromBuilding.targetBuilding;
            droneFromBuilding.lastBuilding.model.SetBuildingQuePos(string.Empty);
        }

        if (BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneReleased != null)
        {
            BuildingManager.Instance.droneBuilding.droneBuildingEvent_onDroneReleased.Invoke(droneFromBuilding.id);
        }
        droneFromBuilding.targetBuilding = null;
        BuildingManager.Instance.droneBuilding.SetDroneTarget(droneFromBuilding);
        droneFromBuilding.Advance();
        droneFromBuilding = null;
    }

    public double RecalculateCompletionTime(BuildingInstance building, DroneLogic ignoreDrone = null)
    {
        return 0.0;
    }

    /// <summary>
    /// Relies on lastBuilding having been set by ReleaseDrone. The drone moves from busy to
    /// available and may be handed the next request at once.
    /// </summary>
    public void OnTaskDone(DroneLogic drone)
    {
        queuedBuildings.Remove(drone.lastBuilding);
        UpdateBuildingsQueue();
        busyDrones.Remove(drone);
        availableDrones.Add(drone);
        ProcessBuildingRequests();
    }

    /// <summary>
    /// A drone back at base leaves available and waits in dockingDrones until the doors admit it.
    /// </summary>
    public void OnArrival(DroneLogic drone)
    {
        availableDrones.Remove(drone);
        dockingDrones.Add(drone);
    }

    /// <summary>
    /// A bought drone starts idle and can be launched right away if a request waits.
    /// </summary>
    public void OnBuyDrone(DroneLogic drone)
    {
        idleDrones.Add(drone);
        ProcessBuildingRequests();
    }

    /// <summary>
    /// Prefers drones already out (available), then docking ones, then idle ones, but idle ones
    /// only while the doors are free. Each list is taken from its end, so the most recently added
    /// drone goes first.
    /// </summary>
    public void ProcessBuildingRequests()
    {
        if (buildingRequests.Count > 0)
        {
            if (availableDrones.Count > 0)
            {
                DroneLogic drone = availableDrones[availableDrones.Count - 1];
                availableDrones.RemoveAt(availableDrones.Count - 1);
                DispatchDrone(drone, false);
            }
            else if (dockingDrones.Count > 0)
            {
                DroneLogic drone = dockingDrones[dockingDrones.Count - 1];
                dockingDrones.RemoveAt(dockingDrones.Count - 1);
                DispatchDrone(drone, false);
            }
            else if (!m_bPlatformBusy && idleDrones.Count > 0)
            {
                DroneLogic drone = idleDrones[idleDrones.Count - 1];
                idleDrones.RemoveAt(idleDrones.Count - 1);
                DispatchDrone(drone, true);
            }
        }
    }

    /// <summary>
    /// Appends the request, registers it with the drone building along with actionDuration, queues
    /// the building for a position label, sets the plate icon to the action sprite, then tries to
    /// dispatch.
    /// </summary>
    public void AddBuildingRequest(BuildingInstance building, DroneAction droneAction, double actionDuration, string componentName)
    {
        BuildingRequest buildingRequest = new BuildingRequest();
        buildingRequest.action = droneAction;
        buildingRequest.building = building;
        buildingRequest.componentType = componentName;
        buildingRequests.Add(buildingRequest);
        BuildingManager.Instance.droneBuilding.AddRequest(building, actionDuration, componentName);
        AddBuildingToQueue(building);
        building.model.BuildingPlate.SetIcon(building.model.BuildingPlate.buildingPlateAsset.buildingQueueBkgSprite, droneAction.actionSprite);
        ProcessBuildingRequests();
    }

    /// <summary>
    /// Appends the building and relabels every queued building.
    /// </summary>
    public void AddBuildingToQueue(BuildingInstance building)
    {
        queuedBuildings.Add(building);
        UpdateBuildingsQueue();
    }

    /// <summary>
    /// Leaves the labels of the remaining buildings stale until UpdateBuildingsQueue runs.
    /// </summary>
    public void RemoveBuildingFromQueue(BuildingInstance building)
    {
        if (queuedBuildings.Count > 0 && queuedBuildings.Contains(building))
        {
            queuedBuildings.Remove(building);
        }
    }

    /// <summary>
    /// Labels each building with its 1-based position and drops destroyed entries, which Unity
    /// compares equal to null. Indices are collected from the end, so removing them in that order
    /// never shifts one still to be removed; the repeat then renumbers. Example: [A, destroyed, B]
    /// labels B "3" and A "1", removes index 1, then relabels B "2".
    /// </summary>
    public void UpdateBuildingsQueue()
    {
        bool bNeedToRepeat = false;
        List<int> indecesToRemove = new List<int>();
        for (int i = queuedBuildings.Count - 1; i >= 0; i--)
        {
            if (queuedBuildings[i] != null)
            {
                queuedBuildings[i].model.SetBuildingQuePos((i + 1).ToString());
            }
            else
            {
                // Clear building if it has been destroyed while in queue
                indecesToRemove.Add(i);
            }
        }
        foreach (int index in indecesToRemove)
        {
            queuedBuildings.RemoveAt(index);
            bNeedToRepeat = true;
        }
        if (bNeedToRepeat)
        {
            UpdateBuildingsQueue();
        }
    }
}
