/*
 * Connects a train station's animation and scene setup to the station component on its parent. Its
 * methods forward calls to that component or invoke UnityEvents assigned in the inspector. Start
 * caches the parent's BuildingComponent_TrainStation, and StartTrain, AnounceComming and
 * ConductorAvailable do nothing without it. GetRailCells sorts the TrainStationRail children into
 * rail cells and link positions, and GetWaypoint hands trains a VehicleWaypoint on a rail cell.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// ExecuteInEditMode makes Start also run in the editor, so the parent lookup happens there too.
/// </summary>
[ExecuteInEditMode]
public class TrainStationHelper : MonoBehaviour {
    public UnityEvent trainPrepareToLeave = null;
    public UnityEvent trainPrepareToEnter = null;
    public UnityEvent stationDoorOpen = null;
    public UnityEvent stationDoorClose = null;
    public UnityEvent resetTrainStation = null;
    public UnityEvent startTrainAnimation = null;
    public List<GameObject> peepModels;

    public List<Transform> linkPosition;
    public List<Transform> railCells;

    BuildingComponent_TrainStation trainStation;

    public bool getRailCells = false;
    void Start() {
        this.trainStation = this.transform.parent.GetComponent<BuildingComponent_TrainStation>();
    }

    public void StartTrain() {
        if (this.trainStation == null) {
            return;
        }
        this.trainStation.UpdateTrain();
    }

    public void HidePeeps() {
        this.trainStation.HidePeeps();
    }

    public void ShowRandomPeeps() {
        this.trainStation.ShowRandopPeeps();
    }

    public void AnounceComming(bool forceLeave = false) {
        if (this.trainStation == null) {
            return;
        }

        // waitForConductor stays set until ConductorAvailable clears it. forceLeave picks the
        // start-train event instead of the prepare-to-enter one.
        this.trainStation.waitForConductor = true;

        if(forceLeave)
        {
            if (this.startTrainAnimation != null) startTrainAnimation.Invoke();
        }
        else
        {
            if (this.trainPrepareToEnter != null) trainPrepareToEnter.Invoke();
        }
         
    }

    public void ConductorAvailable() {
        if (this.trainStation == null) {
            return;
        }
        this.trainStation.waitForConductor = false;
    }

    void GetRailCells() {
        TrainStationRail[] childComps = this.GetComponentsInChildren<TrainStationRail>();
        // railCells is rebuilt on each call, while linkPosition is only appended to. Each child is
        // linked back to this helper.
        this.railCells = new List<Transform>();

        for (int i = 0; i < childComps.Length; i++) {
            childComps[i].trainStation = this;
            if (childComps[i].isRail) {
                this.railCells.Add(childComps[i].transform);
            }
            else {
                this.linkPosition.Add(childComps[i].transform);
            }
        }
    }

    public void DoorOpen() {
        if (stationDoorOpen == null) {
            return;
        }
        stationDoorOpen.Invoke();
    }

    public void DoorClose() {
        if (stationDoorClose == null) {
            return;
        }
        stationDoorClose.Invoke();
    }

    public VehicleWaypoint GetWaypoint(int cell) {
        VehicleWaypoint vehicleWaypoint = this.railCells[cell].GetComponent<VehicleWaypoint>();

        if (vehicleWaypoint != null) {
            return vehicleWaypoint;
        }

        // A missing waypoint is added to the rail cell, so later calls for the same cell return
        // that same component.
        return this.railCells[cell].gameObject.AddComponent<VehicleWaypoint>();
    }
}
