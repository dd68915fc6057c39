using UnityEngine;

namespace DorlaBex.MiniGames.Prepelix
{
    /// <summary>
    /// How an agent travels to its target: how long it takes and how its scale changes on the way.
    /// </summary>
    [System.Serializable]
    public class DynamicAgentMovementConfig
    {
        [System.Serializable]
        public class ScaleRange
        {
            public float start = 1.0f;
            public float end = 1.0f;

            /// <summary>
            /// Progress is clamped to 0..1, so overshooting the target keeps the end scale.
            /// </summary>
            public float Lerp(float progress)
            {
                return Mathf.Lerp(start, end, progress);
            }
        }

        [Tooltip("Name that DynamicAgentConfig.moveType refers to.")]
        public string moveType;
        [Tooltip("Time in seconds from spawn to target.")]
        public float movementDuration = 1.0f;
        [Tooltip("Scale at spawn and at the target.")]
        public ScaleRange movementScale;
    }
}
