namespace Peldatro.Camera
{
    public static class ControllerTypeExtensions
    {
        public static bool SupportsSimultaneousClosure(this ControllerType type)
            => type.In(ControllerType.ThreeChannelNC311P, ControllerType.ThreeChannelNC315P, ControllerType.TwoChannelEmbedded);

        public static int GetNumberOfOutputContacts(this ControllerType controllerType)
        {
            switch (controllerType)
            {
                case ControllerType.OneChannel:
                case ControllerType.OneChannelEmbedded:
                case ControllerType.NCS102:
                    return 1;
                case ControllerType.TwoChannelEmbedded:
                    return 2;
                case ControllerType.ThreeChannel:
                case ControllerType.ThreeChannelNC311P:
                case ControllerType.ThreeChannelNC315P:
                case ControllerType.ThreeChannelEmbedded:
                    return 3;
            }
            return 0;
        }
    }
}
