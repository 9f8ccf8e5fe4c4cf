/*
 * Groups a list of pins and offers bulk views over their Enabled flags, a copy operation and a
 * position-by-position comparison. Each pin carries an enabled flag, normal state, index and
 * optional trigger settings, and compares and hashes on all six values. PinOptions equality
 * therefore rests on each pin's Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.Camera
{
    public class PinOptions : ICloneable, IEquatable<PinOptions>
    {
        public bool EnabledAll
        {
            // On an empty list this returns true, because All holds when there is nothing to
            // check; the setter then changes nothing.
            get { return Pins.All(pin => pin.Enabled); }
            set
            {
                foreach (var pin in Pins)
                {
                    pin.Enabled = value;
                }
            }
        }

        public bool EnabledAny
        {
            // On an empty list this is false while EnabledAll is true.
            get { return Pins.Any(pin => pin.Enabled); }
        }

        public List<Pin> Pins { get; protected set; }

        public PinOptions()
        {
            Pins = new List<Pin>();
        }

        public PinOptions(Pin pin)
            : this()
        {
            Pins.Add(pin);
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy, so changes made through Pins or
        /// EnabledAll also reach the caller's list.
        /// </summary>
        public PinOptions(List<Pin> inputs)
        {
            Pins = inputs;
        }

        public object Clone()
        {
            return new PinOptions(Pins.DeepClone());
        }

        public bool Equals(PinOptions other)
        {
            // Pins are matched by position, so the same pins in another order compare unequal.
            if (Pins.Count != other.Pins.Count)
                return false;

            for (var index = 0; index < Pins.Count; index++)
            {
                if (!Pins[index].Equals(other.Pins[index]))
                    return false;
            }

            return true;
        }
    }

    public class Pin : ICloneable
    {
        public PinNormalState NormalState { get; set; }
        public bool Enabled { get; set; }
        public int Index { get; set; }
        public bool? Triggered { get; set; }
        public int? TriggerDurationMs { get; set; }
        public bool? KeepTriggered { get; set; }

        public Pin()
        {
        }

        public virtual object Clone()
        {
            // Copies each property value as it stands into a new Pin.
            return MemberwiseClone();
        }

        public override bool Equals(object otherObj)
        {
            var otherPin = otherObj as Pin;
            if (otherPin == null)
                return false;

            return Enabled == otherPin.Enabled
                   && NormalState == otherPin.NormalState
                   && Index == otherPin.Index
                   && Triggered == otherPin.Triggered
                   && TriggerDurationMs == otherPin.TriggerDurationMs
                   && KeepTriggered == otherPin.KeepTriggered;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same six values that Equals compares, so equal pins get equal
                // hashes; for example the hash starts at 17, and Enabled false adds 0, giving 527.
                var hash = 17;
                hash = hash * 31 + Enabled.GetHashCode();
                hash = hash * 31 + NormalState.GetHashCode();
                hash = hash * 31 + Index;
                hash = hash * 31 + Triggered.GetHashCode();
                hash = hash * 31 + TriggerDurationMs.GetHashCode();
                hash = hash * 31 + KeepTriggered.GetHashCode();
                return hash;
            }
        }
    }
}
