/*
 * Defines a space glyph that adds no rectangles and no Width of its own, so the base class decides
 * both.
 */
namespace VisualComponents
{
	internal class OsdCharacter_Spacebar : OsdCharacter
	{
		public OsdCharacter_Spacebar()
		{
		}

		public OsdCharacter_Spacebar(int x, int y)
			: base(x, y)
		{
		}

		public OsdCharacter_Spacebar(int x, int y, int height)
			: base(x, y, height)
		{
		}
	}
}
