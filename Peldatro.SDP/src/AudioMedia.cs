/*
 * Derives audio stream properties from one SDP media description. The Format getter does the
 * parsing: it matches the media's rtpmap value against a regex for payload type, codec, sample
 * rate and channels, and from that sets mediaFormat, bitRate, channels, Mode and SamplesPerSec;
 * for MPEG4-GENERIC and AMR it also reads the fmtp attribute's key=value pairs. When no codec name
 * is recognised, the m= payload number decides. Results are cached in fields, so Bitrate, Mode and
 * SamplesPerSec hold parsed values only after Format has been read; Config reads Format itself
 * when its field is still null.
 */
using System;
using System.Text.RegularExpressions;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for AudioMedia.
	/// </summary>
	public class AudioMedia : Media
	{
		/// <summary>
		/// -1 marks a value not yet set: Bitrate falls back to the b= bandwidth while bitRate is
		/// -1, and Channels reads the rtpmap only while channels is -1.
		/// </summary>
		private int bitRate = -1;
		private int channels = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioMedia"/> class.
        /// </summary>
        /// <param name="sdpMedia">Specifies SDP media.</param>
        public AudioMedia(SDPMedia sdpMedia) : base(sdpMedia) { }

        /// <summary>
        /// Audio bitrate.
        /// </summary>
        public int Bitrate
        {
            get
            {
                // Until Format has set a codec bitrate, the b= value in kbit/s is scaled to bit/s,
                // so b=AS:64 gives 64000. Bitrate does not call Format itself.
                if (this.bitRate == -1)
                {
                    return Bandwidth * 1000;
                }
                return this.bitRate;
            }
        }

        /// <summary>
        /// Configuration data.
        /// </summary>
        private byte[] config;

        /// <summary>
        /// Parses Audio Paramters of an rtp-url
        /// </summary>
        public Peldatro.AudioVideoFormats.StreamFormat Format
        {
            get
            {
                SDPAttribute rtpmap = null;
                // Parsing runs only while mediaFormat is NONE, so once a format is found later
                // reads return the cached value without touching the SDP again.
                if (this.mediaFormat == StreamFormat.NONE)
                {
                    rtpmap = this.sdpMedia.FindAttribute("rtpmap");
                    if (rtpmap != null && rtpmap.Value.Length > 0)
                    {
                        // The value excludes the "rtpmap:" key, e.g. "97 MPEG4-GENERIC/44100/2"
                        // yields codec MPEG4-GENERIC, samplerate 44100 and channels 2.
                        Match mc = rtpmapTemplate.Match(rtpmap.Value);
                        if (mc.Success)
                        {
                            /// is codec definied
                            if (mc.Groups["codec"].Value.Length > 0)
                            {
                                // Names are compared in upper case, so "pcma" also matches. A
                                // codec not listed leaves mediaFormat unchanged, which sends
                                // control to the payload-type fallback below.
                                switch (mc.Groups["codec"].Value.ToUpper())
                                {
                                    case "MPEG4-GENERIC":
                                        // ParseMpeg4Generic sets AAC only when the fmtp mode
                                        // contains "AAC"; otherwise the format stays NONE and the
                                        // payload-type fallback is tried.
                                        ParseMpeg4Generic(rtpmap.Value);
                                        break;
                                    case "PCMA":
                                        this.mediaFormat = StreamFormat.PCMA;
                                        // 64000 is the rate at 8000 samples per second; the
                                        // telephony block below scales it for other sample rates.
                                        this.bitRate = 64000;
                                        this.channels = 1;
                                        break;
                                    case "PCMU":
                                        this.mediaFormat = StreamFormat.PCMU;
                                        this.bitRate = 64000;
                                        this.channels = 1;
                                        break;
                                    case "L16":
                                        this.mediaFormat = StreamFormat.PCM_S16BE;
                                        this.channels = 1;
                                        break;
                                    case "AMR":
                                        this.mediaFormat = StreamFormat.AMR;
                                        this.channels = 1;
                                        ParseAmrSpecificParameters();
                                        break;
                                    // The number in each G726 name is the rate in kbit/s; plain
                                    // names set Mode to G726LE, the AAL2- names set Mode to G726.
                                    case "G726-16":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726LE";
                                        this.bitRate = 16000;
                                        break;
                                    case "G726-24":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726LE";
                                        this.bitRate = 24000;
                                        break;
                                    case "G726-32":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726LE";
                                        this.bitRate = 32000;
                                        break;
                                    case "G726-40":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726LE";
                                        this.bitRate = 40000;
                                        break;
                                    case "AAL2-G726-16":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726";
                                        this.bitRate = 16000;
                                        break;
                                    case "AAL2-G726-24":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726";
                                        this.bitRate = 24000;
                                        break;
                                    case "AAL2-G726-32":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726";
                                        this.bitRate = 32000;
                                        break;
                                    case "AAL2-G726-40":
                                        this.mediaFormat = StreamFormat.G726;
                                        this.Mode = "G726";
                                        this.bitRate = 40000;
                                        break;
                                    case "G722":
                                        this.mediaFormat = StreamFormat.G722;
                                        this.bitRate = 64000;
                                        break;
                                    default:
                                        break;
                                }

                                /// is sample rate definied?
                                if (mc.Groups["samplerate"].Value.Length > 0)
                                {
                                    // A sample rate beyond the int range makes Convert.ToInt32
                                    // throw out of this getter.
                                    SamplesPerSec = Convert.ToInt32(mc.Groups["samplerate"].Value);
                                }

                                /// is the number of channels definied?
                                if (mc.Groups["channels"].Value.Length > 0)
                                {
                                    // A channel count in the rtpmap overrides the 1 set by the
                                    // switch above.
                                    this.channels = Convert.ToInt32(mc.Groups["channels"].Value);
                                }

                                /// some formats are accorded to telephony
                                if (this.mediaFormat == StreamFormat.PCMA || this.mediaFormat == StreamFormat.PCMU || this.mediaFormat == StreamFormat.G726)
                                {
                                    // The division is integer, done before the multiply: PCMA at
                                    // 16000 Hz gives 64000 * 2 = 128000, at 11025 Hz it stays
                                    // 64000, and any rate below 8000 gives 0.
                                    if (SamplesPerSec != 8000)
                                    {
                                        bitRate = bitRate * (SamplesPerSec / 8000);
                                    }
                                }
                            }
                        }
                    }
                }

                /// can the media format be detected by the payload-type
                if (this.mediaFormat == StreamFormat.NONE)
                {
                    // The m= line's first format must be a decimal number here; the static payload
                    // types 0 and 8 map to PCMU and PCMA.
                    switch (Convert.ToInt32(this.sdpMedia.Format))
                    {
                        case 0:
                            this.mediaFormat = StreamFormat.PCMU;
                            break;
                        case 8:
                            this.mediaFormat = StreamFormat.PCMA;
                            break;
                        default:
                            /// is the mode already detected
                            if (rtpmap != null && rtpmap.Value.Length > 0)
                            {
                                string[] tmp = rtpmap.Value.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                if (tmp.Length != 0)
                                {
                                    if (tmp[0] != null)
                                    {
                                        // The whole text before the first "/" is passed on,
                                        // payload number included, e.g. "98 XYZ" for "98
                                        // XYZ/8000".
                                        mediaFormat = StreamInfo.GetFormatByName(tmp[0]);
                                        this.bitRate = this.GetBitrateFromCodecDefinition(tmp[0]);
                                    }
                                }
                            }
                            break;
                    }
                }
                return mediaFormat;
            }
        }
        
        /// <summary>
        /// The number of channels.
        /// </summary>
        public int Channels
		{
			get
			{
                // initial call?
				if( channels == -1)
				{
					// Setting 0 first means the rtpmap lookup happens only on the first read; a
					// missing or unparsable count then yields 0. The encoding-parameters pair is
					// the fourth rtpmap token split out by SDPAttribute.Parse, e.g. 2 from "97
					// MPEG4-GENERIC/44100/2". If Format ran first, the count it set is returned
					// instead.
					channels = 0;
					SDPAttribute attribute = sdpMedia.FindAttribute("rtpmap");
					if (attribute != null && attribute.Value.Length > 0)
					{
						AttributeKeyValue kv = attribute.FindOptionalAttribut("encoding-parameters");
						if( kv != null )
						{
							try
							{
								this.channels = Convert.ToInt32(kv.Value);
							}
							catch(Exception ex)
							{
#pragma warning disable CS0618
                                // The conversion failure is published rather than thrown, and the
                                // getter returns 0.
                                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish( new VideoSource.DataConvertException( kv.Value, "string", "int", ex ) );
#pragma warning restore CS0618
                            }
                        }
					}
				}
				return this.channels;
			}
		}

        /// <summary>
        /// The number of Samples per second.
        /// </summary>
        public int SamplesPerSec { get; private set; }

        /// <summary>
        /// Gets configuration data.
        /// </summary>
        public byte[] Config
        {
            get
            {
                // When config is still null this reads Format, which may run ParseMpeg4Generic and
                // fill config; null comes back whenever Format is then NONE, otherwise the field
                // as it stands, which stays null for codecs other than MPEG4-GENERIC.
                if (this.config == null && Format == StreamFormat.NONE)
                {
                    return null;
                }
                return this.config;
            }
        }

        /// <summary>
        /// AAC mode (AAC-lbr or AAC-hbr).
        /// </summary>
        public string Mode { get; private set; }

		/// <summary>
		/// parses the optional key value pairs of the fmtp attribute. It is responsible for
		/// MPEG4-generic audio streams.
		/// </summary>
		private void ParseMpeg4Generic(string rtpmapText)
		{
			try
			{
				// The pairs come from a line such as "a=fmtp:97
				// mode=AAC-hbr;config=1210;bitrate=64000", which SDPAttribute.Parse splits into
				// mode, config and bitrate pairs.
				SDPAttribute attribute = sdpMedia.FindAttribute("fmtp");
                if (attribute != null && attribute.Value.Length > 0)
				{
					AttributeKeyValue kv = attribute.FindOptionalAttribut("mode");
					if( kv != null )
					{
						Mode = kv.Value;
                        // The check ignores case, while Mode keeps the text as written.
                        if (kv.Value.ToUpper().Contains("AAC"))
                        {
                            mediaFormat = StreamFormat.AAC;
                        }
                    }
                    kv = attribute.FindOptionalAttribut("config");
                    if (kv != null && kv.Value.Length > 0)
					{
						// Each byte takes two hex digits, so "1210" gives 0x12, 0x10; with an odd
						// length the last digit is dropped, "121" giving only 0x12.
						int count = kv.Value.Length / 2;
						config = new byte[count];
						for(int i = 0; i < count; ++i)
						{
							config[i] = Convert.ToByte(kv.Value.Substring(i*2, 2), 16);
						}
					}
                    kv = attribute.FindOptionalAttribut("bitrate");
                    if (kv != null && kv.Value.Length > 0)
					{
						// An fmtp bitrate is taken as bit/s and overrides the b= fallback used by
						// Bitrate.
						bitRate = Convert.ToInt32(kv.Value);
					}
				}
			}
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is not wrapped in a parsing exception.
                return;
            }
			catch(Exception ex)
			{
                // Any other failure, such as a non-hex config digit or a non-numeric bitrate, is
                // wrapped and propagates out of the Format getter.
                throw new SdpParamParsingException("Mpeg4-Generic parameters", "audio", ex);
			}
			finally
			{	
				// Runs even when parsing fails, so after this call config is non-null, an empty
				// array when fmtp gave no config.
				if(config == null)
				{
					config = new byte[0];
				}
			}
		}

		/// <summary>
		/// parses the optional key value pairs of the fmtp attribute. It is responsible for AMR
		/// audio streams.
		/// </summary>
		private void ParseAmrSpecificParameters()
		{
			try
			{
				SDPAttribute attribute = sdpMedia.FindAttribute("fmtp");
                if (attribute != null && attribute.Value.Length > 0)
				{
					// SpecificParameters is assigned only when an fmtp attribute with a value
					// exists; each of the four pairs is optional and keeps its default 0 when
					// absent.
					AmrSpecificParameters par = new AmrSpecificParameters();
					SpecificParameters = par;
					AttributeKeyValue kv = attribute.FindOptionalAttribut("octet-align");
					if( kv != null )
					{
						// A value that is not a number from 0 to 255 makes Convert.ToByte throw,
						// which the catch below wraps.
						par.OctetAlign = Convert.ToByte(kv.Value);
					}
					kv = attribute.FindOptionalAttribut("crc");
					if( kv != null )
					{
						par.Crc = Convert.ToByte(kv.Value);
					}
					kv = attribute.FindOptionalAttribut("robust-sorting");
					if( kv != null )
					{
						par.RobustSorting = Convert.ToByte(kv.Value);
					}
					kv = attribute.FindOptionalAttribut("decode_buf");
					if( kv != null )
					{
						par.DecodeBuf = Convert.ToInt32(kv.Value);
					}
				}
			}
            catch (System.Threading.ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
			{
                throw new SdpParamParsingException("AMR specific parameters", "audio",ex);
			}
		}
        
        
        /// <summary>
        /// Return Payload type by format. Return -1 in case of unknown format.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public static int GetPayloadType(StreamFormat format)
        {
            // PCMU and PCMA get their static numbers 0 and 8, G726 gets 98, and every other format
            // -1.
            if (format == StreamFormat.PCMU)
                return 0;
            else if (format == StreamFormat.PCMA)
                return 8;
            else if (format == StreamFormat.G726)
                return 98;
            else
                return -1;
        }

		private int GetBitrateFromCodecDefinition(string codecDefinition)
		{
			// The digits after the first hyphen are read as kbit/s: "G726-32" gives 32000. With no
			// hyphen the result is 0; when the rest is not a number, as "G726-32" in
			// "AAL2-G726-32", the failure is published and 0 is returned.
			int find = codecDefinition.IndexOf("-");
			if(find > -1)
			{
                try
                {
                    return Convert.ToInt32(codecDefinition.Substring(find + 1)) * 1000;
                }
                catch(Exception ex)
				{
#pragma warning disable CS0618
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideoSource.DataConvertException(codecDefinition.Substring(find + 1), "string", "int", ex));
#pragma warning restore CS0618
                }
            }
            return 0;
		}

		/// <summary>
		/// Anchored at the start: payload digits, whitespace, a codec of word characters or
		/// hyphens, "/", sample-rate digits, then an optional "/channels"; matching ignores case.
		/// </summary>
		private static Regex rtpmapTemplate = new Regex(@"^(?<payloadType>\d+){1}\s(?<codec>[\w\-]+)/(?<samplerate>\d+){1}(/(?<channels>\d+))?",RegexOptions.Compiled | RegexOptions.IgnoreCase);
	}

    /// <summary>
    /// Specific AMR parameters.
    /// </summary>
    public class AmrSpecificParameters
    {
        /// <summary>
        /// octet-align
        /// </summary>
        public byte OctetAlign;
        /// <summary>
        /// crc
        /// </summary>
        public byte Crc;
        /// <summary>
        /// robust-sorting
        /// </summary>
        public byte RobustSorting;
        /// <summary>
        /// decode_buf
        /// </summary>
        public int DecodeBuf;
    }
}
