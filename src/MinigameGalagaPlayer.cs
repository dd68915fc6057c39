/*
 * Ends a run on collision: an enemy touching the player ship is reported to the shared Galaga
 * manager.
 */
using UnityEngine;
using UnityEngine.Events;
public class MinigameGalagaPlayer : MonoBehaviour
{
  public UnityEvent onDestroy;
  public GameObject explosionPrefab;
  public Gfx2DMesh_Sprite trail;
  public GameObject upgradeTrail;
  public Transform shootPosition;
  private void OnTriggerEnter2D(Collider2D collision)
  {
    GalagaEnemy galagaEnemy = collision.GetComponent<GalagaEnemy>();
    // Both reports are skipped while the manager reports invincibility, so the enemy survives the
    // touch.
    if ((bool) (Object) galagaEnemy && !MinigameGalagaManager.galagaInstance.IsInvincible())
    {
      MinigameGalagaManager.galagaInstance.EnemyDestroyed(galagaEnemy);
      MinigameGalagaManager.galagaInstance.PlayerDestroyed();
    }
  }
}
