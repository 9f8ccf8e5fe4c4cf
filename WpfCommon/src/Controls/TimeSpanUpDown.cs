/*
 * A spin control for TimeSpan values. It binds a templated TimeSpanBox's range, value and part
 * visibility to its own properties. On a spin request it adds Step to whichever component the box
 * has selected, falling back to DefaultPartEdit. OnApplyTemplate must run base.OnApplyTemplate
 * first, which supplies the repeat buttons, and only then locate PART_TimeSpanBox. Repeat button
 * clicks also move keyboard focus into the part being edited.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WpfCommon.Controls
{
    [TemplatePart(Name = "PART_TimeSpanBox", Type = typeof(TimeSpanBox))]
    public class TimeSpanUpDown : BaseUpDown<TimeSpan, int>
    {
        /// <summary>
        /// Backing field for the templated box. The property setter keeps the event subscription
        /// and all bindings in step with it.
        /// </summary>
        private TimeSpanBox timeSpanBox;

        public TimeSpanBox TimeSpanBox
        {
            get { return timeSpanBox; }
            // The old box is detached before the new one is attached. A box from a replaced
            // template then keeps no handler or binding tied to this control. Each binding is
            // created from this control's property name.
            protected set
            {
                if (timeSpanBox != null)
                {
                    timeSpanBox.SelectedPartChanged -= TimeSpanBox_SelectedPartChanged;

                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.MaximumProperty);
                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.MinimumProperty);
                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.ValueProperty);

                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.MillisecondsVisibilityProperty);
                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.SecondsVisibilityProperty);
                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.MinutesVisibilityProperty);
                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.HoursVisibilityProperty);
                    BindingOperations.ClearBinding(timeSpanBox, TimeSpanBox.DaysVisibilityProperty);
                }

                // Null is allowed, for a template without the part. Nothing is then attached, and
                // the null-conditional uses elsewhere turn box-dependent steps into no-ops.
                timeSpanBox = value;

                if (timeSpanBox != null)
                {
                    timeSpanBox.SelectedPartChanged += TimeSpanBox_SelectedPartChanged;

                    timeSpanBox.SetBinding(TimeSpanBox.MaximumProperty, CreateBinding(nameof(Maximum)));
                    timeSpanBox.SetBinding(TimeSpanBox.MinimumProperty, CreateBinding(nameof(Minimum)));
                    timeSpanBox.SetBinding(TimeSpanBox.ValueProperty, CreateBinding(nameof(Value)));

                    timeSpanBox.SetBinding(TimeSpanBox.MillisecondsVisibilityProperty, CreateBinding(nameof(MillisecondsVisibility)));
                    timeSpanBox.SetBinding(TimeSpanBox.SecondsVisibilityProperty, CreateBinding(nameof(SecondsVisibility)));
                    timeSpanBox.SetBinding(TimeSpanBox.MinutesVisibilityProperty, CreateBinding(nameof(MinutesVisibility)));
                    timeSpanBox.SetBinding(TimeSpanBox.HoursVisibilityProperty, CreateBinding(nameof(HoursVisibility)));
                    timeSpanBox.SetBinding(TimeSpanBox.DaysVisibilityProperty, CreateBinding(nameof(DaysVisibility)));
                }
            }
        }

        /// <summary>
        /// The part a spin edits when the box is missing or has no part selected. Defaults to
        /// Second.
        /// </summary>
        public static readonly DependencyProperty DefaultPartEditProperty = DependencyProperty.Register("DefaultPartEdit", typeof(TimeSpanBoxPartType), typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(TimeSpanBoxPartType.Second));
        public TimeSpanBoxPartType DefaultPartEdit
        {
            get { return (TimeSpanBoxPartType)GetValue(DefaultPartEditProperty); }
            set { SetValue(DefaultPartEditProperty, value); }
        }

        /// <summary>
        /// By default milliseconds and days are collapsed, and seconds, minutes and hours are
        /// visible.
        /// </summary>
        public static readonly DependencyProperty MillisecondsVisibilityProperty = DependencyProperty.Register("MillisecondsVisibility", typeof(Visibility), typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(Visibility.Collapsed));
        public Visibility MillisecondsVisibility
        {
            get { return (Visibility)GetValue(MillisecondsVisibilityProperty); }
            set { SetValue(MillisecondsVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SecondsVisibilityProperty = DependencyProperty.Register("SecondsVisibility", typeof(Visibility), typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility SecondsVisibility
        {
            get { return (Visibility)GetValue(SecondsVisibilityProperty); }
            set { SetValue(SecondsVisibilityProperty, value); }
        }

        public static readonly DependencyProperty MinutesVisibilityProperty = DependencyProperty.Register("MinutesVisibility", typeof(Visibility), typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility MinutesVisibility
        {
            get { return (Visibility)GetValue(MinutesVisibilityProperty); }
            set { SetValue(MinutesVisibilityProperty, value); }
        }

        public static readonly DependencyProperty HoursVisibilityProperty = DependencyProperty.Register("HoursVisibility", typeof(Visibility), typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility HoursVisibility
        {
            get { return (Visibility)GetValue(HoursVisibilityProperty); }
            set { SetValue(HoursVisibilityProperty, value); }
        }

        public static readonly DependencyProperty DaysVisibilityProperty = DependencyProperty.Register("DaysVisibility", typeof(Visibility), typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(Visibility.Collapsed));
        public Visibility DaysVisibility
        {
            get { return (Visibility)GetValue(DaysVisibilityProperty); }
            set { SetValue(DaysVisibilityProperty, value); }
        }

        /// <summary>
        /// Overrides the base defaults for this type: range TimeSpan.Zero to TimeSpan.MaxValue, a
        /// step of 1 unit of the edited part, and a starting value of zero.
        /// </summary>
        static TimeSpanUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(typeof(TimeSpanUpDown)));

            MaximumProperty.OverrideMetadata(typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(TimeSpan.MaxValue));
            MinimumProperty.OverrideMetadata(typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(TimeSpan.Zero));
            StepProperty.OverrideMetadata(typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(1));
            ValueProperty.OverrideMetadata(typeof(TimeSpanUpDown), new FrameworkPropertyMetadata(TimeSpan.Zero));
        }

        /// <summary>
        /// Computes the spun value without assigning it. Example: Value 1:02:59 with Minute
        /// selected and Step 1 gives new TimeSpan(0, 1, 3, 59, 0) = 1:03:59. With Second selected,
        /// 59 + 1 = 60 seconds is carried by the constructor into 1:03:00.
        /// </summary>
        protected override TimeSpan GetUpdatedValue(UpDownOperations operation)
        {
            int stepOperation;
            switch (operation)
            {
                case UpDownOperations.Increase:
                    stepOperation = Step;
                    break;
                case UpDownOperations.Decrease:
                    stepOperation = -Step;
                    break;
                default:
                    stepOperation = 0;
                    break;
            }

            // Starting from the current value means an unmatched part type returns Value
            // unchanged. That happens when DefaultPartEdit is also None.
            var updatedValue = Value;

            try
            {
                // A null box or a None selection both resolve to DefaultPartEdit.
                var groupToEdit = TimeSpanBox?.CurrentSelectedPartType ?? DefaultPartEdit;
                if (groupToEdit == TimeSpanBoxPartType.None)
                {
                    groupToEdit = DefaultPartEdit;
                }

                switch (groupToEdit)
                {
                    case TimeSpanBoxPartType.Millisecond:
                        // The span is rebuilt from whole components only, so any ticks below one
                        // millisecond in Value are dropped on every spin.
                        updatedValue = new TimeSpan(Value.Days, Value.Hours, Value.Minutes, Value.Seconds, Value.Milliseconds + stepOperation);
                        break;
                    case TimeSpanBoxPartType.Second:
                        updatedValue = new TimeSpan(Value.Days, Value.Hours, Value.Minutes, Value.Seconds + stepOperation, Value.Milliseconds);
                        break;

                    case TimeSpanBoxPartType.Minute:
                        updatedValue = new TimeSpan(Value.Days, Value.Hours, Value.Minutes + stepOperation, Value.Seconds, Value.Milliseconds);
                        break;

                    case TimeSpanBoxPartType.Hour:
                        updatedValue = new TimeSpan(Value.Days, Value.Hours + stepOperation, Value.Minutes, Value.Seconds, Value.Milliseconds);
                        break;

                    case TimeSpanBoxPartType.Day:
                        updatedValue = new TimeSpan(Value.Days + stepOperation, Value.Hours, Value.Minutes, Value.Seconds, Value.Milliseconds);
                        break;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                updatedValue = Value;
            }

            return updatedValue;
        }

        /// <summary>
        /// Handlers are removed from the current buttons before the template is reapplied.
        /// Otherwise a repeated apply would subscribe the same handler twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (RepeatButtonDown != null)
            {
                RepeatButtonDown.Click -= RepeatButton_Click;
            }

            if (RepeatButtonUp != null)
            {
                RepeatButtonUp.Click -= RepeatButton_Click;
            }

            base.OnApplyTemplate();
            TimeSpanBox = GetTemplateChild("PART_TimeSpanBox") as TimeSpanBox;

            // Requires the template to provide both repeat buttons by the time
            // base.OnApplyTemplate returns.
            RepeatButtonUp.Click += RepeatButton_Click;
            RepeatButtonDown.Click += RepeatButton_Click;
        }

        /// <summary>
        /// Selects DefaultPartEdit when nothing is selected, so the spun part is also the
        /// highlighted one. Then it focuses that part so keyboard input continues there after a
        /// click.
        /// </summary>
        private void RepeatButton_Click(object sender, RoutedEventArgs e)
        {
            if (TimeSpanBox != null)
            {
                if (TimeSpanBox.CurrentSelectedPartType == TimeSpanBoxPartType.None)
                {
                    TimeSpanBox.CurrentSelectedPartType = DefaultPartEdit;
                }

                TimeSpanBox.CurrentSelectedPart?.Focus();
            }
        }

        /// <summary>
        /// Refreshes the box's displayed text. It does nothing when the template has no box.
        /// </summary>
        protected override void UpdateInnerVisual()
        {
            TimeSpanBox?.UpdateText();
        }

        /// <summary>
        /// GetUpdatedValue depends on the selected part, so the base control's Can state is
        /// recomputed whenever the selection moves.
        /// </summary>
        private void TimeSpanBox_SelectedPartChanged(object sender, EventArgs e)
        {
            UpdateCanProperties();
        }
    }
}
