namespace Peldatro.Camera
{
    /// <summary>
    /// Possible alarm signal sources
    /// </summary>
    public enum AlarmSources
    {
        /// <summary>
        /// Motion detector
        /// </summary>
        MotionDetector = 0,
        /// <summary>
        /// Audio detector
        /// </summary>
        AudioDetector,
        /// <summary>
        /// Signal from external dry contact
        /// </summary>
        SensorDetector,
        /// <summary>
        /// Undefined source of signal
        /// </summary>
        Undefined
    }
}
