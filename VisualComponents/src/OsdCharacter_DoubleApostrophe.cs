/*
 * Draws a double quote as two three-row vertical strokes in columns 1 and 3. A one-column gap
 * separates them inside a five-unit-wide cell.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_DoubleApostrophe : OsdCharacter
	{
		public OsdCharacter_DoubleApostrophe()
		{
		}

		public OsdCharacter_DoubleApostrophe(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_DoubleApostrophe(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y, 1, 3));
			rectangles.Add(new Rectangle(x + 3, y, 1, 3));
		}

		public override int Width => 5;
	}
}
