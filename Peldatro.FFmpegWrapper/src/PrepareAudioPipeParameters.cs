/*
 * Holds the input and output audio settings for one audio pipe and gives them value equality,
 * cloning and a multi-line text form. The constructors copy format, bitrate, channel count and
 * sample rate from two StreamInfo objects into public fields and reject a NONE format on either
 * side. The operators ==, !=, both Equals overloads and GetHashCode all work on the same eight
 * copied fields. Clone goes back through the two-argument constructor, so a clone passes the same
 * checks as the original.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using System;
using System.Runtime.Serialization;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Параметры для инициализации аудиотракта
    /// </summary>
    [DataContract]
    public class PrepareAudioPipeParameters : IEquatable<PrepareAudioPipeParameters>, ICloneable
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

        /// <summary>
        /// Set once by the constructor from the StreamInfo objects; later changes to inStreamInfo
        /// or outStreamInfo do not update these copies, and equality reads only the copies.
        /// </summary>
        [DataMember]
        public StreamFormat inStreamFormat;
        [DataMember]
        public StreamFormat outStreamFormat;
        [DataMember]
        public uint inBitrate;
        [DataMember]
        public uint outBitrate;
        [DataMember]
        public int inChannels;
        [DataMember]
        public int outChannels;
        [DataMember]
        public int inSamplesPerSec;
        [DataMember]
        public int outSamplesPerSec;

        /// <summary>
        /// Наименование конвейера
        /// </summary>
        public string PipeName { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="streamInfo">Параметры потока</param>
        public PrepareAudioPipeParameters(StreamInfo streamInfo)
            : this(streamInfo, streamInfo)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="inStreamInfo">Параметры входного потока</param>
        /// <param name="outStreamInfo">Параметры выходного потока</param>
        public PrepareAudioPipeParameters(StreamInfo inStreamInfo, StreamInfo outStreamInfo)
        {
            // Any exception raised here, including UnknownAudioFormatException or one from a null
            // StreamInfo, is rethrown wrapped in ObjectConstructorException with the class name.
            try
            {
                this.inStreamInfo = inStreamInfo;
                this.outStreamInfo = outStreamInfo;
                inStreamFormat = inStreamInfo.AudioFormat;
                // Both sides must name a real format: with input AAC and output NONE, the input
                // check passes and the output check below throws.
                if (inStreamFormat == StreamFormat.NONE)
                    throw new UnknownAudioFormatException(inStreamInfo.AudioFormat.ToString());
                outStreamFormat = outStreamInfo.AudioFormat;
                if (outStreamFormat == StreamFormat.NONE)
                    throw new UnknownAudioFormatException(outStreamInfo.AudioFormat.ToString());
                inChannels = inStreamInfo.AudioChannels;
                inSamplesPerSec = inStreamInfo.AudioSamplesPerSec;
                inBitrate = inStreamInfo.AudioBitrate;
                outChannels = outStreamInfo.AudioChannels;
                outSamplesPerSec = outStreamInfo.AudioSamplesPerSec;
                outBitrate = outStreamInfo.AudioBitrate;
                // Empty rather than null, so callers can read PipeName without a null check until
                // someone assigns it.
                PipeName = "";
            }
#pragma warning disable CA1031 // Не перехватывать общие исключения типов
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exception)
#pragma warning restore CA1031 // Не перехватывать общие исключения типов
            {
                throw new ObjectConstructorException(nameof(PrepareAudioPipeParameters), exception);
            }
        }

        public static bool operator ==(PrepareAudioPipeParameters left, PrepareAudioPipeParameters right)
        {
            // When at least one side is null, object.Equals returns true only if both are null, so
            // a null never equals an instance.
            if (object.Equals(left, null) || (object.Equals(right, null)))
                return object.Equals(left, right);
            // PipeName and the StreamInfo references are not compared, so two instances with
            // different pipe names but the same eight values are equal.
            return (left.inStreamFormat == right.inStreamFormat
                && left.outStreamFormat == right.outStreamFormat
                && left.inBitrate == right.inBitrate
                && left.outBitrate == right.outBitrate
                && left.inChannels == right.inChannels
                && left.outChannels == right.outChannels
                && left.inSamplesPerSec == right.inSamplesPerSec
                && left.outSamplesPerSec == right.outSamplesPerSec);
        }

        public static bool operator !=(PrepareAudioPipeParameters left, PrepareAudioPipeParameters right)
        {
            // Null handling mirrors ==, so for every pair exactly one of == and != is true.
            if (object.Equals(left, null) || (object.Equals(right, null)))
                return !object.Equals(left, right);
            return (left == right) == false;
        }

        public override int GetHashCode()
        {
            // XOR of the same eight fields used by ==, so equal instances always produce equal
            // hashes.
            return inStreamFormat.GetHashCode() ^ outStreamFormat.GetHashCode() ^ inBitrate.GetHashCode() ^ outBitrate.GetHashCode() ^ inChannels.GetHashCode() ^ outChannels.GetHashCode() ^ inSamplesPerSec.GetHashCode() ^ outSamplesPerSec.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            // Instances of this type go through ==; anything else falls to object.Equals, which is
            // reference equality and so gives false.
            if (obj is PrepareAudioPipeParameters)
                return this == (PrepareAudioPipeParameters)obj;
            return base.Equals(obj);
        }

        #region IEquatable<PrepareAudioPipeParameters>

        public bool Equals(PrepareAudioPipeParameters? other)
        {
            return this == other;
        }

        #endregion

        #region ICloneable

        public object Clone()
        {
            // The constructor rechecks both formats and resets PipeName to empty, so the name is
            // copied only after construction.
            return new PrepareAudioPipeParameters((StreamInfo)inStreamInfo.Clone(), (StreamInfo)outStreamInfo.Clone())
            {
                PipeName = PipeName
            };
        }

        #endregion

        public string ToLongString()
        {
            // GetName returns null for a value with no named member; the concatenation below turns
            // null into empty text.
            string strInFormat = System.Enum.GetName(typeof(StreamFormat), inStreamFormat)!;
            string strOutFormat = System.Enum.GetName(typeof(StreamFormat), outStreamFormat)!;
            // The leading spaces line up the colons across the three lines, for example "Samples
            // per sec: 44100 -> 48000" over "       Channels: 2 -> 1"; bitrates are not printed.
            string line1 = "   Audio format: " + strInFormat + " -> " + strOutFormat + "\n";
            string line2 = string.Format("Samples per sec: {0} -> {1}\n", inSamplesPerSec, outSamplesPerSec);
            string line3 = string.Format("       Channels: {0} -> {1}", inChannels, outChannels);
            return line1 + line2 + line3;
        }
    }
}
