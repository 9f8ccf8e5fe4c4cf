/*
 * Abstract spin control over a comparable value T, stepped by an amount of type S. The template's
 * up and down repeat buttons, the mouse wheel and the Up/Down keys all end in the two button click
 * handlers. Those handlers ask the subclass for the stepped value through GetUpdatedValue, store
 * it through the clamping Value setter and call UpdateInnerVisual. Any change to Value, Minimum,
 * Maximum or Step re-coerces Value into range and recomputes CanIncreaseValue and
 * CanDecreaseValue, which enable or disable the buttons. The wheel and key handlers act on the
 * buttons that OnApplyTemplate finds.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace WpfCommon.Controls
{
  [TemplatePart(Name = "PART_RepeatButtonDown", Type = typeof(RepeatButton))]
  [TemplatePart(Name = "PART_RepeatButtonUp", Type = typeof(RepeatButton))]
  public abstract class BaseUpDown<T, S> : UserControl where T : IComparable<T>
  {
    #region Properties
    /// <summary>
    /// Returns the value one step away from Value in the given direction without storing it;
    /// UpdateCanProperties calls it to probe a step as well as the click handlers to perform one.
    /// </summary>
    protected abstract T GetUpdatedValue(UpDownOperations operation);
    /// <summary>
    /// Called after each button step to refresh the child control that shows Value.
    /// </summary>
    protected abstract void UpdateInnerVisual();

    #region RepeatButton
    private RepeatButton repeatButtonUp;
    /// <summary>
    /// Setting it moves the Click subscription from the old button to the new one, so a re-applied
    /// template leaves no handler on a discarded button; Focusable is turned off so clicking does
    /// not take keyboard focus from the editing part.
    /// </summary>
    protected RepeatButton RepeatButtonUp
    {
      get => repeatButtonUp;
      set
      {
        if (repeatButtonUp is not null)
          repeatButtonUp.Click -= RepeatButtonUp_Click;

        repeatButtonUp = value;

        if (repeatButtonUp is not null)
        {
          repeatButtonUp.Click += RepeatButtonUp_Click;
          repeatButtonUp.Focusable = false;
        }
      }
    }

    private RepeatButton repeatButtonDown;
    /// <summary>
    /// Same handler swap as RepeatButtonUp, for the down button.
    /// </summary>
    protected RepeatButton RepeatButtonDown
    {
      get => repeatButtonDown;
      set
      {
        if (repeatButtonDown is not null)
          repeatButtonDown.Click -= RepeatButtonDown_Click;

        repeatButtonDown = value;

        if (repeatButtonDown is not null)
        {
          repeatButtonDown.Click += RepeatButtonDown_Click;
          repeatButtonDown.Focusable = false;
        }
      }
    }
    #endregion

    /// <summary>
    /// The setter also enables or disables the down button, but only writes through this CLR setter
    /// do that; a plain SetValue on the property leaves the button unchanged.
    /// </summary>
    public bool CanDecreaseValue
    {
      get { return (bool)GetValue(CanDecreaseValueProperty); }
      protected set
      {
        if (RepeatButtonDown is not null)
          RepeatButtonDown.IsEnabled = value;

        SetValue(CanDecreaseValueProperty, value);
      }
    }
    public static readonly DependencyProperty CanDecreaseValueProperty =
        DependencyProperty.Register("CanDecreaseValue", typeof(bool), typeof(BaseUpDown<T, S>), new FrameworkPropertyMetadata(true));

    public bool CanIncreaseValue
    {
      get { return (bool)GetValue(CanIncreaseValueProperty); }
      protected set
      {
        if (RepeatButtonUp is not null)
          RepeatButtonUp.IsEnabled = value;

        SetValue(CanIncreaseValueProperty, value);
      }
    }
    public static readonly DependencyProperty CanIncreaseValueProperty =
        DependencyProperty.Register("CanIncreaseValue", typeof(bool), typeof(BaseUpDown<T, S>), new FrameworkPropertyMetadata(true));

    public T Maximum
    {
      get { return (T)GetValue(MaximumProperty); }
      set { SetValue(MaximumProperty, value); }
    }
    public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(T), typeof(BaseUpDown<T, S>), new FrameworkPropertyMetadata(ValuePropertiesChangedCallback));

    public T Minimum
    {
      get { return (T)GetValue(MinimumProperty); }
      set { SetValue(MinimumProperty, value); }
    }
    public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(T), typeof(BaseUpDown<T, S>), new FrameworkPropertyMetadata(ValuePropertiesChangedCallback));

    public S Step
    {
      get { return (S)GetValue(StepProperty); }
      set { SetValue(StepProperty, value); }
    }
    public static readonly DependencyProperty StepProperty =
        DependencyProperty.Register("Step", typeof(S), typeof(BaseUpDown<T, S>), new FrameworkPropertyMetadata(ValuePropertiesChangedCallback));

    /// <summary>
    /// Clamped before storing: with Minimum 0 and Maximum 10, setting 12 stores 10 and setting -3
    /// stores 0; CoerceValueToRange repeats the clamp for values that arrive through SetValue or a
    /// binding.
    /// </summary>
    public T Value
    {
      get { return (T)GetValue(ValueProperty); }
      set
      {
        if (0 < value.CompareTo(Maximum))
          SetValue(ValueProperty, Maximum);
        else if (0 > value.CompareTo(Minimum))
          SetValue(ValueProperty, Minimum);
        else
          SetValue(ValueProperty, value);
      }
    }
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(BaseUpDown<T, S>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertiesChangedCallback, CoerceValueToRange));

    /// <summary>
    /// Returns Maximum or Minimum when the candidate lies outside them; anything else, including a
    /// value not of type T, passes through unchanged.
    /// </summary>
    private static object CoerceValueToRange(DependencyObject d, object baseValue)
    {
      if (d is BaseUpDown<T, S> control && baseValue is T value)
      {
        if (0 < value.CompareTo(control.Maximum))
          return control.Maximum;
        if (0 > value.CompareTo(control.Minimum))
          return control.Minimum;
      }
      return baseValue;
    }
    #endregion

    #region CreateBinding
    /// <summary>
    /// Two-way binding with this control as its source, updated on every change, so a template
    /// child edits the control's own properties directly.
    /// </summary>
    protected Binding CreateBinding(string path)
    {
      return new Binding
      {
        Source = this,
        Path = new PropertyPath(path),
        Mode = BindingMode.TwoWay,
        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
      };
    }
    #endregion

    #region Events

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      RepeatButtonUp = GetTemplateChild("PART_RepeatButtonUp") as RepeatButton;
      RepeatButtonDown = GetTemplateChild("PART_RepeatButtonDown") as RepeatButton;

      UpdateCanProperties();
    }

    /// <summary>
    /// Wheel up raises a Click on the up button and wheel down on the down button, so the wheel
    /// passes the same Can checks as a mouse click; a zero delta does nothing.
    /// </summary>
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
      base.OnPreviewMouseWheel(e);

      if (e.Delta > 0)
        RepeatButtonUp.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
      else if (e.Delta < 0)
        RepeatButtonDown.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }

    /// <summary>
    /// Up or Down arrow steps once and shows its button pressed until the matching key-up in
    /// OnPreviewKeyUp releases it.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);

      switch (e.Key)
      {
        case Key.Up:
          SetIsPressed(RepeatButtonUp, true);
          break;

        case Key.Down:
          SetIsPressed(RepeatButtonDown, true);
          break;

        default:
          break;
      }
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
      base.OnPreviewKeyUp(e);

      switch (e.Key)
      {
        case Key.Up:
          SetIsPressed(RepeatButtonUp, false);
          break;

        case Key.Down:
          SetIsPressed(RepeatButtonDown, false);
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// A Click is raised only on press, so one key stroke steps once; the pressed look is set
    /// through RepeatButton's non-public IsPressed setter, found by reflection.
    /// </summary>
    protected void SetIsPressed(RepeatButton repeatButton, bool IsPressed)
    {
      if (IsPressed)
        repeatButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));

      typeof(RepeatButton).GetMethod("set_IsPressed", BindingFlags.Instance | BindingFlags.NonPublic)
                          .Invoke(repeatButton, new object[] { IsPressed });
    }

    /// <summary>
    /// Value passes through its clamping setter before UpdateInnerVisual refreshes the child
    /// display.
    /// </summary>
    private void RepeatButtonUp_Click(object sender, RoutedEventArgs e)
    {
      if (CanIncreaseValue)
      {
        Value = GetUpdatedValue(UpDownOperations.Increase);
        UpdateInnerVisual();
      }
    }

    private void RepeatButtonDown_Click(object sender, RoutedEventArgs e)
    {
      if (CanDecreaseValue)
      {
        Value = GetUpdatedValue(UpDownOperations.Decrease);
        UpdateInnerVisual();
      }
    }

    /// <summary>
    /// For Minimum, Maximum or Step, the current Value is re-coerced because the new bounds may
    /// leave it out of range; Value itself was already coerced on its way in. In every case the Can
    /// flags are recomputed.
    /// </summary>
    private static void ValuePropertiesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is BaseUpDown<T, S> control && control is not null)
      {
        if (e.Property != ValueProperty)
          control.CoerceValue(ValueProperty);
        control.UpdateCanProperties();
      }
    }

    /// <summary>
    /// A direction is enabled only when its probe lands within the bound and moves strictly past
    /// Value. With Value 9, Maximum 10 and a probe of 11, CanIncreaseValue becomes false although
    /// 10 is still reachable, and a probe equal to Value also disables its direction. If a probe or
    /// Value is null, both flags keep their previous state.
    /// </summary>
    protected void UpdateCanProperties()
    {
      var newIncreasedValue = GetUpdatedValue(UpDownOperations.Increase);
      var newDecreasedValue = GetUpdatedValue(UpDownOperations.Decrease);
      if (newIncreasedValue is not null && newDecreasedValue is not null && Value is not null)
      {
        CanIncreaseValue = newIncreasedValue.CompareTo(Maximum) <= 0 && newIncreasedValue.CompareTo(Value) > 0;
        CanDecreaseValue = newDecreasedValue.CompareTo(Minimum) >= 0 && newDecreasedValue.CompareTo(Value) < 0;
      }
    }
    #endregion
  }
}
