/*
 * Wraps a stored file header and exposes its fields as typed values: the device IP, channel, name
 * and version from the beginning block, and the frame counts and last-frame timestamps from the
 * end block. The constructor turns each non-empty stream entry of the beginning block into a
 * DRAVINIA_STREAM_HEAD. The media properties then scan that list, treating a stream as video when
 * is_video is set and as audio otherwise. Most of them pick the first matching stream and fall
 * back to NONE or 0 when there is none. Resolution and WaveFormat keep their computed object in a
 * field and reuse it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using Peldatro.AudioVideoFormats;

namespace Peldatro.Dravinia
{
    public class DRAVINIA_FILE_HEAD
    {
        /// <summary>
        /// The constructor reads beg_head.streams from this field, and every header property reads
        /// through it on each access. Replacing it changes IP, Channel and the counts, but not
        /// streamHeads or a cached Resolution or WaveFormat.
        /// </summary>
        public DRAVINIA_FILE_HEAD_STORE storeHead;
        public string IP
        {
            get
            {
                // ip is passed to the IPAddress constructor, and the address is returned in its
                // standard text form, e.g. a dotted quad for IPv4.
                return new IPAddress(storeHead.beg_head.ip).ToString();
            }
        }
        public int Channel
        {
            get
            {
                return storeHead.beg_head.channel;
            }
        }
        public string DeviceName
        {
            get
            {
                // device_name holds UTF-16 little-endian text. Every NUL character is removed, not
                // just trailing ones, so padding after the name disappears.
                string deviceName = Encoding.Unicode.GetString(storeHead.beg_head.device_name);
                return deviceName.Replace("\0", "");
            }
        }
        public int VersionMajor
        {
            get
            {
                return storeHead.beg_head.VersionMajor;
            }
        }
        public int VersionMinor
        {
            get
            {
                return storeHead.beg_head.VersionMinor;
            }
        }

        /// <summary>
        /// Filled only by the constructor, in the order of storeHead.beg_head.streams. The
        /// first-video and first-audio lookups below depend on that order.
        /// </summary>
        public List<DRAVINIA_STREAM_HEAD> streamHeads = new List<DRAVINIA_STREAM_HEAD>();

        private VideoResolution videoResolution;
        public VideoResolution Resolution
        {
            get
            {
                // Only a found value is cached. When no stream is video, videoResolution stays
                // null, null is returned, and the list is scanned again on the next call.
                if (videoResolution == null)
                {
                    foreach (var stream in streamHeads)
                    {
                        if (stream.storeHead.is_video)
                        {
                            videoResolution = new VideoResolution(stream.storeHead.video_width, stream.storeHead.video_height);
                            break;
                        }
                    }
                }

                return videoResolution;
            }
        }


        public StreamFormat VideoFormat
        {
            get
            {
                foreach (var stream in streamHeads)
                {
                    if (stream.storeHead.is_video)
                    {
                        return stream.Format;
                    }
                }

                // NONE is returned both when there is no video stream and when the first video
                // stream has a BS_ format name.
                return StreamFormat.NONE;
            }
        }
        public int VideoFrameRate
        {
            get
            {
                foreach (var stream in streamHeads)
                {
                    if (stream.storeHead.is_video)
                    {
                        // The cast to int drops any fractional part of fps.
                        return (int)stream.storeHead.fps;
                    }
                }

                return 0;
            }
        }
        public StreamFormat AudioFormat
        {
            get
            {
                foreach (var stream in streamHeads)
                {
                    // Any stream with is_video false counts as audio.
                    if (!stream.storeHead.is_video)
                    {
                        return stream.Format;
                    }
                }

                return StreamFormat.NONE;
            }
        }
        public int VideoEncodeType
        {
            get
            {
                foreach (var stream in streamHeads)
                {
                    if (stream.storeHead.is_video)
                    {
                        return stream.EncodeType;
                    }
                }

                return 0;
            }
        }
        public int AudioEncodeType
        {
            get
            {
                foreach (var stream in streamHeads)
                {
                    if (!stream.storeHead.is_video)
                    {
                        return stream.EncodeType;
                    }
                }

                return 0;
            }
        }


        private WaveFormatEx waveFormatEx;
        public WaveFormatEx WaveFormat
        {
            get
            {
                // Built once on first access and reused, so streams added to streamHeads later are
                // not reflected. With no audio stream, the returned object keeps its default field
                // values.
                if (waveFormatEx == null)
                {
                    waveFormatEx = new WaveFormatEx();

                    foreach (var stream in streamHeads)
                    {
                        // The loop does not stop at the first match. When several streams are not
                        // video, the fields end up from the last one, whereas AudioFormat and
                        // AudioEncodeType take the first.
                        if (!stream.storeHead.is_video)
                        {
                            waveFormatEx.wBitsPerSample = (short)stream.storeHead.audio_bits_per_sample;
                            waveFormatEx.nChannels = (short)stream.storeHead.audio_channels;
                            waveFormatEx.nSamplesPerSec = stream.storeHead.audio_samples_per_sec;
                            // Block alignment is whole bytes per sample times channels. For
                            // example, 16 bits and 2 channels give ceil(2)*2 = 4, and 12 bits mono
                            // gives ceil(1.5)*1 = 2.
                            waveFormatEx.nBlockAlign = (short)(Math.Ceiling(waveFormatEx.wBitsPerSample / 8d) * waveFormatEx.nChannels);
                            waveFormatEx.wFormatTag = stream.Format.ToAudioFormatTag();
                        }
                    }
                }

                return waveFormatEx;
            }
        }


        public DateTime LastVideoFrameTimestamp
        {
            get
            {
                // DateTime.FromBinary reads the 64-bit form written by DateTime.ToBinary, which
                // encodes the ticks together with the DateTimeKind.
                return DateTime.FromBinary(storeHead.end_head.last_video_frame_timestamp);
            }
        }
        public DateTime LastAudioFrameTimestamp
        {
            get
            {
                return DateTime.FromBinary(storeHead.end_head.last_audio_frame_timestamp);
            }
        }
        public int AudioFramesTotalCount
        {
            get
            {
                return storeHead.end_head.audioFramesTotalCount;
            }
        }
        public int VideoFramesTotalCount
        {
            get
            {
                return storeHead.end_head.videoFramesTotalCount;
            }
        }
        public int IntraFramesTotalCount
        {
            get
            {
                return storeHead.end_head.intraFramesTotalCount;
            }
        }
        public int GopGroupSize
        {
            get
            {
                return storeHead.end_head.gopGroupSize;
            }
        }


        public DRAVINIA_FILE_HEAD(DRAVINIA_FILE_HEAD_STORE storeHead)
        {
            this.storeHead = storeHead;
            foreach (var streamHeadStore in storeHead.beg_head.streams)
            {
                // An entry with both video_width and audio_samples_per_sec zero is treated as an
                // unused slot and skipped. An entry with either value set is kept, whatever
                // is_video says.
                if (streamHeadStore.video_width != 0 || streamHeadStore.audio_samples_per_sec != 0)
                {
                    streamHeads.Add(new DRAVINIA_STREAM_HEAD(streamHeadStore));
                }
            }

        }
    }
}
