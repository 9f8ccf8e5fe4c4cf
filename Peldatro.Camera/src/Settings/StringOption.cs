using System;
using System.Collections.Generic;

namespace Peldatro.Camera.Settings
{
    public class StringOption : OptionClass
    {
        protected string optionValue;
        protected string previousValue;
        protected Func<bool> isVisible;

        public StringOption(Func<bool> isVisible = null, IEnumerable<UpdatedRangeStringOption> dependentOptions = null)
            : base(dependentOptions)
        {
            this.isVisible = isVisible;
        }

        public StringOption(string defaultValue, Func<bool> isVisible = null, IEnumerable<UpdatedRangeStringOption> dependentOptions = null)
            : this(isVisible, dependentOptions)
        {
            DefaultValue = defaultValue;
        }

        public StringOption(List<OptionRangeItem<string>> range, string defaultValue, Func<bool> isVisible = null, IEnumerable<UpdatedRangeStringOption> dependentOptions = null) 
            : this(isVisible, dependentOptions)
        {
            Range = range;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Значение определяет, нужно ли отображать опцию в представлении. 
        /// Например, не нужно отображать опцию, если на камеру еще не был сделан запрос о получении нового значения.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return optionValue != null && (isVisible == null || isVisible());
            }
        }

        public string Value
        {
            get
            {
                return optionValue;
            }

            set
            {
                if (optionValue != value)
                {
                    IsValueChanged = IsValueChanged || value != null && optionValue != null && previousValue != value;
                    // Очищаем значение previousValue в случае, если тот не переопределен.
                    if (previousValue == null && optionValue != null)
                    {
                        previousValue = optionValue;
                    }

                    optionValue = value;
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Возможные значения выпадающего списка представления.
        /// </summary>
        public List<OptionRangeItem<string>> Range { get; private set; }

        /// <summary>
        /// Получает индекс элемента в диапазоне опции. Опция может одержать диапазон или нет.
        /// </summary>
        /// <returns>Индекс элемента диапазона или -1 если не найден.</returns>
        public virtual int ValueIndex
        {
            get
            {
                return Range == null ? -1 : Range.FindIndex(value => value.Option == Value);
            }
        }

        /// <summary>
        /// Значение доп. Информация указывается в запросе по addinfo="value".
        /// </summary>
        public string DopInfo { get; set; }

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
            if (!IsValueChanged)
            {
                return;
            }

            Value = previousValue;
            previousValue = null;
            IsValueChanged = leaveChangedState;
        }

        /// <summary>
        /// Обнуление состояния объекта. Устанавливает значение опции по умолчанию.
        /// </summary>
        /// <remarks>Если нету доступного значения по умолчанию, то объект не меняет своего состояния.</remarks>
        public override void Reset()
        {
            var defaultValue = DefaultValue as string;
            if (defaultValue == null)
            {
                return;
            }

            Value = defaultValue;
        }
    }
}
