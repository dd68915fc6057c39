/*
 * Drives one enemy in the shooter minigame. It follows a list of waypoints, may fire one bullet at
 * the player's ship during its path, and then flies straight on until it leaves the play area.
 * Init copies stats, takes the manager singleton and activates the object. StartMove, which does
 * nothing unless the manager is running, enables Update and loads the waypoints. Movement is
 * applied to the parent transform while this transform only turns. OnReset returns the enemy to an
 * inactive, idle state so it can be reused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class GalagaEnemy : MonoBehaviour
{
    [HideInInspector]
    public bool dead = false;
    [HideInInspector]
    public Gfx2DRect Rect2D;

    public UnityEvent onDestroy;

    protected List<Vector2> path = new List<Vector2>();

    protected int currentHp;
    protected float currentMoveSpeed;
    protected float currentRotationSpeed;
    protected MinigameGalagaProperties.EnemyStats stats;

    protected MinigameGalagaManager manager;
    protected MinigameGalagaManager.EnemyTier tier;

    protected bool fired;
    public GameObject explosionPrefab;

    public virtual void Init(MinigameGalagaProperties.EnemyStats _stats,MinigameGalagaManager.EnemyTier _tier)
    {
        Rect2D = GetComponent<Gfx2DRect>();
        currentHp = _stats.hp;
        currentMoveSpeed = _stats.moveSpeed;
        currentRotationSpeed = _stats.rotationSpeed;
        stats = _stats;
        manager = MinigameGalagaManager.galagaInstance;
        tier = _tier;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Re-runs the full Init with the stored stats and tier, but only if an earlier Init has
    /// supplied stats.
    /// </summary>
    public void Init()
    {
        if (stats != null)
        {
            Init(stats, tier);
        }
    }

    public virtual void Hit()
    {
        // Each hit removes one hit point, and CheckHP decides whether that was fatal.
        currentHp--;
        CheckHP();
        if (dead)
        {
            if (explosionPrefab)
            {
                GameObject explosion = GameObject.Instantiate(explosionPrefab, transform.parent.parent);
                explosion.transform.position = transform.parent.position;
            }
            // Bosses are not pooled: their boss health display is zeroed and the whole parent
            // object is destroyed. Other enemies are only reported and deactivated.
            if (tier != MinigameGalagaManager.EnemyTier.Boss)
            {
                manager.EnemyDestroyed(this);
                gameObject.SetActive(false);
            }
            else
            {
                manager.SetBosHP(0f);
                Destroy(transform.parent.gameObject);
            }
        }
    }

    protected virtual void CheckHP()
    {
        // At zero or fewer hit points, the manager is told of the kill, awards points and plays
        // the sound for this tier, and then onDestroy listeners run.
        if (currentHp <= 0)
        {
            manager.EnemyDestroyed(this);
            manager.AddPoints(tier);
            manager.BugDestroySound(tier);
            if (onDestroy != null)
            {
                onDestroy.Invoke();
            }
        }
    }

    void Awake()
    {
        // Update stays off until StartMove, so a freshly spawned or reset enemy neither moves nor
        // fires.
        enabled = false;
    }

    public void StartMove(GalagaPath generatedPath)
    {
        if (manager.state != MinigameGalagaManager.MinigameState.Running) return;
        enabled = true;
        willFire = false;
        fired = false;
        // The waypoints are copied because Move removes reached points, and GetPath returns the
        // path's own cached list.
        path = new List<Vector2>(generatedPath.GetPath());
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (manager.paused)
        {
            return;
        }
        // Local z is forced to -0.1 on every frame.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -0.1f);
        if (path.Count > 0)
        {
            Move();
            if (willFire && !fired)
            {
                TryToFire();
            }
        }
        else
        {
            // With no waypoints left, the enemy keeps flying along its current facing.
            transform.parent.position += transform.up * Time.deltaTime * currentMoveSpeed;
            // The bounds are in the parent's local coordinates: y outside -0.1 to 1.1, or x
            // outside 0 to 1.
            if (transform.parent.localPosition.y < -0.1f || transform.parent.localPosition.y > 1.1f || transform.parent.localPosition.x < 0 || transform.parent.localPosition.x > 1)
            {
                if (tier != MinigameGalagaManager.EnemyTier.Boss)
                {
                    manager.EnemyDestroyed(this);
                }
                else
                {
                    manager.SetBosHP(0f);
                    Destroy(transform.parent.gameObject);
                }
            }
        }
    }

    protected virtual void TryToFire()
    {
        // The enemy fires only when it is within 50 units of the ship vertically and its parent's
        // local x lies strictly between 0.3 and 1. Setting fired allows one shot per StartMove.
        if (Mathf.Abs(this.transform.position.y - manager.playerShip.transform.position.y) < 50)
        {
            if (this.transform.parent.localPosition.x > 0.3)
            {
                if (this.transform.parent.localPosition.x < 1)
                {
                    fired = true;
                    GameObject bullet = manager.GetBulletFromEnemyPool();
                    bullet.transform.position = transform.parent.position;
                    bullet.transform.localPosition = new Vector3(bullet.transform.localPosition.x, bullet.transform.localPosition.y, -1f);
                    // The direction is aimed at the ship's position at the moment of firing, and
                    // the bullet does not home in afterwards.
                    Vector3 direction = (manager.playerShip.transform.position - this.transform.position).normalized;
                    bullet.GetComponent<MinigameGalagaProjectile>().Fire(MinigameGalagaProjectile.ProjectileType.Enemy, direction, manager.GetEnemyBulletSpeed());
                }
            }
        }
    }

    public void OnReset()
    {
        var rect2D = this.gameObject.GetComponent<Gfx2DRect>();
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
        this.enabled = false;
        willFire = false;
        fired = false;
        dead = false;
        // This reads stats, so an Init with stats must have run before OnReset.
        currentHp = stats.hp;
        path = new List<Vector2>();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-rolled at every reached waypoint, so the decision to fire applies to the leg toward the
    /// next waypoint.
    /// </summary>
    private bool willFire;
    private Vector3 adjustFirstPos;

    private void Move()
    {
        Vector3 targetPosition = new Vector3(path[0].x,path[0].y, this.transform.position.z);
        // The facing blends toward the target at a rate of deltaTime times rotation speed, so
        // turns are gradual and the enemy always moves along its current facing.
        this.transform.up = Vector3.Lerp (this.transform.up, Vector3.Normalize (targetPosition - this.transform.position), (Time.deltaTime * currentRotationSpeed));
        transform.parent.position += transform.up * Time.deltaTime * currentMoveSpeed;
        // A waypoint counts as reached when the enemy is within stopThreshold of it in the x and y
        // plane.
        if (Vector2.Distance(transform.position, path[0]) < stats.stopThreshold)
        {
            path.RemoveAt(0);
            // The chance comes from the manager's stats for this tier. For example, a fireChance
            // of 0.25 arms firing on about one waypoint in four.
            willFire = UnityEngine.Random.Range(0f, 1f) < manager.GetStatsForEnemy(tier).fireChance ? true : false;
        }
    }


}
