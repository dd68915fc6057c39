/*
 * Marks a station child as either a rail cell or a link position.
 */
using UnityEngine;

public class TrainStationRail : MonoBehaviour {
    public TrainStationHelper trainStation;
    public bool isRail;
}
