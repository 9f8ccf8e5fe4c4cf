/*
 * Draws a question mark from fixed-offset rectangles and marks the glyph as punctuation while
 * doing so.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_Question : OsdCharacter
	{
		public override int Width => 6;

		public OsdCharacter_Question()
		{
		}

		public OsdCharacter_Question(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Question(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			// isPunctuation is set here, while the shape is built, not in a constructor.
			isPunctuation = true;
			rectangles.Add(new Rectangle(x, y + 1, 1, 1));
			rectangles.Add(new Rectangle(x, y, 5, 1));
			rectangles.Add(new Rectangle(x + 5, y + 1, 1, 2));
			// Pixels at (4,3), (3,4) and (2,5) step down-left from the hook to the stem; the dot
			// at (2,8) leaves rows 6 and 7 blank.
			rectangles.Add(new Rectangle(x + 4, y + 3, 1, 1));
			rectangles.Add(new Rectangle(x + 3, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 5, 1, 1));
			rectangles.Add(new Rectangle(x + 2, y + 8, 1, 1));
		}
	}
}
