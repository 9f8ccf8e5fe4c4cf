/*
 * Describes recording package limits: a default, a range and a support flag for both package time
 * and package size. All setters are private, so Distribute is the only way to fill an instance. It
 * returns the same fixed values whatever model or firmware version is passed.
 */
namespace Peldatro.BSeries.Support
{
    public sealed class RecordOptionsStandart
    {
        public int PackageTimeDefault { get; private set; }
        public int PackageSizeDefault { get; private set; }

        public int PackageTimeMin { get; private set; }
        public int PackageTimeMax { get; private set; }
        public int PackageSizeMin { get; private set; }
        public int PackageSizeMax { get; private set; }

        public bool PackageTimeSupported { get; private set; }
        public bool PackageSizeSupported { get; private set; }

        private void SetDefaultValue(int packageTime, int packageSize)
        {
            PackageTimeDefault = packageTime;
            PackageSizeDefault = packageSize;
        }

        private void SetAvailableValue(int packageTimeMin, int packageTimeMax, int packageSizeMin, int packageSizeMax)
        {
            PackageTimeMin = packageTimeMin;
            PackageTimeMax = packageTimeMax;
            PackageSizeMin = packageSizeMin;
            PackageSizeMax = packageSizeMax;
        }
        private void SetSupportedValue(bool packageTime, bool packageSize)
        {
            PackageTimeSupported = packageTime;
            PackageSizeSupported = packageSize;
        }

        public static RecordOptionsStandart Distribute(string camModel, BSeriesFirmwareVersion firmwareVersion = null)
        {
            RecordOptionsStandart options = new RecordOptionsStandart();
            options.SetSupportedValue(true, true);
            // Argument order is the time minimum and maximum, then the size minimum and maximum:
            // time 1 to 300 and size 1 to 160. The defaults set next, time 10 and size 5, fall
            // inside both ranges.
            options.SetAvailableValue(1, 300, 1, 160);
            options.SetDefaultValue(10, 5);
            return options;
        }
    }
}
