/*
 * Holds a sensor's alarm-linkage output settings: the default switch state and output duration,
 * the allowed duration range, and a support flag for each setting. The internal setters fill each
 * pair at once. Only the duration bounds also have public setters, so outside code can move the
 * range but not the defaults or the flags.
 */
namespace Peldatro.BSeries.Support
{
    public sealed class AlarmLinkageParameters
    {
        private bool outputSwitchDefault;
        private int outputDurationDefault;

        private int outputDurationMin;
        private int outputDurationMax;

        private bool outputSwitchSupported;
        private bool outputDurationSupported;

        public bool OutputSwitchDefault { get => outputSwitchDefault; }
        public int OutputDurationDefault { get => outputDurationDefault; }

        public int OutputDurationMin { get => outputDurationMin; set => outputDurationMin = value; }
        public int OutputDurationMax { get => outputDurationMax; set => outputDurationMax = value; }

        public bool OutputSwitchSupported { get => outputSwitchSupported; }
        public bool OutputDurationSupported { get => outputDurationSupported; }

        internal void SetDefaultValue(bool outputSwitch, int outputDuration)
        {
            outputSwitchDefault = outputSwitch;
            outputDurationDefault = outputDuration;
        }

        /// <summary>
        /// The parameters share the fields' names, so the this. prefix is what makes these lines
        /// write the fields; without it they would only assign each parameter to itself.
        /// </summary>
        internal void SetAvailableValue(int outputDurationMin, int outputDurationMax)
        {
            this.outputDurationMin = outputDurationMin;
            this.outputDurationMax = outputDurationMax;
        }

        internal void SetSupportedValue(bool outputSwitch, bool outputDuration)
        {
            outputSwitchSupported = outputSwitch;
            outputDurationSupported = outputDuration;
        }
    }
}
