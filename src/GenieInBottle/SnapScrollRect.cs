/*
 * Makes a ScrollRect settle on one of NumberOfScreens evenly spaced pages along its horizontal or
 * vertical normalized position. Page i sits at i/(NumberOfScreens-1). OnEndDrag picks the
 * neighbouring page in the drag direction and starts Snap. Snap raises OnScreenChanging, moves at
 * a clamped speed, then raises OnScreenChanged with the page it reached. A new drag,
 * ScrollToScreen and GoToScreen each stop a running snap, and GoToScreen jumps without animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GenieInBottle
{
    [RequireComponent(typeof(ScrollRect))]
    public class SnapScrollRect : UIBehaviour, IEndDragHandler, IBeginDragHandler
    {
        /// <summary>
        /// Keeps MaximumScrollSpeed positive so the speed clamp in Snap cannot force the speed to
        /// zero.
        /// </summary>
        private const float MinimumAllowedValueForMaximumScrollSpeed = 0.1f;

        [SerializeField]
        private int numberOfScreens = 4;

        [SerializeField]
        private SnappingDirection snappingDirection;

        [SerializeField]
        private float maximumScrollSpeed = 2f;

        [SerializeField]
        private float minimumScrollSpeed = 1f;

        [SerializeField]
        private SnapScrollRectScreenChangedEvent onScreenChanged;

        [SerializeField]
        private SnapScrollRectScreenChangingEvent onScreenChanging;

        private ScrollRect scrollView;
        private Coroutine snapCoroutine;

        public int NumberOfScreens
        {
            get
            {
                return numberOfScreens;
            }
            set
            {
                // Fewer than one screen is raised to one. The divisors elsewhere also use
                // Max(NumberOfScreens - 1, 1), so an inspector value of 1 causes no division by
                // zero.
                if (value < 1)
                {
                    value = 1;
                }

                if (numberOfScreens != value)
                {
                    numberOfScreens = value;
                }
            }
        }

        public SnappingDirection SnappingDirection
        {
            get
            {
                return snappingDirection;
            }
            set
            {
                if (snappingDirection != value)
                {
                    snappingDirection = value;
                }
            }
        }

        public float MaximumScrollSpeed
        {
            get
            {
                return maximumScrollSpeed;
            }
            set
            {
                if (value < MinimumAllowedValueForMaximumScrollSpeed)
                {
                    value = MinimumAllowedValueForMaximumScrollSpeed;
                }

                if (!Mathf.Approximately(maximumScrollSpeed, value))
                {
                    maximumScrollSpeed = value;
                }
            }
        }

        public float MinimumScrollSpeed
        {
            get
            {
                return minimumScrollSpeed;
            }
            set
            {
                // Negative minimums become 0, which turns off the minimum-speed floor in Snap.
                if (value < 0)
                {
                    value = 0;
                }

                if (!Mathf.Approximately(minimumScrollSpeed, value))
                {
                    minimumScrollSpeed = value;
                }
            }
        }

        public SnapScrollRectScreenChangedEvent OnScreenChanged
        {
            get
            {
                return onScreenChanged;
            }
            set
            {
                onScreenChanged = value;
            }
        }

        public SnapScrollRectScreenChangingEvent OnScreenChanging
        {
            get
            {
                return onScreenChanging;
            }
            set
            {
                onScreenChanging = value;
            }
        }

        /// <summary>
        /// For vertical snapping the X-named locals hold y values. The drag direction is the sign
        /// of press minus release, and Mathf.Sign(0) is 1, so a drag that ends where it began
        /// rounds up.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            var pointerPositionX = eventData.position.x;
            var pressPositionX = eventData.pressPosition.x;
            var scrollViewNormalizedPosition = scrollView.horizontalNormalizedPosition;
            if (SnappingDirection == SnappingDirection.Vertical)
            {
                pointerPositionX = eventData.position.y;
                pressPositionX = eventData.pressPosition.y;
                scrollViewNormalizedPosition = scrollView.verticalNormalizedPosition;
            }

            var direction = Mathf.Sign(pressPositionX - pointerPositionX);
            var normalizedPositionToSnapTo = 0f;

            // With 4 screens and position 0.4, 0.4*3 = 1.2. A positive direction takes ceil 2,
            // giving 2/3, and a negative one takes floor 1, giving 1/3.
            if (direction > 0)
            {
                normalizedPositionToSnapTo = Mathf.Ceil(scrollViewNormalizedPosition * (NumberOfScreens - 1)) / Mathf.Max(NumberOfScreens - 1, 1);
            }
            else
            {
                normalizedPositionToSnapTo = Mathf.Floor(scrollViewNormalizedPosition * (NumberOfScreens - 1)) / Mathf.Max(NumberOfScreens - 1, 1);
            }
            snapCoroutine = StartCoroutine(Snap(normalizedPositionToSnapTo));
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (snapCoroutine != null)
            {
                StopCoroutine(snapCoroutine);
                snapCoroutine = null;
            }
        }

        /// <summary>
        /// Animated move to a page, validated first. With 4 screens, screen 3 maps to 3/3 = 1.
        /// </summary>
        public void ScrollToScreen(int screenNumber)
        {
            if (screenNumber < 0 || screenNumber >= NumberOfScreens)
            {
                throw new ArgumentOutOfRangeException("screenNumber");
            }

            if (snapCoroutine != null)
            {
                StopCoroutine(snapCoroutine);
                snapCoroutine = null;
            }

            var position = (float)screenNumber / Mathf.Max(NumberOfScreens - 1, 1);
            snapCoroutine = StartCoroutine(Snap(position));
        }

        /// <summary>
        /// Sets the position at once and raises only OnScreenChanged, with the requested index and
        /// without OnScreenChanging.
        /// </summary>
        public void GoToScreen(int screenNumber)
        {
            if (screenNumber < 0 || screenNumber >= NumberOfScreens)
            {
                throw new ArgumentOutOfRangeException("screenNumber");
            }

            if (snapCoroutine != null)
            {
                StopCoroutine(snapCoroutine);
                snapCoroutine = null;
            }

            var position = (float)screenNumber / Mathf.Max(NumberOfScreens - 1, 1);
            switch (SnappingDirection)
            {
                case SnappingDirection.Horizontal:
                    scrollView.horizontalNormalizedPosition = position;
                    break;
                case SnappingDirection.Vertical:
                    scrollView.verticalNormalizedPosition = position;
                    break;
            }

            OnScreenChanged.Invoke(screenNumber);
        }

        protected override void Awake()
        {
            scrollView = GetComponent<ScrollRect>();
        }

        private IEnumerator Snap(float positionToSnapTo)
        {
            OnScreenChanging.Invoke();
            var position = scrollView.horizontalNormalizedPosition;
            // The ScrollRect velocity, in content pixels per second, is divided by content size to
            // get normalized units per second. It is negated because content moving left or down
            // raises the normalized position.
            var speed = -scrollView.velocity.x / scrollView.content.rect.width;
            if (SnappingDirection == SnappingDirection.Vertical)
            {
                position = scrollView.verticalNormalizedPosition;
                speed = -scrollView.velocity.y / scrollView.content.rect.height;
            }

            // With no velocity left, as when ScrollToScreen is called at rest, the snap moves at
            // full speed toward the target.
            if (Mathf.Approximately(speed, 0f))
            {
                speed = MaximumScrollSpeed * Mathf.Sign(positionToSnapTo - position);
            }

            // With max 2 and min 1, a speed of 0.3 becomes 1 and a speed of -5 becomes -2, keeping
            // the sign.
            speed = Mathf.Clamp(speed, -MaximumScrollSpeed, MaximumScrollSpeed);
            if (speed > 0f && speed < MinimumScrollSpeed || speed < 0f && speed > -MinimumScrollSpeed)
            {
                speed = Mathf.Sign(speed) * MinimumScrollSpeed;
            }

            while (!Mathf.Approximately(position, positionToSnapTo))
            {
                yield return new WaitForEndOfFrame();

                position += Time.deltaTime * speed;
                // The step never passes the target. If the speed points away from the target, the
                // first step already lies past it on that side and lands on the target at once, so
                // the loop always ends.
                if (speed > 0)
                {
                    if (position > positionToSnapTo)
                    {
                        position = positionToSnapTo;
                    }
                }
                else
                {
                    if (position < positionToSnapTo)
                    {
                        position = positionToSnapTo;
                    }
                }

                switch (SnappingDirection)
                {
                    case SnappingDirection.Horizontal:
                        scrollView.horizontalNormalizedPosition = position;
                        break;
                    case SnappingDirection.Vertical:
                        scrollView.verticalNormalizedPosition = position;
                        break;
                }
            }

            // Reads the final position back and rounds it to a page. With 4 screens, 0.667 * 3
            // rounds to 2.
            var screen = Mathf.RoundToInt(scrollView.horizontalNormalizedPosition * (NumberOfScreens - 1));
            if (SnappingDirection == SnappingDirection.Vertical)
            {
                screen = Mathf.RoundToInt(scrollView.verticalNormalizedPosition * (NumberOfScreens - 1));
            }
            
            OnScreenChanged.Invoke(screen);
        }
    }
}
