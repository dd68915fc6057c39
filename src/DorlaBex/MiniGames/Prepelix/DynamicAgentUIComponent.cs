/*
 * Plays spawn and hit sounds for an agent's visual and re-broadcasts hit and reset events so the
 * visual's own listeners can react. SetupSounds replaces sounds left unset or at the default enum
 * value with the defaults it is given. OnAgentDieAnimFinished is the hook that the agent listens
 * to for deactivation.
 */
using DorlaBex.MiniGames.Prepelix;
using UnityEngine;
using UnityEngine.Events;

namespace DorlaBex.MiniGames.Prepelix
{
    public class DynamicAgentUIComponent : MonoBehaviour
    {
        public AudioEventIdEnum agentSpawnSound;
        public AudioEventIdEnum agentHitSound;
        public UnityEvent onAgentHit = new UnityEvent();
        public UnityEvent onAgentReset = new UnityEvent();
        [HideInInspector]
        public UnityEvent onAgentDieAnimFinished = new UnityEvent();

        public void SetupSounds(AudioEventIdEnum defaultSpawnSound, AudioEventIdEnum defaultHitSound)
        {
            // Sounds set on the prefab take priority; only unset or default-valued ones fall back
            // to the spawner defaults.
            if (agentSpawnSound == null || agentSpawnSound.Value.Equals(DynamicEnum<TEnumTypeAudioEventId>.DefaultValue)) agentSpawnSound = defaultSpawnSound;
            if (agentHitSound == null || agentHitSound.Value.Equals(DynamicEnum<TEnumTypeAudioEventId>.DefaultValue)) agentHitSound = defaultHitSound;
        }

        public void OnAgentSpawned(Vector3 target)
        {
            AudioManager.Instance.OnEvent(agentSpawnSound.Value);
        }

        public void OnAgentHit()
        {
            AudioManager.Instance.OnEvent(agentHitSound.Value);

            onAgentHit.Invoke();
        }

        public void OnAgentReset()
        {
            onAgentReset.Invoke();
        }

        /// <summary>
        /// Forwards to onAgentDieAnimFinished, which DynamicAgent.AddVisual connects to AgentDie.
        /// </summary>
        public void OnAgentDieAnimFinished()
        {
            onAgentDieAnimFinished.Invoke();
        }
    }
}
