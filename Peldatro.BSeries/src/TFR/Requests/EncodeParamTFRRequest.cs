/*
 * Reads the device's current video encoding settings for its two stream profiles.
 * EncodeParamTFRRequest posts to action/GetEncodeParam, checks the response and hands the body to
 * EncodeParamTFRJsonAssistant, which reads the info object. Several settings come back as indices
 * into semicolon-separated option lists that VideoCodingStandart.Distribute provides per model and
 * profile. The model passed at construction therefore decides how those indices are read.
 */
using System;
using System.Net;
using System.Threading;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;
using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.BSeries.Support;
using Newtonsoft.Json.Linq;

namespace Peldatro.BSeries.TFR.Requests
{
	class EncodeParamTFRRequest : BaseTFRRequest
	{
		string model = "";
		public EncodeParamTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, string model) : base(conString, networkTimeouts)
		{
			this.model = model;
		}
		public DeviceProfiles GetAvaliableProfiles()
		{
			HttpWebRequest request = null;

			DeviceProfiles deviceProfiles = new DeviceProfiles(conString);
			try
			{
				// No request body is written; the POST itself asks for the parameters. On failure
				// the request is aborted and the error surfaces as CameraParamsReceptionException.
				request = HttpSource.GetWebRequest(GetRequestString("action/GetEncodeParam"), conString, networkTimeouts, true, true, "POST");

				using (HttpWebResponse rs = (HttpWebResponse)request.GetResponse())
				{
					CheckResponceStatusOK(rs, "");
					deviceProfiles = EncodeParamTFRJsonAssistant.GetAvaliableProfiles(GetResponceBodyLines(rs), model);
					// The assistant creates the profile set without a connection string, so it is
					// attached here.
					deviceProfiles.ConString = conString;
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				if (request != null)
				{
					request.Abort();
				}
				throw new CameraParamsReceptionException(conString, nameof(GetAvaliableProfiles), ex);
			}

			return deviceProfiles;
		}

	}
	class EncodeParamTFRJsonAssistant
	{
		internal static DeviceProfiles GetAvaliableProfiles(string bodyLinesStr, string model)
		{
            DeviceProfiles dp = new DeviceProfiles();
			JToken respToken = JObject.Parse(bodyLinesStr)["info"];
			// Profiles 0 and 1 are always read, and their keys use the suffix _0 or _1.
			dp.Add(GetVideoProfile(model, 0, respToken));
			dp.Add(GetVideoProfile(model, 1, respToken));

			return dp;
		}

		private static VideoProfileInfo GetVideoProfile(string model, int profileNumber, Newtonsoft.Json.Linq.JToken respToken)
		{
			BSeriesProfile prof = new BSeriesProfile(profileNumber.ToString());
			VideoCodingStandart devVC = VideoCodingStandart.Distribute(model,profileIndex:(uint)profileNumber);
			string stringValue;
			int intValue;

			string[] currisVF = devVC.VideoFormatAvailable.Split(';');
			// Each setting is assigned only when its key exists and parses; otherwise the profile
			// keeps its default. Example: a Codec_1 value of "1" picks the second entry of
			// VideoFormatAvailable, which is kept only if it matches a StreamFormat name. An index
			// past the end of the list throws, which becomes CameraParamsReceptionException.
			if (BaseTFRRequest.TryGetParameterValue(respToken, $"Codec_{profileNumber}", out stringValue)
				&& int.TryParse(stringValue, out intValue)
				&& TryParseToStreamFormat(currisVF[intValue], out StreamFormat sf))
				prof.VideoFormat = sf;
			string[] currResolutionAv = devVC.ResolutionAvailable.Split(';');
			if (BaseTFRRequest.TryGetParameterValue(respToken, $"Resolution_{profileNumber}", out stringValue)
				&& int.TryParse(stringValue, out intValue))
				prof.Resolution = new VideoResolution(currResolutionAv[intValue]);
			string[] currRateControlAvailable = devVC.RateControlAvailable.Split(';');

			if (BaseTFRRequest.TryGetParameterValue(respToken, $"BRType_{profileNumber}", out stringValue)
				&& int.TryParse(stringValue, out intValue)
				&& TryParseToRateControl(currRateControlAvailable[intValue], out RateControl rc))
				prof.RateControl = rc;
			// Bitrate and frame rate are taken as raw numbers, not as list indices.
			if (BaseTFRRequest.TryGetParameterValue(respToken, $"BRValue_{profileNumber}", out stringValue)
				&& int.TryParse(stringValue, out intValue))
				prof.Bitrate = intValue;
			if (BaseTFRRequest.TryGetParameterValue(respToken, $"FPS_{profileNumber}", out stringValue)
				&& int.TryParse(stringValue, out intValue))
				prof.FrameRate = intValue;
			if (BaseTFRRequest.TryGetParameterValue(respToken, $"IFrame_{profileNumber}", out stringValue)
				&& int.TryParse(stringValue, out intValue))
			{
				// The model's key-frame interval limits are copied only when the device reports an
				// IFrame value.
				prof.FrameIntervalMax = devVC.KeyIntervalMax;
				prof.FrameIntervalMin = devVC.KeyIntervalMin;
				prof.VideoKeyFrameInterval = intValue;
			}

			return prof;
		}

		/// <summary>
		/// Compares the device's option text with each enum value's GetName. With no match, the out
		/// value is 0, and the false result stops the caller from assigning it.
		/// </summary>
		private static bool TryParseToStreamFormat(string value, out StreamFormat result)
		{
			foreach (StreamFormat sframe in Enum.GetValues(typeof(StreamFormat)))
			{
				if (sframe.GetName() == value)
				{
					result = sframe;
					return true;
				}
			}
			result = 0;
			return false;
		}

		private static bool TryParseToRateControl(string value, out RateControl result)
		{
			foreach (RateControl sframe in Enum.GetValues(typeof(RateControl)))
			{
				if (sframe.GetName() == value)
				{
					result = sframe;
					return true;
				}
			}
			// This fallback only fills the out parameter; the false result keeps it from being
			// used.
			result = RateControl.CBR;
			return false;
		}
	}
}
