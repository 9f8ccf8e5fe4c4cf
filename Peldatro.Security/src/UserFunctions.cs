/*
 * Lists the per-user rights. Each value's numeric order is also its row in the settings grid and
 * its name is its settings key, so reordering or renaming affects both.
 */
namespace Peldatro.Security
{
    public enum UserFunctions
    {
        IsEnableMinMainForm,
        IsEnableExitMainForm,
        ViewEvents,
        ViewLog,
        ProgramSettings,
        IsEnableOptionCamList,
        EditCamSettings,
        AdvMonitormanagment,
        IsEnableMinPlayer,
        ConfigurePlay,
        IsEnablePTZControl,
        IsEnablePTZSetup,
        IsEnableOSDMenu,
        DisconnectCameras,
        CanOpenIntercomDoor,
        CanUseIntercomMicrophone,
        AccessToOtherProducts,
        f_ServiceXmlRules
    }
}
