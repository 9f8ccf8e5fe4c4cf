/*
 * Declares an IUnknown-based COM interface, fixed by its GUID, that hands a file source its
 * play-file list and a clocking mark as raw pointers, each call returning an Int32 status.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.DirectShowFilterInterfaces
{
	[Guid("C6AF085F-2457-4650-BFB3-A3DF4AA2554C")]
	[InterfaceType( ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPeldatroFileSourceSettings
	{
		Int32 SetPlayFiles( IntPtr ptrPlayFiles);
		Int32 SetClockingMark( IntPtr ptrClockingMark/*DateTime from*/);
	}
}
