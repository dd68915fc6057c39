using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The route an animal walks: the path's positions (local to ContainerTransform) turned into
/// waypoints, walked forward and, unless circular, back again along returnRoute.
/// </summary>
public class AnimalPath
{
    public Transform ContainerTransform;
    public Vector3[] PathPositions;
    public bool IsCircular;
    /// <summary>
    /// Fish smooth their route into Bezier curves.
    /// </summary>
    public bool UseBezier = true;
    /// <summary>
    /// Walking returnRoute, on the way back of a one-way path.
    /// </summary>
    public bool Returning;
    public List<VehicleWaypoint> forwardRoute;
    public List<VehicleWaypoint> returnRoute;

    public float PathLength
    {
        get { return VehicleWaypoint.GetLength(forwardRoute); }
    }

    /// <summary>
    /// The point at the given distance along the forward or the return route. Past the end a
    /// circular path goes round again and a one-way path stays at its end.
    /// </summary>
    public Vector3 GetPosition(float distance, bool bForward)
    {
        float length = PathLength;
        if (IsCircular && length > 0.0f)
        {
            distance -= Mathf.Floor(distance / length) * length;
        }
        Vector3 direction;
        return VehicleWaypoint.GetPosition(bForward || returnRoute == null ? forwardRoute : returnRoute, distance, out direction);
    }
}
