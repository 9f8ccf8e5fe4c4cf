using System;

namespace Peldatro.Camera.Settings
{
    public sealed class BooleanOption : OptionClass
    {
        private bool optionValue = false;
        private bool? previousValue = null;

        public BooleanOption() : base(null)
        {
            trueState = "on";
            falseState = "off";
        }

        public BooleanOption(
            Func<bool> condition,
            bool defaultValue,
            bool visibleIfIsNotInitialized = false) : this(condition, defaultValue)
        {
            visible = visibleIfIsNotInitialized;
        }

        public BooleanOption(Func<bool> condition, bool defaultValue = false) : this()
        {
            isVisible = condition;
            DefaultValue = defaultValue;
        }

        public BooleanOption(string tState, string fState, Func<bool> condition = null, bool defaultValue = false) : base(null)
        {
            isVisible = condition;
            trueState = tState;
            falseState = fState;
            isVisible = condition;
            DefaultValue = defaultValue;
        }

        private Func<bool> isVisible;
        private bool visible;

        public override bool Visible
        {
            get
            {
                return visible && (isVisible == null || isVisible());
            }
        }

        private readonly string trueState;
        private readonly string falseState;

        /// <summary>
        /// Логическое значение.
        /// </summary>
        public bool Value
        {
            get { return optionValue; }
            set
            {
                // Значение флага должно изменять независимо от текущего значения опции.
                IsValueChanged = value != previousValue;
                visible = true;
                // Очищаем значение previousValue в случае, если тот не переопределен.
                if (previousValue == null)
                {
                    previousValue = optionValue;
                }
                optionValue = value;
                OnValueChanged();
            }
        }

        /// <summary>
        /// Значение выдаваемое камерой.
        /// </summary>
        public string RequestValue
        {
            get
            {
                return optionValue ? trueState : falseState;
            }
            set
            {
                Value = (value == trueState);
            }
        }

        /// <summary>
        /// Метод фиксирует изменения объекта: предыдущее значение очищается.
        /// </summary>
        /// <remarks>Если нету доступного значения для смены или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                previousValue = null;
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
            if (IsValueChanged && previousValue.HasValue)
            {
                optionValue = (bool)previousValue;
                previousValue = null;
                IsValueChanged = leaveChangedState;
            }
        }

        /// <summary>
        /// Обнуление состояния объекта. Устанавливает значение опции по умолчанию.
        /// </summary>
        /// <remarks>Если нету доступного значения по умолчанию, то объект не меняет своего состояния.</remarks>
        public override void Reset()
        {
            if (DefaultValue != null && Value != (bool)DefaultValue)
            {
                Value = (bool)DefaultValue;
            }
        }
    }
}
