/*
 * Wraps one BaseAlarmListener, which it owns, and reports its alarms as a single alarm at index 0.
 * That alarm is on while any inner index is on and goes off once none is. Raw data, Start, Stop
 * and Dispose are passed straight through to the inner listener.
 */
using Peldatro.Camera;

using VideoSource;

namespace Peldatro.AlarmListeners
{
    /// <summary>
    /// Агрегирующая прослушка тревоги, всегда порождающая идет события с индексом тревоги 0.
    /// </summary>
    public sealed class MergingAlarmListener : BaseAlarmListener
    {
        BaseAlarmListener alarmListener;

        /// <inheritdoc/>
        public override AlarmType AlarmType => alarmListener.AlarmType;

        /// <inheritdoc/>
        protected override void DoStart()
        {
            alarmListener.Start();
        }

        /// <inheritdoc/>
        protected override void DoStop()
        {
            alarmListener.Stop();
            // Forgets index 0 without raising an off event.
            ClearAlarmStatuses(false);
        }

        /// <inheritdoc/>
        protected internal override AlarmStatusChangedArgs CreateAlarmOffEventArgs(ushort alarmIndex)
        {
            return alarmListener.CreateAlarmOffEventArgs(alarmIndex);
        }

        private void AlarmStatusChangedEventHandler(object sender, AlarmStatusChangedArgs e)
        {
            // The args object is changed in place, so inner handlers that run after this one also
            // see index 0.
            e.AlarmIndex = 0;

            // Example: inner indices 1 and 2 are on, then 1 goes off. The inner map still shows 2
            // on, so nothing happens. When 2 goes off, index 0 goes off. Repeated on events raise
            // nothing.
            if (e.IsAlarmOn || !alarmListener.IsAlarmOn())
                UpdateAlarmStatus(e);
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="alarmListener">Прослушка сырых данных.</param>
        public MergingAlarmListener(BaseAlarmListener alarmListener)
            : base(alarmListener.ConString)
        {
            this.alarmListener = alarmListener;

            this.alarmListener.AlarmStatusChanged += AlarmStatusChangedEventHandler;
            this.alarmListener.RawDataReceived += OnRawDataReceived;
        }

        /// <summary>
        /// Выполняет освобождение неуправляемых ресурсов, занятых объектом.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (alarmListener != null)
                {
                    alarmListener.RawDataReceived -= OnRawDataReceived;
                    alarmListener.AlarmStatusChanged -= AlarmStatusChangedEventHandler;
                    alarmListener.Dispose();
                }
            }
        }
    }
}
