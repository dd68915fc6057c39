/*
 * Holds a per-spawner score multiplier and copies it onto an agent's ScoreComponent, replacing
 * rather than compounding any previous value; e.g. a multiplier of 2 on a base of 5 gives a score
 * of 10.
 */
using UnityEngine;

namespace DorlaBex.MiniGames.Utils
{
    public class ScoreMultiplierComponent : MonoBehaviour
    {
        [Tooltip("ScoreMultiplier is applied on ScoreComponent.")]
        public float scoreMultiplier = 1.0f;

        public void Reset()
        {
            scoreMultiplier = 1.0f;
        }

        public void ApplyOn(ScoreComponent comp)
        {
            if(comp != null)
            {
                comp.scoreMultiplier = this.scoreMultiplier;
            }
        }
    }
}
