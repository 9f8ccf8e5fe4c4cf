/*
 * Holds the hdrl header list of an AVI file and can build one from stream information. AddChunk
 * sorts each added child into the avih header, the video stream list or the list of audio stream
 * lists. The convenience properties read through those references and return null, 0 or
 * StreamFormat.NONE while a part is absent. The StreamInfo constructor adds an avih chunk, a video
 * stream list and, when audio is present, one audio stream list, filling them from the stream
 * parameters and the totals passed in.
 */
using System;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class HdrlCHUNK : ListCHUNK
    {
        public AvihCHUNK AvihChunk { get; private set; }
        public StrlCHUNK VideoChunk { get; private set; }

        private List<StrlCHUNK> audioChunks;
        /// <summary>
        /// Returns only the first audio stream list; any further ones are reachable through
        /// AudioChunks.
        /// </summary>
        public StrlCHUNK AudioChunk
        {
            get
            {
                if (audioChunks == null || audioChunks.Count <= 0)
                {
                    return null;
                }
                return audioChunks[0];
            }
        }

        public List<StrlCHUNK> AudioChunks
        {
            get { return audioChunks; }
        }

        public VideoResolution Resolution { get { return AvihChunk?.Resolution; } }
        public int MicroSecPerSecFrame { get { return AvihChunk?.MicroSecPerFrame ?? 0; } }
        public int TotalFrames { get { return AvihChunk?.TotalFrames ?? 0; } }
        public int Streams { get { return AvihChunk?.Streams ?? 0; } }

        public StreamFormat VideoFormat { get { return VideoChunk?.Format ?? StreamFormat.NONE; } }

        public byte[] AudioFormatExtraData
        {
            get { return AudioChunk?.ExtraData; }
            set { if (AudioChunk != null) { AudioChunk.ExtraData = value; } }
        }

        public HdrlCHUNK()
            : base("hdrl")
        {
        }

        public HdrlCHUNK(StreamInfo streamInfo, int videoDuration, int audioDuration, int videoFramesTotal, int audioFramesTotal, int audioFrameSize)
            : this()
        {
            AddChunk(new AvihCHUNK());

            // Despite its name, this holds the rounded frames-per-second value. It is used both to
            // derive the avih frame duration and as the video stream's Rate.
            int microSecPerSecFrame = 0;

            //Обратите внимание, что fps для аудио и видео может отличаться, поэтому общее количество может быть различным.

            if (streamInfo.Fps > 0)
            {
                // Проблема округления fps s не решается
                double fps = (double)streamInfo.Fps - Math.Floor(streamInfo.Fps) < 0.1 ? Math.Floor(streamInfo.Fps) : Math.Ceiling(streamInfo.Fps);
                // Fractions below 0.1 round down and all others round up: 25.05 becomes 25, and
                // 29.97 becomes 30.
                microSecPerSecFrame = (int)fps;
            }

            if (microSecPerSecFrame != 0)
            {
                // Frame duration in microseconds: 25 fps gives 1000000 / 25 = 40000. When Fps is
                // not positive, the field keeps its default.
                AvihChunk.MicroSecPerFrame = 1000000 / microSecPerSecFrame;
            }

            AvihChunk.TotalFrames = videoFramesTotal; // Добавляем информацию о общем количестве видеокадров;

            //Если на входе pbc фиде устройства только один поток (видео), то выходе должен быть также только 1 поток. 
            //Если на входе также присутствует аудиопоток, то он добавляется в выводных данных отдельный чанк.
            AvihChunk.Streams = 1 + (streamInfo.AudioFormat != StreamFormat.NONE && audioFramesTotal > 0 ? 1 : 0);

            AvihChunk.Resolution = streamInfo.Resolution;
            AvihChunk.Flags = 0x910;

            AudioVideoStreamParameters audioVideoStreamParameters = streamInfo.GetStreamParameters();

            AddChunk(new StrlCHUNK(StreamType.vids, 0));
            VideoChunk.Handler = audioVideoStreamParameters.videoCompression;
            // With Scale 1 the video Rate is the rounded fps itself, and Length is the video frame
            // count passed in as videoDuration.
            VideoChunk.Scale = 1; 
            VideoChunk.Rate = microSecPerSecFrame;
            VideoChunk.Length = videoDuration;
            VideoChunk.Frame = new System.Drawing.Rectangle(0, 0, streamInfo.Resolution.Width, streamInfo.Resolution.Height);

            //Видео поток
            VideoChunk.Resolution = streamInfo.Resolution;
            
            //Если визели видео и аудио потоки, то помимо видеопотока стоит добавить и аудио.
            if (AvihChunk.Streams > 1)
            {
                //Аудио поток
                AddChunk(new StrlCHUNK(StreamType.auds, 1));
                // These assignments reach the list just added through AudioChunk, which returns
                // the first list that AddChunk filed as audio.
                AudioChunk.Scale = 1;
                AudioChunk.Rate = audioVideoStreamParameters.audioSamplesPerSec;
                // Length takes the caller's audioDuration as it is, alongside Scale 1, SampleSize
                // 1 and a suggested buffer of one audio frame's size.
                AudioChunk.Length = audioDuration;
                AudioChunk.WaveFormatEx = streamInfo.GetWaveFormat();
                AudioChunk.SuggestedBufferSize = audioFrameSize; //Предлагаемый размер буфера
                AudioChunk.SampleSize = 1;
            }
        }
        
        public override void AddChunk(CHUNK chunk)
        {
            base.AddChunk(chunk);
            // A later avih chunk or video list replaces the stored reference, while audio lists
            // accumulate in the order they are added; other chunk types only go to the base list.
            if (chunk is AvihCHUNK)
            {
                AvihChunk = (AvihCHUNK)chunk;
            }
            else if (chunk is StrlCHUNK && ((StrlCHUNK)chunk).IsVideo)
            {
                VideoChunk = (StrlCHUNK)chunk;
            }
            else if (chunk is StrlCHUNK && ((StrlCHUNK)chunk).IsAudio)
            {
                if (audioChunks == null)
                {
                    audioChunks = new List<StrlCHUNK>();
                }
                audioChunks.Add((StrlCHUNK)chunk);
            }
        }

        /// <summary>
        /// Collects statistics from the video list and then from the first audio list only. It
        /// returns null rather than an empty collection when neither adds anything.
        /// </summary>
        public FrameDescriptorCollection<FrameStatisticItem> GetFrameStatistic()
        {
            FrameDescriptorCollection<FrameStatisticItem> collection = new FrameDescriptorCollection<FrameStatisticItem>();

            //Видеопоток
            if (VideoChunk != null)
            {
                VideoChunk.GetFrameStatistic(collection);
            }

            //Аудиопоток.
            if (AudioChunk != null)
            {
                AudioChunk.GetFrameStatistic(collection);
            }

            if (collection.Count <= 0)
            {
                return null;
            }

            return collection;
        }
    }
}
