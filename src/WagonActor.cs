using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rail car that runs along its path at moveSpeed, from its start to its end or back, and stops
/// there, calling its route-end delegate. TrainActor, the locomotive, drives its wagons' speed.
/// </summary>
public class WagonActor : MonoBehaviour
{
    /// <summary>
    /// The waypoints a car runs through, in order.
    /// </summary>
    public class Path
    {
        public List<VehicleWaypoint> forwardRoute = new List<VehicleWaypoint>();

        public float GetLength()
        {
            return VehicleWaypoint.GetLength(forwardRoute);
        }

        public Vector3 GetEndPosition()
        {
            return forwardRoute[forwardRoute.Count - 1].transform.position;
        }
    }

    public float moveSpeed = 4.0f;

    [HideInInspector]
    public float fProgress;
    [HideInInspector]
    public float routeLength;

    public Path currentPath = new Path();
    protected RouteEndDelegate routeEndDelegate;
    private bool m_bForward = true;

    /// <summary>
    /// The car's running speed.
    /// </summary>
    public float speed { get { return moveSpeed; } }

    public virtual void Spawn(Path path, bool forward, RouteEndDelegate endDelegate, float newSpeed)
    {
        moveSpeed = newSpeed;
        StartRoute(path, forward, endDelegate);
    }

    public virtual void Spawn(Path path, bool forward, RouteEndDelegate endDelegate)
    {
        StartRoute(path, forward, endDelegate);
    }

    void StartRoute(Path path, bool forward, RouteEndDelegate endDelegate)
    {
        currentPath = path;
        m_bForward = forward;
        routeEndDelegate = endDelegate;
        routeLength = path.GetLength();
        fProgress = 0.0f;
        enabled = true;
        UpdateTransform();
    }

    public void SetProgress(float progress)
    {
        fProgress = progress;
        UpdateTransform();
    }

    /// <summary>
    /// Places the car at fProgress along its route, facing the way it runs.
    /// </summary>
    protected void UpdateTransform()
    {
        if (currentPath.forwardRoute == null || currentPath.forwardRoute.Count == 0)
        {
            return;
        }
        Vector3 direction;
        transform.position = VehicleWaypoint.GetPosition(currentPath.forwardRoute, m_bForward ? fProgress : routeLength - fProgress, out direction);
        if (!m_bForward)
        {
            direction = -direction;
        }
        if (direction.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }

    void Update()
    {
        if (currentPath.forwardRoute == null || currentPath.forwardRoute.Count == 0 || moveSpeed <= 0.0f)
        {
            return;
        }
        fProgress += moveSpeed * Time.deltaTime;
        if (fProgress >= routeLength)
        {
            fProgress = routeLength;
            UpdateTransform();
            if (routeEndDelegate != null)
            {
                routeEndDelegate(this);
            }
            enabled = false;
            return;
        }
        UpdateTransform();
    }
}
