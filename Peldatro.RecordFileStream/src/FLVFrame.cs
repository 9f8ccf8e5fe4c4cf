/*
 * Holds one FLV tag as a frame: a tag header object, a one-byte audio/video descriptor (tag_data),
 * and the tag body in the inherited content buffer. Frames are built in two directions. When
 * reading, FillHead attaches a parsed header and stream metadata, then Fill(byte[], int, ...)
 * parses the body and converts AVC payloads to Annex B through the stream's decoder configuration
 * record. When writing, the Fill overloads that take a StreamFormat build a new header, prefix AVC
 * or AAC packet headers, convert Annex B H.264 to length-prefixed NAL units and derive tag_data
 * through CreateTagData. ToByteArray then writes header, descriptor byte and body, with sizes
 * taken from TotalLength and Frame_Length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using VideoSource;
using Peldatro.RecordFileStreamBase;
using Peldatro.CameraStream;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats.H264;

namespace Peldatro.RecordFileStream
{
    public class FLVFrame : RawFrame
    {
        /// <summary>
        /// Header of this tag; null until FillHead or a format-based Fill runs, and the accessors
        /// that read it return zero or Unknown while it is null. CopyTo shares this object between
        /// frames rather than cloning it.
        /// </summary>
        FLV_FRAME_HEAD tag = null;
        /// <summary>
        /// First byte of the FLV tag body. For audio it holds the codec in the upper nibble and the
        /// rate, size and channel bits in the lower nibble. For video it holds the frame type in
        /// the upper nibble and the codec in the lower nibble.
        /// </summary>
        byte tag_data;

        /// <summary>
        /// Width in bytes of each NAL unit length prefix written when Annex B H.264 is converted to
        /// length-prefixed AVC form.
        /// </summary>
        static int h264NalSizeFieldLength = 4;
        static byte[] avcVideoPacketHead = FLVFrame.CreateAVCVideoPacketHead(FrameType.VideoI);

        /// <summary>
        /// Тип данных
        /// </summary>
        public override FrameType Type
        {
            get
            {
                // A type set explicitly, such as AUDIO_EXTRA_DATA from the AAC parse, takes
                // priority. Otherwise the type is derived from the header tag type and, for video,
                // from tag_data.
                if (type == FrameType.Unknown)
                {
                    if (tag != null)
                    {
                        if (tag.IsAudio)
                            return FrameType.Audio;
                        else if (tag.IsVideo)
                        {
                            // Upper nibble 1 marks a key frame and any other value, including a
                            // zero descriptor, is reported as a P frame. For example, tag_data
                            // 0x17 gives VideoI and 0x27 gives VideoP.
                            if (tag_data >> 4 != 1)
                                return FrameType.VideoP;
                            return FrameType.VideoI;
                        }
                    }

                    return FrameType.Unknown;
                }
                return type;
            }
        }        

        /// <summary>
        /// Длина кадра
        /// </summary>
        public override int Frame_Length
        {
            get
            {
                // For AVC video with a positive length, the converted body length is used, because
                // conversion changes the size. Otherwise the body size is DataSize minus the
                // descriptor byte, and minus one more for the AAC packet type byte: DataSize 101
                // gives 100 for MP3 and 99 for AAC.
                return ((IsVideo && videoFormat == StreamFormat.AVC) && length > 0) ? base.length : (tag != null ? tag.DataSize - ((IsAudio && audioFormat == StreamFormat.AAC) ? 2 : 1) : 0);
            }
        }

        public int Data_Size { get { return tag != null ? tag.DataSize : 0; } }

        public int SoundRate
        {
            get
            {
                // Bits 2 and 3 of the audio descriptor, a value from 0 to 3, which WaveFormat
                // turns into a sample rate.
                return tag != null ? (tag.IsAudio ? ((tag_data & 0xF) >> 2) : 0) : 0;
            }
        }

        public int SoundSize
        {
            get
            {
                // Bit 1 of the audio descriptor: WaveFormat maps 0 to 8-bit samples and 1 to
                // 16-bit samples.
                return tag != null ? (tag.IsAudio ? ((tag_data & 2) >> 1) : 0) : 0;
            }
        }

        public int SoundType
        {
            get
            {
                // Bit 0 of the audio descriptor: WaveFormat maps 0 to one channel and 1 to two
                // channels.
                return tag != null ? (tag.IsAudio ? (tag_data & 1) : 0) : 0;
            }
        }

        public int VideoFrameType
        {
            get
            {
                // Upper nibble of the video descriptor, the same value that Type compares with 1
                // to detect key frames.
                return tag != null ? (tag.IsVideo ? ((tag_data & 0xF0) >> 4) : 0) : 0;
            }
        }

        public override WaveFormatEx WaveFormat
        {
            get
            {
                // Built lazily and only if no format was supplied earlier, for instance by
                // FillHead from the stream. A cached format is not rebuilt when tag_data changes
                // later.
                if (waveFormat == null)
                {
                    waveFormat = new WaveFormatEx(AudioFormat);
                    waveFormat.wBitsPerSample = (short)(8 * (this.SoundSize + 1));
                    waveFormat.nChannels = (short)(this.SoundType + 1);
                    // Each rate step doubles 5512 Hz in integer arithmetic: SoundRate 0, 1, 2 and
                    // 3 give 5512, 11025, 22050 and 44100.
                    waveFormat.nSamplesPerSec = 44100 * (1 << this.SoundRate) / 8;
                    // Bytes per sample, rounded up, times the channel count; for example, 16-bit
                    // stereo gives 2 * 2 = 4.
                    waveFormat.nBlockAlign = (short)(Math.Ceiling((double)waveFormat.wBitsPerSample / 8) * waveFormat.nChannels);
                }

                return waveFormat;
            }
        }

        public int Timestamp { get { return tag != null ? tag.Timestamp : 0; } }

        public byte Data_Type { get { return tag != null ? (byte)tag.TagType : (byte)0; } }

        public int PreviousTagSize
        {
            get { return tag != null ? tag.PreviousTagSize : 0; }
            set { if (tag != null) tag.PreviousTagSize = value; }
        }

        public int TotalLength
        {
            get
            {
                // Serialized size exactly as ToByteArray writes it: the stored header bytes, one
                // descriptor byte, the body, and one AAC packet type byte for AAC audio.
                return (tag != null ? tag.StoredFrameHead.Length : 0) + 1 + Frame_Length + ((IsAudio && audioFormat == StreamFormat.AAC) ? 1 : 0);
            }
        }

        /// <summary>
        /// Инициализация заголовка FLV фрейма
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="frameStream"></param>
        /// <param name="streamPosition"></param>
        public void FillHead(FLV_FRAME_HEAD tag, FrameStreamFLV frameStream, long streamPosition)
        {
            // The header object is kept by reference, so later changes to PreviousTagSize through
            // this frame also change the caller's object.
            this.tag = tag;

            StreamPosition = streamPosition;
            
            if (frameStream != null)
            {
                fileFullName = frameStream.FileFullName;
                ip = frameStream.IP;
                channel = frameStream.Channel;
                deviceName = frameStream.DeviceName;                
                resolution = frameStream.Resolution;
                waveFormat = frameStream.WaveFormat;
                // Absolute time is the stream's first frame time plus the tag timestamp in
                // milliseconds. Timestamp 1500 gives 1.5 seconds after the first frame, and a null
                // tag gives the first frame time itself.
                frameTime = frameStream.FirstFrameTime.AddMilliseconds(tag != null ? tag.Timestamp : 0);

                audioCodecExtraData = frameStream.AudioCodecExtraData;
            }
        }

        /// <summary>
        /// Инициализация полей фрейма
        /// </summary>
        /// <param name="streamID"></param>
        /// <param name="previousTagSize"></param>
        /// <param name="frameType"></param>
        /// <param name="format"></param>
        /// <param name="timestamp"></param>
        /// <param name="timestampExtended"></param>
        /// <param name="content"></param>
        /// <param name="frameTime"></param>
        public void Fill(int streamID, int previousTagSize, FrameType frameType,
            StreamFormat format,
			int timestamp, int timestampExtended,
            byte[] content, DateTime frameTime)
        {
            // Treats the whole array as one frame, so the content length and the full length
            // passed to AVC conversion both equal content.Length.
            Fill(streamID, previousTagSize, frameType, format, timestamp, timestampExtended, content, frameTime, 0, content.Length, content.Length);
        }

        /// <summary>
        /// Инициализация полей фрейма
        /// </summary>
        /// <param name="streamID"></param>
        /// <param name="previousTagSize"></param>
        /// <param name="frameType"></param>
        /// <param name="format"></param>
        /// <param name="timestamp"></param>
        /// <param name="timestampExtended"></param>
        /// <param name="content"></param>
        /// <param name="frameTime"></param>
        /// <param name="offset"></param>
        /// <param name="contentLength"></param>
        public void Fill(int streamID, int previousTagSize, FrameType frameType,
            StreamFormat format,
			int timestamp, int timestampExtended,
            byte[] content, DateTime frameTime,
            int offset, int contentLength)
        {
            // The full length given to AVC conversion equals contentLength here.
            Fill(streamID, previousTagSize, frameType, format, timestamp, timestampExtended, content, frameTime, offset, contentLength, contentLength);
        }

        public void Fill(int streamID, int previousTagSize, FrameType frameType,
            StreamFormat format,
            int timestamp, int timestampExtended,
            byte[] frameBuffer, DateTime frameTime,
            int offset, int contentLength, int fullLength)
        {
            // Only these formats can be wrapped; any other format reaches the else branch and
            // throws.
            if (format == StreamFormat.H264 ||
                format == StreamFormat.AVCPacket ||
                format == StreamFormat.NONE ||
                format == StreamFormat.AVC ||
                format == StreamFormat.AAC ||
                format == StreamFormat.PCM ||
                format == StreamFormat.MP3)
            {
                tag = new FLV_FRAME_HEAD();

                // Clears state left by a previous fill of a reused frame, so that Type is derived
                // again from the new header.
                type = FrameType.Unknown;
                audioFormat = StreamFormat.NONE;
                videoFormat = StreamFormat.NONE;

                // H264 and AVC become video tags, NONE becomes script data, and AVCPacket, AAC,
                // PCM and MP3 become audio tags.
                FLVTagTypes t =
                    format == StreamFormat.H264 ||
                    format == StreamFormat.AVC ?
                    FLVTagTypes.Video : StreamFormat.NONE == format ?
                    FLVTagTypes.ScriptData : FLVTagTypes.Audio;

                int head_offset = 0;
                byte[] buff = null;
                            
                switch (format)
                {
                    case StreamFormat.AVC:

                        // Four-byte AVC packet header: packet type 0 for a sequence header
                        // (VideoHead) or 1 for NAL units, followed by three zero composition time
                        // bytes.
                        buff = CreateAVCVideoPacketHead(frameType);

                        if (buff != null)
                        {
                            // The inherited content buffer is reused when it is large enough, so
                            // it may be longer than length after a fill; length, not
                            // content.Length, marks the valid bytes.
                            if (content == null || content.Length < buff.Length)
                                content = new byte[buff.Length];

                            Buffer.BlockCopy(buff, 0, content, head_offset, buff.Length);
                            head_offset += buff.Length;
                        }

                        // A sequence header is copied unchanged after the packet header, while all
                        // other AVC frames are treated as Annex B and converted. For example, a
                        // 30-byte sequence header gives length 34.
                        if (frameType == FrameType.VideoHead)
                        {
                            length = contentLength + (buff != null ? buff.Length : 0);

                            if (content.Length < length)
                                Array.Resize(ref content, length);

                            Buffer.BlockCopy(frameBuffer, offset, content, head_offset, contentLength);
                        }
                        else
                        {
                            // The converter writes after the 4-byte packet header and returns the
                            // total length. A nonzero offset is handled by first copying the
                            // contentLength bytes at that offset into a new array, which is then
                            // passed in place of frameBuffer.
                            length = H264Core.ConvertAnnexBToAVCStream(offset == 0 ? frameBuffer : frameBuffer.Skip(offset).Take(contentLength).ToArray(), contentLength, ref content, head_offset, fullLength, h264NalSizeFieldLength);
                        }
                        break;

                    case StreamFormat.AAC:

                        length = contentLength;

                        // The one-byte AAC packet header (0 for AUDIO_EXTRA_DATA, 1 otherwise)
                        // precedes the data and is counted in length, so 100 bytes of AAC give
                        // length 101.
                        buff = CreateAACPacketHead(frameType);

                        if (buff != null)
                        {
                            if (content == null || content.Length < buff.Length)
                                content = new byte[buff.Length];

                            Buffer.BlockCopy(buff, 0, content, head_offset, buff.Length);
                            head_offset += buff.Length;
                            length += buff.Length;
                        }

                        if (content.Length < length)
                            Array.Resize(ref content, length);

                        Buffer.BlockCopy(frameBuffer, offset, content, head_offset, contentLength);
                        break;

                    default:
                        // H264, AVCPacket, NONE, PCM and MP3 are copied without any packet header
                        // or conversion.
                        length = contentLength;

                        if (content == null || content.Length < length)
                            content = new byte[length];

                        // The copy is clamped to the bytes left in frameBuffer after offset.
                        Buffer.BlockCopy(frameBuffer, offset, content, head_offset, Math.Min(contentLength, frameBuffer.Length - offset));
                        break;
                }

                // DataSize is length plus one because ToByteArray writes the descriptor byte
                // before the body; Frame_Length subtracts it again.
                tag.Fill(
                    streamID,
                    length + 1,
                    previousTagSize,
                    t,
                    timestamp,
                    timestampExtended);

                isByteArrValid = true;

                // DateTime.MinValue means no time was given, so the current frameTime is kept.
                if (frameTime != DateTime.MinValue)
                    this.frameTime = frameTime;
                
                // The descriptor is derived last, once the format is known, and Type depends on it
                // for video frames.
                this.CreateTagData(frameType, format);
            }
            else
            {
                // An unsupported format throws the audio exception when the frame type is Audio
                // and the video exception for every other frame type.
                if (frameType == FrameType.Audio)
                    throw new UnknownAudioFormatException(format.ToString());
                else
                    throw new UnknownVideoFormatException(format.ToString());
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void Fill(int streamID, int previousTagSize, FrameType frameType,
            StreamFormat format,
            int timestamp, int timestampExtended,
            IntPtr contentPtr, int contentLength, DateTime frameTime)
        {
            // Pointer variant: it accepts fewer formats than the array variant and does no Annex B
            // conversion. Only AVC gets a packet header; AVC and H264 become video tags, while
            // AVCPacket and AAC become audio tags.
            if (format == StreamFormat.AVC ||
                format == StreamFormat.H264 ||
                format == StreamFormat.AVCPacket ||
                format == StreamFormat.AAC)
            {
                tag = new FLV_FRAME_HEAD();

                int head_offset = 0;
                byte[] buff = format == StreamFormat.AVC ? CreateAVCVideoPacketHead(frameType) : null;

                // Example: 200 bytes of AVC data give length 204 and a header DataSize of 205.
                length = contentLength + (buff != null ? buff.Length : 0);

                FLVTagTypes tagType = format == StreamFormat.AVC ||
                    format == StreamFormat.H264 ?
                    FLVTagTypes.Video : FLVTagTypes.Audio;

                tag.Fill(
                    streamID,
                    length + 1,
                    previousTagSize,
                   tagType,
                    timestamp,
                    timestampExtended);

                               
                // Reuses the inherited buffer when it is large enough, as the array variant does.
                if (content == null || content.Length < length)
                    content = new byte[length];

                if (buff != null)
                {
                    Buffer.BlockCopy(buff, 0, content, head_offset, buff.Length);
                    head_offset += buff.Length;
                }

                // Copies contentLength bytes from unmanaged memory directly after any packet
                // header, so the pointer must cover that many readable bytes.
                System.Runtime.InteropServices.Marshal.Copy(contentPtr, content, head_offset, contentLength);

                isByteArrValid = true;

                if (frameTime != DateTime.MinValue)
                        this.frameTime = frameTime;
                
                this.CreateTagData(frameType, format);
            }
            else
            {
                if (frameType == FrameType.Audio)
                    throw new UnknownAudioFormatException(format.ToString());
                else
                    throw new UnknownVideoFormatException(format.ToString());
            }
        }

        public void Fill(byte[] content, FrameStream frameStream = null)
        {
            Fill(content, 0, DateTime.MinValue, frameStream);
        }

        /// <summary>
        /// Parses an FLV tag body starting at offset. FillHead must set the header first, because
        /// Frame_Length and Type read it; without a header, nothing past the descriptor byte is
        /// read.
        /// </summary>
        public void Fill(byte[] buffer, int offset, DateTime frameTime, FrameStream frameStream = null)
        {
            // The descriptor byte comes first, and offset then points at the codec-specific data.
            tag_data = buffer[offset++];

            // Clears any explicit type so that the audio check below derives the type from the
            // header.
            type = FrameType.Unknown;

            // The audio codec comes from the descriptor's upper nibble and the video codec from
            // its lower nibble.
            audioFormat = Type == FrameType.Audio ? FrameStreamFLV.GetFormatByFLVAudioCodec(tag_data >> 4) : StreamFormat.NONE;
            videoFormat = IsVideo ? FrameStreamFLV.GetFormatByFLVVideoCodec(tag_data & 0xF) : StreamFormat.NONE;

            if (frameTime != DateTime.MinValue)
                this.frameTime = frameTime;

            // Zero means an empty tag or no header; in that case content and isByteArrValid are
            // left unchanged.
            if (Frame_Length > 0)
            {
                if (videoFormat == StreamFormat.AVC)
                {
                    // AVC bodies start with a packet type byte and then three composition time
                    // bytes, which are read and skipped.
                    int avc_packet_type = buffer[offset++];

                    // composition time
                    ByteController.ReadBytes(buffer, ref offset, 3);

                    switch (avc_packet_type)
                    {
                        case (int)AVCTypes.avc_nalu_seq_hdr:

                            // The decoder configuration record is parsed only from the first
                            // sequence header the stream sees; later sequence headers reuse the
                            // stored record.
                            if (frameStream != null && frameStream.AVCDecoderConfigurationRecord == null)
                            {
                                frameStream.AVCDecoderConfigurationRecord = new AudioVideoFormats.MPEG4.VideoSampleDescriptionAvcC(
                                    (uint)buffer.Length,
                                    new byte[] { 97, 118, 99, 67 },
                                    buffer,
                                    ref offset);
                            }

                            if (frameStream != null && frameStream.AVCDecoderConfigurationRecord != null)
                            {
                                // A sequence header frame's content becomes the record's decoder
                                // specific info rather than the raw tag bytes.
                                length = frameStream.AVCDecoderConfigurationRecord.DecoderSpecificInfo.Length;

                                if (content == null || content.Length < length)
                                    content = new byte[length];

                                Buffer.BlockCopy(frameStream.AVCDecoderConfigurationRecord.DecoderSpecificInfo, 0, content, 0, length);
                            }

                            break;

                        case (int)AVCTypes.avc_nalu:
                            // NAL units can be converted only once a record exists; without one,
                            // content and length keep their previous values.
                            if (frameStream != null && frameStream.AVCDecoderConfigurationRecord != null)
                            {
                                // The converter reads length prefixes of the record's size field
                                // width, starting at offset, and returns the Annex B length.
                                length = H264Core.ConvertAVCStreamToAnnexB(buffer, offset, ref content,
                                    frameStream.AVCDecoderConfigurationRecord.NalSizeFieldLength, frameStream.AVCDecoderConfigurationRecord.DecoderSpecificInfo);

                                // frame_length_max tracks the largest content buffer seen and is
                                // only ever raised here.
                                if (content.Length > frame_length_max)
                                    frame_length_max = content.Length;
                            }
                            break;
                    }
                }
                else if (audioFormat == StreamFormat.AAC)
                {
                    int aac_packet_type = buffer[offset++];

                    // AAC packet type 0 carries codec configuration, and any other value carries
                    // raw audio.
                    type = aac_packet_type == 0 ? FrameType.AUDIO_EXTRA_DATA : FrameType.Audio;

                    // Frame_Length already excludes both the descriptor byte and the packet type
                    // byte.
                    length = Frame_Length;

                    // Clamped to the bytes remaining in buffer. For example, DataSize 12 gives 10,
                    // but with only 6 bytes after offset, length becomes 6.
                    if (offset + length > buffer.Length)
                        length = buffer.Length - offset;

                    if (content == null || content.Length < length)
                        content = new byte[length];
                    Buffer.BlockCopy(buffer, offset, content, 0, length);
                }
                else
                {
                    // For other codecs, the body after the descriptor byte is copied unchanged,
                    // with the same clamp.
                    length = Frame_Length;

                    if (offset + length > buffer.Length)
                        length = buffer.Length - offset;

                    if (content == null || content.Length < length)
                        content = new byte[length];

                    System.Buffer.BlockCopy(buffer, offset, content, 0, length);
                }

                isByteArrValid = true;
            }
        }

        private void CreateTagData(FrameType frameType, StreamFormat format)
        {
            // Builds the descriptor byte that Type, SoundRate, SoundSize and SoundType later
            // decode.
            switch (format)
            {
                case StreamFormat.H264:
                case StreamFormat.AVC:
                    // Key frames and sequence headers get frame type 1 and other frames get 2, in
                    // the upper nibble; the codec id fills the lower nibble.
                    tag_data = (byte)((byte)(frameType == FrameType.VideoI || frameType == FrameType.VideoHead ? 1 : 2) << 4 | FrameStreamFLV.GetFLVVideoCodecByFormat(format));
                    break;

                case StreamFormat.AVCPacket:
                    // The lower bits 0x8 | 2 decode as SoundRate 2 (22050 Hz), 16-bit samples and
                    // one channel.
                    tag_data = (byte)((byte)FrameStreamFLV.GetFLVAudioCodecByFormat(format) << 4 | 0x8 | 2 | 0);
                    break;

                case StreamFormat.AAC:
                    // The lower bits 0xC | 2 | 1 decode as SoundRate 3 (44100 Hz), 16-bit samples
                    // and two channels.
                    tag_data = (byte)((byte)FrameStreamFLV.GetFLVAudioCodecByFormat(format) << 4 | 0xC | 2 | 1);
                    break;

                case StreamFormat.MP3:
                case StreamFormat.PCM:
                    // Rate bits 0 give 5512 Hz in WaveFormat, with 16-bit samples and one channel.
                    tag_data = (byte)((byte)FrameStreamFLV.GetFLVAudioCodecByFormat(format) << 4 | 0x0 | 2 | 0);
                    break;

                default:
                    // Script data gets only the 16-bit size bit.
                    tag_data = (byte)2;
                    break;
            }
        }

        private static byte[] CreateAVCVideoPacketHead(FrameType frameType)
        {
            // Byte 0 is the AVC packet type, 0 for a sequence header and 1 for NAL units; bytes 1
            // to 3 are a zero composition time.
            return new byte[4] { (byte)(frameType == FrameType.VideoHead ? 0 : 1), 0, 0, 0 };
        }

        private static byte[] CreateAACPacketHead(FrameType frameType)
        {
            // AAC packet type: 0 for codec configuration, 1 for raw frames.
            return new byte[1] { (byte)(frameType == FrameType.AUDIO_EXTRA_DATA ? 0 : 1) };
        }

        public override void CopyTo(RawFrame destFrame)
        {
            base.CopyTo(destFrame);

            // The header is copied by reference and the descriptor by value, so both frames share
            // one FLV_FRAME_HEAD object.
            if (destFrame is FLVFrame)
            {
                ((FLVFrame)destFrame).tag = tag;
                ((FLVFrame)destFrame).tag_data = tag_data;
            }
        }

        public byte[] ToByteArray()
        {
            // The array is sized exactly by TotalLength, so the length check in the overload below
            // passes.
            byte[] buffer = new byte[this.TotalLength];
            int offset = 0;

            this.ToByteArray(buffer, ref offset);

            return buffer;
        }

        public void ToByteArray(ref byte[] buffer, ref int offset)
        {
            // Grows the caller's array when needed instead of throwing.
            if (offset + this.TotalLength > buffer.Length)
                Array.Resize(ref buffer, offset + this.TotalLength);

            this.ToByteArray(buffer, ref offset);
        }

        public void ToByteArray(byte[] buffer, ref int offset)
        {
            // Throws rather than writing past the end; offset is unchanged when it throws.
            if (offset + this.TotalLength > buffer.Length)
                throw new NotEnoughBufferLengthException(buffer.Length, offset + this.TotalLength);


            // Writes the previous tag size and the 11-byte tag header, advancing offset past them.
            tag.StoredFrameHead.ToByteArray(buffer, ref offset);

            // Frames whose data lives only in unmanaged memory are assembled as descriptor byte
            // plus body in a temporary unmanaged block, then copied into buffer in one step. This
            // branch writes no AAC packet type byte.
            if (!isByteArrValid && Frame_Ptr != IntPtr.Zero)
            {
                int len = 1 + Frame_Length;
                IntPtr buff = System.Runtime.InteropServices.Marshal.AllocHGlobal(len);

                try
                {
                    IntPtr buf_ptr = buff;

                    System.Runtime.InteropServices.Marshal.Copy(new byte[] { tag_data }, 0, buf_ptr, 1);
                    buf_ptr += 1;
                    
                    if (this.Frame_Ptr != IntPtr.Zero)
                        ToolsClass.memcpy(buf_ptr, this.Frame_Ptr, this.Frame_Length);
                    else System.Runtime.InteropServices.Marshal.Copy(this.content, 0, buf_ptr, this.Frame_Length);

                    // Copies len bytes, the descriptor plus Frame_Length body bytes, into buffer
                    // at offset.
                    System.Runtime.InteropServices.Marshal.Copy(buff, buffer, offset, len);
                    
                    offset += len;
                }
                finally
                {
                    // Freed in finally so that an exception from a copy does not leak the block.
                    if (buff != IntPtr.Zero)
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(buff);
                }
            }
            else if (isByteArrValid && this.Content != null && this.Content.Length > 0)
            {
                // Managed content is written as the descriptor, an optional AAC packet type, then
                // Frame_Length body bytes. If neither branch applies, only the header has been
                // written.
                buffer[offset++] = tag_data;

                // The AAC packet type byte is regenerated from Type, matching the extra byte that
                // TotalLength counts for AAC.
                if (IsAudio && audioFormat == StreamFormat.AAC)
                    buffer[offset++] = CreateAACPacketHead(Type)[0];

                System.Buffer.BlockCopy(this.Content, 0, buffer, offset, this.Frame_Length);
                offset += this.Frame_Length;
            }
        }

        public byte[] ContentToByteArray()
        {
            // Returns null when there is no body.
            if (Frame_Length < 1)
                return null;

            // Returns the descriptor byte plus the body, without the tag header or any AAC packet
            // type byte. Frame_Ptr data is used in preference to the managed buffer.
            byte[] buffer = new byte[1 + Frame_Length];

            buffer[0] = tag_data;

            if (Frame_Ptr != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.Copy(Frame_Ptr, buffer, 1, Frame_Length);
            else Buffer.BlockCopy(content, 0, buffer, 1, Frame_Length);

            return buffer;
        }
    }
}
