/*
 * Counts play time in whole seconds for a level and turns the final time into a star rating. Awake
 * starts a coroutine that wakes once a second. Genie state messages from the hub switch counting
 * on and off. Because the count only ticks while the running flag is set, paused states keep the
 * shown time frozen. On a win, the elapsed seconds are compared with the level's limits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Milavia.TinyPubSub;

namespace GenieInBottle
{
    public class Timer : MonoBehaviour {

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before the first Awake and after
        /// this object is destroyed.
        /// </summary>
        public static Timer Instance { get; private set; }

        /// <summary>
        /// Elapsed seconds, raised by one per tick while running; only this class can set it.
        /// </summary>
        public int Time { get; private set; }

        public LevelsInformation levelsInformation;
        private tk2dTextMesh timerText;
        private tk2dSpriteAnimator timerIcon;
        private bool timerRunning;

        private Milavia.Unity.CoroutineEx timerCoroutine;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            timerText = GetComponentInChildren<tk2dTextMesh>();
            timerIcon = GetComponentInChildren<tk2dSpriteAnimator>();
            timerCoroutine = new Milavia.Unity.CoroutineEx(this);
            timerCoroutine.Start(CountUpTimer());
        }

        private void Start()
        {
            // Subscribed here and removed in OnDestroy through Unsubscribe(this), which drops
            // every handler whose target is this object.
            TinyPubSub.Instance.Subscribe<GenieStateChangedMessage>(OnGenieStateChanged);
        }

        private void OnDestroy()
        {
            TinyPubSub.Instance.Unsubscribe(this);
            Instance = null;
        }

        /// <summary>
        /// Handles the genie state changed event.
        /// </summary>
        /// <param name="msg">Message.</param>
        private void OnGenieStateChanged(GenieStateChangedMessage msg)
        {
            if (msg.CurrentState == GenieState.EnteringLevel)
            {
                timerRunning = true;
                timerIcon.Play ();
            }
            else if (msg.CurrentState == GenieState.AtTarget || msg.CurrentState == GenieState.Lost)
            {
                timerRunning = false;
                timerIcon.Pause ();
            }
            else if (msg.CurrentState == GenieState.Won)
            {
                timerRunning = false;
                timerIcon.Pause ();
                // final time evaluation
                LevelInformation levelInformation = levelsInformation.GetLevelInformation(Genie.Instance.gameObject.scene.name);

                // With a three-star limit of 30 and a two-star limit of 60, a time of 45 gives 2
                // stars, 30 gives 3, and anything above 60 keeps 1.
                int foundCount = 1;
                if (Time <= levelInformation.threeStarsTimeLimit)
                {
                    foundCount = 3;
                } else
                {
                    if (Time <= levelInformation.twoStarsTimeLimit)
                    {
                        foundCount = 2;
                    }
                }
                // The stored count only rises, so a slower replay never lowers an earlier best.
                if (foundCount > levelInformation.CollectedStarCount)
                {
                    levelInformation.CollectedStarCount = foundCount;
                }
            }

        }

        /// <summary>
        /// Counts up the timer.
        /// </summary>
        /// <returns>The timer coroutine.</returns>
        private IEnumerator CountUpTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                if (timerRunning)
                {
                    Time++;
                    // Minutes and seconds, zero padded: 125 seconds shows as 02:05.
                    timerText.text = string.Format("{0:00}:{1:00}", Time / 60, Time % 60);
                }
            }
        }
    }
}
