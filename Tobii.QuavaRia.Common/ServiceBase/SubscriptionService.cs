using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Tobii.QuavaRia.Common.ServiceBase
{
    /// <summary>
    /// Base of a duplex service whose clients subscribe to events by id. FireEvent sends an event
    /// to every callback channel subscribed to it; a channel that fails is dropped.
    /// </summary>
    public abstract class SubscriptionService<TCallback, TEventId>
        where TCallback : class, ISubscriptionCallback<TEventId>
    {
        private readonly IErrorReportingService _errorReportingService;
        private readonly Dictionary<TEventId, List<TCallback>> _subscribers = new Dictionary<TEventId, List<TCallback>>();
        private readonly object _lock = new object();

        protected SubscriptionService(IErrorReportingService errorReportingService)
        {
            _errorReportingService = errorReportingService;
        }

        /// <summary>
        /// Occurs when a channel subscribes to or unsubscribes from an event.
        /// </summary>
        public event EventHandler<SubscriptionsChangedEventArgs> SubscribersChanged;

        /// <summary>
        /// The callback channel of the calling client.
        /// </summary>
        protected virtual TCallback GetCallbackChannel()
        {
            return OperationContext.Current.GetCallbackChannel<TCallback>();
        }

        public virtual void Subscribe(TEventId eventId)
        {
            var callback = GetCallbackChannel();
            int count;
            lock (_lock)
            {
                List<TCallback> callbacks;
                if (!_subscribers.TryGetValue(eventId, out callbacks))
                {
                    callbacks = new List<TCallback>();
                    _subscribers.Add(eventId, callbacks);
                }
                if (callbacks.Contains(callback))
                    return;
                callbacks.Add(callback);
                count = callbacks.Count;
            }
            OnSubscribersChanged(eventId, count);
        }

        public virtual void Unsubscribe(TEventId eventId)
        {
            var callback = GetCallbackChannel();
            if (!Remove(eventId, callback))
                return;
            OnSubscribersChanged(eventId, SubscriberCount(eventId));
        }

        /// <summary>
        /// Number of channels subscribed to the event.
        /// </summary>
        public int SubscriberCount(TEventId eventId)
        {
            lock (_lock)
            {
                List<TCallback> callbacks;
                return _subscribers.TryGetValue(eventId, out callbacks) ? callbacks.Count : 0;
            }
        }

        public void FireEvent(TEventId eventId, params object[] args)
        {
            List<TCallback> callbacks;
            lock (_lock)
            {
                if (!_subscribers.TryGetValue(eventId, out callbacks) || callbacks.Count == 0)
                    return;
                callbacks = callbacks.ToList();
            }

            foreach (var callback in callbacks)
            {
                try
                {
                    callback.OnEvent(eventId, args);
                }
                catch (Exception ex)
                {
                    _errorReportingService.LogWarnFormat(ex, "Event {0} could not be delivered; the subscriber is removed.", eventId);
                    if (Remove(eventId, callback))
                        OnSubscribersChanged(eventId, SubscriberCount(eventId));
                }
            }
        }

        private bool Remove(TEventId eventId, TCallback callback)
        {
            lock (_lock)
            {
                List<TCallback> callbacks;
                return _subscribers.TryGetValue(eventId, out callbacks) && callbacks.Remove(callback);
            }
        }

        private void OnSubscribersChanged(TEventId eventId, int subscriberCount)
        {
            var handler = SubscribersChanged;
            if (handler != null)
                handler(this, new SubscriptionsChangedEventArgs(eventId, subscriberCount));
        }

        /// <summary>
        /// Tells which event's subscribers changed and how many there are now.
        /// </summary>
        public class SubscriptionsChangedEventArgs : EventArgs
        {
            public SubscriptionsChangedEventArgs(TEventId eventId, int subscriberCount)
            {
                EventId = eventId;
                SubscriberCount = subscriberCount;
            }

            public TEventId EventId { get; private set; }

            public int SubscriberCount { get; private set; }
        }
    }
}
