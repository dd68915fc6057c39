/*
 * Configures one mission: its id and texts, duration, hero and town level ranges, probability
 * weight, cooldown, maximum count, required heroes or universes, start and skip costs, and
 * rewards. MissionManagerAsset finds it by id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MissionAsset", menuName = "Builder/Missions/MissionAsset", order = 1)]
public class MissionAsset : ScriptableObject
{
    [System.Serializable]
    public class HeroDetails
    {
        public HeroActor requiredHero;
        public HeroUniverseAsset requiredUniverse;
    }

    public string id;
    public string displayName;
    public string description;
    public Sprite sprite;
    public int time;
    public int minLevel;
    public int maxLevel;
    public int minTownLevel;
    public int maxTownLevel;
    public int refProbability;
    public int cooldown;
    public int maxCount;
    public string mapActionId;

    public List<HeroDetails> requirements;
    public ProductAmount startCost;
    public ProductAmount skipCost;
    public ProductAmount guaranteedReward;
    public List<ProductAmount> winRewards;
}
