/*
 * Holds the settings a video pipe is built from, taking codec, resolution and frame rate from an
 * input and an output StreamInfo. It also defines value equality over them so a pipe can tell
 * whether new settings differ. Equality and hashing use the same eight fields; the stream infos,
 * bitrates, GOP size and PipeName take no part.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Параметры для инициализации видеокодера
    /// </summary>
    [DataContract]
    public class PrepareVideoPipeParameters : IEquatable<PrepareVideoPipeParameters>, ICloneable
    {
        /// <summary>
        /// Параметры входного потока
        /// </summary>
        [DataMember]
        public StreamInfo inStreamInfo;

        /// <summary>
        /// Параметры выходного потока
        /// </summary>
        [DataMember]
        public StreamInfo outStreamInfo;

        [DataMember]
        public StreamFormat inStreamFormat;

        [DataMember]
        public StreamFormat outStreamFormat;

        [DataMember]
        public VideoResolution inResolution;
        
        [DataMember]
        public VideoResolution outResolution;

        /// <summary>
        /// Truncated from the stream's Fps; e.g. 29.97 becomes 29.
        /// </summary>
        [DataMember]
        public int inFramerate;

        [DataMember]
        public int outFramerate;

        /// <summary>
        /// Not set by the constructors, so 0 unless assigned; excluded from equality.
        /// </summary>
        [DataMember]
        public int gopGroupSize;

        /// <summary>
        /// Использовать ли глобальный заголовок кодека
        /// </summary>
        [DataMember]
        public bool isCodecGlobalHeaderUsed;

        /// <summary>
        /// Принудительно декодировать и кодировать, даже если совпадают входные и выходные параметры потоков 
        /// </summary>
        [DataMember]
        public bool isForcedTranscode;

        /// <summary>
        /// Наименование конвейера
        /// </summary>
        public string PipeName { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="streamInfo">Параметры потока</param>
        public PrepareVideoPipeParameters(StreamInfo streamInfo)
            : this(streamInfo, streamInfo)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="inStreamInfo">Параметры входного потока</param>
        /// <param name="outStreamInfo">Параметры выходного потока</param>
        public PrepareVideoPipeParameters(StreamInfo inStreamInfo, StreamInfo outStreamInfo)
        {
            this.inStreamInfo = inStreamInfo;
            this.outStreamInfo = outStreamInfo;
            inStreamFormat = inStreamInfo.VideoFormat;
            // A NONE format in either stream throws UnknownVideoFormatException.
            if (inStreamFormat == StreamFormat.NONE)
                throw new UnknownVideoFormatException(inStreamInfo.VideoFormat.ToString());
            outStreamFormat = outStreamInfo.VideoFormat;
            if (outStreamFormat == StreamFormat.NONE)
                throw new UnknownVideoFormatException(outStreamInfo.VideoFormat.ToString());
            // Resolutions are cloned so later changes to the StreamInfo objects don't alter them;
            // the stream infos themselves are kept by reference.
            inResolution = (VideoResolution)inStreamInfo.Resolution.Clone();
            outResolution = (VideoResolution)outStreamInfo.Resolution.Clone();
            inFramerate = (int)inStreamInfo.Fps;
            outFramerate = (int)outStreamInfo.Fps;
            // Starts empty and is not serialized, having no DataMember attribute.
            PipeName = "";
        }

        public static bool operator ==(PrepareVideoPipeParameters left, PrepareVideoPipeParameters right)
        {
            // Both null compare equal and one null compares unequal; object.Equals avoids calling
            // this operator recursively.
            if (object.Equals(left, null) || (object.Equals(right, null)))
                return object.Equals(left, right);
            return (left.inStreamFormat == right.inStreamFormat
                && left.outStreamFormat == right.outStreamFormat
                && left.inResolution == right.inResolution
                && left.outResolution == right.outResolution
                && left.inFramerate == right.inFramerate
                && left.outFramerate == right.outFramerate
                && left.isCodecGlobalHeaderUsed == right.isCodecGlobalHeaderUsed
                && left.isForcedTranscode == right.isForcedTranscode);
        }

        public static bool operator !=(PrepareVideoPipeParameters left, PrepareVideoPipeParameters right)
        {
            return (left == right) == false;
        }

        public override int GetHashCode()
        {
            // XOR over the same fields that == compares, so equal objects get equal hashes.
            return inStreamFormat.GetHashCode() ^ outStreamFormat.GetHashCode() ^ (inResolution == null ? 0 : inResolution.GetHashCode())
                ^ (outResolution == null ? 0 : outResolution.GetHashCode()) ^ inFramerate.GetHashCode() ^ outFramerate.GetHashCode()
                ^ isCodecGlobalHeaderUsed.GetHashCode() ^ isForcedTranscode.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            // Any other type falls back to reference equality from object.
            if (obj is PrepareVideoPipeParameters)
                return this == (PrepareVideoPipeParameters)obj;
            return base.Equals(obj);
        }

        #region IEquatable<PrepareVideoPipeParameters>

        public bool Equals(PrepareVideoPipeParameters? other)
        {
            return this == other;
        }

        #endregion

        #region ICloneable

        public object Clone()
        {
            // The stream infos are cloned and the formats, resolutions and frame rates are
            // re-derived from them, then the four fields the constructor doesn't set are copied;
            // changes made to the derived fields after construction are not carried over.
            return new PrepareVideoPipeParameters((StreamInfo)inStreamInfo.Clone(), (StreamInfo)outStreamInfo.Clone())
            {
                gopGroupSize = gopGroupSize,
                isCodecGlobalHeaderUsed = isCodecGlobalHeaderUsed,
                isForcedTranscode = isForcedTranscode,
                PipeName = PipeName
            };
        }

        #endregion
    }
}
