using System;

namespace Milavia.TinyPubSub
{
    /// <summary>
    /// Publishes messages to the handlers subscribed to their type.
    /// </summary>
    public interface IHub
    {
        void Publish<TMessage>(TMessage message) where TMessage : class;

        void Subscribe<TMessage>(Action<TMessage> handler) where TMessage : class;

        void Unsubscribe<TMessage>(Action<TMessage> handler) where TMessage : class;

        void Unsubscribe(object subscriber);

        void UnsubscribeAll();
    }
}
