/*
 * Draws a lowercase c as a box on rows 3 to 8. Its right side keeps only the end pixels at rows 4
 * and 7, which opens the middle.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_c : OsdCharacter
	{
		public OsdCharacter_c()
		{
		}

		public OsdCharacter_c(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_c(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y + 4, 1, 4));
			rectangles.Add(new Rectangle(x + 1, y + 3, 3, 1));
			rectangles.Add(new Rectangle(x + 1, y + 8, 3, 1));
			rectangles.Add(new Rectangle(x + 4, y + 4, 1, 1));
			rectangles.Add(new Rectangle(x + 4, y + 7, 1, 1));
		}
	}
}
