/*
 * Runs the park entrance: two barrier-controlled entry lanes, an exit queue and a pool of coin
 * objects. Each lane's barrier is a small state machine. Open or Close starts the barrier
 * animation through a UnityEvent and marks the lane busy. The matching OnOpen or OnClose method on
 * this component ends it and tells the lane's current actor. Enabling the component registers the
 * entrance with the building manager.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class ParkEntrance : MonoBehaviour
{
    [System.Serializable]
    public class EntranceData
    {
        public WaypointSet queue;
        public Animator barrier;
        public Waypoint admittedWp;
        public string guestAnimationTrigger;
        public UnityEvent openBarrierEvent;
        public UnityEvent closeBarrierEvent;

        /// <summary>
        /// Must be set before an open or close finishes, since the end callbacks notify it.
        /// </summary>
        public TestActor currentActor { get; set; }
        public bool isOpen { get; set; }
        public bool isBusy { get; set; }

        /// <summary>
        /// Ignored while a barrier animation runs or the barrier is already open; isOpen turns true
        /// at the start, before the animation ends.
        /// </summary>
        public void Open()
        {
            if (!isOpen && !isBusy)
            {
                isBusy = true;
                isOpen = true;
                openBarrierEvent.Invoke();
            }
        }

        /// <summary>
        /// Ignored while a barrier animation runs or the barrier is already closed; isOpen turns
        /// false at the start.
        /// </summary>
        public void Close()
        {
            if (isOpen && !isBusy)
            {
                isOpen = false;
                isBusy = true;
                closeBarrierEvent.Invoke();
            }
        }

        /// <summary>
        /// Clears busy so the next Open or Close is accepted.
        /// </summary>
        public void OnEndOpen()
        {
            isBusy = false;
            currentActor.OnBarrierOpen();
        }

        public void OnEndClose()
        {
            isBusy = false;
            currentActor.OnBarrierClose();
        }

        public Waypoint GetStartWaypoint()
        {
            return queue.GetStartWaypoint();
        }
    }

    [System.Serializable]
    public class ExitData
    {
        public WaypointSet queue;

        public Waypoint GetStartWaypoint()
        {
            return queue.GetStartWaypoint();
        }

        /// <summary>
        /// Clears the list and refills it with the actors on the queue's waypoints in waypoint
        /// order, skipping empty waypoints.
        /// </summary>
        public void GetActorsInQueue(ref List<Actor> outActors)
        {
            outActors.Clear();
            Waypoint[] wpArray = queue.GetWaypoints;
            for (int wp = 0; wp < wpArray.Length; ++wp)
            {
                if (wpArray[wp].currentActor != null)
                {
                    outActors.Add(wpArray[wp].currentActor);
                }
            }
        }
    }

    public EntranceData leftEntrance;
    public EntranceData rightEntrance;
    public ExitData guestExitData;
    public GameObject coinTemplate;
    public List<GameObject> coinList = new List<GameObject>();

    /// <summary>
    /// Looks up the BuildingModel on every access.
    /// </summary>
    public BuildingInstance buildingInstance { get { return GetComponent<BuildingModel>().buildingInstance; } }

    /// <summary>
    /// Returns the last pooled coin as it was stored, inactive and parented here, or a new instance
    /// of the template when the pool is empty.
    /// </summary>
    public GameObject AcquireCoin()
    {
        if (coinList.Count > 0)
        {
            GameObject coin = coinList[coinList.Count - 1];
            coinList.RemoveAt(coinList.Count - 1);
            return coin;
        }
        return Instantiate(coinTemplate);
    }

    public void DisposeCoin(GameObject coin)
    {
        // Compares references, so a coin disposed twice is pooled only once.
        if (coinList.FindIndex(x => object.ReferenceEquals(x, coin)) < 0)
        {
            coin.transform.parent = transform;
            coin.SetActive(false);
            coinList.Add(coin);
        }
    }

    void OnEnable()
    {
        // Registers only when both managers exist.
        if (GameplayManager.Instance != null && BuildingManager.Instance != null)
        {
            BuildingManager.Instance.parkEntrance = this;
        }
    }

    /// <summary>
    /// Barrier animation end callbacks, each forwarding to the matching lane.
    /// </summary>
    public void OnOpenLeftBarrier()
    {
        leftEntrance.OnEndOpen();
    }

    public void OnCloseLeftBarrier()
    {
        leftEntrance.OnEndClose();
    }

    public void OnOpenRightBarrier()
    {
        rightEntrance.OnEndOpen();
    }

    public void OnCloseRightBarrier()
    {
        rightEntrance.OnEndClose();
    }
}
