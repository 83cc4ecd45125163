// Stands in for the event broker of the Composite UI Application Block: topics, publication scopes, UI-thread delivery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope
    {
        Global,
        WorkItem,
        Descendants
    }

    /// <summary>
    /// This stub has only two thread options; the library also offers Background, which delivers
    /// the event on a background thread.
    /// </summary>
    public enum ThreadOption
    {
        Publisher,
        UserInterface
    }

    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic) : this(topic, PublicationScope.Global)
        {
        }

        public EventPublicationAttribute(string topic, PublicationScope scope)
        {
            Topic = topic;
            Scope = scope;
        }

        public string Topic { get; }
        public PublicationScope Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) : this(topic, ThreadOption.Publisher)
        {
        }

        public EventSubscriptionAttribute(string topic, ThreadOption thread)
        {
            Topic = topic;
            Thread = thread;
        }

        public string Topic { get; }
        public ThreadOption Thread { get; }
    }

    internal sealed class Publication
    {
        internal EventBrokerService Broker;
        internal string Topic;
        internal object Publisher;
        internal EventInfo Event;
        internal Delegate Handler;
        internal WorkItem WorkItem;
        internal PublicationScope Scope;

        public void Fire(object sender, object e)
        {
            Broker.Fire(this, sender, e);
        }
    }

    internal sealed class Subscription
    {
        internal string Topic;
        internal object Subscriber;
        internal MethodInfo Method;
        internal WorkItem WorkItem;
        internal ThreadOption Thread;
        internal SynchronizationContext Context;
        internal int ThreadId;
    }

    internal sealed class EventBrokerService
    {
        private static readonly MethodInfo FireMethod = typeof(Publication).GetMethod(nameof(Publication.Fire));
        private readonly List<Publication> _publications = new List<Publication>();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private static SynchronizationContext _uiContext;
        private static int _uiThreadId;

        internal static void CaptureUserInterface()
        {
            if (_uiContext != null)
                return;
            _uiContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            _uiThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        internal void Register(object item, WorkItem workItem)
        {
            const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var type = item.GetType();
            foreach (var ev in type.GetEvents(members).Where(Builder.Own))
            {
                foreach (EventPublicationAttribute a in Attribute.GetCustomAttributes(ev, typeof(EventPublicationAttribute), true))
                {
                    var publication = new Publication { Broker = this, Topic = a.Topic, Publisher = item, Event = ev, WorkItem = workItem, Scope = a.Scope };
                    publication.Handler = Delegate.CreateDelegate(ev.EventHandlerType, publication, FireMethod, false);
                    if (publication.Handler == null)
                        continue;
                    ev.GetAddMethod(true).Invoke(item, new object[] { publication.Handler });
                    lock (_publications)
                        _publications.Add(publication);
                }
            }
            foreach (var method in type.GetMethods(members).Where(Builder.Own))
            {
                foreach (EventSubscriptionAttribute a in Attribute.GetCustomAttributes(method, typeof(EventSubscriptionAttribute), true))
                {
                    if (method.GetParameters().Length != 2)
                        continue;
                    var current = SynchronizationContext.Current;
                    var subscription = new Subscription
                    {
                        Topic = a.Topic,
                        Subscriber = item,
                        Method = method,
                        WorkItem = workItem,
                        Thread = a.Thread,
                        Context = current is WindowsFormsSynchronizationContext ? current : _uiContext,
                        ThreadId = current is WindowsFormsSynchronizationContext ? Thread.CurrentThread.ManagedThreadId : _uiThreadId
                    };
                    lock (_subscriptions)
                        _subscriptions.Add(subscription);
                }
            }
        }

        internal void Unregister(object item)
        {
            List<Publication> removed;
            lock (_publications)
            {
                removed = _publications.Where(p => p.Publisher == item).ToList();
                _publications.RemoveAll(p => p.Publisher == item);
            }
            foreach (var p in removed)
                p.Event.GetRemoveMethod(true).Invoke(item, new object[] { p.Handler });
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Subscriber == item);
        }

        internal void Fire(Publication publication, object sender, object e)
        {
            if (Microsoft.Practices.SmartClient.Library.PublishBehavior.Suppresses(publication.Publisher))
                return;
            List<Subscription> targets;
            lock (_subscriptions)
                targets = _subscriptions.Where(s => s.Topic == publication.Topic && InScope(publication, s.WorkItem)).ToList();
            // Only the first subscriber exception is kept and rethrown here, unlike the library,
            // which gathers every subscriber's exception into one EventTopicException.
            Exception first = null;
            foreach (var s in targets)
            {
                var argType = s.Method.GetParameters()[1].ParameterType;
                if (e != null ? !argType.IsInstanceOfType(e) : argType.IsValueType)
                    continue;
                var args = new[] { sender, e };
                try
                {
                    if (s.Thread == ThreadOption.UserInterface && Thread.CurrentThread.ManagedThreadId != s.ThreadId)
                    {
                        Exception inner = null;
                        s.Context.Send(_ =>
                        {
                            try
                            {
                                Invoke(s, args);
                            }
                            catch (Exception ex)
                            {
                                inner = ex;
                            }
                        }, null);
                        if (inner != null)
                            throw inner;
                    }
                    else
                    {
                        Invoke(s, args);
                    }
                }
                catch (Exception ex)
                {
                    first = first ?? ex;
                }
            }
            if (first != null)
                ExceptionDispatchInfo.Capture(first).Throw();
        }

        private static void Invoke(Subscription s, object[] args)
        {
            try
            {
                s.Method.Invoke(s.Subscriber, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private static bool InScope(Publication publication, WorkItem subscriber)
        {
            switch (publication.Scope)
            {
                case PublicationScope.WorkItem:
                    return subscriber == publication.WorkItem;
                case PublicationScope.Descendants:
                    for (var wi = subscriber; wi != null; wi = wi.Parent)
                    {
                        if (wi == publication.WorkItem)
                            return true;
                    }
                    return false;
                default:
                    return true;
            }
        }
    }
}
