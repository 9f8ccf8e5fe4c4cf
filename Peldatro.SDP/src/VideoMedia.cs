/*
 * Reads video stream parameters lazily from the SDP media description that the constructor hands
 * to the base class, so nothing is parsed until a property is first read. Each getter checks a
 * sentinel (0, null, -1 or a flag) in its backing field, parses the needed attribute and caches
 * the result there. H.264 values come from the fmtp sprop-parameter-sets and packetization-mode
 * keys, and H.265 values from the sprop-vps, sprop-sps, sprop-pps and sprop-max-don-diff keys.
 * ExtraData prefers a hex config string. Otherwise it joins the parameter sets into one buffer,
 * putting a start code before each unit.
 */
#region Using directives

using System;
using System.Text.RegularExpressions;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.H264;
using Peldatro.CameraStream;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using System.Globalization;

#endregion

namespace Peldatro.SDP
{
	/// <summary>
	/// This class holds information about video stream parameters.
	/// </summary>
	public class VideoMedia : Media
	{
		#region Constructor Method

		/// <summary>
		/// Only stores the SDP media in the base class; every attribute lookup happens later, in
		/// the property getters.
		/// </summary>
		public VideoMedia( SDPMedia sdpMedia ) : base( sdpMedia )
		{
		}
		#endregion
		
		#region variables
		/// <summary>
		/// 0 means not yet read. If the attribute is missing or bad, FrameRate stays 0 and tries
		/// again on every read.
		/// </summary>
		private int frameRate = 0;
		/// <summary>
		/// null means not yet found. Resolution searches the attributes again on each read while it
		/// stays null.
		/// </summary>
		private VideoResolution resolution = null;
		/// <summary>
		/// -1 means fmtp not parsed yet. ParseH264ExParameters always replaces it with a value of 0
		/// or more.
		/// </summary>
		private int packetizationMode = -1;
		/// <summary>
		/// H.264 nal unit containing SPS.
		/// </summary>
		private byte[] sps_nal_unit_content = null;
		/// <summary>
		/// H.264 nal unit containing PPS.
		/// </summary>
		private byte[] pps_nal_unit_content = null;
		/// <summary>
		/// sprop-vps parameter value (decoded from base64 string).
		/// </summary>
		private byte[] sprop_vps_content = null;
		/// <summary>
		/// sprop-sps parameter value (decoded from base64 string).
		/// </summary>
		private byte[] sprop_sps_content = null;
		/// <summary>
		/// sprop-pps parameter value (decoded from base64 string).
		/// </summary>
		private byte[] sprop_pps_content = null;
		/// <summary>
		/// sprop-max-don-diff parameter value.
		/// </summary>
		private int sprop_max_don_diff = -1;
		/// <summary>
		/// Codec configuration data.
		/// </summary>
		private byte[] config = null;
		/// <summary>
		/// Set in the finally of ParseH264ExParameters, even after a failure, so the SPS and PPS
		/// getters parse at most once even when no sets are present.
		/// </summary>
		private bool h264SpropParameterWasParsed = false;
		/// <summary>
		/// Lets ExtraData skip rebuilding a null H.264 result when neither SPS nor PPS exists.
		/// </summary>
		private bool h264ExtraDataWasCreated = false;
		/// <summary>
		/// Set in a finally block, so the fmtp config key is read at most once, even if that read
		/// threw.
		/// </summary>
		private bool profileParametersWasParsed = false;
		#endregion
		
		#region properties
		/// <summary>
		/// Media format.
		/// </summary>
		public StreamFormat Format
		{
			get 
			{
				// default(StreamFormat) means unresolved. A lookup that matches nothing is
				// therefore repeated on the next read.
				if ( mediaFormat != default( StreamFormat ) )
				{
					return mediaFormat;
				}
				 
				// Static RTP payload type 26 is JPEG, which needs no rtpmap line, so it maps
				// straight to MJPEG.
				if ( Convert.ToInt32( sdpMedia.Format ) == 26 )
				{
					mediaFormat = StreamFormat.MJPEG;
				}
				else
				{
					// Dynamic payload types are resolved from the encoding-name in the rtpmap
					// attribute.
					SDPAttribute attr = sdpMedia.FindAttribute( "rtpmap" );
					if ( ( attr != null ) && ( attr.Value.Length > 0 ) )
					{
						AttributeKeyValue fullName = attr.FindOptionalAttribut( "encoding-name" );
						if ( fullName != null )
						{
							//преобразования названия формата из строки в StreamFormat;
							//формат может как содержать префикс "RAW_", так и не содержать его.
							mediaFormat = StreamInfo.GetFormatByName( fullName.Value );
						}
					}
				}

				return mediaFormat;
			}
		}
		/// <summary>
		/// Gets video frame rate.
		/// </summary>
		public int FrameRate
		{
			get
			{
				if ( frameRate == 0 )
				{
					SDPAttribute attr = sdpMedia.FindAttribute( "framerate" );					
					if ( ( attr != null ) && ( attr.Value.Length > 0 ) )
					{
						try
						{
							// Accepts both comma and dot decimals by normalising to a dot and
							// parsing with the en-US culture, then rounds up. For example, "29,97"
							// becomes 29.97 and then 30, and "12.5" becomes 13.
							frameRate = (int)Math.Ceiling( Convert.ToDecimal( attr.Value.Replace( ',', '.' ), 
								new CultureInfo( "En-US" ) ) );
						}
						catch ( Exception ex )
						{
							// The failure is only published. frameRate stays 0, so 0 is returned
							// and parsing is retried on the next read.
							ExceptionManager.Publish(
								new DataConvertException( attr.Value, "string", "int", ex ) );
						}
					}
				}
                return frameRate;
            }
		}
		/// <summary>
		/// Video resolution.
		/// </summary>
		public VideoResolution Resolution
		{
			get
			{
				if ( resolution == null )
				{
					SDPAttribute attr = sdpMedia.FindAttribute( "x-dimensions" );
					if ( ( attr != null ) && ( attr.Value.Length > 0 ) )
					{
						// "640,480" gives 640x480. Any count other than two values is ignored and
						// leaves resolution null.
						string[] dim = attr.Value.Split( new string[]{ "," },
							                     StringSplitOptions.RemoveEmptyEntries );
						if ( dim.Length == 2 )
						{
							try
							{
								resolution = new VideoResolution( Convert.ToInt32( dim[0] ),
									                              Convert.ToInt32( dim[1] ) );
							}
							catch ( Exception ex )
							{
								ExceptionManager.Publish(
									new DataConvertException( attr.Value, "string", "int", ex ) );
							}
						}
					}
						
					// Falls back only when x-dimensions is absent. A present but malformed
					// x-dimensions leaves attr set, so both fallbacks are skipped.
					if ( attr == null )
					{
						attr = sdpMedia.FindAttribute( "cliprect" );
						if ( ( attr != null ) && ( attr.Value.Length > 0 ) )
						{
							string[] dim = attr.Value.Split( new string[]{ "," },
								StringSplitOptions.RemoveEmptyEntries );
							// Uses only the last two of four values and takes the larger as width.
							// For "0,0,480,640", 480 > 640 is false, so the result is 640x480.
							if ( dim.Length == 4 )
							{
								try
								{
									if ( Convert.ToInt32( dim[2] ) > Convert.ToInt32( dim[3] ) )
									{
										resolution = new VideoResolution( Convert.ToInt32( dim[2] ),
											Convert.ToInt32( dim[3] ) );
									}
									else
									{
										resolution = new VideoResolution( Convert.ToInt32( dim[3] ),
											Convert.ToInt32( dim[2] ) );
									}
								}
								catch ( Exception ex )
								{
									ExceptionManager.Publish(
										new DataConvertException( attr.Value, "string", "int", ex ) );
								}
							}
						}
					}

					// Reached only when both x-dimensions and cliprect are absent.
					if ( attr == null )
					{
						attr = sdpMedia.FindAttribute( "framesize" );
						if ( ( attr != null ) && ( attr.Value.Length > 0 ) )
						{
							// "26 352-288" matches with width 352 and height 288. The leading
							// payload type is captured but not used.
							Match m = frameSizeTemplate.Match( attr.Value );
							if( m != Match.Empty )
							{
								try
								{
									resolution = new VideoResolution( Convert.ToInt32( 
										m.Groups[ "width" ].Value ), Convert.ToInt32( 
										m.Groups[ "height" ].Value ) );
								}
								catch ( Exception ex )
								{
									ExceptionManager.Publish(
										new DataConvertException( attr.Value, "string", "int", ex ) );
								}
							}
						}
					}
				}
				return resolution;
			}
		}

        /// <summary>
        /// Packetization-mode. The only used property during H.264 packets
        /// processing.
        /// </summary>
        public int PacketizationMode
        {
            get
            {
                // Parses only for H.264 streams. Other formats always get -1. After one parse the
                // value is never -1, so the parse is not repeated.
                if ( ( packetizationMode == -1 ) && ( this.Format == StreamFormat.H264 ) )
                {
                    this.ParseH264ExParameters();
                }
                
                return packetizationMode;
            }
        }

		/// <summary>
		/// H.264 nal unit containing the sps value.
		/// </summary>
		public byte[] Sps_Nal_Unit_Content
		{
			get
			{
				// Guarded by the parsed flag rather than by null. An SDP without
				// sprop-parameter-sets then returns null without being parsed again.
				if ( ( !h264SpropParameterWasParsed ) && 
					( this.Format == StreamFormat.H264 ) )
				{
					this.ParseH264ExParameters();
				}
				return sps_nal_unit_content;
			}
		}
		/// <summary>
		/// H.264 nal unit containing the pps value.
		/// </summary>
		public byte[] Pps_Nal_Unit_Content
		{
			get
			{
				if ( ( !h264SpropParameterWasParsed ) && 
					( this.Format == StreamFormat.H264 ) )
				{
					this.ParseH264ExParameters();
				}
				return pps_nal_unit_content;
			}
		}

		/// <summary>
		/// sprop-vps parameter value (decoded from base64 string).
		/// </summary>
		public byte[] Sprop_Vps_Content
		{
			get
			{
				// ParseH265ExParameters replaces missing values with empty arrays and 0. The null
				// and -1 checks in these H.265 getters therefore trigger at most one parse.
				// Non-H.265 streams get null or -1.
				if ( ( sprop_vps_content == null ) && 
					( this.Format == StreamFormat.H265 ) )
				{
					this.ParseH265ExParameters();
				}
				return sprop_vps_content;
			}
		}
		/// <summary>
		/// sprop-sps parameter value (decoded from base64 string).
		/// </summary>
		public byte[] Sprop_Sps_Content
		{
			get
			{
				if ( ( sprop_sps_content == null ) && 
					( this.Format == StreamFormat.H265 ) )
				{
					this.ParseH265ExParameters();
				}
				return sprop_sps_content;
			}
		}
		/// <summary>
		/// sprop-pps parameter value (decoded from base64 string).
		/// </summary>
		public byte[] Sprop_Pps_Content
		{
			get
			{
				if ( ( sprop_pps_content == null ) && 
					( this.Format == StreamFormat.H265 ) )
				{
					this.ParseH265ExParameters();
				}
				return sprop_pps_content;
			}
		}
		/// <summary>
		/// Sprop-max-don-diff parameter value.
		/// </summary>
		public int Sprop_Max_Don_Diff
		{
			get
			{
				if ( ( sprop_max_don_diff == -1 ) && 
					( this.Format == StreamFormat.H265 ) )
				{
					this.ParseH265ExParameters();
				}
				return sprop_max_don_diff;
			}
		}
		/// <summary>
		/// Codec extra data.
		/// </summary>
		public byte[] ExtraData
		{
			get
			{
				// A hex config value from fmtp takes priority. The parameter sets are joined only
				// when config is still null afterwards.
				if ( !profileParametersWasParsed )
				{
					this.ParseProfileParameters();
				}
				
				if ( config == null )
				{
					switch ( this.Format )
					{
						case StreamFormat.H264:
						{
							// CreateH264ExtraData may return null, for example when there is no
							// SPS or PPS. The flag stops that null result from being rebuilt on
							// every read.
							if ( !h264ExtraDataWasCreated )
                            {
								config = this.CreateH264ExtraData();
							}
							break;
						}
						case StreamFormat.H265:
						{
							// The H.265 buffer is built from the sprop arrays whenever no config
							// has been stored.
							if ( ( config == null ) || ( config.Length == 0 ) )
							{
								config = this.CreateH265ExtraData();
							}
							break;
						}
					}
				}
				
				return config;
			}
		}
		#endregion
		
		#region private method
		/// <summary>
		/// Dividing the sdp parameter value for two nal units: SPS and PPS.
		/// </summary>
		private void ParseH264ExParameters()
		{
			try
			{
				SDPAttribute attr = sdpMedia.FindAttribute( "fmtp" );
				if ( attr != null )
				{
					AttributeKeyValue indexParam = attr.FindOptionalAttribut( "sprop-parameter-sets" );
                    if ( indexParam != null )
                    {
						// "sps64,pps64" gives the SPS from the first entry and the PPS from the
						// second. Any further entries are ignored, and empty entries are removed
						// before indexing.
						string[] param = indexParam.Value.Split( new char[]{ ',' }, 
							StringSplitOptions.RemoveEmptyEntries );
						if ( param.Length > 0 )
						{
							// sps
							sps_nal_unit_content = Convert.FromBase64String( param[0] );
							if ( param.Length > 1 )
							{
								// pps
								pps_nal_unit_content = Convert.FromBase64String( param[1] );
							}
						}
                    }
                    // Read whether or not sprop-parameter-sets exists, so the mode is known even
                    // without inline parameter sets.
                    indexParam = attr.FindOptionalAttribut( "packetization-mode" );
                    if ( indexParam != null )
                    {
                        packetizationMode = Convert.ToInt32( indexParam.Value );
                    }
                }
            }
            catch ( ThreadAbortException ) 
			{
			}
			catch ( Exception ex )
			{
				// Bad base64 or a non-numeric mode ends here. Values assigned before the failure
				// are kept, and the finally below still runs.
				throw new SdpParamParsingException( "H.264 parameters", "video", ex );
			}
            finally
			{
				// Для H.264 packetization-mode описан в RFC 3984;
				// Если нет или не соответствует ожидаемому значению, то используем
				// режим по умолчанию, описанный в 5.4 (Packetization-mode).
                if ( packetizationMode == -1 )
                {
                    packetizationMode = 0;
                }
				// Marks parsing as done even after an exception, so later reads return whatever
				// was assigned and do not retry.
				h264SpropParameterWasParsed = true;
			}
		}
		/// <summary>
		/// Dividing the sdp parameter value for three nal units: VPS, SPS and PPS.
		/// </summary>
		private void ParseH265ExParameters()
		{
			try
			{
				SDPAttribute attr = sdpMedia.FindAttribute( "fmtp" );
				if ( attr != null )
				{
					// Each H.265 key holds a single base64 unit and is looked up on its own. A
					// missing key leaves its field for the finally block to fill.
					AttributeKeyValue indexParam = attr.FindOptionalAttribut( "sprop-vps" );
					if ( indexParam != null )
					{
						sprop_vps_content = Convert.FromBase64String( indexParam.Value );
					}
					
					indexParam = attr.FindOptionalAttribut( "sprop-sps" );
					if ( indexParam != null )
					{
						sprop_sps_content = Convert.FromBase64String( indexParam.Value );
					}
					
					indexParam = attr.FindOptionalAttribut( "sprop-pps" );
					if ( indexParam != null )
					{
						sprop_pps_content = Convert.FromBase64String( indexParam.Value );
					}
					
					indexParam = attr.FindOptionalAttribut( "sprop-max-don-diff" );
					if ( indexParam != null )
					{
						sprop_max_don_diff = Convert.ToInt32( indexParam.Value );
					}
				}
            }
            catch ( ThreadAbortException ) 
            {
            }
			catch ( Exception ex )
			{
				throw new SdpParamParsingException( "H.265 parameters", "video", ex );
			}
			finally
			{
				// Empty arrays and 0 mean parsed but absent. These replace the null and -1
				// sentinels so that the getters stop calling this method.
				if ( sprop_vps_content == null )
				{
					sprop_vps_content = new byte[0];
				}
				if ( sprop_sps_content == null )
				{
					sprop_sps_content = new byte[0];
				}
				if ( sprop_pps_content == null )
				{
					sprop_pps_content = new byte[0];
				}
				if ( sprop_max_don_diff == -1 )
				{
					sprop_max_don_diff = 0;
				}
			}
		}
		/// <summary>
		/// Builds SPS then PPS in one buffer, prefixing each with H264Core.FirstNalStartCode unless
		/// that unit already begins with it. A first pass sizes the buffer and a second pass copies
		/// into it. For a 10-byte SPS without the prefix, a 4-byte PPS with it, and a start code of
		/// length L, the size is 10 + L + 4.
		/// </summary>
		private byte[] CreateH264ExtraData()
		{
            byte[] codecExtraData = null;

            // проверяем, содержит ли еденицы sps и pps стартовый код
            bool isSpsStartCodeContains = false;
            
            int extraDataLength = 0;
            if ( this.Sps_Nal_Unit_Content != null )
            {
                extraDataLength += this.Sps_Nal_Unit_Content.Length;

                // The answer is kept so the copy pass can make the same prefix choice as the
                // sizing pass. The two passes must agree, or the copies overrun or underfill the
                // buffer.
                isSpsStartCodeContains = 
                    ToolsClass.Compare( this.Sps_Nal_Unit_Content, H264Core.FirstNalStartCode, 0 );
                if ( !isSpsStartCodeContains )
                {
                    extraDataLength += H264Core.FirstNalStartCode.Length;
                }
            }
            if ( this.Pps_Nal_Unit_Content != null )
            {
                extraDataLength += this.Pps_Nal_Unit_Content.Length;

                if ( !ToolsClass.Compare( this.Pps_Nal_Unit_Content, H264Core.FirstNalStartCode, 0 ) )
                {
                    extraDataLength += H264Core.FirstNalStartCode.Length;
                }
            }
            
            // With neither unit present the method returns null.
            if ( extraDataLength > 0 )
            {
                codecExtraData = new byte[ extraDataLength ];
                int extraDataIndex = 0;
                if ( this.Sps_Nal_Unit_Content != null )
                {
                    if ( !isSpsStartCodeContains )
                    {
                        Buffer.BlockCopy( H264Core.FirstNalStartCode, 0, codecExtraData, extraDataIndex, H264Core.FirstNalStartCode.Length );
                        extraDataIndex += H264Core.FirstNalStartCode.Length;
                    }
                    
                    Buffer.BlockCopy( this.Sps_Nal_Unit_Content, 
                        0, codecExtraData, extraDataIndex, this.Sps_Nal_Unit_Content.Length );
                    extraDataIndex += this.Sps_Nal_Unit_Content.Length;
                }
                if ( this.Pps_Nal_Unit_Content != null )
                {
                    // The PPS is tested on its own, as in the length sum above.
                    if ( !ToolsClass.Compare( this.Pps_Nal_Unit_Content, H264Core.FirstNalStartCode, 0 ) )
                    {
                        Buffer.BlockCopy( H264Core.FirstNalStartCode, 0, codecExtraData, extraDataIndex, H264Core.FirstNalStartCode.Length );
                        extraDataIndex += H264Core.FirstNalStartCode.Length;
                    }
                    
                    Buffer.BlockCopy( this.Pps_Nal_Unit_Content, 
                        0, codecExtraData, extraDataIndex, this.Pps_Nal_Unit_Content.Length );
                    extraDataIndex += this.Pps_Nal_Unit_Content.Length;
                }
            }
            
            // Set even when the result is null, so ExtraData does not retry.
            h264ExtraDataWasCreated = true;
            return codecExtraData;
		}
		/// <summary>
		/// Sizes and fills a buffer with VPS, SPS and PPS in that order. It uses the same H.264
		/// start code prefix rule for each unit.
		/// </summary>
		private byte[] CreateH265ExtraData()
		{
			byte[] extraData = null;
			
			// проверяем, содержит ли еденицы стартовый код
			bool isVpsStartCodeContains = false;
			bool isSpsStartCodeContains = false;
			bool isPpsStartCodeContains = false;
			
			int extraDataLength = 0;
			if( this.Sprop_Vps_Content != null )
			{
				extraDataLength += this.Sprop_Vps_Content.Length;
				
				isVpsStartCodeContains = ToolsClass.Compare( this.Sprop_Vps_Content, H264Core.FirstNalStartCode, 0 );
				if ( !isVpsStartCodeContains )
				{
					extraDataLength += H264Core.FirstNalStartCode.Length;
				}
			}
			if( this.Sprop_Sps_Content != null )
			{
				extraDataLength += this.Sprop_Sps_Content.Length;
				
				isSpsStartCodeContains = ToolsClass.Compare( this.Sprop_Sps_Content, H264Core.FirstNalStartCode, 0 );
				if ( !isSpsStartCodeContains )
				{
					extraDataLength += H264Core.FirstNalStartCode.Length;
				}
			}
			if( this.Sprop_Pps_Content != null )
			{
				extraDataLength += this.Sprop_Pps_Content.Length;
				
				isPpsStartCodeContains = ToolsClass.Compare( this.Sprop_Pps_Content, H264Core.FirstNalStartCode, 0 );
				if ( !isPpsStartCodeContains )
				{
					extraDataLength += H264Core.FirstNalStartCode.Length;
				}
			}
			if ( extraDataLength > 0 )
			{
				extraData = new byte[ extraDataLength ];
				
				// Each call returns the offset just past what it wrote, which chains the three
				// units back to back.
				int extraDataIndex = this.AddUnitToExtraData( extraData, 0, this.Sprop_Vps_Content, isVpsStartCodeContains );
				extraDataIndex = this.AddUnitToExtraData( extraData, extraDataIndex, this.Sprop_Sps_Content, isSpsStartCodeContains );
				extraDataIndex = this.AddUnitToExtraData( extraData, extraDataIndex, this.Sprop_Pps_Content, isPpsStartCodeContains );
			}
			
			return extraData;
		}
		/// <summary>
		/// Writes the start code (unless the unit already has it), then the unit, at init_index and
		/// returns the next free offset. A null unit leaves the offset unchanged. The caller must
		/// have sized extraData by the same rules.
		/// </summary>
		private int AddUnitToExtraData( byte[] extraData, int init_index, byte[] unit, bool isStartCodeContains )
		{
			int extraDataIndex = init_index;
			if( unit != null )
			{
				if ( !isStartCodeContains )
				{
					Buffer.BlockCopy( H264Core.FirstNalStartCode, 0, extraData, 
						extraDataIndex, H264Core.FirstNalStartCode.Length );
					extraDataIndex += H264Core.FirstNalStartCode.Length;
				}
				
				Buffer.BlockCopy( unit, 0, extraData,
					extraDataIndex, unit.Length );
				extraDataIndex += unit.Length;
			}
			
			return extraDataIndex;
		}
		/// <summary>
		/// Decodes the fmtp config value as hex, two characters per byte. "1210" gives {0x12,
		/// 0x10}. An odd length drops the last character, so "121" gives {0x12}.
		/// </summary>
		private void ParseProfileParameters()
		{
			try
			{
				SDPAttribute attr = sdpMedia.FindAttribute( "fmtp" );
				if ( attr != null )
				{
					AttributeKeyValue indexParam = attr.FindOptionalAttribut( "config" );
					if ( ( indexParam != null ) && ( indexParam.Value.Length > 0 ) )
					{
						int hexLength = indexParam.Value.Length / 2;
						config = new byte[ hexLength ];
						for ( int i = 0; i < hexLength; i++ )
						{
							// Convert.ToByte with base 16 throws on a non-hex pair, and that error
							// is rethrown below as SdpParamParsingException.
							config[ i ] = Convert.ToByte( indexParam.Value.Substring( i * 2, 2 ), 16 );
						}
					}
				}
            }
            catch ( ThreadAbortException ) 
            {
            }
			catch ( Exception ex )
			{
				throw new SdpParamParsingException( "config", "video", ex );
			}
			finally
			{
				profileParametersWasParsed = true;
			}
		}
		#endregion
		
		#region variables
		/// <summary>
		/// Template for "b=framesize:26  352-288" sdp string.
		/// </summary>
		private static Regex frameSizeTemplate = new Regex( @"^(?<payloadtype>(\d+))\s(?<width>(\d+))-(?<height>(\d+))",
			                                          RegexOptions.IgnoreCase | RegexOptions.Compiled );
		#endregion
	}
}
