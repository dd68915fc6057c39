using UnityEngine;

namespace DorlaBex.MiniGames.Utils
{
    public class WeightComponent : MonoBehaviour
    {
        /// <summary>
        /// Relative chance of this object being picked among its siblings; 0 never picks it.
        /// </summary>
        public float weight = 1.0f;
    }
}
