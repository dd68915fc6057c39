/*
 * Runs a shooter minigame in which the player's ship moves vertically and fires to the right. Init
 * reads the properties asset and builds the pools and UI. Play starts the first wave and the ship,
 * and Update then drives the countdown, firing, power-up spawns and wave spawns each frame.
 * Enemies, projectiles and pickups call back through EnemyDestroyed, PlayerDestroyed, AddPoints
 * and GetPowerup, which adjust shared counters such as activeEnemies, playerLives and score. A
 * boss appears once time runs out and the field is clear, and its destruction or the last lost
 * life leads to GameOver, the animated score window, reward collection and an optional paid retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DorlaBex.UI;

public class MinigameGalagaManager : MinigameManager
{
    public enum MinigameState { WaitOnStart, Running, Done }
    /// <summary>
    /// Order matters: usableTiers is sorted by these values, and maxTier unlocks tiers from First
    /// upward as waves ramp.
    /// </summary>
    public enum EnemyTier { First,Second,Third,Forth,Boss }

    public ScriptableObject minigameProperties;

    public Gfx2DRect gameplayLayer;
    public Gfx2DRect playerSpawn;
    public Gfx2DRect viewRect;

    public List<Transform> spawnPoints;
    public List<GalagaPath> generatedPaths;

    public UI uiVertical;
    public UI uiHorizontal;

    public Color timerNormalColor;
    public Color timerEndColor;

    [Serializable]
    public class UI
    {
        public GameObject parent;
        public Gfx2DMesh_Text startMessage;
        public Gfx2DMesh_Text pauseMesage;
        
        public Gfx2DRect scoreWindow;
        public Gfx2DMesh_Text rewardScore;
        public GameObject scoreWindowCollect;

        public Gfx2DRect newGameWindow;
        public Gfx2DButtonFast newGame;
        public UICost tokensAmount;
        public Gfx2DListCtrl rewardList;

        public Gfx2DListCtrl playerHP;
        public Gfx2DMesh_Text remainingTime;
        public Gfx2DMesh_Text score;

        public CircularFill powerup;

        public FillBar scoreBar;

        public GalagaHpBar bossHp;

        public Gfx2DRect pauseWindow;

        public UICost tokensCost;

        /// <summary>
        /// Puts the layout back into its pre-start state, where only the start message stays
        /// visible and the score and life icons are cleared; Init refills the life icons
        /// afterwards.
        /// </summary>
        public void Reset()
        {
            pauseWindow.gameObject.SetActive(false);
            scoreWindow.gameObject.SetActive(false);
            newGameWindow.gameObject.SetActive(false);
            startMessage.gameObject.SetActive(true);
            powerup.gameObject.SetActive(false);
            bossHp.gameObject.SetActive(false);

            score.SetText("0");
            playerHP.Clear();
        }
    }

    [Serializable]
    public class EnemyPoolElement
    {
        public EnemyTier tier;
        public GalagaEnemy enemy;

        public EnemyPoolElement(EnemyTier tier, GalagaEnemy enemy)
        {
            this.tier = tier;
            this.enemy = enemy;
        }
    }

    public class DifficultyParameters
    {
        public int maxMovingEnemies;
        public float enemyMoveInterval;
    }

    [HideInInspector]
    public MinigameState state;

    [HideInInspector]
    public bool playerFireing;

    [HideInInspector]
    public int bulletsCount;

    [HideInInspector]
    public MinigameGalagaPlayer playerShip;

    [HideInInspector]
    public bool paused;

    [HideInInspector]
    public MinigameGalagaProperties asset;

    /// <summary>
    /// Refers to either uiVertical or uiHorizontal, as chosen by SetupUI from the screen aspect
    /// ratio; all UI updates go through it.
    /// </summary>
    private UI ui;

    /// <summary>
    /// Reusable enemies tagged by tier. SetObjectPools fills it once, AddEnemyToPool grows it on
    /// demand, and nothing here removes entries.
    /// </summary>
    private List<EnemyPoolElement> enemyPool = new List<EnemyPoolElement>();
    private List<GameObject> playerBullets = new List<GameObject>();
    private List<GameObject> enemyBullets = new List<GameObject>();

    private Gfx2DRect playerShipRect;

    // values
    private float rateOfFire;
    /// <summary>
    /// Counts enemies spawned and not yet reported destroyed. At zero, Update may start a new wave
    /// at once, and the boss may spawn once time is up.
    /// </summary>
    private int activeEnemies;
    private bool invincible;
    /// <summary>
    /// currentLevel scales enemy stats through asset.GetEnemyStats, while maxTier caps which
    /// entries of usableTiers a wave may draw from. Both rise together every waveIntervalRamping
    /// waves.
    /// </summary>
    private int currentLevel;
    private Coroutine waveSpawning;
    /// <summary>
    /// Countdown to the next wave. It is set to waveSpawnInterval when a wave starts and
    /// decremented in Update whenever no wave is started.
    /// </summary>
    private float spawnTimer;

    /// <summary>
    /// Stays -1 until Init copies asset.playerLives; SpawnPlayer ends the game when it reaches 0.
    /// </summary>
    private int playerLives = -1;
    private int waveSpawned;
    private int maxTier;
    private int score;
    /// <summary>
    /// True from SpawnPlayer until I_BlinkPlayer shows the ship again; it blocks movement and
    /// firing in the meantime.
    /// </summary>
    private bool playerDead;

    private float currentTime;
    private bool hasPowerUp;
    /// <summary>
    /// Shared timer. It counts down to the next power-up spawn, and while a power-up is active it
    /// also holds the remaining active time read by I_PowerupUI.
    /// </summary>
    private float powerupTime;

    private int powerUpSpawns;
    private float powerUpSpawnTimers;

    /// <summary>
    /// bosWave is true while the boss fight runs. bosSpawned stays true afterwards, so Update can
    /// tell a finished boss fight from one not yet started.
    /// </summary>
    private bool bosWave;
    private bool bosSpawned;

    /// <summary>
    /// Guards OnCollect so rewards are granted once per game.
    /// </summary>
    private bool collected;
    private GameObject boss;

    private List<EnemyTier> usableTiers = new List<EnemyTier>();

    /// <summary>
    /// Last colour applied to the timer text, so SetColors runs only when the colour band changes.
    /// </summary>
    private Color currentColor;

    public static MinigameGalagaManager galagaInstance
    {
        // Null when the shared instance is a different MinigameManager, because 'as' yields null
        // on a failed cast.
        get { return instance as MinigameGalagaManager; }
    }

    private void Update()
    {
        // Nothing advances before Play, after GameOver or while paused.
        if (state != MinigameState.Running || paused)
        {
            return;
        }

        // Boss phase: once time has run out, the boss appears only after every active enemy is
        // gone, and the timer restarts at bossLifetime.
        if (currentTime <= 0 || bosWave)
        {
            if (!bosSpawned && activeEnemies <= 0)
            {
                bosSpawned = true;
                SpawnBoss();
                bosWave = true;

                currentTime = asset.bossLifetime;
            }

            // Once the boss object is destroyed, the else-branch clears bosWave, so this branch
            // ends the game on the following frame. While the boss lives, neither branch fires.
            if (!bosWave && bosSpawned)
            {
                GameOver();
            }
            else if (!boss)
            {
                bosWave = false;
                currentTime = 0;
            }
        }

        currentTime -= Time.deltaTime;
        // Clamped so the display never shows negative time and the boss check above keeps seeing
        // 0.
        currentTime = Mathf.Max(0, currentTime);

        // The colour flips to timerEndColor below counterTurnRed seconds, and this also applies
        // during the boss phase.
        if (currentTime < asset.counterTurnRed)
        {
            if (currentColor != timerEndColor)
            {
                currentColor = timerEndColor;
                ui.remainingTime.SetColors(timerEndColor, timerEndColor, timerEndColor);
            }
        }
        else
        {
            if (currentColor != timerNormalColor)
            {
                currentColor = timerNormalColor;
                ui.remainingTime.SetColors(timerNormalColor, timerNormalColor, timerNormalColor);
            }
        }

        // Truncated to whole seconds, so 12.7 shows as 12.
        ui.remainingTime.SetText(Util.DurationToString((int)currentTime));

        // Called every frame while the fire input is held; PlayerFire applies its own cooldown.
        if (playerFireing)
        {
            PlayerFire();
        }

        // Spawns a power-up every timeBetweenPowerUps seconds until maxPowerUps have appeared, the
        // first after firstPowerUpAfter as set in Play. Because I_PowerupUI reloads powerupTime
        // with powerUpDuration, collecting one makes the next spawn due when that power-up runs
        // out.
        if (powerUpSpawns < asset.maxPowerUps)
        {
            if (powerupTime <= 0)
            {
                SpawnPowerUp();
                powerupTime = asset.timeBetweenPowerUps;
                ++powerUpSpawns;
            }
            else
            {
                powerupTime -= Time.deltaTime;
            }
        }
        else
        {
            // Past the spawn cap the timer still has to run down, since I_PowerupUI waits on it.
            powerupTime -= Time.deltaTime;
        }

        // handle enemy spawn
        if ((activeEnemies == 0 || spawnTimer <= 0) && state == MinigameState.Running && !bosWave && currentTime > 0)
        {
            // StartCoroutine runs the coroutine up to its first yield, which resets spawnTimer and
            // activates one enemy. The condition is therefore false again on the next frame, so
            // only one wave starts. New waves start when the field is empty or waveSpawnInterval
            // has passed, but never in the boss phase or after time is up.
            StartCoroutine(I_SpawnInWaves());

            ++waveSpawned;

            // Difficulty ramp: with waveIntervalRamping 3, waves 1 to 3 use maxTier 0, then
            // maxTier and currentLevel both become 1, and so on. The wave started in Play counts
            // toward this.
            if (waveSpawned == asset.rampingProperties.waveIntervalRamping)
            {
                waveSpawned = 0;
                ++maxTier;
                ++currentLevel;
            }
        }
        else
        {
            spawnTimer -= Time.deltaTime;
        }
    }

    public void Init(BuildingHud content)
    {
        instance = this;
        hud = content;

        // The inspector holds the asset as a plain ScriptableObject. It must be a
        // MinigameGalagaProperties, otherwise asset is null and every later access to it throws.
        asset = minigameProperties as MinigameGalagaProperties;

        usableTiers = new List<EnemyTier>();

        playerLives = asset.playerLives;
        currentTime = asset.minigameDuration;

        // Collects each non-boss tier that has an enemy entry, once each. The sort below orders
        // them First to Forth, so maxTier unlocks the lower tiers first.
        foreach (var enemy in asset.enemies)
        {
            if (!usableTiers.Contains(enemy.tier) && enemy.tier != EnemyTier.Boss)
            {
                usableTiers.Add(enemy.tier);
            }
        }

        SetupUI();

        usableTiers = usableTiers.OrderBy(x => x).ToList();

        ui.remainingTime.SetText(Util.DurationToString((int)currentTime));

        ui.playerHP.Clear();
        // The ship on screen counts as one life, so 3 lives show 2 icons; DeductLives removes one
        // per death.
        for (int i = 0; i < playerLives - 1; ++i)
        {
            ui.playerHP.AddItem(new Gfx2DListItemData());
        }

        // The score bar's three star marks are the last three reward thresholds. With fewer than
        // three rewards the bar is hidden.
        if (asset.rewards.Count >= 3)
        {
            ui.scoreBar.gameObject.SetActive(true);
            ui.scoreBar.SetRewardStages(asset.rewards[asset.rewards.Count - 3].scoreLimit, asset.rewards[asset.rewards.Count - 2].scoreLimit,
                asset.rewards[asset.rewards.Count - 1].scoreLimit);
        }
        else
        {
            ui.scoreBar.gameObject.SetActive(false);
        }
        
        ui.scoreBar.SetFillAmount(0);

        // Pools are built only when empty, so a retry through TryAgain reuses the objects from the
        // first game.
        SetObjectPools();

        ui.scoreBar.UpdateStars(false, false, false);

        if (NWPDDNA.Instance)
        {
            NWPDDNA.Instance.SendMinigameStartEvent(asset.minigameID.Value, asset.minigameCost);
        }
        ui.remainingTime.SetColors(timerNormalColor, timerNormalColor, timerNormalColor);
        Statistics.OnEventPlayMinigame(asset.minigameID.Value);
    }

    public void Play()
    {
        state = MinigameState.Running;
        ui.startMessage.gameObject.SetActive(false);
        
        // The ship appears after 0.3 s and stays invincible while it blinks in.
        SpawnPlayer(0.3f);
        waveSpawning = StartCoroutine(I_SpawnInWaves());
        // Counts the first wave toward the ramp. Only this coroutine handle is stored, and it is
        // the one OnReset can stop.
        ++waveSpawned;
        

        playerFireing = false;
        powerupTime = asset.firstPowerUpAfter;

        MainGameObject.Instance.gameplayCamera.gameObject.SetActive(false);
    }

    public MinigameGalagaProperties.EnemyStats GetStatsForEnemy(EnemyTier tier)
    {
        return asset.GetEnemyStats(tier, currentLevel);
    }

    public void EnemyDestroyed(GalagaEnemy galagaEnemy)
    {
        // The dead flag makes repeated reports for the same enemy count only once; inactive pooled
        // enemies are ignored.
        if (galagaEnemy.gameObject.activeInHierarchy && !galagaEnemy.dead)
        {
            galagaEnemy.dead = true;
            --activeEnemies;
        }
    }

    public void PlayerDestroyed()
    {
        // Sequence for a death: lose a life, show the explosion at the ship's position, drop one
        // life icon and play the final or normal death sound. SpawnPlayer then either ends the
        // game at 0 lives or schedules a respawn.
        --playerLives;

        if (playerShip.explosionPrefab)
        {
            GameObject temp = Instantiate(playerShip.explosionPrefab, playerShip.transform.parent);
            temp.transform.position = playerShip.transform.position;
        }

        DeductLives();

        if (playerLives == 0)
        {
            AudioManager.Instance.OnEvent(asset.soundProperties.gameOver.Value);
        }
        else
        {
            AudioManager.Instance.OnEvent(asset.soundProperties.playerDead.Value);
        }
        

        if (playerShip.onDestroy != null)
        {
            playerShip.onDestroy.Invoke();
        }

        // The respawn coroutine runs on this manager, so deactivating the ship right afterwards
        // does not stop it; I_BlinkPlayer reactivates the ship.
        SpawnPlayer(asset.playerSpawnDelay);
        playerShip.gameObject.SetActive(false);
    }

    public bool IsInvincible()
    {
        return invincible;
    }

    public void GetPowerup()
    {
        AudioManager.Instance.OnEvent(asset.soundProperties.powerUpSound.Value);
        StartCoroutine(I_PowerupUI());
    }

    public void AddPoints(EnemyTier tier)
    {
        // Uses the first enemy entry whose tier matches.
        for (int i = 0; i < asset.enemies.Count; ++i)
        {
            if (tier == asset.enemies[i].tier)
            {
                score += asset.enemies[i].stats.killPoints;
                break;
            }
        }

        ui.score.SetText(score.ToString());

        // The fill is relative to the top threshold, so a score of 450 with a last limit of 900
        // gives 0.5.
        ui.scoreBar.SetFillAmount(score / ((float)asset.rewards[asset.rewards.Count - 1].scoreLimit));
        
        // Stars use the first three reward entries with an inclusive comparison.
        bool reward1 = score >= asset.rewards[0].scoreLimit ? true : false;
        bool reward2 = score >= asset.rewards[1].scoreLimit ? true : false;
        bool reward3 = score >= asset.rewards[2].scoreLimit ? true : false;

        ui.scoreBar.UpdateStars(reward1, reward2, reward3);
    }

    public void BugDestroySound(EnemyTier tier)
    {
        if (tier != EnemyTier.Boss)
        {
            AudioManager.Instance.OnEvent(asset.soundProperties.bugsDeathSound.Value);
        }
        else
        {
            AudioManager.Instance.OnEvent(asset.soundProperties.bossDeathSound.Value);
        }
    }

    public float GetEnemyBulletSpeed()
    {
        return asset.enemyProjectileSpeed;
    }

    public Vector3 GetRandomSpawnPoint()
    {
        return spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)].position;
    }

    public void GiveResources()
    {
        List<ProductAmount> rewards = new List<ProductAmount>();

        // Walks the thresholds from the highest down and takes the first one the score strictly
        // exceeds. With limits 100, 300 and 600, a score of 350 selects the 300 entry. If no
        // threshold is exceeded, the default reward is used.
        for (int i = asset.rewards.Count - 1; i >= 0; --i)
        {
            if (score > asset.rewards[i].scoreLimit)
            {
                rewards = new List<ProductAmount>();
                
                foreach (var reward in asset.rewards[i].reward)
                {
                    rewards.Add(new ProductAmount(reward.product, reward.amount));
                }

                break;
            }
        }

        if (rewards.Count == 0)
        {
            rewards.Add(new ProductAmount(asset.defaultReward.product, asset.defaultReward.amount));
        }

        // The list is passed by ref, so the asset may modify it or replace it entirely.
        asset.AddLevelRewardMultiplier(ref rewards);

        if (StorageManager.Instance != null)
        {
            foreach (var r in rewards)
            {
                StorageManager.Instance.StoreProduct(r);
            }
        }

        // The star count repeats I_ShowScore's rule for the analytics event.
        int stars = 0;
        if (score >= asset.rewards[2].scoreLimit)
        {
            stars = 3;
        }
        else if (score >= asset.rewards[1].scoreLimit)
        {
            stars = 2;
        }
        else if (score >= asset.rewards[0].scoreLimit)
        {
            stars = 1;
        }

        if (NWPDDNA.Instance)
        {
            // Lives lost is the configured count minus the lives that remain.
            NWPDDNA.Instance.SendMinigameRewardEvent(asset.minigameID.Value, rewards, asset.playerLives - playerLives, stars, score);
        }

        // Rewards fly out from the rows of rewardList. I_ShowScore filled those rows from the same
        // calculation, so row i matches reward i.
        StartCoroutine(I_DisplayRewards(rewards));
    }

    public void MovePlayer(float delta)
    {
        if (playerShipRect == null || !playerShip.gameObject.activeInHierarchy || state == MinigameState.Done || playerDead)
        {
            return;
        }

        // The ship moves only vertically, and KeepInPlayArea clamps its centre.
        float newPos = KeepInPlayArea(playerShipRect.position.y + delta);

        playerShipRect.position = new Vector2(playerShipRect.position.x, newPos);
        playerShipRect.UpdatePosition();
        playerShipRect.RefreshLayout(false);
    }

    public void PlayerFire()
    {
        // rateOfFire is a cooldown. With a power-up, the elapsed time is divided by
        // powerUpFireSpeedDecMultiplier, so a multiplier of 0.5 drains the cooldown twice as fast.
        if (rateOfFire > 0)
        {
            rateOfFire -= Time.deltaTime/(hasPowerUp ? asset.powerUpFireSpeedDecMultiplier : 1);
            return;
        }

        // The cooldown restarts before the checks below, so a shot blocked by the bullet cap or a
        // dead ship still waits a full interval.
        rateOfFire = asset.playerStats.playerRateOfFire;

        if (bulletsCount >= asset.playerStats.maxBulletsForPlayer || !playerShip || !playerShip.gameObject.activeInHierarchy || state != MinigameState.Running 
            || playerDead)
        {
            return;
        }

        GameObject bullet = GetBulletFromPlayerPool();

        AudioManager.Instance.OnEvent(asset.soundProperties
            .playerFire[UnityEngine.Random.Range(0, asset.soundProperties.playerFire.Count)].Value);

        // No free bullet: the cooldown is cleared so firing is retried next frame.
        if (bullet == null)
        {
            rateOfFire = 0;
            return;
        }

        bullet.GetComponent<Gfx2DRect>().RefreshLayout();
        bullet.GetComponent<MinigameGalagaProjectile>().
            Fire(MinigameGalagaProjectile.ProjectileType.Player, Vector3.right, asset.playerStats.playerBulletSpeed);
        // The bullet is placed at the muzzle, then its z is forced to -1 to match the pooled
        // objects.
        bullet.transform.position = playerShip.shootPosition.position;
        bullet.transform.localPosition = new Vector3(bullet.transform.localPosition.x, bullet.transform.localPosition.y, -1);
        bullet.SetActive(true);

        // Together with the cap check above, bulletsCount limits how many shots are in flight.
        ++bulletsCount;
    }

    public GameObject GetBulletFromPlayerPool()
    {
        // While the pool is below maxBulletsForPlayer, a new bullet is made even if inactive ones
        // exist. At the cap, inactive bullets are reused, and null means all of them are in
        // flight.
        if (playerBullets.Count < asset.playerStats.maxBulletsForPlayer)
        {
            playerBullets.Add(Instantiate(asset.playerStats.playerBullet, gameplayLayer.transform));
            return playerBullets[playerBullets.Count - 1];
        }

        foreach (var bullet in playerBullets)
        {
            if (!bullet.activeInHierarchy)
                return bullet;
        }

        return null;
    }

    public GameObject GetBulletFromEnemyPool()
    {
        // Enemy bullets have no cap: an inactive one is reused, otherwise the pool grows.
        foreach (var bullet in enemyBullets)
        {
            if (!bullet.activeInHierarchy)
                return bullet;
        }

        GameObject temp = Instantiate(asset.enemyProjectile, gameplayLayer.transform);
        enemyBullets.Add(temp);

        return enemyBullets[enemyBullets.Count - 1];
    }

    /// <summary>
    /// Returns to WaitOnStart without destroying pooled objects. It does not restore lives or the
    /// timer, which Init sets, so TryAgain calls Init after this.
    /// </summary>
    public void OnReset()
    {
        collected = false;

        playerFireing = false;
        invincible = false;
        playerDead = false;
        hasPowerUp = false;
        bosWave = false;
        bosSpawned = false;
        paused = false;

        bulletsCount = 0;
        activeEnemies = 0;
        currentLevel = 0;
        maxTier = 0;
        waveSpawned = 0;
        score = 0;
        powerupTime = 0;
        powerUpSpawns = 0;

        state = MinigameState.WaitOnStart;
        currentColor = timerNormalColor;

        foreach (var bullet in playerBullets)
        {
            bullet.SetActive(false);
        }

        foreach (var bullet in enemyBullets)
        {
            bullet.SetActive(false);
        }

        foreach (var obj in enemyPool)
        {
            obj.enemy.OnReset();
        }

        if (playerShip)
        {
            playerShip.gameObject.SetActive(false);
        }

        if (boss)
        {
            // boss holds the child enemy object, so its spawned parent root is what gets
            // destroyed.
            Destroy(boss.transform.parent.gameObject);
        }
        boss = null;
        
        // Only the wave handle stored by Play is stopped here.
        if (waveSpawning != null)
        {
            StopCoroutine(waveSpawning);
            waveSpawning = null;
        }
        
        SetupUI();
        ui.Reset();
        
        // The layout is refreshed after the UI swap so the chosen layout is arranged.
        GetComponent<Gfx2DRect>().RefreshLayout(true);
        if (hud) ((MinigameGalagaWindow)hud).content.RefreshLayout(true);
    }

    public void SetPause(bool isPaused)
    {
        // Pause requests are ignored before Play and after GameOver.
        if (state != MinigameState.Running)
        {
            return;
        }

        ui.pauseWindow.gameObject.SetActive(isPaused);
        ui.pauseWindow.RefreshLayout();
        paused = isPaused;
    }

    public void OnCollect()
    {
        if (collected)
        {
            return;
        }

        collected = true;
        GiveResources();

        // The try-again screen replaces the score window shortly after collecting.
        StartCoroutine(I_ShowTryAgainScreen(0.2f));

        // The tutorial callback fires once and is then cleared.
        if (TutorialManager.Instance != null && TutorialManager.Instance.OnMinigameCollectDelegate != null)
        {
            TutorialManager.Instance.OnMinigameCollectDelegate();
            TutorialManager.Instance.OnMinigameCollectDelegate = null;
        }
    }

    public void TryAgain()
    {
        // Order matters: the cost is charged only if affordable, OnReset clears the state, Init
        // restores lives, timer and life icons, and Play starts the run.
        if (!StorageManager.Instance.CanAfford(asset.minigameCost))
            return;
        
        StorageManager.Instance.DeductCost(asset.minigameCost);
        OnReset();
        Init(hud);
        Play();
    }

    public void AddToken()
    {
        // During the tutorial, the token building's start time is moved back by one production
        // period, so its production counts as finished.
        if (TutorialManager.Instance.GetCurrentTutorialStage() > 0)
        {
            BuildingComponent_ProdSimple comp = BuildingManager.Instance.tokenBuilding.GetComponent<BuildingComponent_ProdSimple>();
            comp.startTime = TimeManager.UtcTime - comp.GetProductionTime(comp.asset as BuildingComponentAsset_ProdSimple);
        }
        
        MainGameObject.Instance.topBar.buyTokenWindow.Open();
        Vector3 pos = MainGameObject.Instance.topBar.buyTokenWindow.transform.localPosition;
        MainGameObject.Instance.topBar.buyTokenWindow.transform.localPosition = new Vector3(pos.x, pos.y, -35);
        // Refreshes the token display once the purchase window closes.
        StartCoroutine(I_UpdateTokens());
    }

    /// <summary>
    /// amount is a fraction where 1 means full, as SpawnBoss sets it; the bar hides at exactly 0.
    /// </summary>
    public void SetBosHP(float amount)
    {
        ui.bossHp.SetAmount(amount);

        if (amount == 0)
        {
            ui.bossHp.gameObject.SetActive(false);
        }
    }

    public GalagaPath GetRandomPath()
    {
        return generatedPaths[UnityEngine.Random.Range(0, generatedPaths.Count)];
    }

    private void SpawnPowerUp()
    {
        Vector3 position = GetRandomSpawnPoint();
        GameObject powerUp = Instantiate(asset.powerUpPrefab, gameplayLayer.transform);
        powerUp.transform.position = position;
    }

    private void SpawnBoss()
    {
        GameObject obj = Instantiate(asset.GetEnemy(EnemyTier.Boss), gameplayLayer.transform);
        // The boss prefab carries its GalagaEnemy on a child. The parent is positioned, and boss
        // stores the child, which Update tests to detect the boss's destruction.
        GalagaEnemy enemy = obj.GetComponentInChildren<GalagaEnemy>();
        enemy.Init(asset.GetEnemyStats(EnemyTier.Boss, currentLevel), EnemyTier.Boss);
        enemy.transform.parent.position = GetRandomSpawnPoint();
        enemy.StartMove(GetRandomPath());
        boss = enemy.gameObject;

        ui.bossHp.gameObject.SetActive(true);
        ui.bossHp.SetAmount(1);
    }

    private void SetObjectPools()
    {
        // Prewarms enemiesInWave enemies per usable tier with stats for the current level, so 5
        // per wave and 3 tiers give 15. All start inactive at z -1.
        if (enemyPool.Count == 0)
        {
            for (int i = 0; i < asset.enemiesInWave; ++i)
            {
                for (int j = 0; j < usableTiers.Count; ++j)
                {
                    GalagaEnemy enemy = Instantiate(asset.GetEnemy(usableTiers[j]), gameplayLayer.transform).
                        GetComponentInChildren<GalagaEnemy>();
                    enemy.Init(asset.GetEnemyStats(usableTiers[j], currentLevel), usableTiers[j]);
                    enemy.gameObject.SetActive(false);
                    enemy.transform.position = new Vector3(enemy.transform.position.x, enemy.transform.position.y, -1);
                    enemyPool.Add(new EnemyPoolElement(usableTiers[j], enemy));
                }
            }
        }

        // Prewarms enemiesInWave player bullets and twice as many enemy bullets.
        if (playerBullets.Count == 0)
        {
            for (int i = 0; i < asset.enemiesInWave; ++i)
            {
                GameObject bullet = Instantiate(asset.playerStats.playerBullet, gameplayLayer.transform);
                bullet.SetActive(false);
                bullet.transform.position = new Vector3(bullet.transform.position.x, bullet.transform.position.y, -1);
                playerBullets.Add(bullet);
            }
        }

        if (enemyBullets.Count == 0)
        {
            for(int i = 0; i < asset.enemiesInWave*2; ++i)
            {
                GameObject bullet = Instantiate(asset.enemyProjectile, gameplayLayer.transform);
                bullet.SetActive(false);
                bullet.transform.position = new Vector3(bullet.transform.position.x, bullet.transform.position.y, -1);
                enemyBullets.Add(bullet);
            }
        }
    }

    private void SetupUI()
    {
        // An aspect ratio below 1.4 selects uiHorizontal, anything else selects uiVertical, and
        // the unused layout is hidden.
        if (GetComponent<Gfx2DRect>().canvas.screenAspectRatio < 1.4)
        {
            ui = uiHorizontal;

            uiVertical.parent.SetActive(false);
        }
        else
        {
            ui = uiVertical;

            uiHorizontal.parent.SetActive(false);
        }

        ui.parent.SetActive(true);
    }

    private GalagaEnemy GetEnemyFromPool(EnemyTier tier)
    {
        foreach (EnemyPoolElement obj in enemyPool)
        {
            // Returns the first inactive enemy of the tier, and creates a new one when all are in
            // use.
            if (obj.tier == tier && !obj.enemy.gameObject.activeInHierarchy)
            {
                return obj.enemy;
            }
        }

        return AddEnemyToPool(tier);
    }

    private GalagaEnemy AddEnemyToPool(EnemyTier tier)
    {
        GalagaEnemy enemy = Instantiate(asset.GetEnemy(tier), gameplayLayer.transform).GetComponentInChildren<GalagaEnemy>();
        // Stats come from the level that is current when the enemy is created.
        enemy.Init(asset.GetEnemyStats(tier, currentLevel), tier);
        enemy.transform.position = gameplayLayer.transform.position;
        enemy.gameObject.SetActive(false);
        enemyPool.Add(new EnemyPoolElement(tier, enemy));

        return enemy;
    }

    private void DeductLives()
    {
        // With no icons left, which happens on the last life, nothing is removed.
        if (ui.playerHP.itemList.Count == 0)
        {
            return;
        }

        Destroy(ui.playerHP.itemList[ui.playerHP.itemList.Count - 1].gameObject);
        ui.playerHP.itemList.RemoveAt(ui.playerHP.itemList.Count - 1);
    }

    private void SpawnPlayer(float delay = 0f)
    {
        // At 0 lives this ends the game instead of respawning.
        if (playerLives == 0)
        {
            GameOver();
            return;
        }

        // Both flags are set now; I_BlinkPlayer clears playerDead after the delay and invincible
        // after the blinking.
        invincible = true;
        playerDead = true;
        StartCoroutine(I_BlinkPlayer(delay));
    }

    private float KeepInPlayArea(float v)
    {
        // Keeps the whole ship inside viewRect: with a view at y 0 and height 600 and a ship
        // height of 40, the centre stays within 20 to 580.
        return Mathf.Clamp(v, viewRect.position.y + playerShipRect.height / 2, viewRect.position.y + viewRect.height - playerShipRect.height / 2);
    }

    private void GameOver()
    {
        state = MinigameState.Done;
        // Invincible so late hits cost no life; the score window opens after 1 s.
        invincible = true;

        StartCoroutine(I_ShowScore(1));
    }

    private IEnumerator I_UpdateTokens()
    {
        while (MainGameObject.Instance.topBar.buyTokenWindow.gameObject.activeInHierarchy)
        {
            yield return 0;
        }

        ProductAmount tokens = StorageManager.Instance.GetStorageProductAmount(asset.minigameCost.product);
        ui.tokensAmount.Init(tokens);

        if (tokens.amount > 0)
        {
            ui.newGame.SetInteractive(true);
        }
        else
        {
            ui.newGame.SetInteractive(false);
        }
    }

    private IEnumerator I_PowerupUI()
    {
        ui.powerup.gameObject.SetActive(true);

        powerupTime = asset.powerUpDuration;
        hasPowerUp = true;
        playerShip.upgradeTrail.SetActive(true);

        while (powerupTime > 0)
        {
            ui.powerup.SetTime(powerupTime / asset.powerUpDuration);
            yield return 0;
        }

        playerShip.upgradeTrail.SetActive(false);
        hasPowerUp = false;

        ui.powerup.SetTime(0);
        ui.powerup.gameObject.SetActive(false);
    }

    private IEnumerator I_ShowScore(int delay)
    {

        int stars = 0;
        if (score >= asset.rewards[2].scoreLimit)
        {
            stars = 3;
        }
        else if (score >= asset.rewards[1].scoreLimit)
        {
            stars = 2;
        }
        else if (score >= asset.rewards[0].scoreLimit)
        {
            stars = 1;
        }

        Statistics.OnEventCollectMinigame(stars, asset.minigameID.Value);

        // Reaching the top threshold picks creditsMusic1, otherwise creditsMusic2.
        string musicCategID = "";
        if (score >= asset.rewards[asset.rewards.Count - 1].scoreLimit)
        {
            musicCategID = asset.soundProperties.creditsMusic1.Value;
        }
        else
        {
            musicCategID = asset.soundProperties.creditsMusic2.Value;
        }

        yield return new WaitForSeconds((float)delay);        
        AudioManager.Instance.SetMusicCategory(musicCategID,true,true,false);

        List<ProductAmount> rewards = new List<ProductAmount>();

        ui.scoreWindow.gameObject.SetActive(true);
        ui.scoreWindowCollect.SetActive(false);
        ui.scoreWindow.RefreshLayout();

        float done = 0;

        ui.rewardList.Clear();

        // Counts the shown score up over about one second. done grows by the elapsed time each
        // frame until it passes 1, after which the exact score is set.
        while (done <= 1)
        {
            ui.rewardScore.SetText(((int)(score * done)).ToString());
            done += Time.deltaTime;
            yield return 0;
        }

        ui.rewardScore.SetText(score.ToString());

        // Uses the same reward selection as GiveResources, so the listed rows match what OnCollect
        // grants.
        for (int i = asset.rewards.Count - 1; i >= 0; --i)
        {
            if (score > asset.rewards[i].scoreLimit)
            {
                rewards = new List<ProductAmount>();
                
                foreach (var reward in asset.rewards[i].reward)
                {
                    rewards.Add(new ProductAmount(reward.product, reward.amount));
                }

                break;
            }
        }

        if (rewards.Count == 0)
        {
            rewards.Add(new ProductAmount(asset.defaultReward.product, asset.defaultReward.amount));
        }

        asset.AddLevelRewardMultiplier(ref rewards);

        yield return new WaitForSeconds(0.5f);

        foreach (var r in rewards)
        {
            ui.rewardList.AddItem(new RewardListItemData(r, RewardStatusEnum.accepted));
        }
        ui.rewardList.Rect2D.RefreshLayout(false);

        // Collect becomes available only after the list is filled, which I_DisplayRewards depends
        // on.
        ui.scoreWindowCollect.SetActive(true);
    }

    private IEnumerator I_SpawnInWaves()
    {
        GalagaPath path = GetRandomPath();
        Vector3 spawnPosition = GetRandomSpawnPoint();
        // Set before the first yield, so Update sees the new interval in the same frame.
        spawnTimer = asset.waveSpawnInterval;

        for (int i = 0; i < asset.enemiesInWave; ++i)
        {
            // The tier index is random in [0, min(maxTier, tier count)). Random.Range with equal
            // bounds returns 0, so maxTier 0 and 1 both give only the first tier.
            GalagaEnemy enemy = GetEnemyFromPool(usableTiers[UnityEngine.Random.Range(0, Mathf.Min(maxTier, usableTiers.Count))]);
            enemy.OnReset();
            // Every enemy in a wave shares one spawn point and path and enters spawnInterval
            // seconds after the previous one; the parent root is moved and turned 180 degrees.
            enemy.transform.parent.position = spawnPosition;
            enemy.transform.parent.localRotation = Quaternion.Euler(0, 0, 180);
            enemy.StartMove(path);
            enemy.gameObject.SetActive(true);
            ++activeEnemies;

            yield return new WaitForSeconds(asset.spawnInterval);
        }

        // Clears the handle so OnReset does not try to stop a finished coroutine.
        waveSpawning = null;
    }

    private IEnumerator I_BlinkPlayer(float delay)
    {
        int times = 4;

        // Timeline: wait for delay, place the ship at playerSpawn (creating it on first use), show
        // it, wait 0.3 s, then blink 4 times at 0.6 s each. With Play's 0.3 s delay, invincibility
        // lasts about 3 s.
        yield return new WaitForSeconds(delay);

        if (playerShip == null)
        {
            playerShip = Instantiate(asset.playerStats.playerShip, gameplayLayer.transform).GetComponent<MinigameGalagaPlayer>();
            playerShipRect = playerShip.GetComponent<Gfx2DRect>();
            playerShipRect.position = playerSpawn.position;
            playerShipRect.RefreshLayout(true);
        }
        else
        {
            playerShipRect.position = playerSpawn.position;
            playerShipRect.RefreshLayout(true);
        }

        Gfx2DMesh_Sprite sprite = playerShip.GetComponent<Gfx2DMesh_Sprite>();
        // The power-up trail reflects a power-up that is still active across the respawn.
        playerShip.upgradeTrail.SetActive(hasPowerUp);
        
        playerDead = false;

        playerShip.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.3f);

        while (times > 0)
        {
            sprite.color.a = 0;

            if (playerShip.trail)
            {
                playerShip.trail.color.a = 0;
            }

            playerShip.upgradeTrail.SetActive(false);

            yield return new WaitForSeconds(0.3f);

            sprite.color.a = 1;

            if (playerShip.trail)
            {
                playerShip.trail.color.a = 1;
            }

            playerShip.upgradeTrail.SetActive(hasPowerUp);

            yield return new WaitForSeconds(0.3f);

            times -= 1;
        }

        invincible = false;
    }

    private IEnumerator I_DisplayRewards(List<ProductAmount> rewards)
    {
        for (int i = 0; i < rewards.Count; ++i)
        {
            MainGameObject.Instance.topBar.DisplayReward(rewards[i], ui.rewardList.itemList[i].Rect2D.position);
            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator I_ShowTryAgainScreen(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        ui.scoreWindow.gameObject.SetActive(false);
        ui.newGameWindow.gameObject.SetActive(true);

        ProductAmount tokens = StorageManager.Instance.GetStorageProductAmount(asset.minigameCost.product);
        ui.tokensAmount.Init(tokens);
        ui.tokensCost.Init(asset.minigameCost);

        // The button is enabled for any token balance above zero; TryAgain checks the actual cost.
        if (tokens.amount > 0)
        {
            ui.newGame.SetInteractive(true);
        }
        else
        {
            ui.newGame.SetInteractive(false);
        }

        ui.newGameWindow.RefreshLayout();
    }
}
