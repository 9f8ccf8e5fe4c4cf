/*
 * Holds six int fields in sequential layout, one for each byte field of NativeMainHeader.
 */
using System.Runtime.InteropServices;

namespace Peldatro.RTP
{
	[StructLayout(LayoutKind.Sequential)]
	public struct MainHeader
	{
		public int typeSpecific;
		public int fragmentOffset;
		public int type;
		public int q;
		public int width;
		public int height;
	}
}
