/*
 * Collects cleanup work and runs it once, in reverse of the order it was added, so the last item
 * added is released first. Both Add overloads push onto one stack, and Dispose drains it.
 */
using System;
using System.Collections.Generic;

namespace Milavia
{
    public class Disposer : IDisposable
    {
        private bool disposed;
        /// <summary>
        /// The stack gives last-in-first-out order: adding A and then B makes Dispose call B's
        /// action before A's.
        /// </summary>
        private readonly Stack<Action> disposeActions = new Stack<Action>();

        public Disposer()
        {
        }

        public void Add(Action disposeAction)
        {
            if (disposeAction == null) throw new ArgumentNullException("disposeAction");
            this.disposeActions.Push(disposeAction);
        }

        public void Add(IDisposable disposable)
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            // The closure captures the disposable, so it stays referenced until Dispose pops and
            // runs this action.
            this.disposeActions.Push(() => disposable.Dispose());
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed) return;
            if (disposing)
            {
                while(this.disposeActions.Count > 0)
                {
                    this.disposeActions.Pop()();
                }
            }
            this.disposed = true;
        }
    }
}
