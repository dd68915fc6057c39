using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cubic Bezier maths.
/// </summary>
public static class Bezier
{
    /// <summary>
    /// Point at t (0..1) of the cubic curve that starts at p0, ends at p3 and is pulled towards the
    /// control points p1 and p2. t is clamped.
    /// </summary>
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }
}

/// <summary>
/// Control points of a smooth curve through a list of positions, as consecutive cubic segments:
/// Points holds position 0, two control points, position 1, two control points, position 2 and so
/// on, so segment k uses Points[3k] to Points[3k + 3] and shares its end point with the next one.
/// </summary>
public class BezierData
{
    public List<Vector3> Points = new List<Vector3>();

    /// <summary>
    /// The curve passes through every position. The tangent at a position follows the direction
    /// from the previous position to the next one (Catmull-Rom), and the first and last positions
    /// use themselves as the missing neighbour. No positions give no points.
    /// </summary>
    public static BezierData CreateBezierData(Vector3[] positions)
    {
        BezierData data = new BezierData();
        int count = positions != null ? positions.Length : 0;
        for (int i = 0; i < count; i++)
        {
            data.Points.Add(positions[i]);
            if (i + 1 < count)
            {
                Vector3 previous = positions[Mathf.Max(i - 1, 0)];
                Vector3 next = positions[i + 1];
                Vector3 afterNext = positions[Mathf.Min(i + 2, count - 1)];
                data.Points.Add(positions[i] + (next - previous) / 6f);
                data.Points.Add(next - (afterNext - positions[i]) / 6f);
            }
        }
        return data;
    }
}
