/*
 * Packs exactly 8 bytes with no padding: one byte, then the three-byte fragmentOffset array, then
 * four single bytes, in declaration order.
 */
using System.Runtime.InteropServices;

namespace Peldatro.RTP
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct NativeMainHeader
	{
		public byte typeSpecific;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] fragmentOffset;
		public byte type;
		public byte q;
		public byte width;
		public byte height;
	}
}
