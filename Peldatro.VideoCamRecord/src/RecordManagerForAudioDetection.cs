/*
 * Records on the camera's audio detector alarm by attaching the AudioDetectorAlarm event to the
 * queue-driven worker inherited from RecordManagerForCameraEvents. Around each start and stop, it
 * announces through the event publisher that audio detection is permanently enabled or disabled
 * for this camera and channel.
 */
namespace Peldatro.VideoCamRecord
{
    public class RecordManagerForAudioDetection : RecordManagerForCameraEvents
    {
        public IEventPublisher eventpublisher;

        public RecordManagerForAudioDetection(Camera.IAMCamera camera, IEventPublisher eventPublisher) 
            : base(camera)
        {
            eventpublisher = eventPublisher;
        }

        public override void StartWork()
        {
            // The enable event is published before base.StartWork runs, so it goes out even when
            // the base call throws ObjectAlreadyRunningException on a second start.
            eventpublisher.OnEvent(new AlarmAudioDetectionEnablePermanent(new Camera.CamInfoForEvent(Camera.conString.ip, Camera.MacAddress, Camera.ChannelName, Camera.conString.channel)));
            base.StartWork();
        }

        public override void StopWork()
        {
            // The disable event is published before base.StopWork, so it is sent even when the
            // base call returns at once because the manager was not running.
            eventpublisher.OnEvent(new AlarmAudioDetectionDisablePermanent(new Camera.CamInfoForEvent(Camera.conString.ip, Camera.MacAddress, Camera.ChannelName, Camera.conString.channel)));
            base.StopWork();
        }

        protected override void SubscribeToAlarm(Camera.AlarmStatusChangedHandler alarmHandler)
        {
            Camera.AudioDetectorAlarm += alarmHandler;
        }

        protected override void UnsubscribeFromAlarm(Camera.AlarmStatusChangedHandler alarmHandler)
        {
            Camera.AudioDetectorAlarm -= alarmHandler;
        }
    }
}
