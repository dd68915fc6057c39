/*
 * Runs the game countdown. GameStart resets the elapsed time and starts the countdown. Update
 * advances it each frame and publishes the remaining time as text whenever it crosses a whole
 * second. GameOver stops it at zero. Other components read the static Instance, which Awake sets
 * to the most recently awoken manager, and they read IsGameActve to decide whether taps count.
 */
using UnityEngine;
using UnityEngine.Events;

using DorlaBex.Utils;

namespace DorlaBex.MiniGames.Prepelix
{
    public class GameManager : MonoBehaviour
    {
        [Tooltip("Called once per second when game is active")]
        public StringEvent onTimerUpdated;
        [Tooltip("Called at start game with the current level as argument.")]
        public IntEvent onGameStart;
        public UnityEvent onGameEnd;

        [System.NonSerialized, HideInInspector]
        public int currentLevel;
        [System.NonSerialized, HideInInspector]
        public float gameTimeInSeconds;

        private float currentTime;
        private bool running;

        SpawnerConfig spawnConfigComp;

        private static GameManager ms_instance = null;
        public static GameManager Instance { get { return ms_instance; } }

        public bool IsGameActve { get { return running; } }

        private void Awake()
        {
            ms_instance = this;

            spawnConfigComp = GetComponent<SpawnerConfig>();
        }

        public void GameStart(int level, float time)
        {
            currentLevel = level;
            gameTimeInSeconds = time;
            currentTime = 0.0f;
            running = true;

            // Publishes the full time at once, so the display shows it before the first tick.
            OnTimerUpdated(gameTimeInSeconds);

            onGameStart.Invoke(currentLevel);
        }

        void Update()
        {
            if (running)
            {
                var crtTime = currentTime + Time.deltaTime;
                // The end is checked against the upcoming time, so the last frame reports 0
                // through GameOver instead of a fractional remainder.
                if (crtTime >= gameTimeInSeconds)
                {
                    GameOver();
                }
                else
                {
                    // If time tick
                    if (Mathf.Floor(gameTimeInSeconds - crtTime) - Mathf.Floor(gameTimeInSeconds - currentTime) != 0)
                    {
                        // A tick is a change in whole remaining seconds. E.g. with 60 s in total,
                        // elapsed moving from 0.9 to 1.1 takes the remaining time from 59.1 to
                        // 58.9. The floors 59 and 58 differ, so 58.9 is published.
                        OnTimerUpdated(gameTimeInSeconds - crtTime);
                    }
                }
                // Advanced only after the check, so the comparison above uses the previous frame's
                // time.
                currentTime = crtTime;
            }
        }

        void OnTimerUpdated(float time)
        {
            // Remaining seconds are truncated toward zero before formatting; e.g. 58.9 is shown as
            // 58.
            var timerText = Util.DurationToString((int)time);
            onTimerUpdated.Invoke(timerText);
        }

        private void GameOver()
        {
            OnTimerUpdated(0);

            running = false;
            onGameEnd.Invoke();
        }
    }
}
