/*
 * Keeps the running score in a singleton set by Awake and broadcasts the total as text whenever a
 * component adds a nonzero amount.
 */
using UnityEngine;
using UnityEngine.Events;
using DorlaBex.Utils;

namespace DorlaBex.MiniGames.Utils 
{ 
    public class ScoreManager : MonoBehaviour
    {
        private static ScoreManager ms_instance = null;
        public static ScoreManager Instance { get { return ms_instance; } }

        private float score;

        public float CurrentScore { get { return score; } }

        //called at score was changed with new score as parameter
        public StringEvent scoreChanged;

        private void Awake()
        {
            ms_instance = this;
        }

        /// <summary>
        /// Zeroes the score without raising scoreChanged.
        /// </summary>
        public void Reset()
        {
            score = 0.0f;
        }

        public void AddScore(ScoreComponent comp)
        {
            if (comp != null)
            {
                score += comp.Score;

                // A zero score changes nothing, so no event is sent; e.g. base 10 times multiplier
                // 0 adds nothing and stays silent.
                if (scoreChanged != null && comp.Score != 0)
                {
                    scoreChanged.Invoke(score.ToString());
                }
            }
        }
        
    }
}
