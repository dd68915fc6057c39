using System.Collections.Generic;
using UnityEngine;

namespace DorlaBex.MiniGames.Prepelix
{
    /// <summary>
    /// Spawning set-up of a level: the agent prefab, the default sounds, the movement configs and
    /// one config per spawner type.
    /// </summary>
    [CreateAssetMenu(fileName = "SpawnerConfigAsset", menuName = "MiniGames/Prepelix/SpawnerConfigAsset")]
    public class SpawnerConfigAsset : ScriptableObject
    {
        [System.Serializable]
        public class SoundData
        {
            public AudioEventIdEnum spawn;
            public AudioEventIdEnum kill;
            public AudioEventIdEnum shoot;
        }

        [Tooltip("Prefab with a DynamicAgent component, instantiated for every new agent.")]
        public GameObject agentPrefab;
        [Tooltip("Sounds used by agents and taps unless their visual sets its own.")]
        public SoundData defaultSoundData;
        public List<DynamicAgentMovementConfig> movementConfigs;
        public List<SpawnerTypeConfig> spawnersTypeConfig;

        /// <summary>
        /// An unknown move type falls back to the first movement config, or null when there is none.
        /// </summary>
        public DynamicAgentMovementConfig GetMovementConfig(string moveType)
        {
            var config = movementConfigs.Find(x => x.moveType == moveType);
            if (config == null && movementConfigs.Count > 0)
            {
                Debug.LogWarning("SpawnerConfigAsset " + name + " - no movement config " + moveType + ", using the first one.");
                config = movementConfigs[0];
            }
            return config;
        }
    }
}
