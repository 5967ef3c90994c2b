// Stand-in for Microsoft.Practices.Prism 4 events (Microsoft.Practices.Prism.Events), written from
// the project's calls. Subscribers are held strongly, whatever keepSubscriberReferenceAlive says,
// until they are unsubscribed. As in Prism 4, a publish runs the subscribers newest first, and
// ThreadOption.UIThread subscribers are queued on the WPF application's dispatcher, and run at once
// where there is no WPF application (tests, servers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Prism 4 also offers BackgroundThread, which this stub lacks.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        readonly Guid token = Guid.NewGuid();

        public bool Equals(SubscriptionToken other) => other != null && token == other.token;
        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);
        public override int GetHashCode() => token.GetHashCode();
    }

    internal static class UIDispatcher
    {
        static bool wpfMissing;

        // The dispatcher of the running WPF application, or null when there is none.
        public static Dispatcher Application()
        {
            if (wpfMissing)
                return null;
            try
            {
                return ApplicationDispatcher();
            }
            catch (Exception e) when (e is FileNotFoundException || e is TypeLoadException)
            {
                // No PresentationFramework (for example tests under Mono).
                wpfMissing = true;
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Dispatcher ApplicationDispatcher() => System.Windows.Application.Current?.Dispatcher;
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        // Each subscription: its token, the subscriber delegate, and how to run it for a payload
        // (null when the filter turns the payload down).
        protected class Subscription
        {
            public SubscriptionToken Token;
            public Delegate Action;
            public Func<object, Action> GetExecution;
        }

        readonly List<Subscription> subscriptions = new List<Subscription>();

        protected SubscriptionToken InternalSubscribe(Subscription subscription)
        {
            subscription.Token = new SubscriptionToken();
            lock (subscriptions)
                subscriptions.Add(subscription);
            return subscription.Token;
        }

        protected void InternalPublish(object payload)
        {
            Subscription[] current;
            lock (subscriptions)
                current = Enumerable.Reverse(subscriptions).ToArray();
            foreach (var execution in current.Select(s => s.GetExecution(payload)).Where(e => e != null).ToList())
                execution();
        }

        protected void InternalUnsubscribe(Predicate<Subscription> match)
        {
            lock (subscriptions)
            {
                var found = subscriptions.FirstOrDefault(s => match(s));
                if (found != null)
                    subscriptions.Remove(found);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            InternalUnsubscribe(s => s.Token.Equals(token));
        }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        public CompositePresentationEvent()
        {
        }

        public SubscriptionToken Subscribe(Action<TPayload> action)
            => Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
            => Subscribe(action, threadOption, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
            => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            return InternalSubscribe(new Subscription
            {
                Action = action,
                GetExecution = published =>
                {
                    var payload = published == null ? default(TPayload) : (TPayload)published;
                    if (filter != null && !filter(payload))
                        return null;
                    switch (threadOption)
                    {
                        case ThreadOption.UIThread:
                            return () =>
                            {
                                var dispatcher = UIDispatcher.Application();
                                if (dispatcher != null) dispatcher.BeginInvoke(action, payload);
                                else action(payload);
                            };
                        default:
                            return () => action(payload);
                    }
                }
            });
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(s => Equals(s.Action, subscriber));
        }
    }
}
