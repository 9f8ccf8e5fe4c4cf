/*
 * Adds people-count events to the general alarm through two lazily created async invokers:
 * PeopleCountReceived, whose subscriptions drive start and stop hooks for the actual receiver, and
 * PeopleCountReceivedObserve, whose subscriptions do not. Derived code reports each count through
 * OnPeopleCountReceived, which sends the same data to both groups with the camera as sender and
 * drops it after disposal.
 */
using System;

namespace Peldatro.Camera
{
    public interface IPeopleCountingAlarm : IGeneralAlarm
    {
        event EventHandler<PeopleCountReceivedEventArgs> PeopleCountReceived;
        event EventHandler<PeopleCountReceivedEventArgs> PeopleCountReceivedObserve;
    }

    public class PeopleCountReceivedEventArgs : EventArgs
    {
        public PeopleCountType Type { get; }
        public UInt64 Count { get; }

        public PeopleCountReceivedEventArgs(PeopleCountType type, UInt64 count)
        {
            Type = type;
            Count = count;
        }

        public override string ToString()
        {
            // Uses the runtime type name, so a derived class shows its own name, e.g.
            // "PeopleCountReceivedEventArgs(Type=..., Count=5)".
            return string.Format("{0}({1}={2}, {3}={4})",
                GetType().Name, nameof(Type), Type, nameof(Count), Count);
        }
    }

    public class PeopleCountingAlarm : GeneralAlarm, IPeopleCountingAlarm
    {
        private readonly Lazy<AsyncEventInvoker<PeopleCountReceivedEventArgs>> peopleCountReceivedInvoker;
        private readonly Lazy<AsyncEventInvoker<PeopleCountReceivedEventArgs>> peopleCountReceivedObserveInvoker;

        public event EventHandler<PeopleCountReceivedEventArgs> PeopleCountReceived
        {
            add 
            {
                lock (InternalDisposeLockObject)
                {
                    peopleCountReceivedInvoker.Value.Subscribe(value);
                    // Runs on every subscription, not only the first; overrides can use
                    // PeopleCountReceiverHasSubscribers to decide what to do.
                    PeopleCountReceiverStart();
                }
            }
            remove
            {
                lock (InternalDisposeLockObject)
                {
                    peopleCountReceivedInvoker.Value.Unsubscribe(value);
                    // Runs after unsubscribing, so the subscriber count already excludes the
                    // removed handler.
                    PeopleCountReceiverStop();
                }
            }
        }

        public event EventHandler<PeopleCountReceivedEventArgs> PeopleCountReceivedObserve
        {
            add
            {
                lock (InternalDisposeLockObject)
                {
                    // Observer subscriptions call neither hook, so they never trigger
                    // PeopleCountReceiverStart by themselves.
                    peopleCountReceivedObserveInvoker.Value.Subscribe(value);
                }
            }
            remove
            {
                lock (InternalDisposeLockObject)
                {
                    peopleCountReceivedObserveInvoker.Value.Unsubscribe(value);
                }
            }
        }

        protected virtual bool PeopleCountReceiverHasSubscribers
        {
            get
            {
                // Counts only main subscribers, not observers; checking IsValueCreated first
                // avoids creating an empty invoker.
                return peopleCountReceivedInvoker.IsValueCreated &&
                    peopleCountReceivedInvoker.Value.Subscribers.Count > 0;
            }
        }

        protected void OnPeopleCountReceived(object sender, PeopleCountReceivedEventArgs args)
        {
            // Uses the same lock as the subscription accessors, so the handler lists cannot change
            // while the dispatch calls run.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                if (peopleCountReceivedInvoker.IsValueCreated)
                {
                    // The sender argument is ignored and both invokers receive Camera as sender;
                    // an invoker that was never created means nobody subscribed to that event.
                    peopleCountReceivedInvoker.Value.InvokeAsync(Camera, args);
                }
                if (peopleCountReceivedObserveInvoker.IsValueCreated)
                {
                    peopleCountReceivedObserveInvoker.Value.InvokeAsync(Camera, args);
                }
            }
        }

        public PeopleCountingAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger)
            : base(alarmType, camera, logger)
        {
            // Each invoker is named by the alarm type plus its event name and given the logger.
            peopleCountReceivedInvoker = new Lazy<AsyncEventInvoker<PeopleCountReceivedEventArgs>>(
                () => new AsyncEventInvoker<PeopleCountReceivedEventArgs>(logger, alarmType + ".PeopleCountReceived"));
            peopleCountReceivedObserveInvoker = new Lazy<AsyncEventInvoker<PeopleCountReceivedEventArgs>>(
                () => new AsyncEventInvoker<PeopleCountReceivedEventArgs>(logger, alarmType + ".PeopleCountReceivedObserve"));
        }

        protected virtual void PeopleCountReceiverStart()
        { }

        protected virtual void PeopleCountReceiverStop()
        {}
    }
}
