using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The park's fauna: the animal prefabs that animal buildings spawn on their paths, the object they
/// live under, and showing or hiding all animals at once.
/// </summary>
public class AnimalsManager : MonoBehaviour
{
    #region Singleton

    private static AnimalsManager ms_instance;
    public static AnimalsManager Instance { get { return ms_instance; } }

    #endregion

    /// <summary>
    /// Look of the fish of the current park's lakes.
    /// </summary>
    [Serializable]
    public class FishData
    {
        public Material LakeFishMaterial;
    }

    public List<GameObject> GenericAnimalPrefabs;
    /// <summary>
    /// Made once for each point of an animal path; must carry a VehicleWaypoint.
    /// </summary>
    public GameObject AnimalWaypointPrefab;
    public GameObject FaunaContainer;
    public FishData CurrentFishDataAsset;

    /// <summary>
    /// The first instance becomes the singleton; a later one destroys only this component.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Shows or hides the flying units and the animals of every animal building; a building whose
    /// animals were turned off stays without them.
    /// </summary>
    public void ToggleAnimalActors(bool bEnabled)
    {
        if (CharacterManager.Instance != null)
        {
            CharacterManager.Instance.ToggleAnimals(bEnabled);
        }
        if (BuildingManager.Instance == null)
        {
            return;
        }
        foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
        {
            BuildingComponent_Animal animals = building.GetComponent<BuildingComponent_Animal>();
            if (animals == null)
            {
                continue;
            }
            if (bEnabled)
            {
                animals.EnableAnimalActors();
            }
            else
            {
                animals.DisableAnimalActors();
            }
        }
    }
}
