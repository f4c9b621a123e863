// Stand-in for Prism's event aggregator (Prism.Events): one shared event object per event type, and
// the argument-less PubSubEvent the app publishes and subscribes to.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var found))
                {
                    found = new TEventType();
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }

    public abstract class EventBase
    {
    }

    /// <summary>Subscribers are held strongly and called on the publishing thread, in subscription order.</summary>
    public class PubSubEvent : EventBase
    {
        private readonly List<Action> _subscribers = new List<Action>();

        public void Subscribe(Action action)
        {
            lock (_subscribers)
            {
                _subscribers.Add(action ?? throw new ArgumentNullException(nameof(action)));
            }
        }

        public void Publish()
        {
            Action[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            foreach (var subscriber in subscribers)
            {
                subscriber();
            }
        }
    }
}
