/*
 * Holds a camera's video, audio and image settings, most of them as four-slot lists indexed by the
 * active profile. Each plain accessor, such as RateControl or Quant_H264, reads or writes its list
 * at ProfileIndex. Setting ProfileIndex therefore switches all those accessors at once, and it
 * pushes that profile's key, format and resolution into the shared StreamInfo. Connection, port,
 * audio format and transport properties forward to StreamInfo, and the picture properties forward
 * to ImageOptions, so those two objects are the real storage for them. IsEmpty checks whether
 * every list still holds the constructor's blank values, and Clone builds a fresh instance and
 * fills it through CopyTo.
 */
namespace Peldatro.NSeries
{
    using global::Peldatro.AudioVideoFormats;
    using global::Peldatro.CameraStream;
    using global::VideoSource;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    

    [Serializable]
    public class NSeriesVideoOptions : IAMVideoOptions, ICloneable
    
    {
        /// <summary>
        /// These are the bounds for AudioInputGain (-3 to 6) and, below, AudioOutputGain (-18 to
        /// 6). The gain properties are plain auto-properties, so nothing in this class clamps
        /// values to these limits.
        /// </summary>
        public const int AUDIO_INPUT_GAIN_MIN_VALUE = (-3);
        
        public const int AUDIO_INPUT_GAIN_MAX_VALUE = 6;
        
        public const int AUDIO_OUTPUT_GAIN_MIN_VALUE = (-18);
        
        public const int AUDIO_OUTPUT_GAIN_MAX_VALUE = 6;
        
        /// <summary>
        /// This reads and writes StreamInfo.ConString directly, so it throws NullReferenceException
        /// if StreamInfo has been set to null. The same holds for Port, RtspPort, AudioFormat and
        /// TransportProtocolType.
        /// </summary>
        public ConString ConString
        {
            get
            {
                return StreamInfo.ConString;
            }
            set
            {
                StreamInfo.ConString = value;
            }
        }
        
        /// <summary>
        /// Backing field for ProfileIndex. CopyTo assigns it directly so that the setter's
        /// StreamInfo updates are skipped.
        /// </summary>
        private int profileIndex;
        public int ProfileIndex
        {
            get
            {
                return this.profileIndex;
            }
            set
            {
                // The index is stored before anything else, so it keeps the new value even when
                // the sync below fails. With the constructor's four-entry lists only 0 to 3 work
                // with the indexed accessors; any other value makes them throw
                // ArgumentOutOfRangeException.
                this.profileIndex = value;
                
                // Copies the chosen profile into StreamInfo: its number becomes the ConString
                // profile key (index 2 gives "2"), followed by its format and its resolution. Any
                // exception here, such as a null ConString or an out-of-range index, is swallowed,
                // which can leave StreamInfo with the new key but the old format and resolution.
                try
                {
                    this.StreamInfo.ConString.ProfileKey = this.profileIndex.ToString();
                    this.StreamInfo.VideoFormat = this.VideoFormat_Profiles[this.profileIndex]; 
                    this.StreamInfo.Resolution = this.Resolution_Profiles[this.profileIndex];
                }
                catch
                {
                    
                }
            }
        }
        
        /// <summary>
        /// Display names for the four profiles. Within this class, only CopyTo touches them.
        /// </summary>
        public List<string> ProfileNames { get; set; } 
        
        /// <summary>
        /// Stream format per profile. VideoFormat reads the entry at ProfileIndex, and that entry
        /// decides which per-codec frame rate FrameRate uses.
        /// </summary>
        public List<StreamFormat> VideoFormat_Profiles { get; set; }
        
        public StreamFormat VideoFormat
        {
            get
            {
                return this.VideoFormat_Profiles[this.ProfileIndex];
            }
            set
            {
                // Writes both the profile slot and StreamInfo, so the running stream's format
                // follows the edit without ProfileIndex having to be set again.
                this.VideoFormat_Profiles[this.ProfileIndex] = value;
                
                this.StreamInfo.VideoFormat = value;
            }
        }
        
        public StreamFormat AudioFormat 
        {
            get
            {
                return StreamInfo.AudioFormat;
            }
            set
            {
                StreamInfo.AudioFormat = value;
            }
        }
        
        /// <summary>
        /// The audio settings are single values shared by all profiles, so changing ProfileIndex
        /// leaves them untouched.
        /// </summary>
        public int AudioInputGain { get; set; }
        
        public int AudioOutputGain { get; set; }
        
        public string AudioBitrate { get; set; }
        
        public bool AudioFullDuplex { get; set; }
        
        public bool AudioOn { get; set; }
        
        public int Port
        {
            get
            {
                return StreamInfo.Port;
            }
            set
            {
                StreamInfo.Port = value;
            }
        }
        
        public int RtspPort
        {
            get
            {
                return StreamInfo.RtspPort;
            }
            set
            {
                StreamInfo.RtspPort = value;
            }
        }
        
        public uint? MaxFPS { get; set; }
        
        /// <summary>
        /// Width and, below, Height read the profile's resolution object and write both it and
        /// StreamInfo.Resolution. The in-place member write requires VideoResolution to be a
        /// reference type, because a struct returned from a List indexer could not be modified.
        /// </summary>
        public int ResolutionWidth
        {
            get
            {
                return this.Resolution_Profiles[this.ProfileIndex].Width; 
            }
            set
            {
                this.Resolution_Profiles[this.ProfileIndex].Width = value;
                
                this.StreamInfo.Resolution.Width = value;
            }
        }
        
        public int ResolutionHeight
        {
            get
            {
                return this.Resolution_Profiles[this.ProfileIndex].Height; 
            }
            set
            {
                this.Resolution_Profiles[this.ProfileIndex].Height = value;
                
                this.StreamInfo.Resolution.Height = value;
            }
        }
        
        /// <summary>
        /// Holds one resolution object per profile. IsEmpty asks each of them whether it is empty,
        /// and ProfileIndex hands the selected one to StreamInfo.
        /// </summary>
        public List<VideoResolution> Resolution_Profiles { get; set; }
        
        public string ResolutionRepresentation
        {
            get
            {
                return this.Resolution_Profiles[this.ProfileIndex].Representation;
            }
            set
            {
                // Like width and height, the representation is written both to the profile entry
                // and to the active StreamInfo.Resolution.
                this.Resolution_Profiles[this.ProfileIndex].Representation = value;
                
                this.StreamInfo.Resolution.Representation = value;
            }
        }
        
        /// <summary>
        /// Per-codec representation strings, one per profile. Unlike ResolutionRepresentation,
        /// these setters touch only their own list and never StreamInfo.
        /// </summary>
        public List<string> ResolutionRepresentation_H264_Profiles { get; set; }
        
        public string ResolutionRepresentation_H264
        {
            get
            {
                return this.ResolutionRepresentation_H264_Profiles[this.ProfileIndex]; 
            }
            set
            {
                this.ResolutionRepresentation_H264_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> ResolutionRepresentation_MPEG4_Profiles { get; set; }
        
        public string ResolutionRepresentation_MPEG4
        {
            get
            {
                return this.ResolutionRepresentation_MPEG4_Profiles[this.ProfileIndex]; 
            }
            set
            {
                this.ResolutionRepresentation_MPEG4_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> ResolutionRepresentation_MJPEG_Profiles { get; set; }
        
        public string ResolutionRepresentation_MJPEG
        {
            get
            {
                return this.ResolutionRepresentation_MJPEG_Profiles[this.ProfileIndex]; 
            }
            set
            {
                this.ResolutionRepresentation_MJPEG_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> ResolutionRepresentation_G3PP_Profiles { get; set; }
        
        public string ResolutionRepresentation_G3PP
        {
            get
            {
                return ResolutionRepresentation_G3PP_Profiles[this.ProfileIndex]; 
            }
            set
            {
                this.ResolutionRepresentation_G3PP_Profiles[this.ProfileIndex] = value;
            }
        }
        
        /// <summary>
        /// Each PossibleResolution list holds one string per profile and is read and written at
        /// ProfileIndex. Nothing in this class parses the strings.
        /// </summary>
        public List<string> PossibleResolution_Profiles { get; set; }
        
        public string PossibleResolution
        {
            get
            {
                return this.PossibleResolution_Profiles[this.ProfileIndex];
            }
            set
            {
                this.PossibleResolution_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> PossibleResolution_MJPEG_Profiles { get; set; }
        
        public string PossibleResolution_MJPEG
        {
            get
            {
                return this.PossibleResolution_MJPEG_Profiles[this.ProfileIndex];
            }
            set
            {
                this.PossibleResolution_MJPEG_Profiles[this.ProfileIndex] = value;
            }
        }

        public List<string> PossibleResolution_MPEG4_Profiles { get; set; } 
        
        public string PossibleResolution_MPEG4
        {
            get
            {
                return this.PossibleResolution_MPEG4_Profiles[this.ProfileIndex];
            }
            set
            {
                this.PossibleResolution_MPEG4_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> PossibleResolution_H264_Profiles { get; set; } 
        
        public string PossibleResolution_H264
        {
            get
            {
                return this.PossibleResolution_H264_Profiles[this.ProfileIndex];
            }
            set
            {
                this.PossibleResolution_H264_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> PossibleResolution_G3PP_Profiles { get; set; } 
        
        public string PossibleResolution_G3PP
        {
            get
            {
                return this.PossibleResolution_G3PP_Profiles[this.ProfileIndex];
            }
            set
            {
                this.PossibleResolution_G3PP_Profiles[this.ProfileIndex] = value;
            }
        }
        
        /// <summary>
        /// The Possible FPS and bitrate strings are one value per codec, not per profile, and they
        /// start empty rather than null. Switching ProfileIndex does not change them.
        /// </summary>
        public string PossibleFPS_MJPEG { get; set; } = ""; 
        
        public string PossibleFPS_MPEG4 { get; set; } = "";
        
        public string PossibleFPS_H264 { get; set; } = ""; 
        
        public string PossibleFPS_G3PP { get; set; } = "";
        
        public string PossibleBitrate_string_MJPEG { get; set; } = "";
        
        public string PossibleBitrate_string_MPEG4 { get; set; } = "";
        
        public string PossibleBitrate_string_H264 { get; set; } = "";
        
        public string PossibleBitrate_string_G3PP { get; set; } = "";
        
        /// <summary>
        /// RateControl lists follow the same four-slot pattern: each accessor below indexes its own
        /// list at ProfileIndex.
        /// </summary>
        public List<string> RateControl_Profiles { get; set; }
        
        public string RateControl
        {
            get
            {
                return this.RateControl_Profiles[this.ProfileIndex];
            }
            set
            {
                this.RateControl_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> RateControl_H264_Profiles { get; set; }
        
        public string RateControl_H264
        {
            get
            {
                return this.RateControl_H264_Profiles[this.ProfileIndex];
            }
            set
            {
                this.RateControl_H264_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> RateControl_MPEG4_Profiles { get; set; }
        
        public string RateControl_MPEG4
        {
            get
            {
                return this.RateControl_MPEG4_Profiles[this.ProfileIndex];
            }
            set
            {
                this.RateControl_MPEG4_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> RateControl_MJPEG_Profiles { get; set; }
        
        public string RateControl_MJPEG
        {
            get
            {
                return this.RateControl_MJPEG_Profiles[this.ProfileIndex];
            }
            set
            {
                this.RateControl_MJPEG_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> RateControl_G3PP_Profiles { get; set; }
        
        public string RateControl_G3PP
        {
            get
            {
                return this.RateControl_G3PP_Profiles[this.ProfileIndex];
            }
            set
            {
                this.RateControl_G3PP_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public float FrameRate
        {
            get
            {
                // Chooses the per-codec frame rate from the active profile's VideoFormat. For
                // example, if profile 1 is set to MJPEG, this reads FrameRate_MJPEG_Profiles[1].
                // Any format other than these four returns 0.
                if (VideoFormat == StreamFormat.H264) 
                {
                    return this.FrameRate_H264;
                }
                if (VideoFormat == StreamFormat.MPEG4) 
                {
                    return this.FrameRate_MPEG4;
                }
                if (VideoFormat == StreamFormat.MJPEG) 
                {
                    return this.FrameRate_MJPEG;
                }
                if (VideoFormat == StreamFormat.G3PP)  
                {
                    return this.FrameRate_G3PP;
                }
                return 0;
            }
            set
            {
                // The setter follows the same choice and drops the value for any other format.
                // Each check reads VideoFormat, which this setter never changes, so at most one
                // branch runs.
                if (VideoFormat == StreamFormat.H264) 
                {
                    this.FrameRate_H264 = value;
                }
                if (VideoFormat == StreamFormat.MPEG4) 
                {
                    this.FrameRate_MPEG4 = value;
                }
                if (VideoFormat == StreamFormat.MJPEG) 
                {
                    this.FrameRate_MJPEG = value;
                }
                if (VideoFormat == StreamFormat.G3PP)  
                {
                    this.FrameRate_G3PP = value;
                }   
            }
        }
        
        /// <summary>
        /// Frame rates are kept per codec and per profile, so one profile can hold different rates
        /// for H264, MPEG4, MJPEG and G3PP; FrameRate picks one of them.
        /// </summary>
        public List<float> FrameRate_H264_Profiles { get; set; }
        
        public float FrameRate_H264
        {
            get
            {
                return this.FrameRate_H264_Profiles[this.ProfileIndex];
            }
            set
            {
                this.FrameRate_H264_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<float> FrameRate_MPEG4_Profiles { get; set; }
        
        public float FrameRate_MPEG4
        {
            get
            {
                return this.FrameRate_MPEG4_Profiles[this.ProfileIndex];
            }
            set
            {
                this.FrameRate_MPEG4_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<float> FrameRate_MJPEG_Profiles { get; set; }
        
        public float FrameRate_MJPEG
        {
            get
            {
                return this.FrameRate_MJPEG_Profiles[this.ProfileIndex];
            }
            set
            {
                this.FrameRate_MJPEG_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<float> FrameRate_G3PP_Profiles { get; set; }
        
        public float FrameRate_G3PP
        {
            get
            {
                return this.FrameRate_G3PP_Profiles[this.ProfileIndex];
            }
            set
            {
                this.FrameRate_G3PP_Profiles[this.ProfileIndex] = value;
            }
        }
        
        /// <summary>
        /// The numeric bitrate is one shared value. The per-profile bitrate strings below are
        /// stored separately and are not derived from it.
        /// </summary>
        public uint Bitrate { get; set; }
        
        /// <summary>
        /// Bitrate strings per codec and per profile. The accessors pass them through unchanged.
        /// </summary>
        public List<string> Bitrate_string_H264_Profiles { get; set; }
        
        public string Bitrate_string_H264
        {
            get
            {
                return this.Bitrate_string_H264_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Bitrate_string_H264_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> Bitrate_string_MPEG4_Profiles { get; set; }
        
        public string Bitrate_string_MPEG4
        {
            get
            {
                return this.Bitrate_string_MPEG4_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Bitrate_string_MPEG4_Profiles[this.ProfileIndex] = value;
            }
        }

        public List<string> Bitrate_string_MJPEG_Profiles { get; set; } 
        
        public string Bitrate_string_MJPEG
        {
            get
            {
                return this.Bitrate_string_MJPEG_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Bitrate_string_MJPEG_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<string> Bitrate_string_G3PP_Profiles { get; set; } 
        
        public string Bitrate_string_G3PP
        {
            get
            {
                return this.Bitrate_string_G3PP_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Bitrate_string_G3PP_Profiles[this.ProfileIndex] = value;
            }
        }
        
        /// <summary>
        /// Turns a size string with a k or m suffix into an int using multiples of 1024. "512k"
        /// gives 512 × 1024 = 524288, and "2M" gives 2 × 1048576 = 2097152. The check is
        /// case-insensitive, and a string with neither letter, such as "500", returns 0.
        /// </summary>
        private int ConvertStKM2Int32(string stKM)
        {
            int result = 0;
            // IndexOf > 0 means a letter at position 0 does not count, so "m5" returns 0. Every
            // 'm' is stripped before parsing, and Convert.ToDecimal uses the current culture, so a
            // non-numeric remainder throws FormatException.
            if (stKM.ToLower().IndexOf("m") > 0)
            {
                // The decimal-to-int cast truncates fractions ("0.3k" gives 307) and throws
                // OverflowException above int.MaxValue; for example, "3000m" would be 3145728000.
                result = (int)(System.Convert.ToDecimal(stKM.ToLower().Replace("m", "")) * 1024M * 1024M);
            }
            else if (stKM.ToLower().IndexOf("k") > 0)
            {
                result = (int)(System.Convert.ToDecimal(stKM.ToLower().Replace("k", "")) * 1024M);
            }
            return result;
        }
        
        public bool IsEmpty
        {
            get
            {
                // True only when each list matches the constructor's fill exactly (four blanks or
                // four zeros) and every resolution entry reports IsEmpty. A list of another length
                // fails SequenceEqual and makes this false, while a null list throws instead of
                // counting as empty. VideoFormat_Profiles, ProfileNames and the single-valued
                // settings are not checked.
                return this.PossibleResolution_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.PossibleResolution_MJPEG_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.PossibleResolution_MPEG4_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.PossibleResolution_H264_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.PossibleResolution_G3PP_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.RateControl_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.RateControl_H264_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.RateControl_MPEG4_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.RateControl_MJPEG_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.RateControl_G3PP_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.FrameRate_H264_Profiles.SequenceEqual(new List<float> { 0, 0, 0, 0 }) &&
                       this.FrameRate_MPEG4_Profiles.SequenceEqual(new List<float> { 0, 0, 0, 0 }) &&
                       this.FrameRate_MJPEG_Profiles.SequenceEqual(new List<float> { 0, 0, 0, 0 }) &&
                       this.FrameRate_G3PP_Profiles.SequenceEqual(new List<float> { 0, 0, 0, 0 }) &&
                       this.Bitrate_string_H264_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.Bitrate_string_MPEG4_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.Bitrate_string_MJPEG_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.Bitrate_string_G3PP_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.Quant_H264_Profiles.SequenceEqual(new List<int> { 0, 0, 0, 0 }) &&
                       this.Quant_MPEG4_Profiles.SequenceEqual(new List<int> { 0, 0, 0, 0 }) &&
                       this.Quant_MJPEG_Profiles.SequenceEqual(new List<int> { 0, 0, 0, 0 }) &&
                       this.Quant_G3PP_Profiles.SequenceEqual(new List<int> { 0, 0, 0, 0 }) &&
                       Resolution_Profiles.TrueForAll(new Predicate<VideoResolution>(rez => rez.IsEmpty)) &&              
                       this.ResolutionRepresentation_H264_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.ResolutionRepresentation_MPEG4_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.ResolutionRepresentation_MJPEG_Profiles.SequenceEqual(new List<string> { "", "", "", "" }) &&
                       this.ResolutionRepresentation_G3PP_Profiles.SequenceEqual(new List<string> { "", "", "", "" });
            }
        }
        
        /// <summary>
        /// Created with the instance, so the forwarding properties have a target from the start.
        /// </summary>
        public StreamInfo StreamInfo { get; set; } = new StreamInfo();

        /// <summary>
        /// Sizes every per-profile list to four slots of blanks, zeros or fresh VideoResolution
        /// objects. This fixes the usable ProfileIndex range at 0 to 3 and is exactly what IsEmpty
        /// tests for. profileIndex stays at 0, but the setter is not called, so StreamInfo is not
        /// filled from these lists until ProfileIndex is assigned.
        /// </summary>
        public NSeriesVideoOptions()
        {
            PossibleResolution_Profiles = new List<string> { "", "", "", "" };
            PossibleResolution_MJPEG_Profiles = new List<string> { "", "", "", "" };
            PossibleResolution_MPEG4_Profiles = new List<string> { "", "", "", "" };
            PossibleResolution_H264_Profiles = new List<string> { "", "", "", "" };
            PossibleResolution_G3PP_Profiles = new List<string> { "", "", "", "" };
            RateControl_Profiles = new List<string> { "", "", "", "" };
            RateControl_H264_Profiles = new List<string> { "", "", "", "" };
            RateControl_MPEG4_Profiles = new List<string> { "", "", "", "" };
            RateControl_MJPEG_Profiles = new List<string> { "", "", "", "" };
            RateControl_G3PP_Profiles = new List<string> { "", "", "", "" };
            FrameRate_H264_Profiles = new List<float> { 0, 0, 0, 0 };
            FrameRate_MPEG4_Profiles = new List<float> { 0, 0, 0, 0 };
            FrameRate_MJPEG_Profiles = new List<float> { 0, 0, 0, 0 };
            FrameRate_G3PP_Profiles = new List<float> { 0, 0, 0, 0 };
            Bitrate_string_H264_Profiles = new List<string> { "", "", "", "" };
            Bitrate_string_MPEG4_Profiles = new List<string> { "", "", "", "" };
            Bitrate_string_MJPEG_Profiles = new List<string> { "", "", "", "" };
            Bitrate_string_G3PP_Profiles = new List<string> { "", "", "", "" };
            Quant_H264_Profiles = new List<int> { 0, 0, 0, 0 };
            Quant_MPEG4_Profiles = new List<int> { 0, 0, 0, 0 };
            Quant_MJPEG_Profiles = new List<int> { 0, 0, 0, 0 };
            Quant_G3PP_Profiles = new List<int> { 0, 0, 0, 0 };
            Resolution_Profiles = new List<VideoResolution> { new VideoResolution(), new VideoResolution(), new VideoResolution(), new VideoResolution() };
            ResolutionRepresentation_H264_Profiles = new List<string> { "", "", "", "" };
            ResolutionRepresentation_MPEG4_Profiles = new List<string> { "", "", "", "" };
            ResolutionRepresentation_MJPEG_Profiles = new List<string> { "", "", "", "" };
            ResolutionRepresentation_G3PP_Profiles = new List<string> { "", "", "", "" };
            VideoFormat_Profiles = new List<StreamFormat> { default(StreamFormat), default(StreamFormat), default(StreamFormat), default(StreamFormat) };
            ProfileNames = new List<string> { "Profile 1", "Profile 2", "Profile 3", "Profile 4" };
        }

        /// <summary>
        /// Key intervals and their Possible strings are single values rather than per-profile
        /// lists, as are the ViewAuth flags, compression, quality and bitflow type below.
        /// </summary>
        public uint KeyInterval { get; set; }
        
        public uint KeyInterval_H264  { get; set; }
        
        public uint KeyInterval_MPEG4 { get; set; }
        
        public uint KeyInterval_G3PP { get; set; }
        
        public string PossibleKeyInterval_H264 { get; set; }
        
        public string PossibleKeyInterval_MPEG4 { get; set; }
        
        public string PossibleKeyInterval_G3PP { get; set; }
        
        /// <summary>
        /// Quantizer values per codec and per profile. The matching Possible strings below are
        /// shared across profiles.
        /// </summary>
        public List<int> Quant_H264_Profiles { get; set; }
        
        public int Quant_H264
        {
            get
            {
                return this.Quant_H264_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Quant_H264_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<int> Quant_MPEG4_Profiles { get; set; }
        
        public int Quant_MPEG4
        {
            get
            {
                return this.Quant_MPEG4_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Quant_MPEG4_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<int> Quant_MJPEG_Profiles { get; set; }
        
        public int Quant_MJPEG
        {
            get
            {
                return this.Quant_MJPEG_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Quant_MJPEG_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public List<int> Quant_G3PP_Profiles { get; set; }
        
        public int Quant_G3PP
        {
            get
            {
                return this.Quant_G3PP_Profiles[this.ProfileIndex];
            }
            set
            {
                this.Quant_G3PP_Profiles[this.ProfileIndex] = value;
            }
        }
        
        public string PossibleQuant_H264 { get; set; } = "";
        
        public string PossibleQuant_MPEG4 { get; set; } = "";

        public string PossibleQuant_MJPEG { get; set; } = "";

        public string PossibleQuant_G3PP { get; set; } = "";
        
        public bool? ViewAuth_H264 { get; set; }
        
        public bool? ViewAuth_MPEG4 { get; set; }
        
        public bool? ViewAuth_MJPEG { get; set; }
        
        public bool? ViewAuth_G3PP { get; set; }
        
        public uint CompressionLevel { get; set; }
        
        public uint MinCompression { get; set; }
        
        public uint MaxCompression { get; set; }
        
        public byte Quality { get; set; }
        
        public byte BitflowType { get; set; }
        
        /// <summary>
        /// Brightness, Hue, Saturation, Contrast and Sharpness have no storage here and forward to
        /// ImageOptions, so replacing ImageOptions replaces all five at once.
        /// </summary>
        public byte Brightness
        {
            get
            {
                return ImageOptions.Brightness;
            }
            set
            {
                ImageOptions.Brightness = value;
            }
        }
        
        public byte Hue
        {
            get
            {
                return ImageOptions.Hue;
            }
            set
            {
                ImageOptions.Hue = value;
            }
        }
        
        public byte Saturation
        {
            get
            {
                return ImageOptions.Saturation;
            }
            set
            {
                ImageOptions.Saturation = value;
            }
        }
        
        public byte Contrast
        {
            get
            {
                return ImageOptions.Contrast;
            }
            set
            {
                ImageOptions.Contrast = value;
            }
        }
        
        public byte Sharpness
        {
            get
            {
                return ImageOptions.Sharpness;
            }
            set
            {
                ImageOptions.Sharpness = value;
            }
        }
        
        /// <summary>
        /// Created with the instance. The five picture properties above throw
        /// NullReferenceException if it is set to null.
        /// </summary>
        public NSeriesImageOptions ImageOptions { get; set; } = new NSeriesImageOptions();
        
        /// <summary>
        /// Starts at -1, which matches none of the codes in LedIrLightingTypes.
        /// </summary>
        public int LedIrLightingType { get; set; } = -1;
        
        public bool? LedIndicator { get; set; }
        
        public string WhiteBalance { get; set; } = "";
        
        /// <summary>
        /// Maps the names auto, on, off and schedule to codes 0 to 3. It is a static field, so one
        /// dictionary is shared by every instance and is not part of the instance fields that
        /// [Serializable] covers.
        /// </summary>
        public static Dictionary<string, int> LedIrLightingTypes = new Dictionary<string, int>
                                                                   {
                                                                       { "auto", 0 },
                                                                       { "on", 1 },
                                                                       { "off", 2 },
                                                                       { "schedule", 3 }
                                                                   };
        /// <summary>
        /// Lighting starts at 255, while Lighting_string, NightMode, Flip and Mirror start as empty
        /// strings. All are single values that CopyTo transfers as is.
        /// </summary>
        public byte Lighting { get; set; } = 255;
        
        public string Lighting_string { get; set; } = "";
        
        public string NightMode { get; set; } = "";
        
        public string Flip { get; set; } = "";
        
        public string Mirror { get; set; } = "";

        public byte Protocol { get; set; }
        
        public byte YTAddr { get; set; }
        
        /// <summary>
        /// RtspEnabled, MPEGPort, MJPEGPort and ViewAuth are stored on this object, whereas Port
        /// and RtspPort live in StreamInfo.
        /// </summary>
        public bool RtspEnabled { get; set; }
        
        public ushort MPEGPort { get; set; }
        
        public ushort MJPEGPort { get; set; }
        
        public bool ViewAuth { get; set; }
        
        /// <summary>
        /// TransportProtocolType lives in StreamInfo. DefaultTransportProtocolType below is a fixed
        /// TCP value and does not read it.
        /// </summary>
        public NET_PROTOCOL_TYPE TransportProtocolType
        {
            get
            {
                return StreamInfo.TransportProtocolType;
            }
            set
            {
                StreamInfo.TransportProtocolType = value;
            }
        }
        
        public NET_PROTOCOL_TYPE DefaultTransportProtocolType { get { return NET_PROTOCOL_TYPE.TCP; } }
        
        public bool BLC { get; set; }

        public object Clone()
        {
            // The new instance's constructor already supplies four-slot lists, so any source list
            // that is null leaves the clone with those blank defaults.
            NSeriesVideoOptions storage = new NSeriesVideoOptions();
            CopyTo(ref storage);
            return storage;
        }

        /// <summary>
        /// Writes this instance's settings into an existing object. The ref parameter is never
        /// reassigned, and a null target returns without doing anything. The lists are
        /// null-checked, but ImageOptions and StreamInfo are cloned without checks, so either one
        /// being null throws NullReferenceException.
        /// </summary>
        public void CopyTo(ref NSeriesVideoOptions storage)
        {
            if (storage is null) return;

            storage.BitflowType = BitflowType;
            storage.Brightness = Brightness;
            storage.CompressionLevel = CompressionLevel;
            storage.Contrast = Contrast;
            storage.Hue = Hue;
            // This clone replaces the target ImageOptions that the Brightness, Contrast and Hue
            // assignments above wrote into, so its values are what remain. Saturation and
            // Sharpness arrive only through it.
            storage.ImageOptions = (NSeriesImageOptions)ImageOptions.Clone();
            storage.KeyInterval = KeyInterval;
            storage.KeyInterval_H264 = KeyInterval_H264;
            storage.KeyInterval_MPEG4 = KeyInterval_MPEG4;
            storage.KeyInterval_G3PP = KeyInterval_G3PP;
            storage.PossibleKeyInterval_H264 = PossibleKeyInterval_H264;
            storage.PossibleKeyInterval_MPEG4 = PossibleKeyInterval_MPEG4;
            storage.PossibleKeyInterval_G3PP = PossibleKeyInterval_G3PP;
            storage.Bitrate = Bitrate;
            // Each list is copied only when it is non-null; otherwise the target keeps its own.
            // String and resolution lists go through DeepClone, while the float, int and format
            // lists are rebuilt with new List(ToArray()), so the two instances do not share those
            // list objects.
            if (Bitrate_string_H264_Profiles != null) storage.Bitrate_string_H264_Profiles = Bitrate_string_H264_Profiles.DeepClone();
            if (Bitrate_string_MPEG4_Profiles != null) storage.Bitrate_string_MPEG4_Profiles = Bitrate_string_MPEG4_Profiles.DeepClone();
            if (Bitrate_string_MJPEG_Profiles != null) storage.Bitrate_string_MJPEG_Profiles = Bitrate_string_MJPEG_Profiles.DeepClone();
            if (Bitrate_string_G3PP_Profiles != null) storage.Bitrate_string_G3PP_Profiles = Bitrate_string_G3PP_Profiles.DeepClone();
            if (FrameRate_H264_Profiles != null) storage.FrameRate_H264_Profiles = new List<float>(FrameRate_H264_Profiles.ToArray());
            if (FrameRate_MPEG4_Profiles != null) storage.FrameRate_MPEG4_Profiles = new List<float>(FrameRate_MPEG4_Profiles.ToArray());
            if (FrameRate_MJPEG_Profiles != null) storage.FrameRate_MJPEG_Profiles = new List<float>(FrameRate_MJPEG_Profiles.ToArray());
            if (FrameRate_G3PP_Profiles != null) storage.FrameRate_G3PP_Profiles = new List<float>(FrameRate_G3PP_Profiles.ToArray());
            // This resolves through the target's own VideoFormat and ProfileIndex as they stand
            // now, before VideoFormat_Profiles and profileIndex are copied at the end. It
            // therefore writes into the target's frame-rate list at that index, which in Clone is
            // slot 0.
            storage.FrameRate = FrameRate;
            if (PossibleResolution_Profiles != null) storage.PossibleResolution_Profiles = PossibleResolution_Profiles.DeepClone();
            if (PossibleResolution_MJPEG_Profiles != null) storage.PossibleResolution_MJPEG_Profiles = PossibleResolution_MJPEG_Profiles.DeepClone();
            if (PossibleResolution_MPEG4_Profiles != null) storage.PossibleResolution_MPEG4_Profiles = PossibleResolution_MPEG4_Profiles.DeepClone();
            if (PossibleResolution_H264_Profiles != null) storage.PossibleResolution_H264_Profiles = PossibleResolution_H264_Profiles.DeepClone();
            if (PossibleResolution_G3PP_Profiles != null) storage.PossibleResolution_G3PP_Profiles = PossibleResolution_G3PP_Profiles.DeepClone();
            storage.Protocol = Protocol;
            storage.Quality = Quality;
            if (RateControl_Profiles != null) storage.RateControl_Profiles = RateControl_Profiles.DeepClone();
            if (RateControl_H264_Profiles != null) storage.RateControl_H264_Profiles = RateControl_H264_Profiles.DeepClone();
            if (RateControl_MPEG4_Profiles != null) storage.RateControl_MPEG4_Profiles = RateControl_MPEG4_Profiles.DeepClone();
            if (RateControl_MJPEG_Profiles != null) storage.RateControl_MJPEG_Profiles = RateControl_MJPEG_Profiles.DeepClone();
            if (RateControl_G3PP_Profiles != null) storage.RateControl_G3PP_Profiles = RateControl_G3PP_Profiles.DeepClone();
            if (Resolution_Profiles != null) storage.Resolution_Profiles = Resolution_Profiles.DeepClone();
            if (ResolutionRepresentation_H264_Profiles != null) storage.ResolutionRepresentation_H264_Profiles = ResolutionRepresentation_H264_Profiles.DeepClone();
            if (ResolutionRepresentation_MPEG4_Profiles != null) storage.ResolutionRepresentation_MPEG4_Profiles = ResolutionRepresentation_MPEG4_Profiles.DeepClone();
            if (ResolutionRepresentation_MJPEG_Profiles != null) storage.ResolutionRepresentation_MJPEG_Profiles = ResolutionRepresentation_MJPEG_Profiles.DeepClone();
            if (ResolutionRepresentation_G3PP_Profiles != null) storage.ResolutionRepresentation_G3PP_Profiles = ResolutionRepresentation_G3PP_Profiles.DeepClone();
            // Goes through the setter, so it writes the target's VideoFormat_Profiles at the
            // target's current index and the target's StreamInfo. Both of these are replaced
            // further down.
            storage.VideoFormat = VideoFormat;
            storage.YTAddr = YTAddr;
            storage.Flip = Flip;
            storage.Mirror = Mirror;
            storage.NightMode = NightMode;
            storage.WhiteBalance = WhiteBalance;
            storage.MinCompression = MinCompression;
            storage.MaxCompression = MaxCompression;
            storage.RtspEnabled = RtspEnabled;
            storage.Lighting = Lighting;
            storage.Lighting_string = Lighting_string;
            storage.PossibleFPS_H264 = PossibleFPS_H264;
            storage.PossibleFPS_MPEG4 = PossibleFPS_MPEG4;
            storage.PossibleFPS_MJPEG = PossibleFPS_MJPEG;
            storage.PossibleFPS_G3PP = PossibleFPS_G3PP;
            storage.PossibleBitrate_string_H264 = PossibleBitrate_string_H264;
            storage.PossibleBitrate_string_MPEG4 = PossibleBitrate_string_MPEG4;
            storage.PossibleBitrate_string_MJPEG = PossibleBitrate_string_MJPEG;
            storage.PossibleBitrate_string_G3PP = PossibleBitrate_string_G3PP;   
            // Quantizer lists are value lists, so copying the elements into a new list is enough
            // to keep the two instances independent.
            if (Quant_MJPEG_Profiles != null) storage.Quant_MJPEG_Profiles = new List<int>(Quant_MJPEG_Profiles.ToArray());
            if (Quant_MPEG4_Profiles != null) storage.Quant_MPEG4_Profiles = new List<int>(Quant_MPEG4_Profiles.ToArray());
            if (Quant_H264_Profiles != null) storage.Quant_H264_Profiles = new List<int>(Quant_H264_Profiles.ToArray());
            if (Quant_G3PP_Profiles != null) storage.Quant_G3PP_Profiles = new List<int>(Quant_G3PP_Profiles.ToArray());
            storage.PossibleQuant_MJPEG = PossibleQuant_MJPEG;
            storage.PossibleQuant_MPEG4 = PossibleQuant_MPEG4;
            storage.PossibleQuant_H264 = PossibleQuant_H264;      
            storage.PossibleQuant_G3PP = PossibleQuant_G3PP;
            storage.BLC = BLC;
            storage.MPEGPort = MPEGPort;
            storage.MJPEGPort = MJPEGPort;
            storage.ViewAuth = ViewAuth;
            storage.ViewAuth_G3PP = ViewAuth_G3PP;
            storage.ViewAuth_H264 = ViewAuth_H264;
            storage.ViewAuth_MJPEG = ViewAuth_MJPEG;
            storage.ViewAuth_MPEG4 = ViewAuth_MPEG4;
            storage.AudioBitrate = AudioBitrate;
            storage.AudioFullDuplex = AudioFullDuplex;
            storage.AudioOn = AudioOn;
            storage.LedIrLightingType = LedIrLightingType;
            storage.LedIndicator = LedIndicator;
            storage.MaxFPS = MaxFPS;
            storage.AudioInputGain = AudioInputGain;
            storage.AudioOutputGain = AudioOutputGain;
            // The cloned StreamInfo replaces the target's and carries ConString, ports, audio
            // format and transport type, none of which are copied individually.
            storage.StreamInfo = (StreamInfo)StreamInfo.Clone();
            // VideoFormat_Profiles and profileIndex are copied last. Assigning the field rather
            // than ProfileIndex skips the setter, so the cloned StreamInfo keeps its own profile
            // key, format and resolution instead of being reloaded from the lists.
            if (VideoFormat_Profiles != null) storage.VideoFormat_Profiles = new List<StreamFormat>(VideoFormat_Profiles.ToArray());
            storage.profileIndex = profileIndex;
            if (ProfileNames != null) storage.ProfileNames = ProfileNames.DeepClone();
        }
    }
}
