/*
 * Checks that RecordManagerForSensor, built on a TestDevice camera and a recording event
 * publisher, publishes one AlarmSensorEnablePermanent on StartWork and one
 * AlarmSensorDisablePermanent on StopWork, in that order, and nothing else.
 */
using System.Collections.Generic;
using System.Linq;
using Peldatro.ApplicationLog;
using Peldatro.Tests.CameraDevice;
using Peldatro.VideoCamRecord;
using Xunit;

namespace Peldatro.Tests.VideoCamRecord
{
    public class RecordManagerTests
    {
        private sealed class Log : IEventPublisher
        {
            public readonly List<IAMAppEvent> Events = new List<IAMAppEvent>();
            /// <summary>
            /// The lock lets OnEvent be called from several threads at once without corrupting the
            /// list.
            /// </summary>
            public void OnEvent(IAMAppEvent Event) { lock (Events) Events.Add(Event); }
        }

        // Recording on the sensor input is switched on and off again: the log pairs "enabled" with "disabled"
        [Fact]
        public void SensorRecordManagerLogsDisableMatchingItsEnable()
        {
            using (var camera = new TestDevice("192.168.1.21", 0, new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x67 }, "Door:1"))
            {
                var log = new Log();
                var manager = new RecordManagerForSensor(camera, log);

                manager.StartWork();
                manager.StopWork();

                // Comparing the event types as an array checks both their number and their order.
                Assert.Equal(new[] { typeof(AlarmSensorEnablePermanent), typeof(AlarmSensorDisablePermanent) }, log.Events.Select(e => e.GetType()).ToArray());
            }
        }
    }
}
