/*
 * Configures a hero task with level limits, costs and rewards, and performs the weighted random
 * reward roll. Random rewards carry weights, and GetRandomReward picks one in proportion to them.
 * The index it reports is counted after the guaranteed rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TaskAsset", menuName = "Characters/TaskAsset", order = 11)]
public class TaskAsset : ScriptableObject {

	public string id;
	public Sprite sprite;

    public string displayName;
    public string description;
    public int duration;
    public int minHeroLevel;
    public int maxHeroLevel = -1;
    public float patrolDistance = -1;
    public ProductAmountF speedUpMultiplier = new ProductAmountF(null, 1.0f);
    public Cost cost;

    public List<ProductAmount> guaranteedReward;
	public List<ProductRange> randomRewards;

    [Serializable]
    //this class holds animation names for heroes which require a special condition to be unlocked by the player
    public class AnimationProperties
    {
        public string triggerName;
        public bool isScenarioAnimatio;
    }

    public List<AnimationProperties> animationList;

    /// <summary>
    /// Mean weight of the random rewards, or 0 when there are none.
    /// </summary>
    public float GetChanceTreshold()
    {
        float total = 0;

        foreach (ProductRange elem in randomRewards)
        {
            total += elem.weight;
        }
        return randomRewards.Count > 0? total / randomRewards.Count : 0;
    }

    /// <summary>
    /// Weights 10, 30, 50 give a mean of 30 and a cutoff of 29.7, so indexes 1 and 2 count as high.
    /// </summary>
    public bool HasHighDropChance(int itemIdx)
    {
        if (itemIdx >= 0 && itemIdx < randomRewards.Count)
        {
            return randomRewards[itemIdx].weight >= GetChanceTreshold() * 0.99f;
        }
        return false;

    }

    /// <summary>
    /// A max below the min, such as the default -1, means no upper bound. With min 3 and max -1,
    /// level 50 is accepted; with min 3 and max 5, level 6 is rejected.
    /// </summary>
    public bool IsValidLevel(int iLevel)
    {
        if (iLevel < minHeroLevel)
            return false;

        if (maxHeroLevel >= minHeroLevel && iLevel <= maxHeroLevel || maxHeroLevel < minHeroLevel)
            return true;

        return false;
    }

    public void GetRandomReward(ref int itemIdx, ref int itemAmount)
    {
        float total = 0;

        foreach (ProductRange elem in randomRewards)
        {
            total += elem.weight;
        }

        float randomPoint = UnityEngine.Random.Range(0.0f, total);

        for (int i = 0; i < randomRewards.Count; i++)
        {
            if (randomPoint < randomRewards[i].weight)
            {
                // Offset by the guaranteed count. With two guaranteed items, weights 10 and 30 and
                // a point of 25, entry 0 leaves 15 and entry 1 matches, so itemIdx is 3.
                itemIdx = i + guaranteedReward.Count;
                // Integer Random.Range excludes its max, hence the +1 to include maxAmount.
                itemAmount = UnityEngine.Random.Range(randomRewards[i].minAmount, randomRewards[i].maxAmount + 1);
                return;
            }
            else
            {
                randomPoint -= randomRewards[i].weight;
            }
        }

        // Reached when nothing is picked, for example when randomRewards is empty.
        itemIdx = -1;
        itemAmount = -1;
    }
}
