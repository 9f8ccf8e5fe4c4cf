using System;
using System.Collections.Generic;

namespace Peldatro.Camera.Settings
{
    public sealed class EnumOption<Tenum> : OptionClass where Tenum : struct, IConvertible
    {
        public EnumOption() : base(null) { }

        public EnumOption(List<OptionRangeItem<Tenum>> range, Func<bool> isVisible = null) : base(null)
        {
            Range = range;
            this.isVisible = isVisible;
        }

        public EnumOption(List<OptionRangeItem<Tenum>> range, Tenum defaultVal, Func<bool> isVisible = null)
            : this(range, isVisible)
        {
            DefaultValue = defaultVal;
        }

        private Tenum optionValue;
        private Tenum previousValue;
        private Func<bool> isVisible;

        /// <summary>
        /// Значение определяет, нужно ли отображать опцию в представлении. 
        /// Например, не нужно отображать опцию, если на камеру еще не был сделан запрос о получении нового значения.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return !optionValue.Equals(default(Tenum)) && (isVisible == null || isVisible());
            }
        }

        public Tenum Value
        {
            get { return optionValue; }
            set
            {
                if (!optionValue.Equals(value))
                {
                    IsValueChanged = !optionValue.Equals(default(Tenum));
                    // Очищаем значение previousValue в случае, если тот не переопределен.
                    if (previousValue.Equals(default(Tenum)))
                    {
                        previousValue = optionValue;
                    }
                    optionValue = value;
                    OnValueChanged();
                }
            }
        }

        public Tenum PreviousValue
        {
            get { return previousValue; }
        }

        public string RequestValue
        {
            get
            {
                var optionString = optionValue.ToString();
                return char.ToLowerInvariant(optionString[0]) + optionString.Substring(1);
            }
        }

        /// <summary>
        /// Возможные значения выпадающего списка представления.
        /// </summary>
        public List<OptionRangeItem<Tenum>> Range { get; private set; }

        /// <summary>
        /// Метод фиксирует изменения объекта: предыдущее значение очищается.
        /// </summary>
        /// <remarks>Если нету доступного значения для смены или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                previousValue = default(Tenum);
                base.AcceptChanges();
            }
        }

        /// <summary>
        /// Метод переводит изменения объекта в состояние, которое было до присвоения нового значения.
        /// </summary>
        /// <param name="leaveChangedState">Устанавливает значение свойства IsValueChanged.</param>
        /// <remarks>IsValueChanged устанавливается в True из LeaveChangedState только в том случае, если предыдущее значение было изменено. </remarks>
        /// <remarks>Если нету доступного предыдущего значения для изменения или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void RejectChanges(bool leaveChangedState = false)
        {
            if (IsValueChanged)
            {
                Value = previousValue;
                previousValue = default(Tenum);
                IsValueChanged = leaveChangedState;
            }
        }

        /// <summary>
        /// Обнуление состояния объекта. Устанавливает значение опции по умолчанию.
        /// </summary>
        /// <remarks>Если нету доступного значения по умолчанию, то объект не меняет своего состояния.</remarks>
        public override void Reset()
        {
            if (DefaultValue == null)
            {
                return;
            }

            object defaultValueObj = DefaultValue;
            if (defaultValueObj is Tenum)
            {
                var defaultValue = (Tenum)defaultValueObj;
                Value = defaultValue;
            }
        }
    }
}
