/*
 * Slides a tk2d camera anchor by slideAmount pixels over slideTimeInSeconds when the genie reaches
 * the Won state. Start subscribes and caches the anchor, and OnDestroy unsubscribes. Slide moves
 * the offset at constant velocity each frame and snaps it to the target once the time is up, which
 * ends the loop.
 */
using System.Collections;
using Milavia.Unity;
using Milavia.TinyPubSub;
using GenieInBottle.Messages;
using UnityEngine;

namespace GenieInBottle
{
    [RequireComponent(typeof(tk2dCameraAnchor))]
    public class SlideOnLevelEnd : MonoBehaviour
    {
        public Vector2 slideAmount;

        public float slideTimeInSeconds = 0.5f;

        private CoroutineEx slideCoroutine;
        private tk2dCameraAnchor anchor;
        private void Start()
        {
            TinyPubSub.Instance.Subscribe<GenieStateChangedMessage>(OnGenieStateChanged);
            slideCoroutine = new CoroutineEx(this);
            anchor = GetComponent<tk2dCameraAnchor>();
        }

        private void OnDestroy()
        {
            TinyPubSub.Instance.Unsubscribe(this);
        }

        private void OnGenieStateChanged(GenieStateChangedMessage msg)
        {
            if (msg.CurrentState == GenieState.Won)
            {
                slideCoroutine.Start(Slide());
            }
        }

        private IEnumerator Slide()
        {
            // The target is taken from the offset at the moment the slide starts.
            Vector2 endPosition = anchor.AnchorOffsetPixels + slideAmount;
            // A slideAmount of (200, 0) over 0.5 s gives 400 pixels per second on x.
            var vx = slideAmount.x / slideTimeInSeconds;
            var vy = slideAmount.y / slideTimeInSeconds;
            var elapsed = 0f;
            // A zero slideAmount makes start and end equal, so the loop never runs.
            while(!Mathf.Approximately(endPosition.x, anchor.AnchorOffsetPixels.x) || !Mathf.Approximately(endPosition.y, anchor.AnchorOffsetPixels.y))
            {
                yield return new WaitForEndOfFrame();
                elapsed += Time.deltaTime;
                anchor.AnchorOffsetPixels = anchor.AnchorOffsetPixels + new Vector2(vx * Time.deltaTime, vy * Time.deltaTime);;
                // Frame steps rarely land exactly on the target, so snapping once the time is up
                // makes the loop end.
                if (elapsed >= slideTimeInSeconds)
                {
                    anchor.AnchorOffsetPixels = endPosition;
                }
            }
        }
    }
}
