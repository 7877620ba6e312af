// Stand-in for Prism.Events (Prism.Core): the event aggregator and its typed events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase { }

    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        readonly Guid _id = Guid.NewGuid();
        public bool Equals(SubscriptionToken other) => other != null && other._id == _id;
        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);
        public override int GetHashCode() => _id.GetHashCode();
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        readonly List<(SubscriptionToken Token, Action<TPayload> Action)> _subscribers = new List<(SubscriptionToken, Action<TPayload>)>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            var token = new SubscriptionToken();
            lock (_subscribers) _subscribers.Add((token, action));
            return token;
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscribers) _subscribers.RemoveAll(s => s.Action == action);
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscribers) _subscribers.RemoveAll(s => s.Token.Equals(token));
        }

        public void Publish(TPayload payload)
        {
            List<Action<TPayload>> actions;
            lock (_subscribers) actions = _subscribers.Select(s => s.Action).ToList();
            foreach (var action in actions)
                action(payload);
        }
    }
}
