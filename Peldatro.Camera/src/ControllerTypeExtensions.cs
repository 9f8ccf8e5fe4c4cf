/*
 * Derives controller capabilities from ControllerType. SupportsSimultaneousClosure passes three
 * specific types to In, and GetNumberOfOutputContacts maps each type to its count of output
 * contacts.
 */
namespace Peldatro.Camera
{
    public static class ControllerTypeExtensions
    {
        public static bool SupportsSimultaneousClosure(this ControllerType type)
            => type.In(ControllerType.ThreeChannelNC311P, ControllerType.ThreeChannelNC315P, ControllerType.TwoChannelEmbedded);

        public static int GetNumberOfOutputContacts(this ControllerType controllerType)
        {
            // Types are grouped by contact count, 1, 2 or 3, and any type not listed here gets 0.
            switch (controllerType)
            {
                case ControllerType.OneChannel:
                case ControllerType.OneChannelEmbedded:
                case ControllerType.NCS102:
                case ControllerType.SinglePin_EM:
                case ControllerType.OneNoOneNc:
                    return 1;
                case ControllerType.TwoChannelEmbedded:
                case ControllerType.Embedded:
                case ControllerType.LPC:
                    return 2;
                case ControllerType.ThreeChannel:
                case ControllerType.ThreeChannelNC311P:
                case ControllerType.ThreeChannelNC315P:
                case ControllerType.ThreeChannelEmbedded:
                case ControllerType.SnrCnrNprF:
                case ControllerType.WithInputPinsW:
                case ControllerType.WithInputPinsN:
                case ControllerType.WithInputPinsNwiegand:
                    return 3;
            }
            return 0;
        }
    }
}
