/*
 * Drives one tappable agent: it attaches a visual prefab, picks a far target point when spawned
 * and reports valid taps. AddVisual must run before SetupDefaultSounds, because both read the
 * instantiated ui object. AddVisual also wires the visual's input receivers to OnAgentHit and its
 * UI component to the hit, reset and spawn events. Spawn announces the target through
 * onAgentSpawn. The visual's die-animation event calls AgentDie, which deactivates the object so
 * the spawner pool can reuse it through AgentReset.
 */
using UnityEngine;
using UnityEngine.Events;
using DorlaBex.Utils;

namespace DorlaBex.MiniGames.Prepelix
{
    public class DynamicAgent : Gfx2DComponent
    {
        [Tooltip("onAgentHit will be called when agent was tapped by user, the agent was on screen/visible(not masked or behind objects) and timer not expired.")]
        public UnityEvent onAgentHit = new UnityEvent();
        [Tooltip("Called when a spawned agent needs to be reused.")]
        public UnityEvent onAgentReset = new UnityEvent();
        [Tooltip("Called when agent needs to spawn. Argument is target position.")]
        public Vector3Event onAgentSpawn = new Vector3Event();
        [Tooltip("Parent node for agent's UI.")]
        public GameObject visualParent = null;

        /// <summary>
        /// Visual instance created by AddVisual; it stays null until then, so SetupDefaultSounds
        /// must be called after AddVisual.
        /// </summary>
        private GameObject ui = null;
        private Vector3 target;
        private float speed;
        /// <summary>
        /// True only between Spawn and the first accepted hit, so one spawn yields at most one
        /// onAgentHit.
        /// </summary>
        private bool active = false;
        /// <summary>
        /// Scales the spawner diagonal in GetMaxDistance, so targets are placed 1.3 diagonals away
        /// from the spawn point.
        /// </summary>
        private float multiplier = 1.3f;

        public void OnAgentHit()
        {
            // A hit counts only if the agent is active, the game timer is running and the agent's
            // screen rect still overlaps its parent's rect; taps on an agent outside the parent
            // area are ignored.
            bool doSend = active;
            doSend &= GameManager.Instance.IsGameActve;
            doSend &= Rect2D.parentRect.GetScreenRect().Overlaps(Rect2D.GetScreenRect());
            if (doSend)
            {
                // Cleared before invoking, so repeated taps on the same spawn do not fire
                // onAgentHit again.
                active = false;
                onAgentHit.Invoke();
            }
        }

        public void Spawn(Vector3 direction)
        {
            active = false;
            // The target lies along direction at the max distance; e.g. a spawner diagonal of 10
            // world units gives 13, so direction (1,0,0) from (0,0,0) targets (13,0,0).
            var distYScaled = GetMaxDistance();
            target = transform.position + direction * distYScaled;
            active = true;

            onAgentSpawn.Invoke(target);
        }

        public void AddVisual(GameObject visualPrefab)
        {
            // The visual's size is read after its own layout refresh and copied to this agent's
            // rect. The visual is then re-parented under visualParent and reset to unit scale at
            // that parent's origin.
            ui = Instantiate(visualPrefab, transform.parent.transform);

            var visualRect = ui.GetComponent<Gfx2DRect>();
            visualRect.RefreshLayout();
            Rect2D.size = visualRect.size;

            ui.transform.SetParent(visualParent.transform);
            ui.transform.localScale = Vector3.one;
            ui.transform.localPosition = Vector3.zero;
            visualRect.UpdateFromTransform();

            // Refresh layout because the parent gets a new size depending on visual prefab.
            Rect2D.RefreshLayout(false);

            // Every input receiver in the visual routes clicks to OnAgentHit, so any of them can
            // register a hit.
            var receivers = ui.GetComponentsInChildren<Gfx2DInputReceiverGeneric>();
            if (receivers != null)
            {
                foreach (var receiver in receivers) receiver.onPointerClick.AddListener(OnAgentHit);
            }
            var uiComponent = ui.GetComponent<DynamicAgentUIComponent>();
            if (uiComponent != null)
            {
                onAgentHit.AddListener(uiComponent.OnAgentHit);
                onAgentReset.AddListener(uiComponent.OnAgentReset);
                onAgentSpawn.AddListener(uiComponent.OnAgentSpawned);

                // The end of the visual's die animation deactivates this agent, which marks it
                // free in the spawner pool.
                uiComponent.onAgentDieAnimFinished.AddListener(AgentDie);
            }
        }

        public void SetupDefaultSounds(AudioEventIdEnum defaultSpawnSound, AudioEventIdEnum defaultHitSound)
        {
            var uiComponent = ui.GetComponent<DynamicAgentUIComponent>();
            if (uiComponent != null)
            {
                uiComponent.SetupSounds(defaultSpawnSound, defaultHitSound);
            }
        }

        public void AgentReset()
        {
            // Reactivates the pooled agent before signalling reset, so reset listeners run on an
            // active object.
            gameObject.SetActive(true);
            onAgentReset.Invoke();
        }

        public void AgentDie()
        {
            gameObject.SetActive(false);
        }

        private float GetMaxDistance()
        {
            // Compute max distance from spawner with pivot to top-left screen
            var spawnerRect = transform.parent.GetComponent<Gfx2DRect>();
            // Opposite corners of the spawner rect in normalized local space relative to its
            // pivot; e.g. pivot (0.5,0.5) gives (-0.5,-0.5) and (0.5,0.5).
            Vector3 topLeftOfScreenLS = new Vector3(-spawnerRect.pivot.x, -spawnerRect.pivot.y);
            Vector3 botRightOfScreenLS = new Vector3(1 - spawnerRect.pivot.x, 1 - spawnerRect.pivot.y);
            Vector3 topLeftOfScreenWS = spawnerRect._transform.TransformPoint(topLeftOfScreenLS);
            Vector3 botRightOfScreenWS = spawnerRect._transform.TransformPoint(botRightOfScreenLS);
            // World distance between the two corners, which is the rect's diagonal.
            float result = Vector3.Distance(topLeftOfScreenWS, botRightOfScreenWS);
            return result * multiplier;
        }
    }
}
