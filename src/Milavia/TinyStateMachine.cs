/*
 * A small state machine: transitions are declared with Tr(from, trigger, to), an action may be
 * attached to the transition declared last with On, and OnAny handlers see every transition.
 * Fire with no transition from the current state does nothing. On a transition the state changes
 * first, then the transition's action runs, then every OnAny handler.
 */
using System;
using System.Collections.Generic;

namespace Milavia
{
    public class TinyStateMachine<TState, TTrigger>
    {
        private class Transition
        {
            public TState From;
            public TTrigger Trigger;
            public TState To;
            public Action Action;
        }

        private readonly List<Transition> transitions = new List<Transition>();
        private readonly List<Action<TState, TTrigger, TState>> anyHandlers = new List<Action<TState, TTrigger, TState>>();

        public TinyStateMachine(TState initialState)
        {
            State = initialState;
        }

        public TState State { get; private set; }

        public bool IsInState(TState state)
        {
            return EqualityComparer<TState>.Default.Equals(State, state);
        }

        public TinyStateMachine<TState, TTrigger> Tr(TState from, TTrigger trigger, TState to)
        {
            transitions.Add(new Transition { From = from, Trigger = trigger, To = to });
            return this;
        }

        public TinyStateMachine<TState, TTrigger> On(Action action)
        {
            transitions[transitions.Count - 1].Action += action;
            return this;
        }

        public TinyStateMachine<TState, TTrigger> OnAny(Action<TState, TTrigger, TState> handler)
        {
            anyHandlers.Add(handler);
            return this;
        }

        public void Fire(TTrigger trigger)
        {
            var transition = transitions.Find(t => IsInState(t.From) && EqualityComparer<TTrigger>.Default.Equals(t.Trigger, trigger));
            if (transition == null)
            {
                return;
            }

            var from = State;
            State = transition.To;
            if (transition.Action != null)
            {
                transition.Action();
            }

            foreach (var handler in anyHandlers.ToArray())
            {
                handler(from, trigger, transition.To);
            }
        }
    }
}
