/*
 * Builds one program-settings descriptor per output contact of a controller. Each holds defaults
 * for the enabled state, contact type, title, confirm-closure and timeout auto-deactivation, plus
 * the title length limit, the closure-duration range and per-setting support flags. Distribute
 * sizes the array from the controller type and gives every contact a baseline. A switch then
 * overrides ranges and support per controller type, and a final pass assigns defaults by contact
 * index, in one case refined by the camera model.
 */
using Peldatro.Camera;
using System;

namespace Peldatro.BSeries.Support
{
    public sealed class OutputContactProgramStandart
    {
        public int NumberContact { get; private set; }

        public bool EnabledDefault { get; private set; }
        public TypeContact TypeContactDefault { get; private set; }
        public string TitleDefault { get; private set; }
        public bool ConfirmClosureDefault { get; private set; }
        public bool AutoDeactivetedByTimeout { get; private set; }

        public int TitleMaxLength { get; private set; }
        public int DurationClosureMin { get; private set; }
        public int DurationClosureMax { get; private set; }

        public bool EnabledSupported { get; private set; }
        public bool TypeContactSupported { get; private set; }
        public bool TitleSupported { get; private set; }
        public bool ConfirmClosureSupported { get; private set; }
        public bool DurationClosureSupported { get; private set; }



        internal void SetDefaultValue(bool enabled, TypeContact typeContact, string title, bool confirmClosure, bool autoDeactivetedByTimeout)
        {
            EnabledDefault = enabled;
            TypeContactDefault = typeContact;
            TitleDefault = title;
            ConfirmClosureDefault = confirmClosure;
            AutoDeactivetedByTimeout = autoDeactivetedByTimeout;
        }
        internal void SetAvailableValue(int titleMaxLength, int durationClosureMin, int durationClosureMax)
        {
            TitleMaxLength = titleMaxLength;
            DurationClosureMin = durationClosureMin;
            DurationClosureMax = durationClosureMax;
        }
        internal void SetSupportedValue(bool enabled, bool typeContact, bool title, bool confirmClosure, bool durationClosure)
        {
            EnabledSupported = enabled;
            TypeContactSupported = typeContact;
            TitleSupported = title;
            ConfirmClosureSupported = confirmClosure;
            DurationClosureSupported = durationClosure;
        }

        public static OutputContactProgramStandart[] Distribute(ControllerType controllerType, string cameraModel)
        {
            OutputContactProgramStandart[] result = null;
            var numberOfContacts = controllerType.GetNumberOfOutputContacts();
            // Array.Resize on a null reference allocates a new array of the requested length, so
            // result holds numberOfContacts empty slots; a count of zero yields an empty array and
            // the loop never runs.
            Array.Resize(ref result, numberOfContacts);
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new OutputContactProgramStandart() { NumberContact = i };
                // Baseline for every contact: 8-character titles, closure 1000 to 10000, all five
                // settings supported. The switch below may overwrite either call.
                result[i].SetAvailableValue(8, 1000, 10000);
                result[i].SetSupportedValue(true, true, true, true, true);
                switch (controllerType)
                {
                    case ControllerType.SyrNny:
                        {
                            result[i].SetAvailableValue(8, 0, 10000);
                            // Only contact 0 is cut down to closure duration alone; every contact
                            // of this type has its closure range lowered to start at 0.
                            if (i == 0) result[i].SetSupportedValue(false, false, false, false, true);
                            break;
                        }
                    case ControllerType.SnrCnrNprF:
                        {
                            // Widest closure range, 1 to 255000; here contact 2 is the one limited
                            // to closure duration alone.
                            result[i].SetAvailableValue(8, 1, 255000);
                            if (i == 2) result[i].SetSupportedValue(false, false, false, false, true);
                            break;
                        }
                    case ControllerType.OneNoOneNc:
                    case ControllerType.LPC:
                        {
                            // Both types mark every setting unsupported while keeping the baseline
                            // ranges.
                            result[i].SetSupportedValue(false, false, false, false, false);
                            break;
                        }
                    default:
                        {
                            // Repeats the baseline range, so for other controller types only the
                            // support override on contact 0 changes anything.
                            result[i].SetAvailableValue(8, 1000, 10000);
                            if (i == 0) result[i].SetSupportedValue(false, false, false, false, true);
                            break;
                        }
                }
            }
            // Defaults go by fixed index, so this branch needs at least three contacts from
            // GetNumberOfOutputContacts and the LPC branch at least two; otherwise an
            // IndexOutOfRangeException is thrown. A contact that gets no SetDefaultValue call
            // keeps false, the enum's zero value and a null title.
            if (controllerType == ControllerType.SnrCnrNprF)
            {
                result[0].SetDefaultValue(false, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                result[1].SetDefaultValue(false, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                result[2].SetDefaultValue(true, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                result[2].EnabledDefault = true;
            }
            else if (controllerType == ControllerType.LPC)
            {
                // Same controller type, but this model makes contact 0 a gate instead of a key.
                if (cameraModel == "B2530RZQ-LP")
                {                  
                    result[0].SetDefaultValue(true, TypeContact.Gate, TypeContact.Gate.GetTitle(), false, true);
                    result[1].SetDefaultValue(true, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                }
                else
                {
                    result[0].SetDefaultValue(true, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                    result[1].SetDefaultValue(true, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                }
            }
            else if (controllerType == ControllerType.OneNoOneNc)
            {
                result[0].SetDefaultValue(true, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
            }
            else
            {
                // The length checks let this branch serve controller types with any number of
                // contacts; a fourth or later contact gets no defaults.
                if (result.Length > 0) result[0].SetDefaultValue(true, TypeContact.Key, TypeContact.Key.GetTitle(), false, true);
                if (result.Length > 1) result[1].SetDefaultValue(false, TypeContact.Gate, TypeContact.Gate.GetTitle(), false, true);
                if (result.Length > 2) result[2].SetDefaultValue(false, TypeContact.Lamp, TypeContact.Lamp.GetTitle(), false, true);
            }
            return result;
        }
    }
}
