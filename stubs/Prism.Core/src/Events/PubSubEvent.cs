// Stand-in for Prism (not served here): EventBase, PubSubEvent and PubSubEvent<T>; subscribers are held strongly.
namespace Prism.Events
{
    public abstract class EventBase
    {
        private sealed class Subscription
        {
            public SubscriptionToken Token;
            public Delegate Action;
            public Func<object, bool> Filter;
            public ThreadOption Option;
        }

        private readonly List<Subscription> _subscriptions = new();

        public SynchronizationContext SynchronizationContext { get; set; }

        private protected SubscriptionToken Add(Delegate action, ThreadOption option, Func<object, bool> filter)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
                _subscriptions.Add(new Subscription { Token = token, Action = action, Filter = filter, Option = option });
            return token;
        }

        private protected void PublishCore(object payload, Action<Delegate> invoke)
        {
            Subscription[] subs;
            lock (_subscriptions) subs = _subscriptions.ToArray();
            foreach (var s in subs)
            {
                if (s.Filter != null && !s.Filter(payload)) continue;
                var d = s.Action;
                switch (s.Option)
                {
                    case ThreadOption.UIThread when SynchronizationContext != null && SynchronizationContext != SynchronizationContext.Current:
                        SynchronizationContext.Post(_ => invoke(d), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(d));
                        break;
                    default:
                        invoke(d);
                        break;
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Token == token);
        }

        private protected void Unsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var s = _subscriptions.FirstOrDefault(x => Equals(x.Action, action));
                if (s != null) _subscriptions.Remove(s);
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions) return _subscriptions.Any(s => s.Token == token);
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread, false);
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);
        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => Add(action, threadOption, null);
        public virtual void Publish() => PublishCore(null, d => ((Action)d)());
        public virtual void Unsubscribe(Action subscriber) => Unsubscribe((Delegate)subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false);
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter) => Subscribe(action, ThreadOption.PublisherThread, false, filter);
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => Add(action, threadOption, filter == null ? null : p => filter((TPayload)p));
        public virtual void Publish(TPayload payload) => PublishCore(payload, d => ((Action<TPayload>)d)(payload));
        public virtual void Unsubscribe(Action<TPayload> subscriber) => Unsubscribe((Delegate)subscriber);
    }
}
