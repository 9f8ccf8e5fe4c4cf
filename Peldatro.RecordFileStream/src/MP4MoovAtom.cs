/*
 * Builds and reads the movie container. When parsing, AddChild sorts each incoming child into a
 * movie header, a video track, an audio track, user data or a list of other tracks. The properties
 * read from those children. The building constructor creates a video track, an optional audio
 * track, a movie header and user data from codec parameters and a frame table, and adds each
 * child's size to its own. ToByteArray emits the header, the movie header, the video track, the
 * audio track and the user data, in that order.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.FFmpegWrapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.RecordFileStream
{
    public class MP4MoovAtom : MP4Atom
    {
        public new const string Id = "moov";
        MP4TrakAtom videoTrackAtom;
        MP4TrakAtom audioTrackAtom;
        MP4MvhdAtom mvhdAtom;
        MP4UdtaAtom udtaAtom;
        MP4IodsAtom iodsAtom;

        List<MP4TrakAtom> otherTrackAtoms;

        /// <summary>
        /// Each read-through property falls back to a neutral value when the child it reads was
        /// never added: MinValue, 0, null or an empty resolution.
        /// </summary>
        public DateTime CreationTime {
            get { return mvhdAtom != null ? mvhdAtom.CreationTime : DateTime.MinValue; }
        }

        public int Duration {
            get { return mvhdAtom != null ? mvhdAtom.Duration : 0; }
        }

        public StreamFormat VideoFormat{
            get { return videoTrackAtom != null ? videoTrackAtom.Format : 0; }
        }

        public VideoResolution Resolution {
            get { return videoTrackAtom != null ? videoTrackAtom.Resolution : new VideoResolution(); }
        }

        public float VideoFrameRate {
            get { return videoTrackAtom != null ? videoTrackAtom.AverageFrameRate : 0; }
        }

        public byte[] VideoDecoderSpecificInfo {
            get { return videoTrackAtom != null ? videoTrackAtom.DecoderSpecificInfo : null; }
        }

        public Int64 LastVideoFrameTimeOffset {
            get { return videoTrackAtom != null ? videoTrackAtom.LastFrameTimeOffset : 0; }
        }

        public StreamFormat AudioFormat {
            get { return audioTrackAtom != null ? audioTrackAtom.Format : 0; }
        }

        public WaveFormatEx WaveFormat {
            get { return audioTrackAtom != null ? audioTrackAtom.WaveFormat : null; }
        }

        public UInt32 AudioBitrate {
            get { return audioTrackAtom != null ? audioTrackAtom.Bitrate : 0; }
            // Setting the bitrate when there is no audio track is silently ignored.
            set { if (audioTrackAtom != null) audioTrackAtom.Bitrate = value; }
        }

        public byte[] AudioDecoderSpecificInfo {
            get { return audioTrackAtom != null ? audioTrackAtom.DecoderSpecificInfo : null; }
        }

        public int NalSizeFieldLength {
            get { return videoTrackAtom != null ? videoTrackAtom.NalSizeFieldLength : 0; }
        }

        public MP4MoovAtom(string id, long size, long position) : base(id, size, position) { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="avParams">音视频编码格式信息</param>
        /// <param name="frameTableRow">视频帧信息List</param>
        /// <param name="frameTableOffset">视频偏移值</param>
        public MP4MoovAtom(AudioVideoParameters avParams, List<FrameTableRow> frameTableRow, int videoDuration, int videoTimeScale, int audioDuration, int frameTableOffset) : base("moov")
        {
            // maxDuration keeps the longer of the two track durations, and it becomes the movie
            // header's duration.
            int maxDuration = 0;
            // trackId is pre-incremented. The video track gets 1, the audio track gets the next
            // number (1 or 2), and the movie header receives the number after the last track as
            // its next track ID.
            int trackId = 0;
            // One timestamp is shared by every track and the movie header, so their creation and
            // modification times match.
            DateTime currentTime = DateTime.Now;//当前时间

            if (avParams.videoFormat != Peldatro.AudioVideoFormats.StreamFormat.NONE)
            {
                
                videoTrackAtom = new MP4TrakAtom(++trackId, avParams.videoFormat);
                // The track is attached before it is configured. Its size is added only at the
                // end, after DecoderSpecificInfo and FrameTableSet may have grown it.
                AddChild(videoTrackAtom);

                videoTrackAtom.CreationTime = currentTime;
                videoTrackAtom.ModificationTime = currentTime;
                videoTrackAtom.DecoderSpecificInfo = avParams.VideoCodecExtraData;
                videoTrackAtom.Resolution = new VideoResolution(avParams.videoWidth, avParams.videoHeight);
                videoTrackAtom.TimeScale = videoTimeScale;
                videoTrackAtom.Duration = videoDuration;

                // The video and audio tracks receive the same frame table list and offset. Each
                // track tags the call with its own frame type.
                videoTrackAtom.FrameTableSet(frameTableRow, frameTableOffset);

                size += videoTrackAtom.Size;
                maxDuration = videoTrackAtom.Duration;
            }
            // An audio track is built only when there is an audio format and a positive audio
            // duration.
            if (avParams.audioFormat != Peldatro.AudioVideoFormats.StreamFormat.NONE && audioDuration > 0)
            {
                WaveFormatEx waveFormatEx = avParams.WaveFormat;

                audioTrackAtom = new MP4TrakAtom(++trackId, avParams.audioFormat, waveFormatEx);
                AddChild(audioTrackAtom);

                audioTrackAtom.CreationTime = currentTime;
                audioTrackAtom.ModificationTime = currentTime;
                audioTrackAtom.DecoderSpecificInfo = avParams.AudioCodecExtraData;
                audioTrackAtom.Bitrate = (uint)avParams.audioBitrate;
                // The audio track ticks at the sample rate from the wave format, so WaveFormat
                // must not be null when an audio format is given.
                audioTrackAtom.TimeScale = waveFormatEx.nSamplesPerSec;
                audioTrackAtom.Duration = audioDuration;
                
                audioTrackAtom.FrameTableSet(frameTableRow, frameTableOffset);

                size += audioTrackAtom.Size;
                if (audioTrackAtom.Duration > maxDuration)
                    maxDuration = audioTrackAtom.Duration;
            }

            mvhdAtom = new MP4MvhdAtom(++trackId);
            AddChild(mvhdAtom);

            mvhdAtom.CreationTime = currentTime;
            mvhdAtom.ModificationTime = currentTime;
            // The movie header runs at 1000 ticks per second. Its time scale must be set before
            // Duration, because that setter converts using the current time scale.
            mvhdAtom.TimeScale = 1000; // per second
            mvhdAtom.Duration = maxDuration;

            udtaAtom = new MP4UdtaAtom();
            AddChild(udtaAtom);

            // The header's size is added last, once it is fixed by construction, while the tracks
            // were sized after their configuration.
            size += udtaAtom.Size;
            size += mvhdAtom.Size;
        }

        public override void AddChild(MP4Atom child)
        {
            // The type checks run in order, and IsVideo and IsAudio read the track's media child.
            // A track must therefore already hold its media box when it is added here, or it lands
            // in otherTrackAtoms. A later child of the same kind replaces the earlier reference.
            base.AddChild(child);

            if (child is MP4MvhdAtom)
                mvhdAtom = (MP4MvhdAtom)child;
            else if (child is MP4TrakAtom && ((MP4TrakAtom)child).IsVideo)
                videoTrackAtom = (MP4TrakAtom)child;
            else if (child is MP4TrakAtom && ((MP4TrakAtom)child).IsAudio)
                audioTrackAtom = (MP4TrakAtom)child;
            else if (child is MP4TrakAtom)
            {
                if (otherTrackAtoms == null)
                    otherTrackAtoms = new List<MP4TrakAtom>();
                otherTrackAtoms.Add((MP4TrakAtom)child);
            }
            else if (child is MP4UdtaAtom)
                udtaAtom = (MP4UdtaAtom)child;
            else if (child is MP4IodsAtom)
                iodsAtom = (MP4IodsAtom)child;
        }

        public List<KeyFrameTableRow> KeyFrameTableLoad() {
            // Each loader returns null when the matching track is missing.
            return videoTrackAtom?.KeyFrameTableLoad();
        }

        public List<FrameTableRow> VideoFrameTableLoad() {
            return videoTrackAtom?.FrameTableLoad();
        }

        public List<FrameTableRow> AudioFrameTableLoad() {
            return audioTrackAtom?.FrameTableLoad();
        }

        /// <summary>
        /// Absent children are skipped, and each present child is serialized in full before the
        /// output stream is assembled.
        /// </summary>
        public override byte[] ToByteArray()
        {
            byte[] videoBufferData = null;
            if (videoTrackAtom != null)
                videoBufferData = videoTrackAtom.ToByteArray();

            byte[] audioBufferData = null;
            if (audioTrackAtom != null)
                audioBufferData = audioTrackAtom.ToByteArray();

            byte[] mvhdBufferData = null;
            if(mvhdAtom != null)
                mvhdBufferData = mvhdAtom.ToByteArray();

            byte[] udtaData = null;
            if (udtaAtom != null) {
                udtaData = udtaAtom.ToByteArray();
            }

            using (var mem = new System.IO.MemoryStream()) {
                byte[] headerBuffer = base.ToByteArray();
                mem.Write(headerBuffer, 0, headerBuffer.Length);
                if (mvhdBufferData != null) {
                    mem.Write(mvhdBufferData, 0, mvhdBufferData.Length);
                }

                if (videoBufferData != null) {
                    mem.Write(videoBufferData, 0, videoBufferData.Length);
                }

                if (audioBufferData != null) {
                    mem.Write(audioBufferData, 0, audioBufferData.Length);
                }

                if (udtaData != null) {
                    mem.Write(udtaData, 0, udtaData.Length);
                }

                return mem.ToArray();
            }
        }
    }
}
