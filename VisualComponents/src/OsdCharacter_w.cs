/*
 * Draws a lowercase w in seven columns. Outer strokes cover rows 3 to 6, two valleys reach rows 7
 * and 8 in columns 1 and 5, and a middle peak sits on rows 3 and 4 in column 3.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_w : OsdCharacter
	{
		public OsdCharacter_w()
		{
		}

		public OsdCharacter_w(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_w(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 3, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 7, 1, 2));
			rectangles.Add(new Rectangle(x + 2, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 3, y + 3, 1, 2));
			rectangles.Add(new Rectangle(x + 4, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 5, y + 7, 1, 2));
			rectangles.Add(new Rectangle(x + 6, y + 3, 1, 4));
		}

		public override int Width => 7;
	}
}
