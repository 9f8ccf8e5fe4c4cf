/*
 * Date-and-time spin control in which each step adds Step units of the part (millisecond through
 * year) selected in the templated DateTimeBox, falling back to DefaultPartEdit. The inner
 * DateTimeBox is bound two-way to this control's range, Value and visibility properties. Every
 * change of its selected part recomputes the Can flags, because whether a step fits the range
 * depends on the unit. Button clicks also select and focus a part in the box, so the next step and
 * the user's typing apply to the same unit.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WpfCommon.Controls
{
  [TemplatePart(Name = "PART_DateTimeBox", Type = typeof(DateTimeBox))]
  public class DateTimeUpDown : BaseUpDown<DateTime, int>
  {
    /// <summary>
    /// The metadata overrides widen the range to the whole DateTime span and make 1 the default
    /// step. DateTime.Now is evaluated once, when the type is initialised, so every instance
    /// defaults to that same moment and not to its own creation time.
    /// </summary>
    static DateTimeUpDown()
    {
      DefaultPartEditProperty = DependencyProperty.Register("DefaultPartEdit", typeof(DateTimeBoxPartType), typeof(DateTimeUpDown), new FrameworkPropertyMetadata(DateTimeBoxPartType.Day));
      MillisecondsVisibilityProperty = DependencyProperty.Register("MillisecondsVisibility", typeof(Visibility), typeof(DateTimeUpDown), new FrameworkPropertyMetadata(Visibility.Collapsed));
      SecondsVisibilityProperty = DependencyProperty.Register("SecondsVisibility", typeof(Visibility), typeof(DateTimeUpDown), new FrameworkPropertyMetadata(Visibility.Collapsed));
      TimeVisibilityProperty = DependencyProperty.Register("TimeVisibility", typeof(Visibility), typeof(DateTimeUpDown), new FrameworkPropertyMetadata(Visibility.Visible));
      DateVisibilityProperty = DependencyProperty.Register("DateVisibility", typeof(Visibility), typeof(DateTimeUpDown), new FrameworkPropertyMetadata(Visibility.Visible));

      DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeUpDown), new FrameworkPropertyMetadata(typeof(DateTimeUpDown)));
      MaximumProperty.OverrideMetadata(typeof(DateTimeUpDown), new FrameworkPropertyMetadata(DateTime.MaxValue));
      MinimumProperty.OverrideMetadata(typeof(DateTimeUpDown), new FrameworkPropertyMetadata(DateTime.MinValue));
      StepProperty.OverrideMetadata(typeof(DateTimeUpDown), new FrameworkPropertyMetadata(1));
      ValueProperty.OverrideMetadata(typeof(DateTimeUpDown), new FrameworkPropertyMetadata(DateTime.Now));
    }

    #region Properties
    #region DateTimeBox
    private DateTimeBox dateTimeBox;

    /// <summary>
    /// Swapping the box detaches SelectedPartChanged and clears all seven bindings on the old box
    /// before wiring the new one, so a discarded template part no longer writes back into this
    /// control.
    /// </summary>
    public DateTimeBox DateTimeBox
    {
      get => dateTimeBox; protected set
      {
        if (dateTimeBox is not null)
        {
          dateTimeBox.SelectedPartChanged -= DateTimeBox_SelectedPartChanged;
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.MaximumProperty);
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.MinimumProperty);
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.ValueProperty);
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.DateVisibilityProperty);
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.MillisecondsVisibilityProperty);
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.SecondsVisibilityProperty);
          BindingOperations.ClearBinding(dateTimeBox, DateTimeBox.TimeVisibilityProperty);
        }

        dateTimeBox = value;

        if (dateTimeBox is not null)
        {
          dateTimeBox.SelectedPartChanged += DateTimeBox_SelectedPartChanged;
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.MaximumProperty, CreateBinding("Maximum"));
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.MinimumProperty, CreateBinding("Minimum"));
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.ValueProperty, CreateBinding("Value"));
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.DateVisibilityProperty, CreateBinding("DateVisibility"));
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.MillisecondsVisibilityProperty, CreateBinding("MillisecondsVisibility"));
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.SecondsVisibilityProperty, CreateBinding("SecondsVisibility"));
          BindingOperations.SetBinding(dateTimeBox, DateTimeBox.TimeVisibilityProperty, CreateBinding("TimeVisibility"));
        }
      }
    }
    #endregion

    public DateTimeBoxPartType DefaultPartEdit
    {
      get { return (DateTimeBoxPartType)GetValue(DefaultPartEditProperty); }
      set { SetValue(DefaultPartEditProperty, value); }
    }
    public static readonly DependencyProperty DefaultPartEditProperty;

    public Visibility MillisecondsVisibility
    {
      get { return (Visibility)GetValue(MillisecondsVisibilityProperty); }
      set { SetValue(MillisecondsVisibilityProperty, value); }
    }
    public static readonly DependencyProperty MillisecondsVisibilityProperty;

    public Visibility SecondsVisibility
    {
      get { return (Visibility)GetValue(SecondsVisibilityProperty); }
      set { SetValue(SecondsVisibilityProperty, value); }
    }
    public static readonly DependencyProperty SecondsVisibilityProperty;

    public Visibility TimeVisibility
    {
      get { return (Visibility)GetValue(TimeVisibilityProperty); }
      set { SetValue(TimeVisibilityProperty, value); }
    }
    public static readonly DependencyProperty TimeVisibilityProperty;

    public Visibility DateVisibility
    {
      get { return (Visibility)GetValue(DateVisibilityProperty); }
      set { SetValue(DateVisibilityProperty, value); }
    }
    public static readonly DependencyProperty DateVisibilityProperty;
    #endregion

    /// <summary>
    /// Negates Step for Decrease, then adds it in the unit of the selected part, or of
    /// DefaultPartEdit when nothing or None is selected. DateTime's Add methods throw
    /// ArgumentOutOfRangeException past the DateTime range, and the catch returns Value unchanged,
    /// which UpdateCanProperties reads as no movement. For example, on the last day DateTime
    /// supports with the Day part, AddDays(1) throws and increasing is disabled.
    /// </summary>
    protected override DateTime GetUpdatedValue(UpDownOperations operation)
    {
      int step = operation switch
      {
        UpDownOperations.Increase => Step,
        UpDownOperations.Decrease => -Step,
        _ => 0,
      };

      DateTime value = Value;
      try
      {
        DateTimeBoxPartType partType = DateTimeBox?.CurrentSelectedPartType ?? DefaultPartEdit;
        if (partType == DateTimeBoxPartType.None)
        {
          partType = DefaultPartEdit;
        }
        switch (partType)
        {
          case DateTimeBoxPartType.Millisecond:
            value = Value.AddMilliseconds(step);
            break;

          case DateTimeBoxPartType.Second:
            value = Value.AddSeconds(step);
            break;

          case DateTimeBoxPartType.Minute:
            value = Value.AddMinutes(step);
            break;

          case DateTimeBoxPartType.Hour:
            value = Value.AddHours(step);
            break;

          case DateTimeBoxPartType.Day:
            value = Value.AddDays(step);
            break;

          case DateTimeBoxPartType.Month:
            // AddMonths keeps the day when it can and otherwise uses the month's last day, so
            // January 31 plus one month gives the last day of February.
            value = Value.AddMonths(step);
            break;

          case DateTimeBoxPartType.Year:
            value = Value.AddYears(step);
            break;
        }
      }
      catch (ArgumentOutOfRangeException)
      {
        value = Value;
      }

      return value;
    }

    /// <summary>
    /// The base setters move only their own Click handlers, so this class's extra handler is taken
    /// off the old buttons before base.OnApplyTemplate replaces them and added to the new ones
    /// afterwards; the template has to supply both buttons here, since they are used without a null
    /// check.
    /// </summary>
    public override void OnApplyTemplate()
    {
      if (RepeatButtonDown is not null)
        RepeatButtonDown.Click -= RepeatButton_Click;
      if (RepeatButtonUp is not null)
        RepeatButtonUp.Click -= RepeatButton_Click;

      base.OnApplyTemplate();

      DateTimeBox = GetTemplateChild("PART_DateTimeBox") as DateTimeBox;

      RepeatButtonUp.Click += RepeatButton_Click;
      RepeatButtonDown.Click += RepeatButton_Click;
    }

    /// <summary>
    /// Selects DefaultPartEdit if no part is selected, then focuses the selected part, so the
    /// stepped unit is visible and later steps and typing act on it.
    /// </summary>
    private void RepeatButton_Click(object sender, RoutedEventArgs e)
    {
      if (DateTimeBox is not null)
      {
        if (DateTimeBox.CurrentSelectedPartType == DateTimeBoxPartType.None)
        {
          DateTimeBox.CurrentSelectedPartType = DefaultPartEdit;
        }

        DateTimeBox.CurrentSelectedPart?.Focus();
      }
    }

    /// <summary>
    /// Has the inner box rewrite its text from the stepped Value.
    /// </summary>
    protected override void UpdateInnerVisual()
    {
      if (DateTimeBox is not null)
      {
        DateTimeBox.UpdateText();
      }
    }

    /// <summary>
    /// The selected unit decides how far a step moves, so the Can flags are recomputed whenever it
    /// changes; near DateTime.MaxValue a Second step may still fit while a Year step does not.
    /// </summary>
    private void DateTimeBox_SelectedPartChanged(object sender, EventArgs e)
    {
      UpdateCanProperties();
    }
  }
}
