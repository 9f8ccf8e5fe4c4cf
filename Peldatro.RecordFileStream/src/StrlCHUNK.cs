/*
 * Represents one AVI stream list and acts as a facade over its strh stream header, strf format and
 * optional indx index chunks. AddChunk keeps a reference to each of these by type, whether they
 * come from parsing or from the typed constructor, and the properties read and write through them.
 * Getters return 0, null or an empty rectangle when the relevant sub-chunk is missing or the
 * stream kind does not match, and setters then do nothing. Whether the stream is video or audio is
 * decided solely by the strh chunk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DirectShowLib;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    public class StrlCHUNK : ListCHUNK
    {
        /// <summary>
        /// Set by the creator: the parse counter in CompoundCHUNK, or the explicit number given
        /// when building headers.
        /// </summary>
        public int StreamSeqNum { get; private set; }


        #region H (strh)
        private StrhCHUNK strhChunk;
        public int Handler
        {
            get { return strhChunk != null ? strhChunk.Handler : 0; }
            // For video streams the handler code is copied into the format chunk's compression
            // field, keeping the two sub-chunks in step. Audio streams change only strh.
            set
            {
                if (strhChunk != null)
                    strhChunk.Handler = value;
                if (IsVideo && strfChunk != null)
                    strfChunk.VideoCompression = value;
            }
        }
        public int Scale
        {
            get { return strhChunk != null ? strhChunk.Scale : 0; }
            set
            {
                if (strhChunk != null)
                    strhChunk.Scale = value;
            }
        }
        public int Rate
        {
            get { return strhChunk != null ? strhChunk.Rate : 0; }
            set
            {
                if (strhChunk != null)
                    strhChunk.Rate = value;
            }
        }
        public int Length
        {
            get { return strhChunk != null ? strhChunk.Length : 0; }
            set
            {
                if (strhChunk != null)
                    strhChunk.Length = value;
            }
        }
        public int SuggestedBufferSize
        {
            get { return strhChunk != null ? strhChunk.SuggestedBufferSize : 0; }
            set
            {
                if (strhChunk != null)
                    strhChunk.SuggestedBufferSize = value;
            }
        }
        public int SampleSize
        {
            get { return strhChunk != null ? strhChunk.SampleSize : 0; }
            set
            {
                if (strhChunk != null)
                    strhChunk.SampleSize = value;
            }
        }
        public System.Drawing.Rectangle Frame
        {
            get
            {
                // Only video streams have a frame rectangle. Other streams read as an empty
                // rectangle and ignore writes.
                if (strhChunk == null || !strhChunk.IsVideo)
                    return new System.Drawing.Rectangle();
                return strhChunk.Frame;
            }
            set
            {
                if (strhChunk != null && strhChunk.IsVideo)
                    strhChunk.Frame = value;
            }
        }
        public int Start
        {
            get { return strhChunk != null ? strhChunk.Start : 0; }
            set
            {
                if (strhChunk != null)
                    strhChunk.Start = value;
            }
        }
        #endregion

        #region F (strf)
        private StrfCHUNK strfChunk;
        public VideoResolution Resolution
        {
            get
            {
                // Resolution is kept only for video, and the wave format below only for audio,
                // both in the strf chunk.
                if (!IsVideo || strfChunk == null)
                    return null;
                return strfChunk.Resolution;
            }
            set
            {
                if (IsVideo && strfChunk != null)
                    strfChunk.Resolution = value;
            }
        }
        public WaveFormatEx WaveFormatEx
        {
            get
            {
                if (!IsAudio || strfChunk == null)
                    return null;
                return strfChunk.WaveFormatEx;
            }
            set
            {
                if (IsAudio && strfChunk != null)
                    strfChunk.WaveFormatEx = value;
            }
        }
        #endregion

        #region I (indx)
        /// <summary>
        /// Kept only as the source for GetFrameStatistic.
        /// </summary>
        private IndxCHUNK indxChunk;
        #endregion

        public Boolean IsVideo
        {
            get { return strhChunk != null && strhChunk.IsVideo; }
        }
        public Boolean IsAudio
        {
            get { return strhChunk != null && strhChunk.IsAudio; }
        }
        public byte[] ExtraData
        {
            get
            {
                if (strfChunk == null)
                    return null;
                return strfChunk.ExtraData;
            }
            set
            {
                if (strfChunk != null)
                {
                    // A non-null array is cloned, so later changes by the caller do not reach the
                    // stored chunk data. Null is stored as is.
                    if (value == null)
                        strfChunk.ExtraData = value;
                    else
                        strfChunk.ExtraData = (byte[])value.Clone();
                }
            }
        }
        public StreamFormat Format
        {
            get {
                // Maps the stream's codec to a StreamFormat. For video, the strh handler code is
                // compared with known four-character codes, and MJPG and JPEG both give MJPEG. For
                // audio, the format tag from the wave format is compared, and tag 1 is plain PCM.
                // Unknown codes, and streams of neither kind, give 0.
                if (IsVideo)
                {
                    if (Handler == AudioVideoFormats.Formats.FOURCC_H264)
                        return StreamFormat.H264;
                    if (Handler == AudioVideoFormats.Formats.FOURCC_H265)
                        return StreamFormat.H265;
                    if (Handler == AudioVideoFormats.Formats.FOURCC_XVID)
                        return StreamFormat.MPEG4;
                    if (Handler == AudioVideoFormats.Formats.FOURCC_MJPG || Handler == AudioVideoFormats.Formats.FOURCC_JPEG)
                        return StreamFormat.MJPEG;
                    return 0;
                }
                else if (IsAudio)
                {
                    if (WaveFormatEx.wFormatTag == DirectShowConstants.AUDIO_ULAW_FORMATTAG)
                        return StreamFormat.PCMU;
                    if (WaveFormatEx.wFormatTag == DirectShowConstants.AUDIO_ALAW_FORMATTAG)
                        return StreamFormat.PCMA;
                    if (WaveFormatEx.wFormatTag == DirectShowConstants.AUDIO_AAC_FORMATTAG)
                        return StreamFormat.AAC;
                    if (WaveFormatEx.wFormatTag == DirectShowConstants.AUDIO_G726_FORMATTAG)
                        return StreamFormat.G726;
                    if (WaveFormatEx.wFormatTag == DirectShowConstants.AUDIO_MP3_FORMATTAG)
                        return StreamFormat.MP3;
                    if (WaveFormatEx.wFormatTag == 1)
                        return StreamFormat.PCM;
                    return 0;
                }
                else
                    return 0;
            }
        }
        public StrlCHUNK(int streamSeqNum) : base("strl", "")
        {
            StreamSeqNum = streamSeqNum;
        }
        /// <summary>
        /// Adds the header and format chunks for the given type in one step, strh first. The list
        /// is therefore recognised as video or audio as soon as it is constructed, which
        /// HdrlCHUNK.AddChunk relies on.
        /// </summary>
        public StrlCHUNK(StreamType type, int streamSeqNum) : this(streamSeqNum)
        {
            AddChunk(new StrhCHUNK(type));
            AddChunk(new StrfCHUNK(type));
        }
        public override void AddChunk(CHUNK chunk)
        {
            // Calls the base first so sizes are summed. A repeated sub-chunk of the same kind
            // replaces the earlier reference, but its size stays counted.
            base.AddChunk(chunk);
            if (chunk is StrhCHUNK)
                strhChunk = (StrhCHUNK)chunk;
            else if (chunk is StrfCHUNK)
                strfChunk = (StrfCHUNK)chunk;
            else if (chunk is IndxCHUNK)
                indxChunk = (IndxCHUNK)chunk;
        }
        public void SetLength(Stream stream, int length)
        {
            // Delegates to strh; without a strh chunk nothing is written.
            if (strhChunk != null)
                strhChunk.SetLength(stream, length);
        }
        public void GetFrameStatistic(List<FrameStatisticItem> frameStatistic)
        {
            // Appends entries from the indx chunk, telling it whether the stream is video. Without
            // indx the list is left unchanged.
            if (indxChunk != null)
                indxChunk.GetFrameStatistic(frameStatistic, IsVideo);

        }
    }
}
