/*
 * Draws an N-like shape beside a small ring with a bar under it, in an eight-column cell. Only the
 * two outer strokes of the N stretch with height.
 */
using System.Drawing;

namespace VisualComponents
{
	internal class OsdCharacter_Number : OsdCharacter
	{
		public override int Width => 8;

		public OsdCharacter_Number()
		{
		}

		public OsdCharacter_Number(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Number(int x, int y, int height)
			: base(x, y, height)
		{
		}

		protected override void CreateRectangles()
		{
			rectangles.Add(new Rectangle(x, y, 1, height));
			rectangles.Add(new Rectangle(x + 3, y, 1, height));
			// Columns 1 and 2 carry the diagonal of the N, from row 1 down to row 7, at fixed rows
			// whatever height is.
			rectangles.Add(new Rectangle(x + 1, y + 1, 1, 4));
			rectangles.Add(new Rectangle(x + 2, y + 5, 1, 3));
			rectangles.Add(new Rectangle(x + 5, y + 3, 1, 3));
			rectangles.Add(new Rectangle(x + 7, y + 3, 1, 3));
			rectangles.Add(new Rectangle(x + 6, y + 2, 1, 1));
			rectangles.Add(new Rectangle(x + 6, y + 6, 1, 1));
			// Bar under the ring, spanning columns 5 to 7 on row 8.
			rectangles.Add(new Rectangle(x + 5, y + 8, 3, 1));
		}
	}
}
