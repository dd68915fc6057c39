using UnityEngine;

namespace DorlaBex.MiniGames.Prepelix
{
    /// <summary>
    /// One kind of agent: its look, its chance among the agents of a spawner type, the score of a
    /// hit and how it moves.
    /// </summary>
    [System.Serializable]
    public class DynamicAgentConfig
    {
        [Tooltip("Visual added under the agent; its DynamicAgentUIComponent and input receivers get wired to the agent.")]
        public GameObject visualPrefab;
        [Tooltip("Relative chance of being picked; 0 never picks it.")]
        public float weight = 1.0f;
        [Tooltip("Score of a hit, before the spawner's multiplier.")]
        public float baseScore;
        [Tooltip("Name of a movement config of the SpawnerConfigAsset.")]
        public string moveType;
    }
}
