/*
 * Spawner component settings: a list of actor entries, each an Actor reference with an integer id,
 * mapped to BuildingComponent_Spawner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponentAsset_Spawner : BuildingComponentAsset
{ 
    [Header("Component Specific")]
    public List<ActorData> actorList;

    [Serializable]
    public class ActorData
    {
        public Actor actor;
        public int actorId;

        public ActorData()
        {

        }

        /// <summary>
        /// Copy constructor copies both fields, so the Actor reference is shared rather than
        /// cloned.
        /// </summary>
        public ActorData(ActorData other)
        {
            actor = other.actor;
            actorId = other.actorId;
        }
    }

    public override Type GetAssociatedComponent()
    {
        return typeof(BuildingComponent_Spawner);
    }

    public override string GetAssetName()
    {
        return "Spawner";
    }

    /// <summary>
    /// Replaces actorList with a new list of copied entries, so later edits to one asset's entries
    /// do not affect the other's. The cast yields null if other is not a Spawner asset, and then
    /// reading actorList throws.
    /// </summary>
    public override void CopyValues(SubAsset other)
    {
        BuildingComponentAsset_Spawner asset = other as BuildingComponentAsset_Spawner;
        actorList = new List<ActorData>();
        foreach(var actorData in asset.actorList)
        {
            actorList.Add(new ActorData(actorData));
        }
    }
}
