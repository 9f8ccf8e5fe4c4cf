namespace Peldatro.BSeries
{
    /// <summary>
    /// Платформы прошивок серии B (шестой уровень версии, BSeriesFirmwareVersion.Platform)
    /// </summary>
    public static class FirmwarePlatform
    {
        public const uint API17 = 17;
        public const uint API18 = 18;
        public const uint API19 = 19;
        public const uint API25 = 25;
        public const uint API27 = 27;
    }
}
