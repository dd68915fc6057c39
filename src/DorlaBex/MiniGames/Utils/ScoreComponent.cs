/*
 * Holds an agent's score as a base value times a multiplier set at spawn time, and reports it to
 * the ScoreManager singleton on AddScore.
 */
using UnityEngine;

namespace DorlaBex.MiniGames.Utils
{
    public class ScoreComponent : MonoBehaviour
    {
        public float baseScore;
        [System.NonSerialized, HideInInspector]
        public float scoreMultiplier = 1;

        public float Score { get { return baseScore * scoreMultiplier; } }

        public void AddScore()
        {
            ScoreManager.Instance.AddScore(this);
        }
    }
}
