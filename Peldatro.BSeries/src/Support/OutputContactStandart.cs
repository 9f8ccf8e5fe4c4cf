/*
 * Builds a plain descriptor for each output contact of a controller: enabled and duration
 * defaults, a duration range, and support flags. Distribute gives every contact the same values
 * whatever the controller type; only the array length depends on it.
 */
using Peldatro.Camera;
using System;

namespace Peldatro.BSeries.Support
{
    public sealed class OutputContactStandart : Object
    {
        public int NumberContact { get; private set; }

        public bool EnabledDefault { get; private set; }
        public int DurationDefault { get; private set; }

        public int DurationMin { get; private set; }
        public int DurationMax { get; private set; }

        public bool EnabledSupported { get; private set; }
        public bool DurationSupported { get; private set; }

        internal void SetDefaultValue(bool enabled, int duration)
        {
            EnabledDefault = enabled;
            DurationDefault = duration;
        }
        internal void SetAvailableValue(int durationMin, int durationMax)
        {
            DurationMin = durationMin;
            DurationMax = durationMax;
        }
        internal void SetSupportedValue(bool enabled, bool duration)
        {
            EnabledSupported = enabled;
            DurationSupported = duration;
        }

        public static OutputContactStandart[] Distribute(ControllerType controllerType)
        {
            OutputContactStandart[] result = null;
            var numberOfContacts = controllerType.GetNumberOfOutputContacts();
            // Resizing the null reference allocates an array with numberOfContacts null slots,
            // each filled below; zero contacts give an empty array.
            Array.Resize(ref result, numberOfContacts);
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new OutputContactStandart() { NumberContact = i };
                // Enabling is reported unsupported and duration supported; the duration default of
                // 1000 lies within the 0 to 10000 range set next.
                result[i].SetSupportedValue(false, true);
                result[i].SetDefaultValue(true, 1000);
                result[i].SetAvailableValue(0, 10000);
            }
            return result;
        }
    }
}
