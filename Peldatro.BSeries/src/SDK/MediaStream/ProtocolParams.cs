/*
 * Holds an audio or video stream format as read from frame headers. The abstract base lets both
 * kinds pass through one return type. Each subclass prints its values, for example
 * AudioStreamParams(Format=..., Samplerate=8000).
 */
using Peldatro.AudioVideoFormats;
using System.Text;


namespace Peldatro.BSeries.SDK.MediaStream
{
    abstract class AbstractStreamParams 
    {
        /// <summary>
        /// Protected, so only subclasses can be instantiated.
        /// </summary>
        protected AbstractStreamParams()
        {

        }
    }

    class AudioStreamParams : AbstractStreamParams
    {
        internal StreamFormat Format { get; set; }
        internal int Samplerate { get; set; }

        public override string ToString()
        {
            StringBuilder bld = new StringBuilder();
            bld.AppendFormat("{0}(", GetType().Name);
            bld.AppendFormat("{0}={1}", nameof(Format), Format);
            bld.AppendFormat(", {0}={1}", nameof(Samplerate), Samplerate);
            bld.Append(")");
            return bld.ToString();
        }
    }

    class VideoStreamParams : AbstractStreamParams
    {
        internal StreamFormat Format { get; set; }
        /// <summary>
        /// Printed through VideoResolution's own ToString.
        /// </summary>
        internal VideoResolution Resolution { get; set; }

        public override string ToString()
        {
            StringBuilder bld = new StringBuilder();
            bld.AppendFormat("{0}(", GetType().Name);
            bld.AppendFormat("{0}={1}", nameof(Format), Format);
            bld.AppendFormat(", {0}={1}", nameof(Resolution), Resolution);
            bld.Append(")");
            return bld.ToString();
        }
    }
}
