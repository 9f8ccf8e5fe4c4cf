/*
 * Reads and writes the device's NTP settings with POST calls to action/GetSysNTP and
 * action/SetSysNTP, using a new HttpClient for each call. Each call checks the HTTP status first
 * and then the TFR API status, and only then parses or returns. Other failures, cancellation among
 * them, are wrapped in CameraParamsReceptionException or CameraParamsSetException.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	internal class SysNtpTFRRequest : BaseTFRRequest
	{
		internal SysNtpTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
			: base(conString, networkTimeouts)
		{ }

		internal async Task<TFRDateTimeSettings> GetNtpConfigAsync(string model, CancellationToken cancelToken = default)
		{
			// Created before the request because the parser fills it through ref, and the model is
			// needed for the time-zone index mapping. If a ThreadAbortException is swallowed, this
			// default object is returned.
			var opt = new TFRDateTimeSettings(model);
			try
			{
				using (var client = HttpSource.GetHttpClient(conString, networkTimeouts))
				{
					var resp = await CameraResponse.FromHttpClientAsync(client, GetRequestString("action/GetSysNTP"), HttpMethod.Post, null, null, cancelToken).ConfigureAwait(false);
					// Both checks run before parsing, so an error response is never read as
					// settings.
					CheckHTTPStatusOK(resp); //if not - throw
					CheckTfrApiStatusOK(resp.BodyLinesStr);
					SysNtpTFRJsonAssistant.GetOptionFromJson(resp.BodyLinesStr, ref opt);
					return opt;
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				throw new CameraParamsReceptionException(conString, "GetNtpConfigAsync", e);
			}
			return opt;
		}

		internal async Task SetNtpConfigAsync(TFRDateTimeSettings set, CancellationToken cancelToken = default)
		{
			try
			{
				using (var client = HttpSource.GetHttpClient(conString, networkTimeouts))
				{
					// The body is built inside the try, so an unmapped sync mode is also reported
					// as CameraParamsSetException.
					var content = GetJsonHttpContent(SysNtpTFRJsonAssistant.GetJsonStringForSetRequest(set));
					var resp = await CameraResponse.FromHttpClientAsync(client, GetRequestString("action/SetSysNTP"), HttpMethod.Post, content, null, cancelToken).ConfigureAwait(false);
					CheckHTTPStatusOK(resp); //if not - throw
					CheckTfrApiStatusOK(resp.BodyLinesStr);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				throw new CameraParamsSetException(conString, "SetNtpConfigAsync", e);
			}
		}
	}
}
