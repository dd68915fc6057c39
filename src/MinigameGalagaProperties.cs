/*
 * Holds the tuning data for the Galaga minigame as a project asset: player stats, enemy entries
 * per tier, spawn timing, power-up and boss settings, and sound events. Enemy lookups go by tier,
 * taking the first matching entry in the enemies list. Stats handed out are a fresh copy whose
 * fire chance is raised with the level, so the stored asset values stay unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GalagaMinigameAsset", menuName = "MiniGames/GalagaMinigameAsset")]
public class MinigameGalagaProperties : MinigameProperties
{
  [Header("Minigame Galaga")]
  public MinigameIdEnum minigameID;
  public PlayerStats playerStats;
  public List<GalagaEnemyProperties> enemies;
  public DifficultyRampingProperties rampingProperties;
  public GameObject enemyProjectile;
  public GameObject powerUpPrefab;
  public SoundProperties soundProperties;
  public float spawnInterval = 0.2f;
  public float waveSpawnInterval = 5f;
  public int enemiesInWave = 10;
  public float enemyProjectileSpeed = 100f;
  public int playerLives = 3;
  public float playerSpawnDelay = 2f;
  public float powerUpDuration = 10f;
  public float powerUpSpeed = 200f;
  [Range(0.0f, 1f)]
  public float powerUpFireSpeedDecMultiplier = 0.5f;
  public float timeBetweenPowerUps = 20f;
  public float firstPowerUpAfter = 10f;
  public int maxPowerUps = 3;
  public float bossLifetime;
  public float bossFireInterval = 2f;
  public float counterTurnRed = 10f;

  /// <summary>
  /// Returns the prefab of the first entry whose tier matches, or null when no entry has that tier.
  /// </summary>
  public GameObject GetEnemy(MinigameGalagaManager.EnemyTier tier)
  {
    foreach (GalagaEnemyProperties enemy in this.enemies)
    {
      if (enemy.tier == tier)
        return enemy.prefab;
    }
    return (GameObject) null;
  }

  /// <summary>
  /// Same first-match lookup as GetEnemy, but returns a level-ramped copy of the stats, or null
  /// when the tier is absent.
  /// </summary>
  public EnemyStats GetEnemyStats(MinigameGalagaManager.EnemyTier tier, int level)
  {
    foreach (GalagaEnemyProperties enemy in this.enemies)
    {
      if (enemy.tier == tier)
        return this.AddDifficultyRamping(enemy.stats, level);
    }
    return (EnemyStats) null;
  }

  /// <summary>
  /// Raises fire chance by base times multiplier times level and clamps it into 0..1.
  /// </summary>
  private EnemyStats AddDifficultyRamping(EnemyStats stats, int level)
  {
    EnemyStats enemyStats = new EnemyStats(stats);
    // Example: base 0.1, multiplier 0.2, level 3 gives 0.1 + 0.1 * 0.2 * 3 = 0.16; at level 0 the
    // chance is unchanged.
    enemyStats.fireChance += (float) ((double) stats.fireChance * (double) this.rampingProperties.attackChanceMultiplier * (double) level);
    enemyStats.fireChance = Mathf.Clamp01(enemyStats.fireChance);
    return enemyStats;
  }

  public string GetFireFx()
  {
    // The integer Random.Range excludes its upper bound, so any list entry can be picked; the list
    // needs at least one entry.
    return this.soundProperties.playerFire[Random.Range(0, this.soundProperties.playerFire.Count)].Value;
  }

  [System.Serializable]
  public class SoundProperties
  {
    public List<AudioEventIdEnum> playerFire;
    public MusicCategIdEnum ambient;
    public AudioEventIdEnum bugsDeathSound;
    public AudioEventIdEnum bossDeathSound;
    public AudioEventIdEnum powerUpSound;
    public AudioEventIdEnum playerDead;
    public AudioEventIdEnum gameOver;
    public MusicCategIdEnum creditsMusic1;
    public MusicCategIdEnum creditsMusic2;
    public AudioEventIdEnum minigameStart;
  }

  [System.Serializable]
  public class PlayerStats
  {
    public GameObject playerShip;
    public GameObject playerBullet;
    public int maxBulletsForPlayer = 2;
    public float playerRateOfFire = 1f;
    public float playerBulletSpeed = 150f;
  }

  [System.Serializable]
  public class EnemyStats
  {
    public int hp;
    public int killPoints;
    public float moveSpeed;
    public float rotationSpeed;
    [Range(0.0f, 1f)]
    public float fireChance;
    public float stopThreshold;

    public EnemyStats()
    {
    }

    /// <summary>
    /// Copy constructor used by AddDifficultyRamping so ramping writes to the copy, not to the
    /// asset's stats.
    /// </summary>
    public EnemyStats(EnemyStats stats)
    {
      this.hp = stats.hp;
      this.moveSpeed = stats.moveSpeed;
      this.rotationSpeed = stats.rotationSpeed;
      this.stopThreshold = stats.stopThreshold;
      this.fireChance = stats.fireChance;
    }
  }

  [System.Serializable]
  public class DifficultyRampingProperties
  {
    public float attackChanceMultiplier = 0.2f;
    public float waveIntervalRamping = 2f;
  }

  [System.Serializable]
  public class GalagaEnemyProperties
  {
    public string name;
    public MinigameGalagaManager.EnemyTier tier;
    public GameObject prefab;
    public EnemyStats stats;
  }
}
