namespace Peldatro.ApplicationLog
{
    /// <summary>
    /// Members take implicit values counting from zero in declaration order, so inserting, removing
    /// or reordering one renumbers every later member; adding new kinds after Empty keeps existing
    /// values.
    /// </summary>
    public enum EventType
    {
        CamVideoLoss,
        CamConnection,
        DeviceAddRemove,
        ChangeSettings,
        CamNetworkErr,
        System,
        CamMotionAlarm,
        CamSensorAlarm,
        CamAdvancedMotionAlarm,
        CamRegionEntranceAlarm,
        CamRegionExitAlarm,
        CamTamperAlarm,
        CamLineCrossingAlarm,
        CamLoiteringAlarm,
        CamHumanAlarm,
        CamPeopleCounting,
        CamPeopleCountingInAlarm,
        CamPeopleCountingOutAlarm,
        CamPeopleCountingSumAlarm,
        CamPeopleCountingCapacityAlarm,
        CamFaceAlarm,
        CamNoFaceMaskAlarm,
        CamHighTemperatureAlarm,
        CallButton,
        CamAudioMotionAlarm,
        UserAction,
        TestEvent,
        /// <summary>
        /// All is 27 only while the 27 members above it stay unchanged.
        /// </summary>
        All,
        CamAuth,
        GroupFirmwareUpdateStart,
        GroupFirmwareUpdateFinish,
        CamFirmwareUpdateStart,
        CamFirmwareUpdateFinish,
        TemplateLoadingStart,
        TemplateLoadingFinish,
        CamResetSettings,
        CamReboot,
        SettingsEvent,
        ZenrorelCheckConnection,
        Empty,
        ErrorLogArchivationEvent,
        RECORD_STORAGE,
        /// <summary>
        /// General notice or error of a device or of the program; the event logger keeps these
        /// only when they name a camera.
        /// </summary>
        Information,
        Error,
        /// <summary>
        /// The joystick was lost (Peldatro.JoystickManagement JoystickAbortedLogEvent).
        /// </summary>
        Joystick,
        /// <summary>
        /// A device's relay (output contact) was switched on or off, or failed to switch (Peldatro.CamManager CamConnection).
        /// </summary>
        Relay
    }
}
