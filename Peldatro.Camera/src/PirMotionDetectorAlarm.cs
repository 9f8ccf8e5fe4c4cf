/*
 * Gives a general alarm an extra event carrying raw PIR motion data. Handlers go to an async
 * invoker that is built lazily on the first add or remove. Each add calls Start and each remove
 * calls Stop, both under the dispose lock, and once disposed both are ignored.
 * AlarmListenerHasSubscribers is widened to include these handlers. Data reaching OnDataReceived
 * is passed on with Camera as the sender, not the incoming sender.
 */
using Peldatro.AlarmListeners;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Reflection;

namespace Peldatro.Camera
{
        public class PirMotionDetectorAlarm : GeneralAlarm, IPirMotionDetectorAlarm
        {
            private readonly Lazy<AsyncEventInvoker<PirMotionDetectorDataReceivedEventArgs>> dataReceivedInvoker;

            public event EventHandler<PirMotionDetectorDataReceivedEventArgs> DataReceived
            {
                add
                {
                    lock (InternalDisposeLockObject)
                    {
                        if (IsDisposed)
                            return;

                        dataReceivedInvoker.Value.Subscribe(value);

                        Start();
                    }
                }
                remove
                {
                    lock (InternalDisposeLockObject)
                    {
                        if (IsDisposed)
                            return;

                        dataReceivedInvoker.Value.Unsubscribe(value);

                        Stop();
                    }
                }
            }

            protected override bool AlarmListenerHasSubscribers =>
                base.AlarmListenerHasSubscribers ||
                (dataReceivedInvoker.IsValueCreated && dataReceivedInvoker.Value.Subscribers.Count > 0);

            protected void OnDataReceived(object sender, PirMotionDetectorDataReceivedEventArgs args)
            {
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                        return;

                    // Skipped when no handler has ever been added or removed, since the invoker
                    // does not exist yet.
                    if (dataReceivedInvoker.IsValueCreated)
                        dataReceivedInvoker.Value.InvokeAsync(Camera, args);
                }
            }

            /// <summary>
            /// Any null along the chain makes the comparison with true yield false.
            /// </summary>
            public bool DataReceivedSupported =>
                GetAlarmListenerType()
                    ?.GetCustomAttribute<AlarmListenerRawDataReceivedSupportedAttribute>()
                    ?.AlarmTypes
                    .Contains(AlarmType) == true;

            public PirMotionDetectorAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
                : base(alarmType, camera, logger)
            {
                // The invoker is named by joining the alarm type with "DataReceived", and it is
                // built only when first needed.
                dataReceivedInvoker = new Lazy<AsyncEventInvoker<PirMotionDetectorDataReceivedEventArgs>>(
                    () => new AsyncEventInvoker<PirMotionDetectorDataReceivedEventArgs>(logger, alarmType + "." + nameof(DataReceived)));
            }
    }
}
