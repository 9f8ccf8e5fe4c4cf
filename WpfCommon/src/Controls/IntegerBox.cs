using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace WpfCommon.Controls
{
  /// <summary>
  /// Whole-number variant of DecimalBox that formats without decimals and rejects a decimal
  /// separator.
  /// </summary>
  public class IntegerBox : DecimalBox
  {
    static IntegerBox()
    {
      StringFormatProperty.OverrideMetadata(typeof(IntegerBox), new FrameworkPropertyMetadata(defaultValue: "F0"));
    }

    protected static readonly Regex integerRegex = new Regex("^(-?)(\\d*?)(\\" + groupSeparator + "?)(\\d*)$");

    public override void UpdateText()
    {
      // Value is truncated toward zero for display, e.g. 2.7 shows as 3 with F0 but here as 2.
      // StringFormat is an int format (BufferedIntegerBox formats its int buffer with it); a Value
      // outside the int range is formatted as a decimal.
      Text = Value < int.MinValue || Value > int.MaxValue ? decimal.Truncate(Value).ToString(StringFormat) : ((int)Value).ToString(StringFormat);
      CaretIndex = Text.Length;
    }

    public override void UpdateValue()
    {
      // Parsing as int fails for text beyond the int range, which then leaves Value unchanged.
      if (int.TryParse(Text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out int value))
      {
        if (Value != value)
        {
          Value = value;
        }
      }
    }

    protected override bool IsInputValid(string input)
    {
      return integerRegex.IsMatch(input);
    }
  }
}
