/*
 * Sequential-layout wrapper over a native C string pointer, readable as a managed string.
 */
using System.Runtime.InteropServices;

namespace Peldatro.FFmpegWrapper
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CStringPtr
	{
		public sbyte* ptr;

		public override string ToString() => new string(ptr);
	}
}
