/*
 * Drives one hero character tied to a parent building on the town map: it saves and loads its
 * status, position, inventory and running task as JSON, works out its level and abilities from the
 * XP product in its inventory, and runs a timed task cycle from start, through an optional
 * speed-up, to reward collection. Task timing is kept as a UTC start stamp plus the task's
 * duration, so status, done and busy-time checks are all recomputed against TimeManager.UtcTime
 * rather than counted down. A building plate floating over the hero is acquired or disposed as the
 * task state changes. StartTaskAnimations sets mode to custom, StopTaskAnimations sets
 * returnToStandard, and ToStandardUpdate sets standard again; the update override named after each
 * mode handles that phase.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroActor : Actor
{
    #region Hero Properties
    /// <summary>
    /// Optional helper whose buildingPlate mirrors this hero's plate: it is set when a plate is
    /// created and cleared whenever the plate is hidden or disposed.
    /// </summary>
    public HeroInputHelper additionalHeroCollision;
    
    /// <summary>
    /// Null until InitAbilities runs, which rebuilds it with one entry per distinct ability type.
    /// </summary>
    public List<HeroAbilityData> abilitiesList = null;
    public class HeroAbilityData
    {
        public SubclassPropertyHeroAbility     ability       = null;
        public int                             abilityValue  = 0;
    }

    /// <summary>
    /// Passed by ref to GetRandomConnectedRoadCell each time a wander target is picked, so that
    /// call can update it.
    /// </summary>
    public List<int> pathCells = new List<int>();
    
    public enum HeroStatusEnum { locked, available, mission, task }

    /// <summary>
    /// Chosen from the first road found north, then south, east and west of the road cell nearest
    /// the parent building; it keeps its previous value if no neighbour is a road.
    /// </summary>
    private HeroOrientation heroOrientation;
    public enum HeroOrientation { East = 1, West = 2, South = 3, North = 4 }
    #endregion
    
    // animations
    public List<TaskAsset.AnimationProperties> defaultAnimationList = null;
    /// <summary>
    /// GetReturnAnimation picks from this list at random for the walk back to the road when a task
    /// stops.
    /// </summary>
    public List<TaskAsset.AnimationProperties> returnAnimationList = null;
    /// <summary>
    /// True while the current animation came from an entry flagged isScenarioAnimatio; the update
    /// loops then leave the animation alone, and it ends only through ScenarioAnimationFinished.
    /// </summary>
    private bool isScenarioAnimation = false;
    /// <summary>
    /// Set when StopTaskAnimations is called during a scenario animation; ScenarioAnimationFinished
    /// then runs the deferred stop instead of choosing the next task animation.
    /// </summary>
    private bool prepareToStopAnimations = false; 
        
    /// <summary>
    /// Set by SetMoveSpeed; zero means stand still. While a scenario animation plays, CustomUpdate
    /// restarts wandering at this speed when the agent arrives or strays beyond patrolDistance.
    /// </summary>
    private float scenarioMoveSpeed = 0.0f;
    
    [HideInInspector]
    public bool           heroSelected      = false;
    
    public HeroAsset      heroAsset         = null;
    public BuildingInstance parentBuilding  = null;
    public TaskAsset      currentTask       = null;
    /// <summary>
    /// Start time of the current task in TimeManager.UtcTime units; the task ends at busyTimeStamp
    /// + currentTask.duration.
    /// </summary>
    public double         busyTimeStamp     = 0;
    public HeroStatusEnum heroStatus        = HeroStatusEnum.locked;
    
    /// <summary>
    /// Shape of the save string written by JsonUtility; busyId holds the task id only while the
    /// status is task and is empty otherwise.
    /// </summary>
    [System.Serializable]
    public class Helper
    {
        public HeroStatusEnum status;
        public Vector3 pos;
        public string buildingName;
        public List<Inventory.Item> inventory;
        public string busyId;
        public double busyTStamp;
    }
    
    /// <summary>
    /// Filled by GetData with the hero id, the full save string and the database id.
    /// </summary>
    public class HeroData
    {
        public string id;
        public string data;
        public int databaseId;
    }
    public HeroIdEnum               id                      { get { return heroAsset.id; } }
    public Sprite                   icon                    { get { return heroAsset.icon; } }
    public Sprite                   portraintIcon           { get { return heroAsset.portraintIcon; } }
    public Sprite                   iconUnavailable         { get { return heroAsset.iconUnavailable; } }
    public string                   displayName             { get { return heroAsset.displayName; } }
    public int                      databaseId              { get { return heroAsset.databaseId; } }
    public HeroUniverseAsset        heroUniverse            { get { return heroAsset.universe; } }
    /// <summary>
    /// Uses the hero's own level table when it has at least one entry, otherwise the shared table;
    /// every level and ability lookup in this class reads it.
    /// </summary>
    public List<HeroLevelData>      heroLevelData           { get { return (heroAsset.heroLevelList != null && heroAsset.heroLevelList.Count > 0) ? heroAsset.heroLevelList : CharacterManager.Instance.characterManagerAsset.heroesData.heroLevelsDataList; } }
    public HeroInventoryAsset       inventoryAsset          { get { return (heroAsset.inventoryAsset != null) ? heroAsset.inventoryAsset : CharacterManager.Instance.characterManagerAsset.heroesData.defaultInventoryAsset; } }

    public Inventory                inventory               = new Inventory();
    
    /// <summary>
    /// Cleared and refilled by each OnCollectTask call with the rewards actually stored, then
    /// passed to the completion event.
    /// </summary>
    private List<ProductAmount>     collectedProducts       = new List<ProductAmount>();
    /// <summary>
    /// Reward index rolled by the task's GetRandomReward, counted over guaranteed rewards first and
    /// then random ones. Neither drop field is in Helper, so loading does not restore them;
    /// UpdateTask rolls again whenever the item is negative and the task is due.
    /// </summary>
    public  int                     randomDropItem          = -1;
    public  int                     randomDropAmount        = -1;
    
    /// <summary>
    /// Only the available status counts, so LoadFromString restores the position only for available
    /// heroes.
    /// </summary>
    public bool IsPlacedOnMap()     { return heroStatus == HeroStatusEnum.available; }
    public void InitInventory()     { inventory.Init(this); }
    
    /// <summary>
    /// Walks the level table from index 0 up to the current level, keyed by the runtime type name
    /// of each ability object. A later level that grants the same type overwrites the value, and a
    /// new type is appended. For example, with level index 2 and entries Speed 1, Luck 2, Speed 3,
    /// the list ends as Speed 3, Luck 2.
    /// </summary>
    public void InitAbilities()
    {
        abilitiesList       = new List<HeroAbilityData>();
        int                 xp              = inventory.GetAmount(CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct);
        int                 heroLevelIdx    = GetLevelByExp(xp);
        // GetLevelByExp can return heroLevelData.Count when XP reaches the last threshold, so i
        // is also bounded by Count here.
        for (int i = 0; i <= heroLevelIdx && i < heroLevelData.Count; ++i)
        {
            // Abilities are matched by the class name of the object they return, not by reference,
            // so two assets of the same ability type share one entry.
            int     idx             = abilitiesList.FindIndex(x => x.ability.GetObject().GetType().Name == heroLevelData[i].ability.GetObject().GetType().Name);
            if (idx >= 0) abilitiesList[idx].abilityValue = heroLevelData[i].abilityValue;
            else
            {
                HeroAbilityData     checkAbility    = new  HeroAbilityData();
                checkAbility.ability       = heroLevelData[i].ability;
                checkAbility.abilityValue  = heroLevelData[i].abilityValue;
                abilitiesList.Add(checkAbility);
            }
        }
    }

    /// <summary>
    /// Status and task are restored before the abilities are rebuilt, and the plate comes last
    /// because its icon depends on currentTask and on the level-valid task list.
    /// </summary>
    public override void LoadFromString(string str)
    {
        Helper helper = new Helper();
        helper.inventory = inventory.prodList;
        
        JsonUtility.FromJsonOverwrite(str, helper);
        
        // Matched by GameObject name, as SaveToString writes it.
        parentBuilding = BuildingManager.Instance.GetBuilding(x => x.name == helper.buildingName);
        SetStatus(helper.status);
        if (helper.status == HeroStatusEnum.task)
        {
            busyTimeStamp = helper.busyTStamp;
            // The id is searched only among tasks valid for the current level (GetTasks); if no
            // match is found, the hero goes back to available.
            TaskAsset task = GetTasks().Find(x => x.id == helper.busyId);
            currentTask = task;
            if(currentTask == null)
            {
                SetStatus(((currentTask == null)) ? HeroStatusEnum.available : HeroStatusEnum.task);
            }
        }
        if(IsPlacedOnMap())
            SetPosition(helper.pos);
        
        InitAbilities();
        
        AcquireBuildingPlate();
    }
    
    /// <summary>
    /// Mirror of LoadFromString; the output is pretty-printed JSON.
    /// </summary>
    public override string SaveToString()
    {
        Helper helper = new Helper();
        helper.pos = transform.localPosition;
        if (parentBuilding)
            helper.buildingName = parentBuilding.name;
        helper.status = this.heroStatus;
        helper.inventory = inventory.prodList;
        helper.busyTStamp = busyTimeStamp;
        switch (heroStatus)
        {
            case HeroStatusEnum.task:
                // Requires currentTask to be set whenever the status is task.
                helper.busyId = currentTask.id;
                break;
            default:
                helper.busyId = string.Empty;
                break;
        }
        return JsonUtility.ToJson(helper, true);
    }

    /// <summary>
    /// Re-acquires the plate after the base start-up so that a freshly spawned hero shows its task
    /// icon.
    /// </summary>
    public override void Start()
    {
        base.Start();
        AcquireBuildingPlate();
    }

    public void SetStatus(HeroStatusEnum status)
    {
        heroStatus = status;
    }

    public override string GetID()
    {
        return id.Value;
    }

    /// <summary>
    /// Serializes through SaveToString, so the same JSON rules apply.
    /// </summary>
    public HeroData GetData()
    {
        return new HeroData{ id = this.id.Value, data = SaveToString(), databaseId = databaseId};
    }


    /// <summary>
    /// Local height of the plate above the hero's origin; GetExtraHeight is added to it.
    /// </summary>
    float GetHeight()
    {
        return 1.0f;
    }
    
    float GetExtraHeight()
    {
        if (animator)
        {
            return 0.0f;
        }
        else
        {
            return 0.0f;
        }
    }

    #region Tasks and Abilities functions
    
    /// <summary>
    /// Requires plate to be set. While a task runs, the plate stays only once the task is done and
    /// shows the done sprite; until then it is disposed. With no task, the available sprite shows
    /// if any level-valid task exists; otherwise the plate is disposed.
    /// </summary>
    private void SetBuildingPlateIcon()
    {
        if (currentTask)
        {
            if (IsTaskDone())
            {
                plate.SetIcon(heroAsset.taskDoneSprite, null);
            }
            else
            {
                DisposeBuildingPlate();
            }
        }
        else if (GetTasks().Count > 0)
        {
            plate.SetIcon(heroAsset.taskAvailableSprite, null);
        }
        else
        {
            DisposeBuildingPlate();
        }
    }

    /// <summary>
    /// Does nothing without a BuildingManager. An existing plate is reused and only its icon is
    /// refreshed. A new plate is tagged with the hero's tutorial item when the tutorial id is not
    /// the default, which also registers this hero with TutorialManager. It is parented to the hero
    /// in COLLECT state before the icon is set, and setting the icon may dispose it again right
    /// away.
    /// </summary>
    public void AcquireBuildingPlate()
    {
        if (BuildingManager.Instance != null)
        {
            if (plate)
            {
                SetBuildingPlateIcon();
                return;
            }
            
            if (heroAsset.tutorialId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
            {
                plate = BuildingManager.Instance.AcquireBuildingPlate(heroAsset.tutorialId, heroAsset.tutorialAsset);
                TutorialManager.Instance.heroActor = this;
            }
            else
            {
                plate = BuildingManager.Instance.AcquireBuildingPlate(null, null);
            }
            
            // Clears the tutorial delegate and building link so the plate refers only to this
            // actor.
            plate.tutorialItem.startTutorialDelegate = null;
            plate.buildingInstance = null;
            plate.actor = this;
            plate.gameObject.SetActive(true);
            plate.transform.parent = transform;
            Vector3 p = Vector3.zero; 
            p.y = GetHeight() + GetExtraHeight();
            plate.transform.localPosition = p;
            plate.SetPlateState(BuildingPlate.PlateStates.COLLECT);
            if (additionalHeroCollision)
            {                
                additionalHeroCollision.buildingPlate = plate;
            }
            SetBuildingPlateIcon();
        }
    }
    
    /// <summary>
    /// Hiding hands the plate back and clears the helper link, but unlike DisposeBuildingPlate it
    /// neither deactivates the plate nor touches additionalPlateCollision.
    /// </summary>
    public void ShowPlate(bool bShow)
    {
        if(bShow)
            AcquireBuildingPlate();
        else
        {
            BuildingManager.Instance.DisposeBuildingPlate(plate);
            if (additionalHeroCollision)
            {                
                additionalHeroCollision.buildingPlate = null;
            }
            plate = null;
        }
    }
    
    /// <summary>
    /// Runs the base tap first, then forwards to an InputHandler_Hero on the same object if one
    /// exists.
    /// </summary>
    public override void OnTap()
    {
        base.OnTap();
        
        InputHandler_Hero inputHandler = GetComponent<InputHandler_Hero>();
        if (inputHandler != null)
        {
            inputHandler.OnTap();
        }
    }
    
    /// <summary>
    /// Returns the index of the first level whose totalXp is above exp, or Count when none is. With
    /// totalXp [0, 100, 250], exp 0 gives 1, exp 150 gives 2 and exp 300 gives 3.
    /// </summary>
    public int GetLevelByExp(int exp)
    {
        int         len         = heroLevelData.Count;
        for (int i = 0; i < len; ++i)
        {
            if (heroLevelData[i].totalXp > exp) return i;
        }
        
        return len;
    }

    /// <summary>
    /// Clamps the level to the last entry. With an empty table the index becomes -1 and the result
    /// is 0; with 3 entries, level 5 returns the totalXp of entry 2.
    /// </summary>
    public int GetXP(int iLevel)
    {
        if (iLevel >= heroLevelData.Count) iLevel = heroLevelData.Count - 1;
        if (iLevel < 0) return 0;
        return heroLevelData[iLevel].totalXp;
    }

    /// <summary>
    /// The level comes from CharacterManager.GetHeroLevel. An available hero sees every valid task
    /// as available. A hero on a task sees only that task as in progress until start + duration,
    /// then as finished. Everything else, including other tasks while busy, is locked. Started at
    /// 1000 with duration 60: at 1059 it is inProgress, at 1060 it is finished.
    /// </summary>
    public TaskStatusEnum GetTaskStatus(TaskAsset task)
    {
        if (task.IsValidLevel(CharacterManager.Instance.GetHeroLevel(this)))
        {
            if (heroStatus == HeroStatusEnum.available)
            {
                return TaskStatusEnum.available;
            }
            else if (heroStatus == HeroStatusEnum.task && currentTask.id == task.id)
            {
                if (busyTimeStamp + task.duration > TimeManager.UtcTime)
                {
                    return TaskStatusEnum.inProgress;
                }
                else
                {
                    return TaskStatusEnum.finished;
                }
            }
        }
        
        return TaskStatusEnum.locked;
    }
    
    /// <summary>
    /// itemIdx counts guaranteed rewards first and then random ones, offset by
    /// guaranteedReward.Count; with 2 guaranteed rewards, itemIdx 3 reads randomRewards[1]. Once
    /// the task is finished, a random entry carries randomDropAmount if it is the rolled item and
    /// -3 otherwise. Before that it carries -1 or -2, depending on HasHighDropChance.
    /// </summary>
    public ProductAmount GetRewardAmount(TaskAsset taskAsset, int itemIdx)
    {
        if (GetTaskStatus(taskAsset) == TaskStatusEnum.finished)
        {
            if (itemIdx < taskAsset.guaranteedReward.Count)
                return taskAsset.guaranteedReward[itemIdx];
            else return new ProductAmount(taskAsset.randomRewards[itemIdx - taskAsset.guaranteedReward.Count].product, itemIdx == randomDropItem ? randomDropAmount : -3);
        }
        else
        {
            if (itemIdx < taskAsset.guaranteedReward.Count)
                return taskAsset.guaranteedReward[itemIdx];
            else return new ProductAmount(taskAsset.randomRewards[itemIdx - taskAsset.guaranteedReward.Count].product, taskAsset.HasHighDropChance(itemIdx) ? -1 : -2);
        }
    }

    /// <summary>
    /// Only an available hero at a valid level starts a task, but the plate is disposed in every
    /// case. The drop fields are reset before the reward is rolled at start, and the hero is saved
    /// after the roll.
    /// </summary>
    public void OnStartTask(TaskAsset newTask)
    {
        int heroLevel = CharacterManager.Instance.GetHeroLevel(this);
        if (heroStatus == HeroStatusEnum.available && newTask.IsValidLevel(heroLevel))
        {
            if(NWPDDNA.Instance != null)
                NWPDDNA.Instance.SendStartHeroTaskEvent(heroAsset, newTask);
            Statistics.OnEventHeroTaskStarted(heroAsset, newTask);
            
            currentTask = newTask;
            heroStatus = HeroStatusEnum.task;
            busyTimeStamp = TimeManager.UtcTime;
            randomDropAmount = -1;
            randomDropItem = -1;
            
            StartTaskAnimations();
        
            LocalNotificationManager.Instance.ScheduleHeroNotification(this, newTask, LocalNotificationManager.NotificationType.HeroTask);
            
            currentTask.GetRandomReward(ref randomDropItem, ref randomDropAmount);
            
            CharacterManager.Instance.SaveHeroes();
        }
        
        DisposeBuildingPlate();
    }
    
    /// <summary>
    /// Rolls the random reward for a task that is past its end and has no roll yet, for example
    /// after a reload, and saves the result.
    /// </summary>
    public void UpdateTask()
    {
        if (currentTask != null && randomDropItem < 0 && busyTimeStamp + currentTask.duration < TimeManager.UtcTime)
        {
            currentTask.GetRandomReward(ref randomDropItem, ref randomDropAmount);
            CharacterManager.Instance.SaveHeroes();
        }
    }
    
    public void AdjustRechargeTime(ProductAsset product, int value)     { inventory.AdjustRechargeTime(product, value); }
    public void AdjustCapacity(ProductAsset product, int value)         { inventory.AdjustCapacity(product, value); }
    public bool CanAfford(ProductAsset product, int amount)             { return (inventory.GetAmount(product)  >= amount); }
    /// Amount can either be positive to add to the inventory or negative to subtract from it
    public void UpdateAmount(ProductAsset product, int amount)
    {
        if(amount == 0)
            return;
        
        int oldLevel = -1;
        if (product == CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct)
        {
            int xp = inventory.GetAmount(CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct);
            oldLevel = GetLevelByExp(xp);
        }
                
        if (amount > 0) inventory.Store(product, amount, Inventory.StoreModeEnum.add);
        else inventory.Store(product, -amount, Inventory.StoreModeEnum.remove);
        
        if (product == CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct)
        {
            int xp = inventory.GetAmount(CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct);
            int newLevel = GetLevelByExp(xp);
            if (oldLevel != newLevel)
            {
                Statistics.OnEventHeroLevelUp(heroAsset, newLevel);
                
                if (NWPDDNA.Instance != null)
                {
                    NWPDDNA.Instance.SendHeroLevelUpEvent(heroAsset, newLevel);
                }
            }
        }
    }
    
    /// <summary>
    /// iTask indexes the level-filtered list from GetTasks, not heroAsset.taskList.
    /// </summary>
    public void StartTask(int iTask)
    {
        List<TaskAsset> tList = GetTasks();
        TaskAsset newTask = tList[iTask];
        OnStartTask(newTask);
    }
    
    /// <summary>
    /// Keeps the taskList order. A task qualifies when minHeroLevel is at most the XP level and
    /// maxHeroLevel is negative (no upper bound) or at least that level.
    /// </summary>
    public List<TaskAsset> GetTasks()
    {
        List<TaskAsset> ret = new List<TaskAsset>();        
        int heroLevel = GetLevelByExp(inventory.GetAmount(CharacterManager.Instance.characterManagerAsset.heroesData.heroXpProduct));
        foreach(TaskAsset t in heroAsset.taskList)
        {
            if (t.minHeroLevel <= heroLevel)
            {
                if (t.maxHeroLevel < 0 || t.maxHeroLevel >= heroLevel)
                {
                    ret.Add(t);
                }
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Strict comparison: at exactly start + duration this is still false.
    /// </summary>
    public bool IsTaskDone()
    {
        return currentTask != null && busyTimeStamp + currentTask.duration < TimeManager.UtcTime;
    }
    
    /// <summary>
    /// Remaining time rounded to the nearest integer; it goes negative once overdue and is 0 with
    /// no task.
    /// </summary>
    public int GetBusyTime()
    {
        return currentTask != null ? Mathf.RoundToInt((float)(busyTimeStamp + currentTask.duration - TimeManager.UtcTime)) : 0;
    }
    
    /// <summary>
    /// Requires currentTask; the cost scales with GetBusyTime.
    /// </summary>
    public ProductAmount GetCurrentTaskSpeedUpCost()
    {
        return GameplayManager.GetSpeedUpCost(currentTask.speedUpMultiplier.product, GetBusyTime(), currentTask.speedUpMultiplier.amount);
    }
    
    /// <summary>
    /// The event is sent before the stamp moves, so the reported cost reflects the real remaining
    /// time. Subtracting one duration puts the end at the original start time, which has already
    /// passed, so the task reads as done.
    /// </summary>
    public void OnSpeedUp()
    {
        if (heroStatus == HeroStatusEnum.task)
        {
            if(NWPDDNA.Instance != null)
                NWPDDNA.Instance.SendSpeedUpHeroTaskEvent(heroAsset, currentTask, GetCurrentTaskSpeedUpCost());

            busyTimeStamp -= currentTask.duration;
            CharacterManager.Instance.SaveHeroes();
        }
    }
    
    /// <summary>
    /// Fully regenerates the energy item in this hero's inventory and saves.
    /// </summary>
    public void OnSpeedUpEnergyRegen()
    {
        Inventory.Item item = inventory.GetItem(CharacterManager.energyProduct.id);
        item.FullRegen();
        CharacterManager.Instance.SaveHeroes();
    }

    /// <summary>
    /// Deactivates and returns the plate, then unlinks the input helper and disables the plate
    /// collider so the hero no longer responds through them.
    /// </summary>
    public void DisposeBuildingPlate()
    {
        if (plate != null)
        {
            plate.gameObject.SetActive(false);
            BuildingManager.Instance.DisposeBuildingPlate(plate);
            plate = null;

            if (additionalHeroCollision)
            {
                additionalHeroCollision.buildingPlate = null;
            }
            if (additionalPlateCollision)
            {
                additionalPlateCollision.parentPlate = null;
                additionalPlateCollision.GetComponent<Collider>().enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Sets this hero as the storage manager's active hero before storing each guaranteed reward
    /// and the rolled random one. State is cleared before StopTaskAnimations, so its null-task
    /// branch resets every trigger. The plate is then re-acquired with the available icon, the hero
    /// is saved and the HUD star is hidden.
    /// </summary>
    public void OnCollectTask()
    {
        collectedProducts.Clear();
        
        StorageManager.Instance.SetActiveHero(this);
        foreach (ProductAmount iter in currentTask.guaranteedReward)
        {
            collectedProducts.Add(iter);
            StorageManager.Instance.StoreProduct( iter, false );
        }
        // Converts the rolled index into randomRewards; with 2 guaranteed rewards, randomDropItem
        // 3 gives 1.
        int             iRewardIdx          = randomDropItem - currentTask.guaranteedReward.Count;
        if((iRewardIdx >= 0 && iRewardIdx < currentTask.randomRewards.Count) || randomDropAmount > 0)
        {
            collectedProducts.Add(new ProductAmount(currentTask.randomRewards[iRewardIdx].product, randomDropAmount));
            StorageManager.Instance.StoreProduct( currentTask.randomRewards[iRewardIdx].product, randomDropAmount, false );
        }
        
        Statistics.OnEventHeroTaskCompleted(heroAsset, currentTask);

        if (NWPDDNA.Instance != null)
        {
            NWPDDNA.Instance.SendCompleteHeroTaskEvent(heroAsset, currentTask, collectedProducts);
        }
        
        heroStatus = HeroStatusEnum.available;
        randomDropAmount = -1;
        randomDropItem = -1;
        currentTask = null;
        StopTaskAnimations();

        AcquireBuildingPlate();

        CharacterManager.Instance.SaveHeroes();

        MainGameObject.Instance.hudObject.SetHeroTaskStar(false);
    }
    #endregion

    #region animation
    
    /// <summary>
    /// Returns mainState when there is no current state. A starting state always uses the task's
    /// first animation entry; otherwise a random entry is matched to animatorDataList by trigger
    /// name, and null is returned if none matches. Either way the entry's scenario flag is copied
    /// into isScenarioAnimation.
    /// </summary>
    public AnimatorData GetNextTaskState(bool startignState)
    {
        if(currentState == null)
            return mainState;
        
        int idx = UnityEngine.Random.Range(0, currentTask.animationList.Count);
        if (startignState)
        {
            isScenarioAnimation = currentTask.animationList[0].isScenarioAnimatio;
            return animatorDataList.Find(x => x.stateTrigger == currentTask.animationList[0].triggerName );
        }
        else
        {
            foreach (AnimatorData list in animatorDataList)
            {
                if (list.stateTrigger == currentTask.animationList[idx].triggerName)
                {
                    isScenarioAnimation = currentTask.animationList[idx].isScenarioAnimatio;
                    return list;
                }
            }

            return null;
        }
    }
    
    /// <summary>
    /// Same selection as the task states, but drawn from defaultAnimationList.
    /// </summary>
    public AnimatorData GetDefaultAnimation()
    {
        if(currentState == null)
            return mainState;
        
        int idx = UnityEngine.Random.Range(0, defaultAnimationList.Count);
        foreach (AnimatorData list in animatorDataList)
        {
            if (list.stateTrigger == defaultAnimationList[idx].triggerName)
            {
                isScenarioAnimation = defaultAnimationList[idx].isScenarioAnimatio;
                return list;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Same selection, drawn from returnAnimationList.
    /// </summary>
    public AnimatorData GetReturnAnimation()
    {
        if(currentState == null)
            return mainState;
        
        int idx = UnityEngine.Random.Range(0, returnAnimationList.Count);
        foreach (AnimatorData list in animatorDataList)
        {
            if (list.stateTrigger == returnAnimationList[idx].triggerName)
            {
                isScenarioAnimation = returnAnimationList[idx].isScenarioAnimatio;
                return list;
            }
        }

        return null;
    }

    /// <summary>
    /// currentState is filled first because GetNextTaskState returns mainState while it is null;
    /// without that, the first task animation would be skipped.
    /// </summary>
    public void StartTaskAnimations()
    {
        mode = Mode.custom;

        if (currentState == null)
            currentState = mainState;
        
        SetState(GetNextTaskState(true));
    }

    /// <summary>
    /// Deferred while a scenario animation plays. Triggers are reset, keeping the task's first
    /// trigger while a task is still set. The hero then faces a road next to the road cell nearest
    /// parentBuilding and walks there with a return animation; if it is already within stopping
    /// distance, it goes straight to standard mode. Requires parentBuilding.
    /// </summary>
    public void StopTaskAnimations()
    {
        if (isScenarioAnimation)
        {
            prepareToStopAnimations = true;
            return;
        }
        
        if (currentTask == null)
        {
            foreach (AnimatorData state in animatorDataList)
                animator.ResetTrigger(state.stateTrigger);
        }
        else
        {
            foreach (AnimatorData state in animatorDataList)
            {
                if (currentTask.animationList[0].triggerName != state.stateTrigger)
                    animator.ResetTrigger(state.stateTrigger);
            }
        }
        
        mode = Mode.returnToStandard;
        
        AnimatorData iter = GetReturnAnimation();
        TownMap townMap = LevelManager.Instance.townMap;
        int iRoadCell = LevelManager.Instance.townMap.GetClosestRoadCell(parentBuilding.transform.position);
        
        int isNorthR = IsNeighbourRoad(townMap, iRoadCell, 0, 1);
        int isSouthR = IsNeighbourRoad(townMap, iRoadCell, 0, -1);
        int isWestR = IsNeighbourRoad(townMap, iRoadCell, -1, 0);
        int isEastR = IsNeighbourRoad(townMap, iRoadCell, 1, 0);
        // Priority order north, south, east, west; the first neighbour that is a road wins.
        if (isNorthR == 1) heroOrientation = HeroOrientation.North;
        else if (isSouthR == 1) heroOrientation = HeroOrientation.South;
        else if (isEastR == 1) heroOrientation = HeroOrientation.East;
        else if (isWestR == 1) heroOrientation = HeroOrientation.West;
        
        Vector3 iRoadCellPos = LevelManager.Instance.townMap.GetCellCoord(iRoadCell);
        
        SetState(mainState);
        
        if (Vector3.Distance(transform.position, iRoadCellPos) > navMeshAgent.stoppingDistance)
        {
            SetTrigger(iter.stateTrigger);
            currentState = iter;
            StopMoving();

            StartMoving(currentState.movingSpeed, iRoadCellPos);
        }
        else
        {
            mode = Mode.standard;
        }
    }

    /// <summary>
    /// Ignored unless a scenario animation is active. Runs a deferred stop if one was requested;
    /// otherwise it picks the next random task animation.
    /// </summary>
    public void ScenarioAnimationFinished()
    {
        if (!isScenarioAnimation)
            return;

        isScenarioAnimation = false;

        if (prepareToStopAnimations)
        {
            prepareToStopAnimations = false;
            StopTaskAnimations();
        }
        else
        {
            AnimatorData iter = GetNextTaskState(false);
            // When the same state is picked again, its trigger and the main state's trigger are
            // both set before SetState.
            if(iter == currentState)
            {
                SetTrigger(iter.stateTrigger);
                SetTrigger(mainState.stateTrigger);
            }
            SetState(iter);
        }
    }
    
    /// <summary>
    /// Always stops first; a positive speed then starts a new wander toward a random connected road
    /// cell.
    /// </summary>
    public void SetMoveSpeed(float speed)
    {
        scenarioMoveSpeed = speed;

        StopMoving();
        
        if (scenarioMoveSpeed > 0.0f)
        {
            StartMoving(scenarioMoveSpeed);
        }
    }
    
    /// <summary>
    /// Starts from the road cell nearest the hero and asks the map for a random cell connected to
    /// it.
    /// </summary>
    public override void StartMoving(float speed)
    {
        TownMap townMap = LevelManager.Instance.townMap;
        int cellPos = townMap.GetCellFromLocalCoord(transform.localPosition - Vector3.one);
        int cellPosI = cellPos / townMap.ColumnsEx - townMap.mapExtension.south;
        int cellPosJ = cellPos % townMap.ColumnsEx - townMap.mapExtension.west;

        int newCellPos = LevelManager.Instance.townMap.GetClosestRoadCell(transform.position);
        newCellPos = LevelManager.Instance.townMap.GetRandomConnectedRoadCell(newCellPos, ref pathCells);
        Vector3 destination = LevelManager.Instance.townMap.GetCellCoord(newCellPos);
        StartMoving(speed, destination);
    }

    /// <summary>
    /// Until currentState exists, an animated hero with a parent building is snapped to the road
    /// cell nearest that building and turned to face a neighbouring road; without an animator the
    /// component disables itself.
    /// </summary>
    public override void DefaultUpdate()
    {        
        if (animator == null || currentState == null)
        {
            if (animator)
            {
                if (parentBuilding == null)
                    return;
                
                // findig the nearest road
                currentState = GetMainState();
                int iRoadCell = LevelManager.Instance.townMap.GetClosestRoadCell(parentBuilding.transform.position);
                Vector3 iRoadCellPos = LevelManager.Instance.townMap.GetCellCoord(iRoadCell);
                
                int isNorthR = IsNeighbourRoad(LevelManager.Instance.townMap, iRoadCell, 0, 1);
                int isSouthR = IsNeighbourRoad(LevelManager.Instance.townMap, iRoadCell, 0, -1);
                int isWestR = IsNeighbourRoad(LevelManager.Instance.townMap, iRoadCell, -1, 0);
                int isEastR = IsNeighbourRoad(LevelManager.Instance.townMap, iRoadCell, 1, 0);
                if (isNorthR == 1) heroOrientation = HeroOrientation.North;
                else if (isSouthR == 1) heroOrientation = HeroOrientation.South;
                else if (isEastR == 1) heroOrientation = HeroOrientation.East;
                else if (isWestR == 1) heroOrientation = HeroOrientation.West;
                
                SetPosition(iRoadCellPos);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, GetOrientationAngle(heroOrientation), transform.eulerAngles.z);
            }
            else
            {
                this.enabled = false;
            }
            return;
        }

        // A running task switches to task animations only from standard mode, so the return walk
        // is not interrupted.
        if (currentTask != null && mode == Mode.standard)
        {        
            StartTaskAnimations();
            return;
        }
        
        if (isScenarioAnimation)
        {
            return;
        }

        // Moving states wait for the agent to arrive and stop; still states wait for their
        // duration. Both then pick a default animation.
        if (currentState.movingSpeed > 0)
        {
            if( !navMeshAgent.pathPending)
            {
                if(navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                {                    
                    if(!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                    {
                        SetState(GetDefaultAnimation());
                    }
                }
            }
        }
        else
        {
            if(Time.time >= currentStateTime + currentStateDuration)
            {
                SetState(GetDefaultAnimation());
            }
        }
    }

    /// <summary>
    /// Disables itself without an animator or state. It checks task completion every frame, then
    /// drives either the scenario wander or the random cycle of task animations.
    /// </summary>
    public override void CustomUpdate()
    {
        if (animator == null || currentState == null)
        {
            enabled = false;
            return;
        }

        if (IsTaskDone())
        {
            // Gated by the HUD star, so the open tasks window is refreshed once; OnCollectTask
            // hides the star again.
            if (!MainGameObject.Instance.hudObject.IsHeroStarVisible())
            {
                HeroTasksWindowContent hT = (WindowManager.Instance.window.GetContent(true) as HeroTasksWindowContent);
                if(hT != null)
                    hT.OnRefreshTask(this);

                MainGameObject.Instance.hudObject.SetHeroTaskStar(true);
            }
            
            // The plate was disposed when the task started, so a missing plate here means the done
            // plate is still pending: the task notification is cancelled and the plate is
            // acquired.
            if (plate == null)
            {
                LocalNotificationManager.Instance.CancelHeroNotification(this);
                AcquireBuildingPlate();
            }
        }

        if (isScenarioAnimation)
        {
            // is spinning around, then resume moving
            if (scenarioMoveSpeed > 0.0f && !navMeshAgent.pathPending)
            {
                if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                {                    
                    if(!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                    {
                        StartMoving(scenarioMoveSpeed);
                        return;
                    }
                }
                // Keeps the hero near its building. With patrolDistance 5, a hero 6 away from the
                // building gets a new road target.
                if (currentTask != null && currentTask.patrolDistance > 0.0f && currentTask.patrolDistance < Vector3.Distance(parentBuilding.transform.position, transform.position))
                {
                    StartMoving(scenarioMoveSpeed);
                    return;
                }
            }
        }
        else
        {
            if (currentState.movingSpeed > 0)
            {
                if( !navMeshAgent.pathPending)
                {
                    if(navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                    {                    
                        if(!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                        {
                            SetState(GetNextTaskState(false));
                            return;
                        }
                    }
                    if (currentTask.patrolDistance > 0.0f && currentTask.patrolDistance < Vector3.Distance(parentBuilding.transform.position, transform.position))
                    {
                        StartMoving(currentState.movingSpeed);
                        return;
                    }
                }
                
                // Moving states with a positive minMaxTime.y also end by time, even while still
                // walking.
                if (currentState.minMaxTime.y > 0.0f && Time.time >= currentStateTime + currentStateDuration)
                {
                    SetState(GetNextTaskState(false));
                    return;
                }
            }
            else
            {
                if(Time.time >= currentStateTime + currentStateDuration)
                {
                    SetState(GetNextTaskState(false));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// After arrival, each frame turns the yaw toward the facing angle using LerpAngle with factor
    /// 2·deltaTime, about 3.3% of the remaining angle per frame at 60 fps. Within 10 degrees, the
    /// hero returns to standard mode and the main state.
    /// </summary>
    public override void ToStandardUpdate()
    {
        if (currentState.movingSpeed > 0)
        {
            if( !navMeshAgent.pathPending)
            {
                if(navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                {
                    if(!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
                    {
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x, 
                            Mathf.LerpAngle(transform.eulerAngles.y, GetOrientationAngle(heroOrientation), 2.0f * Time.deltaTime), transform.eulerAngles.z);

                        if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, GetOrientationAngle(heroOrientation))) < 10.0f)
                        {
                            mode = Mode.standard;
                            SetState(mainState);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Yaw in degrees: North 0, East 90, South 180, West -90; any other value gives 0.
    /// </summary>
    private float GetOrientationAngle(HeroOrientation orientation)
    {
        switch (orientation)
        {
            case HeroOrientation.East: return 90.0f;
            case HeroOrientation.West: return -90.0f;
            case HeroOrientation.South: return 180.0f;
            case HeroOrientation.North: return 0.0f;
        }
        return 0.0f;
    }

    /// <summary>
    /// Cell indices span the extended grid of ColumnsEx columns. The index is turned into a row and
    /// column inside the base map by subtracting the south and west extensions, neighbours outside
    /// Rows × Columns are rejected, and the result is converted back. With ColumnsEx 12, south 1,
    /// west 2 and iCell 39: row 2, column 1, and the east neighbour is 3·12 + 1 + 1 + 2 = 40.
    /// </summary>
    private int IsNeighbourRoad(TownMap townMap, int iCell, int offsetX, int offsetZ)
    {
        int cellPosI = iCell / townMap.ColumnsEx - townMap.mapExtension.south;
        int cellPosJ = iCell % townMap.ColumnsEx - townMap.mapExtension.west;
        if (cellPosI + offsetZ >= townMap.Rows || cellPosI + offsetZ < 0)
            return 0;
        if (cellPosJ + offsetX >= townMap.Columns || cellPosJ + offsetX < 0)
            return 0;
        int neighbourIdx = (offsetZ + cellPosI + townMap.mapExtension.south) * townMap.ColumnsEx + offsetX + cellPosJ
                           + townMap.mapExtension.west;
        BuildingComponent_BridgeRoad bridgeRoad = null;
        BuildingComponent_Road road = null;
        if (townMap.m_townMapCells[neighbourIdx].gameObject != null)
        {   
            road = townMap.m_townMapCells[neighbourIdx].gameObject.GetComponent<BuildingComponent_Road>();
            bridgeRoad = townMap.m_townMapCells[neighbourIdx].gameObject.GetComponent<BuildingComponent_BridgeRoad>();
        }
        // A road or a bridge-road component on the neighbour cell's object counts as a road (1);
        // anything else is 0.
        if (bridgeRoad != null)
        {
            return 1;
        }
        else if (road)
        {
            return 1;
        }
        else
            return 0;
    }
    
    #endregion
}
