/*
 * Draws a lowercase s in four columns from a top bar and a bottom bar. Single pixels between them
 * step diagonally from the upper left to the lower right.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_s : OsdCharacter
	{
		public OsdCharacter_s()
		{
		}

		public OsdCharacter_s(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_s(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y + 3, 2, 1));
			rectangles.Add(new Rectangle(x, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x, y + 7, 1, 1));
			rectangles.Add(new Rectangle(x + 3, y + 4, 1, 1));
			// Pixels (1,5) and (2,6) form the spine, linking the left pixel at row 4 to the right
			// pixel at row 7.
			rectangles.Add(new Rectangle(x + 1, y + 5, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 6, 1, 1));
			rectangles.Add(new Rectangle(x + 3, y + 7, 1, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 2, 1));
		}

		public override int Width => 4;
	}
}
