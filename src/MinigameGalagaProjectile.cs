/*
 * Moves a projectile in a straight line while the minigame is unpaused, and deactivates it when it
 * leaves the play area or hits its target. Fire sets its type, direction and speed, then activates
 * it. Player shots that end lower the manager's bulletsCount; enemy shots that touch the player
 * call PlayerDestroyed unless the player is invincible.
 */
using UnityEngine;

public class MinigameGalagaProjectile : MonoBehaviour
{
    public enum ProjectileType
    {
        Player,
        Enemy
    }

    private ProjectileType projectileType;

    private Vector3 direction;
    private float speed = 5f;

    public void Fire(ProjectileType parentType, Vector3 _direction, float _speed)
    {
        projectileType = parentType;
        direction = _direction;
        speed = _speed;
        direction.z = 0.0f; // flatten fire direction to 2D
        gameObject.SetActive(true);
    }

    void Update()
    {
        if(MinigameGalagaManager.galagaInstance.paused)
            return;
        
        // Scaled by deltaTime, so speed is in units per second: speed 5 over a 0.02 s frame moves
        // 0.1 units.
        transform.position += (direction * speed) * Time.deltaTime;
        CheckOutsite();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        switch (projectileType)
        {
            case ProjectileType.Player:
                GalagaEnemy galagaEnemy = collision.GetComponent<GalagaEnemy>();
                if(galagaEnemy)
                {
                    // Only enemies with local y below 1 can be hit, so shots pass through enemies
                    // above that line.
                    if(galagaEnemy.transform.localPosition.y < 1)
                    {
                        galagaEnemy.Hit();
                        DestroyPlayerBullet();
                    }
                }
            break;

            case ProjectileType.Enemy:
                if(!MinigameGalagaManager.galagaInstance.IsInvincible())
                {
                    MinigameGalagaPlayer galagaPlayer = collision.GetComponent<MinigameGalagaPlayer>();
                    if(galagaPlayer)
                    {
                        gameObject.SetActive(false);
                        MinigameGalagaManager.galagaInstance.PlayerDestroyed();
                    }
                }
            break;
        }
    }

    void DestroyPlayerBullet()
    {
        // Both the hit path and the out-of-bounds path come here, keeping the count of live player
        // bullets matched.
        MinigameGalagaManager.galagaInstance.bulletsCount--;
        gameObject.SetActive(false);
    }

    void CheckOutsite()
    {
        // The shot ends only 0.2 past the 0 to 1 local range on either axis.
        if(transform.localPosition.y < -0.2 || transform.localPosition.y > 1.2 || transform.localPosition.x < -0.2 || transform.localPosition.x > 1.2)
        {
            if(projectileType == ProjectileType.Player)
                DestroyPlayerBullet();
            else
                gameObject.SetActive(false);
        }
    }
}
