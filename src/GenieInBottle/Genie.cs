/*
 * Controls the player's Genie, a Rigidbody2D that waits at its start point, falls into a jar, is
 * launched on a screen tap, bounces around the bottle, and ends back in a jar, reset at the start,
 * dead, or won. One TinyStateMachine tracks the Genie's motion and a second tracks power surge
 * mode. Their transitions switch gravity, drag, the kinematic flag, animation and visibility.
 * Input and physics callbacks mostly queue a GenieEvent in stateMachineTrigger, and LateUpdate
 * fires it once per frame and publishes GenieStateChangedMessage and any pending
 * PowerSurgeModeMessage. FixedUpdate samples speed into a ring buffer, and Update averages that
 * buffer to end bounces that have slowed down.
 */
using Milavia;
using Milavia.Unity;
using System.Collections;
using UnityEngine;
using Milavia.TinyPubSub;
using GenieInBottle.Messages;
using Sirenix.OdinInspector;
using PathologicalGames;

namespace GenieInBottle
{
    public class Genie : MonoBehaviour
    {
        /// <summary>
        /// Three clips are looked up by these ids in Awake; the other three are looked up by name.
        /// </summary>
        private const int SpinningAnimationClipId = 8;
        private const int ShootingAnimationClipId = 2;
        private const int BouncingAnimationClipId = 3;

        [Tooltip("Return to Jar when the Genie hits walls of the bottle or any object in the \"Boundaries\" layer.")]
        public bool returnToJarOnCollisionWithBottle = false;

        [Tooltip("The impulse with which the Genie is launched from the jar.")]
        public float launchForce = 20.0f;

        /// <summary>
        /// Compared against the average of the buffered speed samples rather than the instantaneous
        /// speed, so a brief slowdown does not end the bounce on its own.
        /// </summary>
        [Tooltip("The minimum speed below which the Genie is forced back into the bottle.")]
        public float minimumSpeed = 1.0f;

        /// <summary>
        /// FixedUpdate enforces this magnitude each step while Bouncing outside power surge and
        /// outside the squash and monster-hit coroutines, keeping the current spin direction.
        /// </summary>
        [Tooltip("The speed of the Genie's rotation while bouncing. Set to 0 to leave the angular speed unconstrained.")]
        public float bouncingAngularSpeed = 180.0f;

        [Tooltip("The acceleration of the Genie while rolling down a slope.")]
        public float rollingAcceleration = 10.0f;
                              
        public AudioClip genieHitSound;
        public AudioClip genieHitBottleSound;
        public AudioClip genieHitStaticBlockSound;

        public LevelsInformation levelsInformation;

        [Header("For informational purposes only. Has no effect on game play.")]
        public float infoAverageSpeed = 0.0f;

        /// <summary>
        /// Set by the first Genie to wake; a later one logs an error and leaves it unchanged, and
        /// OnDestroy clears it only if it still points at the Genie being destroyed.
        /// </summary>
        public static Genie Instance { get; private set; }

        private Rigidbody2D rigidbody;

        /// <summary>
        /// Captured in Start from the scene placement and restored whenever a bounce runs out of
        /// speed.
        /// </summary>
        private Vector3 startingPosition;

        private tk2dSpriteAnimator spriteAnimator;
        private tk2dSpriteAnimationClip spinningAnimation;
        private tk2dSpriteAnimationClip shootingAnimation;
        private tk2dSpriteAnimationClip bouncingAnimation;
        private tk2dSpriteAnimationClip squashAnimation;
        private tk2dSpriteAnimationClip rollAnimation;
        private tk2dSpriteAnimationClip fallIntoJarAnimation;

        private ParticleSystem particleSystem;
        /// <summary>
        /// The jar holding the Genie, which Update follows while InJar; on launch it moves to
        /// launchJar so returnToJarOnCollisionWithBottle can send the Genie back to the jar it
        /// left.
        /// </summary>
        private GameObject jar;
        private GameObject launchJar;

        /// <summary>
        /// Inspector values saved in Awake: launching zeroes gravity and power surge zeroes drag,
        /// and these fields restore them afterwards.
        /// </summary>
        private float gravityScale;
        private float linearDrag;

        /// <summary>
        /// Overwritten with the new state on every transition through OnAny.
        /// </summary>
        public GenieState infoGenieState = GenieState.EnteringLevel;

        private TinyStateMachine<GenieState, GenieEvent> stateMachine = new TinyStateMachine<GenieState, GenieEvent>(GenieState.StartingPosition);
        private TinyStateMachine<PowerUpState, PowerUpEvent> powerUpStateMachine = new TinyStateMachine<PowerUpState, PowerUpEvent>(PowerUpState.Normal);

        /// <summary>
        /// Pending event for the Genie machine, GenieEvent.None when empty; only the value present
        /// when LateUpdate runs is fired, so a later write in the same frame replaces an earlier
        /// one.
        /// </summary>
        private GenieEvent stateMachineTrigger;

        /// <summary>
        /// One instance is reused for every publish, its fields rewritten each time.
        /// </summary>
        private GenieStateChangedMessage genieStateChangedMessage = new GenieStateChangedMessage();

        /// <summary>
        /// Their Running flags gate other code: a running squash pauses the angular speed clamp,
        /// and a running monster hit suspends Update, blocks a second hit and stops speed sampling
        /// while Launching.
        /// </summary>
        private CoroutineEx squashOnCollisionCoroutine;
        private CoroutineEx hitByMonsterCoroutine; 

        /// <summary>
        /// Speeds from the most recent 40 physics steps in which sampling was enabled; Update
        /// averages them.
        /// </summary>
        private readonly CircularBuffer<float> speed = new CircularBuffer<float>(40);

        private AudioSource audioSource;
        new private Renderer renderer;

        /// <summary>
        /// True between entering and leaving contact with an ActiveRune block; while true, speed is
        /// not sampled in the Launching state.
        /// </summary>
        private bool isCollidingWithRune;

        /// <summary>
        /// Queued velocity edits; LateUpdate applies and clears them only while Bouncing or
        /// Launching, so a request made in any other state stays queued until the Genie moves
        /// again.
        /// </summary>
        private bool wasForceChangeRequested = false;
        private float forceMultiplier;

        private bool wasDirectionChangeRequested = false;
        private float angle;

        public int numberOfGhostGeniesInPowerSurgeMode = 2;

        /// <summary>
        /// Its Event is set by power-surge transitions or by a ghost launch; LateUpdate publishes
        /// it and then resets it to None.
        /// </summary>
        private PowerSurgeModeMessage powerSurgeModeMessage = new PowerSurgeModeMessage();

        /// <summary>
        /// Only records the multiplier; LateUpdate later scales the velocity by it, e.g. 1.5 turns
        /// (4, 3), speed 5, into (6, 4.5), speed 7.5.
        /// </summary>
        public void ChangeForceOnCollisionExit(float forceMultiplier)
        {
            wasForceChangeRequested = true;
            this.forceMultiplier = forceMultiplier;
        }

        /// <summary>
        /// The angle is in degrees about Z, measured from straight up; LateUpdate turns the Genie
        /// to it and redirects the velocity at the same speed, e.g. 90 turns a speed of 5 into (-5,
        /// 0).
        /// </summary>
        public void ChangeDirectionOnCollisionExit(float angle)
        {
            wasDirectionChangeRequested = true;
            this.angle = angle;
        }

        void Awake()
        {
            // A duplicate still runs the rest of its setup; it just does not replace Instance.
            if (Instance != null)
            {
                string message = string.Format("An instance of {0} already exists in object {1}", GetType().Name, Instance.gameObject.name);
                Debug.LogError(message, Instance.gameObject);
            }
            else
            {
                Genie.Instance = this;
            }

            rigidbody = GetComponent<Rigidbody2D>();
            rigidbody.isKinematic = false;
            // Captured before any transition can change them.
            gravityScale = rigidbody.gravityScale;
            linearDrag = rigidbody.drag;

            // Each Tr registers a from-state, an event and a to-state, and the On after it
            // attaches the action run on that transition.
            stateMachine
                .Tr(GenieState.StartingPosition,        GenieEvent.Started,             GenieState.EnteringLevel)
                .On(() =>
                {
                    // Started: the Genie falls under normal gravity until a jar trigger captures
                    // it.
                    rigidbody.isKinematic = false;
                    rigidbody.gravityScale = gravityScale;
                    spriteAnimator.Play(fallIntoJarAnimation);
                })
                .Tr(GenieState.EnteringLevel,           GenieEvent.EnteredJar,          GenieState.InJar)
                .On(TrFromEnteringLevelToInJar)
                .Tr(GenieState.InJar,                   GenieEvent.Launched,            GenieState.Launching)
                .On(TrFromInJarToLaunching)
                .Tr(GenieState.Launching,               GenieEvent.EnteredJar,          GenieState.InJar)
                .On(TrFromLaunchingToInJar)
                .Tr(GenieState.Bouncing,                GenieEvent.EnteredJar,          GenieState.InJar)
                .On(() => rigidbody.isKinematic = true)
                .Tr(GenieState.Bouncing,                GenieEvent.RanOutOfSpeed,       GenieState.StartingPosition)
                .On(TrFromRanOutOfSpeedToStartingPosition)
                .Tr(GenieState.Launching,               GenieEvent.RanOutOfSpeed,       GenieState.StartingPosition)
                .On(TrFromRanOutOfSpeedToStartingPosition)
                .Tr(GenieState.Launching,               GenieEvent.Bounced,             GenieState.Bouncing)
                .On(TrFromLaunchingToBouncing)
                .Tr(GenieState.EnteringLevel,           GenieEvent.Bounced,             GenieState.Bouncing)
                .On(() =>
                {
                    spriteAnimator.Play(bouncingAnimation);
                })
                .Tr(GenieState.Bouncing,                GenieEvent.Died,                GenieState.Lost)
                .Tr(GenieState.Bouncing,                GenieEvent.CollectedAllRunes,   GenieState.Won)
                .On(() =>
                {
                    // Winning from either moving state freezes the body, moves it to layer 0 and
                    // hides it behind a smoke puff.
                    rigidbody.isKinematic = true;
                    gameObject.layer = 0;
                    renderer.enabled = false;
                    SmokePuff.Create(transform.position);
                })
                .Tr(GenieState.Launching,               GenieEvent.CollectedAllRunes,   GenieState.Won)
                .On(() =>
                {
                    rigidbody.isKinematic = true;
                    gameObject.layer = 0;
                    renderer.enabled = false;
                    SmokePuff.Create(transform.position);
                })
                ;

            stateMachine.OnAny((from, trigger, to) =>
            {
                infoGenieState = to;

                // Reaching a jar with a full JumpBar switches on power surge mode.
                if (to == GenieState.InJar && JumpBar.Instance.IsFull() && powerUpStateMachine.State != PowerUpState.PowerSurgeMode)
                {
                    powerUpStateMachine.Fire(PowerUpEvent.EnteredPowerSurgeMode);
                }

                // from jar to launching, or bounced while in power surge mode
                if ((trigger == GenieEvent.Launched && from == GenieState.InJar) || (trigger == GenieEvent.Bounced && powerUpStateMachine.State == PowerUpState.PowerSurgeMode))
                {
                    // The impulse follows the Genie's local up, which Update has matched to the
                    // jar's rotation while InJar; a Bounced event during power surge also
                    // relaunches along the current facing.
                    Vector3 direction = transform.TransformDirection (0, 1, 0);
                    rigidbody.angularVelocity = 0.0f;
                    rigidbody.AddForce (launchForce * direction, ForceMode2D.Impulse);
                }
                // from bouncing to launching
                if (trigger == GenieEvent.Launched && from == GenieState.Bouncing)
                {
                    transform.rotation = Quaternion.identity;
                    rigidbody.angularVelocity = 0.0f;
                    rigidbody.AddForce(Vector2.up * launchForce, ForceMode2D.Impulse);
                } 

                if (trigger == GenieEvent.RanOutOfSpeed || trigger == GenieEvent.Died)
                {
                    SmokePuff.Create(transform.position);
                }

                // The Genie is invisible while in a jar and reappears as soon as it leaves.
                if (to == GenieState.InJar) renderer.enabled = false;
                if (from == GenieState.InJar) renderer.enabled = true;

                if (to == GenieState.Won)
                {
                    // The level to unlock is keyed by the current scene's name.
                    levelsInformation.UnlockNextLevel(gameObject.scene.name);
                }
            });

            // Power surge zeroes drag so bouncing speed does not decay; the message Event set here
            // is published later by LateUpdate.
            powerUpStateMachine
                .Tr(PowerUpState.Normal,                PowerUpEvent.EnteredPowerSurgeMode,     PowerUpState.PowerSurgeMode)
                .On(() => {
                    powerSurgeModeMessage.Event = PowerUpEvent.EnteredPowerSurgeMode;
                    rigidbody.drag = 0.0f;
                })
                .Tr(PowerUpState.PowerSurgeMode,        PowerUpEvent.ExitedPowerSurgeMode,      PowerUpState.Normal)
                .On(() => {
                    powerSurgeModeMessage.Event = PowerUpEvent.ExitedPowerSurgeMode;
                    rigidbody.drag = linearDrag;
                    // kind of hacky, but in cases where the Genie will be in Bouncing state.
                    // I think it's better to do this here rather than in LateUpdate().
                    if (stateMachine.State == GenieState.Bouncing) rigidbody.gravityScale = gravityScale;
                });

            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            spinningAnimation = spriteAnimator.GetClipById(SpinningAnimationClipId);
            shootingAnimation = spriteAnimator.GetClipById(ShootingAnimationClipId);
            bouncingAnimation = spriteAnimator.GetClipById(BouncingAnimationClipId);
            squashAnimation = spriteAnimator.GetClipByName("Genie_Squash");
            rollAnimation = spriteAnimator.GetClipByName("Genie_Roll");
            fallIntoJarAnimation = spriteAnimator.GetClipByName("Genie_FallIntoJar");

            particleSystem = GetComponent<ParticleSystem>();

            audioSource = GetComponent<AudioSource>();

            // Both helpers run their coroutines on this component.
            squashOnCollisionCoroutine = new CoroutineEx(this);

            hitByMonsterCoroutine = new CoroutineEx(this);

            renderer = GetComponent<Renderer>();
        }

        /// <summary>
        /// In power surge, gravity stays at zero and the shooting animation and particles keep
        /// running; the exit transition restores gravity if the Genie is still Bouncing.
        /// </summary>
        void TrFromLaunchingToBouncing()
        {
            if (powerUpStateMachine.State != PowerUpState.PowerSurgeMode)
            {
                rigidbody.gravityScale = gravityScale;
                spriteAnimator.Play(bouncingAnimation);
                particleSystem.Stop();
            }
        }

        /// <summary>
        /// Resets for another try: the body is frozen at the start point, upright and unflipped,
        /// with the spinning animation, until a tap fires Started.
        /// </summary>
        void TrFromRanOutOfSpeedToStartingPosition()
        {
            rigidbody.isKinematic = true;
            transform.rotation = Quaternion.identity;
            transform.position = startingPosition;
            spriteAnimator.Play(spinningAnimation);
            spriteAnimator.Sprite.FlipX = false;
        }

        /// <summary>
        /// Restores the gravity that launching set to zero.
        /// </summary>
        void TrFromLaunchingToInJar()
        {
            rigidbody.isKinematic = true;
            rigidbody.gravityScale = gravityScale;
            particleSystem.Stop();
        }

        /// <summary>
        /// Zero gravity makes the launch fly straight until the first bounce; jar is cleared so
        /// Update stops following it, and it is kept as launchJar.
        /// </summary>
        void TrFromInJarToLaunching()
        {
            rigidbody.isKinematic = false;
            rigidbody.gravityScale = 0.0f;
            spriteAnimator.Play(shootingAnimation);
            particleSystem.Play();
            launchJar = jar;
            jar = null;
        }

        void TrFromEnteringLevelToInJar()
        {
            rigidbody.isKinematic = true;
            spriteAnimator.Play(bouncingAnimation);
        }

        /// <summary>
        /// Uses components fetched in Awake; the kinematic body holds the Genie at its placed
        /// position until the first tap.
        /// </summary>
        void Start()
        {
            TinyPubSub.Instance.Subscribe<ScreenTappedMessage>(OnScreenTapped);

            spriteAnimator.Play(spinningAnimation);
            rigidbody.isKinematic = true;
            particleSystem.Stop();

            startingPosition = transform.position;
        }

        /// <summary>
        /// The win fallback runs before the pending trigger is fired, so it can replace that
        /// trigger in the same frame.
        /// </summary>
        void LateUpdate()
        {
            // Whenever the rune count reads zero and the win is neither reached nor queued, the
            // win replaces whatever trigger is pending.
            if (Rune.ActiveRunesCount == 0 && stateMachine.State != GenieState.Won && stateMachineTrigger != GenieEvent.CollectedAllRunes)
            {
                Debug.LogWarning("ActiveRuneCount is 0 yet Genie has not entered Won state. Overriding stateMachineTrigger", gameObject);
                stateMachineTrigger = GenieEvent.CollectedAllRunes;
            }

            if (stateMachine.IsInState(GenieState.Bouncing) || stateMachine.IsInState(GenieState.Launching))
            {
                if (wasForceChangeRequested)
                {
                    rigidbody.velocity *= forceMultiplier;
                    wasForceChangeRequested = false;
                }

                if (wasDirectionChangeRequested)
                {
                    transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
                    // Rotates up by the angle, then scales it to the old speed.
                    rigidbody.velocity = rigidbody.velocity.magnitude * (Quaternion.Euler(0.0f, 0.0f, angle) * Vector2.up);
                    wasDirectionChangeRequested = false;
                }
            }

            if (stateMachineTrigger != GenieEvent.None)
            {
                // PreviousState is read before Fire and CurrentState after it, so subscribers see
                // both ends; clearing the trigger afterwards limits the machine to one queued
                // event per frame.
                genieStateChangedMessage.PreviousState = stateMachine.State;
                genieStateChangedMessage.Trigger = stateMachineTrigger;
                stateMachine.Fire(stateMachineTrigger);
                genieStateChangedMessage.CurrentState = stateMachine.State;
                TinyPubSub.Instance.Publish(genieStateChangedMessage);
                stateMachineTrigger = GenieEvent.None;
            }

            if (powerSurgeModeMessage.Event != PowerUpEvent.None)
            {
                TinyPubSub.Instance.Publish(powerSurgeModeMessage);
                powerSurgeModeMessage.Event = PowerUpEvent.None;
            }

        }

        //
        // Event Handlers
        //

        void OnScreenTapped(ScreenTappedMessage m)
        {   
            // Taps do nothing once no jumps remain.
            if (JumpsCounter.Instance.JumpsCount > 0)
            {
                if (stateMachine.State == GenieState.StartingPosition)
                {
                    stateMachineTrigger = GenieEvent.Started;
                }
                else if (powerUpStateMachine.State == PowerUpState.PowerSurgeMode && stateMachine.State == GenieState.InJar)
                {
                    // During power surge, a tap while in a jar spawns a ghost at the Genie's
                    // position and aim instead of launching the Genie.
                    powerSurgeModeMessage.Event = PowerUpEvent.LaunchedGhostGenie;
                    GhostGenie.Create(transform.position, transform.rotation);
                }
                else if (stateMachine.State == GenieState.InJar)
                {
                    stateMachineTrigger = GenieEvent.Launched;
                }
            }
        }

        void Update()
        {
            // A monster hit freezes all per-frame logic, including jar following and the speed
            // check, until its sequence ends.
            if (hitByMonsterCoroutine.Running) return;

            // While in power surge, being in a jar ends the mode and queues a launch from it.
            if (powerUpStateMachine.State == PowerUpState.PowerSurgeMode && stateMachine.State == GenieState.InJar)
            {
                powerUpStateMachine.Fire(PowerUpEvent.ExitedPowerSurgeMode);
                stateMachineTrigger = GenieEvent.Launched;
            }

            // Keeps the spinning animation playing after a win.
            if (stateMachine.State == GenieState.Won && !spriteAnimator.IsPlaying(spinningAnimation))
            {
                spriteAnimator.Play(spinningAnimation);
            }

            // Power surge ends once the JumpBar is empty.
            if (powerUpStateMachine.State == PowerUpState.PowerSurgeMode && JumpBar.Instance.IsEmpty())
            {
                powerUpStateMachine.Fire(PowerUpEvent.ExitedPowerSurgeMode);
            }

            if (stateMachine.State == GenieState.InJar)
            {
                // While InJar, the Genie copies the jar's position and rotation every frame, so
                // the jar's orientation aims the next launch.
                transform.position = jar.transform.position;
                transform.rotation = jar.transform.rotation;
            }
            else if (stateMachine.State == GenieState.Bouncing)
            {
                // A negative (clockwise) angular velocity flips the sprite.
                spriteAnimator.Sprite.FlipX = Mathf.Sign(rigidbody.angularVelocity) < 0.0f;

                // Averages whatever samples the buffer holds, up to 40; for example, samples
                // averaging 0.8 with minimumSpeed 1.0 end the bounce.
                float averageSpeed = 0.0f;
                for (int i = 0; i < speed.Count; ++i)
                {
                    averageSpeed += speed[i];
                }

                if (speed.Count > 0)
                {
                    averageSpeed /= speed.Count;
                    
                    infoAverageSpeed = averageSpeed;
                    
                    if (averageSpeed < minimumSpeed)
                    {
                        // With more than one jump left, the Genie resets to its start, and the
                        // buffer is emptied so old slow samples cannot end the next bounce;
                        // otherwise it dies.
                        if (JumpsCounter.Instance.JumpsCount > 1)
                        {
                            stateMachineTrigger = GenieEvent.RanOutOfSpeed;
                            speed.Clear ();
                        }
                        else
                        {
                            stateMachineTrigger = GenieEvent.Died;
                        }
                    }
                }
            }
        }

        void FixedUpdate()
        {
            // Samples only while Bouncing with a non-kinematic body, or while Launching outside a
            // monster hit and outside rune contact.
            if (!rigidbody.isKinematic && stateMachine.State == GenieState.Bouncing || (stateMachine.State == GenieState.Launching && !hitByMonsterCoroutine.Running && !isCollidingWithRune))
            {
                speed.Add(Mathf.Abs(rigidbody.velocity.magnitude));
            }

            // Keeps the bounce spin at a constant rate: with bouncingAngularSpeed 180, an angular
            // velocity of -40 becomes -180, and a zero spin gets a random direction.
            if (!squashOnCollisionCoroutine.Running && !hitByMonsterCoroutine.Running && stateMachine.State == GenieState.Bouncing && powerUpStateMachine.State != PowerUpState.PowerSurgeMode && !Mathf.Approximately(bouncingAngularSpeed, 0.0f))
            {
                // I've seen the case where the Genie would go bouncing with angular velocity of zero. Doesn't make too much sense.
                if (Mathf.Approximately(rigidbody.angularVelocity, 0.0f))
                {
                    rigidbody.angularVelocity = Mathf.Sign(Random.Range(-1.0f, 1.0f)) * Mathf.Abs(bouncingAngularSpeed);
                }
                else
                {
                    rigidbody.angularVelocity = Mathf.Sign(rigidbody.angularVelocity) * Mathf.Abs(bouncingAngularSpeed);
                }
            }
        }

        /// <summary>
        /// Releases the singleton only if it is this Genie, and drops this object's TinyPubSub
        /// subscriptions.
        /// </summary>
        void OnDestroy()
        {
            if (Genie.Instance == this) Genie.Instance = null;
            TinyPubSub.Instance.Unsubscribe(this);
        }

        //
        // Collision detection and reaction
        //

        void OnTriggerEnter2D(Collider2D collision)
        {
            // Jars capture only a moving Genie, and never one in power surge mode.
            if (stateMachine.State == GenieState.Launching || stateMachine.State == GenieState.Bouncing || stateMachine.State == GenieState.EnteringLevel)
            {
                if (collision.gameObject.layer == 11 && powerUpStateMachine.State != PowerUpState.PowerSurgeMode) // 11 = Jar
                {
                    stateMachineTrigger = GenieEvent.EnteredJar;
                    // Snaps to the jar at once; the state change itself waits for LateUpdate.
                    transform.position = collision.transform.position;
                    jar = collision.gameObject;

                    // With no jumps left, entering a jar also shows the lost screen.
                    if (JumpsCounter.Instance.JumpsCount == 0)
                        StartCoroutine(EndOfLevelScreen.Instance.Show(EndOfLevelScreen.Status.Lost));
                }
            }
        }

        void OnTriggerStay2D(Collider2D collision)
        {           
            if (stateMachine.State != GenieState.InJar)
            {
                // Repeats the jar capture for a Genie still Bouncing inside a trigger, without the
                // layer and power-surge checks of OnTriggerEnter2D.
                if (stateMachine.State == GenieState.Bouncing)
                {
                    // The player may hit the button to launch while rolling, executing the following code.
                    // In that case, the Genie would end-up rolling but staying still.
                    Debug.Log("Rolling but not entering jar.");
                    stateMachineTrigger = GenieEvent.EnteredJar;
                    transform.position = collision.transform.position;
                    jar = collision.gameObject;

                    if (JumpsCounter.Instance.JumpsCount == 0)
                        StartCoroutine(EndOfLevelScreen.Instance.Show(EndOfLevelScreen.Status.Lost));
                }
            }
        }

        void OnTriggerExit2D(Collider2D collision)
        {
        }

        /// <summary>
        /// Sorts contacts by layer: sounds for the bottle and static blocks, a hit sequence for
        /// monsters, and for everything else camera shake, a possible bounce, a squash and dust.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.layer == 12) // 12 = BottleInner
            {
                PlayAudio(genieHitBottleSound);
            }
            else if (collision.gameObject.layer == 9) // 9 = Blocks
            {
                if (collision.gameObject.CompareTag("ActiveRune"))
                {
                    // Rune contact plays no sound and pauses Launching speed sampling until
                    // OnCollisionExit2D clears the flag.
                    isCollidingWithRune = true;
                }
                else
                {
                    PlayAudio(genieHitStaticBlockSound);
                }
            }

            if (collision.gameObject.layer == 14) // 14 = Monsters
            {
                // Ignored while a hit is already running, while the Genie is in a jar, or when it
                // is about to enter one.
                if (!hitByMonsterCoroutine.Running && stateMachine.State != GenieState.InJar && stateMachineTrigger != GenieEvent.EnteredJar)
                {
                    hitByMonsterCoroutine.Start(PlayHitByMonsterSequence());
                }
            }
            else
            {
                // Shakes along the first contact's normal.
                MainCamera.Instance.ShakeCamera(collision.contacts[0].normal);

                if (returnToJarOnCollisionWithBottle && collision.gameObject.layer == 12) // 12 = BottleInner
                { 
                    // With the option on, any bottle hit sends the Genie back to the jar it
                    // launched from.
                    stateMachineTrigger = GenieEvent.EnteredJar;
                    jar = launchJar;
                    transform.position = jar.transform.position;
                }
                else if (stateMachineTrigger != GenieEvent.CollectedAllRunes)
                {
                    // A queued win is never replaced here, and only a hit made while Launching or
                    // EnteringLevel becomes Bounced.
                    if (stateMachine.State == GenieState.Launching || stateMachine.State == GenieState.EnteringLevel)
                    {
                        stateMachineTrigger = GenieEvent.Bounced;
                    }
                }

                // A squash starts on every non-monster hit, including bottle returns.
                squashOnCollisionCoroutine.Start(SquashOnCollision(collision.contacts[0].normal));

                // Dust appears only for the bottle and for plain blocks, not for runes.
                if (collision.gameObject.layer == 12 || (collision.gameObject.layer == 9 && !collision.gameObject.CompareTag("ActiveRune")))
                {
                    JumpDust.Create(collision.contacts[0].point, collision.contacts[0].normal);
                }
            }
        }

        /// <summary>
        /// Springs multiply the velocity as the Genie leaves them; in power surge, each contact
        /// exit while Bouncing resets the speed to 10 and turns the Genie to its direction of
        /// travel.
        /// </summary>
        void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.gameObject.layer == 9) // 9 = Blocks
            {
                if (collision.gameObject.CompareTag("ActiveRune"))
                {
                    isCollidingWithRune = false;
                }
                else if (collision.gameObject.CompareTag("Spring"))
                {
                    var spring = collision.gameObject.GetComponent<Spring>();
                    // For example, a bounceSpeedMultiplier of 1.5 turns a speed of 6 into 9.
                    rigidbody.velocity *= spring.bounceSpeedMultiplier;
                }
            }

            if (stateMachine.State == GenieState.Bouncing && powerUpStateMachine.State == PowerUpState.PowerSurgeMode)
            {
                rigidbody.velocity = rigidbody.velocity.normalized * 10.0f;
                rigidbody.angularVelocity = 0.0f;
                // LookRotation points local forward along the velocity, and the extra Euler turn
                // maps local up onto that forward, so local up ends up along the velocity.
                transform.rotation = Quaternion.LookRotation(rigidbody.velocity, Vector3.forward) * Quaternion.Euler(-90.0f, 0.0f, 180.0f);
            }
        }

        void OnCollisionStay2D(Collision2D collision)
        {
            // Rolling applies on the bottle and on untagged blocks.
            if (collision.gameObject.layer == 12 || collision.gameObject.CompareTag("Untagged") && collision.gameObject.layer == 9) // 12 = BottleInner, 9 = Blocks
            {
                if (!spriteAnimator.IsPlaying(rollAnimation))
                {
                    spriteAnimator.Play(rollAnimation);
                }

                var normal = collision.contacts[0].normal;
                // Acts only on sloped contacts: the normal must point upward and have a sideways
                // part.
                if (normal.y > 0.0f && !Mathf.Approximately(normal.x, 0.0f))
                {
                    // For example, a normal of (0.6, 0.8) gives dir (0.8, -0.6), about 127° from
                    // up, which passes the 95° test and adds rollingAcceleration per second along
                    // dir.
                    Vector2 dir = new Vector2(Mathf.Sign(normal.x) * normal.y, -normal.x);
                    if (Vector2.Angle(Vector2.up, dir) > 95.0f)
                    {
                        rigidbody.velocity += dir * rollingAcceleration * Time.deltaTime;
                    }
                }

                // The spin sign follows horizontal motion, clockwise when moving right, so the
                // Genie rolls instead of skidding.
                if (rigidbody.velocity.x > 0.0f)
                {
                    rigidbody.angularVelocity = -Mathf.Abs(rigidbody.angularVelocity);
                }
                else
                {
                    rigidbody.angularVelocity = +Mathf.Abs(rigidbody.angularVelocity);
                }
            }
        }

        /// <summary>
        /// Turns the Genie to face its velocity, e.g. (5, 0) gives -90° so local up points right,
        /// then plays the squash clip to its end before returning to bouncing; a zero velocity
        /// keeps the current rotation.
        /// </summary>
        IEnumerator SquashOnCollision(Vector2 collisionNormal)
        {
            Vector2 velocity = rigidbody.velocity;

            if (!Mathf.Approximately(velocity.magnitude, 0.0f))
            {
                float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg - 90.0f;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }

            spriteAnimator.Play(squashAnimation);
            while (spriteAnimator.IsPlaying(squashAnimation))
            {
                yield return new WaitForEndOfFrame();
            }
            spriteAnimator.Play(bouncingAnimation);
        }

        /// <summary>
        /// In play mode, draws the velocity direction in red and local up in green, each 2 units
        /// long.
        /// </summary>
        void OnDrawGizmos()
        {
            if (Application.isPlaying)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(transform.position, transform.position + new Vector3(rigidbody.velocity.normalized.x, rigidbody.velocity.normalized.y, 0.0f) * 2.0f);
                Gizmos.color = Color.green;
                Gizmos.DrawLine(transform.position, transform.position + transform.TransformDirection(Vector3.up) * 2.0f);
            }
        }

        /// <summary>
        /// Returns at once; the coroutine moves the Genie at constant velocity and grows the sprite
        /// scale from 1 toward 2, e.g. (0, 0) to (4, 2) over 2 s moves 2 and 1 units per second.
        /// </summary>
        public void Glide(Vector2 position, float duration)
        {
            StartCoroutine(GlideImpl(position, duration));
        }

        IEnumerator GlideImpl(Vector2 position, float duration)
        {
            float t = 0.0f;
            float vx = (position.x - transform.position.x) / duration;
            float vy = (position.y - transform.position.y) / duration;
            while (t < duration)
            {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0.0f);
                spriteAnimator.Sprite.scale = Vector3.one * (1.0f + t / duration);
            }
        }

        /// <summary>
        /// A null clip is skipped; PlayOneShot lets overlapping sounds layer.
        /// </summary>
        public void PlayAudio(AudioClip audioClip)
        {
            if (audioClip != null)
            {
                audioSource.PlayOneShot(audioClip);
            }
        }

        /// <summary>
        /// Freezes the Genie, plays one of two hit clips at about even odds, waits one second, then
        /// resets it through RanOutOfSpeed; this transition is fired and published here directly,
        /// not through LateUpdate, and any trigger queued meanwhile is dropped.
        /// </summary>
        IEnumerator PlayHitByMonsterSequence()
        {
            rigidbody.isKinematic = true;
            rigidbody.velocity = Vector2.zero;
            rigidbody.angularVelocity = 0.0f;

            PlayAudio(genieHitSound);

            if (Random.Range(-1.0f, 1.0f) > 0.0f)
            {
                spriteAnimator.Play("Genie_HitByMonster_Var1");
            }
            else
            {
                spriteAnimator.Play("Genie_HitByMonster_Var2");
            }

            yield return new WaitForSeconds(1.0f);

            SmokePuff.Create(transform.position);

            if (JumpsCounter.Instance.JumpsCount == 0)
                StartCoroutine(EndOfLevelScreen.Instance.Show(EndOfLevelScreen.Status.Lost));

            genieStateChangedMessage.PreviousState = stateMachine.State;
            genieStateChangedMessage.Trigger = GenieEvent.RanOutOfSpeed;
            stateMachine.Fire(GenieEvent.RanOutOfSpeed);
            genieStateChangedMessage.CurrentState = stateMachine.State;
            TinyPubSub.Instance.Publish(genieStateChangedMessage);
            stateMachineTrigger = GenieEvent.None;
        }

        /// <summary>
        /// A count of zero queues the win; LateUpdate also forces the win if Rune.ActiveRunesCount
        /// reads zero.
        /// </summary>
        public void ActiveRuneCountChanged(int activeRunesCount)
        {
            if (activeRunesCount == 0)
            {
                stateMachineTrigger = GenieEvent.CollectedAllRunes;
            }
        }
    }
}
