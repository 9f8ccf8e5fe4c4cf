/*
 * Adds a raw motion-data event to a general alarm. Handlers are kept in an async invoker that is
 * created on first use, and each add or remove also calls Start or Stop. The overridden subscriber
 * check counts these handlers as well as alarm subscribers. Incoming data is forwarded with the
 * camera as sender. After disposal, subscription changes and data are ignored.
 */
using Peldatro.AlarmListeners;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Reflection;

namespace Peldatro.Camera
{
        public class MotionDetectorAlarm : GeneralAlarm, IMotionDetectorAlarm
        {
            private readonly Lazy<AsyncEventInvoker<MotionDetectorDataReceivedEventArgs>> dataReceivedInvoker;

            public event EventHandler<MotionDetectorDataReceivedEventArgs> DataReceived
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

            /// <summary>
            /// IsValueCreated is checked first, so counting subscribers never creates the invoker.
            /// </summary>
            protected override bool AlarmListenerHasSubscribers =>
                base.AlarmListenerHasSubscribers ||
                (dataReceivedInvoker.IsValueCreated && dataReceivedInvoker.Value.Subscribers.Count > 0);

            protected void OnDataReceived(object sender, MotionDetectorDataReceivedEventArgs args)
            {
                lock (InternalDisposeLockObject)
                {
                    if (IsDisposed)
                        return;

                    // If no handler has been added or removed yet, the invoker does not exist and
                    // the data is dropped.
                    if (dataReceivedInvoker.IsValueCreated)
                        dataReceivedInvoker.Value.InvokeAsync(Camera, args);
                }
            }

            /// <summary>
            /// True only when the listener type exists, carries the raw-data attribute, and that
            /// attribute lists this alarm type; if any step yields null, the result is false.
            /// </summary>
            public bool DataReceivedSupported =>
                GetAlarmListenerType()
                    ?.GetCustomAttribute<AlarmListenerRawDataReceivedSupportedAttribute>()
                    ?.AlarmTypes
                    .Contains(AlarmType) == true;

            public MotionDetectorAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger)
                : base(alarmType, camera, logger)
            {
                dataReceivedInvoker = new Lazy<AsyncEventInvoker<MotionDetectorDataReceivedEventArgs>>(
                    () => new AsyncEventInvoker<MotionDetectorDataReceivedEventArgs>(logger, alarmType + "." + nameof(DataReceived)));
            }
    }
}
