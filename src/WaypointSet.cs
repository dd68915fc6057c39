using UnityEngine;

/// <summary>
/// A guest queue: its Waypoint children, from the first to the last.
/// </summary>
public class WaypointSet : MonoBehaviour
{
    /// <summary>
    /// Inactive waypoints are included: a barrier waypoint is hidden while a guest pays there.
    /// </summary>
    public Waypoint[] GetWaypoints
    {
        get { return GetComponentsInChildren<Waypoint>(true); }
    }

    /// <summary>
    /// The waypoint where guests join the queue, null for an empty set.
    /// </summary>
    public Waypoint GetStartWaypoint()
    {
        Waypoint[] waypoints = GetWaypoints;
        return waypoints.Length > 0 ? waypoints[0] : null;
    }
}
