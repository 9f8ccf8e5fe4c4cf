/*
 * Draws a lowercase o as a box on rows 3 to 8 with its four corner pixels left empty, which rounds
 * the corners.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_o : OsdCharacter
	{
		public OsdCharacter_o()
		{
		}

		public OsdCharacter_o(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_o(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
		}
	}
}
