/*
 * Pairs a title string with its measured drawing size.
 */
using System;
using System.Drawing;

namespace Peldatro.DirectDraw
{
	public class RGBTitleString
	{
		public String Text { get; private set; }

		public SizeF Size { get; private set; }

		public RGBTitleString(String text)
		{
			Text = text;
			// Size stays zero until MeasureText is called.
			Size = new SizeF(0, 0);
		}

		public void MeasureText(Graphics g, Font font)
		{
			Size = g.MeasureString(Text, font);
		}
	}
}
