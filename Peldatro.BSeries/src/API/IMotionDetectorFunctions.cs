/*
 * Contract for reading and writing a device's motion detector configuration. It also carries the
 * device model, MAC address, firmware, connection, timeouts, maximum resolution and program
 * detection delay.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using VideoSource;

namespace Peldatro.BSeries.API
{
    public interface IMotionDetectorFunctions
    {
        string DeviceModel { get; set; }
        byte[] MacAddress { get; set; }
        FirmwareVersion FirmwareVersion { get; set; }

        ConString ConnectionString { get; set; }
        INetworkTimeoutAggregator NetworkTimeouts { get; set; }

        VideoResolution MaxVideoResolution { get; set; }

        ushort ProgramMotionDetectionDelay { get; set; }

        MotionDetectorConfig GetMotionDetectorConfig();

        void SetMotionDetectorConfig(MotionDetectorConfig value);
    }
}
