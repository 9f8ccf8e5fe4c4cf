/*
 * Lists the alarm kinds as an enum with no explicit values, so each member's number is its
 * position in the list.
 */
namespace Peldatro.Camera
{
    /// <summary>
    /// Тип тревоги устройства (ключ тревоги в слушателях и агрегаторах тревог)
    /// </summary>
    public enum AlarmType
    {
        /// <summary>
        /// unknown is the zero value and so the default of any unset AlarmType; inserting a member
        /// shifts the numbers of all that follow.
        /// </summary>
        unknown,
        Motion,
        PirMotionDetector,
        Input,
        Output,
        AudioDetector,
        DeviceTamper,
        IncomingCall,
        LockOpen,
        DoorOpen,
        DoorLongOpen,
        DoorTamper,
        Doorbell,
        MagicInput,
        AdvancedMotionDetector,
        RegionEntranceDetector,
        RegionExitDetector,
        TamperDetector,
        LineCrossingDetector,
        LoiteringDetector,
        HumanDetector,
        PeopleCountingInDetector,
        PeopleCountingOutDetector,
        PeopleCountingSumDetector,
        PeopleCountingCapacityDetector,
        FaceDetector,
        NoFaceMaskDetector,
        HighTemperatureDetector,
        PersonPass,
        VisitorsRegistrationCapture,
        VisitorsRegistrationControl
    }
}
