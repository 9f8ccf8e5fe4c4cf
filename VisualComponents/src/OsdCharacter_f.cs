/*
 * Draws a narrow lowercase f in a two-column cell. It has an eight-row stem from row 1, a top
 * pixel at row 0 and a crossbar pixel at row 3.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_f : OsdCharacter
	{
		public OsdCharacter_f()
		{
		}

		public OsdCharacter_f(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_f(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y, 1, 1));
			rectangles.Add(new Rectangle(x, y + 1, 1, 8));
			rectangles.Add(new Rectangle(x + 1, y + 3, 1, 1));
		}

		public override int Width => 2;
	}
}
