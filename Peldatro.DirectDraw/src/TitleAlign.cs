/*
 * Byte-backed enum choosing left or right alignment; Left is 0, Right is 1.
 */
namespace Peldatro.DirectDraw
{
	public enum TitleAlign : byte
	{
		Left,
		Right
	}
}
