using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using ff = PELDATRO.BSeries.FFMpeg.Wrapper;
using VideoSource;
using Peldatro.RecordStorage;
using DirectShowLib;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;

namespace Peldatro.RecordFileStream
{
    public class DRAVINIA_FILE_HEAD : Object
    {
        public DRAVINIA_FILE_HEAD(DRAVINIA_FILE_HEAD_STORE storeHead)
            : base()
        {
            this.storeHead = storeHead;
            // Only slots with a non-zero video width or audio sample rate are kept, so streamHeads
            // omits empty slots and may be empty if neither stream was recorded.
            foreach (DRAVINIA_STREAM_HEAD_STORE stream_head in storeHead.beg_head.streams)
            {
                if (stream_head.video_width != 0 || stream_head.audio_samples_per_sec != 0)
                    streamHeads.Add(new DRAVINIA_STREAM_HEAD(stream_head));
            }
        }
        public DRAVINIA_FILE_HEAD_STORE storeHead;

        public List<DRAVINIA_STREAM_HEAD> streamHeads = new List<DRAVINIA_STREAM_HEAD>();

        /// <summary>
        /// The stored address is handed to IPAddress as a number, so its byte order decides how the
        /// dotted form reads.
        /// </summary>
        public string IP { get { return new IPAddress(storeHead.beg_head.ip).ToString(); } }
        public int Channel { get { return storeHead.beg_head.channel; } }
        /// <summary>
        /// The name is stored as UTF-16 in a fixed-size field; padding NULs are stripped, so an
        /// all-padding field gives an empty string.
        /// </summary>
        public string DeviceName { get { return Encoding.Unicode.GetString(storeHead.beg_head.device_name).Replace("\0", ""); } }

        public int VersionMajor { get { return storeHead.beg_head.VersionMajor; } }
        public int VersionMinor { get { return storeHead.beg_head.VersionMinor; } }
        
        /// <summary>
        /// видеорезолюция (если записано видео)
        /// </summary>
        private VideoResolution videoResolution;
        public VideoResolution Resolution
        {
            get
            {
                // Cached after the first call that finds a video stream; with no video stream it
                // stays null and the search is repeated on each call.
                if (videoResolution == null)
                {
                    foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                    {
                        if (head.storeHead.is_video == true)
                        {
                            videoResolution = new VideoResolution(head.storeHead.video_width, head.storeHead.video_height);
                            break;
                        }
                    }
                }
                return videoResolution;
            }
        }

        /// <summary>
        /// формат видеопотока (если записано видео)
        /// </summary>
        public StreamFormat VideoFormat
        {
            get
            {
                // The first stream marked as video wins; with no video stream the result is
                // StreamFormat.NONE.
                foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                {
                    if (head.storeHead.is_video == true)
                    {
                        return head.Format;
                    }
                }
                return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// частота кадров видеопотока (если записано видео)
        /// </summary>
        public int VideoFrameRate
        {
            get
            {
                foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                {
                    if (head.storeHead.is_video == true)
                    {
                        // fps is truncated, not rounded, so 29.97 reads as 29.
                        return (int)head.storeHead.fps;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// формат аудиопотока (если записано аудио)
        /// </summary>
        public StreamFormat AudioFormat
        {
            get
            {
                // Any kept stream not marked as video is treated as audio; the first one wins.
                foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                {
                    if (head.storeHead.is_video == false)
                    {
                        return head.Format;
                    }
                }
                return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// кодек видеопотока (если записано видео)
        /// </summary>
        public int VideoEncodeType
        {
            get
            {
                foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                {
                    if (head.storeHead.is_video == true)
                    {
                        // Non-zero only for BS_-prefixed formats; every other format, and a file
                        // without video, gives 0.
                        return head.EncodeType;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// кодек аудиопотока (если записано аудио)
        /// </summary>
        public int AudioEncodeType
        {
            get
            {
                foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                {
                    if (head.storeHead.is_video == false)
                    {
                        return head.EncodeType;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// аудиоформат (если записано аудио)
        /// </summary>
        private WaveFormatEx waveFormatEx;
        public WaveFormatEx WaveFormat
        {
            get
            {
                if (waveFormatEx == null)
                {
                    // Built once and cached, so later changes to the stream heads are not seen;
                    // without an audio stream the object stays default with all fields zero.
                    waveFormatEx = new WaveFormatEx();
                    foreach (DRAVINIA_STREAM_HEAD head in streamHeads)
                    {
                        if (head.storeHead.is_video == false)
                        {
                            waveFormatEx.wBitsPerSample = (short)head.storeHead.audio_bits_per_sample;
                            waveFormatEx.nChannels = (short)head.storeHead.audio_channels;
                            waveFormatEx.nSamplesPerSec = head.storeHead.audio_samples_per_sec;
                            // Bytes per sample are rounded up before multiplying by channels:
                            // 12-bit stereo gives ceil(12/8)*2 = 4.
                            waveFormatEx.nBlockAlign = (short)((Math.Ceiling(waveFormatEx.wBitsPerSample / 8d) * waveFormatEx.nChannels));
                            // Only the three G.711/G.726 formats set a format tag; any other audio
                            // format leaves wFormatTag at its default.
                            if (head.Format == StreamFormat.PCMA)
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_ALAW_FORMATTAG;
                            else if (head.Format == StreamFormat.PCMU)
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_ULAW_FORMATTAG;
                            else if (head.Format == StreamFormat.G726)
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_G726_FORMATTAG;
                        }
                    }
                }
                return waveFormatEx;
            }
        }
        /// <summary>
        /// время последнего видеокадра на момент закрытия файла (для DRAVINIA файлов, созданных старыми версиями серверов, будет не корректно)
        /// </summary>
        public DateTime LastVideoFrameTimestamp { get { return DateTime.FromBinary(storeHead.end_head.last_video_frame_timestamp); } }
        /// <summary>
        /// время последнего аудиокадра на момент закрытия файла (для DRAVINIA файлов, созданных старыми версиями серверов, будет не корректно)
        /// </summary>
        public DateTime LastAudioFrameTimestamp { get { return DateTime.FromBinary(storeHead.end_head.last_audio_frame_timestamp); } }

        /// <summary>
        /// количество аудиокадров на момент закрытия файла (для DRAVINIA файлов, созданных старыми версиями серверов, будет не корректно)
        /// </summary>
        public int AudioFramesTotalCount { get { return storeHead.end_head.audioFramesTotalCount; } }
        /// <summary>
        /// количество видеокадров на момент закрытия файла (для DRAVINIA файлов, созданных старыми версиями серверов, будет не корректно)
        /// </summary>
        public int VideoFramesTotalCount { get { return storeHead.end_head.videoFramesTotalCount; } }
        /// <summary>
        /// количество I-фреймов на момент закрытия файла (для DRAVINIA файлов, созданных старыми версиями серверов, будет не корректно)
        /// </summary>
        public int IntraFramesTotalCount { get { return storeHead.end_head.intraFramesTotalCount; } }
        /// <summary>
        /// условно максимальный размер группы кадров (от I-фрейма до последнего кадра перед следующим I-фреймом) на момент закрытия файла (для DRAVINIA файлов, созданных старыми версиями серверов, будет не корректно)
        /// </summary>
        public int GopGroupSize { get { return storeHead.end_head.gopGroupSize; } }
    }
    /// <summary>
    /// Wraps one stored stream header and decodes its UTF-16 format name into a StreamFormat and an
    /// encode type.
    /// </summary>
    public class DRAVINIA_STREAM_HEAD : Object
    {
        public DRAVINIA_STREAM_HEAD(DRAVINIA_STREAM_HEAD_STORE storeHead)
            : base()
        {
            this.storeHead = storeHead;
        }
        public DRAVINIA_STREAM_HEAD_STORE storeHead;
        public StreamFormat Format
        {
            get
            {
                string format = Encoding.Unicode.GetString(storeHead.format).Replace("\0", "");
                // Any name starting with BS_ maps to StreamFormat.BS and its numeric suffix is
                // read by EncodeType; a name shorter than three characters makes Substring throw.
                if (format.Substring(0, 3) == @"BS_")
                    return StreamFormat.BS;
                // Other names must match a StreamFormat member exactly, or Enum.Parse throws.
                return (StreamFormat)Enum.Parse(typeof(StreamFormat), format);
            }
        }
        public int EncodeType
        {
            get
            {
                string encodeTypeStr = Encoding.Unicode.GetString(storeHead.format).Replace("\0", "");
                if (encodeTypeStr.Substring(0, 3) == @"BS_")
                    return Convert.ToInt32(encodeTypeStr.Substring(3));
                return 0;
            }
        }
    }
}
