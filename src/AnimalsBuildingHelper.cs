/*
 * Component holding a list of animal waypoint paths and a container reference; its Start does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnimalsBuildingHelper : MonoBehaviour {
    public List<AnimalsWaypoints> Paths;
    public AnimalWaypointsContainer WaypointsContainer;

    private void Start()
    {
    }
}
