/*
 * Answers two capability questions: DHCP is always on by default, and saving network settings on
 * reset depends on a minimum firmware version.
 */
using Peldatro.Camera;

namespace Peldatro.SMSeries
{
    internal class SupportFunctions
    {
        public static bool DHCPOnByDefault { get { return true; } }

        public static bool SupportedSaveNetworkSettingsOnReset(SMFirmwareVersion fv)
        {
            return fv >= new SMFirmwareVersion("2.12.14.13");
        }
    }
}
