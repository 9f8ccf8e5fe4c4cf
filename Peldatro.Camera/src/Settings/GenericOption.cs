/*
 * Holds one reference-type value picked from a fixed list of range items and tracks it for commit
 * or rollback. Value accepts only a non-null object that is one of the Range entries. The first
 * accepted assignment only initializes the option. Later assignments set IsValueChanged and keep
 * the value from before the pending edit. AcceptChanges drops that saved value, and RejectChanges
 * puts it back through the same setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.Camera.Settings
{
    public sealed class GenericOption<T> : OptionClass where T : class
    {
        public GenericOption(List<OptionRangeItem<T>> range, Func<bool> isVisible = null) : base(null)
        {
            Range = range;
            this.isVisible = isVisible;
        }

        private T optionValue;
        private T previousValue;
        private Func<bool> isVisible;

        public override bool Visible
        {
            get
            {
                return optionValue != null
                       && (isVisible == null || isVisible());
            }
        }

        public T Value
        {
            get { return optionValue; }
            set
            {
                // Membership is tested with ==, which compares references for a class-constrained
                // T. An equal but distinct instance is ignored, and so is null.
                if (value != null && !ReferenceEquals(optionValue, value) && Range.Any(v => v.Option == value))
                {
                    IsValueChanged = optionValue != null;
                    if (previousValue == null)
                    {
                        previousValue = optionValue;
                    }

                    optionValue = value;
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Определяет возможные значения для выпадающего списка в представлении.
        /// </summary>
        public List<OptionRangeItem<T>> Range { get; private set; }

        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                previousValue = null;
                base.AcceptChanges();
            }
        }

        public override void RejectChanges(bool leaveChangedState = false)
        {
            if (IsValueChanged)
            {
                // When previousValue is null the setter ignores it, so the current value stays
                // while IsValueChanged is still set to leaveChangedState.
                Value = previousValue;
                previousValue = null;
                IsValueChanged = leaveChangedState;
            }
        }

        /// <summary>
        /// Leaves the value untouched, since this option keeps no default to restore.
        /// </summary>
        public override void Reset()
        {

        }
    }
}
