using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfCommon.Controls
{
    /// <summary>
    /// Duration editor built from five integer fields. Each field holds one component of the
    /// TimeSpan and writes its own component back into Value.
    /// </summary>
    [TemplatePart(Name = "PART_MillisecondIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_SecondIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_MinuteIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_HourIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_DayIntegerBox", Type = typeof(IntegerBox))]
    public class TimeSpanBox : BaseCompositeIntegerBox<TimeSpan, TimeSpanBoxPartType>
    {
        /// <summary>
        /// Внутреннее поле для свойства <see cref="MillisecondIntegerBox"/>
        /// </summary>
        private IntegerBox millisecondIntegerBox;

        /// <summary>
        /// Внутреннее поле для свойства <see cref="SecondIntegerBox"/>
        /// </summary>
        private IntegerBox secondIntegerBox;

        /// <summary>
        /// Внутреннее поле для свойства <see cref="MinuteIntegerBox"/>
        /// </summary>
        private IntegerBox minuteIntegerBox;

        /// <summary>
        /// Внутреннее поле для свойства <see cref="HourIntegerBox"/>
        /// </summary>
        private IntegerBox hourIntegerBox;

        /// <summary>
        /// Внутреннее поле для свойства <see cref="DayIntegerBox"/>
        /// </summary>
        private IntegerBox dayIntegerBox;

        /// <summary>
        /// Часть с миллисекундами
        /// </summary>
        public IntegerBox MillisecondIntegerBox
        {
            get { return millisecondIntegerBox; }
            protected set
            {
                if (millisecondIntegerBox != null)
                {
                    millisecondIntegerBox.ValueChanged -= MillisecondIntegerBox_ValueChanged;
                    millisecondIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                millisecondIntegerBox = value;

                if (millisecondIntegerBox != null)
                {
                    // Limits match the TimeSpan.Milliseconds component range, so a field can never
                    // hold a carry into the next unit.
                    millisecondIntegerBox.Maximum = 999;
                    millisecondIntegerBox.Minimum = 0;
                    millisecondIntegerBox.ValueChanged += MillisecondIntegerBox_ValueChanged;
                    millisecondIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// Часть с секундами
        /// </summary>
        public IntegerBox SecondIntegerBox
        {
            get { return secondIntegerBox; }
            protected set
            {
                if (secondIntegerBox != null)
                {
                    secondIntegerBox.ValueChanged -= SecondsIntegerBox_ValueChanged;
                    secondIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                secondIntegerBox = value;

                if (secondIntegerBox != null)
                {
                    // 0..59 keeps a seconds entry from rolling over into minutes.
                    secondIntegerBox.Maximum = 59;
                    secondIntegerBox.Minimum = 0;
                    secondIntegerBox.ValueChanged += SecondsIntegerBox_ValueChanged;
                    secondIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// Часть с минутами
        /// </summary>
        public IntegerBox MinuteIntegerBox
        {
            get { return minuteIntegerBox; }
            protected set
            {
                if (minuteIntegerBox != null)
                {
                    minuteIntegerBox.ValueChanged -= MinutesIntegerBox_ValueChanged;
                    minuteIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                minuteIntegerBox = value;

                if (minuteIntegerBox != null)
                {
                    // 0..59 keeps a minutes entry from rolling over into hours.
                    minuteIntegerBox.Maximum = 59;
                    minuteIntegerBox.Minimum = 0;
                    minuteIntegerBox.ValueChanged += MinutesIntegerBox_ValueChanged;
                    minuteIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// Часть с часами
        /// </summary>
        public IntegerBox HourIntegerBox
        {
            get { return hourIntegerBox; }
            protected set
            {
                if (hourIntegerBox != null)
                {
                    hourIntegerBox.ValueChanged -= HoursIntegerBox_ValueChanged;
                    hourIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                hourIntegerBox = value;

                if (hourIntegerBox != null)
                {
                    // 0..23 matches TimeSpan.Hours, so whole days stay only in the day field.
                    hourIntegerBox.Maximum = 23;
                    hourIntegerBox.Minimum = 0;
                    hourIntegerBox.ValueChanged += HoursIntegerBox_ValueChanged;
                    hourIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// Часть с днями
        /// </summary>
        public IntegerBox DayIntegerBox
        {
            get { return dayIntegerBox; }
            protected set
            {
                if (dayIntegerBox != null)
                {
                    dayIntegerBox.ValueChanged -= DayIntegerBox_ValueChanged;
                    dayIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                dayIntegerBox = value;

                if (dayIntegerBox != null)
                {
                    // Days have no upper limit of their own. Value is still bounded by TimeSpan's
                    // own range and by Maximum.
                    dayIntegerBox.Maximum = int.MaxValue;
                    // A lower limit of zero for every field means negative durations cannot be
                    // entered field by field, matching the default Minimum of zero.
                    dayIntegerBox.Minimum = 0;
                    dayIntegerBox.ValueChanged += DayIntegerBox_ValueChanged;
                    dayIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="MillisecondsVisibility"/>
        /// </summary>
        public static readonly DependencyProperty MillisecondsVisibilityProperty = DependencyProperty.Register("MillisecondsVisibility", typeof(Visibility), typeof(TimeSpanBox),
                                                                                                                          new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Показывает или задает видимость для <see cref="MillisecondIntegerBox"/>
        /// </summary>
        public Visibility MillisecondsVisibility
        {
            get { return (Visibility)GetValue(MillisecondsVisibilityProperty); }
            set { SetValue(MillisecondsVisibilityProperty, value); }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="SecondsVisibility"/>
        /// </summary>
        public static readonly DependencyProperty SecondsVisibilityProperty = DependencyProperty.Register("SecondsVisibility", typeof(Visibility), typeof(TimeSpanBox),
                                                                                                                       new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Показывает или задает видимость для <see cref="SecondIntegerBox"/>
        /// </summary>
        public Visibility SecondsVisibility
        {
            get { return (Visibility)GetValue(SecondsVisibilityProperty); }
            set { SetValue(SecondsVisibilityProperty, value); }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="MinutesVisibility"/>
        /// </summary>
        public static readonly DependencyProperty MinutesVisibilityProperty = DependencyProperty.Register("MinutesVisibility", typeof(Visibility), typeof(TimeSpanBox),
                                                                                                                          new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Показывает или задает видимость для <see cref="MinuteIntegerBox"/>
        /// </summary>
        public Visibility MinutesVisibility
        {
            get { return (Visibility)GetValue(MinutesVisibilityProperty); }
            set { SetValue(MinutesVisibilityProperty, value); }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="HoursVisibility"/>
        /// </summary>
        public static readonly DependencyProperty HoursVisibilityProperty = DependencyProperty.Register("HoursVisibility", typeof(Visibility), typeof(TimeSpanBox),
                                                                                                                       new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Показывает или задает видимость для <see cref="HourIntegerBox"/>
        /// </summary>
        public Visibility HoursVisibility
        {
            get { return (Visibility)GetValue(HoursVisibilityProperty); }
            set { SetValue(HoursVisibilityProperty, value); }
        }

        /// <summary>
        /// Идентифицирует зависимое свойство <see cref="DaysVisibility"/>
        /// </summary>
        public static readonly DependencyProperty DaysVisibilityProperty = DependencyProperty.Register("DaysVisibility", typeof(Visibility), typeof(TimeSpanBox),
                                                                                                                      new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Показывает или задает видимость для <see cref="DayIntegerBox"/>
        /// </summary>
        public Visibility DaysVisibility
        {
            get { return (Visibility)GetValue(DaysVisibilityProperty); }
            set { SetValue(DaysVisibilityProperty, value); }
        }

        static TimeSpanBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanBox), new FrameworkPropertyMetadata(typeof(TimeSpanBox)));

            // Defaults allow any non-negative duration, starting from zero.
            MaximumProperty.OverrideMetadata(typeof(TimeSpanBox), new FrameworkPropertyMetadata(TimeSpan.MaxValue));
            MinimumProperty.OverrideMetadata(typeof(TimeSpanBox), new FrameworkPropertyMetadata(TimeSpan.Zero));
            ValueProperty.OverrideMetadata(typeof(TimeSpanBox), new FrameworkPropertyMetadata(TimeSpan.Zero));
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The fields are assigned before the text update below so the freshly found boxes
            // receive the current value. A missing part is null and is skipped everywhere.
            MillisecondIntegerBox = GetTemplateChild("PART_MillisecondIntegerBox") as IntegerBox;
            SecondIntegerBox = GetTemplateChild("PART_SecondIntegerBox") as IntegerBox;
            MinuteIntegerBox = GetTemplateChild("PART_MinuteIntegerBox") as IntegerBox;
            HourIntegerBox = GetTemplateChild("PART_HourIntegerBox") as IntegerBox;
            DayIntegerBox = GetTemplateChild("PART_DayIntegerBox") as IntegerBox;

            // Needed because the fields are not bound to Value; without this call they would show
            // their own defaults until Value next changed.
            UpdateText();
        }

        /// <summary>
        /// Возвращает часть по типу и публичному идентификатору, который генерируется в логическом дереве из набора частей
        /// </summary>
        /// <param name="partType">Тип части</param>
        protected override IntegerBox GetPart(TimeSpanBoxPartType partType)
        {
            switch (partType)
            {
                case TimeSpanBoxPartType.Millisecond:
                    return MillisecondIntegerBox;

                case TimeSpanBoxPartType.Second:
                    return SecondIntegerBox;

                case TimeSpanBoxPartType.Minute:
                    return MinuteIntegerBox;

                case TimeSpanBoxPartType.Hour:
                    return HourIntegerBox;

                case TimeSpanBoxPartType.Day:
                    return DayIntegerBox;

                default:
                    // None, or any unknown type, has no field.
                    return null;
            }
        }

        /// <summary>
        /// Возвращает тип части, которая была передана в параметре
        /// </summary>
        /// <param name="part">Часть, для которой необходимо определить тип части</param>
        protected override TimeSpanBoxPartType GetPartType(IntegerBox part)
        {
            if (part != null)
            {
                if (part == MillisecondIntegerBox)
                    return TimeSpanBoxPartType.Millisecond;

                if (part == SecondIntegerBox)
                    return TimeSpanBoxPartType.Second;

                if (part == MinuteIntegerBox)
                    return TimeSpanBoxPartType.Minute;

                if (part == HourIntegerBox)
                    return TimeSpanBoxPartType.Hour;

                if (part == DayIntegerBox)
                    return TimeSpanBoxPartType.Day;
            }

            // Also returned for a box that is not one of the current parts, for example one from a
            // previously applied template.
            return TimeSpanBoxPartType.None;
        }

        /// <summary>
        /// Вызывается всякий раз, когда экземпляр становится компонентом, получающим фокус (см. примечания).
        /// </summary>
        protected void Part_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // Keeps track of the focused field, so that operations on the selected part act on the
            // field the user last entered.
            var part = sender as IntegerBox;
            if (part != null)
            {
                CurrentSelectedPart = part;
            }
        }

        /// <summary>
        /// Обновляет отображение значения в частях
        /// </summary>
        public override void UpdateText()
        {
            // Components come from the normalised TimeSpan. A value of 1.02:03:04.005 shows days
            // 1, hours 2, minutes 3, seconds 4, ms 5.
            if (DayIntegerBox != null)
                DayIntegerBox.Value = Value.Days;
            if (HourIntegerBox != null)
                HourIntegerBox.Value = Value.Hours;
            if (MinuteIntegerBox != null)
                MinuteIntegerBox.Value = Value.Minutes;
            if (SecondIntegerBox != null)
                SecondIntegerBox.Value = Value.Seconds;
            if (MillisecondIntegerBox != null)
                MillisecondIntegerBox.Value = Value.Milliseconds;
        }


        /// <summary>
        /// Обрабатывает событие <see cref="IntegerBox.ValueChanged"/> у <see cref="IntegerBox"/>, который отвечает за ввод миллисекунда
        /// </summary>
        private void MillisecondIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // Each handler rebuilds Value by keeping the other four components and replacing just
            // one. Setting Value may update the field text again and raise ValueChanged once more
            // with the same number, which produces the same TimeSpan.
            Value = ComposeValue(Value.Days, Value.Hours, Value.Minutes, Value.Seconds, (int)e.NewValue);
        }

        /// <summary>
        /// Обрабатывает событие <see cref="IntegerBox.ValueChanged"/> у <see cref="IntegerBox"/>, который отвечает за ввод секунд
        /// </summary>
        private void SecondsIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            Value = ComposeValue(Value.Days, Value.Hours, Value.Minutes, (int)e.NewValue, Value.Milliseconds);
        }

        /// <summary>
        /// Обрабатывает событие <see cref="IntegerBox.ValueChanged"/> у <see cref="IntegerBox"/>, который отвечает за ввод минут
        /// </summary>
        private void MinutesIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            Value = ComposeValue(Value.Days, Value.Hours, (int)e.NewValue, Value.Seconds, Value.Milliseconds);
        }

        /// <summary>
        /// Обрабатывает событие <see cref="IntegerBox.ValueChanged"/> у <see cref="IntegerBox"/>, который отвечает за ввод часов
        /// </summary>
        private void HoursIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            Value = ComposeValue(Value.Days, (int)e.NewValue, Value.Minutes, Value.Seconds, Value.Milliseconds);
        }

        /// <summary>
        /// Обрабатывает событие <see cref="IntegerBox.ValueChanged"/> у <see cref="IntegerBox"/>, который отвечает за ввод дней
        /// </summary>
        private void DayIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // The conversion to int truncates any fractional part.
            Value = ComposeValue((int)e.NewValue, Value.Hours, Value.Minutes, Value.Seconds, Value.Milliseconds);
        }

        /// <summary>
        /// Builds a value from the given parts. Parts past TimeSpan's own range, such as a day count
        /// above about ten million, give TimeSpan.MaxValue, which the Value setter clamps to Maximum.
        /// </summary>
        private static TimeSpan ComposeValue(int days, int hours, int minutes, int seconds, int milliseconds)
        {
            try
            {
                return new TimeSpan(days, hours, minutes, seconds, milliseconds);
            }
            catch (ArgumentOutOfRangeException)
            {
                return TimeSpan.MaxValue;
            }
        }
    }
}
