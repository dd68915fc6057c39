using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Build component: construction limits by player level, plus construction sounds. Each sound falls
/// back from this asset to the building's SFX component, then to the global default.
/// </summary>
public class BuildingComponentAsset_Build : BuildingComponentAsset_DroneClient
{
    public List<RestrictionPlayerXP> playerLevelRestrictions;
    public List<RestrictionBuildings> buildingRestrictions;
    public AudioEventIdEnum startBuildingId;
    public AudioEventIdEnum stillBuildingId;
    public AudioEventIdEnum completeBuildingId;
    
    ///<summary>
    /// Get Event ID of the building while start building.
    ///</summary>
    public string GetStartBuildingEventId()
    {
        // An unset id on this asset defers to the building's own SFX component first.
        if (startBuildingId.Value == AudioEventIdEnum.DefaultValue)
        {
            if (buildingAsset.SfxComponent != null && buildingAsset.SfxComponent.startBuildingSfxId.Value != AudioEventIdEnum.DefaultValue)
            {
                return buildingAsset.SfxComponent.startBuildingSfxId.Value;       
            }
            else if(AudioManager.Instance != null)
            {
                return AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.startBuildingId.Value;
            }
        }
        
        // Reached when this asset sets its own id, or when no fallback source exists.
        return startBuildingId.Value;
    }

    /// <summary>
    /// Get Event ID of the building while in building state.
    /// </summary>
    public string GetStillBuildingEventId()
    {
        // Same three-level fallback as the start sound: this asset, then the building SFX, then
        // the global default.
        if (stillBuildingId.Value == AudioEventIdEnum.DefaultValue)
        {
            if(buildingAsset.SfxComponent != null && buildingAsset.SfxComponent.stillBuildingSfxId.Value != AudioEventIdEnum.DefaultValue)
            {
                return buildingAsset.SfxComponent.stillBuildingSfxId.Value;
            }
            else if(AudioManager.Instance != null)
            {
                return AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.stillBuildingId.Value;
            }
        }
        
        return stillBuildingId.Value;
    }

    ///<summary>
    /// Get Event ID of the building while completed building.
    ///</summary>
    public string GetCompleteBuildingEventId()
    {
        // Fallback order is this asset, then the building's finalize SFX, then the global finalize
        // default.
        if (completeBuildingId.Value == AudioEventIdEnum.DefaultValue)
        {
            if (buildingAsset.SfxComponent != null && buildingAsset.SfxComponent.finalizeSfxId.Value != AudioEventIdEnum.DefaultValue)
            {
                return buildingAsset.SfxComponent.finalizeSfxId.Value;
            }
            else if(AudioManager.Instance != null)
            {
                return AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.finalizeBuildingId.Value;
            }
        }
        return completeBuildingId.Value;
    }

    /// Implementation of BuildingComponentAsset

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Build);
    }
    public override string GetAssetName()
    {
        return "Build";
    }

    // BUILDING RESTRICTIONS SCALING WITH PLAYER LVL.
    /// <summary>
    /// Get the first available level when this component is added to the building
    /// </summary>    
    public int GetFirstLevel()
    {
        // -1 means no level restriction is configured. Callers must treat it as "no first level".
        if (playerLevelRestrictions == null || playerLevelRestrictions.Count == 0)
        {
            return -1;
        }

        // Assumes the list is ordered by ascending player level; only entry 0 is read.
        return playerLevelRestrictions[0].playerLevel;
    }

    /// <summary>
    /// Get the restriction value of the instanced building.
    /// </summary>
    public int GetMaximumCountAtLevel(BuildingAsset buildingAsset, int iLevel)
    {
        // Cheat mode lifts the limit; -1 means unlimited.
        if (MainGameObject.Instance.cheatMode)
        {
            return -1;
        }

        int bestLevel = -1;
        int count = playerLevelRestrictions.Count;
        // With no restrictions the result stays -1 (unlimited). With restrictions but none reached
        // yet, the result is 0, so nothing can be built.
        int maximumCount = count > 0 ? 0 : -1;
        // PARSE THROUGHT PLAYER LVL RESTRICTION LIST FIND THE BEST RESULT.
        for (int i = 0; i < count; ++i)
        {
            // Picks the highest restriction level not above the given level, in any list order.
            // Example: levels 1, 5, 10 at level 7 use the entry for level 5.
            if (playerLevelRestrictions[i].playerLevel > bestLevel && playerLevelRestrictions[i].playerLevel <= iLevel)
            {
                bestLevel = playerLevelRestrictions[i].playerLevel;
                maximumCount = playerLevelRestrictions[i].maximumCount;
            }
        }
        return maximumCount;
    }

    /// <summary>
    /// Get the next level where the restriction value is gonna change.
    /// </summary>    
    public int GetNextLevel(int iLevel)
    {
        if (MainGameObject.Instance.cheatMode)
        {
            return -1;
        }

        int bestLevel = -1;
        for (int i = 0; i < playerLevelRestrictions.Count; ++i)
        {
            // Finds the smallest restriction level strictly above iLevel. -1 means no further
            // change.
            if (playerLevelRestrictions[i].playerLevel > iLevel){
                if (playerLevelRestrictions[i].playerLevel < bestLevel || bestLevel < 0)
                {
                    bestLevel = playerLevelRestrictions[i].playerLevel;
                }
            }
        }
        return bestLevel;
    }

    public override Type GetDroneActionType()
    {
        return typeof(DroneActionBuild);
    }
}
