/*
 * Describes a camera's motion-detector recording limits: a default, minimum, maximum and support
 * flag for max record time, max record size, pre-record time and post-record time. The setters are
 * private, so only Distribute can fill an instance. Distribute marks all four settings supported,
 * applies fixed defaults, then chooses the ranges from the firmware version.
 */
namespace Peldatro.BSeries.Support
{
    public sealed class MotionDetectorOptionsStandart
    {
        public int MaxRecordTimeDefault { get; private set; }
        public int MaxRecordSizeDefault { get; private set; }
        public int PreRecordTimeDefault { get; private set; }
        public int PostRecordTimeDefault { get; private set; }

        public int MaxRecordTimeMin { get; private set; }
        public int MaxRecordTimeMax { get; private set; }
        public int MaxRecordSizeMin { get; private set; }
        public int MaxRecordSizeMax { get; private set; }
        public int PreRecordTimeMin { get; private set; }
        public int PreRecordTimeMax { get; private set; }
        public int PostRecordTimeMin { get; private set; }
        public int PostRecordTimeMax { get; private set; }

        public bool MaxRecordTimeSupported { get; private set; }
        public bool MaxRecordSizeSupported { get; private set; }
        public bool PreRecordTimeSupported { get; private set; }
        public bool PostRecordTimeSupported { get; private set; }

        private void SetDefaultValue(int maxRecordTime, int maxRecordSize, int preRecordTime, int postRecordTime)
        {
            MaxRecordTimeDefault = maxRecordTime;
            MaxRecordSizeDefault = maxRecordSize;
            PreRecordTimeDefault = preRecordTime;
            PostRecordTimeDefault = postRecordTime;
        }

        private void SetAvailableValue(int maxRecordTimeMin, int maxRecordTimeMax, int maxRecordSizeMin, int maxRecordSizeMax, int preRecordTimeMin, int preRecordTimeMax, int postRecordTimeMin, int postRecordTimeMax)
        {
            MaxRecordTimeMin = maxRecordTimeMin;
            MaxRecordTimeMax = maxRecordTimeMax;
            MaxRecordSizeMin = maxRecordSizeMin;
            MaxRecordSizeMax = maxRecordSizeMax;
            PreRecordTimeMin = preRecordTimeMin;
            PreRecordTimeMax = preRecordTimeMax;
            PostRecordTimeMin = postRecordTimeMin;
            PostRecordTimeMax = postRecordTimeMax;
        }
        private void SetSupportedValue(bool maxRecordTime, bool maxRecordSize, bool preRecordTime, bool postRecordTime)
        {
            MaxRecordTimeSupported = maxRecordTime;
            MaxRecordSizeSupported = maxRecordSize;
            PreRecordTimeSupported = preRecordTime;
            PostRecordTimeSupported = postRecordTime;
        }

        public static MotionDetectorOptionsStandart Distribute(string camModel, BSeriesFirmwareVersion firmwareVersion = null)
        {
            MotionDetectorOptionsStandart options = new MotionDetectorOptionsStandart();
            options.SetSupportedValue(true, true, true, true);
            // Argument order is max record time 10, max record size 5, pre-record 5, post-record
            // 5. Each lies inside every range chosen below, and the pre-record default sits at its
            // maximum of 5.
            options.SetDefaultValue(10, 5, 5, 5);
            // A null version skips the comparisons and takes the widest ranges, as the newest
            // firmware does. Tracing the branches: above 2_18 gives a record-time minimum of 1 and
            // a post-record maximum of 20; above 1_18 up to 2_18 raises that minimum to 5; 1_18
            // and below also cuts the post-record maximum to 10.
            if (firmwareVersion == null || firmwareVersion > BCamModels.FirmwareVersionCD1_0_0_0_2_18)
                options.SetAvailableValue(1, 180, 1, 80, 0, 5, 0, 20);
            else if (firmwareVersion > BCamModels.FirmwareVersionCD1_0_0_0_1_18)
                options.SetAvailableValue(5, 180, 1, 80, 0, 5, 0, 20);
            else
                options.SetAvailableValue(5, 180, 1, 80, 0, 5, 0, 10);

            return options;
        }
    }
}
