/*
 * Turns edits to N-series camera settings into query-string fragments for the camera's param
 * interface, and sends parameter-list requests that work out which user level the login can use.
 * Every builder compares a changed NSeriesVideoOptions against curVideoOptions and adds a
 * "&key=value" pair only for values that differ. Along the way it sets NeedReconnect or
 * NeedReboot, which callers read after the string is built. VideoParamsStringMegapixel picks the
 * builder by model group: the N37210 profile builder, the single-stream N13102 builder or the
 * indexed I0–I3 layout. Reads go through GetParamsResponse, which tries the cached level and then
 * Administrator, Operator and Viewer, and caches the first level that answers OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.NSeries
{
	public partial class Camera : BaseCamera, ISerializable
	{
		/// <summary>
		/// Writes one StreamProfile.I{i} group per profile index that both option sets have, so
		/// extra profiles on either side are skipped. For each setting, the generic property is
		/// checked first and then the H264, MJPEG, MPEG4 and 3GPP variants in that order. Only the
		/// first one that differs is sent. Codec, resolution, rate-control and bitrate changes
		/// request a reconnect; audio encoding and audio on/off request a reboot.
		/// </summary>
		public string VideoParamsStringN37210Group(NSeriesVideoOptions changed)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// This is the live object, not a copy, so its ProfileIndex is changed in the loop and
			// restored in the finally block.
			NSeriesVideoOptions ncurVideoOptions = this.curVideoOptions;
			int changedProfileIndex = changed.ProfileIndex;
			int currentProfileIndex = ncurVideoOptions.ProfileIndex;
			try
			{
				for (int i = 0; i < changed.ProfileNames.Count; i++)
				{
					if (i >= ncurVideoOptions.ProfileNames.Count)
					{
						break;
					}
					// Both objects are moved to profile i before the comparisons below. The
					// finally block puts back both original indexes, even if formatting throws.
					changed.ProfileIndex = i;
					ncurVideoOptions.ProfileIndex = i;
					if (ncurVideoOptions.VideoFormat != changed.VideoFormat)
					{
						stringBuilder.AppendFormat("&StreamProfile.I{0}.Video.Codec={1}", i, changed.VideoFormat);
						this.NeedReconnect = true;
					}
					string resolution = null;
					if (ncurVideoOptions.ResolutionRepresentation != changed.ResolutionRepresentation)
					{
						resolution = changed.ResolutionRepresentation;
					}
					else if (ncurVideoOptions.ResolutionRepresentation_H264 != changed.ResolutionRepresentation_H264)
					{
						resolution = changed.ResolutionRepresentation_H264;
					}
					else if (ncurVideoOptions.ResolutionRepresentation_MJPEG != changed.ResolutionRepresentation_MJPEG)
					{
						resolution = changed.ResolutionRepresentation_MJPEG;
					}
					else if (ncurVideoOptions.ResolutionRepresentation_MPEG4 != changed.ResolutionRepresentation_MPEG4)
					{
						resolution = changed.ResolutionRepresentation_MPEG4;
					}
					else if (ncurVideoOptions.ResolutionRepresentation_G3PP != changed.ResolutionRepresentation_G3PP)
					{
						resolution = changed.ResolutionRepresentation_G3PP;
					}
					if (resolution != null)
					{
						stringBuilder.AppendFormat("&StreamProfile.I{0}.Video.Resolution={1}", i, resolution);
						this.NeedReconnect = true;
					}
					// float.MinValue means no frame-rate change was found for this profile.
					float frameRate = float.MinValue;
					if (ncurVideoOptions.FrameRate != changed.FrameRate)
					{
						frameRate = changed.FrameRate;
					}
					else if (ncurVideoOptions.FrameRate_H264 != changed.FrameRate_H264)
					{
						frameRate = changed.FrameRate_H264;
					}
					else if (ncurVideoOptions.FrameRate_MJPEG != changed.FrameRate_MJPEG)
					{
						frameRate = changed.FrameRate_MJPEG;
					}
					else if (ncurVideoOptions.FrameRate_MPEG4 != changed.FrameRate_MPEG4)
					{
						frameRate = changed.FrameRate_MPEG4;
					}
					else if (ncurVideoOptions.FrameRate_G3PP != changed.FrameRate_G3PP)
					{
						frameRate = changed.FrameRate_G3PP;
					}
					if (frameRate != float.MinValue)
					{
						stringBuilder.AppendFormat("&StreamProfile.I{0}.Video.FPS={1}", i, frameRate);
					}
					string rateControl = null;
					if (ncurVideoOptions.RateControl != changed.RateControl)
					{
						rateControl = changed.RateControl;
					}
					else if (ncurVideoOptions.RateControl_H264 != changed.RateControl_H264)
					{
						rateControl = changed.RateControl_H264;
					}
					else if (ncurVideoOptions.RateControl_MJPEG != changed.RateControl_MJPEG)
					{
						rateControl = changed.RateControl_MJPEG;
					}
					else if (ncurVideoOptions.RateControl_MPEG4 != changed.RateControl_MPEG4)
					{
						rateControl = changed.RateControl_MPEG4;
					}
					else if (ncurVideoOptions.RateControl_G3PP != changed.RateControl_G3PP)
					{
						rateControl = changed.RateControl_G3PP;
					}
					if (rateControl != null)
					{
						stringBuilder.AppendFormat("&StreamProfile.I{0}.Video.Quality.Mode={1}", i, rateControl);
						this.NeedReconnect = true;
					}
					string bitrate = null;
					if (ncurVideoOptions.Bitrate != changed.Bitrate)
					{
						bitrate = changed.Bitrate.ToString();
					}
					else if (ncurVideoOptions.Bitrate_string_H264 != changed.Bitrate_string_H264)
					{
						bitrate = changed.Bitrate_string_H264;
					}
					else if (ncurVideoOptions.Bitrate_string_MJPEG != changed.Bitrate_string_MJPEG)
					{
						bitrate = changed.Bitrate_string_MJPEG;
					}
					else if (ncurVideoOptions.Bitrate_string_MPEG4 != changed.Bitrate_string_MPEG4)
					{
						bitrate = changed.Bitrate_string_MPEG4;
					}
					else if (ncurVideoOptions.Bitrate_string_G3PP != changed.Bitrate_string_G3PP)
					{
						bitrate = changed.Bitrate_string_G3PP;
					}
					if (bitrate != null)
					{
						// A value that already has a k/K suffix after at least one digit is kept,
						// with only the suffix lowercased: "512K" becomes "512k".
						if (bitrate.IndexOf("k", 0, StringComparison.InvariantCultureIgnoreCase) > 0)
						{
							bitrate = bitrate.Replace("K", "k");
						}
						else
						{
							int bitrateKbps;
							// A bare number is read as kbps. 2048 gives 2048/1024 = 2.0, so
							// "2.0M"; 1536 gives "1.5M"; 512 stays "512k". Text that does not
							// parse is sent unchanged.
							if (int.TryParse(bitrate, out bitrateKbps))
							{
								if (bitrateKbps >= 1024)
								{
									double bitrateMbps = Math.Round((double)bitrateKbps / 1024.0, 1);
									bitrate = bitrateMbps.ToString("F1") + "M";
								}
								else
								{
									bitrate = bitrateKbps.ToString() + "k";
								}
							}
						}
						// ToString("F1") uses the current culture, so "1,5M" can appear here. It
						// is sent as "1.5M".
						bitrate = bitrate.Replace(",", ".");
						stringBuilder.AppendFormat("&StreamProfile.I{0}.Video.Quality.BitRate={1}", i, bitrate);
						this.NeedReconnect = true;
					}
					// int.MinValue means no quantizer change. This field has only codec-specific
					// variants, with no generic or 3GPP one.
					int quant = int.MinValue;
					if (ncurVideoOptions.Quant_H264 != changed.Quant_H264)
					{
						quant = changed.Quant_H264;
					}
					else if (ncurVideoOptions.Quant_MJPEG != changed.Quant_MJPEG)
					{
						quant = changed.Quant_MJPEG;
					}
					else if (ncurVideoOptions.Quant_MPEG4 != changed.Quant_MPEG4)
					{
						quant = changed.Quant_MPEG4;
					}
					if (quant != int.MinValue)
					{
						stringBuilder.AppendFormat("&StreamProfile.I{0}.Video.Quality.Quant={1}", i, quant);
					}
				}
			}
			finally
			{
				ncurVideoOptions.ProfileIndex = currentProfileIndex;
				changed.ProfileIndex = changedProfileIndex;
			}
			if (ncurVideoOptions.AudioFormat != changed.AudioFormat)
			{
				// Only PCMU, PCMA and AMR add an encoding value. Any other format adds nothing,
				// but a reboot is still requested.
				switch (changed.AudioFormat)
				{
				case StreamFormat.PCMU:
					stringBuilder.AppendFormat("&Audio.AudioSource.A0.AudioEncoding={0}", "g.711_u-law");
					break;
				case StreamFormat.PCMA:
					stringBuilder.AppendFormat("&Audio.AudioSource.A0.AudioEncoding={0}", "g.711_a-law");
					break;
				case StreamFormat.AMR:
					stringBuilder.AppendFormat("&Audio.AudioSource.A0.AudioEncoding={0}", "AMR");
					break;
				}
				this.NeedReboot = true;
			}
			if (ncurVideoOptions.AudioInputGain != changed.AudioInputGain)
			{
				stringBuilder.AppendFormat("&Audio.AudioSource.A0.AudioInputGain={0}", changed.AudioInputGain);
			}
			if (ncurVideoOptions.AudioOutputGain != changed.AudioOutputGain)
			{
				stringBuilder.AppendFormat("&Audio.AudioSource.A0.AudioOutputGain={0}", changed.AudioOutputGain);
			}
			if (ncurVideoOptions.AudioOn != changed.AudioOn)
			{
				stringBuilder.AppendFormat("&StreamProfile.I0.Audio.Enabled={0}", changed.AudioOn ? "on" : "off");
				this.NeedReboot = true;
			}
			// Strips the unit from the caller's object itself, so "50Hz" is compared and sent as
			// "50".
			changed.Lighting_string = changed.Lighting_string.Replace("Hz", "");
			if (changed.Lighting_string != this.curVideoOptions.Lighting_string)
			{
				stringBuilder.AppendFormat("&ImageSource.I0.Sensor.PowerFrequency={0}", changed.Lighting_string);
			}
			if (changed.Flip != this.curVideoOptions.Flip)
			{
				stringBuilder.AppendFormat("&ImageSource.I0.Sensor.Flip={0}", changed.Flip);
			}
			if (changed.Mirror != this.curVideoOptions.Mirror)
			{
				stringBuilder.AppendFormat("&ImageSource.I0.Sensor.Mirror={0}", changed.Mirror);
			}
			if (changed.WhiteBalance != this.curVideoOptions.WhiteBalance)
			{
				stringBuilder.AppendFormat("&ImageSource.I0.Sensor.WhiteBalance={0}", changed.WhiteBalance);
			}
			if (changed.BLC != this.curVideoOptions.BLC)
			{
				stringBuilder.AppendFormat("&ImageSource.I0.Sensor.BackLightCompensate={0}", changed.BLC ? "on" : "off");
			}
			// The LED setting is considered only when the current options have a value. It is sent
			// when the two nullable values differ in value or in presence.
			bool? ledIndicator = this.curVideoOptions.LedIndicator;
			if (ledIndicator != null)
			{
				ledIndicator = this.curVideoOptions.LedIndicator;
				bool? changedLedIndicator = changed.LedIndicator;
				if (!(ledIndicator.GetValueOrDefault() == changedLedIndicator.GetValueOrDefault() & ledIndicator != null == (changedLedIndicator != null)))
				{
					stringBuilder.AppendFormat(string.Format("&General.LedIndicator.Enabled={0}", changed.LedIndicator.Value ? "yes" : "no"), Array.Empty<object>());
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Builds the parameter string for megapixel models. N37210 models return the profile
		/// string at once. N13102 models replace anything built so far with the single-stream
		/// string and then go on through the indexed checks. The indexed layout is I0 = H264, I1 =
		/// MPEG4, I2 = MJPEG and I3 = 3GPP, which uses MPEG4 key names.
		/// </summary>
		private string VideoParamsStringMegapixel(NSeriesVideoOptions changed)
		{
			string str = "";
			NSeriesVideoOptions ncurVideoOptions = this.curVideoOptions;
			// On N35110 models the codec is chosen through the video-out switch and the record
			// index. H264 gives on/0, MPEG4 gives off/1, and other formats write nothing.
			if (this.IsN35110Group)
			{
				if (ncurVideoOptions.VideoFormat != changed.VideoFormat)
				{
					StreamFormat videoFormat = changed.VideoFormat;
					if (videoFormat != StreamFormat.H264)
					{
						if (videoFormat == StreamFormat.MPEG4)
						{
							str += "&Image.VideoOut.Enabled=off&ImageSource.RecordIndex=1";
							this.NeedReconnect = true;
						}
					}
					else
					{
						str += "&Image.VideoOut.Enabled=on&ImageSource.RecordIndex=0";
						this.NeedReconnect = true;
					}
				}
				// A frame-rate change on the codec being selected requests a reconnect here,
				// because the I0 FPS check further down does not.
				if ((changed.VideoFormat == StreamFormat.H264 && this.curVideoOptions.FrameRate_H264 != changed.FrameRate_H264) || (changed.VideoFormat == StreamFormat.MJPEG && this.curVideoOptions.FrameRate_MJPEG != changed.FrameRate_MJPEG) || (changed.VideoFormat == StreamFormat.MPEG4 && this.curVideoOptions.FrameRate_MPEG4 != changed.FrameRate_MPEG4) || (changed.VideoFormat == StreamFormat.G3PP && this.curVideoOptions.FrameRate_G3PP != changed.FrameRate_G3PP))
				{
					this.NeedReconnect = true;
				}
			}
			if (this.IsN13102Group)
			{
				str = this.VideoParamsStringN13102Group(changed, false);
			}
			if (this.IsN37210Group)
			{
				str = this.VideoParamsStringN37210Group(changed);
				return str;
			}
			// Commas in the bitrate strings become dots on the caller's object before comparing,
			// so the value compared and the value sent are both normalized.
			changed.Bitrate_string_H264 = changed.Bitrate_string_H264.Replace(",", ".");
			changed.Bitrate_string_MPEG4 = changed.Bitrate_string_MPEG4.Replace(",", ".");
			changed.Bitrate_string_G3PP = changed.Bitrate_string_G3PP.Replace(",", ".");
			if (changed.FrameRate_H264 != this.curVideoOptions.FrameRate_H264)
			{
				str = str + "&Image.I0.FPS=" + changed.FrameRate_H264.ToString();
			}
			if (changed.ResolutionRepresentation_H264 != this.curVideoOptions.ResolutionRepresentation_H264)
			{
				str = str + "&Image.I0.Resolution=" + changed.ResolutionRepresentation_H264;
				this.NeedReconnect = true;
			}
			if (changed.Bitrate_string_H264 != this.curVideoOptions.Bitrate_string_H264)
			{
				str = str + "&Image.I0.H264.Quality.BitRate=" + changed.Bitrate_string_H264;
			}
			if (changed.RateControl_H264 != this.curVideoOptions.RateControl_H264)
			{
				str = str + "&Image.I0.H264.Quality.Mode=" + changed.RateControl_H264;
			}
			if (changed.Quant_H264 != this.curVideoOptions.Quant_H264)
			{
				str = str + "&Image.I0.H264.Quality.Quant=" + changed.Quant_H264.ToString();
			}
			if (changed.FrameRate_MPEG4 != this.curVideoOptions.FrameRate_MPEG4)
			{
				str = str + "&Image.I1.FPS=" + changed.FrameRate_MPEG4.ToString();
			}
			if (changed.ResolutionRepresentation_MPEG4 != this.curVideoOptions.ResolutionRepresentation_MPEG4)
			{
				str = str + "&Image.I1.Resolution=" + changed.ResolutionRepresentation_MPEG4;
				this.NeedReconnect = true;
			}
			if (changed.Bitrate_string_MPEG4 != this.curVideoOptions.Bitrate_string_MPEG4)
			{
				str = str + "&Image.I1.MPEG4.Quality.BitRate=" + changed.Bitrate_string_MPEG4;
			}
			if (changed.RateControl_MPEG4 != this.curVideoOptions.RateControl_MPEG4)
			{
				str = str + "&Image.I1.MPEG4.Quality.Mode=" + changed.RateControl_MPEG4;
			}
			if (changed.Quant_MPEG4 != this.curVideoOptions.Quant_MPEG4)
			{
				str = str + "&Image.I1.MPEG4.Quality.Quant=" + changed.Quant_MPEG4.ToString();
			}
			if (changed.FrameRate_MJPEG != this.curVideoOptions.FrameRate_MJPEG)
			{
				str = str + "&Image.I2.FPS=" + changed.FrameRate_MJPEG.ToString();
			}
			if (changed.ResolutionRepresentation_MJPEG != this.curVideoOptions.ResolutionRepresentation_MJPEG)
			{
				str = str + "&Image.I2.Resolution=" + changed.ResolutionRepresentation_MJPEG;
			}
			if (changed.RateControl_MJPEG != this.curVideoOptions.RateControl_MJPEG)
			{
				str = str + "&Image.I2.MJPEG.Quality.Mode=" + changed.RateControl_MJPEG;
			}
			if (changed.Quant_MJPEG != this.curVideoOptions.Quant_MJPEG)
			{
				str = str + "&Image.I2.MJPEG.Quality.Quant=" + changed.Quant_MJPEG.ToString();
			}
			if (changed.KeyInterval_G3PP != this.curVideoOptions.KeyInterval_G3PP)
			{
				str = str + "&Image.I3.MPEG4.IPInterval.Value=" + changed.KeyInterval_G3PP.ToString();
			}
			if (changed.KeyInterval_MPEG4 != this.curVideoOptions.KeyInterval_MPEG4)
			{
				str = str + "&Image.I1.MPEG4.IPInterval.Value=" + changed.KeyInterval_MPEG4.ToString();
			}
			if (changed.KeyInterval_H264 != this.curVideoOptions.KeyInterval_H264)
			{
				str = str + "&Image.I0.H264.IPInterval.Value=" + changed.KeyInterval_H264.ToString();
			}
			if (changed.FrameRate_G3PP != this.curVideoOptions.FrameRate_G3PP)
			{
				str = str + "&Image.I3.FPS=" + changed.FrameRate_G3PP.ToString();
			}
			if (changed.ResolutionRepresentation_G3PP != this.curVideoOptions.ResolutionRepresentation_G3PP)
			{
				str = str + "&Image.I3.Resolution=" + changed.ResolutionRepresentation_G3PP;
				this.NeedReconnect = true;
			}
			if (changed.Bitrate_string_G3PP != this.curVideoOptions.Bitrate_string_G3PP)
			{
				str = str + "&Image.I3.MPEG4.Quality.BitRate=" + changed.Bitrate_string_G3PP;
			}
			if (changed.RateControl_G3PP != this.curVideoOptions.RateControl_G3PP)
			{
				str = str + "&Image.I3.MPEG4.Quality.Mode=" + changed.RateControl_G3PP;
			}
			if (changed.Quant_G3PP != this.curVideoOptions.Quant_G3PP)
			{
				str = str + "&Image.I3.MPEG4.Quality.Quant=" + changed.Quant_G3PP.ToString();
			}
			if (changed.RtspPort != this.curVideoOptions.RtspPort)
			{
				str = str + "&General.Network.RTSP.Port=" + changed.RtspPort.ToString();
			}
			if (changed.Flip != this.curVideoOptions.Flip)
			{
				str = str + "&ImageSource.I0.Sensor.Flip=" + changed.Flip;
			}
			if (changed.Mirror != this.curVideoOptions.Mirror)
			{
				str = str + "&ImageSource.I0.Sensor.Mirror=" + changed.Mirror;
			}
			if (changed.NightMode != this.curVideoOptions.NightMode)
			{
				str = str + "&ImageSource.I0.Sensor.NightMode=" + changed.NightMode;
			}
			if (changed.Lighting_string != this.curVideoOptions.Lighting_string)
			{
				str = str + "&ImageSource.I0.Sensor.Lighting=" + changed.Lighting_string;
			}
			if (changed.WhiteBalance != this.curVideoOptions.WhiteBalance)
			{
				str = str + "&ImageSource.I0.Sensor.WhiteBalance=" + changed.WhiteBalance;
			}
			if (changed.BLC != this.curVideoOptions.BLC)
			{
				str = str + "&ImageSource.I0.Sensor.BackLightCompensate=" + (changed.BLC ? "on" : "off");
			}
			// Sent only when the current type is known (not -1), the new value is between 0 and
			// the largest value in LedIrLightingTypes, and the two differ. The key is found by
			// reverse lookup; if no entry has that value, nothing is added.
			if (this.curVideoOptions.LedIrLightingType != -1 && changed.LedIrLightingType > -1 && changed.LedIrLightingType <= NSeriesVideoOptions.LedIrLightingTypes.Values.Max<int>() && this.curVideoOptions.LedIrLightingType != changed.LedIrLightingType)
			{
				foreach (KeyValuePair<string, int> keyValuePair in NSeriesVideoOptions.LedIrLightingTypes)
				{
					if (keyValuePair.Value == changed.LedIrLightingType)
					{
						str = str + "&ImageSource.I0.IR.Type=" + keyValuePair.Key;
						break;
					}
				}
			}
			// Turning audio off always sends "Off". Turning it on sends an encoding only when the
			// format also changed. The space in the G.711 names is already written as %20.
			if (changed.AudioOn != this.curVideoOptions.AudioOn || changed.AudioFormat != this.curVideoOptions.AudioFormat)
			{
				if (changed.AudioOn)
				{
					if (changed.AudioFormat != this.curVideoOptions.AudioFormat)
					{
						StreamFormat audioFormat = changed.AudioFormat;
						if (audioFormat != StreamFormat.PCMA && audioFormat != StreamFormat.PCMU)
						{
							if (audioFormat != StreamFormat.AMR)
							{
								if (audioFormat == StreamFormat.NONE)
								{
									str += "&Audio.AudioSource.A0.AudioEncoding=Off";
								}
							}
							else
							{
								str += "&Audio.AudioSource.A0.AudioEncoding=AMR Audio";
							}
						}
						else
						{
							str = str + "&Audio.AudioSource.A0.AudioEncoding=" + ((changed.AudioFormat == StreamFormat.PCMU) ? "g.711%20u-law" : ((changed.AudioFormat == StreamFormat.PCMA) ? "g.711%20a-law" : ""));
						}
					}
				}
				else
				{
					str += "&Audio.AudioSource.A0.AudioEncoding=Off";
				}
			}
			if (changed.AudioBitrate != this.curVideoOptions.AudioBitrate)
			{
				str = str + "&Audio.AudioSource.A0.AudioCodecBitRate=" + changed.AudioBitrate;
			}
			if (changed.AudioFullDuplex != this.curVideoOptions.AudioFullDuplex)
			{
				str = str + "&Audio.AudioSource.A0.AudioMode=" + (changed.AudioFullDuplex ? "full" : "half");
			}
			return str;
		}

		/// <summary>
		/// Always writes the codec selection and that codec's quality mode, quantizer and bitrate,
		/// whether or not they changed. MJPEG and H264 have their own branches; every other format
		/// falls through to MPEG4. Each branch sets NeedReconnect.
		/// </summary>
		private string VideoParamsStringN13102Group(NSeriesVideoOptions options, bool doDisconnect = false)
		{
			string codecName = string.Empty;
			StringBuilder stringBuilder = new StringBuilder();
			string rateControl = "auto";
			int quant = 0;
			string bitrate = string.Empty;
			StreamFormat videoFormat = options.VideoFormat;
			if (videoFormat != StreamFormat.H264)
			{
				if (videoFormat != StreamFormat.MJPEG)
				{
					stringBuilder.Append("&Image.I0.UMEDIA=video.3gp&Image.I0.MMEDIA=multicast.3gp&Image.I0.Codec=MPEG4");
					rateControl = options.RateControl_MPEG4;
					quant = options.Quant_MPEG4;
					bitrate = options.Bitrate_string_MPEG4;
					codecName = "MPEG4";
					this.NeedReconnect = true;
				}
				else
				{
					stringBuilder.Append("&Image.I0.UMEDIA=video.mjpg&Image.I0.MMEDIA=multicast.mjpg&Image.I0.Codec=MJPEG");
					rateControl = options.RateControl_MJPEG;
					quant = options.Quant_MJPEG;
					bitrate = options.Bitrate_string_MJPEG;
					codecName = "MJPEG";
					this.NeedReconnect = true;
				}
			}
			else
			{
				stringBuilder.Append("&Image.I0.UMEDIA=video.h264&Image.I0.MMEDIA=multicast.h264&Image.I0.Codec=H264");
				rateControl = options.RateControl_H264;
				quant = options.Quant_H264;
				bitrate = options.Bitrate_string_H264;
				codecName = "H264";
				this.NeedReconnect = true;
			}
			if (this.curVideoOptions.ResolutionRepresentation != options.ResolutionRepresentation)
			{
				stringBuilder.Append("&Image.I0.Resolution=");
				stringBuilder.Append(options.ResolutionRepresentation);
			}
			if (this.curVideoOptions.FrameRate != options.FrameRate)
			{
				// Index {1} is used twice, so a frame rate of 15 with H264 gives
				// "&Image.I0.FPS=15&Image.I0.H264.FPS=15".
				stringBuilder.AppendFormat("&Image.I0.FPS={1}&Image.I0.{0}.FPS={1}", codecName, options.FrameRate);
			}
			stringBuilder.AppendFormat("&Image.I0.{0}.Quality.Mode={1}", codecName, rateControl);
			stringBuilder.AppendFormat("&Image.I0.{0}.Quality.Quant={1}", codecName, quant);
			stringBuilder.AppendFormat("&Image.I0.{0}.Quality.BitRate={1}", codecName, bitrate);
			// Disconnects only when the caller asks and NeedReconnect reads true. The megapixel
			// builder passes false.
			if (this.NeedReconnect & doDisconnect)
			{
				this.Disconnect();
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Maps a stored quality byte to a rate-control mode. 1 gives vbr, 2 gives cbr, and 0 or
		/// any other byte gives auto.
		/// </summary>
		private static string ByteToQuality(byte quality)
		{
			switch (quality)
			{
			case 0:
				return "auto";
			case 1:
				return "vbr";
			case 2:
				return "cbr";
			default:
				return "auto";
			}
		}

		public override IAMTextOverlay GetOSDConfig()
		{
			// Returns a clone, so a caller that edits the result does not change the stored
			// overlay.
			return ((curTextOverlay != null) ? ((TextOverlay)curTextOverlay.Clone()) : null);
		}

		/// <summary>
		/// Stores a clone of the overlay and copies each visibility flag into the type-specific
		/// parameters as 1 or 0, creating those parameters if they are missing. Always returns
		/// HHERR_NOERROR.
		/// </summary>
		public override HHERR_CODE SetOSDConfig(IAMTextOverlay options)
		{
			HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
			curTextOverlay = (TextOverlay)options.Clone();
			if (cameraTypeSpecificParameters == null)
			{
				cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
			}
			cameraTypeSpecificParameters.DateOSD = Convert.ToByte(curTextOverlay.IsVisibleDate);
			cameraTypeSpecificParameters.TimeOSD = Convert.ToByte(curTextOverlay.IsVisibleTime);
			cameraTypeSpecificParameters.WeekOSD = Convert.ToByte(curTextOverlay.IsVisibleWeek);
			cameraTypeSpecificParameters.TitleOSD = Convert.ToByte(curTextOverlay.IsVisibleTitle);
			cameraTypeSpecificParameters.BitrateOSD = Convert.ToByte(curTextOverlay.IsVisibleBitrate);
			cameraTypeSpecificParameters.Title = curTextOverlay.Title;
			return result;
		}

		public override void ConfigureVideo(object settings)
		{
			SetVideoConfig((NSeriesVideoOptions)settings);
		}

		public override bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
		{
			form = null;
			// No form is handed out while a settings change is in progress.
			if (isChangingSettings)
			{
				return false;
			}
			try
			{
				switch (type)
				{
				case SettingsCategory.VideoOptions:
				{
					NSeriesVideoOptions nseriesVideoOptions = (NSeriesVideoOptions)GetVideoConfig();
					if (nseriesVideoOptions != null)
					{
						// Megapixel cameras get their own video form. If GetVideoConfig returns
						// null, no form is built and false is returned.
						if (cameraSubtype == CameraSubtype.Megapixel)
						{
							form = new VideoSetMegapixelForm(nseriesVideoOptions, this);
						}
						else
						{
							form = new VideoSetForm(nseriesVideoOptions, this);
						}
					}
					if (form == null)
					{
						return false;
					}
					form.SaveSettingsNeeded += SaveSettingsNeeded;
					return true;
				}
				case SettingsCategory.NetworkOptions:
					if (base.TryGetForm(type, out form))
					{
						// The detector port is copied into the network form only for non-megapixel
						// cameras that use the older motion-detector format.
						if (cameraTypeSpecificParameters != null && cameraSubtype != CameraSubtype.Megapixel && !IsMotionDetectorNewFormat)
						{
							((ConnectConfigForm)form).Options.DetectorPort = cameraTypeSpecificParameters.detectorPort;
						}
						return true;
					}
					return false;
				case SettingsCategory.ImageOptions:
					form = new ImageSettingsForm(this);
					((ImageSettingsForm)form).SaveSettingsNeeded += SaveSettingsNeeded;
					return true;
				}
				return base.TryGetForm(type, out form);
			}
			catch (Exception ex)
			{
				// Any failure while building a form is wrapped with the connection and the
				// category that was asked for.
				throw new GetFormException(conString, type, ex);
			}
		}

		/// <summary>
		/// Sends one list request at the given user level. A level other than Viewer that is
		/// refused returns null, so the caller can try another level. At Viewer level, a "401
		/// Unauthorized" message becomes CameraAuthException and any other refusal is rethrown.
		/// </summary>
		internal CameraResponse GetParamsResponse(string parameters, UserSecurityLevelType level, int requestLifetime = 0, NetworkTimeoutAggregator networkTimeouts = null)
		{
			string requestString = GetRequestString(parameters, level);

			HttpWebRequest webRequest = null;
			CameraResponse webResponse = null;
			try
			{
				// Uses the caller's timeout aggregator when one is given, or NetworkTimeouts
				// otherwise. The proxy flag is true when the model is not known yet or
				// IsEmptyWebProxyNeed is set.
				webRequest = HttpSource.GetWebRequest(
					requestString,
					_conString,
					(INetworkTimeoutAggregator)networkTimeouts ?? NetworkTimeouts,
					string.IsNullOrEmpty(_camModel) || IsEmptyWebProxyNeed,
					true,
					"GET");
				webResponse = new CameraResponse(webRequest, _conString, requestLifetime, true, null, default(CancellationToken), true);
			}
			catch (CameraUnauthorizedResponseException ex)
			{
				if (level == UserSecurityLevelType.Viewer)
				{
					if (ex.Message.Contains("401 Unauthorized"))
					{
						throw new CameraAuthException(_conString, ex);
					}

					throw;
				}
			}
			finally
			{
				// Runs on every path, including success. webResponse is still null if the response
				// could not be built.
				webRequest?.Abort(webResponse);
			}

			return webResponse;
		}

		/// <summary>
		/// Tries the cached level first, then Administrator, Operator and Viewer, and caches the
		/// first level that answers OK. For example, if the cached Operator fails and Administrator
		/// fails, Operator is tried again. The last response is returned even when it is null or
		/// not OK.
		/// </summary>
		internal CameraResponse GetParamsResponse(string parameters, int requestLifetime = 0, NetworkTimeoutAggregator networkTimeouts = null)
		{
			CameraResponse paramsResponse = null;
			if (securityLevel != UserSecurityLevelType.Unknown)
			{
				paramsResponse = GetParamsResponse(parameters, securityLevel, requestLifetime, networkTimeouts);
			}
			if (paramsResponse == null || paramsResponse.ResponseCode != HttpStatusCode.OK)
			{
				paramsResponse = GetParamsResponse(parameters, UserSecurityLevelType.Administrator, requestLifetime, networkTimeouts);
				if (paramsResponse != null && paramsResponse.ResponseCode == HttpStatusCode.OK)
				{
					securityLevel = UserSecurityLevelType.Administrator;
				}
				else
				{
					paramsResponse = GetParamsResponse(parameters, UserSecurityLevelType.Operator, requestLifetime, networkTimeouts);
					if (paramsResponse != null && paramsResponse.ResponseCode == HttpStatusCode.OK)
					{
						securityLevel = UserSecurityLevelType.Operator;
					}
					else
					{
						paramsResponse = GetParamsResponse(parameters, UserSecurityLevelType.Viewer, requestLifetime, networkTimeouts);
						if (paramsResponse != null && paramsResponse.ResponseCode == HttpStatusCode.OK)
						{
							securityLevel = UserSecurityLevelType.Viewer;
						}
					}
				}
			}
			return paramsResponse;
		}

		internal string GetRequestString(string parameters, UserSecurityLevelType? level = null)
		{
			string portPart = (_conString.port > 0 && _conString.port != 80) ? string.Format(":{0}", _conString.port) : "";
			return string.Concat(new string[]
			{
				"http://",
				_conString.ip,
				portPart,
				"/cgi-bin/",
				GetQueryUserName(level),
				"/param?action=list",
				parameters
			});
		}

		public override HHERR_CODE FillCamInfo()
		{
			try
			{
				// Asks in one request for the product number and full name, the firmware
				// properties, and the MAC and IP addresses of both the wired and wireless
				// interfaces.
				string props = "&group=General.Brand.ProdNbr&group=General.Brand.ProdFullName&group=Properties.Firmware&group=General.Network.eth0.MACAddress&group=General.Network.eth0.IPAddress&group=General.Network.Wireless.IPAddress&group=General.Network.Wireless.MACAddress";
				FillCamInfo(GetParamsResponse(props, NSeriesConstant.RequestLifetime, null));
				return base.FillCamInfo();
			}
			catch (ThreadAbortException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				// Thread aborts pass through; every other failure is wrapped and tagged "CamInfo".
				throw new CameraParamsReceptionException(_conString, "CamInfo", ex, "", 0);
			}
		}
	}
}
