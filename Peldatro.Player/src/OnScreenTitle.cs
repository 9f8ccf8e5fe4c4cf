/*
 * Immutable description of a text caption for the video: alignment, text, color, font size and
 * style, plus an optional caller-defined Tag. All properties are get-only, so each value is fixed
 * once construction finishes.
 */
using System.Drawing;

namespace Peldatro.Player
{
   public class OnScreenTitle
    {
      public object Tag { get; }
       public ContentAlignment Alignment { get; }
       public string Text { get; }
       public Color Color { get; }
       public float FontSize { get;}
       public FontStyle FontStyle { get; }

      public static readonly Color DefaultColor = Color.White;
       public const float DefaultFontSize = 9F;

       public OnScreenTitle(ContentAlignment alignment, string text, Color? color = null, float fontSize = DefaultFontSize, FontStyle fontStyle = FontStyle.Regular)
        {
            Alignment = alignment;
            // A null text becomes "" so renderers never see null.
            Text = text ?? "";
            // Color? is used because Color.White is not a compile-time constant and cannot be a
            // default parameter value. A null color here selects DefaultColor.
            Color = color ?? DefaultColor;
            FontSize = fontSize;
            FontStyle = fontStyle;
        }

        /// <summary>
        /// Chains to the other constructor for text and color defaults, then sets Tag. Objects
        /// built with the first constructor keep Tag null.
        /// </summary>
        public OnScreenTitle(object tag, ContentAlignment alignment, string text, Color? color = null, float fontSize = DefaultFontSize, FontStyle fontStyle = FontStyle.Regular) : this(alignment, text, color, fontSize, fontStyle)
        {
            Tag = tag;
        }
    }
}
