/*
 * Keeps a per-component map from an interface type to one live implementation, so scene code can
 * register a service with Bind and look it up with Resolve. Each entry holds a weak reference, so
 * a binding never keeps its implementation alive. Once the implementation is collected, Bind may
 * replace the entry, and Resolve returns null and drops it. Awake and OnDestroy keep a static
 * record of the first container that woke in the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Milavia.Unity.TinyIoc
{
    /// <summary>
    /// Simple IoC (Inversion of Control) container.
    /// Add to a GameObject in your scene to set up your bindings.
    /// Use Bind() to link interfaces to implementations.
    /// </summary>
    public class TinyIocContainer : MonoBehaviour
    {
        /// <summary>
        /// Bound instances.  The key is the Type of interface bound
        /// and the value is a weak reference to the implementation.
        /// </summary>
        private readonly Dictionary<System.Type, System.WeakReference> bindings = new Dictionary<System.Type, System.WeakReference>();

        public TinyIocContainer()
        {

        }

        /// <summary>
        /// Set by the first container to run Awake and cleared only when that same container is
        /// destroyed; any later container just logs an error.
        /// </summary>
        private static TinyIocContainer instance = null;

        /// <summary>
        /// Binds an implementation to the given interface.
        /// </summary>
        public void Bind<TInterface, TImplementation>(TImplementation implementation) where TInterface : class where TImplementation : class, TInterface
        {
            if(implementation == null) throw new System.ArgumentNullException("implementation");

            Type interfaceType = typeof(TInterface);
            // A key whose weak target was already collected does not block rebinding; only a
            // still-live implementation causes the exception below.
            if (bindings.ContainsKey(interfaceType))
            {
                var existing = bindings[interfaceType].Target as TInterface;
                if (existing != null)
                {
                    string err = string.Format("An implementation is already bound to type {0}.", typeof(TInterface).FullName);
                    throw new System.InvalidOperationException(err);
                }
            }
            // Indexer assignment overwrites a stale entry where Dictionary.Add would throw on the
            // existing key.
            bindings[interfaceType] = new WeakReference(implementation);
        }

        /// <summary>
        /// Resolves an implementation for the given interface.
        /// </summary>
        public TInterface Resolve<TInterface>() where TInterface : class
        {
            Type interfaceType = typeof(TInterface);
            TInterface instance = null;
            if (bindings.ContainsKey(interfaceType))
            {
                // The `as` cast yields null when the target was collected, since Bind's constraint
                // guarantees the stored type matches.
                instance = bindings[interfaceType].Target as TInterface;
                if(instance == null)
                {
                    // instance must have been GC'd, so let's clear it out.
                    bindings.Remove(interfaceType);
                }
            }
            // Returns null for an interface that was never bound, so callers must check the
            // result.
            return instance;
        }

        /// <summary>
        /// Removes the binding of a given interface to an implementation.
        /// </summary>
        public void Unbind<TInterface>() where TInterface : class
        {
            Type interfaceType = typeof(TInterface);
            // An entry that Resolve already removed after collection also counts as missing here
            // and throws.
            if (!bindings.ContainsKey(interfaceType))
            {
                string err = string.Format("Cannot unbind since there is no existing binding for {0}.", interfaceType.FullName);
                throw new System.InvalidOperationException(err);
            }

            bindings.Remove(interfaceType);
        }

        /// <summary>
        /// Called when a game object initializes.
        /// If there is already an instance of the container, an error is logged.
        /// </summary>
        private void Awake()
        {
            if (instance != null)
            {
                string err = string.Format("An instance of {0} already exists in object {1}", GetType().Name, instance.gameObject.name);
                Debug.LogError(err, instance.gameObject);
            }
            else
            {
                instance = this;
            }
        }

        /// <summary>
        /// Called when a game object is being destroyed.
        /// If there is an instance of the container, it will be removed.
        /// </summary>
        private void OnDestroy()
        {
            // The identity check stops a rejected duplicate from clearing the record held by the
            // first container when it is destroyed.
            if (instance == this)
            {
                instance = null;
            }
        }

    }

}
