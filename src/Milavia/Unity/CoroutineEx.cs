/*
 * Runs at most one routine at a time on a given MonoBehaviour and reports whether it is still
 * going. Start stops any current routine and wraps the new one in Run, so the stored handle clears
 * itself when the routine finishes. Stop and Dispose cancel it early.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Milavia.Unity
{
    public class CoroutineEx : IDisposable
    {
        private bool disposed;
        private readonly MonoBehaviour context;
        private IEnumerator enclosingCoroutine;

        public CoroutineEx(MonoBehaviour context)
        {
            this.disposed = false;
            this.context = context;
            this.enclosingCoroutine = null;
        }

        public bool Running
        {
            get { return this.enclosingCoroutine != null; }
        }

        public Coroutine Start(IEnumerator coroutine)
        {
            // Stopping first means a second Start call replaces the running routine rather than
            // running both.
            this.Stop();
            this.enclosingCoroutine = this.Run(coroutine);
            return this.context.StartCoroutine(this.enclosingCoroutine);
        }

        public void Stop()
        {
            if (this.enclosingCoroutine != null)
            {
                // StopCoroutine needs the same enumerator object that was passed to
                // StartCoroutine, which is why the wrapper is kept.
                this.context.StopCoroutine(this.enclosingCoroutine);
                this.enclosingCoroutine = null;
            }
        }

        private IEnumerator Run(IEnumerator coroutine)
        {
            while (coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
            // Reached only when the inner routine ends on its own, so Running turns false without
            // a Stop call.
            this.enclosingCoroutine = null;
            yield break;
        }

        /// <summary> \brief Published interface to Dispose of this class */
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary> \brief Dispose of this class instance */
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed) return;
            if (disposing)
            {
                this.Stop();
            }
            this.disposed = true;
        }
    }
}
