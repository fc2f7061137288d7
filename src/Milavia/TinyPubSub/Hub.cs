/*
 * Keeps a list of handlers per message type and calls them in subscription order when a message of
 * that type is published. Handlers are stored as Delegate and cast back to Action of the message
 * type when publishing.
 */
using System;
using System.Collections.Generic;

namespace Milavia.TinyPubSub
{
    public class Hub : IHub
	{
		/// <summary>
		/// Keyed by the generic type argument, not the message's runtime type, so a message
		/// published as a derived type only reaches subscribers of that exact type.
		/// </summary>
		private readonly IDictionary<Type, IList<Delegate>> subscriptions = new Dictionary<Type, IList<Delegate>>();

		public void Publish<TMessage>( TMessage message ) where TMessage : class
		{
			if( message == null )
			{
				throw new ArgumentNullException( "message" );
			}

			if( !subscriptions.ContainsKey( typeof( TMessage ) ) )
			{
				return;
			}

			IList<Delegate> handlersList = subscriptions[ typeof( TMessage ) ];

			for( int i = 0; i < handlersList.Count; ++i )
			{
				Action<TMessage> action = ( Action<TMessage> )handlersList[ i ];
				action( message );
			}
		}

		public void Subscribe<TMessage>( Action<TMessage> handler ) where TMessage : class
		{
			if( handler == null )
			{
				throw new ArgumentNullException( "handler" );
			}

			Delegate d = handler;

			if( !subscriptions.ContainsKey( typeof( TMessage ) ) )
			{
				subscriptions[ typeof( TMessage ) ] = new List<Delegate>();
			}

			IList<Delegate> handlersList = subscriptions[typeof(TMessage)];

			// A handler already in the list is ignored, so subscribing twice still gives one call
			// per publish.
			if( handlersList.Contains( d ) )
			{
				return;
			}

			subscriptions[typeof(TMessage)].Add(d);
		}

		public void Unsubscribe<TMessage>( Action<TMessage> handler ) where TMessage : class
		{
			if( handler == null )
			{
				throw new ArgumentNullException( "handler" );
			}
			Delegate d = handler;

			if( !subscriptions.ContainsKey( typeof( TMessage ) ) )
			{
				return;
			}

			subscriptions[ typeof( TMessage ) ].Remove( d );
		}

		public void Unsubscribe( object subscriber )
		{
			if( subscriber == null )
			{
				throw new ArgumentNullException( "subscriber" );
			}

			foreach( Type t in subscriptions.Keys )
			{
				for( int i = 0; i < subscriptions[ t ].Count; ++i )
				{
					// Matches by delegate target, so handlers with a null target are not removed
					// here.
					if( subscriptions[ t ][ i ].Target == subscriber )
					{
						// Types cast to IList<Delegate> so this is safe.
						subscriptions[ t ].RemoveAt( i-- );
					}
				}
			}
		}

		public void UnsubscribeAll()
		{
			foreach (IList<Delegate> ls in subscriptions.Values)
			{
				ls.Clear();
			}			

			subscriptions.Clear();
		}
	}
}
