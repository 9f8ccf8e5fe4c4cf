/*
 * Runs a codec parser callback over input buffers while tracking which input timestamps belong to
 * each output frame. av_parser_parse2 records each new buffer's pts, dts and pos in a four-slot
 * ring inside the parser context, writes the context back so the callback sees it, calls the
 * callback, and then reloads the context to advance its offsets. A completed frame sets
 * fetch_timestamp, so the next call first picks that frame's timestamps through
 * ff_fetch_timestamp.
 */
using System;
using System.Runtime.InteropServices;
using VideoSource;

using AVCodecContext = FFmpeg52.AVCodecContext;
using AVCodecParser = FFmpeg52.AVCodecParser;
using AVCodecParserContext = FFmpeg52.AVCodecParserContext;
using PTR = FFmpeg52.PTR;

namespace Peldatro.FFmpegWrapper.SourceCode
{
    // ReSharper disable once InconsistentNaming
    public class parser
    {
        /// <summary>Parse a packet.
        /// Return the number of bytes consumed from the input buffer
        /// </summary>
        public static int av_parser_parse2(IntPtr s_ptr, IntPtr avctx_ptr, ref IntPtr poutbuf_ptr, ref int poutbuf_size,
            IntPtr buf_ptr, int buf_size, long pts, long dts, long pos)
        {
            var ret = 0;

            var s = (AVCodecParserContext) Marshal.PtrToStructure(s_ptr, typeof (AVCodecParserContext));

            // Empty input marks the end of the data: no descriptor is added and 8 bytes at buf_ptr
            // are zeroed, so buf_ptr must still point to writable memory.
            if (buf_size == 0)
            {
                /* padding is always necessary even if EOF, so we add it here */
                ToolsClass.memset(buf_ptr, 0, 8);
            }
            else if (s.cur_offset + buf_size != s.cur_frame_end[s.cur_frame_start_index])
            {
                /* add a new packet descriptor */
                var i = (s.cur_frame_start_index + 1) & 3;
                // The slot index wraps by masking, e.g. (3 + 1) & 3 = 0; a buffer whose end
                // matches the current slot's end adds no duplicate.
                s.cur_frame_start_index = i;
                s.cur_frame_offset[i] = s.cur_offset;
                s.cur_frame_end[i] = s.cur_offset + buf_size;
                s.cur_frame_pts[i] = pts;
                s.cur_frame_dts[i] = dts;
                s.cur_frame_pos[i] = pos;
            }

            if (s.fetch_timestamp > 0)
            {
                s.fetch_timestamp = 0;
                s.last_pts = s.pts;
                s.last_dts = s.dts;
                s.last_pos = s.pos;
                // The context is passed by reference, so the timestamps set inside
                // ff_fetch_timestamp are kept and written back below.
                ff_fetch_timestamp(ref s, 0, 0);
            }

            // The callback reads the context through s_ptr, so changes must be stored first; the
            // context is reloaded after the call for the same reason.
            Marshal.StructureToPtr(s, s_ptr, true);

            var par = (AVCodecParser) Marshal.PtrToStructure(s.parser, typeof (AVCodecParser));

            var outOffPtr = Marshal.AllocHGlobal(100);
            var psPtr = IntPtr.Zero;

            try
            {
                var pPS = new PTR(outOffPtr);

                psPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pPS));
                Marshal.StructureToPtr(pPS, psPtr, true);

                ret = par.parser_parse(s_ptr, avctx_ptr, psPtr, ref poutbuf_size, buf_ptr, buf_size);

                if (poutbuf_size > 0)
                {
                    // The completed frame reaches the caller through poutbuf_ptr.
                    poutbuf_ptr = ((PTR) Marshal.PtrToStructure(psPtr, typeof (PTR))).value ;
                }

            }
            finally
            {
                Marshal.FreeHGlobal(outOffPtr);
                if (psPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(psPtr);
                }
            }

            s = (AVCodecParserContext) Marshal.PtrToStructure(s_ptr, typeof (AVCodecParserContext));

            if (poutbuf_size > 0)
            {
                s.frame_offset = s.next_frame_offset;
                // Example: cur_offset 1000 and ret 200 give next_frame_offset 1200.
                s.next_frame_offset = s.cur_offset + ret;
                s.fetch_timestamp = 1;
            }

            // A negative result counts as 0 consumed bytes, so cur_offset never moves back.
            if (ret < 0)
            {
                ret = 0;
            }

            s.cur_offset += ret;

            Marshal.StructureToPtr(s, s_ptr, true);

            return ret;
        }

        public static void ff_fetch_timestamp(ref AVCodecParserContext s, int off, int remove)
        {
            s.dts = s.pts = long.MinValue;
            s.pos = -1;
            s.offset = 0;
	        /* update timestamps */
	        for (var i = 0;i<AVCodecParserContext.AV_PARSER_PTS_NB;i++) 
            {
                // Example: cur_offset 100, frame_offset 40, slot 0 spanning 0..50 and slot 1
                // spanning 50..120. Slot 0 fails because 40 is not below 0. Slot 1 matches, and
                // because 100 < 120 the loop stops there.
                if (s.cur_offset + off >= s.cur_frame_offset[i]   && 
                    (s.frame_offset < s.cur_frame_offset[i] || (s.frame_offset == 0
	                                                            && s.next_frame_offset == 0)) &&
                    s.cur_frame_end[i] > 0) 
                {
		            s.dts = s.cur_frame_dts[i];
		            s.pts = s.cur_frame_pts[i];
		            s.pos = s.cur_frame_pos[i];
		            s.offset = s.next_frame_offset - s.cur_frame_offset[i];
                    if (remove > 0)
                    {
                        // A start of long.MaxValue fails the first test, so a removed slot never
                        // matches again.
                        s.cur_frame_offset[i] = long.MaxValue;
                    }
                    if (s.cur_offset + off < s.cur_frame_end[i])
		                break;
	            }
	        }
        }
    }
}
