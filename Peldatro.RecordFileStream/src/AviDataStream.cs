/*
 * Wraps an AVIFile stream handle and reads its header and format block. The base class stores the
 * handle and stream id, fills StreamInfo from AVIStreamInfo and sets CurrentPosition to the
 * stream's first sample. The video and audio subclasses read the format in two steps: they query
 * its size, then read at most the size of their own struct. They map the codec FOURCC or the wave
 * format tag to a StreamFormat and copy any trailing codec bytes into ExtraData. CurrentPosition
 * and CurrentTime can be set by callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.IO;
using Peldatro.AVIWrapper;
using VideoSource;
using DirectShowLib;
using Peldatro.DirectShowFilterInterfaces;

namespace Peldatro.RecordFileStream
{
    internal class AviDataStream
    {
        public IntPtr Stream { get; private set; }
        public Avi.AVISTREAMINFO StreamInfo { get; private set; }
        public int CurrentPosition { get; set; }
        public DateTime CurrentTime { get; set; }
        public virtual StreamFormat Format { get { return StreamFormat.NONE; } }
        public short StreamId { get; private set; }

        public byte[] ExtraData { get; protected set; }

        public AviDataStream(IntPtr stream)
            : this(stream, 0)
        {
        }

        public AviDataStream(IntPtr stream, short streamId)
        {
            this.Stream = stream;
            this.StreamId = streamId;
            InitCurrentPosition();
            Avi.AVISTREAMINFO streamInfo = new Avi.AVISTREAMINFO();
            // StreamInfo keeps its default zeroed struct when AVIStreamInfo fails, so Format and
            // other readers then see empty fields.
            if (Avi.AVIStreamInfo(Stream, ref streamInfo, Marshal.SizeOf(this.StreamInfo)) == Avi.AVIERR_OK)            
                this.StreamInfo = streamInfo;
        }

        public void InitCurrentPosition()
        {
            // AVIStreamStart returns the index of the stream's first sample, and
            // InitCurrentPosition can be called again to rewind to it.
            this.CurrentPosition = Avi.AVIStreamStart(this.Stream.ToInt32());
        }
    }

    internal class AviVideoStream : AviDataStream
    {
        Avi.BITMAPINFOHEADEREXTRADATA aviFormat;
        /// <summary>
        /// This is the size of the fixed header alone, used below to work out how many codec bytes
        /// follow it in the format block.
        /// </summary>
        static int bitmapInfoHeaderLength = Marshal.SizeOf(typeof(Avi.BITMAPINFOHEADER));
        public Avi.BITMAPINFOHEADER BitmapInfoHeader { get; private set; }
        public override StreamFormat Format
        {
            get
            {
                // Only the handler FOURCC is checked. MJPG and JPEG both count as MJPEG, and any
                // unmatched code gives NONE.
                if (StreamInfo.fccHandler == FrameStreamAVI.FOURCC_H263)
                    return StreamFormat.H263;
                else if (StreamInfo.fccHandler == FrameStreamAVI.FOURCC_H264)
                    return StreamFormat.H264;
                else if (StreamInfo.fccHandler == FrameStreamAVI.FOURCC_XVID)
                    return StreamFormat.MPEG4;
                else if (StreamInfo.fccHandler == FrameStreamAVI.FOURCC_MJPG || StreamInfo.fccHandler == FrameStreamAVI.FOURCC_JPEG)
                    return StreamFormat.MJPEG;
                else if (StreamInfo.fccHandler == FrameStreamAVI.FOURCC_WMV1)
                    return StreamFormat.WMV1;
                else if (StreamInfo.fccHandler == FrameStreamAVI.FOURCC_WVC1)
                    return StreamFormat.WVC1;
                else
                    return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// Gets the width of the video picture.
        /// </summary>
        public int Width { get { return BitmapInfoHeader.biWidth; } }
        /// <summary>
        /// Gets the height of the video picture.
        /// </summary>
        public int Height { get { return BitmapInfoHeader.biHeight; } }

        public AviVideoStream(IntPtr stream)
            : base(stream)
        {
            // When the first AVIStreamReadFormat call gets no buffer, it stores the byte size of
            // the format in startPositions. The size is then capped so the second read cannot
            // overrun aviFormat. The ">= 0" test only allows the assignment inside the condition.
            int startPositions = 0;
            //получем число типов видеопотока. Нам обычно нужен один        
            if (Avi.AVIStreamReadFormat(Stream, 0, 0, ref startPositions) == Avi.AVIERR_OK  //точек старта формата 0, берём первую
                        && (startPositions = Math.Min(startPositions, Marshal.SizeOf(typeof(Avi.BITMAPINFOHEADEREXTRADATA)))) >= 0
                        && Avi.AVIStreamReadFormat(Stream, 0, ref aviFormat, ref startPositions) == Avi.AVIERR_OK)
            {
                this.BitmapInfoHeader = aviFormat.BitmapInfoHeader;
                // biSize counts the header plus its trailing codec data, so a biSize of 50 with
                // the 40-byte header gives 10 extra bytes.
                int extraDataLength = this.BitmapInfoHeader.biSize - bitmapInfoHeaderLength;
                // A missing or oversized extra block leaves ExtraData null rather than copying
                // past the read buffer.
                if (extraDataLength > 0 && extraDataLength <= aviFormat.ExtraData.Length)
                {
                    this.ExtraData = new byte[extraDataLength];
                    Buffer.BlockCopy(aviFormat.ExtraData, 0, this.ExtraData, 0, extraDataLength);
                }
            }
        }
    }

    internal class AviAudioStream : AviDataStream
    {
        Avi.WAVEFORMATEXTRADATA aviFormat;
        public WaveFormatEx WaveFormat { get; private set; }
        public override StreamFormat Format
        {
            get
            {
                // WaveFormat is null when reading the format failed, and then the stream counts as
                // NONE.
                if (WaveFormat == null)
                    return StreamFormat.NONE;
                else if (WaveFormat.wFormatTag == DirectShowConstants.AUDIO_G726_FORMATTAG)
                    return StreamFormat.G726;
                else if (WaveFormat.wFormatTag == DirectShowConstants.AUDIO_ALAW_FORMATTAG)
                    return StreamFormat.PCMA;
                else if (WaveFormat.wFormatTag == DirectShowConstants.AUDIO_ULAW_FORMATTAG)
                    return StreamFormat.PCMU;
                else if (WaveFormat.wFormatTag == DirectShowConstants.AUDIO_MP3_FORMATTAG)
                    return StreamFormat.MP3;
                else if (WaveFormat.wFormatTag == 1)
                    return StreamFormat.PCM;
                else if (WaveFormat.wFormatTag == 2)
                    return StreamFormat.MSADPCM;
                else if (WaveFormat.wFormatTag == 17)
                    return StreamFormat.IMAADPCM;
                else
                    return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// The frame length is in bytes and is set by the caller. SampleSize derives its value from
        /// it.
        /// </summary>
        public int FrameSize { get; set; }
        public int SampleSize
        {
            get
            {
                int sampleSize = 0;
                // The sample count comes from the bit depth when it is known, or else from the
                // block size. For example, 320 bytes at 16 bits gives 320*8/16 = 160, while 320
                // bytes with nBlockAlign 4 gives 80. If both are zero the result is 0.
                if (WaveFormat.wBitsPerSample > 0)
                    sampleSize = (int)FrameSize * 8 / WaveFormat.wBitsPerSample;
                else if (WaveFormat.nBlockAlign > 0)
                    sampleSize = FrameSize / WaveFormat.nBlockAlign;
                return sampleSize;
            }
        }

        public AviAudioStream(IntPtr stream, short streamId)
            : base(stream, streamId)
        {
            int startPositions = 0;

            // Reads the whole format from the stream.
            // First we get the size of the format (counted in instances of the format structure).
            // We assume here that we need only the very first format.
            // Then we read the format via AVIStreamReadFormat.
            if (Avi.AVIStreamReadFormat(Stream, 0, 0, ref startPositions) == Avi.AVIERR_OK
                    && (startPositions = Math.Min(startPositions, Marshal.SizeOf(typeof(Avi.WAVEFORMATEXTRADATA)))) >= 0
                    && Avi.AVIStreamReadFormat(Stream, 0, ref aviFormat, ref startPositions) == Avi.AVIERR_OK)
            {
                // Each native field is cast to the narrower managed WaveFormatEx field type.
                this.WaveFormat = new WaveFormatEx();
                this.WaveFormat.nAvgBytesPerSec = (Int32)aviFormat.WaveFormatEx.nAvgBytesPerSec;
                this.WaveFormat.nBlockAlign = (Int16)aviFormat.WaveFormatEx.nBlockAlign;
                this.WaveFormat.nChannels = (Int16)aviFormat.WaveFormatEx.nChannels;
                this.WaveFormat.nSamplesPerSec = (Int32)aviFormat.WaveFormatEx.nSamplesPerSec;
                this.WaveFormat.wBitsPerSample = (Int16)aviFormat.WaveFormatEx.wBitsPerSample;
                this.WaveFormat.wFormatTag = (Int16)aviFormat.WaveFormatEx.wFormatTag;
                this.WaveFormat.cbSize = (Int16)aviFormat.WaveFormatEx.cbSize;
                // cbSize is the count of codec bytes following the wave format. They are copied
                // only when they fit inside the read ExtraData array.
                if (this.WaveFormat.cbSize > 0 && this.WaveFormat.cbSize <= aviFormat.ExtraData.Length)
                {
                    this.ExtraData = new byte[this.WaveFormat.cbSize];
                    Buffer.BlockCopy(aviFormat.ExtraData, 0, this.ExtraData, 0, this.WaveFormat.cbSize);
                }
            }
        }
   }
}
