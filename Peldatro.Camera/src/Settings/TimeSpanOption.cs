using System;
using System.Collections.Generic;

namespace Peldatro.Camera.Settings
{
    public sealed class TimeSpanOption : OptionClass
    {
        public TimeSpanOption(List<OptionRangeItem<TimeSpan>> range = null, Func<bool> isVisible = null)
            : base(null)
        {
            Range = range;
            this.isVisible = isVisible;
        }

        public TimeSpanOption(
            TimeSpan defVal,
            Func<bool> isVisible = null)
            : this(null, defVal, isVisible)
        {
        }

        public TimeSpanOption(List<OptionRangeItem<TimeSpan>> range, TimeSpan defVal, Func<bool> isVisible = null)
            : this(range, isVisible)
        {
            DefaultValue = defVal;
        }

        private TimeSpan optionValue = TimeSpan.MinValue;
        private TimeSpan previousValue = TimeSpan.MinValue;
        private Func<bool> isVisible;

        /// <summary>
        /// Значение определяет, нужно ли отображать опцию в представлении. 
        /// Например, не нужно отображать опцию, если на камеру еще не был сделан запрос о получении нового значения.
        /// </summary>
        public override bool Visible
        {
            get
            {
                // Основное условие visible. Устанавливается только когда опция была инициализирована (получена с камеры).
                return optionValue != TimeSpan.MinValue && (isVisible == null || isVisible());
            }
        }

        /// <summary>
        /// Оповшение об изменении свойства ValueRepresentation.
        /// Для свойства ValueRepresentation нету сеттера, поэтому уведомление об изменении приходится инициализировать вручную.
        /// По умолчанию уведомление стоит, т.к. в случае данной опции форматированные TimeSpan является заменой маппингу значений.
        /// </summary>
        public bool RepresentationNotify { set; get; }

        public TimeSpan Value
        {
            get { return optionValue; }
            set
            {
                if (optionValue != value)
                {
                    IsValueChanged = optionValue != TimeSpan.MinValue;
                    // Очищаем значение previousValue в случае, если тот не переопределен.
                    if (previousValue == TimeSpan.MinValue)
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
            get { return Value.ToString(); }
        }

        /// <summary>
        /// Возможные значения выпадающего списка представления.
        /// </summary>
        public List<OptionRangeItem<TimeSpan>> Range { get; private set; }

        /// <summary>
        /// Метод фиксирует изменения объекта: предыдущее значение очищается.
        /// </summary>
        /// <remarks>Если нету доступного значения для смены или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                previousValue = TimeSpan.MinValue;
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
                previousValue = TimeSpan.MinValue;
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
            if (defaultValueObj is TimeSpan)
            {
                var defaultValue = (TimeSpan)defaultValueObj;
                Value = defaultValue;
            }
        }
    }
}
