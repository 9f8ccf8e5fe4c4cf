/*
 * Chooses a controller type from the camera model string and from whether the camera supports an
 * output sensor.
 */
using Peldatro.Camera;

namespace Peldatro.BSeries.Support
{
    public sealed class ControllerOptionsStandart
    {
        public ControllerType ControllerType { get; private set; }

        public static ControllerOptionsStandart Distribute(string model, bool outputSensorSupported)
        {
            ControllerOptionsStandart options = new ControllerOptionsStandart();
            // Exact, case-sensitive match; this model gets LPC even when outputSensorSupported is
            // false, and any other model without that flag falls to Unknown.
            if (model == "B2530RZQ-LP")
            {
                options.ControllerType = ControllerType.LPC;
            }
            else if (outputSensorSupported)
            {
                options.ControllerType = ControllerType.OneNoOneNc;
            }
            else
            {
                options.ControllerType = ControllerType.Unknown;
            }
            return options;
        }
    }
}
