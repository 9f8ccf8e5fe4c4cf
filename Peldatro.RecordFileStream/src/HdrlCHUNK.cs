/*
 * Represents the AVI header list. It keeps typed references to the main header and to the video
 * and audio stream lists as they are added, and it exposes their values as 0 or null when a part
 * is absent. It can also build a fresh header set for writing from stream information and frame
 * counts. AddChunk does the routing, so a stream list must already contain its strh chunk when
 * added, or it will not be recognised as video or audio.
 */
using System;
using System.Collections.Generic;
using Peldatro.CameraStream;
using VideoSource;
using log4net;

namespace Peldatro.RecordFileStream
{
    public class HdrlCHUNK : ListCHUNK
    {
        public AvihCHUNK AvihChunk { get; private set; }
        public StrlCHUNK VideoChunk { get; private set; }
        List<StrlCHUNK> audioChunks;
        /// <summary>
        /// Only the first audio stream list is exposed here and through AudioFormatExtraData.
        /// </summary>
        public StrlCHUNK AudioChunk { get {
            return audioChunks != null && audioChunks.Count > 0 ? audioChunks[0] : null;
        } }
        public List<StrlCHUNK> AudioChunks { get { return audioChunks; } }
        public VideoResolution Resolution
        {
            get {
                if (AvihChunk == null)
                    return null;
                return AvihChunk.Resolution;
            }
        }
        public int MicroSecPerSecFrame
        {
            get {
                if (AvihChunk == null)
                    return 0;
                return AvihChunk.MicroSecPerFrame;
            }
        }
        public int TotalFrames
        {
            get {
                if (AvihChunk == null)
                    return 0;
                return AvihChunk.TotalFrames;
            }
        }
        public int Streams
        {
            get
            {
                if (AvihChunk == null)
                    return 0;
                return AvihChunk.Streams;
            }
        }
        public StreamFormat VideoFormat
        {
            get
            {
                if (VideoChunk == null)
                    return 0;
                return VideoChunk.Format;
            }
        }
        public byte[] AudioFormatExtraData
        {
            get
            {
                if (AudioChunk == null)
                    return null;
                return AudioChunk.ExtraData;
            }
            set
            {
                if (AudioChunk != null)
                    AudioChunk.ExtraData = value;
            }
        }
        public HdrlCHUNK() : base("hdrl", "")
        {
        }

        public HdrlCHUNK(StreamInfo streamInfo, int videoDuration, int audioDuration, int videoFramesTotal, int audioFramesTotal, int audioFrameSize)
            : this()
        {
            AddChunk(new AvihCHUNK());
            // Rounds the frame rate down when its fractional part is below 0.1 and up otherwise.
            // So 25.05 gives 25, 29.97 gives 30 and 12.5 gives 13; zero or negative rates give 0.
            int FPS = streamInfo.Fps <= 0 ? 0 : (
                          streamInfo.Fps - Math.Floor(streamInfo.Fps) < 0.1 ? (int)Math.Floor(streamInfo.Fps) :
                              (int)Math.Ceiling(streamInfo.Fps));

            if (FPS != 0)
                AvihChunk.MicroSecPerFrame = 1000000 / FPS;
            AvihChunk.TotalFrames = videoFramesTotal;
            // Declares a second stream only when an audio format is set and at least one audio
            // frame was counted. The audio stream list below depends on this value.
            AvihChunk.Streams = 1 + (streamInfo.AudioFormat != 0 && audioFramesTotal > 0 ? 1 : 0);
            AvihChunk.Resolution = streamInfo.Resolution;
            AvihChunk.Flags = 0x910;

            AudioVideoStreamParameters CompressionParameters = streamInfo.GetStreamParameters();

            //Добавление заголовка видеопотока

            AddChunk(new StrlCHUNK(StreamType.vids, 0));
            // VideoChunk was set by the AddChunk call just before. Setting Handler also updates
            // the video format chunk, and Rate over Scale, for example 25/1, states 25 frames per
            // second.
            VideoChunk.Handler = CompressionParameters.videoCompression;
            VideoChunk.Scale = 1;
            VideoChunk.Rate = FPS;
            VideoChunk.Length = videoDuration;
            VideoChunk.Frame = new System.Drawing.Rectangle(0, 0, streamInfo.Resolution.Width, streamInfo.Resolution.Height);
            VideoChunk.Resolution = streamInfo.Resolution;
            //Добавление заголовка аудиопотока
            if (AvihChunk.Streams > 1)
            {
                // Audio goes in as stream 1. AudioChunk then returns this list, because it is the
                // first audio one.
                AddChunk(new StrlCHUNK(StreamType.auds, 1));
                AudioChunk.Scale = 1;
                AudioChunk.Rate = CompressionParameters.audioSamplesPerSec;
                AudioChunk.Length = audioDuration;
                AudioChunk.WaveFormatEx = streamInfo.GetWaveFormat();
                AudioChunk.SuggestedBufferSize = audioFrameSize;
                AudioChunk.SampleSize = 1;
            }
        }

        /// <summary>
        /// Calls the base first so sizes are summed, then records the chunk by type. A later avih
        /// or video list replaces the earlier reference, while audio lists accumulate. A stream
        /// list that is neither video nor audio is only counted in the size.
        /// </summary>
        public override void AddChunk(CHUNK chunk)
        {
            base.AddChunk(chunk);
            if (chunk is AvihCHUNK)
                AvihChunk = (AvihCHUNK)chunk;
            else if (chunk is StrlCHUNK)
            {
                if (((StrlCHUNK)chunk).IsVideo)
                    VideoChunk = (StrlCHUNK)chunk;
                else if (((StrlCHUNK)chunk).IsAudio)
                {
                    if (audioChunks == null)
                        audioChunks = new List<StrlCHUNK>();
                    audioChunks.Add((StrlCHUNK)chunk);
                }
            }
        }

        /// <summary>
        /// Collects from the video list first and then from the first audio list, returning null
        /// instead of an empty list.
        /// </summary>
        public List<FrameStatisticItem> GetFrameStatistic()
        {
            List<FrameStatisticItem> result = new List<FrameStatisticItem>();

            if (VideoChunk != null)
            {
                VideoChunk.GetFrameStatistic(result);
            }
            if (AudioChunk != null)
            {
                AudioChunk.GetFrameStatistic(result);
            }
            return result.Count > 0 ? result : null;
        }
    }
}
