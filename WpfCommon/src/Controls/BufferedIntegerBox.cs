/*
 * Integer box that keeps typed digits in an int buffer and commits that buffer to Value only when
 * focus is lost. Each digit appends to the buffer, the text is rewritten from it, and the whole
 * text stays selected while focused. Back or Delete resets the buffer to zero. Text changes are
 * not parsed back, so Value and the buffer are brought together only in UpdateText, on focus gain
 * and on focus loss.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfCommon.Controls
{
  public class BufferedIntegerBox : IntegerBox
  {
    private int inputBuffer;

    static BufferedIntegerBox()
    {
      // Every Value change rewrites the text and resynchronises the buffer, focused or not;
      // Minimum defaults to zero.
      ValueProperty.OverrideMetadata(typeof(BufferedIntegerBox), new FrameworkPropertyMetadata(ValuePropertyChangedCallback));
      MinimumProperty.OverrideMetadata(typeof(BufferedIntegerBox), new FrameworkPropertyMetadata(0M));
    }

    public BufferedIntegerBox()
    {
      AllowDrop = false;
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      base.OnGotKeyboardFocus(e);

      // Value is clamped into the int range and truncated, so a decimal Value of 2.7 gives a
      // buffer of 2.
      inputBuffer = (int)System.Math.Max(int.MinValue, System.Math.Min(Value, int.MaxValue));
      SelectAll();
    }

    protected override void OnSelectionChanged(RoutedEventArgs e)
    {
      base.OnSelectionChanged(e);

      // Any attempt to move the caret or select part of the text reselects everything, so digits
      // can't be inserted in the middle of the number.
      if (IsKeyboardFocused && SelectionLength != Text.Length)
      {
        SelectAll();
      }
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
      // Commits the buffer, raised to Minimum if it is below; the Value setter also caps it at
      // Maximum.
      Value = System.Math.Max(inputBuffer, Minimum);
      UpdateText();
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      base.OnLostKeyboardFocus(e);

      SelectionLength = 0;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);

      switch (e.Key)
      {
        case Key.Back:
        case Key.Delete:
          inputBuffer = 0;
          Text = inputBuffer.ToString(StringFormat);
          CaretIndex = Text.Length;
          e.Handled = true;
          break;

        default:
          break;
      }
    }

    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
      if (IsInputValid(e.Text) && int.TryParse(e.Text, out int input))
      {
        // Computed in long so overflow is caught. With Maximum 100, buffer 12 plus "3" gives 123,
        // which is over the limit, so the buffer restarts at 3; buffer 1 plus "5" gives 15. Input
        // that int.TryParse rejects, such as "-", is swallowed.
        long next = (long)inputBuffer * 10 + input;
        if (next > Maximum || next > int.MaxValue || next < int.MinValue)
          inputBuffer = input;
        else
          inputBuffer = (int)next;

        Text = inputBuffer.ToString(StringFormat);
      }

      e.Handled = true;
    }

    /// <summary>
    /// Only raises TextChanged: text here is written from the buffer and must not be parsed back
    /// into Value while typing.
    /// </summary>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      RaiseEvent(e);
    }

    public override void UpdateText()
    {
      base.UpdateText();
      // Re-reads the buffer from Value after the base has written the text.
      inputBuffer = (int)System.Math.Max(int.MinValue, System.Math.Min(Value, int.MaxValue));
    }

    private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is BufferedIntegerBox box && box is not null)
      {
        box.UpdateText();
      }
    }
  }
}
