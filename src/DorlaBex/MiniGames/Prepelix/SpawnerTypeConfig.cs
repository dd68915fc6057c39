using System.Collections.Generic;
using UnityEngine;

namespace DorlaBex.MiniGames.Prepelix
{
    /// <summary>
    /// What the spawners of one type create and when: each key of spawnConfig is one spawn, and
    /// the time of the last key is the length of the loop.
    /// </summary>
    [System.Serializable]
    public class SpawnerTypeConfig
    {
        public SpawnerType type;
        [Tooltip("One key per spawn; only key times are used. Keys are sorted by time.")]
        public AnimationCurve spawnConfig;
        [Tooltip("Agents picked by weight for each spawn.")]
        public List<DynamicAgentConfig> spawnableAgents;
    }
}
