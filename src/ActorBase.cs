using UnityEngine;

/// <summary>
/// Base of the scenery actors that are not park walkers: flying units crossing the view and the
/// figures on rides.
/// </summary>
public class ActorBase : MonoBehaviour
{
    /// <summary>
    /// Called when the actor's animator is back in its main state.
    /// </summary>
    public virtual void OnEnterMainState()
    {
    }

    /// <summary>
    /// Start of a flight across the view, in local coordinates: a point at flight height on a ring
    /// round the origin wide enough to lie outside the gameplay camera's view, its angle on the
    /// ring in degrees, and the distance to fly to cross the ring and leave the view again.
    /// </summary>
    protected void GetSpawnParams(out Vector3 spawnPoint, out float spawnAngle, out float minDist)
    {
        Camera cam = MainGameObject.Instance.gameplayCamera;
        Vector2 height = CharacterManager.Instance.characterManagerAsset.flyingUnitsData.flightHeight;
        float y = Random.Range(height.x, height.y);

        // The point the camera looks at, at flight height, and the radius of what it shows.
        Vector3 viewCenter = Vector3.zero;
        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        float distance;
        if (new Plane(Vector3.up, Vector3.up * y).Raycast(ray, out distance))
        {
            viewCenter = ray.GetPoint(distance);
        }
        float halfVert = cam.orthographicSize;
        float halfHoriz = halfVert * cam.aspect;
        float viewRadius = Mathf.Sqrt(halfHoriz * halfHoriz + halfVert * halfVert);

        float radius = new Vector2(viewCenter.x, viewCenter.z).magnitude + viewRadius * 1.1f;
        spawnAngle = Random.Range(0.0f, 360.0f);
        float rad = spawnAngle * Mathf.Deg2Rad;
        spawnPoint = new Vector3(Mathf.Cos(rad) * radius, y, Mathf.Sin(rad) * radius);
        minDist = 2.0f * radius;
    }
}
