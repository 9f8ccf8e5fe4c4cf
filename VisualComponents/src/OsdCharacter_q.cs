/*
 * Draws a lowercase q as the mirror of p. The bowl is on the left, and the right stem runs from
 * row 3 down to row 10.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_q : OsdCharacter
{
	public OsdCharacter_q() : base() { }
	public OsdCharacter_q(int x, int y) : base(x, y) { }
	public OsdCharacter_q(int x, int y, int height) : base(x, y, height) { }

	protected override void CreateRectangles()
	{
		rectangles.Add(new Rectangle(x, y + 4, 1, 4));
		rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
		rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
		rectangles.Add(new Rectangle(x + 4, y + 3, 1, 8));
	}
}
}
