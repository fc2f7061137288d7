/*
 * Unit tests for three small library types, run without loading scenes: a generic state machine, a
 * publish/subscribe hub keyed by message type, and a fixed-capacity circular buffer. Each test
 * builds its object directly and records callbacks as strings in a list, so both what ran and in
 * what order can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenieInBottle;
using Milavia;
using Milavia.TinyPubSub;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        enum S { A, B, C }
        enum T { Go, Back }

        [Fact]
        public void StateMachineChangesStateThenRunsActionThenAnyHandlers()
        {
            var log = new List<string>();
            var fsm = new TinyStateMachine<S, T>(S.A);
            // A transition A –Go→ B carries an action, another transition leads from B back to A,
            // and one handler is attached for every transition. Both callbacks log the state
            // current while they run.
            fsm.Tr(S.A, T.Go, S.B).On(() => log.Add("action in " + fsm.State))
               .Tr(S.B, T.Back, S.A)
               .OnAny((from, trigger, to) => log.Add(from + " " + trigger + " " + to + " in " + fsm.State));

            // No transition from A uses Back, so firing it keeps state A and calls nothing.
            fsm.Fire(T.Back);
            Assert.True(fsm.IsInState(S.A));
            Assert.Empty(log);

            fsm.Fire(T.Go);
            Assert.Equal(S.B, fsm.State);
            // The state has already changed to B when the action runs, and the per-transition
            // action runs before the handler for any transition.
            Assert.Equal(new[] { "action in B", "A Go B in B" }, log);
        }

        [Fact]
        public void HubDeliversInOrderIgnoresDuplicatesAndUnsubscribes()
        {
            var hub = new Hub();
            var log = new List<string>();
            Action<string> first = m => log.Add("first " + m);
            Action<string> second = m => log.Add("second " + m);
            hub.Subscribe(first);
            hub.Subscribe(second);
            // Subscribing the same delegate twice delivers each message to it only once, and the
            // List<int> subscriber gets nothing from string messages.
            hub.Subscribe(first);
            hub.Subscribe<List<int>>(m => log.Add("list"));
            hub.Publish("a");
            Assert.Equal(new[] { "first a", "second a" }, log);

            hub.Unsubscribe(first);
            hub.Publish("b");
            Assert.Equal("second b", log.Last());

            var subscriber = new Subscriber(log);
            hub.Subscribe<string>(subscriber.Handle);
            // Unsubscribing by the target object removes the handler it subscribed, so "c" reaches
            // only second.
            hub.Unsubscribe(subscriber);
            hub.Publish("c");
            Assert.Equal(new[] { "first a", "second a", "second b", "second c" }, log);

            hub.UnsubscribeAll();
            hub.Publish("d");
            hub.Publish(new List<int>());
            // After UnsubscribeAll, neither message type reaches a handler, and the log keeps its
            // four entries.
            Assert.Equal(4, log.Count);
            Assert.Throws<ArgumentNullException>(() => hub.Publish<string>(null));
        }

        class Subscriber
        {
            readonly List<string> log;
            public Subscriber(List<string> log) { this.log = log; }
            public void Handle(string m) { log.Add("subscriber " + m); }
        }

        [Fact]
        public void CircularBufferKeepsTheNewestOldestFirst()
        {
            var buffer = new CircularBuffer<string>(3);
            foreach (var s in new[] { "A", "B", "C", "D" }) buffer.Add(s);
            // With capacity 3, adding a fourth item drops the oldest, "A". Index 0 is the oldest
            // kept item, and indexes outside 0–2 throw.
            Assert.Equal(new[] { "B", "C", "D" }, buffer.ToArray());
            Assert.Equal("B", buffer[0]);
            Assert.Equal("D", buffer[2]);
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer[3]);
            Assert.Throws<ArgumentOutOfRangeException>(() => buffer[-1]);
            buffer.Clear();
            Assert.Empty(buffer);
        }
    }
}
