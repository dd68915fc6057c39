/*
 * Moves an object from its current position to a target over a configured duration, scaling a
 * chosen child along a curve as it goes, and fires onReachedTarget on arrival. Setup must supply
 * the movement config before StartMove is set, because Update reads its duration and scale curve
 * each frame. Enabling or disabling the object stops any move in progress.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DorlaBex.MiniGames.Prepelix
{
    public class DynamicAgentMoveComponent : MonoBehaviour
    {
        [Tooltip("Object on which scale modifier will be performed(Recommend child object with scale Vector3.one")]
        public GameObject scaleRootObject = null;
        [Tooltip("Called when agent has reached target position")]
        public UnityEvent onReachedTarget;

        private DynamicAgentMovementConfig moveConfig;

        private Vector3 start;
        private Vector3 target;
        private float animCrtTime;
        private bool running;

        public Vector3 StartMove
        {
            set
            {
                // Setting a target starts from the present position and restarts progress at 0.
                start = transform.position;
                target = value;
                animCrtTime = 0;
                running = true;
            }
        }

        public void StopMovement()
        {
            running = false;
        }

        private void OnEnable()
        {
            StopMovement();
        }

        private void OnDisable()
        {
            StopMovement();
        }

        public void Setup(DynamicAgentMovementConfig config)
        {
            moveConfig = config;

            running = false;
        }


        // Update is called once per frame
        void Update()
        {
            if (running)
            {
                // Arrival is detected on the frame after progress reaches 1. Vector3.Lerp clamps
                // its factor, so the previous frame already placed the object exactly at the
                // target.
                if (animCrtTime >= 1)
                {
                    StopMovement();

                    onReachedTarget.Invoke();
                }
                else
                {
                    // Progress runs from 0 to 1; e.g. a duration of 2 seconds at 0.5 seconds per
                    // frame reaches 1 after four frames.
                    animCrtTime += Time.deltaTime / moveConfig.movementDuration;
                    transform.position = Vector3.Lerp(start, target, animCrtTime);

                    float scale = moveConfig.movementScale.Lerp(animCrtTime);
                    // Z scale stays at 1, so only the 2D size changes.
                    scaleRootObject.transform.localScale = new Vector3(scale, scale, 1);
                }
            }
        }
    }
}
