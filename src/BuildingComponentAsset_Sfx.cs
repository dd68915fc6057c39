/*
 * Audio event ids for a building: a general list plus separate ids for select, start building,
 * still building, finalize and remove. Maps to BuildingComponent_Sfx under the name "sfx".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Sfx : BuildingComponentAsset
{ 
    [Header("Component Specific")]
    public List<AudioEventIdEnum> sfxIdList;
    public AudioEventIdEnum selectSfxId;
    public AudioEventIdEnum startBuildingSfxId;
    public AudioEventIdEnum stillBuildingSfxId;
    public AudioEventIdEnum finalizeSfxId;
    public AudioEventIdEnum removeSfxId;

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Sfx);
    }

    public override string GetAssetName()
    {
        return "sfx";
    }
}
