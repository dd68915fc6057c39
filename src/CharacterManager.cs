/*
 * Runs the park's characters: ambient flying actors, the guest crowd and the heroes. Flying actors
 * come from per-prefab pools by weighted random choice on a timer driven by Update, and go back to
 * their pool when disposed. Guests are instantiated at crowd spawners or at random road cells,
 * ticked each frame while active, and now and then picked to walk to the park exit, where the
 * queued ones are destroyed. Heroes move from lockedHeroList into heroList when spawned, and their
 * state is saved and restored through SerializationManager. Most methods expect the LevelManager
 * town map and the BuildingManager park entrance to already exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterManager : ManagerBase {

	#region Singleton

	/// <summary>
	/// Set by the first Awake; any later copy removes itself, so every static accessor below reads
	/// this one instance.
	/// </summary>
	private static CharacterManager ms_instance;
	public static CharacterManager Instance { get { return ms_instance; } }

	#endregion

    /// <summary>
    /// One pool per flying prefab; its index in flyingActorPools matches the prefab's index in the
    /// asset's flyingActorList, and that index is stored in FlyingActor.type.
    /// </summary>
    public class FlyingActorPools
    {
        public FlyingActor prefab;
        public List<FlyingActor> instances;
    }

    /// <summary>
    /// These static accessors read Instance, so they only work once Awake has run.
    /// </summary>
    public static ProductAsset energyProduct
    {
        get { return Instance.characterManagerAsset.heroesData.heroEnergyProduct; }
    }

    public static ProductAsset XpProduct
    {
        get { return Instance.characterManagerAsset.heroesData.heroXpProduct; }
    }

    public static ProductAsset cookXpProduct
    {
        get { return Instance.characterManagerAsset.staffData.staffXPproduct; }
    }

    public List<HeroActor> heroList;
    public List<HeroActor> lockedHeroList;
    public List<FlyingActorPools> flyingActorPools = new List<FlyingActorPools>();
    public List<FlyingActor> enabledFlyingActors = new List<FlyingActor>();
    public CharacterManagerAsset characterManagerAsset;
    public List<Actor> crowdList = new List<Actor>();
    public List<Actor> animalActorsList = new List<Actor>();   
    public float CrowdEntrySpeed = 1.5f;
    public AnimatorData GuestsEnteringParkState;

    /// <summary>
    /// Holds the id of the last hero restored in LoadHeroes; HeroBuildingPredicate compares
    /// building hero ids against it.
    /// </summary>
    string heroName = string.Empty;

    private List<CrowdSpawner> spawnerList = new List<CrowdSpawner>();
    /// <summary>
    /// Index of the next spawner GetSpawnPoint uses; ResetSpawners puts it back to 0.
    /// </summary>
    private int currentSpawner = 0;

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            // Destroys only this component, not its GameObject.
            Destroy(this);
        }
    }

    /// <summary>
    /// Update spawns again once Time.time passes lastFlyingUnitSpawnTime + timeToRespawn; both are
    /// reset at the start of SpawnFlyingUnits.
    /// </summary>
    private float lastFlyingUnitSpawnTime = 0;
    float timeToRespawn = 0;

    /// <summary>
    /// Picks a prefab with chance proportional to its probability and returns a pooled or newly
    /// made actor. Example: probabilities 1 and 3 give a total of 4; r = 2.5 becomes 1.5 after the
    /// first pool and -1.5 after the second, so pool 1 is chosen. The uniform treeIdx is used only
    /// if r never drops below zero.
    /// </summary>
    public FlyingActor AquireFlyingActor()
    {
        int n = characterManagerAsset.flyingUnitsData.flyingActorList.Count;
        // Pools are created lazily, one per prefab, so the lists stay aligned even if the asset
        // gains prefabs later.
        while (flyingActorPools.Count != n)
        {
            FlyingActorPools pool = new FlyingActorPools();
            pool.instances = new List<FlyingActor>();
            pool.prefab = characterManagerAsset.flyingUnitsData.flyingActorList[flyingActorPools.Count];
            flyingActorPools.Add(pool);
        }

        float prob = 0.0f;
        for (int i = 0; i < n; i++)
        {
            prob += flyingActorPools[i].prefab.probability;
        }
        float r = UnityEngine.Random.Range(0.0f, prob);
        int treeIdx = UnityEngine.Random.Range(0, n);
        for (int i = 0; i < n; i++)
        {
            r -= flyingActorPools[i].prefab.probability;
            if (r < 0.0f)
            {
                treeIdx = i;
                break;
            }
        }

        // An empty pool grows by one instance, parented under the animals container, so the pop
        // below always has an element.
        if (flyingActorPools[treeIdx].instances.Count <= 0)
        {
            FlyingActor instance = GameObject.Instantiate(flyingActorPools[treeIdx].prefab) as FlyingActor;
            instance.transform.SetParent(AnimalsManager.Instance.FaunaContainer.transform);
            flyingActorPools[treeIdx].instances.Add(instance);
        }
        // Takes the last instance so removal does not shift the list.
        FlyingActor newActor = flyingActorPools[treeIdx].instances[flyingActorPools[treeIdx].instances.Count - 1];
        flyingActorPools[treeIdx].instances.RemoveAt(flyingActorPools[treeIdx].instances.Count - 1);
        newActor.type = treeIdx;
        return newActor;
    }

    /// <summary>
    /// Clears the actor from the active list and returns it to the pool that actor.type names, then
    /// hides it.
    /// </summary>
    public void DisposeActor(FlyingActor actor)
    {
        enabledFlyingActors.Remove(actor);
        flyingActorPools[actor.type].instances.Add(actor);
        actor.gameObject.SetActive(false);

    }    

    public void SpawnFlyingUnits()
    {
        // The timer is reset before the map check, so with no map loaded the next try waits a full
        // interval instead of running every frame.
        lastFlyingUnitSpawnTime = Time.time;
        timeToRespawn = UnityEngine.Random.Range(characterManagerAsset.flyingUnitsData.minMaxSpawnTime.x, characterManagerAsset.flyingUnitsData.minMaxSpawnTime.y);

        if (LevelManager.Instance == null || LevelManager.Instance.townMap == null)
        {
            return;
        }
        
        // Random.Range with ints excludes the upper bound: a maxUnitsSpawned of 4 gives 1 to 3
        // actors.
        int nFlyingActors = UnityEngine.Random.Range(1, characterManagerAsset.flyingUnitsData.maxUnitsSpawned);
        for (int i = 0; i < nFlyingActors; i++)
        {
            FlyingActor actor = AquireFlyingActor();            
            actor.Spawn();
            enabledFlyingActors.Add(actor);
        }
    }

    /// <summary>
    /// Time at which a batch of guests is sent to the exit; -1 or 0 means disarmed.
    /// </summary>
    private float nextUnspawn;
    private bool DisabledAnimals = false;

    /// <summary>
    /// While animals are toggled off, no flying units are spawned; guest unspawning and guest and
    /// hero updates still run.
    /// </summary>
    void Update()
    {
        if (!DisabledAnimals && Time.time > lastFlyingUnitSpawnTime + timeToRespawn)
        {
            SpawnFlyingUnits();
        }

        // One-shot: SetGuestsToUnspawn sets nextUnspawn to -1, and it is armed again only by
        // SetNextUnspawnTime.
        if( nextUnspawn > 0 && nextUnspawn < Time.time)
        {
            SetGuestsToUnspawn();
        }
        // Actors get their per-frame tick from here only while active in the hierarchy, so crowd
        // members hidden by OnStartCinematic stop updating.
        foreach (Actor crowdActor in crowdList)
        {
            if (crowdActor.gameObject.activeInHierarchy)
            {
                crowdActor.OnUpdate();
            }
        }

        foreach (Actor animalActor in animalActorsList)
        {
            if (animalActor.gameObject.activeInHierarchy)
            {
                animalActor.OnUpdate();
            }
        }

        foreach (Actor hero in heroList)
        {
            if (hero.gameObject.activeInHierarchy)
            {
                hero.OnUpdate();
            }
        }
    }

    public override void OnInit()
    {
    }

    /// <summary>
    /// Only actors already in enabledFlyingActors are shown or hidden; pooled ones stay inactive,
    /// and the flag stops Update from spawning new ones.
    /// </summary>
    public void ToggleAnimals(bool bEnabled)
    {
        DisabledAnimals = !bEnabled;
        for (int i = 0; i < enabledFlyingActors.Count; i++)
        {
            enabledFlyingActors[i].gameObject.SetActive(bEnabled);
        }
    }

    public void SaveHeroes()
    {
        SerializationManager.Instance.SaveHeroes(heroList);
    }

    /// <summary>
    /// True only for buildings with a hero-unlock component whose hero id equals heroName.
    /// </summary>
    public bool HeroBuildingPredicate(BuildingInstance building)
    {
        BuildingComponent_HeroUnlock heroPlace = building.GetComponent<BuildingComponent_HeroUnlock>();
        if (heroPlace == null)
        {
            return false;
        }
        return heroPlace.GetHero().id.Value == heroName;
    }

    /// <summary>
    /// Rebuilds lockedHeroList from every hero in the asset, then applies saved data. A hero
    /// already in heroList just reloads its string. Otherwise the saved status is read into a
    /// Helper, and a hero that is not locked is spawned at its saved position, loaded and saved
    /// again.
    /// </summary>
    public void LoadHeroes()
    {
        lockedHeroList = new List<HeroActor>();
        foreach (HeroActor hero in characterManagerAsset.heroesData.heroList)
        {
            lockedHeroList.Add(hero);
        }

        List<HeroActor.HeroData> heroListData = SerializationManager.Instance.LoadHeroes();
        foreach (HeroActor.HeroData heroData in heroListData)
        {          
            int idx = heroList.FindIndex(x => x.id.Value == heroData.id);
            if (idx >= 0)
            {
                heroList[idx].LoadFromString(heroData.data);
            }
            else
            {
                HeroActor.Helper helper = new HeroActor.Helper();
                JsonUtility.FromJsonOverwrite(heroData.data, helper);

                if (helper.status != HeroActor.HeroStatusEnum.locked)
                {
                    idx = lockedHeroList.FindIndex(x => x.id.Value == heroData.id);
                    if (idx >= 0)
                    {                        
                        heroName = heroData.id;
                        // SpawnHero moves this hero from lockedHeroList into heroList, so later
                        // lookups find it unlocked.
                        HeroActor hero = SpawnHero(lockedHeroList[idx], null, helper.pos, helper);
                        hero.LoadFromString(heroData.data);
                        SaveHeroes();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the existing instance if the hero is already in heroList and not locked. Otherwise
    /// it moves the template from lockedHeroList to heroList, places it at the road cell nearest
    /// buildingInstance, or at position when no building is given, and replaces the list entry with
    /// a fresh instance set to available.
    /// </summary>
    private HeroActor SpawnHero(HeroActor hero, BuildingInstance buildingInstance, Vector3 position, HeroActor.Helper helper = null)
    {
        int idx = heroList.FindIndex(x => x.id == hero.id);
        if (idx >= 0 && heroList[idx].heroStatus != HeroActor.HeroStatusEnum.locked)
        {
            return heroList[idx];
        }

        if (idx < 0)
        {
            idx = lockedHeroList.FindIndex(x => x.id == hero.id);
            if (idx >= 0)
            {
                heroList.Add(lockedHeroList[idx]);
                lockedHeroList.RemoveAt(idx);
                idx = heroList.Count - 1;
            }
        }

        // With no building, cellId is -1 and the passed position is used as is.
        int cellId = buildingInstance != null ? LevelManager.Instance.townMap.GetClosestRoadCell(buildingInstance.transform.localPosition) : -1;
        Vector3 pos = cellId >= 0 ? LevelManager.Instance.townMap.GetCellCoord(cellId) : position;

        if (buildingInstance)
        {
            heroList[idx].parentBuilding = buildingInstance;
        }
        else if (helper != null)
        {
            // A restored hero finds its building again by the name saved in its Helper.
            heroList[idx].parentBuilding = BuildingManager.Instance.GetBuilding(x => x.name == helper.buildingName);
        }

        // The template in the list is swapped for its clone, so heroList holds scene instances
        // after this call.
        heroList[idx] = Instantiate(heroList[idx], pos, Quaternion.identity, LevelManager.Instance.townMap.navMeshGenerator.transform) as HeroActor;

        pos.y += 0.1f;
        heroList[idx].SetPosition(pos);
        heroList[idx].SetStatus(HeroActor.HeroStatusEnum.available);
        heroList[idx].InitInventory();
        heroList[idx].InitAbilities();
        
        // The first hero spawned becomes the tutorial's hero if none is set yet.
        if (TutorialManager.Instance != null &&
           TutorialManager.Instance.heroActor == null)
        {
            TutorialManager.Instance.heroActor = heroList[idx];
        }

        return heroList[idx];
    }
    
    public void OnUnlockHero(HeroActor hero, BuildingInstance buildingInstance)
    {        
        SpawnHero(hero, buildingInstance, buildingInstance.transform.position);        
        SaveHeroes();
        QuestManager.Instance.OnUnlockHero(hero);
    }

    //spawns an actor from template and position
    public Actor SpawnGuest(Actor actor, Vector3 pos, bool spawnerActor)
    {
        Actor instance = Instantiate(actor, pos, Quaternion.identity, LevelManager.Instance.townMap.navMeshGenerator.transform) as Actor;
        pos.y += 0.1f;
        instance.SetPosition(pos);
        // Warp moves the navigation agent to the spot before the agent is enabled.
        instance.navMeshAgent.Warp(pos);
        instance.navMeshAgent.enabled = true;
        instance.gameObject.SetActive(true);

        if (spawnerActor)
        {
            instance.mode = Actor.Mode.custom;
        }
        instance.Init();
        instance.name = "crowd_" + crowdList.Count;
        return instance;
    }
    
    /// <summary>
    /// Requires at least one registered spawner, because GetSpawnPoint indexes spawnerList
    /// directly.
    /// </summary>
    public Actor SpawnGuest(Actor actor)
    {
        CrowdSpawnPoint spawnPoint = GetSpawnPoint();
        Vector3 pos = spawnPoint.transform.position;
        return SpawnGuest(actor, pos, true);
    }

    public void UpdatePopulationWidget()
    {
        TopBar topBar = MainGameObject.Instance.topBar;
        if (topBar != null)
        {
            topBar.populationText.SetText(GetCrowdCap() + string.Empty);
        }
        QuestManager.Instance.OnPopulationChange(crowdList.Count);
    }

    public void ResetSpawners()
    {
        currentSpawner = 0;
        foreach (CrowdSpawner spawner in spawnerList)
        {
            spawner.Reset();
        }
    }

    /// <summary>
    /// Same spawning as SpawnGuests, but the park entrance is used without a null check and the
    /// population widget is not refreshed.
    /// </summary>
    public void ForceSpawnGuests()
    {
        UnSpawnGuests();

        BuildingComponent_Entrance parkEntrance = BuildingManager.Instance.parkEntrance.buildingInstance.GetComponent<BuildingComponent_Entrance>();

        int nGuests = 0;
        nGuests = StorageManager.Instance.GetParkPopulation();

        ResetSpawners();
        // Loops initialGuestCount times but only adds while below the park population: with 10
        // passes, a cap of 6 and 4 guests left, 2 are added.
        for (int i = 0; i < characterManagerAsset.guestsData.initialGuestCount; ++i)
        {
            if (crowdList.Count < nGuests)
            {
                Actor actor = characterManagerAsset.guestsData.guestList[UnityEngine.Random.Range(0, characterManagerAsset.guestsData.guestList.Count)];
                actor = SpawnGuest(actor);
                crowdList.Add(actor);
                parkEntrance.OnSpawnGuests(1);
            }
        }
    }

    /// <summary>
    /// Spawn initial set of guests
    /// </summary>
    public void SpawnGuests()
    {
        UnSpawnGuests();

        BuildingComponent_Entrance parkEntrance = null;

        if(BuildingManager.Instance.parkEntrance != null)
        {
            parkEntrance = BuildingManager.Instance.parkEntrance.buildingInstance.GetComponent<BuildingComponent_Entrance>();
        }
        
        if (parkEntrance != null)
        {
            // The crowd cap is the park population from StorageManager.
            int nGuests = GetCrowdCap();

            ResetSpawners();
            for (int i = 0; i < characterManagerAsset.guestsData.initialGuestCount; ++i)
            {
                if (crowdList.Count < nGuests)
                {
                    Actor actor = characterManagerAsset.guestsData.guestList[UnityEngine.Random.Range(0, characterManagerAsset.guestsData.guestList.Count)];
                    actor = SpawnGuest(actor);
                    crowdList.Add(actor);
                    parkEntrance.OnSpawnGuests(1);
                }
            }
            UpdatePopulationWidget();
        }
    }

    public override void OnPostInit()
    {
    }

    /// <summary>
    /// Ignores null and already registered spawners.
    /// </summary>
    public void RegisterSpawner(CrowdSpawner spawner)
    {
        if (spawner != null && spawnerList.Find(x => x == spawner) == null)
        {
            spawnerList.Add(spawner);
        }
    }

    public CrowdSpawnPoint GetSpawnPoint()
    {
        // Spawners are used in order and the last one is reused once the index runs past the end:
        // with 3 spawners, calls give 0, 1, 2, 2, 2.
        CrowdSpawner spawner = spawnerList[Mathf.Min(currentSpawner++, spawnerList.Count - 1)];
        return spawner == null ? null : spawner.GetSpawnPoint();
    }

    public int GetCrowdCap()
    {
        int nGuests = 0;
        nGuests = StorageManager.Instance.GetParkPopulation();
        return nGuests;
    }

    /// <summary>
    /// Picks up to nGuests distinct available guests at random; each pick is removed from the
    /// candidates so none repeats. Every crowd actor must be a TestActor, as the foreach casts each
    /// one.
    /// </summary>
    public List<TestActor> GetRandomGuests(int nGuests)
    {
        List<TestActor> list = new List<TestActor>();
        foreach (TestActor guest in crowdList)
        {
            if (guest.IsAvailable())
            {
                list.Add(guest);
            }
        }
        List<TestActor> guests = new List<TestActor>();
        nGuests = Mathf.Min(nGuests, list.Count);
        for (int i = 0; i < nGuests; ++i)
        {
            int nIdx = UnityEngine.Random.Range(0, list.Count);
            guests.Add(list[nIdx]);
            list.RemoveAt(nIdx);
        }
        return guests;
    }

    private void SetNextUnspawnTime()
    {
        nextUnspawn = Time.time + GetGuestTimeToLive();
    }

    /// <summary>
    /// Places parkEntrance.data.crowdSize guests on random road cells connected to the entrance's
    /// nearest road cell, then refreshes the widget and arms the first unspawn time.
    /// </summary>
    private void SpawnInitialGuests()
    {
        BuildingComponent_Entrance parkEntrance = BuildingManager.Instance.parkEntrance.buildingInstance.GetComponent<BuildingComponent_Entrance>();
        int cellId = LevelManager.Instance.townMap.GetClosestRoadCell(parkEntrance.transform.position);

        int nGuests = parkEntrance.data.crowdSize;
        for (int i = 0; i < nGuests; ++i)
        {
            int cell = LevelManager.Instance.townMap.GetRandomConnectedRoadCell(cellId);
            Vector3 pos = LevelManager.Instance.townMap.GetCellCoord(cell);

            Actor actor = characterManagerAsset.guestsData.guestList[UnityEngine.Random.Range(0, characterManagerAsset.guestsData.guestList.Count)];
            actor = SpawnGuest(actor, pos, false);
            crowdList.Add(actor);
        }

        UpdatePopulationWidget();
        SetNextUnspawnTime();
    }

    /// <summary>
    /// Signals the loader first, then spawns guests, refreshes hero plates and rebuilds the hero
    /// catalog.
    /// </summary>
    public void OnAfterLoad()
    {
        ObjectLoader.Instance.Signal(ObjectLoader.LoadSignal.CharacterManager);

        SpawnInitialGuests();
        UpdateHeroPlates();

        FindAllHeroes();
    }

    /// <summary>
    /// Replaces heroesData.heroList with every hero referenced by a hero-unlock component in the
    /// builder catalog or in placed buildings, including those reached through upgrade levels.
    /// </summary>
    void FindAllHeroes()
    {
        characterManagerAsset.heroesData.heroList = new List<HeroActor>();

        foreach (BuildingCategory category in LevelManager.Instance.builderAsset.categoryList)
        {
            foreach (BuildingAsset building in category.buildingList)
            {
                SearchComponentList(building.componentList);
            }
        }

        foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
        {
            SearchComponentList(building.buildingAsset.componentList);
        }
    }

    /// <summary>
    /// Each entry must be a BuildingComponentAsset, as the foreach casts it.
    /// </summary>
    private void SearchComponentList(List<ScriptableObject> componentList)
    {
        foreach (BuildingComponentAsset buildingComponent in componentList)
        {
            if (buildingComponent is BuildingComponentAsset_HeroUnlock)
            {
                AddHeroFromBuilding(buildingComponent as BuildingComponentAsset_HeroUnlock);
            }
            if (buildingComponent is BuildingComponentAsset_Upgrade)
            {
                BuildingComponentAsset_Upgrade cupgrade = buildingComponent as BuildingComponentAsset_Upgrade;

                FindHeroUnlock(cupgrade);
            }
        }
    }

    /// <summary>
    /// Walks every upgrade level, and recursively any upgrade component inside a level, so unlocks
    /// at any depth are found.
    /// </summary>
    private void FindHeroUnlock(BuildingComponentAsset_Upgrade buildingComponentAsset_Upgrade)
    {
        foreach (BuildingAsset upgradeLevel in buildingComponentAsset_Upgrade.upgradeList)
        {
            BuildingComponentAsset_HeroUnlock heroUnlockComponent = upgradeLevel.componentList.Find(x => x is BuildingComponentAsset_HeroUnlock) as BuildingComponentAsset_HeroUnlock;
            if (heroUnlockComponent != null)
            {
                AddHeroFromBuilding(heroUnlockComponent);
            }

            BuildingComponentAsset_Upgrade nested = upgradeLevel.componentList.Find(x => x is BuildingComponentAsset_Upgrade) as BuildingComponentAsset_Upgrade;
            if (nested != null)
            {
                FindHeroUnlock(nested);
            }
        }
    }

    private void AddHeroFromBuilding(BuildingComponentAsset_HeroUnlock buildingComponent)
    {        
        HeroActor heroActor = buildingComponent.hero;

        // Heroes are compared by id, so one hero reached from several buildings is added once.
        if (heroActor != null && characterManagerAsset.heroesData.heroList.Find(x => x.id == heroActor.id) == null)
        {
            characterManagerAsset.heroesData.heroList.Add(heroActor);
        }
    }

    /// <summary>
    /// Tops specialGuests up to nGuests with random available guests, then sets each one's
    /// procQuestDataIdx to its list position. Example: 1 special guest, nGuests 3 and 5 available
    /// adds 2, indexed 0 to 2. Returns true if any guest had to acquire a plate.
    /// </summary>
    public bool UpdateSpecialGuestList(List<TestActor> specialGuests, int nGuests)
    {
        bool bChanged = false;
        List<TestActor> list = new List<TestActor>();
        foreach (TestActor guest in crowdList)
        {
            if (guest.IsAvailable())
            {
                list.Add(guest);
            }
        }

        while (specialGuests.Count < nGuests && list.Count > 0)
        {
            int idx = UnityEngine.Random.Range(0, list.Count);
            TestActor pickedGuest = list[idx];
            list.RemoveAt(idx);
            specialGuests.Add(pickedGuest);
        }

        // If too few guests were available, only the guests actually present are indexed.
        nGuests = specialGuests.Count;

        for (int i = 0; i < nGuests; i++)
        {
            specialGuests[i].procQuestDataIdx = i;
            if (specialGuests[i].plate == null)
            {
                specialGuests[i].AcquireBuildingPlate(
                    characterManagerAsset.guestsData.guestPlateTutorialItemId,
                    characterManagerAsset.guestsData.guestPlateTutorialAsset);
                bChanged = true;
            }
        }
        return bChanged;
    }

    public void OnStartCinematic()
    {
        foreach (Actor actor in crowdList)
        {
            actor.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns off the actor component, animator and navigation agent together, so frozen guests
    /// neither move nor animate.
    /// </summary>
    public void OnFreeze(bool bFreeze)
    {
        foreach (Actor actor in crowdList)
        {
            actor.enabled = !bFreeze;
            actor.animator.enabled = !bFreeze;
            actor.navMeshAgent.enabled = !bFreeze;
        }
    }

    public HeroActor GetHero(string heroId)
    {
        return heroList.Find(x => x.id.Value == heroId);
    }

    /// <summary>
    /// Indexes unlocked heroes first and then locked ones, the same order as GetHeroList: with 2
    /// unlocked heroes, index 3 is lockedHeroList[1].
    /// </summary>
    public HeroActor GetHero(int heroIdx)
    {
        return heroIdx < heroList.Count ? heroList[heroIdx] : lockedHeroList[heroIdx - heroList.Count];
    }

    public List<HeroActor> GetHeroList()
    {
        List<HeroActor> list = new List<HeroActor>();
        foreach (HeroActor hero in heroList)
        {
            list.Add(hero);
        }
        foreach (HeroActor hero in lockedHeroList)
        {
            list.Add(hero);
        }
        return list;
    }

    public void UpdateHeroPlates()
    {
        foreach (HeroActor hero in heroList)
        {
            QuestManager.Instance.UpdateHeroPlate(hero.id.Value);
        }
    }

    public float GetGuestTimeToLive()
    {
        return Util.RandomRange(characterManagerAsset.guestsData.guestTimeToLive);
    }

    public void UnspawnGuest(Actor actor)
    {
        crowdList.Remove(actor);
        Destroy(actor.gameObject);
    }

    /// <summary>
    /// Sends a random number of roaming guests with no quest index (procQuestDataIdx below 0)
    /// toward the exit's start waypoint, capped by how many qualify, each picked once. It then
    /// disarms the timer.
    /// </summary>
    public void SetGuestsToUnspawn()
    {
        int nGuests = Util.RandomRangei(characterManagerAsset.guestsData.guestUnspawnCount);
        List<Actor> guests = new List<Actor>();
        foreach (Actor guest in crowdList)
        {
            TestActor testGuest = guest as TestActor;
            if (testGuest.mode == Actor.Mode.roam && testGuest.procQuestDataIdx < 0)
            {
                guests.Add(guest);
            }
        }

        nGuests = Mathf.Min(nGuests, guests.Count);
        for (int i = 0; i < nGuests; i++)
        {
            int idx = UnityEngine.Random.Range(0, guests.Count);
            TestActor testGuest = guests[idx] as TestActor;

            testGuest.SetUnspawnMode(BuildingManager.Instance.parkEntrance.guestExitData.GetStartWaypoint());
            guests.RemoveAt(idx);
        }
        nextUnspawn = -1;
    }


    /// <summary>
    /// Destroys the guests the park exit reports in its queue. With an empty queue it returns
    /// before refreshing the widget and re-arming the unspawn timer.
    /// </summary>
    void UnSpawnGuests()
    {
        List<Actor> queuedActors = new List<Actor>();
        if (BuildingManager.Instance.parkEntrance != null)
        {
            BuildingManager.Instance.parkEntrance.guestExitData.GetActorsInQueue(ref queuedActors);
        }
        int nGuests = queuedActors.Count;
        if (nGuests == 0)
        {
            return;
        }       
       
        for (int i = 0; i < nGuests; ++i)
        {
            TestActor actor = queuedActors[0] as TestActor;
            queuedActors.RemoveAt(0);
            UnspawnGuest(actor);            
        }

        UpdatePopulationWidget();
        SetNextUnspawnTime();
    }

    public bool IsHeroUnlocked(HeroActor heroActor)
    {
        int idx = heroList.FindIndex(x => x.id == heroActor.id);
        return idx >= 0 && heroList[idx].heroStatus != HeroActor.HeroStatusEnum.locked;
    }

    public int GetHeroLevel(HeroActor heroActor)
    {
        return heroActor.GetLevelByExp(heroActor.inventory.GetAmount(characterManagerAsset.heroesData.heroXpProduct));
    }

    /// <summary>
    /// Packs the XP at the start of the current level, the XP of the next level and the current XP
    /// into x, y and z.
    /// </summary>
    public Vector3 GetHeroXpData(HeroActor heroActor)
    {
        int heroExp = heroActor.inventory.GetAmount(characterManagerAsset.heroesData.heroXpProduct);
        int level = heroActor.GetLevelByExp(heroExp);
        float levelXP = heroActor.GetXP(level-1);
        float nextLevelXP = heroActor.GetXP(level);
        return new Vector3(levelXP, nextLevelXP, heroExp);
    }

    /// <summary>
    /// Returns (0, genTime, elapsed time since the energy timestamp), with -1 as the elapsed time
    /// when there is no timestamp. If more than genTime has passed, the timestamp is refreshed and
    /// the elapsed time is read again.
    /// </summary>
    public Vector3 GetHeroEnergyData(HeroActor heroActor)
    {
        Inventory.Item item = heroActor.inventory.GetItem(characterManagerAsset.heroesData.heroEnergyProduct.id);     
        float min = 0;
        float max = item.genTime;
        float val = (float)(item.timestamp > 0 ? TimeManager.UtcTime - item.timestamp : -1);
        if(val > max)
        {
            item.UpdateTimeStamp();
            val = (float)(item.timestamp > 0 ? TimeManager.UtcTime - item.timestamp : -1);
        }
        return new Vector3(min, max, val);
    }
}
