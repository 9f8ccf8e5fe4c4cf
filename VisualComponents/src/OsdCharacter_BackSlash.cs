/*
 * Draws a backslash as a staircase of one-wide vertical runs that step right and down. The runs
 * cover rows 0 to 8 at fixed offsets.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_BackSlash : OsdCharacter
	{
		public OsdCharacter_BackSlash()
		{
		}

		public OsdCharacter_BackSlash(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_BackSlash(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, 3));
			rectangles.Add(new Rectangle(x + 1, y + 3, 1, 2));
			rectangles.Add(new Rectangle(x + 2, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 3, y + 7, 1, 2));
			// Heights above 9 add the last step, ending on the glyph's bottom row.
			if (height > 9)
			{
				// Height 11 puts this run at rows 9 and 10; larger heights leave empty rows above
				// it.
				rectangles.Add(new Rectangle(x + 4, y + height - 2, 1, 2));
			}
		}
	}
}
