/*
 * Checks through a game Session what the editor gizmos print for level objects, and how the
 * library pieces the game scripts call behave: the TinyPubSub hub, TinyIocContainer, Disposer,
 * CoroutineEx, the Tweener easings, SimpleGestureRecognizer and the IAPUIUtility helpers. Six of
 * the eight tests open a Session in a using block and drive it with text commands, waits or the
 * static Input, then compare the printed output or the library's state. The Disposer and easing
 * tests run without a Session. Lines and PrintedBy cut the printed log down to the part a test
 * checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GenieInBottle;
using GenieInBottle.Messages;
using Milavia;
using Milavia.TinyPubSub;
using Milavia.Unity;
using Milavia.Unity.TinyIoc;
using Nortavik.IAP.Pro.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Editor gizmos and the libraries, as the game's scripts call them.</summary>
    public class EditorAndLibraryTests
    {
        /// <summary>
        /// Splits the printed text into lines, trims each and keeps, in order, only those that
        /// start with the prefix, so other log lines between gizmo lines don't affect the
        /// comparison.
        /// </summary>
        static string[] Lines(string printed, string start) { return printed.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(start)).ToArray(); }

        [Fact]
        public void GizmosOutlineCollidersMarkersBoundsHeadingAndVelocity()
        {
            using (var s = new Session())
            {
                Settings.SetLevelLock("Level2", false);
                s.Restart();
                s.Play("Level2");
                // The floor is outlined in yellow as two segments that meet at (0, -6), the second
                // starting where the first ends.
                Assert.Equal(new[] { "gizmo yellow line (-4.00, -5.50, 0.00) -> (0.00, -6.00, 0.00)", "gizmo yellow line (0.00, -6.00, 0.00) -> (4.00, -5.50, 0.00)" },
                    Lines(s.Do("gizmos Bottle/Floor"), "gizmo"));
                // The wall comes out as a closed red rectangle: four lines, each starting where
                // the last one ended, the fourth returning to (-5, 6).
                Assert.Equal(new[] { "gizmo red line (-5.00, 6.00, 0.00) -> (-5.00, -6.00, 0.00)", "gizmo red line (-5.00, -6.00, 0.00) -> (-4.00, -6.00, 0.00)",
                    "gizmo red line (-4.00, -6.00, 0.00) -> (-4.00, 6.00, 0.00)", "gizmo red line (-4.00, 6.00, 0.00) -> (-5.00, 6.00, 0.00)" },
                    Lines(s.Do("gizmos Bottle/LeftWall"), "gizmo"));
                // The marker is drawn twice at the same centre and radius, red first and then
                // green.
                Assert.Equal(new[] { "gizmo red wire sphere (0.00, -2.00, 0.00) radius 0.2", "gizmo green wire sphere (0.00, -2.00, 0.00) radius 0.2" },
                    Lines(s.Do("gizmos Marker"), "gizmo"));
                // Two red boxes share one centre; the second is 0.4 smaller each way (10 - 9.6),
                // so it sits 0.2 inside on every side.
                Assert.Equal(new[] { "gizmo red wire cube (0.00, 1.00, 0.00) size (10.00, 16.00, 0.00)", "gizmo red wire cube (0.00, 1.00, 0.00) size (9.60, 15.60, 0.00)" },
                    Lines(s.Do("gizmos CameraBoundaries"), "gizmo"));
                // The deflector gets one red line from (-3, -3); its offset (-0.71, 0.71) has a
                // length of about 1 and points up and left at 45 degrees.
                Assert.Equal(new[] { "gizmo red line (-3.00, -3.00, 0.00) -> (-3.71, -2.29, 0.00)" }, Lines(s.Do("gizmos Deflector"), "gizmo"));
                // The genie lines are checked after Launch; the red and green lines cover the same
                // points, from (0, -4) up by 2.
                s.Launch();
                Assert.Equal(new[] { "gizmo red line (0.00, -4.00, 0.00) -> (0.00, -2.00, 0.00)", "gizmo green line (0.00, -4.00, 0.00) -> (0.00, -2.00, 0.00)" },
                    Lines(s.Do("gizmos Genie"), "gizmo"));
            }
        }

        [Fact]
        public void TinyPubSubComponentDeliversRefusesASecondAndGoesQuietAfterQuit()
        {
            using (var s = new Session())
            {
                s.Play();
                var hub = TinyPubSub.Instance;
                var received = new List<string>();
                // Both handlers run for one tap, in the order they subscribed.
                hub.Subscribe<ScreenTappedMessage>(m => received.Add("first"));
                hub.Subscribe<ScreenTappedMessage>(m => received.Add("second"));
                s.Do("tap");
                Assert.Equal(new[] { "first", "second" }, received);

                // Instantiating a copy of the TinyPubSub object prints an error, and Instance
                // still returns the first hub.
                Assert.Contains("error: An instance of TinyPubSub already exists", PrintedBy(s, () => UnityEngine.Object.Instantiate(s.Find("TinyPubSub"))));
                Assert.Same(hub, TinyPubSub.Instance);

                // After quit, Instance is a different hub, and a handler subscribed to it is not
                // called when it publishes, so the count stays at the two from the tap.
                s.Do("quit");
                Assert.NotSame(hub, TinyPubSub.Instance);
                TinyPubSub.Instance.Subscribe<ScreenTappedMessage>(m => received.Add("after quit"));
                TinyPubSub.Instance.Publish(new ScreenTappedMessage());
                Assert.Equal(2, received.Count);
            }
        }

        /// <summary>What the action printed.</summary>
        static string PrintedBy(Session s, Action action)
        {
            // Notes the length before the action and returns only the text added after it; this
            // holds as long as Printed is only appended to during the action.
            var mark = s.Printed.Length;
            action();
            return s.Printed.Substring(mark);
        }

        interface IService { }
        class Service : IService { }

        [Fact]
        public void IocContainerBindsResolvesUnbindsAndForgetsCollectedImplementations()
        {
            using (var s = new Session())
            {
                // A fresh container resolves an interface that is not bound to null.
                var container = new GameObject("Container").AddComponent<TinyIocContainer>();
                var service = new Service();
                Assert.Null(container.Resolve<IService>());
                container.Bind<IService, Service>(service);
                Assert.Same(service, container.Resolve<IService>());
                // A second Bind of the same interface throws, as does Unbind of one that is not
                // bound; a null implementation throws ArgumentNullException.
                Assert.Throws<InvalidOperationException>(() => container.Bind<IService, Service>(new Service()));
                container.Unbind<IService>();
                Assert.Null(container.Resolve<IService>());
                Assert.Throws<InvalidOperationException>(() => container.Unbind<IService>());
                Assert.Throws<ArgumentNullException>(() => container.Bind<IService, Service>(null));

                // After a collection, the Service bound in BindShortLived, which nothing else
                // references, no longer counts as bound, so a new Bind of the same interface
                // succeeds instead of throwing.
                BindShortLived(container);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                container.Bind<IService, Service>(service);
                Assert.Same(service, container.Resolve<IService>());
                // Keeps service reachable past the Resolve check, so the collector can't clear
                // that binding first.
                GC.KeepAlive(service);

                Assert.Contains("error: An instance of TinyIocContainer already exists", PrintedBy(s, () => new GameObject("Second").AddComponent<TinyIocContainer>()));
            }
        }

        /// <summary>
        /// Kept out of line so the short-lived Service is referenced only inside this call, not
        /// from the test's own frame, leaving it free for collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void BindShortLived(TinyIocContainer container) { container.Bind<IService, Service>(new Service()); }

        [Fact]
        public void DisposerRunsItsActionsOnceInReverseOrder()
        {
            var log = new List<string>();
            var disposer = new Disposer();
            disposer.Add(() => log.Add("a"));
            disposer.Add(new Disposer());
            var inner = new Disposer();
            inner.Add(() => log.Add("inner"));
            disposer.Add(inner);
            disposer.Add(() => log.Add("c"));
            // Entries run last-added first: c, then inner's action through its Dispose, then the
            // empty Disposer, which logs nothing, then a. The second Dispose adds nothing.
            disposer.Dispose();
            disposer.Dispose();
            Assert.Equal(new[] { "c", "inner", "a" }, log);
            // Both overloads reject null even after disposal; the casts choose which overload is
            // called.
            Assert.Throws<ArgumentNullException>(() => disposer.Add((Action)null));
            Assert.Throws<ArgumentNullException>(() => disposer.Add((IDisposable)null));
        }

        [Fact]
        public void CoroutineExRunsToItsEndIsReplacedByStartAndStops()
        {
            using (var s = new Session())
            {
                var context = s.Get<DemoPlayer>("Demo");
                var log = new List<string>();
                // Start runs the first step at once, so a0 is logged before any frame passes.
                var routine = new CoroutineEx(context);
                routine.Start(Count("a", 3, log));
                Assert.True(routine.Running);
                Assert.Equal(new[] { "a0" }, log);
                // One step runs per frame, and 0.1 s covers a1, a2 and the end, after which
                // Running is false.
                s.Game.Wait(0.1f);
                Assert.Equal(new[] { "a0", "a1", "a2" }, log);
                Assert.False(routine.Running);

                log.Clear();
                routine.Start(Count("b", 100, log));
                // Starting c replaces b, which stops after b0; c0 is logged at once, and the two
                // frames of 2/60 s add c1 and c2.
                routine.Start(Count("c", 100, log));
                s.Game.Wait(2 / 60f);
                Assert.Equal(new[] { "b0", "c0", "c1", "c2" }, log);
                // After Stop no further step runs, so the log stays at four entries.
                routine.Stop();
                Assert.False(routine.Running);
                s.Game.Wait(0.1f);
                Assert.Equal(4, log.Count);
            }
        }

        /// <summary>
        /// Logs one entry per step and yields null to wait one frame between steps.
        /// </summary>
        static IEnumerator Count(string name, int count, List<string> log)
        {
            for (int i = 0; i < count; i++)
            {
                log.Add(name + i);
                yield return null;
            }
        }

        [Fact]
        public void EasingsStartAndEndWhereTheySayAndClampOutside()
        {
            // ElasticEaseOut and BackEaseOut are wrapped in lambdas because this test also calls
            // them with more arguments; the lambdas fit them to the three-argument delegate.
            var floats = new Func<float, float, float, float>[] { Tweener.CubicEaseIn, Tweener.CubicEaseOut, Tweener.CubicEaseInOut, Tweener.QuadraticEaseIn,
                Tweener.QuadraticEaseOut, Tweener.QuadraticEaseInOut, Tweener.ExponentialEaseIn, (a, b, t) => Tweener.ElasticEaseOut(a, b, t), Tweener.ExpoEaseOut, (a, b, t) => Tweener.BackEaseOut(a, b, t) };
            foreach (var ease in floats)
            {
                // Each easing gives the start at t = 0 and the end at t = 1, to one decimal place;
                // t below 0 or above 1 gives those ends exactly.
                Assert.Equal(2, ease(2, 10, 0), 1);
                Assert.Equal(10, ease(2, 10, 1), 1);
                Assert.Equal(2, ease(2, 10, -0.5f));
                Assert.Equal(10, ease(2, 10, 1.5f));
            }
            // At t = 0.5 from 2 to 6: quadratic in gives 2 + 4 * 0.25 = 3, quadratic out 2 + 4 *
            // 0.75 = 5, cubic in 2 + 4 * 0.125 = 2.5, cubic out 2 + 4 * 0.875 = 5.5, and cubic
            // in-out the midpoint 4.
            Assert.Equal(3, Tweener.QuadraticEaseIn(2, 6, 0.5f), 4);
            Assert.Equal(5, Tweener.QuadraticEaseOut(2, 6, 0.5f), 4);
            Assert.Equal(2.5f, Tweener.CubicEaseIn(2, 6, 0.5f), 4);
            Assert.Equal(5.5f, Tweener.CubicEaseOut(2, 6, 0.5f), 4);
            Assert.Equal(4, Tweener.CubicEaseInOut(2, 6, 0.5f), 4);
            Assert.Equal(6, Tweener.ElasticEaseOut(2, 6, 0, 0f));
            Assert.Equal(4, Tweener.ElasticEaseOut(2, 6, 0, 0.5f), 4);
            // Back easing passes beyond the end value halfway through.
            Assert.True(Tweener.BackEaseOut(2, 6, 0.5f) > 6);
            Assert.Equal(new Vector3(6, 2, 0), Tweener.CubicEaseOut(new Vector3(2, 6, 0), new Vector3(6, 2, 0), 1));
            // The Color overloads ease each channel: 1 toward 0 at t = 0.5 gives 1 - 0.25 = 0.75
            // for quadratic and 1 - 0.125 = 0.875 for cubic, while equal ends give that value
            // back.
            Assert.Equal(0.75f, Tweener.QuadraticEaseIn(Color.white, new Color(1, 0, 0), 0.5f).g, 4);
            Assert.Equal(0.875f, Tweener.CubicEaseIn(Color.white, new Color(1, 1, 1, 0), 0.5f).a, 4);
            Assert.Equal(0.75f, Tweener.QuadraticEaseIn(Color.white, new Color(1, 1, 1, 0), 0.5f).a, 4);
            Assert.Equal(0.5f, Tweener.ExponentialEaseIn(new Color(1, 1, 1, 0.5f), new Color(1, 1, 1, 0.5f), 0.5f).a, 4);
        }

        [Fact]
        public void GestureRecognizerReportsTapLongPressAndSwipe()
        {
            using (var s = new Session())
            {
                s.Play();
                var gestures = s.Get<SimpleGestureRecognizer>("LevelController");
                var log = new List<string>();
                gestures.OnTap += () => log.Add("tap");
                gestures.OnLongPressStart += () => log.Add("press start");
                gestures.OnLongPressEnd += () => log.Add("press end");
                gestures.OnSwipe += d => log.Add("swipe " + d);

                s.Do("tap");
                Assert.Equal(new[] { "tap" }, log);

                // A press held for 0.2 s is not yet a long press; after 0.3 s in all, press start
                // fires, and the release gives press end with no tap.
                Input.SetMousePosition(new Vector3(100, 100, 0));
                Input.SetMouse(true, true, false);
                s.Game.Wait(0.2f);
                Assert.Single(log);
                s.Game.Wait(0.1f);
                Assert.Equal("press start", log.Last());
                Input.SetMouse(false, false, true);
                s.Game.Wait(1 / 60f);
                Assert.Equal(new[] { "tap", "press start", "press end" }, log);

                // Down, a move to x in one frame, held for the given frames, then released.
                void Swipe(float x, int heldFrames)
                {
                    Input.SetMouse(true, true, false);
                    s.Game.Wait(1 / 60f);
                    Input.SetMousePosition(new Vector3(x, 100, 0));
                    s.Game.Wait(heldFrames / 60f);
                    Input.SetMouse(false, false, true);
                    s.Game.Wait(1 / 60f);
                }
                // A move of 100 pixels right with one held frame reports (35.28, 0.00); the move
                // back left by 100 reports the same size negated.
                Swipe(200, 1);
                Assert.Equal(new[] { "tap", "press start", "press end", "swipe (35.28, 0.00)" }, log);
                // A swipe that rests for a frame before the release is no tap.
                Swipe(100, 2);
                Assert.Equal(new[] { "tap", "press start", "press end", "swipe (35.28, 0.00)", "swipe (-35.28, 0.00)" }, log);
                // Input is static, so this leaves no button pressed, held or released for later
                // code.
                Input.SetMouse(false, false, false);
            }
        }

        [Fact]
        public void IapUiHelpersSetLabelsAndWireButtonsByName()
        {
            using (var s = new Session())
            {
                var canvas = s.Find("Canvas");
                IAPUIUtility.UpdateLabelText(s.Find("Canvas/TapToStart"), "Tap!");
                Assert.Equal("Tap!", s.Get<Text>("Canvas/TapToStart").text);

                // The space-separated names choose which buttons under the canvas change, so
                // RemoveAdsButton, which is not named, stays interactable.
                IAPUIUtility.SetButtonEnabled(canvas, false, "StartButton CoinsButton");
                Assert.False(s.Get<Button>("Canvas/StartButton").interactable);
                Assert.False(s.Get<Button>("Canvas/CoinsButton").interactable);
                Assert.True(s.Get<Button>("Canvas/RemoveAdsButton").interactable);
                // The name self means the given object's own button; with no names, the call below
                // also reaches CoinsButton under the canvas.
                IAPUIUtility.SetButtonEnabled(s.Find("Canvas/StartButton"), true, "self");
                Assert.True(s.Get<Button>("Canvas/StartButton").interactable);
                IAPUIUtility.SetButtonEnabled(canvas, true);
                Assert.True(s.Get<Button>("Canvas/CoinsButton").interactable);

                var clicked = new List<string>();
                // Callbacks receive the clicked button's object; StartButton got no callback, so
                // its click adds nothing.
                IAPUIUtility.AddButtonCallback(canvas, go => clicked.Add(go.name), "RemoveAdsButton");
                IAPUIUtility.AddButtonCallback(s.Find("Canvas/CoinsButton"), go => clicked.Add(go.name), "self");
                s.Do("click Canvas/RemoveAdsButton", "click Canvas/CoinsButton", "click Canvas/StartButton");
                Assert.Equal(new[] { "RemoveAdsButton", "CoinsButton" }, clicked);

                // Given a null object, each helper does nothing and does not throw, so the count
                // stays at 2.
                IAPUIUtility.UpdateLabelText(null, "x");
                IAPUIUtility.SetButtonEnabled(null, false);
                IAPUIUtility.AddButtonCallback(null, go => clicked.Add("null"));
                Assert.Equal(2, clicked.Count);
            }
        }
    }
}
