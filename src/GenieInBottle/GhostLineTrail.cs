/*
 * Draws a short trail behind its object with a LineRenderer. Roughly every 0.05 s the current
 * position is pushed into a 10-entry circular buffer, and every frame the buffer is copied into
 * the line's vertices. It listens for Genie state changes, hiding the line while the Genie is in a
 * jar and showing it again when the Genie leaves.
 */
using Milavia;
using UnityEngine;
using Milavia.TinyPubSub;

namespace GenieInBottle
{
    public class GhostLineTrail : MonoBehaviour
    {
        private LineRenderer lineRenderer;
        private CircularBuffer<Vector3> positionHistory;
        private float timeSinceLastSample;

        private const int PositionHistoryCount = 10;
        private const float SamplingInterval = 0.05f;

        void Awake()
        {
            lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.SetVertexCount(PositionHistoryCount);
            positionHistory = new CircularBuffer<Vector3>(PositionHistoryCount);
            // Filling all ten entries with the spawn position gives every vertex a value from the
            // first frame, so the line starts collapsed at that point.
            for (int i = 0; i < PositionHistoryCount; ++i)
            {
                positionHistory.Add(transform.position);
            }

            timeSinceLastSample = 0.0f;

            lineRenderer.sortingLayerName = "Genie";
            lineRenderer.sortingOrder = -1;
        }

        void Start()
        {
            TinyPubSub.Instance.Subscribe<GenieStateChangedMessage>(OnGenieStateChanged);
        }

        void Update()
        {
            timeSinceLastSample += Time.deltaTime;

            // The buffer covers about the last half second, 10 samples at least 0.05 s apart.
            if (timeSinceLastSample > SamplingInterval)
            {
                timeSinceLastSample = 0.0f;
                positionHistory.Add(transform.position);
            }
            
            for (int i = 0; i < positionHistory.Count; ++i)
            {
                lineRenderer.SetPosition(i, positionHistory[i]);
            }
        }

        void OnDestroy()
        {
            TinyPubSub.Instance.Unsubscribe(this);
        }

        //
        // Event Handler
        //

        void OnGenieStateChanged(GenieStateChangedMessage msg)
        {
            if (msg.CurrentState == GenieState.InJar)
            {
                lineRenderer.enabled = false;
            }
            else if (msg.PreviousState == GenieState.InJar)
            {
                lineRenderer.enabled = true;
            }
        }
    }
}
