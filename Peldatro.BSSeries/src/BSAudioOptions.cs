/*
 * Adds string views of the audio codec and input source on top of the shared audio options,
 * mapping display names such as "G.711A" to and from the StreamFormat and AudioSource values that
 * the base type stores. The string properties read and write those stored values directly, so both
 * views stay in step. Clone goes through a protected copy constructor that copies the two members
 * declared here on top of the base copy.
 */
using System;
using VideoSource;

namespace Peldatro.BSSeries
{
    public class BSAudioOptions : AudioOptions, ICloneable
    {
        /// <summary>
        /// Declared with new, so code holding an AudioOptions reference still reaches the base
        /// property, not this mapping.
        /// </summary>
        public new string AudioFormatStr
        {
            get
            {
                if (this.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMU8k16)
                {
                    return Peldatro.AudioVideoFormats.StreamFormat.PCMU8k16.ToString();
                }
                else if (this.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.G726)
                {
                    return "G.726";
                }
                else if (this.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMA)
                {
                    return "G.711A";
                }
                else if (this.AudioFormat == Peldatro.AudioVideoFormats.StreamFormat.PCMU)
                {
                    return "G.711U";
                }
                else
                {
                    return this.AudioFormat.ToString();
                }
            }
            // Reverses the getter for the four named codecs; any other string leaves AudioFormat
            // unchanged rather than throwing.
            set
            {
                if (value == Peldatro.AudioVideoFormats.StreamFormat.PCMU8k16.ToString())
                {
                    this.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMU8k16;
                }
                else if (value == "G.726")
                {
                    this.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.G726;
                }
                else if (value == "G.711A")
                {
                    this.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMA;
                }
                else if (value == "G.711U")
                {
                    this.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMU;
                }
            }
        }
        public uint AudioBitrate { get; set; }
        public string AudioMode { get; set; }
        public string SourseStr
        {
            get { return this.Source.GetName(); }
            // Takes the first AudioSource whose GetName text equals value exactly; when none
            // matches, Source falls back to AudioSource.Unknown.
            set
            {
                foreach (AudioSource name in Enum.GetValues(typeof(AudioSource)))
                {
                    if (name.GetName() == value)
                    {
                        this.Source = name;
                        return;
                    }
                }
                this.Source = AudioSource.Unknown;
            }
        }
        public new string[] AvailableSourses
        {
            get { return new string[] { AudioSource.Microphone.GetName(), AudioSource.LineIn.GetName() }; }
        }
        public new string[] AvailableFormats
        {
            get { return new string[] { "G.711A", "G.711U", "G.726", "AAC" }; }
        }
        /// <summary>
        /// The base copy constructor handles inherited state, and only the two members declared
        /// here are copied in the body, so a member added to this class must be copied here too for
        /// Clone to keep it.
        /// </summary>
        protected BSAudioOptions(BSAudioOptions clone) : base(clone)
        {
            this.AudioBitrate = clone.AudioBitrate;
            this.AudioMode = clone.AudioMode;
        }

        public BSAudioOptions()
        {
        }

        public override object Clone()
        {
            return new BSAudioOptions(this);
        }
    }
}
