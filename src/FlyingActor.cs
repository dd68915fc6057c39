/*
 * Flies a unit across the scene in a straight line. Spawn places it at a spawn point, aims it
 * toward the world origin with a random yaw offset, and sets a constant velocity toward a point
 * minDist ahead. Update moves it each frame and unspawns it once it is at least minDist from where
 * it started, handing it back to the CharacterManager and disabling it.
 */
using UnityEngine;

public partial class FlyingActor : ActorBase
{
    public Vector2 minMaxSpeed = Vector2.zero;
    public int type;

    protected float minDist;
    protected Vector3 targetPoint;
    protected float speedMag;
    private float dbgAngle;
    private float dbgAngle2;
    protected Vector3 speed = Vector3.zero;
    protected Vector3 spawnPoint = Vector3.zero;
    public float probability = 100f;

    private Plane groundPlane = new Plane();

    /// <summary>
    /// Returns 1.1 times the diagonal of a rectangle orthoSize*2 tall and aspectRatio times as
    /// wide; e.g. size 5 and aspect 2 give 10 by 20, a diagonal of about 22.4 and a result of about
    /// 24.6.
    /// </summary>
    public float GetCameraRadius(float orthoSize, float aspectRatio)
    {
        float halfVert = orthoSize * 2f;
        float halfHoriz = halfVert * aspectRatio;
        return Mathf.Sqrt(halfHoriz * halfHoriz + halfVert * halfVert) * 1.1f;
    }

    public virtual float GetHeight()
    {
        Vector2 height = CharacterManager.Instance.characterManagerAsset.flyingUnitsData.flightHeight;
        return Random.Range(height.x, height.y);
    }

    Vector3 GetCameraTargetPoint(float height)
    {
        Camera cam = MainGameObject.Instance.gameplayCamera;
        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        // Intersects the camera's forward ray with a plane at the given height on the world Y
        // axis, with this actor's up as its normal; a ray parallel to or pointing away from the
        // plane logs an error and yields Vector3.zero.
        groundPlane.SetNormalAndPosition(transform.TransformDirection(Vector3.up), Vector3.up * height);
        float distance;
        if (groundPlane.Raycast(ray, out distance))
        {
            return ray.GetPoint(distance);
        }
        Debug.LogError("bullshit camera orientation");
        return Vector3.zero;
    }

    public virtual void Spawn()
    {
        float spawnAngle;

        GetSpawnParams(out spawnPoint, out spawnAngle, out minDist);
        dbgAngle = spawnAngle;

        transform.localPosition = spawnPoint;
        // Facing comes from the direction to the world origin, then pitch and roll are zeroed so
        // only yaw remains before a random offset of up to directionDelta either way is added.
        transform.LookAt(Vector3.zero, Vector3.up);

        Vector3 direction = transform.localEulerAngles;
        direction.x = 0;
        direction.z = 0;
        
        // direction variation
        float dir = Random.Range(-1f, 1f) * CharacterManager.Instance.characterManagerAsset.flyingUnitsData.directionDelta;
        direction.y += dir;
        transform.localEulerAngles = direction;
        
        // speed generate
        speedMag = Random.Range(minMaxSpeed.x, minMaxSpeed.y);
        
        // compute target = in direction of view distance minDist
        targetPoint = transform.TransformPoint(Vector3.forward * minDist);

        // Velocity points at targetPoint with magnitude speedMag and stays constant until unspawn.
        speed = ((targetPoint - spawnPoint).normalized) * speedMag;

        dbgAngle2 = Mathf.Atan2(speed.z, speed.x);
        gameObject.SetActive(true);
    }    

    protected virtual void Update()
    {
        // move
        transform.localPosition += speed * Time.deltaTime;

        // unspawn when far enough
        float dist = Vector3.Distance(transform.localPosition, spawnPoint);
        // The unit keeps flying while closer than minDist to its spawn point.
        if (dist < minDist)
        {
            return;
        }

        Unspawn();
    }

    public void Unspawn()
    {
        CharacterManager.Instance.DisposeActor(this);
        gameObject.SetActive(false);
    }
}
