/*
 * Leads a train along a rail route. It accelerates up to moveSpeed, passes its current speed to
 * every wagon, advances its progress each frame, tells the destination station when it is close,
 * and stops at the end by calling the route-end delegate. It also fires road-barrier events at
 * road cells the route crosses, each placed some waypoints before its crossing. GetEvents builds
 * the event list in route order, so positions only grow along the list. DoEvent depends on that
 * order, because Update only checks the event at currentEventId.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainActor : WagonActor {
    public enum RailRoadEventTypes {
        RoadBarrier = 0
    }

    [HideInInspector]
    public List<WagonActor> wagons;
    public List<EventPointProperties> eventPointProperties = null;

    /// <summary>
    /// Set only when at least one event exists. DoEvent clears it after the last event, so events
    /// fire once until ResetEvents or UpdateEvents sets it again.
    /// </summary>
    bool hasEvents = false;
    int currentEventId;

    bool anounceComming = false;

    [System.Serializable]
    public class EventPointProperties {
        public RailRoadEventTypes type;
        public int iCell;
        public float eventPointProgressPosition;

        public EventPointProperties(RailRoadEventTypes newType = RailRoadEventTypes.RoadBarrier,int newiCell = -1, float newEventPointProgressPosition = 0.0f) {
            this.type = newType;
            this.iCell = newiCell;
            this.eventPointProgressPosition = newEventPointProgressPosition;
        }
    }

    [HideInInspector]
    public float currentSpeed = 0;
    public float acceleration = 1.0f;
    public int barrierCellDistanceTrigger = 2;

    public override void Spawn(WagonActor.Path path, bool forward, RouteEndDelegate endDelegate, float newSpeed) {
        base.Spawn(path, forward, endDelegate, newSpeed);

        this.GetEvents();
    }

    public override void Spawn(WagonActor.Path path, bool forward, RouteEndDelegate endDelegate) {
        base.Spawn(path, forward, endDelegate);

        this.GetEvents();
    }

    public void ResetEvents() {
        // Rewinds to the first event and re-arms both the events and the arrival announcement.
        this.currentEventId = 0;
        this.hasEvents = true;
        this.anounceComming = false;
    }

    public void GetEvents() {
        // Starts from an empty list, so an early return below leaves the train with no events.
        // currentEventId is not reset here.
        this.eventPointProperties = new List<EventPointProperties>();

        if (LevelManager.Instance == null) {
            return;
        }
        TownMap currentLevelTownMap = LevelManager.Instance.townMap;
        if (currentLevelTownMap == null) {
            return;
        }

        //Create Events
        //Events for BarrierCell
        for (int i = 0; i < currentPath.forwardRoute.Count; i++) {
            // Maps each route waypoint to a town-map cell. The position is moved back half a cell,
            // converted to local coordinates, and moved back a full cell more before the lookup.
            int iCell = currentLevelTownMap.GetCellFromLocalCoord((currentLevelTownMap.WorldToLocal(currentPath.forwardRoute[i].transform.position - (Vector3.one * currentLevelTownMap.CellSize / 2))) - (Vector3.one * currentLevelTownMap.CellSize));
            if (currentLevelTownMap.m_townMapCells[iCell].gameObject == null) {
                continue;
            }
            // Only cells holding a road building produce an event, so there is one event per route
            // waypoint that lies on a road cell.
            BuildingComponent_Road currentBuildingComponentRoad = currentLevelTownMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_Road>();
            if (currentBuildingComponentRoad == null) {
                continue;
            }
            this.eventPointProperties.Add(new EventPointProperties(RailRoadEventTypes.RoadBarrier, iCell, this.GetBarrierEventLocations(i)));
        }

        //enable hasevents if properties are > 0
        if (this.eventPointProperties.Count > 0) {
            this.hasEvents = true;
        }
    }

    public void UpdateEvents() {
        List<EventPointProperties> newEventPointProperties = new List<EventPointProperties>();

        if (LevelManager.Instance == null) {
            return;
        }
        TownMap currentLevelTownMap = LevelManager.Instance.townMap;
        if (currentLevelTownMap == null) {
            return;
        }

        //Create Events
        //Events for BarrierCell
        for (int i = 0; i < currentPath.forwardRoute.Count; i++) {
            int iCell = currentLevelTownMap.GetCellFromLocalCoord((currentLevelTownMap.WorldToLocal(currentPath.forwardRoute[i].transform.position - (Vector3.one * currentLevelTownMap.CellSize / 2))) - (Vector3.one * currentLevelTownMap.CellSize));
            if (currentLevelTownMap.m_townMapCells[iCell].gameObject == null) {
                continue;
            }
            BuildingComponent_Road currentBuildingComponentRoad = currentLevelTownMap.m_townMapCells[iCell].gameObject.GetComponent<BuildingComponent_Road>();
            if (currentBuildingComponentRoad == null) {
                continue;
            }
            newEventPointProperties.Add(new EventPointProperties(RailRoadEventTypes.RoadBarrier, iCell, this.GetBarrierEventLocations(i)));
        }

        //enable hasevents if properties are > 0
        if (newEventPointProperties.Count > 0) {
            this.hasEvents = true;
        }else {
            this.hasEvents = false;
        }

        for (int j = 0; j < newEventPointProperties.Count; j++) {
            // Merges by index: a new event is inserted where the old list has ended or holds a
            // different cell at that index. Old entries are never removed, so the list only grows.
            if (eventPointProperties.Count == j || (eventPointProperties[j].iCell != newEventPointProperties[j].iCell)) {
                eventPointProperties.Insert(j, newEventPointProperties[j]);
            }
        }
    }

    public void RailRoadChanged() {
        this.DestroyTrain();
    }

    public void DestroyTrain() {
        //Find train and free Trains from platforms so we know that there is a new train if there is a new Railroad
        for (int i = 0; i < BuildingComponent_TrainStation.trainActors.Count; i++) {
            if (BuildingComponent_TrainStation.trainActors[i].Count == 0) {
                continue;
            }
            if (BuildingComponent_TrainStation.trainActors[i][0] == this.gameObject) {
                BuildingComponent_TrainStation.trainActors[i] = new List<GameObject>();
                foreach (WagonActor wagonActor in this.wagons) {
                    GameObject.Destroy(wagonActor.gameObject);
                }
                GameObject.Destroy(this.gameObject);
                return;
            }
        }
    }

    private float GetBarrierEventLocations(int pathPoint) {
        int startPoint = 0;

        TownMap currentLevelTownMap = LevelManager.Instance.townMap;
        // This is how many waypoints before the crossing the barrier starts. With moveSpeed 6 and
        // CellSize 1 it is 6 + 4 = 10, so a crossing at waypoint 25 triggers at the length up to
        // waypoint 15, and a crossing at waypoint 10 or earlier triggers at length 0.
        int pointBrake = (int)(moveSpeed / currentLevelTownMap.CellSize) + (int)(4 * currentLevelTownMap.CellSize);

        if (pathPoint - pointBrake > 0) {
            startPoint = pathPoint - pointBrake;
        }

        return this.GetLengthUntil(this.currentPath.forwardRoute, startPoint);
    }

    private float GetLengthUntil(List<VehicleWaypoint> waypointList, int endPoint) {
        float pathLength = 0.0f;
        // Sums segment lengths from the first waypoint up to endPoint. For example, endPoint 3
        // adds the segments 0-1, 1-2 and 2-3. The loop stops at Count - 2, so the last segment is
        // never included.
        for (int i = 0; i < waypointList.Count - 2; i++) {
            if (i == endPoint) {
                return pathLength;
            }
            pathLength += Vector3.Distance(waypointList[i].transform.position, waypointList[i + 1].transform.position);
        }
        return pathLength;
    }

    public void UpdateTrainSpeed(float newSpeed, bool isEnabled) {
        this.currentSpeed = newSpeed;
        // The clamp means the acceleration step in Update never leaves the train or its wagons
        // above moveSpeed.
        if (this.currentSpeed > this.moveSpeed) {
            this.currentSpeed = this.moveSpeed;
        }
        foreach (WagonActor wagonActor in this.wagons) {
            wagonActor.moveSpeed = this.currentSpeed;
            wagonActor.enabled = isEnabled;
        }
    }

    private void Update() {
        if (this.currentPath.forwardRoute == null || this.currentPath.forwardRoute.Count == 0) {
            return;
        }

        if (this.moveSpeed == 0) {
            return;
        }

        // Speed rises by acceleration per second. With acceleration 1 and moveSpeed 5, the train
        // reaches full speed after about 5 seconds.
        if (this.currentSpeed < this.moveSpeed) {
            this.currentSpeed += this.acceleration * Time.deltaTime;
            UpdateTrainSpeed(this.currentSpeed, true);
        }

        //Announce comming
        if (this.anounceComming == false && (routeLength - fProgress) < 10) {
            this.anounceComming = true;
            this.currentPath.forwardRoute[currentPath.forwardRoute.Count-1].GetComponent<TrainStationRail>().trainStation.AnounceComming();
        }

        //Update Train
        if (routeLength <= fProgress + currentSpeed * Time.deltaTime) {
            Vector3 position = this.currentPath.GetEndPosition();
            fProgress = routeLength;
            this.UpdateTransform();
            if (routeEndDelegate != null) {
                routeEndDelegate(this);
            }
            // The component is disabled first, so UpdateTrainSpeed disables every wagon as it sets
            // their speed to 0.
            this.enabled = false;
            this.UpdateTrainSpeed(0.0f, this.enabled);
        }
        else {
            fProgress += currentSpeed * Time.deltaTime;
            this.UpdateTransform();
        }

        //Doing Events
        if (this.hasEvents == false || eventPointProperties.Count == 0) {
            return;
        }
        //Next Event is in this frame find out at wich event point to trigger event
        if (fProgress + currentSpeed * Time.deltaTime >= eventPointProperties[currentEventId].eventPointProgressPosition) {
            DoEvent(currentEventId);
        }
    }

    private void DoEvent(int eventID) {
        TownMap currentLevelTownMap = LevelManager.Instance.townMap;
        switch (eventPointProperties[eventID].type) {
            //Barrier Event
            case RailRoadEventTypes.RoadBarrier:
                if (currentLevelTownMap.m_townMapCells[eventPointProperties[eventID].iCell].expansionObject == null) {
                    break;
                }
                // The barrier duration grows with wagon count and shrinks with speed and cell
                // size. For example, 5 wagons, speed 4 and CellSize 1 give (5 + 3) / 4 / 1 = 2.
                currentLevelTownMap.m_townMapCells[eventPointProperties[eventID].iCell].expansionObject.GetComponent<BuildingComponent_RailRoad>().DoRoadBarrier(((wagons.Count + 3) / speed) / currentLevelTownMap.CellSize); //3 = start point offset
                break;
        }
        this.currentEventId++;
        if (this.eventPointProperties.Count <= this.currentEventId) {
            this.hasEvents = false;
            this.currentEventId = 0;
        }
    }
}
