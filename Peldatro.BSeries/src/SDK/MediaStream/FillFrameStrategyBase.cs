/*
 * Turns the packets of one camera frame into a StreamFrame payload and reports any stream
 * parameters found in the frame headers. FillFrame takes the packets in key order and has
 * DropFrameHeaders strip the main header and the extended header from the first packet. It then
 * hands the remaining byte segments to the two abstract hooks, so a subclass decides how segments
 * become payload bytes. The Extract helpers parse one header each and return its length only when
 * its flags check out; otherwise they return 0, which callers treat as "no header here".
 */
using Peldatro.Log4net.Extensions;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Peldatro.Net.DeviceRequests;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries.SDK.MediaStream
{
    abstract class FillFrameStrategyBase : IFillFrameStrategy
    {
        /// <summary>
        /// Returns the number of payload bytes FillFrameContent will write for these segments.
        /// FillFrame sizes frame.Content and frame.Length from this value, so the two overrides
        /// must agree.
        /// </summary>
        protected abstract int GetTotalDataLength(ArraySegment<byte>[] dataPortions);

        /// <summary>
        /// Writes the payload into frameContent starting at index 0. The array may be longer than
        /// the GetTotalDataLength result when a buffer is reused.
        /// </summary>
        protected abstract void FillFrameContent(byte[] frameContent, ArraySegment<byte>[] dataPortions);

        /// <summary>
        /// Returns the extended-header parameters, or the I-frame fallback result below, or null
        /// when neither yields any. First() throws on an empty packet collection.
        /// </summary>
        public AbstractStreamParams FillFrame(StreamFrame frame, SortedDictionary<int, SDKMediaPacket>.ValueCollection framePackets)
        {
            // SortedDictionary values enumerate in ascending key order, so this is the
            // lowest-keyed packet; the frame type and timestamp come only from its header.
            SDKMediaPacket priorityPacket = framePackets.First();
            frame.Type = priorityPacket.Header.GetFrameType();
            frame.TimeStamp = priorityPacket.Header.frameHead.nTimestamp;
            frame.FrameTime = DateTime.Now;

            ArraySegment<byte>[] dataPortions;
            AbstractStreamParams streamParams;
            dataPortions = DropFrameHeaders(framePackets, out streamParams);

            int totalDataLength = GetTotalDataLength(dataPortions);
            // An existing Content array is reused when it is large enough and here only ever
            // grows. After a large frame it stays large, so frame.Length, not Content.Length,
            // marks where this frame's data ends.
            if(frame.Content == null)
            {
                frame.Content = new byte[totalDataLength];
            }
            else if(frame.Content.Length < totalDataLength)
            {
                byte[] newContent = frame.Content;
                Array.Resize(ref newContent, totalDataLength);
                frame.Content = newContent;
            }
            frame.Length = totalDataLength;

            FillFrameContent(frame.Content, dataPortions);

            // на камерах HiSilicon серии Kit Pro формат видео может задаваться верно, а ширина и высота устанавливаются в 0, поэтому разрешение пробуем получить из SPS-пакета 
            if(streamParams == null && priorityPacket.Header.GetFrameType() == FrameType.VideoI && frame.VideoFormat != StreamFormat.NONE)
            {
                // Any failure while reading the resolution is swallowed, so the frame is still
                // filled and streamParams stays null.
                try
                {
                    VideoResolution videoResolution = Video.GetResolution(frame.VideoFormat, frame.Content);
                    if(videoResolution != null)
                    {
                        streamParams = new VideoStreamParams { Format = frame.VideoFormat, Resolution = videoResolution };
                    }
                }
                catch {
                }
            }
           
            return streamParams;
        }

        /// <summary>
        /// Only the packet numbered 0 carries headers: the main frame header, then an audio or
        /// video extended header. Returns one segment per packet, with the first trimmed past
        /// whatever headers were found, and sets streamParams only when the extended header is
        /// valid. Example: a 1400-byte first packet with both headers yields a first segment of
        /// 1400 minus both header sizes. If the main header check fails, nothing is trimmed and
        /// streamParams stays null.
        /// </summary>
        protected static ArraySegment<byte>[] DropFrameHeaders(SortedDictionary<int, SDKMediaPacket>.ValueCollection framePackets, out AbstractStreamParams streamParams)
        {
            SDKMediaPacket priorityPacket = framePackets.First();
            ArraySegment<byte> rawData = new ArraySegment<byte>(priorityPacket.Data);
            HV_FRAME_HEAD frameHead = null;
            object extHeader = null;
            try
            {
                streamParams = null;
                if (priorityPacket.Header.nPacketNo == 0)
                {
                    int frameHeadLength = ExtractFrameHeader(rawData, out frameHead);
                    if (frameHeadLength > 0)
                    {
                        // Moves the segment start past the main header so the extended header is
                        // read from the next byte.
                        rawData = new ArraySegment<byte>(rawData.Array, rawData.Offset + frameHeadLength, rawData.Count - frameHeadLength);
                        if(priorityPacket.Header.GetFrameType() == FrameType.Audio)
                        {
                            EXT_FRAME_AUDIO_HEAD extAudioHead;
                            frameHeadLength = ExtractExtFrameAudioHeader(rawData, out extAudioHead);
                            extHeader = extAudioHead;
                            if(frameHeadLength > 0)
                            {
                                // The codec field is mapped to a StreamFormat, and nAudioSamples
                                // becomes Samplerate.
                                streamParams = new AudioStreamParams
                                {
                                    Format = extAudioHead.szFrameInfo.nAudioEncodeType.ToStreamFormat(),
                                    Samplerate = (int)extAudioHead.szFrameInfo.nAudioSamples,
                                };
                            }
                        }
                        else
                        {
                            EXT_FRAME_VIDEO_HEAD extVideoHead;
                            frameHeadLength = ExtractExtFrameVideoHeader(rawData, out extVideoHead);
                            extHeader = extVideoHead;
                            if (frameHeadLength > 0)
                            {
                                streamParams = new VideoStreamParams
                                {
                                    Format = extVideoHead.szFrameInfo.nVideoEncodeType.ToStreamFormat(),
                                    Resolution = new VideoResolution(
                                        (int)extVideoHead.szFrameInfo.nVideoWidth,
                                        (int)extVideoHead.szFrameInfo.nVideoHeight)
                                };
                            }
                        }
                        // Applies to both branches: when the extended header fails its check, the
                        // data after the main header is kept as payload.
                        if (frameHeadLength > 0)
                        {
                            rawData = new ArraySegment<byte>(rawData.Array, rawData.Offset + frameHeadLength, rawData.Count - frameHeadLength);
                        }
                    }
                }

                ArraySegment<byte>[] _dataPortions = null;
                // Later packets are used whole; the first entry is then replaced by the trimmed
                // segment, which keeps key order.
                if (framePackets.Count > 1)
                {
                    _dataPortions = framePackets.Select(p => new ArraySegment<byte>(p.Data)).ToArray();
                    _dataPortions[0] = rawData;
                }
                else
                {
                    _dataPortions = new ArraySegment<byte>[] { rawData };
                }

                return _dataPortions;
            }
            catch(Exception x)
            {
                // Wraps any parse error with the text of whatever was read so far; frameHead and
                // extHeader may still be null here.
                throw new SDKMediaPacketParseException(priorityPacket?.ToString(), frameHead?.ToString(), extHeader?.ToString(), x);
            }
        }

        /// <summary>
        /// Returns the header size when the buffer holds at least that many bytes and zeroFlag and
        /// oneFlag read 0 and 1; otherwise returns 0. frameHeader is always assigned, and gets a
        /// fresh instance when the buffer is too short.
        /// </summary>
        public static int ExtractFrameHeader(ArraySegment<byte> buffer, out HV_FRAME_HEAD frameHeader)
        {
            int hdrLen = Marshal.SizeOf(typeof(HV_FRAME_HEAD));
            frameHeader = new HV_FRAME_HEAD();

            if (buffer.Count < hdrLen)
            {
                return 0;
            }
            frameHeader = buffer.ByteArrayToStructure<HV_FRAME_HEAD>(ByteArrayToStructureFlags.BigEndian | ByteArrayToStructureFlags.AllowLongerArray);
            if (frameHeader.zeroFlag == 0 && frameHeader.oneFlag == 1)
            {
                return hdrLen;
            }
            return 0;
        }

        /// <summary>
        /// Follows the same return rule as ExtractFrameHeader, with validity decided by the
        /// header's CheckExtFlag.
        /// </summary>
        public static int ExtractExtFrameAudioHeader(ArraySegment<byte> buffer, out EXT_FRAME_AUDIO_HEAD extAudioHeader)
        {
            int hdrLen = Marshal.SizeOf(typeof(EXT_FRAME_AUDIO_HEAD));
            extAudioHeader = new EXT_FRAME_AUDIO_HEAD();

            if (buffer.Count < hdrLen)
            {
                return 0;
            }
            extAudioHeader = buffer.ByteArrayToStructure<EXT_FRAME_AUDIO_HEAD>(ByteArrayToStructureFlags.BigEndian | ByteArrayToStructureFlags.AllowLongerArray);
            if (extAudioHeader.CheckExtFlag())
            {
                return hdrLen;
            }
            return 0;
        }

        /// <summary>
        /// Video counterpart of ExtractExtFrameAudioHeader, with the same return rule.
        /// </summary>
        public static int ExtractExtFrameVideoHeader(ArraySegment<byte> buffer, out EXT_FRAME_VIDEO_HEAD extVideoHeader)
        {
            int hdrLen = Marshal.SizeOf(typeof(EXT_FRAME_VIDEO_HEAD));
            extVideoHeader = new EXT_FRAME_VIDEO_HEAD();

            if (buffer.Count < hdrLen)
            {
                return 0;
            }
            extVideoHeader = buffer.ByteArrayToStructure<EXT_FRAME_VIDEO_HEAD>(ByteArrayToStructureFlags.BigEndian | ByteArrayToStructureFlags.AllowLongerArray);
            if (extVideoHeader.CheckExtFlag())
            {
                return hdrLen;
            }
            return 0;
        }
    }
}
