/*
 * Empty component with no members, referenced by AnimalsBuildingHelper's WaypointsContainer field.
 */
using UnityEngine;

public class AnimalWaypointsContainer : MonoBehaviour {
}
