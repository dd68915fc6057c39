/*
 * Spawns agents from a configuration asset on a looping timeline. Setting Start builds one helper
 * for each spawner type that has spawnable agents. On each frame while running, every type helper
 * counts the spawn keys its timeline passed, and the asset helper spawns that many agents. Each
 * spawn picks a level-filtered spawner and an agent config by weight, reuses an inactive pooled
 * agent or creates and configures a new one, applies the spawner's score multiplier and launches
 * the agent in a random direction. Pools belong to the per-agent-config helpers and are destroyed
 * when the helpers are rebuilt.
 */
using DorlaBex.MiniGames.Utils;
using DorlaBex.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DorlaBex.MiniGames.Prepelix
{
    public class SpawnerConfig : MonoBehaviour
    {
        /// <summary>
        /// Pairs one agent config with the pool of agents spawned for it.
        /// </summary>
        public class DynamicAgentConfigHelper
        {
            public DynamicAgentConfig attachedDAConfig;
            public List<DynamicAgent> spawnedAgentsPool = new List<DynamicAgent>();

            public DynamicAgentConfigHelper(DynamicAgentConfig config)
            {
                attachedDAConfig = config;
            }

            /// <summary>
            /// Destroys every pooled agent's object, deferred during play and immediate when not
            /// playing; the list itself is left as is.
            /// </summary>
            public void Destroy()
            {
                // Content already created
                for (int i = 0; i < spawnedAgentsPool.Count; i++)
                {
                    if (Application.isPlaying)
                        Object.Destroy(spawnedAgentsPool[i].gameObject);
                    else
                        DestroyImmediate(spawnedAgentsPool[i].gameObject);
                }
            }
        }

        /// <summary>
        /// Per-spawner-type state: the timeline position, the weighted agent configs and the
        /// spawners of that type usable at the current level.
        /// </summary>
        public class SpawnerTypeConfigHelper
        {
            public SpawnerTypeConfig attachedSPTConfig;
            /// <summary>
            /// Timeline length in seconds, taken from the time of the last spawn key.
            /// </summary>
            public float animTotalTime;
            /// <summary>
            /// Current position on the timeline, wrapped back toward 0 each time it passes
            /// animTotalTime.
            /// </summary>
            public float animCrtTime;

            public List<DynamicAgentConfigHelper> spawnableAgents = new List<DynamicAgentConfigHelper>();
            public List<float> agentsWeightList = new List<float>();
            public List<SpawnerXY> spawners = new List<SpawnerXY>();
            public List<SpawnerXY> filteredSpawners = new List<SpawnerXY>();
            public List<float> filteredSpawnersWeightsList = new List<float>();

            /// <summary>
            /// Setup must run first, because SearchForSpawners compares spawners against
            /// attachedSPTConfig.type.
            /// </summary>
            public void Init(SpawnerTypeConfig original, SpawnerConfig gameObj)
            {
                Setup(original);

                animCrtTime = 0;
                // With no keys the assert is raised and animTotalTime is left unset.
                if (original.spawnConfig == null || original.spawnConfig.length == 0)
                {
                    Util.Assert(false, "SpawnerConfig with type " + original.type.type + " - spawnConfig null or no keys, add at least one key.");
                }
                else
                {
                    var lastKey = original.spawnConfig[original.spawnConfig.length - 1];
                    animTotalTime = lastKey.time;
                    animCrtTime = 0;
                }

                SearchForSpawners(gameObj.gameObject);

                // Prepare agents weight list and spawners list.
                agentsWeightList.Clear();
                // Agent weights share indices with spawnableAgents, so PickAgentConfig can map a
                // picked index back to its config.
                for (int i = 0; i < spawnableAgents.Count; i++)
                {
                    agentsWeightList.Add(spawnableAgents[i].attachedDAConfig.weight);
                }
                SearchForSpawners(gameObj.gameObject);
                // Keeps only spawners whose minLevel is at or below the current level.
                RefreshSpawnersList(gameObj.CurrentLevel);
            }

            /// <summary>
            /// Returns how many spawn keys the timeline passed this frame. Time does not advance
            /// while there are no spawners or agents. E.g. with a length of 4 s, keys at 0, 2 and
            /// 4, an old time of 3.9 and a delta of 0.2: key 4 counts, time wraps to 0.1, key 0
            /// counts, and the result is 2.
            /// </summary>
            public int Update()
            {
                // Nothing can be created.
                if (filteredSpawners.Count == 0 || spawnableAgents.Count == 0) return 0;

                var newTime = animCrtTime + Time.deltaTime;
                int nrSpawnsToReturn = this.GetNumberOfSpawnsBetween(animCrtTime, newTime);

                // Full animation spawned
                if (newTime >= animTotalTime)
                {
                    // Wrap time
                    newTime -= animTotalTime;

                    // Add spawns after the animation start
                    nrSpawnsToReturn += this.GetNumberOfSpawnsBetween(0, newTime);
                }

                animCrtTime = newTime;
                return nrSpawnsToReturn;
            }

            public void Destroy()
            {
                foreach (var a in spawnableAgents)
                {
                    a.Destroy();
                }
            }

            private void Setup(SpawnerTypeConfig config)
            {
                attachedSPTConfig = config;
                if (config != null)
                {
                    for (int i = 0; i < config.spawnableAgents.Count; i++)
                    {
                        spawnableAgents.Add(new DynamicAgentConfigHelper(config.spawnableAgents[i]));
                    }
                }
            }

            public DynamicAgentConfigHelper PickAgentConfig()
            {
                var index = Util.GetRandom(agentsWeightList);
                // The index drawn from agentsWeightList is used directly on spawnableAgents, so
                // both lists must stay the same length.
                return spawnableAgents[index];
            }

            public SpawnerXY PickSpawner()
            {
                var index = Util.GetRandom(filteredSpawnersWeightsList);
                return filteredSpawners[index];
            }

            /// <summary>
            /// Counts keys with time1 &lt;= key &lt; time2. The half-open range keeps a key that
            /// falls on a frame boundary from being counted twice.
            /// </summary>
            int GetNumberOfSpawnsBetween(float time1, float time2)
            {
                int result = 0;
                if (attachedSPTConfig.spawnConfig != null)
                    for (int i = 0; i < attachedSPTConfig.spawnConfig.length; i++)
                    {
                        var keyTime = attachedSPTConfig.spawnConfig[i].time;
                        if (time1 <= keyTime && time2 > keyTime)
                        {
                            result += 1;
                        }
                    }
                return result;
            }

            void RefreshSpawnersList(int level)
            {
                filteredSpawners.Clear();
                foreach (var spawner in spawners)
                {
                    // Filter by level
                    if (spawner != null && spawner.minLevel <= level)
                        filteredSpawners.Add(spawner);
                }

                // Create spawnersWeightList
                filteredSpawnersWeightsList = new List<float>();
                // The weight list is rebuilt in step with filteredSpawners, so a picked index maps
                // to the same spawner; a spawner without a WeightComponent gets weight 0.
                for (int i = 0; i < filteredSpawners.Count; i++)
                {
                    var wComp = filteredSpawners[i].GetComponent<WeightComponent>();
                    filteredSpawnersWeightsList.Add(wComp != null ? wComp.weight : 0);
                }
            }

            /// <summary>
            /// Only active SpawnerXY components under the config object whose type equals this
            /// helper's type are collected.
            /// </summary>
            void SearchForSpawners(GameObject obj)
            {
                spawners.Clear();
                var activeSpawners = obj.GetComponentsInChildren<SpawnerXY>();
                if (spawners != null)
                {
                    foreach (var spawner in activeSpawners)
                    {
                        if (spawner != null)
                        {
                            if (spawner.type.Equals(attachedSPTConfig.type))
                                spawners.Add(spawner);
                        }
                    }
                }
            }
        }

        public class SpawnerConfigAssetHelper
        {
            public SpawnerConfig attachedObject;

            private List<SpawnerTypeConfigHelper> helpers = new List<SpawnerTypeConfigHelper>();

            /// <summary>
            /// Destroys earlier helpers and their pooled agents first, so a restart rebuilds
            /// everything. Spawner types without spawnable agents get no helper.
            /// </summary>
            public void Init(SpawnerConfig parent)
            {
                Destroy();
                attachedObject = parent;

                for (int i = 0; i < parent.asset.spawnersTypeConfig.Count; i++)
                {
                    var sptConfig = parent.asset.spawnersTypeConfig[i];
                    if (sptConfig != null && sptConfig.spawnableAgents.Count > 0)
                    {
                        SpawnerTypeConfigHelper helper = new SpawnerTypeConfigHelper();
                        helper.Init(sptConfig, parent);
                        helpers.Add(helper);
                    }
                }
            }

            public void Update()
            {
                foreach (var helper in helpers)
                {
                    int spawnNr = helper.Update();
                    // One agent is spawned per counted key, so several keys passed in a single
                    // frame spawn several agents in that frame.
                    while (spawnNr-- > 0)
                        this.SpawnAgent(helper);
                }
            }

            protected void SpawnAgent(SpawnerTypeConfigHelper tConf)
            {
                var spawner = tConf.PickSpawner();
                var daConfig = tConf.PickAgentConfig();

                // Remove destroyed agents
                daConfig.spawnedAgentsPool.RemoveAll(x => x == null);
                // Try find one free
                var agent = daConfig.spawnedAgentsPool.Find(x => !x.gameObject.activeInHierarchy);

                // Pool entries whose objects were destroyed compare equal to null and are removed
                // above. An agent inactive in the hierarchy is free because AgentDie deactivated
                // it.
                if (agent == null)
                {
                    // Not found, create a new one
                    agent = Instantiate(attachedObject.asset.agentPrefab, spawner.GetLayerCompInParents.gameObject.transform).GetComponent<DynamicAgent>();
                    agent.AddVisual(daConfig.attachedDAConfig.visualPrefab);
                    var scoreComp = agent.GetComponent<ScoreComponent>();
                    if (scoreComp != null)
                    {
                        scoreComp.baseScore = daConfig.attachedDAConfig.baseScore;
                    }

                    var moveComp = agent.GetComponent<DynamicAgentMoveComponent>();
                    if (moveComp != null)
                    {
                        moveComp.Setup(attachedObject.asset.GetMovementConfig(daConfig.attachedDAConfig.moveType));
                    }
                    agent.SetupDefaultSounds(attachedObject.asset.defaultSoundData.spawn, attachedObject.asset.defaultSoundData.kill);
                    agent.Rect2D.RefreshLayout();
                    daConfig.spawnedAgentsPool.Add(agent);
                }
                else
                {
                    // Agent found, end next frame State
                    agent.gameObject.transform.SetParent(spawner.GetLayerCompInParents.gameObject.transform);
                    // A reused agent is moved under the chosen spawner's layer, which may differ
                    // from its last one, and then reactivated.
                    agent.AgentReset();
                }

                // The multiplier is applied again on every spawn, so a reused agent takes the
                // current spawner's value. If the spawner has no multiplier component, the agent
                // keeps its previous value.
                var sMComp = spawner.GetComponent<ScoreMultiplierComponent>();
                if (sMComp != null)
                    sMComp.ApplyOn(agent.GetComponent<ScoreComponent>());

                // The agent is placed at the spawner before Spawn, because Spawn computes the
                // target from the current position.
                agent.transform.position = spawner.transform.position;
                agent.Spawn(spawner.PickSpawnDirection());
            }

            /// <summary>
            /// Clears attachedObject; Init sets it again right after calling this.
            /// </summary>
            void Destroy()
            {
                foreach (var helper in helpers)
                {
                    helper.Destroy();
                }
                helpers.Clear();

                attachedObject = null;
            }
        }

        [Tooltip("Asset containing all spawner's configurations")]
        public SpawnerConfigAsset asset;

        /// <summary>
        /// Created once and reused across starts; Init clears its contents each time.
        /// </summary>
        SpawnerConfigAssetHelper helper = new SpawnerConfigAssetHelper();

        protected int currentLevel;
        protected bool running;

        public int CurrentLevel { get { return currentLevel; } }

        /// <summary>
        /// Lets callers pause or resume spawning without rebuilding the helpers.
        /// </summary>
        public bool Running { set { running = value; } }

        /// <summary>
        /// Setting a level restarts spawning at that level.
        /// </summary>
        public int Start { set { StartWithLevel(value); } }

        public void Stop()
        {
            running = false;
        }

        private void StartWithLevel(int level)
        {
            currentLevel = level;

            helper.Init(this);

            running = true;
        }

        void Update()
        {
            if (running)
            {
                helper.Update();
            }
        }

        public void OnUserClicked()
        {
            // Plays the shoot sound from the asset's default sound data.
            AudioManager.Instance.OnEvent(asset.defaultSoundData.shoot.Value);
        }
    }
}
