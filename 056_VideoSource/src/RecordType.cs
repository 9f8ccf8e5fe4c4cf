using Peldatro.Device.BusinessLogic;

namespace VideoSource
{
    /// <summary>
    /// Values are stored by number and jump from 7 to 10, so never renumber an existing member.
    /// </summary>
    public enum RecordType
    {
        [Name("Refl_Permanent")]
        Permanent = 0,

        [Name("Refl_MotionDetector")]
        MotionDetector = 1,

        [Name("Refl_Schedule")]
        Schedule = 2,

        /// <summary>
        /// The second name is the text used in the intercom variant.
        /// </summary>
        [Name("Refl_Sensor", "Refl_Sensor_Intercom")]
        Sensor = 3,

        /// <summary>
        /// The second name is the text used in the intercom variant.
        /// </summary>
        [Name("Refl_MotionDetectorAndSensor", "Refl_MotionDetectorAndSensor_Intercom")]
        MotionDetectorAndSensor = 4,

        [Name("Refl_DuplexAudioOn")]
        DuplexAudioOn = 5,

        [Name("Refl_AudioDetector")]
        AudioDetector = 6,

        [Name("Refl_PIR")]
        PIR = 7,

        /// <summary>
        /// Carries no Name attribute, unlike every other member, so it has no display text.
        /// </summary>
        Undefined = 10,

        [Name("Refl_AdvancedMotionDetector")]
        AdvancedMotionDetector = 11,

        [Name("Refl_RegionEntranceDetector")]
        RegionEntranceDetector = 12,

        [Name("Refl_RegionExitDetector")]
        RegionExitDetector = 13,

        [Name("Refl_TamperDetector")]
        TamperDetector = 14,

        [Name("Refl_LineCrossingDetector")]
        LineCrossingDetector = 15,

        [Name("Refl_LoiteringDetector")]
        LoiteringDetector = 16,

        [Name("Refl_HumanDetector")]
        HumanDetector = 17,

        [Name("Refl_PeopleCountingInDetector")]
        PeopleCountingInDetector = 18,

        [Name("Refl_PeopleCountingOutDetector")]
        PeopleCountingOutDetector = 19,

        [Name("Refl_PeopleCountingSumDetector")]
        PeopleCountingSumDetector = 20,

        [Name("Refl_PeopleCountingCapacityDetector")]
        PeopleCountingCapacityDetector = 21,

        [Name("Refl_FaceDetector")]
        FaceDetector = 22,

        [Name("Refl_NoFaceMaskDetector")]
        NoFaceMaskDetector = 23,

        [Name("Refl_HighTemperatureDetector")]
        HighTemperatureDetector = 24
    }
}
