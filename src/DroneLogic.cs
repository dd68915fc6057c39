using UnityEngine;

/// <summary>
/// One drone of the hangar. It leaves through the hangar doors for the building it was given,
/// works over it until the building releases it, then takes the next request or flies back and
/// docks. Its trip is a small state machine that DronesBuildingHelper pushes on at the door events
/// and that moves on by itself when the drone reaches where it was flying to.
/// </summary>
public class DroneLogic : MonoBehaviour
{
    /// <summary>
    /// One step of the trip. Update runs every frame while the drone is active; Advance is the push
    /// from outside (doors opened, work released).
    /// </summary>
    public class State
    {
        public virtual void Enter(DroneLogic drone) { }
        public virtual void Update(DroneLogic drone) { }
        public virtual void Advance(DroneLogic drone) { }
    }

    /// <summary>
    /// Docked in the hangar; the doors opening for its launch sends it out.
    /// </summary>
    class IdleState : State
    {
        public override void Advance(DroneLogic drone) { drone.SetState(ms_departing); }
    }

    /// <summary>
    /// Rises from the platform to the departure point, then heads for the target.
    /// </summary>
    class DepartingState : State
    {
        public override void Enter(DroneLogic drone) { drone.transform.SetParent(null, true); }
        public override void Update(DroneLogic drone)
        {
            Transform point = helper.departurePoint;
            if (point == null || drone.FlyTo(point.position))
            {
                drone.SetState(ms_toTarget);
            }
        }
    }

    class ToTargetState : State
    {
        public override void Enter(DroneLogic drone) { drone.transform.SetParent(null, true); }
        public override void Update(DroneLogic drone)
        {
            // A building removed on the way ends the task.
            if (drone.targetBuilding == null)
            {
                drone.SetState(ms_taskDone);
            }
            else if (drone.FlyTo(drone.GetWorkPosition()))
            {
                drone.SetState(ms_working);
                drone.OnArrival();
            }
        }
    }

    /// <summary>
    /// Hovers over the building until it releases the drone (ReleaseDrone advances it).
    /// </summary>
    class WorkingState : State
    {
        public override void Update(DroneLogic drone)
        {
            if (drone.targetBuilding == null)
            {
                drone.SetState(ms_taskDone);
            }
        }
        public override void Advance(DroneLogic drone) { drone.SetState(ms_taskDone); }
    }

    /// <summary>
    /// The drone is free; one frame later it reports so, which may hand it the next request
    /// (NextTask), else it flies back.
    /// </summary>
    class TaskDoneState : State
    {
        public override void Enter(DroneLogic drone) { drone.lastAvailableTime = TimeManager.UtcTime; }
        public override void Update(DroneLogic drone)
        {
            drone.SetState(ms_returning);
            helper.OnTaskDone(drone);
        }
    }

    /// <summary>
    /// Flies to a free arrival point of the hangar and asks to dock there.
    /// </summary>
    class ReturningState : State
    {
        public override void Enter(DroneLogic drone) { drone.ClaimArrivalPoint(); }
        public override void Update(DroneLogic drone)
        {
            if (drone.FlyTo(drone.GetArrivalPosition()))
            {
                drone.SetState(ms_waitingDock);
                helper.OnArrival(drone);
                helper.AddDockRequest(drone);
            }
        }
    }

    /// <summary>
    /// Hovers at the arrival point until the doors open for it.
    /// </summary>
    class WaitingDockState : State
    {
        public override void Advance(DroneLogic drone) { drone.SetState(ms_docking); }
    }

    /// <summary>
    /// Lands on the platform, then lets the doors close behind it.
    /// </summary>
    class DockingState : State
    {
        public override void Enter(DroneLogic drone) { drone.ReleaseArrivalPoint(); }
        public override void Update(DroneLogic drone)
        {
            if (drone.FlyTo(helper.dronePlaceholder.position))
            {
                drone.transform.SetParent(helper.dronePlaceholder);
                drone.transform.localPosition = Vector3.zero;
                drone.transform.localRotation = Quaternion.identity;
                drone.SetState(ms_idle);
                helper.CloseDoors();
            }
        }
    }

    static readonly State ms_idle = new IdleState();
    static readonly State ms_departing = new DepartingState();
    static readonly State ms_toTarget = new ToTargetState();
    static readonly State ms_working = new WorkingState();
    static readonly State ms_taskDone = new TaskDoneState();
    static readonly State ms_returning = new ReturningState();
    static readonly State ms_waitingDock = new WaitingDockState();
    static readonly State ms_docking = new DockingState();

    private static DronesBuildingHelper ms_helper;

    /// <summary>
    /// The hangar's dispatcher, shared by every drone; found in the scene on first use.
    /// </summary>
    public static DronesBuildingHelper helper
    {
        get
        {
            if (ms_helper == null)
            {
                ms_helper = FindObjectOfType<DronesBuildingHelper>();
            }
            return ms_helper;
        }
    }

    public float flySpeed = 5.0f;

    /// <summary>
    /// Slot index in the drone building.
    /// </summary>
    [System.NonSerialized]
    public int id;
    [System.NonSerialized]
    public DroneAction currentAction;
    [System.NonSerialized]
    public BuildingInstance targetBuilding;
    /// <summary>
    /// The building of the last task, kept after the target is cleared.
    /// </summary>
    [System.NonSerialized]
    public BuildingInstance lastBuilding;
    /// <summary>
    /// Name of the drone-action component of the target that asked for this drone.
    /// </summary>
    [System.NonSerialized]
    public string droneActionComponentType = string.Empty;
    /// <summary>
    /// UTC time the drone last became free.
    /// </summary>
    [System.NonSerialized]
    public double lastAvailableTime;

    private State m_state = ms_idle;
    public State currentState { get { return m_state; } }

    void Update()
    {
        m_state.Update(this);
    }

    void SetState(State state)
    {
        m_state = state;
        m_state.Enter(this);
    }

    public void Advance()
    {
        m_state.Advance(this);
    }

    /// <summary>
    /// A drone already out of the hangar goes straight to the target it was just given.
    /// </summary>
    public void NextTask()
    {
        ReleaseArrivalPoint();
        SetState(ms_toTarget);
    }

    /// <summary>
    /// Drops the current task; the drone reports itself free on its next update.
    /// </summary>
    public void Cancel()
    {
        if (targetBuilding != null)
        {
            lastBuilding = targetBuilding;
        }
        SetState(ms_taskDone);
    }

    /// <summary>
    /// Puts the drone back to work on a building after loading, without the trip there.
    /// </summary>
    public void ResumeAction(BuildingInstance building, DroneAction action, string componentType)
    {
        targetBuilding = building;
        currentAction = action;
        droneActionComponentType = componentType;
        helper.SetDroneBusy(this, building);
        gameObject.SetActive(true);
        transform.SetParent(null, true);
        transform.position = GetWorkPosition();
        SetState(ms_working);
        BuildingComponent_DroneAction component = GetTargetComponent();
        if (component != null)
        {
            component.OnDroneArrival(this);
        }
    }

    /// <summary>
    /// Reached the target: the hangar drops its request and the building's action starts work.
    /// </summary>
    void OnArrival()
    {
        helper.OnTaskStarted(this);
        BuildingManager.Instance.droneBuilding.OnDroneArrival(this);
        BuildingComponent_DroneAction component = GetTargetComponent();
        if (component != null)
        {
            component.OnDroneArrival(this);
        }
    }

    BuildingComponent_DroneAction GetTargetComponent()
    {
        foreach (BuildingComponent_DroneAction component in targetBuilding.GetComponents<BuildingComponent_DroneAction>())
        {
            if (component.GetComponentName() == droneActionComponentType)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// Above the middle of the target, at the height its action needs.
    /// </summary>
    Vector3 GetWorkPosition()
    {
        Vector3 pos = targetBuilding.GetCenterPosition();
        if (targetBuilding.transform.parent != null)
        {
            pos = targetBuilding.transform.parent.TransformPoint(pos);
        }
        pos.y += targetBuilding.GetDroneHeight(currentAction);
        return pos;
    }

    /// <summary>
    /// Moves toward the point at flySpeed, facing the way it flies; true once there.
    /// </summary>
    bool FlyTo(Vector3 target)
    {
        Vector3 to = target - transform.position;
        float step = flySpeed * Time.deltaTime;
        if (to.magnitude <= step)
        {
            transform.position = target;
            return true;
        }
        transform.position += to.normalized * step;
        Vector3 flat = new Vector3(to.x, 0.0f, to.z);
        if (flat.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(flat);
        }
        return false;
    }

    void ClaimArrivalPoint()
    {
        foreach (DronesBuildingHelper.ArrivalPoint point in helper.arrivalPoints)
        {
            if (point.currentDrone == this)
            {
                return;
            }
        }
        foreach (DronesBuildingHelper.ArrivalPoint point in helper.arrivalPoints)
        {
            if (point.currentDrone == null)
            {
                point.currentDrone = this;
                return;
            }
        }
    }

    void ReleaseArrivalPoint()
    {
        foreach (DronesBuildingHelper.ArrivalPoint point in helper.arrivalPoints)
        {
            if (point.currentDrone == this)
            {
                point.currentDrone = null;
            }
        }
    }

    /// <summary>
    /// The arrival point held by this drone; without a free one it waits at the departure point.
    /// </summary>
    Vector3 GetArrivalPosition()
    {
        foreach (DronesBuildingHelper.ArrivalPoint point in helper.arrivalPoints)
        {
            if (point.currentDrone == this && point.point != null)
            {
                return point.point.position;
            }
        }
        return helper.departurePoint != null ? helper.departurePoint.position : helper.dronePlaceholder.position;
    }
}
