/*
 * Holds one caption line with its measured size; a zero size means the line is unmeasured until
 * MeasureText asks GDI+ for its size.
 */
using System.Drawing;

namespace Peldatro.VideoDisplay {
    public class RGBTitleString {
        public string Text { get; private set; }
        public SizeF Size { get; private set; }

        public RGBTitleString(string text) {
            Text = text;
            Size = new SizeF(0, 0);
        }

        public void MeasureText(Graphics g, Font font) {
            Size = g.MeasureString(Text, font);
        }
    }
}
