/*
 * Spawns animals that walk waypoint paths defined under the building and removes them along with
 * it. Animals are created after load for finished buildings, or when construction finishes.
 * OnCreate must have cached the asset first, because CreateAnimals reads it. Each spawned actor is
 * tracked both in a local list and in the CharacterManager's shared list, and removal or
 * destruction takes it out of both. One saved flag stops spawning and hides any actors already
 * present.
 */
using UnityEngine;
using System.Collections.Generic;



public class BuildingComponent_Animal : BuildingComponent
{
    public List<GameObject> AnimalPrefabPool; //Container for the pool of prefabs for the animals that are created and destroyed
    /// <summary>
    /// Actors spawned by this building; RemoveAnimals and ToggleAnimalActors work only on these.
    /// </summary>
    List<AnimalActor> AnimalActorsList = new List<AnimalActor>();
    public List<AnimalsWaypoints> paths = new List<AnimalsWaypoints>();
    public bool DisabledAnimals
    {
        get; set;
    }
    public List<int> activePaths = new List<int>();
    public bool disabledAnimals = false;

    List<LineRenderer> lineRenderers = new List<LineRenderer>();

    public override void AfterLoad()
    {        
        // Buildings still under construction get their animals from OnFinishBuilding instead.
        if (!buildingInstance.IsBuilding())
        {
            CreateAnimals();
        }
    }

    private BuildingComponentAsset_Animal buildingComponentAsset_Animal;

    public override void OnCreate(BuildingComponentAsset _asset)
    {
        buildingComponentAsset_Animal = (BuildingComponentAsset_Animal)_asset;
        base.OnCreate(_asset);
    }

    public override void OnFinishBuilding()
    {
        CreateAnimals();
    }

    internal void CreateAnimals()
    {
        // With the disabled flag set, nothing is spawned, so a later EnableAnimalActors has no
        // actors to show.
        if (DisabledAnimals)
        {
            return;
        }
        // Building-specific animals replace the generic pool only when the asset lists at least
        // one; null or empty falls back to the AnimalsManager prefabs.
        if (buildingComponentAsset_Animal.SpecialAnimals != null && buildingComponentAsset_Animal.SpecialAnimals.Count > 0)
        {
            AnimalPrefabPool = buildingComponentAsset_Animal.SpecialAnimals;
        }
        else
        {
            AnimalPrefabPool = AnimalsManager.Instance.GenericAnimalPrefabs;
        }
        var animalHelper = GetComponentInChildren<AnimalsBuildingHelper>();

        paths = animalHelper.Paths;

        if (AnimalActorsList == null)
        {
            AnimalActorsList = new List<AnimalActor>();
        }

        for (int p = 0; p < paths.Count; p++)
        {
            // Random.Range with int arguments excludes the upper bound, so with 3 entries the
            // index is 0, 1 or 2. A single entry always uses index 0, and each path needs at least
            // one entry.
            int randomAnimalSelection = 0;
            if (paths[p].Animals.Count > 1)
            {
                randomAnimalSelection = UnityEngine.Random.Range(0, paths[p].Animals.Count);
            }

            string ptrType = paths[p].Animals[randomAnimalSelection];
            GameObject currentAnimalPrefab = null;

            // A prefab matches when the runtime type name of its AnimalActor component equals the
            // path's string, so the string must be that type's full name. The first match wins,
            // and a path with no match spawns nothing.
            for (int a = 0; a < AnimalPrefabPool.Count; a++)
            {
                string t = AnimalPrefabPool[a].GetComponent<AnimalActor>().GetType().ToString();
                if (string.Compare(t, ptrType) == 0)
                {
                    currentAnimalPrefab = AnimalPrefabPool[a].gameObject;
                    break;
                }
            }

            if (currentAnimalPrefab != null)
            {
                var animalGO = Instantiate(currentAnimalPrefab.gameObject);
                var currentAnimal = animalGO.GetComponent<AnimalActor>();
                // The path data is handed over before Init, so the actor starts with its route,
                // container transform and looping flag already set.
                currentAnimal.CurrentPath = new AnimalPath();
                currentAnimal.CurrentPath.ContainerTransform = paths[p].transform;
                currentAnimal.CurrentPath.PathPositions = paths[p].positions;
                currentAnimal.CurrentPath.IsCircular = paths[p].CircularPath;

                if (AnimalsManager.Instance != null)
                {
                    currentAnimal.transform.SetParent(AnimalsManager.Instance.FaunaContainer.transform);

                    if (animalGO.GetComponent<AnimalActor_Fish>())
                    {
                        currentAnimal.ReplaceDefaultMaterial(AnimalsManager.Instance.CurrentFishDataAsset.LakeFishMaterial);
                    }
                }
                currentAnimal.Init();

                // The actor is registered in both lists so that RemoveAnimals can later unregister
                // it from the shared one.
                AnimalActorsList.Add(currentAnimal);
                CharacterManager.Instance.animalActorsList.Add(currentAnimal);
            }

            // Every path, matched or not, gets a new random debug colour on each call.
            Color gizmoCol = new Color(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f));
            paths[p].GizmoColor = gizmoCol;
        }
    }
    
    public override void OnRemove()
    {
        RemoveAnimals();
        base.OnRemove();
    }

    void RemoveAnimals()
    {
        // Each actor leaves the shared list and is destroyed immediately. The local list is then
        // emptied, so later toggles find nothing.
        foreach (AnimalActor currentAnimal in AnimalActorsList)
        {
            CharacterManager.Instance.animalActorsList.Remove(currentAnimal);
            DestroyImmediate(currentAnimal.gameObject);
        }

        AnimalActorsList.Clear();
    }

    public override string SaveToString()
    {
        // Only the disabled flag is persisted, as True or False.
        string strVal = DisabledAnimals.ToString();
        return strVal;
    }

    public override void LoadFromString(string strVal)
    {
        // bool.Parse accepts True or False in any case and throws on other text. Any actors that
        // exist at this point are shown or hidden to match the flag.
        DisabledAnimals = bool.Parse(strVal);
        disabledAnimals = DisabledAnimals;
        if (DisabledAnimals)
        {
            ToggleAnimalActors(false);
        }
        else
        {
            ToggleAnimalActors(true);
        }        
    }

    public override void OnDestroyed()
    {
        RemoveAnimals();
        base.OnDestroyed();
    }

    public override bool ProcessTap()
    {
        return base.ProcessTap();
    }
    
    public void DisableAnimalActors()
    {
        ToggleAnimalActors(false);
    }

    public void ToggleAnimalActors(bool bEnabled)
    {
        for (int a = 0; a < AnimalActorsList.Count; a++)
        {
            AnimalActorsList[a].gameObject.SetActive(bEnabled);
        }
    }

    public void EnableAnimalActors()
    {
        // Shows actors only when the saved flag allows it; when disabled, they stay hidden.
        ToggleAnimalActors(!DisabledAnimals);        
    }

    public override string GetComponentName()
    {
        return "PatrolingAnimals";
    }
}
