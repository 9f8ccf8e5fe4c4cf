/*
 * Sits between an alarm source and one subscriber and keeps each alarm index, once reported on,
 * from being reported off before its minimum duration has passed. Every index has its own state. A
 * repeated status is dropped, and an on event is timestamped and forwarded at once. An early off
 * event is held by a one-shot timer for the remaining time. The timer callback forwards the held
 * off only if the input is still off; changes made while the timer runs are recorded but not
 * forwarded. Both paths share one lock.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Peldatro.Camera
{
    public class EnsureMinDurationAlarmTransformation : SafeDisposable
    {
        /// <summary>
        /// Idle means nothing is held. Started means an off event is held by the timer. Expired
        /// means the timer has fired, so the next off is forwarded without a new wait.
        /// </summary>
        private enum TimerStatus
        {
            Idle,
            Started, 
            Expired 
        }

        private class AlarmState
        {
            public bool inputAlarmStatus;
            public DateTimeOffset alarmActivationTimestamp;
            public ITimer timer;
            public TimerStatus timerStatus;
            public object eventSender;
            public AlarmStatusChangedArgs eventArgs;
        }

        private readonly AsyncEventInvoker<AlarmStatusChangedArgs> outputEventHandlerInvoker;
        private readonly List<TimeSpan> minAlarmDurations;
        private readonly Dictionary<ushort, AlarmState> alarmStates = new Dictionary<ushort, AlarmState>();
        private readonly TimeProvider timeProvider;

        public EnsureMinDurationAlarmTransformation(EventHandler<AlarmStatusChangedArgs> outputEventHandler, IList<ushort> minAlarmDurations, ILogger logger, TimeProvider timeProvider = null) : base(logger)
        {
            if (outputEventHandler == null)
                throw new ArgumentNullException(nameof(outputEventHandler));

            if (minAlarmDurations == null)
                throw new ArgumentNullException(nameof(minAlarmDurations));

            if (minAlarmDurations.Count == 0)
                throw new ArgumentException("Коллекция не может быть пустой.", nameof(minAlarmDurations));

            outputEventHandlerInvoker = new AsyncEventInvoker<AlarmStatusChangedArgs>(logger, "AlarmStatusChanged");
            outputEventHandlerInvoker.Subscribe(outputEventHandler);

            // Durations arrive in whole seconds, one entry per alarm index.
            this.minAlarmDurations = minAlarmDurations.Select(x => TimeSpan.FromSeconds(x)).ToList();
            this.timeProvider = timeProvider ?? TimeProvider.System;
        }

        private bool inputEventHandlerRunning;

        public void InputEventHandler(object sender, AlarmStatusChangedArgs e)
        {
            if (e == null)
                throw new ArgumentNullException(nameof(e));

            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                // Other threads wait on the lock, so this flag only trips on a nested call from
                // the thread that is already inside, such as a handler calling back on that
                // thread.
                if (inputEventHandlerRunning)
                    throw new InvalidOperationException("Предыдущий вызов метода еще не завершился.");

                inputEventHandlerRunning = true;
                try
                {
                    var state = alarmStates.GetOrCreate(e.AlarmIndex);

                    if (e.IsAlarmOn == state.inputAlarmStatus)
                        return;

                    state.inputAlarmStatus = e.IsAlarmOn;

                    // While a delayed off is pending, new statuses only update the record, and
                    // TimerCallback reads it to decide what to forward.
                    if (state.timerStatus == TimerStatus.Started)
                        return;

                    if (state.inputAlarmStatus)
                    {
                        state.alarmActivationTimestamp = timeProvider.GetUtcNow();
                    }
                    else if (state.timerStatus != TimerStatus.Expired)
                    {
                        // Indexes past the end of the list use the first entry: with durations [5,
                        // 10], index 3 gets 5 s.
                        var configuredMinAlarmDuration = e.AlarmIndex < minAlarmDurations.Count ?
                            minAlarmDurations[e.AlarmIndex] :
                            minAlarmDurations[0];

                        // Example: with a 30 s minimum and an off event 10 s after activation, the
                        // timer is armed for 20 s. An off event at 30 s or later passes straight
                        // through.
                        var minAlarmDuration = configuredMinAlarmDuration - (timeProvider.GetUtcNow() - state.alarmActivationTimestamp);

                        if (minAlarmDuration > TimeSpan.Zero)
                        {
                            if (state.timer == null)
                                state.timer = timeProvider.CreateTimer(TimerCallback, state, minAlarmDuration, Timeout.InfiniteTimeSpan);
                            else
                                state.timer.Change(minAlarmDuration, Timeout.InfiniteTimeSpan);

                            state.timerStatus = TimerStatus.Started;
                            state.eventSender = sender;
                            // The args of this off event are kept and forwarded later, even if
                            // further changes arrive before the timer fires.
                            state.eventArgs = e;

                            return;
                        }
                    }

                    state.timerStatus = TimerStatus.Idle;

                    outputEventHandlerInvoker.InvokeAsync(sender, e);
                }
                finally
                {
                    inputEventHandlerRunning = false;
                }
            }
        }

        private void TimerCallback(object state)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                    return;

                var s = (AlarmState)state;

                s.timerStatus = TimerStatus.Expired;

                // If the input came back on meanwhile, nothing is sent and the state stays
                // Expired. The subscriber therefore still sees on, and the next off is forwarded
                // at once.
                if (!s.inputAlarmStatus)
                    outputEventHandlerInvoker.InvokeAsync(s.eventSender, s.eventArgs);
            }
        }

        #region Implementation of 'IDisposable'

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var state in alarmStates.Values)
                    state.timer?.Dispose();
            }
        }

        #endregion
    }
}
