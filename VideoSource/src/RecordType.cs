
/*
 * Enumerates what triggers a recording, using explicit numbers that skip 8 and 9. Every value
 * except ServerRequest is tagged with one or two Name resource keys.
 */
namespace VideoSource
{
    public enum RecordType
    {
        [Name("Refl_Permanent")]
        Permanent = 0,

        [Name("Refl_MotionDetector")]
        VideoMotionDetected = 1,

        [Name("Refl_Schedule")]
        Schedule = 2,

        /// <summary>
        /// Input and Sensor_Motion are the only values that carry a second key, the intercom
        /// variant.
        /// </summary>
        [Name("Refl_Sensor", "Refl_Sensor_Intercom")]
        Input = 3,

        [Name("Refl_MotionDetectorAndSensor", "Refl_MotionDetectorAndSensor_Intercom")]
        Sensor_Motion = 4,

        [Name("Refl_DuplexAudioOn")]
        DuplexAudioOn = 5,

        [Name("Refl_AudioDetector")]
        AudioDetector = 6,

        [Name("Refl_PIR")]
        PIRMotionDetected = 7,

        /// <summary>
        /// ServerRequest is the only value with no Name attribute, so it has no resource key.
        /// </summary>
        ServerRequest = 10,

        [Name("Refl_AdvancedMotionDetector")]
        AdvancedMotionDetector = 11,

        [Name("Refl_RegionEntranceDetector")]
        RegionEntrace = 12,

        [Name("Refl_RegionExitDetector")]
        RegionExit = 13,

        [Name("Refl_TamperDetector")]
        MotionTamper = 14,

        [Name("Refl_LineCrossingDetector")]
        LineCrossing = 15,

        [Name("Refl_LoiteringDetector")]
        Loitering = 16,

        [Name("Refl_HumanDetector")]
        Human = 17,

        [Name("Refl_PeopleCountingInDetector")]
        PeopleCountingIn = 18,

        [Name("Refl_PeopleCountingOutDetector")]
        PeopleCountingOut = 19,

        [Name("Refl_PeopleCountingSumDetector")]
        PeopleCountingSum = 20,

        [Name("Refl_PeopleCountingCapacityDetector")]
        PeopleCountingCapacity = 21,

        [Name("Refl_FaceDetector")]
        Face = 22,

        [Name("Refl_NoFaceMaskDetector")]
        NoFaceMask = 23,

        [Name("Refl_HighTemperatureDetector")]
        HighTemperatureDetector = 24
    }
}
