/*
 * A string option whose list of choices is an observable collection refilled by a supplied action,
 * so bound views follow changes to the list. It is the type that OptionClass updates through its
 * dependent-options list after a Value change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Peldatro.Camera.Settings
{
    public sealed class UpdatedRangeStringOption : StringOption
    {
        public UpdatedRangeStringOption(
            ObservableCollection<OptionRangeItem<string>> range, 
            string defaultValue, 
            Action updateAction,
            Func<bool> isVisible = null,
            System.Collections.Generic.IEnumerable<UpdatedRangeStringOption> dependentOptions = null)
            : base(isVisible, dependentOptions)
        {
            Range = range;
            DefaultValue = defaultValue;
            UpdateRange = updateAction;
        }

        /// <summary>
        /// Значение определяет, происходит обновление коллекции значений или нет.
        /// Используется для того, чтобы избежать падения при изменении связанного свойства List Range. 
        /// </summary>
        public bool IsRangeUpdating { get; private set; } = false;

        /// <summary>
        /// Функция обновления диапазона опции.
        /// </summary>
        public Action UpdateRange { get; private set; }

        public override int ValueIndex
        {
            get
            {
                // FirstOrDefault yields null when no entry matches, and IndexOf of null then gives
                // -1, the same not-found result as the base property.
                return Range.IndexOf(Range.FirstOrDefault(value => value.Option == Value));
            }
        }

        /// <summary>
        /// This Range hides the base List-typed Range, which stays unset here. ValueIndex is
        /// overridden above so that lookups use this collection.
        /// </summary>
        public ObservableCollection<OptionRangeItem<string>> Range { get; private set; } = new ObservableCollection<OptionRangeItem<string>>();

        public void Update()
        {
            // IsRangeUpdating reads true only while the supplied action runs.
            IsRangeUpdating = true;
            UpdateRange?.Invoke();
            IsRangeUpdating = false;
        }
    }
}
