/*
 * Turns recorder notifications for one camera into application events and passes them to the
 * shared application event hub. Each instance is tied to one record type and one camera device.
 * The recorder's state and I/O error callbacks read the device's connection string, channel name
 * and MAC address at call time. They wrap these in a CamInfoForEvent, pick an event class and send
 * it through OnEvent. Start and stop mappings mirror each other, and ServerRequest or an unknown
 * record type throws instead of publishing.
 */
using System;
using Peldatro.ApplicationLog;
using System.Threading;
using VideoSource;
using Peldatro.Camera;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.VideoCamRecord
{
    public class EventPublish : IEventPublisher
    {
        /// <summary>
        /// Fixed for the life of the instance; it decides which start and stop event classes
        /// RecorderStateChanged publishes.
        /// </summary>
        private readonly RecordType recordType;
        private readonly IAMCamera device;

        /// <summary>
        /// Rejects a device whose connection string or channel name is null, because every event
        /// built later reads conString.ip, conString.channel and ChannelName. The parameter names
        /// in the exceptions refer to device members, not to this constructor's parameters.
        /// </summary>
        public EventPublish(RecordType recordType, IAMCamera device)
        {
            if (device.conString == null)
            {
                throw new ArgumentNullException("conString");
            }
            if (device.ChannelName == null)
            {
                throw new ArgumentNullException("channelName");
            }
            this.recordType = recordType;
            this.device = device;
        }

        public void OnEvent(IAMAppEvent Event)
        {
            // Every instance publishes into the same static VideoSource.AppEvents hub.
            VideoSource.AppEvents.OnAppEvent(Event);
        }

        #region Private metods
        /// <summary>
        /// Uses the same record-type mapping as PublishStartRecordEvents, choosing the stopped
        /// counterpart of each event. Its recordType parameter hides the field, and the only caller
        /// passes the field in.
        /// </summary>
        private void PublishStopRecordEvents(RecordType recordType, ConString conString, string channelName, byte[] macAddress)
        {
            CamInfoForEvent cameraInfo = new CamInfoForEvent(conString.ip, macAddress, channelName, conString.channel);
            Event retEvent;
            switch (recordType)
            {
                case RecordType.Permanent:
                    retEvent = new PermanentRecordStopped(cameraInfo);
                    break;
                case RecordType.VideoMotionDetected:
                    retEvent = new RecordStoppedByMotion(cameraInfo);
                    break;
                case RecordType.Schedule:
                    retEvent = new RecordStoppedBySchedule(cameraInfo);
                    break;
                case RecordType.Input:
                    // For Input, the choice depends on the device: an intercom gets a button event
                    // and any other device gets a sensor event.
                    if (device.IsIntercom)
                    {
                        retEvent = new RecordStoppedByIntercomButton(cameraInfo);
                    }
                    else
                    {
                        retEvent = new RecordStoppedBySensor(cameraInfo);
                    }
                    break;
                // ServerRequest has no event class, so reaching it throws, and the exception
                // leaves RecorderStateChanged back to whoever raised it.
                case RecordType.ServerRequest:
                    throw new EnumValueIsUnexpectedException<RecordType>(recordType);
                case RecordType.DuplexAudioOn:
                    retEvent = new RecordStoppedByDuplexAudioOn(cameraInfo);
                    break;
                case RecordType.AudioDetector:
                    retEvent = new RecordStoppedByAudioDetector(cameraInfo);
                    break;
                default:
                    throw new EnumValueIsUnexpectedException<RecordType>(recordType);
            }
            OnEvent(retEvent);
        }

        /// <summary>
        /// Builds one started event from the camera's current data and publishes it. For example,
        /// Schedule gives RecordStartedBySchedule.
        /// </summary>
        private void PublishStartRecordEvents(RecordType recordType, ConString conString, string channelName, byte[] macAddress)
        {
            CamInfoForEvent cameraInfo = new CamInfoForEvent(conString.ip, macAddress, channelName, conString.channel);
            Event retEvent;
            switch (recordType)
            {
                case RecordType.Permanent:
                    retEvent = new PermanentRecordStarted(cameraInfo);
                    break;
                case RecordType.VideoMotionDetected:
                    retEvent = new RecordStartedByMotion(cameraInfo);
                    break;
                case RecordType.Schedule:
                    retEvent = new RecordStartedBySchedule(cameraInfo);
                    break;
                case RecordType.Input:
                    if (device.IsIntercom)
                    {
                        retEvent = new RecordStartedByIntercomButton(cameraInfo);
                    }
                    else
                    {
                        retEvent = new RecordStartedBySensor(cameraInfo);
                    }
                    break;
                case RecordType.ServerRequest:
                    throw new EnumValueIsUnexpectedException<RecordType>(recordType);
                case RecordType.DuplexAudioOn:
                    retEvent = new RecordStartedByDuplexAudioOn(cameraInfo);
                    break;
                case RecordType.AudioDetector:
                    retEvent = new RecordStartedByAudioDetector(cameraInfo);
                    break;
                default:
                    throw new EnumValueIsUnexpectedException<RecordType>(recordType);
            }
            OnEvent(retEvent);
        }
        #endregion
      
        public void RecorderStateChanged(IRecorder sender, RecorderStateArgs args)
        {
            // Sets both culture properties of the calling thread so that culture-dependent
            // formatting and resource lookups in the events built below follow the application
            // culture rather than the thread's default.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            // Only Recording and Stopped publish events; any other state is ignored.
            if (args.State == RecorderState.Recording)
            {
                PublishStartRecordEvents(recordType, device.conString, device.ChannelName, device.MacAddress);
            }
            else if (args.State == RecorderState.Stopped)
            {
                PublishStopRecordEvents(recordType, device.conString, device.ChannelName, device.MacAddress);
            }
        }

        /// <summary>
        /// Builds the camera data the same way as the state path but adds the directory from args.
        /// Only DirectoryNotFound and DiskNotSpace publish anything, and args.State has opposite
        /// meanings in the two cases.
        /// </summary>
        public void RecorderIOError(IRecorder sender, RecorderIOErrorArgs args)
        {
            CamInfoForEvent cameraInfo = new CamInfoForEvent(device.conString.ip, device.MacAddress, device.ChannelName, device.conString.channel);
            Event retEvent;
            switch (args.TypeIOError)
            {
                case RecorderTypeIOError.DirectoryNotFound:
                    // Here true means the directory is missing and false means it is reachable
                    // again.
                    if (args.State)
                    {
                        retEvent = new DirNotFound(cameraInfo, args.Directory);
                    }
                    else
                    {
                        retEvent = new DirAvailable(cameraInfo, args.Directory);
                    }
                    break;
                case RecorderTypeIOError.DiskNotSpace:
                    // Here true means writing has been restored and false means the free-space
                    // limit was exceeded.
                    if (args.State)
                    {
                        retEvent = new WriteRestoredLogEvent(cameraInfo, args.Directory);
                    }
                    else
                    {
                        retEvent = new HDDSpaceLimitExceededLogEvent(cameraInfo, args.Directory);
                    }
                    break;
                // Any other I/O error type returns without publishing.
                default:
                    return;
            }
            OnEvent(retEvent);
        }
    }
}
