/*
 * Wraps a "strl" stream list and caches typed references to its stream header, stream format and
 * optional index child chunks as AddChunk receives them. The properties forward to those cached
 * chunks. When a chunk is missing, reads return 0, null or an empty rectangle, and writes are
 * dropped. The two-argument constructor adds a new header and format for the given stream type.
 * The one-argument constructor adds none, so the properties stay inert until AddChunk supplies the
 * children. Format derives the codec from the header's handler code for video, or from the format
 * tag for audio.
 */
using System.IO;
using Av = Peldatro.AudioVideoFormats;
using CameraStream = Peldatro.CameraStream;

namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public class StrlCHUNK : ListCHUNK
    {
        /// <summary>
        /// Assigned only in AddChunk. While it is null, every header-backed property reads 0 and
        /// ignores writes, and IsVideo and IsAudio are both false.
        /// </summary>
        private StrhCHUNK strhChunk;
        private StrfCHUNK strfChunk;
        /// <summary>
        /// Optional. Without it, GetFrameStatistic does nothing.
        /// </summary>
        private IndxCHUNK indxChunk;

        /// <summary>
        /// Set once by the constructor and never changed afterwards.
        /// </summary>
        public int StreamSeqNum { get; private set; }

        public int Handler
        {
            get { return strhChunk == null ? 0 : strhChunk.Handler; }

            // For a video stream the value is written both to the header handler and to the format
            // chunk's VideoCompression, keeping the two in step. For other streams only the header
            // changes.
            set
            {
                if (strhChunk != null) this.strhChunk.Handler = value;
                if (this.IsVideo && strfChunk != null) strfChunk.VideoCompression = value;
            }
        }

        public int Scale
        {
            get { return strhChunk == null ? 0 : strhChunk.Scale; }
            set { if (strhChunk != null) this.strhChunk.Scale = value; }
        }

        public int Rate
        {
            get { return strhChunk == null ? 0 : strhChunk.Rate; }
            set { if (strhChunk != null) this.strhChunk.Rate = value; }
        }

        public int Length
        {
            get { return strhChunk == null ? 0 : strhChunk.Length; }
            set { if (strhChunk != null) this.strhChunk.Length = value; }
        }

        public int SuggestedBufferSize
        {
            get { return strhChunk == null ? 0 : strhChunk.SuggestedBufferSize; }
            set { if (strhChunk != null) this.strhChunk.SuggestedBufferSize = value; }
        }

        public int SampleSize
        {
            get { return strhChunk == null ? 0 : strhChunk.SampleSize; }
            set { if (strhChunk != null) this.strhChunk.SampleSize = value; }
        }

        public System.Drawing.Rectangle Frame
        {
            // Only video headers carry a frame rectangle. For any other stream the getter returns
            // an empty rectangle and the setter is ignored.
            get { return strhChunk == null || !strhChunk.IsVideo ? default : strhChunk.Frame; }
            set { if (strhChunk != null && strhChunk.IsVideo) this.strhChunk.Frame = value; }
        }

        public int Start
        {
            get { return strhChunk == null ? 0 : strhChunk.Start; }
            set { if (strhChunk != null) this.strhChunk.Start = value; }
        }

        public Av.VideoResolution Resolution
        {
            // Yields null unless the stream is video and a format chunk exists, so callers must
            // handle null for audio streams.
            get { return this.IsVideo && strfChunk != null ? strfChunk.Resolution : null; }
            set { if (this.IsVideo && strfChunk != null) strfChunk.Resolution = value; }
        }

        public Av.WaveFormatEx WaveFormatEx
        {
            get { return this.IsAudio && strfChunk != null ? strfChunk.WaveFormatEx : null; }
            set { if (this.IsAudio && strfChunk != null) strfChunk.WaveFormatEx = value; }
        }

        public bool IsVideo { get { return strhChunk?.IsVideo == true; } }

        public bool IsAudio { get { return strhChunk?.IsAudio == true; } }

        public byte[] ExtraData
        {
            get { return strfChunk?.ExtraData; }
            // The setter stores a clone of the array, so later edits to the caller's array do not
            // reach the chunk. Null is passed through unchanged. Without a format chunk the setter
            // does nothing and the getter returns null.
            set { if (strfChunk != null) { if (value is null) { strfChunk.ExtraData = value; } else { strfChunk.ExtraData = (byte[])value.Clone(); } } }
        }

        public Av.StreamFormat Format
        {
            get
            {
                if (this.IsVideo)
                {
                    // Matching uses the handler code. XVID and FMP4 both map to MPEG4, MJPG and
                    // JPEG both map to MJPEG, and any other code gives NONE.
                    if (Handler == Av.Formats.FOURCC_H264) return Av.StreamFormat.H264;
                    if (Handler == Av.Formats.FOURCC_H265) return Av.StreamFormat.H265;
                    if (Handler == Av.Formats.FOURCC_XVID || Handler == Av.Formats.FOURCC_FMP4) return Av.StreamFormat.MPEG4;
                    if (Handler == Av.Formats.FOURCC_MJPG || Handler == Av.Formats.FOURCC_JPEG) return Av.StreamFormat.MJPEG;

                    return Av.StreamFormat.NONE;
                }
                else if (this.IsAudio)
                {
                    // Both AAC tags map to AAC. Any tag not listed falls through to NONE.
                    switch (this.WaveFormatEx.wFormatTag)
                    {
                        case Av.AudioFormatTag.WAVE_FORMAT_PCM:
                            return Av.StreamFormat.PCM;

                        case Av.AudioFormatTag.WAVE_FORMAT_MULAW:
                            return Av.StreamFormat.PCMU;

                        case Av.AudioFormatTag.WAVE_FORMAT_ALAW:
                            return Av.StreamFormat.PCMA;

                        case Av.AudioFormatTag.WAVE_FORMAT_AAC:
                            return Av.StreamFormat.AAC;

                        case Av.AudioFormatTag.WAVE_FORMAT_RAW_AAC1:
                            return Av.StreamFormat.AAC;

                        case Av.AudioFormatTag.WAVE_FORMAT_G726_ADPCM:
                            return Av.StreamFormat.G726;

                        case Av.AudioFormatTag.WAVE_FORMAT_MPEG3:
                            return Av.StreamFormat.MP3;

                        default:
                            return Av.StreamFormat.NONE;
                    }
                }

                // Reached when there is no header or the stream is neither video nor audio.
                return Av.StreamFormat.NONE;
            }
        }

        /// <summary>
        /// Creates the list with no children. The header and format must then come through
        /// AddChunk, or the forwarding properties stay inert.
        /// </summary>
        public StrlCHUNK(int streamSeqNum) : base("strl", string.Empty) { this.StreamSeqNum = streamSeqNum; }

        public StrlCHUNK(StreamType type, int streamSeqNum) : this(streamSeqNum)
        {
            // Goes through AddChunk rather than the base, so the strhChunk and strfChunk fields
            // get set.
            this.AddChunk(new StrhCHUNK(type));
            this.AddChunk(new StrfCHUNK(type));
        }

        public override void AddChunk(CHUNK chunk)
        {
            base.AddChunk(chunk);

            // A later chunk of the same type replaces the cached reference. Chunks of other types
            // are only stored by the base.
            if (chunk is StrhCHUNK) this.strhChunk = (StrhCHUNK)chunk;
            else if (chunk is StrfCHUNK) this.strfChunk = (StrfCHUNK)chunk;
            else if (chunk is IndxCHUNK) this.indxChunk = (IndxCHUNK)chunk;
        }

        /// <summary>
        /// Does nothing when there is no header.
        /// </summary>
        public void SetLength(Stream stream, int length) { if (strhChunk != null) this.strhChunk.SetLength(stream, length); }

        public void GetFrameStatistic(CameraStream.FrameDescriptorCollection<CameraStream.FrameStatisticItem> frameStatistic)
        {
            // IsVideo tells the index chunk which kind of stream it is counting.
            if (this.indxChunk != null) this.indxChunk.GetFrameStatistic(frameStatistic, this.IsVideo);
        }
    }
}
