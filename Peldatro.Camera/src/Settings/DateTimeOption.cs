using System;

namespace Peldatro.Camera.Settings
{
    public sealed class DateTimeOption : OptionClass
    {
        private DateTime optionValue = DateTime.MinValue;
        private DateTime previousValue = DateTime.MinValue;
        private Func<bool> isVisible;

        public DateTimeOption(Func<bool> isVisible = null)
            : this(DateTime.MinValue, DateTime.MaxValue, isVisible)
        {
        }

        public DateTimeOption(
            DateTime min,
            DateTime max,
            Func<bool> isVisible = null) : base(null)
        {
            this.Minimum = min;
            this.Maximum = max;
            this.isVisible = isVisible;
        }

        public DateTimeOption(
            DateTime defVal,
            DateTime min,
            DateTime max,
            Func<bool> isVisible = null) : this(min, max, isVisible)
        {
            DefaultValue = defVal;
        }

        public DateTimeOption(DateTime defVal, Func<bool> isVisible = null)
            : this(defVal, DateTime.MinValue, DateTime.MaxValue, isVisible)
        {
        }

        /// <summary>
        /// Значение определяет, нужно ли отображать опцию в представлении. 
        /// Например, не нужно отображать опцию, если на камеру еще не был сделан запрос о получении нового значения.
        /// </summary>
        public override bool Visible
        {
            get
            {
                // Основное условие visible. Устанавливается только когда опция была инициализирована (получена с камеры).
                return optionValue != DateTime.MinValue && (isVisible == null || isVisible.Invoke());
            }
        }

        public DateTime Minimum { get; private set; }

        public DateTime Maximum { get; private set; }

        /// <summary>
        /// Оповшение об изменении свойства ValueRepresentation.
        /// Для свойства ValueRepresentation нету сеттера, поэтому уведомление об изменении приходится инициализировать вручную.
        /// По умолчанию уведомление стоит, т.к. в случае данной опции форматированные DateTime является заменой маппингу значений.
        /// </summary>
        public bool RepresentationNotify { set; get; }

        public DateTime Value
        {
            get { return optionValue; }
            set
            {
                if (optionValue != value)
                {
                    IsValueChanged = optionValue != DateTime.MinValue;
                    // Очищаем значение previousValue в случае, если тот не переопределен.
                    if (previousValue == DateTime.MinValue)
                    {
                        previousValue = optionValue;
                    }
                    optionValue = value;
                    OnValueChanged();
                    if (RepresentationNotify)
                    {
                        OnValueChanged("ValueRepresentation");
                    }
                }
            }
        }

        public string ValueRepresentation
        {
            get { return Value.ToString("F"); }
        }

        /// <summary>
        /// Метод фиксирует изменения объекта: предыдущее значение очищается.
        /// </summary>
        /// <remarks>Если нету доступного значения для смены или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                previousValue = DateTime.MinValue;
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
                previousValue = DateTime.MinValue;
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
            if (defaultValueObj is DateTime)
            {
                var defaultValue = (DateTime)defaultValueObj;
                Value = defaultValue;
            }
        }
    }
}
