/*
 * Groups character configuration in one asset: hero lists, per-level XP data, the products used
 * for hero XP and energy, guest spawning settings, flying unit settings and the staff XP product.
 * Each nested class is serializable, so its fields are shown and saved as part of this asset. When
 * the asset is enabled, it turns the per-level xp values into cumulative totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterManagerAsset", menuName = "Match3/Characters/CharacterManagerAsset", order = 5)]
public class CharacterManagerAsset : ScriptableObject {

    [Serializable]
    public class HeroesData  
    {
        [Serializable]
        public class HeroesBuildings
        {
            public HeroActor heroActor;
            public BuildingAsset heroBuilding;
            public int unlockLevel;
        }

        public List<HeroActor> heroList;
        public List<HeroLevelData> heroLevelsDataList;
        public ProductAsset heroXpProduct;
        public ProductAsset heroEnergyProduct;
        public Sprite heroActivitySprite;
        public HeroInventoryAsset defaultInventoryAsset;

        public ProductAmountF energyRegenSpeedUpMultiplier = new ProductAmountF(null, 1.0f);

        public List<AbilityName> abilityNames;
    }

    [Serializable]
    public class AbilityName
    {
        public SubclassPropertyHeroAbility ability;
        public string displayName;
    }

    [Serializable]
	public class GuestsData
	{
        public List<Actor> guestList;
        public Vector2   guestTimeToLive;
        public Vector2   guestUnspawnCount;
        public int      initialGuestCount = 10;
        public int      initialGuestBatchCount = 5;
        public float    batchSpawnDelay = 1.0f;
        public TutorialItemIdEnum guestPlateTutorialItemId;
        public TutorialAsset guestPlateTutorialAsset;
    }

	[Serializable]
	public class FlyingUnitsData
	{
        public List<FlyingActor>   flyingActorList;
        public int      maxUnitsSpawned = 1;
        public Vector2   flightHeight;
        public Vector2   minMaxSpawnTime;
        public float    directionDelta = 30.0f;
	}

    [Serializable]
    public class StaffData
    {
        public ProductAsset staffXPproduct;
    }

    public HeroesData heroesData;
	public GuestsData guestsData;
    public FlyingUnitsData flyingUnitsData;
    public StaffData staffData;

    /// <summary>
    /// Writes a running sum into each level's totalXp, so xp 100, 150, 200 gives totals 100, 250,
    /// 450. It runs each time Unity enables the asset.
    /// </summary>
    public void OnEnable()
    {
        //total xp rewrite on change page
        int totalXp = 0;
        for (int i = 0; i < heroesData.heroLevelsDataList.Count ; i++) {
            totalXp += heroesData.heroLevelsDataList[i].xp;
            heroesData.heroLevelsDataList [i].totalXp = totalXp;
        }
    }        
}
