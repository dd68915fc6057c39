/*
 * Asset holding a minigame's cost, reward tiers, message box content and duration, and scaling
 * reward amounts by the player's level.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameProperties : ScriptableObject
{
    [System.Serializable]
    public class MessageBoxDetails
    {
        [TextArea]
        public string instructions;
        public Sprite background;
        public Sprite minigameIcon;
    }

    [System.Serializable]
    public class RewardLevels
    {
        public int scoreLimit;
        public List<ProductAmount> reward;
    }

    public BuildingHud hudPrefab;
    public ProductAmount minigameCost;
    public ProductAmount defaultReward;
    public List<RewardLevels> rewards;
    public List<float> rewardLevelMultiplier;
    public MessageBoxDetails messageBoxProps;
    [Header("Minigame Generic Properties")]
    [Tooltip("Time in seconds")]
    public float minigameDuration = 60f;

    /// <summary>
    /// Each reward grows in place by its amount times its multiplier times the player's level,
    /// rounded. Rewards beyond the end of the multiplier list use its last entry. E.g. amount 100,
    /// multiplier 0.1 and level 3 add 30, giving 130. An empty multiplier list leaves the rewards
    /// unchanged.
    /// </summary>
    public void AddLevelRewardMultiplier(ref List<ProductAmount> rewards)
    {
        if (rewardLevelMultiplier.Count == 0)
            return;

        for (int i = 0; i < rewards.Count; ++i)
            if (i < rewardLevelMultiplier.Count)
                rewards[i].amount += Mathf.RoundToInt(rewards[i].amount * rewardLevelMultiplier[i] * GameplayManager.Instance.player.CurrentLevel);
            else
                rewards[i].amount += Mathf.RoundToInt(rewards[i].amount * rewardLevelMultiplier[rewardLevelMultiplier.Count - 1] * GameplayManager.Instance.player.CurrentLevel);
    }
}
