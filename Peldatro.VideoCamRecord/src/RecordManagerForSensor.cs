/*
 * Records on the camera's input (sensor) alarm by attaching InputAlarm to the queue-driven worker
 * of RecordManagerForCameraEvents. It publishes permanent sensor enable and disable events around
 * each start and stop.
 */
using Peldatro.Camera;

namespace Peldatro.VideoCamRecord
{
    public class RecordManagerForSensor : RecordManagerForCameraEvents
    {
        public IEventPublisher eventpublisher;

        public RecordManagerForSensor(IAMCamera camera, IEventPublisher eventPublisher)
            : base(camera)
        {
            eventpublisher = eventPublisher;
        }


        public override void StartWork()
        {
            // Published before base.StartWork, so it is sent even if the base call throws on a
            // second start.
            eventpublisher.OnEvent(new AlarmSensorEnablePermanent(new CamInfoForEvent(Camera.conString.ip, Camera.MacAddress, Camera.ChannelName, Camera.conString.channel)));
            base.StartWork();
        }


        public override void StopWork()
        {
            // Published before base.StopWork, so it is sent even when the manager was already
            // stopped.
            eventpublisher.OnEvent(new AlarmSensorDisablePermanent(new CamInfoForEvent(Camera.conString.ip, Camera.MacAddress, Camera.ChannelName, Camera.conString.channel)));
            base.StopWork();
        }


        protected override void SubscribeToAlarm(AlarmStatusChangedHandler alarmHandler)
        {
            Camera.InputAlarm += alarmHandler;
        }


        protected override void UnsubscribeFromAlarm(AlarmStatusChangedHandler alarmHandler)
        {
            Camera.InputAlarm -= alarmHandler;
        }
    }
}
