/*
 * A rune that the genie breaks with its first collision. Each key rune adds one to a shared
 * ActiveRunesCount and takes one back either when hit or, if never hit, when destroyed. A non-key
 * rune linked to a GasMonster draws a waving line to it every frame and detaches from it when hit.
 * Awake caches components and builds the line, and Start then plays the on clip, subscribes to
 * genie state changes and attaches to the monster. A hit switches to the off clip, disables the
 * collider, publishes a RuneCollectionMessage and later hides the renderer, or hides it at once if
 * the genie returns to the jar first.
 */
using System.Collections;
using GenieInBottle.Messages;
using Milavia.TinyPubSub;
using Milavia.Unity;
using UnityEngine;

namespace GenieInBottle
{
    [RequireComponent(typeof(tk2dSpriteAnimator))]
    public class Rune : MonoBehaviour
    {
        /// <summary>
        /// Clip id looked up on the animator in Awake for the state shown after a hit.
        /// </summary>
        private const int OffAnimationClipId = 7;

        [SerializeField]
        private Transform monster;

        [SerializeField]
        private float timeToWaitBeforeDisappearingAfterHit = 2f;

        /// <summary>
        /// Key runes count toward ActiveRunesCount and send a lightning ball to the bottlecap when
        /// hit. Non-key runes either detach from Monster or, with no monster, send one toward a gas
        /// monster.
        /// </summary>
        public bool isKey;

        [Range(1, 20)]
        public int lineSegmentsCount = 5;

        [Range(0.1f, 10f)]
        public float waveAmplitude = 0.5f;

        [Range(0.1f, 10f)]
        public float waveSpeed = 1f;

        [Range(0, Mathf.PI / 2)]
        public float waveOffset;

        public AudioClip genieHitTriggerSound;

        /// <summary>
        /// Shared by all runes and settable only inside this class: it rises once per key rune in
        /// Awake and falls once per key rune, on its first hit or on destruction.
        /// </summary>
        public static int ActiveRunesCount { get; private set; }

        public float TimeToWaitBeforeDisappearingAfterHit
        {
            get
            {
                return timeToWaitBeforeDisappearingAfterHit;
            }
            set
            {
                // Negative delays are clamped to 0, so a rune can disappear on the next frame but
                // never earlier.
                if (value < 0) value = 0;
                if (!Mathf.Approximately(timeToWaitBeforeDisappearingAfterHit, value))
                {
                    timeToWaitBeforeDisappearingAfterHit = value;
                }
            }
        }

        public Transform Monster
        {
            get
            {
                return monster;
            }
            // Values whose object lacks a GasMonster are logged and stored as null. A monster
            // assigned in the inspector skips this check, which is why Awake looks the component
            // up again.
            set
            {
                if (value != null)
                {
                    var gasMonster = value.gameObject.GetComponent<GasMonster>();
                    if (gasMonster == null)
                    {
                        Debug.LogError("Object " + value.gameObject.name + " does not implement GasMonster component", value.gameObject);
                        value = null;
                    }
                }

                monster = value;
            }
        }

        private tk2dSpriteAnimator spriteAnimator;
        private tk2dSpriteAnimationClip onAnimationClip;
        private tk2dSpriteAnimationClip offAnimationClip;
        private Collider2D collider;
        private new Renderer renderer;
        
        private CoroutineEx disappearAfterHitCoRoutine;
        private CoroutineEx hideMonsterLinkCoRoutine;

        private new ParticleSystem particleSystem;
        private ParticleSystem shardsParticleSystem;
        private LineRenderer lineRenderer;

        private GasMonster monsterComponent;

        /// <summary>
        /// One instance is reused for every publish, since the message carries no data.
        /// </summary>
        private RuneCollectionMessage runeCollectedMessage = new RuneCollectionMessage();
        /// <summary>
        /// Set on the first collision so the hit runs once. OnDestroy also reads it so a key rune
        /// is never subtracted twice.
        /// </summary>
        private bool wasHitByGenie;

        private void Awake()
        {
            collider = GetComponent<Collider2D>();
            renderer = GetComponent<Renderer>();
            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            onAnimationClip = spriteAnimator.DefaultClip;
            offAnimationClip = spriteAnimator.GetClipById(OffAnimationClipId);
            if (isKey)
            {
                ActiveRunesCount++;
            }

            disappearAfterHitCoRoutine = new CoroutineEx(this);
            particleSystem = GetComponent<ParticleSystem>();
            shardsParticleSystem = GetComponentInChildren<ParticleSystem>();

            // monsterComponent stays null if the linked object has no GasMonster, and every later
            // use checks for that.
            if (Monster != null)
            {
                monsterComponent = Monster.GetComponent<GasMonster>();
            }

            // Only linked non-key runes get a line. Its vertex count is lineSegmentsCount + 1, so
            // 5 segments need 6 points.
            if (!isKey && Monster != null)
            {
                lineRenderer = GetComponent<LineRenderer>();
                lineRenderer.enabled = monsterComponent != null;
                // Order -1 on the Midground layer draws the line behind sprites of higher order in
                // that layer.
                lineRenderer.sortingOrder = -1;
                lineRenderer.sortingLayerName = "Midground";
                lineRenderer.SetVertexCount(lineSegmentsCount + 1);
                hideMonsterLinkCoRoutine = new CoroutineEx(this);
            }
        }

        /// <summary>
        /// Draws a sine wave from the rune to the monster. With N segments, point i lies at i/N of
        /// the distance, pushed sideways by the cross product with forward. The envelope
        /// sin(i*PI/N) is 0 at i = 0 and i = N, so both ends stay fixed while the time term makes
        /// the middle ripple.
        /// </summary>
        private void Update()
        {
            if (lineRenderer != null)
            {
                var length = (monster.position - transform.position).magnitude;
                var segmentLength = length / lineSegmentsCount;
                var direction = (monster.position - transform.position).normalized;
                var cross = Vector3.Cross(direction, Vector3.forward);
                for (int i = 0; i < lineSegmentsCount + 1; i++)
                {
                    var val = waveAmplitude * Mathf.Sin(i * Mathf.PI * segmentLength / length + Time.time * waveSpeed + waveOffset) * Mathf.Sin(i * Mathf.PI * segmentLength / length);
                    var waveVector = cross * val;
                    lineRenderer.SetPosition(i, transform.position + i * segmentLength * direction + waveVector);
                }
            }
        }

        private void Start()
        {
            spriteAnimator.Play(onAnimationClip);
            // A solid, non-trigger collider is needed for OnCollisionEnter2D to fire.
            collider.isTrigger = false;
            TinyPubSub.Instance.Subscribe<GenieStateChangedMessage>(OnGenieStateChanged);
            if (monsterComponent != null)
            {
                monsterComponent.RuneWasAttached(this);
            }
        }

        /// <summary>
        /// The first collision of any kind counts as the hit, and later ones return at once.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (wasHitByGenie)
            {
                return;
            }

            wasHitByGenie = true;
            Genie.Instance.PlayAudio(genieHitTriggerSound);
            if (!disappearAfterHitCoRoutine.Running)
            {
                // Key runes update the count, tell the genie and send a ball to the bottlecap.
                // Linked runes detach and fade their line, which Awake created along with
                // hideMonsterLinkCoRoutine. Unlinked non-key runes send a ball toward a gas
                // monster.
                if (isKey)
                {
                    ActiveRunesCount--;
                    Genie.Instance.ActiveRuneCountChanged(ActiveRunesCount);
                    LightningBall.Create(transform.position, LightningBallTarget.Bottlecap);
                }
                else if (Monster != null)
                {
                    if (monsterComponent != null) monsterComponent.RuneWasDetached(this);
                    hideMonsterLinkCoRoutine.Start(HideMonsterLink());
                }
                else
                {
                    LightningBall.Create(transform.position, LightningBallTarget.GasMonster);
                }

                // Disabling the collider stops further contacts while the off clip and particles
                // play.
                collider.enabled = false;
                TinyPubSub.Instance.Publish(runeCollectedMessage);
                spriteAnimator.Play(offAnimationClip);
                particleSystem.Play(false);
                disappearAfterHitCoRoutine.Start(DisappearAfterHit());
            }
        }

        private void OnDestroy()
        {
            TinyPubSub.Instance.Unsubscribe(this);
            // Hit key runes were already subtracted in OnCollisionEnter2D.
            if (isKey && !wasHitByGenie)
            {
                ActiveRunesCount--;
            }

            disappearAfterHitCoRoutine.Dispose();
        }

        /// <summary>
        /// The off clip shows only after a hit. If the genie is back in the jar by then, the
        /// pending delay is cancelled and the rune hides without shards or smoke.
        /// </summary>
        private void OnGenieStateChanged(GenieStateChangedMessage msg)
        {
            if (msg.CurrentState == GenieState.InJar && spriteAnimator.CurrentClip == offAnimationClip)
            {
                disappearAfterHitCoRoutine.Stop();
                Disappear();
            }
        }

        /// <summary>
        /// Only the renderer is hidden, and the GameObject stays in the scene.
        /// </summary>
        private IEnumerator DisappearAfterHit()
        {
            yield return new WaitForSeconds(timeToWaitBeforeDisappearingAfterHit);
            shardsParticleSystem.Play();
            SmokePuff.Create(transform.position);
            Disappear();
        }

        /// <summary>
        /// Shrinks the wave amplitude and line widths linearly to zero over the delay. With a 2 s
        /// delay, after 0.5 s t = 1.5, so the factor is 0.75 and the widths are 0.075 and 0.3. With
        /// a delay of 0 the loop is skipped and the line disappears at once. waveAmplitude keeps
        /// its reduced value afterwards.
        /// </summary>
        private IEnumerator HideMonsterLink()
        {
            var t = TimeToWaitBeforeDisappearingAfterHit;
            var originalWaveAmplitude = waveAmplitude;
            var startWidth = 0.1f;
            var endWidth = 0.4f;
            while (t > 0)
            {
                yield return new WaitForEndOfFrame();
                t -= Time.deltaTime;
                waveAmplitude = originalWaveAmplitude * t / TimeToWaitBeforeDisappearingAfterHit;
                lineRenderer.SetWidth(startWidth * t / TimeToWaitBeforeDisappearingAfterHit, endWidth * t / TimeToWaitBeforeDisappearingAfterHit);
            }

            lineRenderer.enabled = false;
        }

        private void Disappear()
        {
            renderer.enabled = false;
        }
    }
}
