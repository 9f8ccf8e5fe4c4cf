/*
 * Draws a lowercase r in a three-column cell from a stem on rows 3 to 8 and a two-pixel arm on row
 * 3.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_r : OsdCharacter
{
	public OsdCharacter_r() : base() { }
	public OsdCharacter_r(int x, int y) : base(x, y) { }
	public OsdCharacter_r(int x, int y, int height) : base(x, y, height) { }

	protected override void CreateRectangles()
	{
		rectangles.Add(new Rectangle(x, y + 3, 1, 6));
		rectangles.Add(new Rectangle(x + 1, y + 3, 2, 1));
	}

	public override int Width => 3;
}
}
