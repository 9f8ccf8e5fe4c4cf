/*
 * Resets pts and dts to Int64.MinValue, pos to -1, and the duration, flag, stream index and
 * destructor fields to zero in a native packet, through a managed copy written back in place; all
 * other fields keep their values.
 */
using System;
using System.Runtime.InteropServices;
using FFmpeg52;

namespace Peldatro.FFmpegWrapper.SourceCode
{
    public class avpacket
    {
        public static void av_init_packet(IntPtr pkt_ptr)
        {
            AVPacket pkt = (AVPacket)Marshal.PtrToStructure(pkt_ptr, typeof(AVPacket));
            
            pkt.pts = Int64.MinValue;
            pkt.dts = Int64.MinValue;

            pkt.pos = -1;
            pkt.duration = 0;
            pkt.convergence_duration = 0;
            pkt.flags = 0;
            pkt.stream_index = 0;
            pkt.destruct = IntPtr.Zero;

            Marshal.StructureToPtr(pkt, pkt_ptr, true);
        }
    }
}
