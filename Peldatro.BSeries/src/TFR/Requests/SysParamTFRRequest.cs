/*
 * Reads the device's system parameters (name, device ID, model, version) and sets its system name.
 * The reads come in a synchronous HttpWebRequest version and an async HttpClient version, and both
 * share GetOptionFromJson. OperationCanceledException passes through the reads unchanged, while
 * other errors are wrapped in the camera exception types.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	/// <summary>
	/// Пока что это, в первую очередь, DEV TFR10 
	/// </summary>
	internal class SysParamTFRRequest : BaseTFRRequest
	{
		internal SysParamTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
			:base(conString, networkTimeouts)
		{ }

		/// <summary>
		/// The request is aborted in finally after either success or failure, so the connection is
		/// released on both paths.
		/// </summary>
		internal IAMSysOptions GetSysConfig(CancellationToken token = default)
		{
			HttpWebRequest webRequest = null;
			BSeriesSystemOptions options = null;

			try
			{
				webRequest = HttpSource.GetWebRequest(GetRequestString("action/GetSysParam"), conString, networkTimeouts, true, true);
				var resp = new CameraResponse(webRequest, conString, 0, true, null, token, true);
				options = GetOptionFromJson(resp.BodyLinesStr);
			}
			catch (OperationCanceledException)
			{ throw; }
			catch (Exception e)
			{
				throw new CameraParamsReceptionException(conString, "GetSysConfig", e);
			}
			finally
			{
				webRequest?.Abort();
			}
			return options;
		}

		/// <summary>
		/// Async version of GetSysConfig. The client is disposed as soon as the body is parsed.
		/// </summary>
		internal async Task<IAMSysOptions> GetSysConfigAsync(CancellationToken token = default)
		{
			BSeriesSystemOptions options = null;
			try
			{
				using (var client = HttpSource.GetHttpClient(conString, networkTimeouts))
				{
					var resp = await CameraResponse.FromHttpClientAsync(client, GetRequestString("action/GetSysParam"), HttpMethod.Post, null, null, token)
						.ConfigureAwait(false);
					options = GetOptionFromJson(resp.BodyLinesStr);
				}

			}
			catch (OperationCanceledException)
			{ throw; }
			catch (Exception e)
			{
				throw new CameraParamsReceptionException(conString, "GetSysConfigAsync",e);
			}
			return options;
		}

		/// <summary>
		/// The body is built and encoded outside the try, so an exception thrown while building it
		/// reaches the caller unwrapped.
		/// </summary>
		internal void SetSysConfig(IAMSysOptions options)
		{
			HttpWebRequest webRequest = null;
			var content = Encoding.UTF8.GetBytes(GetJsonStringForSetRequest(options));
			try
			{
				webRequest = HttpSource.GetWebRequest(GetRequestString("action/SetSysParam"), conString, networkTimeouts, true, true);
				webRequest.ContentType = "application/json";
				// ContentLength is the UTF-8 byte count, not the character count. A name in
				// Cyrillic takes two bytes per letter.
				webRequest.ContentLength = content.Length;

				using (Stream stream = webRequest.GetRequestStream())
				{
					stream.Write(content, 0, content.Length);
					stream.Close();
				}

				using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
				{
					CheckResponceStatusOK(webResponse);
				}

			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				// Aborts only on failure. On success the response is disposed by the using block.
				webRequest?.Abort();
				throw new CameraParamsSetException(conString, "IAMSysOptions", e);
			}
		}

		/// <summary>
		/// Only the Name field is sent. ID, model and version are read-only here.
		/// </summary>
		public string GetJsonStringForSetRequest(IAMSysOptions opt)
		{

			//{
			//  "operator": "SetSysParam",
			//  "info": {
			//    "Name": "DKS13"
			//  }
			//}
			var jbody = new JObject(
				new JProperty("operator", "SetSysParam"),
				new JProperty("info", new JObject(
					new JProperty("Name", opt.SysName)
				))
			);
			return jbody.ToString();
		}


		/// <summary>
		/// The options object is created only when the response contains "info". Keys that are
		/// missing leave their defaults unchanged.
		/// </summary>
		public BSeriesSystemOptions GetOptionFromJson(string str)
		{
			BSeriesSystemOptions options = null;
			var jbody = Newtonsoft.Json.Linq.JObject.Parse(str);
			var jinfo = jbody["info"];
			if (jinfo != null)
				options = new BSeriesSystemOptions();

			if (TryGetParameterValue(jinfo,"Name",out string name))
			{
				options.SysName = name;
			}
			// DeviceID arrives as a string and is parsed as a uint. A non-numeric or negative
			// value leaves SysID unset.
			if (TryGetParameterValue(jinfo, "DeviceID", out string stringID) && uint.TryParse(stringID, out uint id))
			{
				options.SysID = id;
			}
			if (TryGetParameterValue(jinfo, "DeviceModel", out string model))
			{
				options.SysModel = model;
			}
			if (TryGetParameterValue(jinfo, "Version", out string ver))
			{
				options.SysVer = ver;
			}
			return options;
		}
	}
}
