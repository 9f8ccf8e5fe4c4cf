/*
 * Draws an apostrophe as one stroke, one pixel wide and three rows tall. It sits one column in
 * from x, inside a five-unit-wide cell.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_Apostrophe : OsdCharacter
	{
		public OsdCharacter_Apostrophe()
		{
		}

		public OsdCharacter_Apostrophe(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Apostrophe(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y, 1, 3));
		}

		public override int Width => 5;
	}
}
