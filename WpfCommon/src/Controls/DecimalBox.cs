/*
 * Text box that edits a decimal Value kept between Minimum and Maximum. Typed characters and the
 * whole text are checked against a culture-based pattern: valid text is parsed into Value as it
 * changes, and invalid text is replaced by Value formatted with StringFormat. While keyboard focus
 * is inside, Value changes do not rewrite the text, which is reformatted on focus loss or Return.
 * Value changes are reported through ValueChanged with the old and new values.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfCommon.Controls
{
  public class DecimalBoxValueChanged
  {
    public decimal NewValue { get; private set; }
    public decimal OldValue { get; private set; }

    public DecimalBoxValueChanged(decimal newValue, decimal oldValue)
    {
      NewValue = newValue;
      OldValue = oldValue;
    }
  }
  public class DecimalBox : TextBox
  {
    /// <summary>
    /// Fills Text at construction from the default Value, so the box never starts empty.
    /// </summary>
    public DecimalBox()
    {
      UpdateText();
    }

    #region Fields
    /// <summary>
    /// Read from the current culture once, at type initialisation, to build the input pattern;
    /// later culture changes don't alter it.
    /// </summary>
    protected static readonly string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
    protected static readonly string groupSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
    /// <summary>
    /// Accepts an optional leading minus, digits with at most one group separator, then at most one
    /// decimal separator followed by digits. With "," for groups and "." for decimals, "-1,234.5"
    /// and "." match but "1,234,567" does not. Empty and partial strings match, so it also checks
    /// single typed characters.
    /// </summary>
    private static readonly Regex inputRegex = new Regex("^(-?)(\\d*?)(\\" + groupSeparator + "?)(\\d*)(\\" + decimalSeparator + "?)(\\d*?)$");
    #endregion

    #region Properties
    public event EventHandler<DecimalBoxValueChanged>? ValueChanged;

    /// <summary>
    /// Lowering Maximum below Value pulls Value down before the new bound is stored; the changed
    /// callback does the same for writes that skip this setter.
    /// </summary>
    public decimal Maximum
    {
      get { return (decimal)GetValue(MaximumProperty); }
      set
      {
        if (Value > value)
          Value = value;

        SetValue(MaximumProperty, value);
      }
    }
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(decimal), typeof(DecimalBox), new FrameworkPropertyMetadata(decimal.MaxValue, MaximumPropertyChangedCallback));
    private static void MaximumPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is DecimalBox box && box is not null)
      {
        if (box.Value > box.Maximum)
          box.Value = box.Maximum;
      }
    }

    /// <summary>
    /// Mirror of Maximum: raising Minimum above Value pulls Value up first.
    /// </summary>
    public decimal Minimum
    {
      get { return (decimal)GetValue(MinimumProperty); }
      set
      {
        if (Value < value)
          Value = value;

        SetValue(MinimumProperty, value);
      }
    }
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(decimal), typeof(DecimalBox), new FrameworkPropertyMetadata(decimal.MinValue, MinimumPropertyChangedCallback));
    private static void MinimumPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is DecimalBox box && box is not null)
      {
        if (box.Value < box.Minimum)
          box.Value = box.Minimum;
      }
    }

    public string StringFormat
    {
      get { return (string)GetValue(StringFormatProperty); }
      set { SetValue(StringFormatProperty, value); }
    }
    /// <summary>
    /// Defaults to two decimals; a new format reformats the text at once, focused or not.
    /// </summary>
    public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(DecimalBox), new FrameworkPropertyMetadata("F2", StringFormatPropertyChangedCallback));
    private static void StringFormatPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is DecimalBox box && box is not null)
      {
        box.UpdateText();
      }
    }

    public decimal Value
    {
      get { return (decimal)GetValue(ValueProperty); }
      set
      {
        // Clamped here and, for SetValue calls made directly or through bindings, by
        // CoerceValueToRange.
        if (value < Minimum)
          SetValue(ValueProperty, Minimum);
        else if (value > Maximum)
          SetValue(ValueProperty, Maximum);
        else
          SetValue(ValueProperty, value);
      }
    }
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(DecimalBox), new FrameworkPropertyMetadata(0M, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChangedCallback, CoerceValueToRange));
    private static object CoerceValueToRange(DependencyObject d, object baseValue)
    {
      if (d is DecimalBox box && baseValue is decimal value)
        return value < box.Minimum ? box.Minimum : value > box.Maximum ? box.Maximum : value;
      return baseValue;
    }
    private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is DecimalBox box && box is not null)
      {
        if (e.OldValue != e.NewValue)
          box.ValueChanged?.Invoke(d, new DecimalBoxValueChanged((decimal)e.NewValue, (decimal)e.OldValue));

        // Only update displayed text if it doesn't have focus (otherwise it would loose its value while edited)
        if (!box.IsKeyboardFocusWithin)
        {
          box.UpdateText();
        }
      }
    }
    #endregion

    public virtual void UpdateText()
    {
      Text = Value.ToString(StringFormat);
      CaretIndex = Text.Length;
    }

    /// <summary>
    /// Parses with NumberStyles.Any in the current culture. Unparsable text leaves Value as it is,
    /// and an out-of-range number is clamped by the Value setter, while the text keeps what was
    /// typed until it is reformatted.
    /// </summary>
    public virtual void UpdateValue()
    {
      if (decimal.TryParse(Text, NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out decimal value))
      {
        if (Value != value)
          Value = value;
      }
    }

    protected virtual bool IsInputValid(string input)
    {
      return inputRegex.IsMatch(input);
    }

    protected override void OnGotFocus(RoutedEventArgs e)
    {
      base.OnGotFocus(e);

      SelectionStart = Text.Length;
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
      base.OnLostFocus(e);
      UpdateText();
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
      base.OnPreviewTextInput(e);
      e.Handled = !IsInputValid(e.Text);
    }

    /// <summary>
    /// Pasting "abc" fails the pattern, so the text reverts to the formatted Value; "12.5" passes
    /// and is parsed into Value immediately.
    /// </summary>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);
      if (IsInputValid(Text))
        UpdateValue();
      else
        UpdateText();
    }

    /// <summary>
    /// Return reformats the text from Value without leaving the box, and Space is swallowed. A
    /// minus key is swallowed when Minimum is zero or more, since no negative value could be kept.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Return:
          UpdateText();
          break;

        case Key.Space:
          e.Handled = true;
          break;

        case Key.Subtract:
        case Key.OemMinus:
          if (Minimum >= 0)
            e.Handled = true;
          break;

        default:
          break;
      }
    }
  }
}
