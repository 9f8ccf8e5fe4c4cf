/*
 * Builds an at-sign from fixed-size rectangles offset from the (x, y) origin. It spans ten columns
 * and ten rows whatever height is, with an outer ring and an inner loop drawn as separate groups
 * of strokes.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_At : OsdCharacter
{
	public OsdCharacter_At() { }
	public OsdCharacter_At(int x, int y) : base(x, y) { }
	public OsdCharacter_At(int x, int y, int height) : base(x, y, height) { }

	protected override void CreateRectangles()
	{
		rectangles.Add(new Rectangle(x, y + 3, 1, 3));
		rectangles.Add(new Rectangle(x + 1, y + 1, 1, 2));
		rectangles.Add(new Rectangle(x + 1, y + 7, 1, 2));
		rectangles.Add(new Rectangle(x + 2, y + 1, 1, 1));
		rectangles.Add(new Rectangle(x + 2, y + 8, 1, 1));
		rectangles.Add(new Rectangle(x + 3, y + 4, 1, 2));

		// Top and bottom edges of the outer ring, on rows 0 and 9, each four pixels wide starting
		// at column 3.
		rectangles.Add(new Rectangle(x + 3, y, 4, 1));
		rectangles.Add(new Rectangle(x + 3, y + 9, 4, 1));

		rectangles.Add(new Rectangle(x + 4, y + 3, 3, 1));
		rectangles.Add(new Rectangle(x + 4, y + 3, 2, 1));
		rectangles.Add(new Rectangle(x + 6, y + 4, 1, 2));
		rectangles.Add(new Rectangle(x + 7, y + 1, 2, 1));
		rectangles.Add(new Rectangle(x + 8, y + 2, 1, 1));
		// This bar covers columns 7 to 9 on row 6, just below the column-9 stroke that runs
		// through rows 3 to 5.
		rectangles.Add(new Rectangle(x + 7, y + 6, 3, 1));
		rectangles.Add(new Rectangle(x + 9, y + 3, 1, 3));
	}

	public override int Width => 10;
}
}
