using System;

namespace Peldatro.SDP
{
	public class Media
	{
		/// <summary>
		/// -1 means the rtpmap has not been examined yet; once the parse succeeds the value is
		/// cached.
		/// </summary>
		private int clockRate = -1;
		protected Peldatro.AudioVideoFormats.StreamFormat mediaFormat;
		protected SDPMedia sdpMedia;

        /// <summary>
        /// Initializes a new instance of the <see cref="Media"/> class.
        /// </summary>
        /// <param name="sdpMedia">Specifies SDP media.</param>
        public Media(SDPMedia sdpMedia)
        {
            if (sdpMedia == null)
            {
                throw new NullBaseReferenceException();
            }
            this.sdpMedia = sdpMedia;
        }

        /// <summary>
        /// Specifies media parameters as an SDP structure.
        /// </summary>
        public SDPMedia SDP
		{
			get
			{
				return this.sdpMedia;
			}
		}

        /// <summary>
        /// The port number.
        /// </summary>
        public int Port
		{
			get
			{
				return Convert.ToInt32(this.sdpMedia.Port);
			}
		}

        /// <summary>
        /// The media transport protocol.
        /// </summary>
        public string Transport
		{
			get
			{
				return this.sdpMedia.Transport;
			}
		}

        /// <summary>
        /// The type of payload.
        /// </summary>
        public string PayloadType
		{
			get
			{
				return this.sdpMedia.Format;
			}
		}

        /// <summary>
        /// The clock rate of the media.
        /// </summary>
        public int ClockRate
		{
			get
			{
				// if we have not tried to parse the clock rate, then do it
				if ( clockRate == -1 )
				{
					SDPAttribute attribute = sdpMedia.FindAttribute("rtpmap");
					if (attribute != null && attribute.Value.Length > 0)
					{
						AttributeKeyValue kv = attribute.FindOptionalAttribut("clock-rate");
						if( kv != null )
						{
							try
							{
								this.clockRate = Convert.ToInt32(kv.Value);
							}
							catch(Exception ex)
							{
#pragma warning disable CS0618
                                // A non-numeric clock rate is published, not thrown, and the field
                                // stays -1, so the property returns 0 and the lookup is retried on
                                // the next read.
                                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish( new VideoSource.DataConvertException( kv.Value, "string", "int", ex ) );
#pragma warning restore CS0618
                            }
                        }
					}
				}

                // is initialized with value returned from SDP?
                if (clockRate != -1)
				{
					return this.clockRate;
				}
                else // default value
				{
					return 0;
				}
			}
		}

        /// <summary>
        /// Bandwidth in kbits per second.
        /// </summary>
        public int Bandwidth
		{
			get
			{
                if (sdpMedia != null)
                {
                    try
                    {
                        // Only the first bandwidth sub-field is used, and it is returned even if
                        // later ones exist.
                        foreach (BaseField subField in sdpMedia.SubFields)
                        {
                            if (subField is SDPBandwidth)
                            {
                                try
                                {
                                    return Convert.ToInt32(
                                        ((SDPBandwidth)subField).Value);
                                }
                                catch (System.Threading.ThreadAbortException)
                                {
                                    // A thread abort is answered with 0 instead of an exception;
                                    // the runtime still re-raises the abort after the catch.
                                    return 0;
                                }
                                catch (Exception conversionException)
                                {
                                    // This conversion error is caught by the outer handler below
                                    // and surfaces wrapped in an SdpParamParsingException.
                                    throw new VideoSource.DataConvertException(
                                        ((SDPBandwidth)subField).Value, "string",
                                        "int", conversionException);
                                }
                            }
                        }
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        throw new SdpParamParsingException("bandwidth", "media", ex);
                    }
                }
                return 0;
			}
		}

        /// <summary>
        /// Media specific parameters.
        /// </summary>
        public object SpecificParameters { get; protected set; }
	}
}
