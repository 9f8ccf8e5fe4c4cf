/*
 * Draws an exclamation mark whose bar scales with height.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_Exclaim : OsdCharacter
	{
		public OsdCharacter_Exclaim()
		{
		}

		public OsdCharacter_Exclaim(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Exclaim(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			// The bar ends at row height - 4 and the dot sits at height - 1, leaving two blank
			// rows; for height 9 that is rows 0-5 and row 8.
			rectangles.Add(new Rectangle(x + 1, y, 1, height - 3));
			rectangles.Add(new Rectangle(x + 1, y + height - 1, 1, 1));
		}
	}
}
