using System.Drawing;

namespace VisualComponents
{
	/// <summary>
	/// Slash glyph stepping left one column every two rows from the top-right corner.
	/// </summary>
	internal class OsdCharacter_Slash : OsdCharacter
	{
		public OsdCharacter_Slash()
		{
		}

		public OsdCharacter_Slash(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Slash(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			// The strokes use fixed offsets down to row 8, so they do not stretch with height.
			rectangles.Add(new Rectangle(x + 4, y, 1, 3));
			rectangles.Add(new Rectangle(x + 3, y + 3, 1, 2));
			rectangles.Add(new Rectangle(x + 2, y + 5, 1, 2));
			rectangles.Add(new Rectangle(x + 1, y + 7, 1, 2));
			// This extra piece is added only when height is above 9, as the fixed strokes
			// already fill a 9-row glyph; it fills the bottom two rows.
			if (height > 9)
			{
				rectangles.Add(new Rectangle(x, y + height - 2, 1, 2));
			}
		}
	}
}
