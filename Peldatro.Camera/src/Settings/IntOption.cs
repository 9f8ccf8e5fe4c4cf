using System;

namespace Peldatro.Camera.Settings
{
    public sealed class IntOption : OptionClass
    {
        public IntOption() : base(null){}

        public IntOption(int max, int min = 0, Func<bool> isVisible = null)
            : base(null)
        {
            this.Maximum = max;
            this.Minimum = min;
            this.isVisible = isVisible;
        }

        public IntOption(int defVal, int max, int min, Func<bool> isVisible = null) : this(max, min, isVisible)
        {
            DefaultValue = defVal;
        }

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
                return optionValue != int.MinValue && (isVisible == null || isVisible());
            }
        }

        public int Maximum  { get; private set; }

        public int Minimum { get; private set; }

        /// <summary>
        /// Оповшение об изменении свойства ValueRepresentation.
        /// Для свойства ValueRepresentation нету сеттера, поэтому уведомление об изменении приходится инициализировать вручную.
        /// По умолчанию значение отсутсвует, т.к. опция с целыми числами чаще всего не нуждается в них. 
        /// </summary>
        public bool RepresentationNotify { set;get; }

        private int optionValue = int.MinValue;
        private int previousValue = int.MinValue;

        public int Value
        {
            get { return optionValue; }
            set
            {
                if (optionValue != value)
                {
                    IsValueChanged = optionValue != int.MinValue;
                    // Очищаем значение previousValue в случае, если тот не переопределен.
                    if (previousValue == int.MinValue)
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
        /// Метод фиксирует изменения объекта: предыдущее значение очищается.
        /// </summary>
        /// <remarks>Если нету доступного значения для смены или IsValueChanged==<c>false</c> то метод не выполняется.</remarks>
        public override void AcceptChanges()
        {
            if (IsValueChanged)
            {
                previousValue = int.MinValue;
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
                previousValue = int.MinValue;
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
            if (defaultValueObj is int)
            {
                var defaultValue = (int)defaultValueObj;
                Value = defaultValue;
            }
        }
    }
}
