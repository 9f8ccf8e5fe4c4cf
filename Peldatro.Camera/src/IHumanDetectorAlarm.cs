/*
 * Adds a detected-objects event to the general alarm. Subscribers are kept in a lazily created
 * async invoker, and each add or remove calls start and stop hooks that derived classes override
 * to run the actual receiver. Derived code reports detections through OnDetectedObjectsReceived,
 * which passes them to subscribers with the camera as sender unless the alarm is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Peldatro.Camera
{
    public interface IHumanDetectorAlarm : IGeneralAlarm
    {
        event EventHandler<DetectedObjectsReceivedEventArgs> DetectedObjectsReceived;
    }

    public class HumanDetectorAlarm : GeneralAlarm, IHumanDetectorAlarm
    {
        private readonly Lazy<AsyncEventInvoker<DetectedObjectsReceivedEventArgs>> detectedObjectsReceivedInvoker;

        public event EventHandler<DetectedObjectsReceivedEventArgs> DetectedObjectsReceived
        {
            add
            {
                // Uses the same lock as OnDetectedObjectsReceived, so changes to the subscriber
                // list and deliveries do not overlap.
                lock (InternalDisposeLockObject)
                {
                    detectedObjectsReceivedInvoker.Value.Subscribe(value);
                    // The hook runs on every subscription, not only the first; overrides can check
                    // DetectedObjectsReceiverHasSubscribers.
                    DetectedObjectsReceiverStart();
                }
            }
            remove
            {
                lock (InternalDisposeLockObject)
                {
                    detectedObjectsReceivedInvoker.Value.Unsubscribe(value);
                    // Called after unsubscribing, so the subscriber count already excludes the
                    // removed handler.
                    DetectedObjectsReceiverStop();
                }
            }
        }

        protected virtual bool DetectedObjectsReceiverHasSubscribers
        {
            get
            {
                // Checking IsValueCreated first avoids creating the invoker just to find it empty.
                return detectedObjectsReceivedInvoker.IsValueCreated &&
                    detectedObjectsReceivedInvoker.Value.Subscribers.Count > 0;
            }
        }

        protected void OnDetectedObjectsReceived(object sender, DetectedObjectsReceivedEventArgs args)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                if (detectedObjectsReceivedInvoker.IsValueCreated)
                {
                    // The sender argument is ignored; handlers always receive Camera as sender.
                    detectedObjectsReceivedInvoker.Value.InvokeAsync(Camera, args);
                }
            }

        }

        public HumanDetectorAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger) :
            base(alarmType, camera, logger)
        {
            // The invoker is named by the alarm type plus ".DetectedObjectsReceived" and given the
            // logger.
            detectedObjectsReceivedInvoker = new Lazy<AsyncEventInvoker<DetectedObjectsReceivedEventArgs>>(
                () => new AsyncEventInvoker<DetectedObjectsReceivedEventArgs>(
                    logger, alarmType + ".DetectedObjectsReceived"));
        }

        protected virtual void DetectedObjectsReceiverStart()
        {
        }

        protected virtual void DetectedObjectsReceiverStop()
        {
        }
    }

    public class DetectedObjectsReceivedEventArgs : EventArgs
    {
        public ReadOnlyCollection<Rectangle> Objects { get; private set; }
        public Size Resolution { get; private set; }

        public DetectedObjectsReceivedEventArgs()
        {
            // With no data, Objects is an empty list and Resolution keeps its default zero size.
            Objects = new List<Rectangle>().AsReadOnly();
        }

        public DetectedObjectsReceivedEventArgs(ReadOnlyCollection<Rectangle> objects, Size resolution)
        {
            this.Objects = objects;
            this.Resolution = resolution;
        }

    }
}
