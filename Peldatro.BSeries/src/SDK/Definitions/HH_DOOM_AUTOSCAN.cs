/*
 * Declares a native layout with 16 byte entries, 16 UInt16 entries and 8 reserved chars.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.SDK.Definitions
{
	[StructLayout(LayoutKind.Sequential)]
	public struct HH_DOOM_AUTOSCAN
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public Byte[] nPresetNo;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public UInt16[] nKeepTime;
		/// <summary>
		/// Char marshals under the default Ansi CharSet, so this takes 8 native bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public char[] szReserved;
	}
}
