/*
 * Value type of six fields: a bit buffer, a bit count, three addresses and a bit size.
 */
using System;

namespace Peldatro.FFmpegWrapper.CodecSpecification
{
	public struct PutBitContext
	{
		public UInt32 bit_buf;
		public Int32 bit_left;
		public IntPtr buf;
		public IntPtr buf_ptr;
		public IntPtr buf_end;
		public Int32 size_in_bits;
	}
}
