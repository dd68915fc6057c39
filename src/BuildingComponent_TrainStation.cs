/*
 * Turns train-station buildings into stops on a shared rail network: each station claims map cells
 * for its own rail pieces, traces the rail loop that leaves it, and spawns or re-routes a train of
 * wagon actors along that loop. The static lists are state shared by all stations: trainStations
 * is the registry, and trainActors holds one list of wagon objects per rail path, indexed by
 * railPathID, with the locomotive at index 0. Lifecycle overrides call UpdateRailCells to claim or
 * release cells. The UpdateRailCells(bool) overload ends in RegeneratePath, which rebuilds every
 * station's path, split path and ID and drops all trains. UpdateAllTrains must run after that to
 * spawn new trains, because RegeneratePath leaves trainActors empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingComponent_TrainStation : BuildingComponent {
    /// <summary>
    /// Holds one inner list per rail path ID, filled by CreateTrain with the locomotive first and
    /// its wagons after it. RemoveTrains replaces the whole outer list, so several methods pad it
    /// with empty lists up to trainStations.Count before indexing it by railPathID.
    /// </summary>
    public static List<List<GameObject>>      trainActors   = new List<List<GameObject>>();
    /// <summary>
    /// Registry of stations, each with its start waypoint (railCells[0]). RegeneratePath,
    /// UpdateAllTrains, GetTrainOnRail and GetRandomStation all iterate it.
    /// </summary>
    public static List<TrainStationProperties> trainStations = new List<TrainStationProperties>();
    /// <summary>
    /// Counts the paths built during the current RegeneratePath. Each linked CreatePath takes the
    /// current value as its railPathID and then increments it.
    /// </summary>
    public static int railPaths = 0;

    [System.Serializable]
    public class TrainStationProperties {
        public BuildingComponent_TrainStation station;
        public VehicleWaypoint startWaypoint;

        public TrainStationProperties(BuildingComponent_TrainStation newStation, VehicleWaypoint newStartWaypoint) {
            station = newStation;
            startWaypoint = newStartWaypoint;
        }
    }

    private TrainStationHelper      helper;
    /// <summary>
    /// A single value shared by all claimed cells: each claim overwrites it with the usage of the
    /// cell being claimed, and each release writes this one value back.
    /// </summary>
    private TownMapCellUsage        lastCellUsage;
    /// <summary>
    /// Map cell index of each helper.railCells entry, in the same order, so position i pairs with
    /// helper.GetWaypoint(i); GetWaypoint(int) and CreatePath depend on that pairing.
    /// </summary>
    private List<int>               lastiCells;
    /// <summary>
    /// Previous IsSuspended value, so OnSuspend acts only when suspension actually changes.
    /// </summary>
    private bool                    lastSuspended;
    /// <summary>
    /// Unsuspended stations met while CreatePath walks the loop; after a successful walk, each of
    /// them gets this path and ID.
    /// </summary>
    private List<BuildingComponent_TrainStation> stationsAlongPath = new List<BuildingComponent_TrainStation>();
    private List<BuildingComponent_TrainStation> suspendedStationsAlongPath = new List<BuildingComponent_TrainStation>();

    [HideInInspector] public bool waitForConductor;
    [HideInInspector] public bool isLinked;
    /// <summary>
    /// Index into trainActors; -1 means the station is on no linked path.
    /// </summary>
    public int railPathID = -1;

    /// <summary>
    /// The closed rail loop. CreatePath assigns the same object to every station met on it, so
    /// stations on one loop share it.
    /// </summary>
    public WagonActor.Path currentPath;
    /// <summary>
    /// The same loop rotated to start at this station's railCells[0] waypoint; trains are spawned
    /// from this route.
    /// </summary>
    public WagonActor.Path splitPath;
    /// <summary>
    /// Index in currentPath of the split path's first waypoint, used to find the waypoints behind
    /// the locomotive.
    /// </summary>
    public int splitPathStartPositionOnPath;
    private bool isDestroying;

    [HideInInspector] public bool isActive;
    [HideInInspector] public bool waitTrainForAnimation;

    private void Awake() {
        helper  = GetComponentInChildren<TrainStationHelper>();
        // lastiCells starts empty, so CreatePath builds no route until UpdateRailCells has filled
        // it.
        lastiCells = new List<int>();
    }

    private void Start() {
        if (BuildingManager.Instance == null || trainStations.Exists(p => p.station == this)) {
            return;
        }

        // Registration is skipped when there is no BuildingManager or the station is already
        // registered (AfterLoad registers it first). The start waypoint is always
        // railCells[0], so the helper must have at least one rail cell.
        trainStations.Add(new TrainStationProperties(this, helper.railCells[0].GetComponent<VehicleWaypoint>()));
    }

    /// <summary>
    /// Tells each path's locomotive (element 0) that the rail changed, then discards every list.
    /// The new list has capacity but a Count of zero, so callers must pad it before indexing by
    /// railPathID, as UpdateAllTrains and CreateTrain do.
    /// </summary>
    public static void RemoveTrains() {
        foreach (List<GameObject> trainList in trainActors) {
            if (trainList.Count > 0) {
                trainList[0].GetComponent<TrainActor>().RailRoadChanged();
            }
        }

        trainActors = new List<List<GameObject>>(trainStations.Count);
    }

    /// <summary>
    /// Maps each link transform to a cell with the same offset as UpdateRailCells: shift back half
    /// a cell in world space, convert to local, then subtract one full cell before looking up the
    /// index. Returns true if any link maps to the given cell.
    /// </summary>
    public bool IsLinkCell(int cell) {
        TownMap townMap = LevelManager.Instance.townMap;

        foreach (Transform linkTransform in this.helper.linkPosition) {
            int testCell = townMap.GetCellFromLocalCoord(
                townMap.WorldToLocal(linkTransform.position - (Vector3.one * townMap.CellSize / 2)) - (Vector3.one * townMap.CellSize));

            if (testCell == cell) {
                return true;
            }
        }

        return false;
    }

    public override string GetComponentName() {
        return "TrainStation";
    }

    /// <summary>
    /// The new component takes over from the replaced one. The old one's train, if any, is told the
    /// rail changed. Its cells are then released, which regenerates paths while it is still
    /// registered, and only then is it removed from the registry.
    /// </summary>
    public override void OnUpgrade(BuildingComponent otherComponent) {
        base.OnUpgrade(otherComponent);

        BuildingComponent_TrainStation oldComponent = otherComponent as BuildingComponent_TrainStation;

        TrainActor trainActor = GetTrainOnRail(oldComponent.helper.railCells[0].GetComponent<VehicleWaypoint>());
        if (trainActor) {
            trainActor.RailRoadChanged();
        }

        oldComponent.UpdateRailCells(false);

        RemoveStation(oldComponent);
    }

    /// <summary>
    /// Returns the locomotive of the first registered station whose path contains the waypoint. The
    /// search stops at that first match and returns null if that path has no valid ID or no train
    /// yet, even when a later station's path also contains the point.
    /// </summary>
    public static TrainActor GetTrainOnRail(VehicleWaypoint point) {
        foreach (TrainStationProperties station in trainStations) {
            if (station.station.currentPath == null) {
                continue;
            }

            if (station.station.currentPath.forwardRoute.Contains(point)) {
                if (station.station.railPathID < 0 || trainActors.Count <= station.station.railPathID) {
                    return null;
                }

                if (trainActors[station.station.railPathID].Count == 0) {
                    return null;
                }

                return trainActors[station.station.railPathID][0].GetComponent<TrainActor>();
            }
        }

        return null;
    }

    /// <summary>
    /// Same result, looked up directly by path ID; an out-of-range or negative ID, or an empty
    /// list, gives null.
    /// </summary>
    public static TrainActor GetTrainOnRail(int railID) {
        if (trainActors.Count <= railID) {
            return null;
        }

        if (railID < 0) {
            return null;
        }

        if (trainActors[railID].Count == 0) {
            return null;
        }

        return trainActors[railID][0].GetComponent<TrainActor>();
    }

    /// <summary>
    /// Random.Range with integer bounds excludes the upper bound, so every index from 0 to Count-1
    /// can be picked. With getLinked, only stations flagged isLinked are candidates, and null is
    /// returned when there are none.
    /// </summary>
    public static BuildingComponent_TrainStation GetRandomStation(bool getLinked = false) {
        if (trainStations.Count == 0) {
            return null;
        }

        if (!getLinked) {
            return trainStations[Random.Range(0, trainStations.Count)].station;
        }

        List<BuildingComponent_TrainStation> linkedStations = new List<BuildingComponent_TrainStation>();

        foreach (TrainStationProperties trainStation in trainStations) {
            if (trainStation.station.isLinked) {
                linkedStations.Add(trainStation.station);
            }
        }

        if (linkedStations.Count == 0) {
            return null;
        }

        return linkedStations[Random.Range(0, linkedStations.Count)];
    }

    public override void OnCreate(BuildingComponentAsset _asset) {
        base.OnCreate(_asset);

        this.helper        = GetComponentInChildren<TrainStationHelper>();
    }

    public override void AfterLoad() {
        base.AfterLoad();

        // After loading, the station re-claims its cells, which also regenerates the paths, and
        // then respawns trains. It restarts the animation and stops it again if production is
        // already full. A loaded station gets here before its Start, so it registers first.
        this.Start();
        this.UpdateRailCells(true);
        this.UpdateAllTrains();

        buildingInstance.model.startAnimationEvent.Invoke();

        // Stops the animation again when production already holds at least the main product
        // amount, for example a current amount of 5 against a required 5.
        BuildingComponent_ProdSimple simple = base.GetComponent<BuildingComponent_ProdSimple>();
        int currentAmount = simple.GetCurrentAmount();
        BuildingComponentAsset_ProdSimple asset2 = (simple.asset as BuildingComponentAsset_ProdSimple);

        if (currentAmount >= asset2.mainProduct.amount) {
            buildingInstance.model.stopAnimationEvent.Invoke();
        }
    }

    /// <summary>
    /// Nothing is persisted for this component; AfterLoad rebuilds cells, paths and trains from the
    /// map instead.
    /// </summary>
    public override string SaveToString() {
        string strRet = string.Empty;

        return strRet;
    }

    /// <summary>
    /// Releases the cells recorded at the old position, then recomputes cells from the rail
    /// transforms at the new position and claims them, which regenerates all paths. UpdateAllTrains
    /// then spawns trains into the fresh, empty trainActors.
    /// </summary>
    public override void OnChangePosition(TownMap townMap) {
        base.OnChangePosition(townMap);

        this.UpdateRailCells(this.lastiCells, false);
        this.UpdateRailCells(true);
        this.UpdateAllTrains();
    }

    public override void OnMenuReject() {
        base.OnMenuReject();

        // The cells from the rejected placement are always freed. They are only re-claimed and the
        // trains refreshed when the building is not being destroyed.
        this.UpdateRailCells(this.lastiCells, false);

        if (isDestroying) {
            return;
        }

        this.UpdateRailCells(true);
        this.UpdateAllTrains();
    }

    /// <summary>
    /// Ignores its input, matching the empty SaveToString.
    /// </summary>
    public override void LoadFromString(string strVal) {
    }

    /// <summary>
    /// Leaves cells alone; it only spawns or re-routes trains for the current paths.
    /// </summary>
    public override void OnAccept(TownMap townMap) {
        base.OnAccept(townMap);

        this.UpdateAllTrains();
    }

    /// <summary>
    /// The train is looked up before resetTrainStation is invoked, then told the rail changed. A
    /// suspended station stops there. Otherwise the recorded cells are released through the list
    /// overload, which does not call RegeneratePath and leaves lastiCells empty.
    /// </summary>
    public override void OnDrag() {
        base.OnDrag();

        TrainActor trainActor = GetTrainOnRail(helper.railCells[0].GetComponent<VehicleWaypoint>());

        helper.resetTrainStation.Invoke();

        if (trainActor) {
            trainActor.RailRoadChanged();
        }

        if (this.IsSuspended) {
            return;
        }

        if (trainStations == null) {
            return;
        }

        this.UpdateRailCells(this.lastiCells, false, true);
    }

    /// <summary>
    /// isDestroying makes a later OnMenuReject skip re-claiming cells.
    /// </summary>
    public override void OnDestroyed() {
        base.OnDestroyed();
        this.isDestroying = true;

        RemoveStation(this);
    }

    /// <summary>
    /// Order matters. The train is found while this station is still registered and its path still
    /// exists. Releasing the cells then regenerates paths with this station still included, and the
    /// station is removed last.
    /// </summary>
    public override void OnRemove() {
        TrainActor trainActor = GetTrainOnRail(helper.railCells[0].GetComponent<VehicleWaypoint>());
        if (trainActor) {
            trainActor.RailRoadChanged();
        }

        this.UpdateRailCells(false);

        RemoveStation(this);
    }

    /// <summary>
    /// Removes only the first matching entry and does nothing if the station is not registered.
    /// </summary>
    public static void RemoveStation(BuildingComponent_TrainStation station) {
        for (int i = 0; i < trainStations.Count; i++) {
            if (trainStations[i].station == station) {
                trainStations.RemoveAt(i);
                return;
            }
        }
    }

    public override void OnFinishBuilding() {
        base.OnFinishBuilding();
        this.UpdateRailCells(true);
        this.UpdateAllTrains();
    }

    /// <summary>
    /// Recomputes the cell of every rail transform, records it in lastiCells, and claims (bAdd) or
    /// releases each cell, refreshing adjacent rail models. It then refreshes the rail models at
    /// the link cells and rebuilds every station's path through RegeneratePath, which also drops
    /// all trains. Returns early without changes when helper or the town map is missing.
    /// </summary>
    private void UpdateRailCells(bool bAdd) {
        if (helper == null) {
            return;
        }

        TownMap townMap = LevelManager.Instance.townMap;
        if (townMap == null) {
            return;
        }

        lastiCells = new List<int>();

        BuildingComponentAsset_TrainStation trainStationAsset = (asset as BuildingComponentAsset_TrainStation);

        foreach (Transform railTransform in helper.railCells) {
            int cell = townMap.GetCellFromLocalCoord(
                townMap.WorldToLocal(railTransform.transform.position - (Vector3.one * townMap.CellSize / 2)) - (Vector3.one * townMap.CellSize));

            lastiCells.Add(cell);

            if (bAdd) {
                // Claiming marks the cell unusable and stores this object on the asset's rail
                // layer, so path tracing finds the station there.
                lastCellUsage = townMap.m_townMapCells[cell].cellUsage;
                townMap.m_townMapCells[cell].cellUsage = townMap.townMapConfig.GetCellUsage("unusable");

                UpdateMapCell(townMap, cell, base.gameObject, trainStationAsset.railLayer);
                
            } else {
                // Releasing writes back lastCellUsage and clears the layer slot.
                townMap.m_townMapCells[cell].cellUsage = lastCellUsage;
                UpdateMapCell(townMap, cell, null, trainStationAsset.railLayer);
            }

            this.UpdateNeighbours(townMap, cell);
        }

        // Reset here; RegeneratePath below recomputes it for every station.
        isLinked = false;

        foreach (Transform linkTransform in this.helper.linkPosition) {
            int cell = townMap.GetCellFromLocalCoord(
                townMap.WorldToLocal(linkTransform.position - (Vector3.one * townMap.CellSize / 2)) - (Vector3.one * townMap.CellSize));

            // Only expansion-layer objects at link cells that carry a railroad component get their
            // model refreshed.
            if (townMap.m_townMapCells[cell].GetObjectBylayer(BuildingLayer.expansion) == null) {
                continue;
            }

            BuildingComponent_RailRoad railroadComponent= townMap.m_townMapCells[cell].GetObjectBylayer(BuildingLayer.expansion).GetComponent<BuildingComponent_RailRoad>();
            if (railroadComponent) {
                railroadComponent.UpdateRailModel(true);
            }
        }

        RegeneratePath();
    }

    /// <summary>
    /// Claims or releases an explicit list of cells, usually the previously recorded lastiCells.
    /// The loop uses the iCells reference, so replacing the field first does not affect it, and
    /// lastiCells stays empty afterwards. Unlike the other overload, it neither resets isLinked nor
    /// calls RegeneratePath.
    /// </summary>
    private void UpdateRailCells(List<int> iCells, bool bAdd, bool updateNeighbours = true) {
        if (helper == null) {
            return;
        }

        TownMap townMap = LevelManager.Instance.townMap;
        if (townMap == null) {
            return;
        }

        lastiCells = new List<int>();

        BuildingComponentAsset_TrainStation trainStationAsset = (asset as BuildingComponentAsset_TrainStation);
        
        foreach (int cell in iCells) {
            if (bAdd) {
                lastCellUsage = townMap.m_townMapCells[cell].cellUsage;
                townMap.m_townMapCells[cell].cellUsage = townMap.townMapConfig.GetCellUsage("unusable");

                UpdateMapCell(townMap, cell, base.gameObject, trainStationAsset.railLayer);

            } else {
                townMap.m_townMapCells[cell].cellUsage = lastCellUsage;
                UpdateMapCell(townMap, cell, null, trainStationAsset.railLayer);
            }

            if (updateNeighbours) {
                this.UpdateNeighbours(townMap, cell);
            }
        }
        
        foreach (Transform linkTransform in this.helper.linkPosition) {
            int cell = townMap.GetCellFromLocalCoord(
                townMap.WorldToLocal(linkTransform.position - (Vector3.one * townMap.CellSize / 2)) - (Vector3.one * townMap.CellSize));

            if (townMap.m_townMapCells[cell].GetObjectBylayer(BuildingLayer.expansion) == null) {
                continue;
            }

            BuildingComponent_RailRoad railroadComponent = townMap.m_townMapCells[cell].GetObjectBylayer(BuildingLayer.expansion).GetComponent<BuildingComponent_RailRoad>();
            if (railroadComponent) {
                railroadComponent.UpdateRailModel(true);
            }
        }
    }

    /// <summary>
    /// Writes to gameObject for the regular layer and to expansionObject for the expansion layer;
    /// any other layer leaves the cell unchanged. GetRailParts reads expansionObject.
    /// </summary>
    private void UpdateMapCell(TownMap townMap, int iCell, GameObject refObject, BuildingLayer layer) {
        switch (layer) {
        case BuildingLayer.regular:
            townMap.m_townMapCells[iCell].gameObject = refObject;
            break;
        case BuildingLayer.expansion:
            townMap.m_townMapCells[iCell].expansionObject = refObject;
            break;
        }
    }

    /// <summary>
    /// For each of the four neighbours that IsNeighbour reports as rail, asks that rail piece to
    /// refresh its own model. Offsets map to indices as follows: offsetZ +1 is iCell + ColumnsEx,
    /// -1 is iCell - ColumnsEx, offsetX +1 is iCell + 1, and -1 is iCell - 1.
    /// </summary>
    private void UpdateNeighbours(TownMap townMap, int iCell) {
        int s  = this.IsNeighbour(townMap, iCell, 0, 1, false, true);
        int ss = this.IsNeighbour(townMap, iCell, 0, -1, false, true);
        int e  = this.IsNeighbour(townMap, iCell, 1, 0, false, true);
        int w  = this.IsNeighbour(townMap, iCell, -1, 0, false, true);

        int x = (iCell / townMap.ColumnsEx) - townMap.mapExtension.south;
        int y = (iCell % townMap.ColumnsEx) - townMap.mapExtension.west;

        BuildingComponentAsset_TrainStation trainStationAsset = (asset as BuildingComponentAsset_TrainStation);

        if (s == 1) {
            BuildingComponent_RailRoad railroadComponent = townMap.m_townMapCells[iCell + townMap.ColumnsEx].GetObjectBylayer(trainStationAsset.railLayer).GetComponent<BuildingComponent_RailRoad>();
            if (railroadComponent != null) {
                railroadComponent.UpdateRailModelSelf(false);
            }
        }

        if (e == 1) {
            BuildingComponent_RailRoad railroadComponent2 = townMap.m_townMapCells[iCell + 1].GetObjectBylayer(trainStationAsset.railLayer).GetComponent<BuildingComponent_RailRoad>();
            if (railroadComponent2 != null) {
                railroadComponent2.UpdateRailModelSelf(false);
            }
        }

        if (ss == 1) {
            BuildingComponent_RailRoad railroadComponent3 = townMap.m_townMapCells[iCell - townMap.ColumnsEx].GetObjectBylayer(trainStationAsset.railLayer).GetComponent<BuildingComponent_RailRoad>();
            if (railroadComponent3 != null) {
                railroadComponent3.UpdateRailModelSelf(false);
            }
        }
        
        if (w == 1) {
            BuildingComponent_RailRoad railroadComponent4 = townMap.m_townMapCells[iCell - 1].GetObjectBylayer(trainStationAsset.railLayer).GetComponent<BuildingComponent_RailRoad>();
            if (railroadComponent4 != null) {
                railroadComponent4.UpdateRailModelSelf(false);
            }
        }
    }

    /// <summary>
    /// Returns 1 or 0. Cell indices run over the extended grid of ColumnsEx columns; row and column
    /// are made relative to the inner map by subtracting the south and west extensions, and the
    /// neighbour must lie inside Rows by Columns. Example: ColumnsEx 10, south 1, west 1 and iCell
    /// 23 give row 1, column 2; offset (1, 0) gives testcell (0+1+1)*10 + 1+2+1 = 24, which is
    /// iCell + 1.
    /// </summary>
    private int IsNeighbour(TownMap townMap, int iCell, int offsetX, int offsetZ, bool testTrainStation, bool testRail) {
        int row    = (iCell / townMap.ColumnsEx) - townMap.mapExtension.south;
        int column = (iCell % townMap.ColumnsEx) - townMap.mapExtension.west;

        // Exactly one flag is set for a unit offset: offsetZ -1 sets testNorth, +1 sets testSouth,
        // offsetX +1 sets testWest and -1 sets testEast. The flags are handed to the neighbour
        // rail's GetNeighbours.
        int testNorth  = offsetZ == -1 ? 1 : 0;
        int testSouth  = offsetZ ==  1 ? 1 : 0;
        int testWest   = offsetX ==  1 ? 1 : 0;
        int testEast   = offsetX == -1 ? 1 : 0;

        if (row + offsetZ >= townMap.Rows || (row + offsetZ < 0)) {
            return 0;
        }

        if (column + offsetX >= townMap.Columns || (column + offsetX < 0)) {
            return 0;
        }
        
        int testcell = ((offsetZ + row + townMap.mapExtension.south) * townMap.ColumnsEx) + offsetX + column + townMap.mapExtension.west;

        BuildingComponentAsset_TrainStation trainStationAsset = (asset as BuildingComponentAsset_TrainStation);

        if (townMap.m_townMapCells[testcell].GetObjectBylayer(trainStationAsset.railLayer) == null) {
            return 0;
        }

        BuildingComponent_RailRoad railroadComponent = townMap.m_townMapCells[testcell].GetObjectBylayer(trainStationAsset.railLayer).GetComponent<BuildingComponent_RailRoad>();
        BuildingComponent_TrainStation trainStationComponent = townMap.m_townMapCells[testcell].GetObjectBylayer(trainStationAsset.railLayer).GetComponent<BuildingComponent_TrainStation>();

        // A rail neighbour counts only when its GetNeighbours result for these flags is below 2; a
        // station neighbour counts whenever testTrainStation is set.
        if (testRail && (railroadComponent != null) && railroadComponent.GetNeighbours(testNorth, testSouth, testWest, testEast) < 2) {
            return 1;
        }

        if (testTrainStation && (trainStationComponent != null)) {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds every path from scratch in three passes. First it clears all IDs and link flags.
    /// Then it traces a path from each station not already linked by an earlier station's trace, so
    /// stations on one loop share the first tracer's currentPath and ID. Finally it builds split
    /// paths for linked stations that have a path, and it ends by dropping all trains, so callers
    /// follow with UpdateAllTrains or UpdateTrain.
    /// </summary>
    public static void RegeneratePath() {
        //remove all stations from trains first
        railPaths = 0;
        
        foreach (TrainStationProperties trainStation in trainStations) {
            trainStation.station.isLinked  = false;
            trainStation.station.railPathID = -1;
        }

        foreach (TrainStationProperties trainStation in trainStations) {
            if (trainStation.station.isLinked) {
                continue;
            }

            trainStation.station.CreatePath();
        }
        
        foreach (TrainStationProperties trainStation in trainStations) {
            if (!trainStation.station.isLinked) {
                continue;
            }

            if (trainStation.station.currentPath == null) {
                continue;
            }

            trainStation.station.CreateSplitPath();
        }
        
        BuildingComponent_TrainStation.RemoveTrains();
    }

    /// <summary>
    /// Builds the loop rotated to start at this station. If the start waypoint appears more than
    /// once in currentPath, the last index wins. If it is not in currentPath at all,
    /// splitPathStartPositionOnPath keeps its old value.
    /// </summary>
    public void CreateSplitPath() {
        int stations = 0;
        splitPath = new WagonActor.Path();
        splitPath.forwardRoute = new List<VehicleWaypoint>();
        splitPath.forwardRoute.Add(helper.railCells[0].GetComponent<VehicleWaypoint>());

        //Get current position on path
        for (int i = 0; i < currentPath.forwardRoute.Count; i++) {
            if (splitPath.forwardRoute[0] == currentPath.forwardRoute[i]) {
                splitPathStartPositionOnPath = i;
            }
        }

        //create one loop of the path starting with the station
        while (stations< helper.railCells.Count) {
            // The index is the start position plus the current count, so the first pass appends
            // start+1, and GetPointonPath wraps past the end. Example: a currentPath of 10, start
            // 8 and count 3 give id 11, which wraps to 1.
            splitPath.forwardRoute.Add(this.GetPointonPath(splitPathStartPositionOnPath + splitPath.forwardRoute.Count));

            // Only waypoints carrying a TrainStationRail are counted, and the continue also skips
            // the closing check below for every other waypoint.
            TrainStationRail point = splitPath.forwardRoute[splitPath.forwardRoute.Count-1].GetComponent<TrainStationRail>();
            if (point== null) {
                continue;
            }
            BuildingComponent_TrainStation station = point.trainStation.GetComponentInParent<BuildingComponent_TrainStation>();
            BuildingComponent_ProdSimple simple = station.GetComponent<BuildingComponent_ProdSimple>();
            
            // Each waypoint belonging to another station whose production is not suspended adds
            // one. The loop ends once that count reaches this station's own rail-cell count, or
            // when the route returns to its first waypoint.
            if (point!= null && station != this && !simple.IsSuspended) {
                stations++;
            }

            if (splitPath.forwardRoute.Count>1 && splitPath.forwardRoute[0] == splitPath.forwardRoute[splitPath.forwardRoute.Count - 1]) {
                // done once
                break;
            }
        }
    }

    /// <summary>
    /// Traces the rail loop leaving this station and reports whether it closed back on an
    /// unsuspended station after more than six waypoints. The station's own waypoints are laid
    /// first, ordered so the end touching the link neighbour comes last. GetRailParts then walks
    /// cell by cell until it returns false. On success, every station met shares this path and the
    /// next railPathID.
    /// </summary>
    public bool CreatePath() {
        currentPath = new WagonActor.Path();
        currentPath.forwardRoute = new List<VehicleWaypoint>();
        isLinked = false;

        int lastICell = 0;
        bool newSearch1 = true;
        bool newSearch;
        bool searchForStation = false;

        stationsAlongPath = new List<BuildingComponent_TrainStation>();
        suspendedStationsAlongPath = new List<BuildingComponent_TrainStation>();

        if (this.lastiCells.Count > 0) {
            int iCell;
            int storeLastCell;
            int startICell = 0;

            // When the first cell touches a linked rail, waypoints are added from last to first so
            // the route ends next to the link; with 3 cells the order is 2, 1, 0.
            if (this.IsStartCell(lastiCells[0], out lastICell)) {
                for (int i = this.lastiCells.Count-1; i >= 0; i--) {
                    currentPath.forwardRoute.Add(helper.GetWaypoint(i));
                }

                startICell = lastiCells[0];
                // Each step passes the cell just reached and the cell it came from, so
                // GetRailParts never walks straight back.
                while (newSearch1) {
                    newSearch1 = this.GetRailParts(out iCell, out storeLastCell, out newSearch, lastICell, startICell, searchForStation);
                
                    lastICell = iCell;
                    startICell = storeLastCell;
                    searchForStation = newSearch;
                }
            }
            else if (this.IsStartCell(lastiCells[this.lastiCells.Count - 1], out lastICell)) {
                for (int i = 0; i < this.lastiCells.Count-1; i++) {
                    currentPath.forwardRoute.Add(helper.GetWaypoint(i));
                }

                startICell = lastiCells[this.lastiCells.Count - 1];
                
                VehicleWaypoint endWaypoint = helper.GetWaypoint(this.lastiCells.Count - 1);
                currentPath.forwardRoute.Add(endWaypoint);
                startICell = this.lastiCells[this.lastiCells.Count - 1];
                while (newSearch1) {
                    newSearch1 = this.GetRailParts(out iCell, out storeLastCell, out newSearch, lastICell, startICell, searchForStation);
                
                    lastICell = iCell;
                    startICell = storeLastCell;
                    searchForStation = newSearch;
                }
            }
        }

        // Every registered station that is unlinked or suspended at this moment is deactivated and
        // has its production disabled, including stations that a later CreatePath may still link.
        foreach (TrainStationProperties station in trainStations) {
            if (station.station) {
                if (!station.station.isLinked || station.station.IsSuspended) {
                    BuildingComponent_ProdSimple staticProd = station.station.GetComponent<BuildingComponent_ProdSimple>();
                    station.station.isActive = false;
                    staticProd.disabled = true;
                }
            }
        }

        // Only one station per loop stays active: the one whose trace built the loop. Every other
        // station met is switched off, and its isLinked mirrors its suspension so RegeneratePath
        // skips tracing from it.
        if (isLinked) {
            foreach (BuildingComponent_TrainStation station in this.stationsAlongPath) {
                station.helper.resetTrainStation.Invoke();

                foreach (TrainStationProperties property in trainStations) {
                    if (property.station == station) {
                        property.station.currentPath = this.currentPath;
                        property.station.isLinked = !property.station.IsSuspended;
                        property.station.railPathID = railPaths;
                    }
                }

                BuildingComponent_ProdSimple simple = station.GetComponent<BuildingComponent_ProdSimple>();

                if (station == this) {
                    if (station.isLinked && !station.IsSuspended) {
                        station.isActive = true;
                        simple.disabled = false;
                        station.buildingInstance.model.stopAnimationEvent.Invoke();
                    } else {
                        station.isActive = false;
                        if (!simple.disabled && station.buildingInstance.model.IsIconVisible()) {
                            station.buildingInstance.model.ShowIcon(false);
                        }
                        simple.disabled = true;
                    }
                } else {
                    station.isActive = false;
                    if (!simple.disabled && station.buildingInstance.model.IsIconVisible()) {
                        station.buildingInstance.model.ShowIcon(false);
                    }
                    simple.disabled = true;
                }

            }
                        
            // Example: the first linked trace in a RegeneratePath gets ID 0 and leaves railPaths
            // at 1; trainActors then grows to at least that many lists.
            this.railPathID = railPaths;
            railPaths++;
            if (trainActors.Count < railPaths) {
                trainActors.Add(new List<GameObject>());
            }
        }

        return this.isLinked;
    }

    /// <summary>
    /// Maps a map cell to this station's waypoint through the matching lastiCells position; returns
    /// null if the cell is not one of its recorded cells.
    /// </summary>
    public VehicleWaypoint GetWaypoint(int icell) {
        for (int i = 0; i < this.lastiCells.Count; i++) {
            if (icell == this.lastiCells[i]) {
                return this.helper.GetWaypoint(i);
            }
        }

        return null;
    }

    /// <summary>
    /// Resuming rebuilds all paths and trains. Suspending resets the station and starts the train
    /// animation. Only if a train runs through its first rail cell does it also notify that train,
    /// rebuild paths and respawn a train for each station that has a path ID but no train.
    /// </summary>
    public override void OnSuspend() {
        base.OnSuspend();

        if (lastSuspended == IsSuspended) {
            return;
        }

        lastSuspended = IsSuspended;

        if (!IsSuspended) {
            RegeneratePath();
            this.UpdateAllTrains();
        } else {
            TrainActor trainActor = GetTrainOnRail(helper.railCells[0].GetComponent<VehicleWaypoint>());

            if (this.helper.resetTrainStation != null) {
                this.helper.resetTrainStation.Invoke();
                this.helper.startTrainAnimation.Invoke();
            }
            
            if (trainActor) {
                trainActor.RailRoadChanged();
                RegeneratePath();
                // Padding is needed because RegeneratePath has just replaced trainActors with an
                // empty list.
                while (trainActors.Count < trainStations.Count) {
                    trainActors.Add(new List<GameObject>());
                }
                foreach (BuildingComponent_TrainStation.TrainStationProperties trainStationProp in trainStations) {
                    if (trainStationProp.station.railPathID >= 0 && trainActors[trainStationProp.station.railPathID].Count == 0) {
                        trainStationProp.station.UpdateTrain();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tells the train running through this station's first rail cell, if any, that the rail
    /// changed; the registry and paths are left untouched.
    /// </summary>
    public void RemoveTrain() {
        TrainActor trainActor = GetTrainOnRail(helper.railCells[0].GetComponent<VehicleWaypoint>());
        if (trainActor) {
            trainActor.RailRoadChanged();
        }
    }

    /// <summary>
    /// Wraps an index by one loop length only. With 10 waypoints, 12 maps to 2 and -1 maps to 9;
    /// indices of 20 or more, or below -10, are out of range.
    /// </summary>
    private VehicleWaypoint GetPointonPath(int id) {
        if (id >= currentPath.forwardRoute.Count) {
            return currentPath.forwardRoute[id - currentPath.forwardRoute.Count];
        } else if (id < 0) {
            return currentPath.forwardRoute[currentPath.forwardRoute.Count + id];
        }

        return currentPath.forwardRoute[id];
    }

    /// <summary>
    /// Pads trainActors so every path ID has a list; railPaths never exceeds the station count, so
    /// padding to trainStations.Count covers every ID. It then spawns or re-routes a train for each
    /// station whose path has none yet. The first such station on a path fills that path's list, so
    /// later stations on the same path skip it, giving one train per path.
    /// </summary>
    public void UpdateAllTrains() {

        while (trainActors.Count < trainStations.Count) {
            trainActors.Add(new List<GameObject>());
        }

        foreach (TrainStationProperties trainStationProp in trainStations) {
            trainStationProp.station.helper.resetTrainStation.Invoke();

            if (trainStationProp.station.railPathID >= 0 && trainActors[trainStationProp.station.railPathID].Count == 0) {
                foreach (TrainStationProperties trainStationProp2 in trainStations) {
                    if (trainStationProp2 != trainStationProp) {
                        trainStationProp2.station.helper.resetTrainStation.Invoke();
                    }

                }
                trainStationProp.station.UpdateTrain();
            }
        }
    }

    /// <summary>
    /// Creates the train on the first registered station that shares this path ID and is linked,
    /// unsuspended and has unsuspended production. Nothing is created if no station qualifies.
    /// </summary>
    public void SpawnTrainOnNewStation() {
        BuildingComponent_ProdSimple staticProd;

        foreach (TrainStationProperties trainStationProp in trainStations) {
            staticProd = trainStationProp.station.GetComponent<BuildingComponent_ProdSimple>();

            if (trainStationProp.station.railPathID == this.railPathID && !trainStationProp.station.IsSuspended && trainStationProp.station.isLinked && !staticProd.IsSuspended) {
                trainStationProp.station.CreateTrain();
                return;
            }
        }
    }

    /// <summary>
    /// Re-routes the existing wagons when the path already has a train, otherwise spawns one. Past
    /// the first guard, isLinked is true and IsSuspended is false, so the inner check only sends a
    /// station with suspended production to SpawnTrainOnNewStation, which picks a sibling station
    /// on the path.
    /// </summary>
    public void UpdateTrain() {
        if (!this.isLinked || this.IsSuspended || currentPath == null || railPathID < 0) {
            return;
        }
        
        if (trainActors.Count > 0 && trainActors[railPathID].Count > 0) {
            this.UpdateTrainPath();
        } else {
            BuildingComponent_ProdSimple staticProd = base.GetComponent<BuildingComponent_ProdSimple>();
            if (!this.isLinked || IsSuspended || staticProd.IsSuspended) {
                SpawnTrainOnNewStation();
                return;
            }

            CreateTrain();
        }
    }

    /// <summary>
    /// Gives each existing actor on the path the same offset route that CreateTrain builds and
    /// restarts it at progress 0 with a recomputed length. Only the locomotive has its events
    /// reset.
    /// </summary>
    public void UpdateTrainPath() {
        while (trainActors.Count < trainStations.Count) {
            trainActors.Add(new List<GameObject>());
        }

        //assign path to trainActors
        
        for (int i = 0; i < trainActors[railPathID].Count; i++) {
            WagonActor wagonActor = trainActors[railPathID][i].GetComponent<WagonActor>();

            wagonActor.currentPath.forwardRoute = new List<VehicleWaypoint>(this.splitPath.forwardRoute);

            // Wagon i drops the last i waypoints of the split path and gains the i waypoints just
            // behind the start. Every actor's route therefore keeps the split path's length but
            // starts i waypoints further back.
            wagonActor.currentPath.forwardRoute.RemoveRange(wagonActor.currentPath.forwardRoute.Count - i, i);
            
            //adding them in the array reverse creates the train going back
            
            for (int j = 0; j < i; j++) {
                wagonActor.currentPath.forwardRoute.Insert(0, GetPointonPath(splitPathStartPositionOnPath - 1 - j));
            }
            TrainActor trainActor = wagonActor as TrainActor;
            wagonActor.SetProgress(0f);
            wagonActor.enabled = true;
            wagonActor.routeLength = wagonActor.currentPath.GetLength();
            if (trainActor) {
                trainActor.ResetEvents();
                trainActor.GetEvents();
            }
            wagonActor.Spawn(wagonActor.currentPath, true, null);
        }
        
    }

    /// <summary>
    /// Spawns maxWagons + 1 actors, locomotive first, each at the start of its offset route. They
    /// are appended to this path's trainActors list in that order, so index 0 is the locomotive.
    /// Requires a currentPath of at least two waypoints and a built splitPath.
    /// </summary>
    public void CreateTrain() {
        while (trainActors.Count < trainStations.Count) {
            trainActors.Add(new List<GameObject>());
        }

        BuildingComponentAsset_TrainStation asset = base.asset as BuildingComponentAsset_TrainStation;
        TownMap townMap = LevelManager.Instance.townMap;
        // All actors are turned to face from the first route waypoint toward the second.
        Vector3 dir = Vector3.Normalize(currentPath.forwardRoute[0].transform.position - currentPath.forwardRoute[1].transform.position);
        int maxWagons = asset.maxWagons;
        TrainActor trainActor = null;

        for (int i = 0; i <= maxWagons; i++) {
            WagonActor.Path path = new WagonActor.Path();
            VehicleWaypoint point = this.helper.railCells[0].GetComponent<VehicleWaypoint>();

            path.forwardRoute = new List<VehicleWaypoint>(this.splitPath.forwardRoute);

            //delete number of waypoints corresponding to wagon unit number
            path.forwardRoute.RemoveRange(path.forwardRoute.Count - i, i);
            
            //adding them in the array reverse creates the train going back
            
            for (int c = 0; c < i; c++) {
                // Example for i = 2 and start index 8: the last two waypoints are removed, then 7
                // and 6 are inserted at the front, giving 6, 7 and then the split path.
                path.forwardRoute.Insert(0, GetPointonPath(splitPathStartPositionOnPath - 1 - c));
            }
            
            WagonActor wagonActor;

            if (i == 0) {
                wagonActor = ((GameObject)Object.Instantiate(asset.train[0], path.forwardRoute[0].transform.position, Quaternion.identity)).GetComponent<WagonActor>();
                trainActor = wagonActor as TrainActor;
                trainActor.currentSpeed = 0;
            } else {
                // Prefab choice: index 0 for the locomotive, then i + 1 while it is in range, then
                // a random index from 2 to Count-1, so index 1 is never used here. Example with 5
                // prefabs: wagons 1, 2 and 3 use prefabs 2, 3 and 4, and later wagons pick
                // randomly from 2 to 4.
                if (i + 1 < asset.train.Count) {
                    wagonActor = ((GameObject)Object.Instantiate(asset.train[i + 1], path.forwardRoute[0].transform.position, Quaternion.identity)).GetComponent<WagonActor>();
                } else {
                    wagonActor = ((GameObject)Object.Instantiate(asset.train[Random.Range(2, asset.train.Count)], path.forwardRoute[0].transform.position, Quaternion.identity)).GetComponent<WagonActor>();
                }

                if (asset.peepPrefabs.Count > 0) {
                    wagonActor.GetComponent<WagonHelper>().GeneratePeeps(asset.peepPrefabs);
                }
                trainActor.wagons.Add(wagonActor);
            }

            wagonActor.transform.forward = -dir;
            trainActors[railPathID].Add(wagonActor.gameObject);
            wagonActor.Spawn(path, true, null);
        }

        //stop animation
        BuildingComponent_ProdSimple simple = base.GetComponent<BuildingComponent_ProdSimple>();
        BuildingComponentAsset_ProdSimple asset2 = (simple.asset as BuildingComponentAsset_ProdSimple);

        // Stops the animation when enabled production is already full, then announces the train's
        // arrival through the helper.
        if (simple && !simple.disabled && simple.GetCurrentAmount() >= asset2.mainProduct.amount && buildingInstance.model.stopAnimationEvent != null) {
            buildingInstance.model.stopAnimationEvent.Invoke();
        }
        helper.AnounceComming(true);
    }

    public void ShowRandopPeeps() {
        // Starts at index 1 so the locomotive is skipped; only wagons were given peeps in
        // CreateTrain.
        if (railPathID != -1 && trainActors[railPathID].Count > 0) {
            for (int j = 1; j < trainActors[railPathID].Count; j++) {
                WagonActor wagonActor = trainActors[railPathID][j].GetComponent<WagonActor>();
                wagonActor.GetComponent<WagonHelper>().ShowRandomPeeps();
            }
        }
    }

    public void HidePeeps() {
        // Uses the same wagon range as ShowRandopPeeps.
        if (railPathID != -1 && trainActors[railPathID].Count > 0) {
            for (int j = 1; j < trainActors[railPathID].Count; j++) {
                WagonActor wagonActor = trainActors[railPathID][j].GetComponent<WagonActor>();
                wagonActor.GetComponent<WagonHelper>().HidePeeps();
            }
        }
    }

    /// <summary>
    /// One step of the trace in CreatePath. It appends the waypoint of the rail or station at
    /// iCell, then picks the next cell, excluding lastCell so it never reverses. It returns true
    /// with the new cell and the cell just left, or false when the loop closes or it reaches a dead
    /// end. newSearch only passes searchForStation through.
    /// </summary>
    private bool GetRailParts(out int newICell, out int newLastCell, out bool newSearch, int iCell, int lastCell, bool searchForStation = false) {
        newSearch = searchForStation;
        newICell = iCell;
        newLastCell = lastCell;

        TownMap townMap = LevelManager.Instance.townMap;
        BuildingComponent_RailRoad railComponent = null;
        BuildingComponent_TrainStation trainStationComponent = null;
        if (townMap.m_townMapCells[iCell].expansionObject != null) {
            railComponent = townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_RailRoad>();
            trainStationComponent = townMap.m_townMapCells[iCell].expansionObject.GetComponent<BuildingComponent_TrainStation>();
        }

        if (railComponent != null) {
            currentPath.forwardRoute.Add(railComponent.GetWaypoint());
        }

        // Stations are recorded as met, split by suspension, before the closing test, so the
        // station that closes the loop is included.
        if (trainStationComponent != null) {
            if (this.stationsAlongPath.Contains(trainStationComponent) == false && trainStationComponent.IsSuspended == false) {
                this.stationsAlongPath.Add(trainStationComponent);
            }

            if (this.suspendedStationsAlongPath.Contains(trainStationComponent) == false && trainStationComponent.IsSuspended == true) {
                this.suspendedStationsAlongPath.Add(trainStationComponent);
            }

            // Reaching a station waypoint that is already on the route closes the loop. The loop
            // links only if the route exceeds six waypoints and that station is not suspended.
            if (currentPath.forwardRoute.Contains(trainStationComponent.GetWaypoint(iCell))) {
                if (currentPath.forwardRoute.Count > 6 && !trainStationComponent.IsSuspended) {
                    this.isLinked = true;
                }
                return false;
            }
            currentPath.forwardRoute.Add(trainStationComponent.GetWaypoint(iCell));
        }

        int s  = 0;
        int ss = 0;
        int e  = 0;
        int w  = 0;

        // Station and empty cells probe the four neighbours for rails or stations, while a rail
        // piece reports its own connections; note the out order s, ss, w, e.
        if (railComponent == null) {
            s  = this.IsNeighbour(townMap, iCell, 0, 1, true, true);
            ss = this.IsNeighbour(townMap, iCell, 0, -1, true, true);
            e  = this.IsNeighbour(townMap, iCell, 1, 0, true, true);
            w  = this.IsNeighbour(townMap, iCell, -1, 0, true, true);
        } else {
            railComponent.GetNeighbours(out s, out ss, out w, out e);
        }

        bool found = false;

        // When several directions qualify, the last one checked wins: w over e, e over ss, ss over
        // s.
        int nextICell = iCell;
        if (s == 1 && lastCell != iCell + townMap.ColumnsEx) {
            nextICell = iCell + townMap.ColumnsEx;
            found = true;
        }

        if (ss == 1 && lastCell != iCell - townMap.ColumnsEx) {
            nextICell = iCell - townMap.ColumnsEx;
            found = true;
        }

        if (e == 1 && lastCell != iCell + 1) {
            nextICell = iCell + 1;
            found = true;
        }

        if (w == 1 && lastCell != iCell - 1) {
            nextICell = iCell - 1;
            found = true;
        }

        if (!found) {
            return false;
        } else {
            if (townMap.m_townMapCells[nextICell].expansionObject && townMap.m_townMapCells[nextICell].expansionObject.GetComponent<BuildingComponent_TrainStation>()) {
                newSearch = searchForStation;
                newICell = nextICell;
                newLastCell = iCell;
                return true;
            } else {
                newSearch = searchForStation;
                newICell = nextICell;
                newLastCell = iCell;
                return true;
            }
        }
    }


    /// <summary>
    /// Finds a neighbour of iCell that is both a rail, per IsNeighbour, and one of this station's
    /// link cells, checked in the order +ColumnsEx, -ColumnsEx, +1, -1, and returns the first
    /// match. On failure, nextCell is iCell and the result is false.
    /// </summary>
    private bool IsStartCell(int iCell, out int nextCell) {
        TownMap townMap = LevelManager.Instance.townMap;
        int s  = this.IsNeighbour(townMap, iCell, 0, 1, false, true);
        int ss = this.IsNeighbour(townMap, iCell, 0, -1, false, true);
        int e  = this.IsNeighbour(townMap, iCell, 1, 0, false, true);
        int w  = this.IsNeighbour(townMap, iCell, -1, 0, false, true);

        if (s == 1 && this.IsLinkCell(iCell + townMap.ColumnsEx)) {
            nextCell = iCell + townMap.ColumnsEx;
            return true;
        }

        if (ss == 1 && this.IsLinkCell(iCell - townMap.ColumnsEx)) {
            nextCell = iCell - townMap.ColumnsEx;
            return true;
        }

        if (e == 1 && this.IsLinkCell(iCell + 1)) {
            nextCell = iCell + 1;
            return true;
        }

        if (w == 1 && this.IsLinkCell(iCell - 1)) {
            nextCell = iCell - 1;
            return true;
        }

        nextCell = iCell;
        return false;
    }
}
