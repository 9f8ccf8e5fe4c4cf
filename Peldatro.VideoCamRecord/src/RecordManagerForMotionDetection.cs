/*
 * Records on the camera's motion detector alarm by attaching MotionDetectorAlarm to the
 * queue-driven worker of RecordManagerForCameraEvents. It publishes permanent enable and disable
 * events for motion detection around each start and stop.
 */
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord
{
    public class RecordManagerForMotionDetection : RecordManagerForCameraEvents
    {
        public IEventPublisher eventpublisher;

        public RecordManagerForMotionDetection(IAMCamera camera, IEventPublisher eventPublisher)
            : base(camera)
        {
            eventpublisher = eventPublisher;
        }

        public override void StartWork()
        {
            // Published before base.StartWork, so the event goes out even if the base call throws
            // because the manager is already running.
            eventpublisher.OnEvent(new AlarmDetectionEnablePermanent(new CamInfoForEvent(Camera.conString.ip, Camera.MacAddress, Camera.ChannelName, Camera.conString.channel)));
            base.StartWork();
        }

        public override void StopWork()
        {
            // Published before base.StopWork, so it is sent even when the manager was not running
            // and the base call does nothing.
            eventpublisher.OnEvent(new AlarmDetectionDisablePermanent(new CamInfoForEvent(Camera.conString.ip, Camera.MacAddress, Camera.ChannelName, Camera.conString.channel)));
            base.StopWork();
        }

        protected override void SubscribeToAlarm(AlarmStatusChangedHandler alarmHandler)
        {
            Camera.MotionDetectorAlarm += alarmHandler;
        }

        protected override void UnsubscribeFromAlarm(AlarmStatusChangedHandler alarmHandler)
        {
            Camera.MotionDetectorAlarm -= alarmHandler;
        }
    }
}
