/*
 * Unity component that exposes one shared hub through a static Instance and forwards every call to
 * a private Hub. The first one to run Awake becomes Instance, and later ones log an error. On quit
 * it empties the hub, destroys itself and swaps Instance for a hub whose methods do nothing. This
 * lets late calls from other objects' teardown, such as Timer's OnDestroy, land harmlessly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Milavia.TinyPubSub
{
    public class TinyPubSub : MonoBehaviour, IHub
	{
		private readonly Hub hub = new Hub();

		private static IHub instance = null;
		private static readonly NoOpHub noOpHub = new NoOpHub();

		/// <summary>
		/// Null until a TinyPubSub has run Awake, and the no-op hub after quit.
		/// </summary>
		public static IHub Instance
		{
			get { return instance; }
		}

		private void Awake()
		{
			var createdInstance = instance as TinyPubSub;
			if( createdInstance != null && instance != noOpHub )
			{
				// The duplicate keeps its own hub, but nothing reaches it through Instance.
				var message = string.Format( "An instance of {0} already exists in object {1}", GetType().Name, createdInstance.gameObject );
				Debug.LogError( message, createdInstance.gameObject );
			}
			else
			{
				instance = this;
			}
		}

		void OnApplicationQuit()
		{
			hub.UnsubscribeAll();

			DestroyImmediate( gameObject );

			// Avoid annoying MissingReferenceExceptions.
			if( (instance as TinyPubSub) == this )
			{
				instance = noOpHub;
			}
		}

		public void Publish<TMessage>( TMessage message ) where TMessage : class { hub.Publish( message ); }

		public void Subscribe<TMessage>( Action<TMessage> handler ) where TMessage : class { hub.Subscribe( handler ); }

		public void Unsubscribe<TMessage>( Action<TMessage> handler ) where TMessage : class { hub.Unsubscribe( handler ); }

		public void Unsubscribe( object subscriber ) { hub.Unsubscribe( subscriber ); }

		public void UnsubscribeAll() { hub.UnsubscribeAll(); }

		private class NoOpHub : IHub
		{
			public void Publish<TMessage>( TMessage message ) where TMessage : class { }

			public void Subscribe<TMessage>( Action<TMessage> handler ) where TMessage : class { }

			public void Unsubscribe<TMessage>( Action<TMessage> handler ) where TMessage : class { }

			public void Unsubscribe( object subscriber ) { }

			public void UnsubscribeAll() { }
		}
	}
}
