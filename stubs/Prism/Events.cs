// Stand-in for Prism's event aggregator (Prism.Wpf is not served by NuGet): one event object per
// event type, whose Publish calls every subscribed handler.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out object existing))
                {
                    existing = new TEventType();
                    events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }

    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        /// <summary>
        /// Calls the handlers on the publishing thread, in the order they subscribed.
        /// </summary>
        public void Publish(TPayload payload)
        {
            Action<TPayload>[] handlers;
            lock (subscribers)
            {
                handlers = subscribers.ToArray();
            }

            foreach (Action<TPayload> handler in handlers)
            {
                handler(payload);
            }
        }
    }
}
