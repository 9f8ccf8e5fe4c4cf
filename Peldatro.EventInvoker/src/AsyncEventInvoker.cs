/*
 * Dispatches each event to every subscribed handler on the thread pool, giving each handler its
 * own serial chain of tasks so one handler's events run in order while different handlers run
 * concurrently. Subscribe and Unsubscribe maintain a concurrent map from handler to its
 * descriptor, and the descriptor doubles as the lock for that handler's state. The private
 * InvokeAsync overload appends an Invoke call to the descriptor's chain, and each Invoke runs the
 * handler, logs its exceptions, then decrements the pending count. When a handler's pending count
 * reaches the limit, new events for it are dropped and a warning is logged, either every time or
 * throttled with processed and dropped counts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Peldatro
{
    //Класс для асинхронного взаимодействия объекта, инициировавшего события, и подписчиков
    public class AsyncEventInvoker<TEventArgs>
    {
        /// <summary>
        /// Per-subscriber limit on events pending, counting the one currently running.
        /// </summary>
        public const int DefaultMaxQueueSize = 30;


        /// <summary>
        /// Keys are delegates, so delegate equality decides whether two subscriptions are the same.
        /// </summary>
        private readonly ConcurrentDictionary<EventHandler<TEventArgs>, SubscriberDescriptor> subscribers = new ConcurrentDictionary<EventHandler<TEventArgs>, SubscriberDescriptor>();

        


        private readonly ILogger logger;
        private readonly string eventName;

        private readonly int maxQueueSize;
        /// <summary>
        /// Zero, the default, logs every dropped event; a positive value throttles the overflow
        /// warning to at most one per interval per subscriber.
        /// </summary>
        private readonly TimeSpan queueOverflowLogInterval;


        public ICollection<EventHandler<TEventArgs>> Subscribers => subscribers.Keys;

        public int TotalQueueSize
        {
            get
            {
                // Each count is read atomically, but the sum is not taken under any lock and may
                // already be out of date.
                return subscribers.Values.Sum(x => x.QueueSize);
            }
        }



        public AsyncEventInvoker(ILogger logger, string eventName, int maxQueueSize = DefaultMaxQueueSize, TimeSpan queueOverflowLogInterval = default)
        {
            if (maxQueueSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxQueueSize));
            }
            if (queueOverflowLogInterval < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(queueOverflowLogInterval));
            }


            this.logger = logger ?? NullLogger.Instance;
            this.eventName = eventName;

            this.maxQueueSize = maxQueueSize;
            this.queueOverflowLogInterval = queueOverflowLogInterval;

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("Создан объект {Object} для события {Event}", nameof(AsyncEventInvoker<TEventArgs>), eventName);
            }
        }


        public void Subscribe(EventHandler<TEventArgs> subscriber)
        {
            // Subscribing an equal delegate twice is ignored, so it still receives each event
            // once.
            subscribers.TryAdd(subscriber, new SubscriberDescriptor());
        }

        public void Unsubscribe(EventHandler<TEventArgs> subscriber)
        {
            if (subscriber == null)
            {
                return;
            }
            if (subscribers.TryRemove(subscriber, out SubscriberDescriptor descriptor))
            {
                // Setting the flag under the descriptor lock makes already queued Invoke calls
                // skip the handler and makes callers holding this descriptor return early.
                lock (descriptor)
                {
                    descriptor.Unsubscribed = true;
                }
            }
        }


        
        public void InvokeAsync(object sender, TEventArgs e)
        {
            // Subscribers added or removed while this loop runs may or may not receive the event.
            foreach (var subscriber in subscribers)
            {
                InvokeAsync(sender, e, subscriber.Key, subscriber.Value);
            }
        }

        public void InvokeAsync(object sender, TEventArgs e, EventHandler<TEventArgs> subscriber)
        {
            if (subscribers.TryGetValue(subscriber, out SubscriberDescriptor descriptor))
            {
                InvokeAsync(sender, e, subscriber, descriptor);
            }
        }


        private void InvokeAsync(object sender, TEventArgs e, EventHandler<TEventArgs> subscriber, SubscriberDescriptor descriptor)
        {
            lock (descriptor)
            {
                if (descriptor.Unsubscribed)
                {
                    return;
                }

                // Increments happen only here, under the lock and below the limit, so equality is
                // enough: with the default 30, the 31st pending event is dropped.
                if (descriptor.QueueSize == maxQueueSize)
                {
                    if (queueOverflowLogInterval == default)
                    {
                        logger.LogWarning("Переполнение очереди событий {Event}. Источник события: {Sender}. Подписчик: {Subscriber}. Размер очереди: {CurrentQueueSize}/{MaxQueueSize}.", eventName, sender, subscriber.Target ?? subscriber.Method.DeclaringType, descriptor.QueueSize, maxQueueSize);
                    }
                    else
                    {
                        descriptor.DroppedEventCount++;
                        LogQueueOverflowIfNeeded(sender, subscriber, descriptor);
                    }
                    return;
                }
                Interlocked.Increment(ref descriptor.QueueSizeField);
                // A count of 1 means Invoke emptied the chain and set Queue to null under this
                // same lock, so a new task must start; otherwise the continuation keeps events in
                // arrival order.
                if (descriptor.QueueSize == 1)
                {
                    descriptor.Queue = Task.Run(() => Invoke(sender, e, subscriber, descriptor));
                }
                else
                {
                    descriptor.Queue = descriptor.Queue.ContinueWith(_ => Invoke(sender, e, subscriber, descriptor));
                }

                // Once anything was dropped, accepted events also give the throttled summary a
                // chance to be written.
                if (descriptor.DroppedEventCount > 0)
                {
                    LogQueueOverflowIfNeeded(sender, subscriber, descriptor);
                }
            }
        }

        private void Invoke(object sender, TEventArgs e, EventHandler<TEventArgs> subscriber, SubscriberDescriptor descriptor)
        {
            // The flag is read under the lock but the handler runs outside it, so a slow handler
            // does not block InvokeAsync callers.
            bool unsubscribed = false;
            lock (descriptor)
            {
                unsubscribed = descriptor.Unsubscribed;
            }
            if (!unsubscribed)
            {
                try
                {
                    subscriber.Invoke(sender, e);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Ошибка обработки события {Event}. Источник события: {Sender}. Подписчик: {Subscriber}.", eventName, sender, subscriber.Target ?? subscriber.Method.DeclaringType);
                }
            }


            // Decrementing and clearing the chain in one locked step keeps the count check in
            // InvokeAsync consistent with whether a chain exists.
            lock (descriptor)
            {
                descriptor.ProcessedEventCount++;
                Interlocked.Decrement(ref descriptor.QueueSizeField);
                if (descriptor.QueueSize == 0)
                {
                    descriptor.Queue = null;
                }
            }
        }


        private void LogQueueOverflowIfNeeded(object sender, EventHandler<TEventArgs> subscriber, SubscriberDescriptor descriptor)
        {
            // The timestamp starts when the descriptor is created, so the first throttled warning
            // comes at least one interval after subscribing.
            var timeInterval = DateTime.UtcNow - descriptor.QueueOverflowLogTimeUtc;
            if (timeInterval < queueOverflowLogInterval)
            {
                return;
            }

            logger.LogWarning("Переполнение очереди событий {Event}. Источник события: {Sender}. Подписчик: {Subscriber}. Размер очереди: {CurrentQueueSize}/{MaxQueueSize}. За время {TimeInterval} подписчиком обработано событий: {ProcessedEventCount}, отброшено событий: {DroppedEventCount}.", eventName, sender, subscriber.Target ?? subscriber.Method.DeclaringType, descriptor.QueueSize, maxQueueSize, ClearMilliseconds(timeInterval), descriptor.ProcessedEventCount, descriptor.DroppedEventCount);

            descriptor.QueueOverflowLogTimeUtc = DateTime.UtcNow;
            descriptor.ProcessedEventCount = 0;
            descriptor.DroppedEventCount = 0;
        }

        private static TimeSpan ClearMilliseconds(TimeSpan ts)
        {
            // Drops the sub-second part, so 1.75 seconds is logged as 00:00:01.
            return new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
        }


        private class SubscriberDescriptor
        {
            /// <summary>
            /// CompareExchange with equal arguments is used as an atomic read.
            /// </summary>
            public int QueueSize => Interlocked.CompareExchange(ref QueueSizeField, 0, 0);
            public DateTime QueueOverflowLogTimeUtc = DateTime.UtcNow;

            public Task Queue;
            public int QueueSizeField;


            public bool Unsubscribed;

            /// <summary>
            /// Counts since the last throttled warning, reset after each one.
            /// </summary>
            public long ProcessedEventCount;
            public long DroppedEventCount;
        }
    }
}
