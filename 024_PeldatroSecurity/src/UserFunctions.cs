namespace Peldatro.Security
{
    public enum UserFunctions
    {
        IsEnableMinMainForm,
        IsEnableExitMainForm,
        IsEnableEventForm,
        IsEnableLogForm,
        IsEnableOption,
        IsEnableOptionCamList,
        IsEnableOptionCam,
        IsEnableOptionMonitor,
        IsEnableMinPlayer,
        IsEnablePlayerOption,
        IsEnablePTZControl,
        IsEnablePTZSetup,
        IsEnableOSDMenu,
        IsEnableDisconnection,
        IsEnableOpenDoorIntercom,
        IsEnableTalkIntercom
    }
}
