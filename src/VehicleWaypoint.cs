using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point of a route followed by trains, wagons or animals. A route is a list of these, walked
/// through their positions in order.
/// </summary>
public class VehicleWaypoint : MonoBehaviour
{
    /// <summary>
    /// Length of the route's polyline.
    /// </summary>
    public static float GetLength(List<VehicleWaypoint> route)
    {
        float length = 0.0f;
        for (int i = 0; route != null && i < route.Count - 1; i++)
        {
            length += Vector3.Distance(route[i].transform.position, route[i + 1].transform.position);
        }
        return length;
    }

    /// <summary>
    /// The point at the given distance along the route, clamped to its ends, and the direction of
    /// the segment it lies on.
    /// </summary>
    public static Vector3 GetPosition(List<VehicleWaypoint> route, float distance, out Vector3 direction)
    {
        direction = Vector3.zero;
        if (route == null || route.Count == 0)
        {
            return Vector3.zero;
        }
        for (int i = 0; i < route.Count - 1; i++)
        {
            Vector3 from = route[i].transform.position;
            Vector3 segment = route[i + 1].transform.position - from;
            float length = segment.magnitude;
            direction = segment;
            if (distance <= length || i == route.Count - 2)
            {
                return length > 0.0f ? from + segment * Mathf.Clamp01(Mathf.Max(distance, 0.0f) / length) : from;
            }
            distance -= length;
        }
        return route[0].transform.position;
    }
}
