/*
 * Supplies an enemy flight path as the world positions of the listed transforms. The positions are
 * captured on the first GetPath call and cached afterwards, so later moves of those transforms are
 * not seen.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GalagaPath : MonoBehaviour
{
	public bool updatePath = false;
    public List<Transform> path = new List<Transform>();
    private List<Vector2> pathPoints = new List<Vector2>();

    public List<Vector2> GetPath()
    {
        if (pathPoints.Count == 0)
        {
            foreach (Transform point in path)
            {
                pathPoints.Add(point.position);
            }
        }
        return pathPoints;
    }
}
