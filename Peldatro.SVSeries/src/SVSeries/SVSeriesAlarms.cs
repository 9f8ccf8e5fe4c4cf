/*
 * Plugs SV-series alarm classes into DeviceAlarms by overriding its motion-detector and input
 * factory methods, each building its alarm from an AlarmType plus the base class's Camera and
 * Logger.
 */
using Microsoft.Extensions.Logging;
using Peldatro.Camera;

namespace Peldatro.SVSeries
{
    public class SVSeriesAlarms : DeviceAlarms
    {
        public SVSeriesAlarms(IAMCamera camera, ILogger<DeviceAlarms> logger) : base(camera, logger)
        {
        }

        protected override MotionDetectorAlarm CreateMotionDetectorImpl()
        {
            return new SVSeriesMotionDetectorAlarm(AlarmType.Motion, Camera, Logger);
        }

        protected override GeneralAlarm CreateInputImpl()
        {
            return new SVSeriesInputAlarm(AlarmType.Input, Camera, Logger);
        }
    }
}
