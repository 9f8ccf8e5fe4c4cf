/*
 * Pairs an unmanaged pointer with a content length, both set through the constructor.
 */
using System;

namespace Peldatro.FFmpegWrapper
{
	public struct FrameData
	{
		public Int32 content_length;
		public IntPtr content_ptr;

		public FrameData(IntPtr ptr, Int32 length)
		{
			this.content_ptr = ptr;
			this.content_length = length;
		}
	}
}
