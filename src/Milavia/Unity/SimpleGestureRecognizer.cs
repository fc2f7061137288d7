/*
 * Turns single-pointer mouse or simulated touch input into tap, long-press start and end, and
 * swipe callbacks. Awake builds a four-state machine and one callback on every transition that
 * raises the public events. Update reads the mouse each frame and fires MouseDown, MouseMoved,
 * MouseStopped, DelayTimerElapsed or MouseUp into that machine. Movement is measured per frame in
 * millimetres using the screen DPI, so one threshold behaves the same across devices. Presses that
 * begin over UI on an ignored layer never leave WaitingForInput and produce no events.
 * Subscriptions are recorded in lists so OnDisable can drop every handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milavia.Unity
{
    public class SimpleGestureRecognizer : MonoBehaviour
    {
        /// <summary>
        /// Fallback used when Screen.dpi reports 0 or less; at 72 dpi one pixel is 25.4 / 72 ≈
        /// 0.353 mm.
        /// </summary>
        private const float DefaultDpi = 72f;

        /// <summary>
        /// A press is dropped when any UI object under the pointer at press time is on one of these
        /// layers; checked by IsPointerOverIgnoredUiElement.
        /// </summary>
        public LayerMask ignoredUiLayers;
        /// <summary>
        /// Per-frame movement, in millimetres, at or above which a frame counts as swiping. It is
        /// compared with one frame's delta, not the total drag, so a drag slower than this per
        /// frame never swipes and lets the hold timer run instead.
        /// </summary>
        public float minimumSwipeDistance = 1;

        /// <summary>
        /// Seconds the pointer must stay below the swipe threshold in WaitingForDelayTimer before
        /// Holding is entered and OnLongPressStart fires.
        /// </summary>
        public float LongPressStartDelay = 0.25f;
        
        /// <summary>
        /// Each accessor combines the handler into the private delegate and also records it in a
        /// list, so OnDisable can unsubscribe everything; both sides must stay in step when these
        /// accessors change. Adding the same handler twice stores it twice in both.
        /// </summary>
        public event Action OnTap
        {
            add
            {
                onTap += value;
                onTapHandlers.Add(value);
                
            }
            remove
            {
                onTap -= value;
                onTapHandlers.Remove(value);
                
            }
        }
        public event Action OnLongPressStart
        {
            add
            {
                onLongPressStart += value;
                onLongPressStartHandlers.Add(value);
                
            }
            remove
            {
                onLongPressStart -= value;
                onLongPressStartHandlers.Remove(value);
                
            }
        }

        public event Action OnLongPressEnd
        {
            add
            {
                onLongPressEnd += value;
                onLongPressEndHandlers.Add(value);
                
            }
            remove
            {
                onLongPressEnd -= value;
                onLongPressEndHandlers.Remove(value);
                
            }
        }

        /// <summary>
        /// Handlers receive one frame's movement in millimetres, not the whole drag, and are called
        /// on every frame whose delta meets minimumSwipeDistance.
        /// </summary>
        public event Action<Vector2> OnSwipe
        {
            add
            {
                onSwipe += value;
                onSwipeHandlers.Add(value);
            }
            remove
            {
                onSwipe -= value;
                onSwipeHandlers.Remove(value);
            }
        }

        private event Action onTap;
        private event Action onLongPressStart;
        private event Action onLongPressEnd;
        private event Action<Vector2> onSwipe;

        /// <summary>
        /// Track what was added through the public events so OnDisable can remove each handler with
        /// -=.
        /// </summary>
        private List<Action> onTapHandlers = new List<Action>();
        private List<Action> onLongPressStartHandlers = new List<Action>();
        private List<Action> onLongPressEndHandlers = new List<Action>();
        
        private List<Action<Vector2>> onSwipeHandlers = new List<Action<Vector2>>();
        
        
        private TinyStateMachine<TouchState, TouchEvent> touchFsm;
        /// <summary>
        /// Millimetres per screen pixel, set once in Awake and applied to every pixel delta.
        /// </summary>
        private float screenToPhysicalDimensionsMultiplier;

        /// <summary>
        /// Pointer position from the previous frame, in pixels; each swipe delta is measured from
        /// here, not from the press point.
        /// </summary>
        private Vector2 lastpMousePosition = Vector2.zero;
        /// <summary>
        /// Seconds accumulated while in WaitingForDelayTimer; the transition callback resets it to
        /// 0 on each entry to that state.
        /// </summary>
        private float timeSinceHoldStarted = 0;
        /// <summary>
        /// True once the current press has swiped or held; it is cleared on leaving WaitingForInput
        /// and it suppresses the tap on release.
        /// </summary>
        private bool wasSwipedOrHeld;
        private List<RaycastResult> raycastResults;
        
        private void Awake()
        {
            if (Screen.dpi > 0)
            {
                // 25.4 mm per inch divided by pixels per inch gives mm per pixel; at 326 dpi one
                // millimetre is about 12.8 px.
                screenToPhysicalDimensionsMultiplier = 25.4f / Screen.dpi;
            }
            else
            {
                screenToPhysicalDimensionsMultiplier = 25.4f / DefaultDpi;
            }

            //On mobile we want to simulate top-most touch as mouse on Desktop.
            Input.simulateMouseWithTouches = true;
            // With only one touch tracked, the simulated mouse follows a single finger.
            Input.multiTouchEnabled = false;
            
            touchFsm = new TinyStateMachine<TouchState, TouchEvent>(TouchState.WaitingForInput);
            touchFsm.Tr(TouchState.WaitingForInput, TouchEvent.MouseDown, TouchState.WaitingForDelayTimer);
            touchFsm.Tr(TouchState.WaitingForDelayTimer, TouchEvent.MouseMoved, TouchState.Swiping);
            touchFsm.Tr(TouchState.WaitingForDelayTimer, TouchEvent.MouseUp, TouchState.WaitingForInput);
            touchFsm.Tr(TouchState.WaitingForDelayTimer, TouchEvent.DelayTimerElapsed, TouchState.Holding);
            touchFsm.Tr(TouchState.Swiping, TouchEvent.MouseUp, TouchState.WaitingForInput);
            touchFsm.Tr(TouchState.Swiping, TouchEvent.MouseStopped, TouchState.WaitingForDelayTimer);
            touchFsm.Tr(TouchState.Swiping, TouchEvent.MouseMoved, TouchState.Swiping);
            touchFsm.Tr(TouchState.Holding, TouchEvent.MouseMoved, TouchState.Swiping);
            touchFsm.Tr(TouchState.Holding, TouchEvent.MouseUp, TouchState.WaitingForInput);

            // Runs on every transition and holds the timer reset, the tap bookkeeping and all
            // event raising except swipe. The checks run in this order, so a press leaving
            // WaitingForInput clears the flag before any later check sets it.
            touchFsm.OnAny((from, trigger, to) =>
                           {
                               if (to == TouchState.WaitingForDelayTimer)
                               {
                                   timeSinceHoldStarted = 0;
                               }
                               if (from == TouchState.WaitingForInput)
                               {
                                   wasSwipedOrHeld = false;
                               }
                               if (to == TouchState.Swiping || to == TouchState.Holding)
                               {
                                   wasSwipedOrHeld = true;
                               }
                               if (to == TouchState.Holding)
                               {
                                   RaiseLongPressStartEvent();
                               }
                               // Any way out of Holding ends the long press, whether by release or
                               // by moving far enough to swipe.
                               if (from == TouchState.Holding)
                               {
                                   RaiseLongPressEndEvent();
                               }
                               // A tap needs a release straight from WaitingForDelayTimer with no
                               // swipe or hold during the press. Example: press, drag (Swiping),
                               // stop (back to WaitingForDelayTimer), release gives no tap,
                               // because the flag stayed true.
                               if (from == TouchState.WaitingForDelayTimer && to == TouchState.WaitingForInput && !wasSwipedOrHeld)
                               {
                                   RaiseTapEvent();
                               }
                           });
        }

        private void Update()
        {
            // A press starting over an ignored-layer UI element fires nothing, so the state stays
            // WaitingForInput and the next two blocks skip the whole press.
            if (Input.GetMouseButtonDown(0) && !IsPointerOverIgnoredUiElement())
            {
                touchFsm.Fire(TouchEvent.MouseDown);
                lastpMousePosition = Input.mousePosition;
            }

            // This also runs on the press frame right after MouseDown; the delta is 0 then, so the
            // hold timer starts counting at once.
            if (Input.GetMouseButton(0) && !touchFsm.IsInState(TouchState.WaitingForInput))
            {
                var pMousePosition = Input.mousePosition;

                //normalize the finger swipe distance with the DPI/screenWidth, so we can allow the same swipe in both desktop and mobile devices.
                var mouseDelta = ((Vector2) pMousePosition - lastpMousePosition) * screenToPhysicalDimensionsMultiplier;
                var mouseDistance = mouseDelta.magnitude;

                // Example: at 72 dpi a 2-pixel move is about 0.71 mm, below the default 1 mm, so
                // that frame counts as standing still.
                if (mouseDistance < minimumSwipeDistance)
                {
                    if (touchFsm.IsInState(TouchState.WaitingForDelayTimer))
                    {
                        timeSinceHoldStarted += Time.deltaTime;
                        // The test is strictly greater, so with the default 0.25 s the hold begins
                        // on the first frame after a quarter second of stillness.
                        if (timeSinceHoldStarted > LongPressStartDelay)
                            touchFsm.Fire(TouchEvent.DelayTimerElapsed);
                    }
                    if (touchFsm.IsInState(TouchState.Swiping))
                    {
                        // Stopping mid-swipe returns to WaitingForDelayTimer with a fresh timer,
                        // so a long press can follow a swipe within the same touch.
                        touchFsm.Fire(TouchEvent.MouseStopped);
                    }
                }
                else
                {
                    touchFsm.Fire(TouchEvent.MouseMoved);
                    RaiseSwipeEvent(mouseDelta);
                }

                lastpMousePosition = Input.mousePosition;
            }

            // Ignored presses never left WaitingForInput, so their release fires nothing.
            if (Input.GetMouseButtonUp(0) && !touchFsm.IsInState(TouchState.WaitingForInput))
            {
                touchFsm.Fire(TouchEvent.MouseUp);
            }
        }
        
        /// <summary>
        /// Removes every handler recorded through the public events and empties the lists;
        /// subscribers must add themselves again after the component is re-enabled.
        /// </summary>
        private void OnDisable()
        {
            foreach (var handler in onTapHandlers)
            {
                onTap -= handler;
            }
            onTapHandlers.Clear();
            
            foreach (var handler in onLongPressStartHandlers)
            {
                onLongPressStart -= handler;
            }
            onLongPressStartHandlers.Clear();
            
            foreach (var handler in onLongPressEndHandlers)
            {
                onLongPressEnd -= handler;
            }
            onLongPressEndHandlers.Clear();
            
            foreach (var handler in onSwipeHandlers)
            {
                onSwipe -= handler;
            }
            onSwipeHandlers.Clear();
        }

        #region private methods

        private void RaiseTapEvent()
        {
            if (onTap != null)
                onTap();
        }

        private void RaiseLongPressStartEvent()
        {
            if (onLongPressStart != null)
                onLongPressStart();
        }

        private void RaiseLongPressEndEvent()
        {
            if (onLongPressEnd != null)
                onLongPressEnd();
        }

        private void RaiseSwipeEvent(Vector2 direction)
        {
            if (onSwipe != null)
                onSwipe(direction);
        }

        /// <summary>
        /// Raycasts through every raycaster of the current EventSystem at the pointer position and
        /// reports whether any hit object's layer is in ignoredUiLayers. Returns false when there
        /// is no EventSystem.
        /// </summary>
        private bool IsPointerOverIgnoredUiElement()
        {
            if(EventSystem.current == null)
            {
                return false;
            }
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, raycastResults);
            for(int i = 0; i < raycastResults.Count; i++)
            {
                // Shift binds tighter than &, so this tests the object's layer bit: layer 5 gives
                // 1 << 5 = 32, which matches when the mask has that bit set.
                if((1 << raycastResults[i].gameObject.layer & ignoredUiLayers.value) != 0)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
        private enum TouchEvent
        {
            MouseDown,
            MouseUp,
            MouseMoved,
            MouseStopped,
            DelayTimerElapsed
        }

        private enum TouchState
        {
            WaitingForInput,
            WaitingForDelayTimer,
            Holding,
            Swiping
        }
    }
}
