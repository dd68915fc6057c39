/*
 * Fish actor that swims along a smoothed Bezier curve instead of straight segments. Init may close
 * the path, then builds Bezier control data from the positions and samples points along each cubic
 * segment. Only after that does it run the base Init, whose call to the CreateRouteFromPath
 * override turns those samples into waypoint objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalActor_Fish : AnimalActor
{
    /// <summary>
    /// Sampled curve points; they must be filled before base.Init, which reads them when UseBezier
    /// is set.
    /// </summary>
    public List<Vector3> bezierSegments;
    BezierData bezierData;
    /// <summary>
    /// Curve-parameter step within each segment: 0.02 gives 50 samples per cubic segment.
    /// </summary>
    public float step = 0.02F;

    public override void Init()
    {
        bezierSegments = new List<Vector3>();
        // Circular paths get the first two positions appended, e.g. A,B,C becomes A,B,C,A,B, so
        // the curve continues through the start.
        if (CurrentPath.IsCircular)
        {
            Vector3[] _temp = new Vector3[CurrentPath.PathPositions.Length + 2];
            for (int i = 0; i < CurrentPath.PathPositions.Length; i++)
            {
                _temp[i] = CurrentPath.PathPositions[i];
            }
            _temp[_temp.Length - 2] = CurrentPath.PathPositions[0];
            _temp[_temp.Length - 1] = CurrentPath.PathPositions[1];
            CurrentPath.PathPositions = new Vector3[_temp.Length];
            CurrentPath.PathPositions = _temp;
        }
        
        bezierData = BezierData.CreateBezierData(CurrentPath.PathPositions);
        bezierSegments = GetBezierSegments(step, bezierData);
        base.Init();
    }

    List<Vector3> GetBezierSegments(float step, BezierData bezierData)
    {
        List<Vector3> bezierSegments = new List<Vector3>();
        // Consecutive cubic segments share end points, so each segment uses four points starting
        // at every third index. t runs from 0 up to but not including 1, so a segment's end point
        // is sampled only as the next segment's first point.
        for (int i = 0; i < bezierData.Points.Count - 3; i += 3)
        {
            Vector3 lastPoint = bezierData.Points[i];
            int divisions = Mathf.FloorToInt(1f / step);
            for (int d = 0; d < divisions; d++)
            {
                float t = d * step;
                Vector3 point = Bezier.GetPoint(bezierData.Points[i], bezierData.Points[i + 1], bezierData.Points[i + 2], bezierData.Points[i + 3], t);
                bezierSegments.Add(point);
            }
        }
        return bezierSegments;
    }

    public override void CreateRouteFromPath()
    {
        List<VehicleWaypoint> _vwList = new List<VehicleWaypoint>();

        // Sampled curve points are used only with UseBezier and more than one position; otherwise
        // there is one waypoint per raw position, as in the base class.
        if (CurrentPath.UseBezier && CurrentPath.PathPositions.Length > 1)
        {
            for (int i = 0; i < bezierSegments.Count; i++)
            {
                GameObject _waypoint = GameObject.Instantiate(AnimalsManager.Instance.AnimalWaypointPrefab);
                _waypoint.name = GetType().ToString() + "_Waypoint_" + (i + 1);
                _waypoint.transform.SetParent(CurrentPath.ContainerTransform);
                _waypoint.transform.localPosition = bezierSegments[i];
                _vwList.Add(_waypoint.GetComponent<VehicleWaypoint>());
            }
        }
        else
        {
            for (int i = 0; i < CurrentPath.PathPositions.Length; i++)
            {
                GameObject _waypoint = GameObject.Instantiate(AnimalsManager.Instance.AnimalWaypointPrefab);
                _waypoint.name = GetType().ToString() + "_Waypoint_" + (i + 1);
                _waypoint.transform.SetParent(CurrentPath.ContainerTransform);
                _waypoint.transform.localPosition = CurrentPath.PathPositions[i];
                _vwList.Add(_waypoint.GetComponent<VehicleWaypoint>());
            }
        }

        CurrentPath.forwardRoute = _vwList;
    }
}
