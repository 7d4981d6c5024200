// Stand-in for Prism (not served here): IEventAggregator and EventAggregator, one event instance per event type.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e))
                    _events[typeof(TEventType)] = e = new TEventType { SynchronizationContext = _context };
                return (TEventType)e;
            }
        }
    }

    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;
        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction) => _unsubscribe = unsubscribeAction;
        public void Dispose() { _unsubscribe?.Invoke(this); _unsubscribe = null; }
    }
}
