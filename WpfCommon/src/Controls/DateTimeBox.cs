/*
 * Edits a DateTime through up to seven integer fields taken from the control template, one per
 * component from year down to millisecond. OnApplyTemplate fetches the parts and assigns them
 * through property setters, which move the ValueChanged and focus handlers from the old part to
 * the new one and set each part's range. Editing a field rebuilds Value from the current
 * components plus the new one, and every Value change writes all components back to the fields
 * through UpdateText. GetPart and GetPartType translate between part kinds and fields for the
 * generic base, and focus tracking keeps CurrentSelectedPart on the field last entered.
 */
using System;
using System.Windows;


namespace WpfCommon.Controls
{
    /// <summary>
    /// 提供时、分、秒及其部分以及年、月、日字段的编辑和递增递减等功能。
    /// </summary>
    [TemplatePart(Name = "PART_MillisecondIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_SecondIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_MinuteIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_HourIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_DayIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_MonthIntegerBox", Type = typeof(IntegerBox))]
    [TemplatePart(Name = "PART_YearIntegerBox", Type = typeof(IntegerBox))]
    public class DateTimeBox : BaseCompositeIntegerBox<DateTime, DateTimeBoxPartType>
    {
        /// <summary>
        /// Each stays null until the template is applied, and remains null when the template has no
        /// part of that name; every member that dereferences one checks for null first.
        /// </summary>
        private IntegerBox millisecondIntegerBox;
        private IntegerBox secondIntegerBox;
        private IntegerBox minuteIntegerBox;
        private IntegerBox hourIntegerBox;
        private IntegerBox dayIntegerBox;
        private IntegerBox monthIntegerBox;
        private IntegerBox yearIntegerBox;

        /// <summary>
        /// 获取或设置用于编辑毫秒的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox MillisecondIntegerBox
        {
            get => millisecondIntegerBox;
            // Unhooks the old part before storing the new one, so a replaced template part no
            // longer edits this Value. The same unhook-then-hook pattern repeats in every part
            // setter below; Part_GotKeyboardFocus is shared by all seven parts, while each part
            // has its own ValueChanged handler.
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
                    // The fixed ranges match DateTime's component limits: 0-999 milliseconds here,
                    // 0-59 for seconds and minutes, 0-23 hours, 1-12 months and 1-9999 years.
                    millisecondIntegerBox.Maximum = 999;
                    millisecondIntegerBox.Minimum = decimal.Zero;
                    // Handlers are attached only after the range is set, so adjusting Maximum and
                    // Minimum on a fresh part cannot call back into this control.
                    millisecondIntegerBox.ValueChanged += MillisecondIntegerBox_ValueChanged;
                    millisecondIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }
        /// <summary>
        /// 获取或设置用于编辑秒的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox SecondIntegerBox
        {
            get => secondIntegerBox;
            protected set
            {
                if (secondIntegerBox != null)
                {
                    secondIntegerBox.ValueChanged -= SecondIntegerBox_ValueChanged;
                    secondIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                secondIntegerBox = value;

                if (secondIntegerBox != null)
                {
                    secondIntegerBox.Maximum = 59;
                    secondIntegerBox.Minimum = decimal.Zero;
                    secondIntegerBox.ValueChanged += SecondIntegerBox_ValueChanged;
                    secondIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }
        /// <summary>
        /// 获取或设置用于编辑分的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox MinuteIntegerBox
        {
            get => minuteIntegerBox;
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
                    minuteIntegerBox.Maximum = 59;
                    minuteIntegerBox.Minimum = decimal.Zero;
                    minuteIntegerBox.ValueChanged += MinutesIntegerBox_ValueChanged;
                    minuteIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }
        /// <summary>
        /// 获取或设置用于编辑时的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox HourIntegerBox
        {
            get => hourIntegerBox;
            protected set
            {
                if (hourIntegerBox != null)
                {
                    hourIntegerBox.ValueChanged -= HourIntegerBox_ValueChanged;
                    hourIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                hourIntegerBox = value;

                if (hourIntegerBox != null)
                {
                    hourIntegerBox.Maximum = 23;
                    hourIntegerBox.Minimum = decimal.Zero;
                    hourIntegerBox.ValueChanged += HourIntegerBox_ValueChanged;
                    hourIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }
        /// <summary>
        /// 获取或设置用于编辑日的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox DayIntegerBox
        {
            get => dayIntegerBox;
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
                    // Unlike the fixed ranges, the day limit comes from the current Value: a Value
                    // in February 2024 gives 29, one in April gives 30.
                    // ValuePropertyChangedCallback keeps the limit current afterwards.
                    dayIntegerBox.Maximum = DateTime.DaysInMonth(Value.Year, Value.Month);
                    dayIntegerBox.Minimum = decimal.One;
                    dayIntegerBox.ValueChanged += DayIntegerBox_ValueChanged;
                    dayIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }
        /// <summary>
        /// 获取或设置用于编辑月的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox MonthIntegerBox
        {
            get => monthIntegerBox;
            protected set
            {
                if (monthIntegerBox != null)
                {
                    monthIntegerBox.ValueChanged -= MonthIntegerBox_ValueChanged;
                    monthIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                monthIntegerBox = value;

                if (monthIntegerBox != null)
                {
                    monthIntegerBox.Maximum = 12;
                    monthIntegerBox.Minimum = decimal.One;
                    monthIntegerBox.ValueChanged += MonthIntegerBox_ValueChanged;
                    monthIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }
        /// <summary>
        /// 获取或设置用于编辑年的<see cref="IntegerBox"/>。
        /// </summary>
        public IntegerBox YearIntegerBox
        {
            get => yearIntegerBox;
            protected set
            {
                if (yearIntegerBox != null)
                {
                    yearIntegerBox.ValueChanged -= YearIntegerBox_ValueChanged;
                    yearIntegerBox.GotKeyboardFocus -= Part_GotKeyboardFocus;
                }

                yearIntegerBox = value;

                if (yearIntegerBox != null)
                {
                    yearIntegerBox.Maximum = 9999;
                    yearIntegerBox.Minimum = decimal.One;
                    yearIntegerBox.ValueChanged += YearIntegerBox_ValueChanged;
                    yearIntegerBox.GotKeyboardFocus += Part_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// Registered without a change callback, so this class never reacts to them. By default the
        /// millisecond and second fields start collapsed while the time and date fields show.
        /// </summary>
        public static readonly DependencyProperty MillisecondsVisibilityProperty = DependencyProperty.Register(nameof(MillisecondsVisibility), typeof(Visibility), typeof(DateTimeBox),
            new FrameworkPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty SecondsVisibilityProperty = DependencyProperty.Register(nameof(SecondsVisibility), typeof(Visibility), typeof(DateTimeBox),
            new FrameworkPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty TimeVisibilityProperty = DependencyProperty.Register(nameof(TimeVisibility), typeof(Visibility), typeof(DateTimeBox),
            new FrameworkPropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty DateVisibilityProperty = DependencyProperty.Register(nameof(DateVisibility), typeof(Visibility), typeof(DateTimeBox),
            new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 获取或设置用于标识毫秒分量显示与否的<see cref="DependencyProperty"/>。
        /// </summary>
        public Visibility MillisecondsVisibility
        {
            get { return (Visibility)GetValue(MillisecondsVisibilityProperty); }
            set { SetValue(MillisecondsVisibilityProperty, value); }
        }
        /// <summary>
        /// 获取或设置用于标识秒分量显示与否的<see cref="DependencyProperty"/>。
        /// </summary>
        public Visibility SecondsVisibility
        {
            get { return (Visibility)GetValue(SecondsVisibilityProperty); }
            set { SetValue(SecondsVisibilityProperty, value); }
        }
        /// <summary>
        /// 获取或设置用于标识时分量显示与否的<see cref="DependencyProperty"/>。
        /// </summary>
        public Visibility TimeVisibility
        {
            get { return (Visibility)GetValue(TimeVisibilityProperty); }
            set { SetValue(TimeVisibilityProperty, value); }
        }
        /// <summary>
        /// 获取或设置用于标识年月日分量显示与否的<see cref="DependencyProperty"/>。
        /// </summary>
        public Visibility DateVisibility
        {
            get { return (Visibility)GetValue(DateVisibilityProperty); }
            set { SetValue(DateVisibilityProperty, value); }
        }


        static DateTimeBox()
        {
            // Keys the default style to this type so the theme template that supplies the PART_
            // fields is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeBox), new FrameworkPropertyMetadata(typeof(DateTimeBox)));
            // Widens the inherited bounds to the whole DateTime range for this type.
            MaximumProperty.OverrideMetadata(typeof(DateTimeBox), new FrameworkPropertyMetadata(DateTime.MaxValue));
            MinimumProperty.OverrideMetadata(typeof(DateTimeBox), new FrameworkPropertyMetadata(DateTime.MinValue));
            // DateTime.Now is read once, when the static constructor runs, so every instance
            // without its own Value defaults to that same moment rather than to its creation time.
            // The callback registered here is what pushes each new Value into the fields.
            ValueProperty.OverrideMetadata(typeof(DateTimeBox), new FrameworkPropertyMetadata(DateTime.Now, ValuePropertyChangedCallback));
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Assigning through the setters rather than the fields unhooks any parts of a previous
            // template, then hooks and bounds the new ones. The day part reads Value for its limit
            // here, before UpdateText writes it.
            MillisecondIntegerBox = GetTemplateChild("PART_MillisecondIntegerBox") as IntegerBox;
            SecondIntegerBox = GetTemplateChild("PART_SecondIntegerBox") as IntegerBox;
            MinuteIntegerBox = GetTemplateChild("PART_MinuteIntegerBox") as IntegerBox;
            HourIntegerBox = GetTemplateChild("PART_HourIntegerBox") as IntegerBox;
            DayIntegerBox = GetTemplateChild("PART_DayIntegerBox") as IntegerBox;
            MonthIntegerBox = GetTemplateChild("PART_MonthIntegerBox") as IntegerBox;
            YearIntegerBox = GetTemplateChild("PART_YearIntegerBox") as IntegerBox;

            // Fresh parts hold their own values, so the current Value is pushed into them once all
            // seven are wired.
            UpdateText();
        }


        /// <summary>
        /// Lets the generic base reach a field by kind. Returns null for None, for an unlisted kind
        /// and for a part the template did not supply.
        /// </summary>
        protected override IntegerBox GetPart(DateTimeBoxPartType partType)
        {
            switch (partType)
            {
                case DateTimeBoxPartType.Millisecond:
                    return MillisecondIntegerBox;
                case DateTimeBoxPartType.Second:
                    return SecondIntegerBox;
                case DateTimeBoxPartType.Minute:
                    return MinuteIntegerBox;
                case DateTimeBoxPartType.Hour:
                    return HourIntegerBox;
                case DateTimeBoxPartType.Day:
                    return DayIntegerBox;
                case DateTimeBoxPartType.Month:
                    return MonthIntegerBox;
                case DateTimeBoxPartType.Year:
                    return YearIntegerBox;
                case DateTimeBoxPartType.None:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Matches by reference against the seven stored parts. Null, or a box that is none of
        /// them, yields None.
        /// </summary>
        protected override DateTimeBoxPartType GetPartType(IntegerBox part)
        {
            if (part != null)
            {
                if (part == MillisecondIntegerBox)
                {
                    return DateTimeBoxPartType.Millisecond;
                }
                else if (part == SecondIntegerBox)
                {
                    return DateTimeBoxPartType.Second;
                }
                else if (part == MinuteIntegerBox)
                {
                    return DateTimeBoxPartType.Minute;
                }
                else if (part == HourIntegerBox)
                {
                    return DateTimeBoxPartType.Hour;
                }
                else if (part == DayIntegerBox)
                {
                    return DateTimeBoxPartType.Day;
                }
                else if (part == MonthIntegerBox)
                {
                    return DateTimeBoxPartType.Month;
                }
                else if (part == YearIntegerBox)
                {
                    return DateTimeBoxPartType.Year;
                }
            }

            return DateTimeBoxPartType.None;
        }

        /// <summary>
        /// Hooked on every part, so CurrentSelectedPart follows whichever field most recently
        /// received keyboard focus; senders that are not an IntegerBox are ignored.
        /// </summary>
        protected void Part_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            if (sender is IntegerBox integerBox)
            {
                CurrentSelectedPart = integerBox;
            }
        }

        /// <summary>
        /// 更新日期时间值包含的值到图形界面。
        /// </summary>
        public override void UpdateText()
        {
            // Day is written before month and year, so during a Value change the day part must
            // already accept the new day; ValuePropertyChangedCallback lifts its limit to 31 for
            // that. Missing parts are skipped.
            if (DayIntegerBox != null)
                DayIntegerBox.Value = Value.Day;

            if (MonthIntegerBox != null)
                MonthIntegerBox.Value = Value.Month;

            if (YearIntegerBox != null)
                YearIntegerBox.Value = Value.Year;

            if (HourIntegerBox != null)
                HourIntegerBox.Value = Value.Hour;

            if (MinuteIntegerBox != null)
                MinuteIntegerBox.Value = Value.Minute;

            if (SecondIntegerBox != null)
                SecondIntegerBox.Value = Value.Second;

            if (MillisecondIntegerBox != null)
                MillisecondIntegerBox.Value = Value.Millisecond;
        }


        private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs for every Value change, whether it comes from a field edit, a binding or code,
            // so the fields end up showing the new Value.
            if (d is DateTimeBox dateTimeBox)
            {
                // Lifts the day limit to the longest month first, so the new day is not clamped by
                // the previous month's length while the fields are written.
                if (dateTimeBox.dayIntegerBox != null)
                {
                    dateTimeBox.dayIntegerBox.Maximum = 31;
                }

                dateTimeBox.UpdateText();

                if (dateTimeBox.dayIntegerBox != null)
                {
                    // Restores the real month length once all fields hold the new Value. Example:
                    // moving Value to 15 February 2023 leaves the day part at 15 with a limit of
                    // 28.
                    dateTimeBox.dayIntegerBox.Maximum = DateTime.DaysInMonth(dateTimeBox.Value.Year, dateTimeBox.Value.Month);
                }
            }
        }

        private void MillisecondIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // Each handler swaps one component into the current Value. The (int) cast drops any
            // fractional part of the decimal field value, and the rebuilt Value triggers
            // ValuePropertyChangedCallback, which writes every field back.
            Value = ComposeValue(Value.Year, Value.Month, Value.Day, Value.Hour, Value.Minute, Value.Second, (int)e.NewValue);
        }

        private void SecondIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // Second, minute and hour edits need no clamping, because their field ranges match
            // DateTime's and the date part of Value is already valid.
            Value = ComposeValue(Value.Year, Value.Month, Value.Day, Value.Hour, Value.Minute, (int)e.NewValue, Value.Millisecond);
        }

        private void MinutesIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            Value = ComposeValue(Value.Year, Value.Month, Value.Day, Value.Hour, (int)e.NewValue, Value.Second, Value.Millisecond);
        }

        private void HourIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            Value = ComposeValue(Value.Year, Value.Month, Value.Day, (int)e.NewValue, Value.Minute, Value.Second, Value.Millisecond);
        }

        private void DayIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // DateTime rejects a day past the month's end with ArgumentOutOfRangeException;
            // ValuePropertyChangedCallback keeps the day part's Maximum at the month length.
            Value = ComposeValue(Value.Year, Value.Month, (int)e.NewValue, Value.Hour, Value.Minute, Value.Second, Value.Millisecond);
        }

        private void MonthIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // A shorter target month clamps the day instead of failing. Example: 31 January 2023
            // changed to month 2 gives DaysInMonth 28, so the result is 28 February 2023, and the
            // callback then writes 28 into the day part.
            int daysInMonth = DateTime.DaysInMonth(Value.Year, (int)e.NewValue);
            int actualDays = Value.Day;
            if (daysInMonth < actualDays)
            {
                actualDays = daysInMonth;
            }

            Value = ComposeValue(Value.Year, (int)e.NewValue, actualDays, Value.Hour, Value.Minute, Value.Second, Value.Millisecond);
        }

        private void YearIntegerBox_ValueChanged(object sender, DecimalBoxValueChanged e)
        {
            // The same clamp covers leap days: 29 February 2024 with the year set to 2023 finds 28
            // days and becomes 28 February 2023. Other dates keep their day.
            int daysInMonth = DateTime.DaysInMonth((int)e.NewValue, Value.Month);
            int actualDays = Value.Day;
            if (daysInMonth < actualDays)
            {
                actualDays = daysInMonth;
            }

            Value = ComposeValue((int)e.NewValue, Value.Month, actualDays, Value.Hour, Value.Minute, Value.Second, Value.Millisecond);
        }

        /// <summary>
        /// Builds a value from the given components, keeping the kind and sub-millisecond ticks of
        /// the current Value.
        /// </summary>
        private DateTime ComposeValue(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            // Value.Ticks % TicksPerMillisecond is the 0-9999 ticks below the millisecond; for
            // example, a Value whose Ticks end in 12,345 re-adds 2,345 after the components are
            // rebuilt. The constructor throws ArgumentOutOfRangeException for components outside
            // DateTime's ranges.
            return new DateTime(year, month, day, hour, minute, second, millisecond, Value.Kind)
                .AddTicks(Value.Ticks % TimeSpan.TicksPerMillisecond);
        }
    }
}
