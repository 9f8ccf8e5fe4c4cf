/*
 * Reads and sets the device clock through action/GetSysTime and action/SetSysTime, with an async
 * HttpClient version and a synchronous HttpWebRequest version of each. Every call checks the HTTP
 * status and then the TFR API status before parsing or returning. In the set methods,
 * ArgumentInvalidException passes through unchanged and every other error becomes
 * CameraParamsSetException. In the get methods, errors become CameraParamsReceptionException. The
 * synchronous methods abort the web request when they fail.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	internal class SysTimeTFRRequest : BaseTFRRequest
	{
		internal SysTimeTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
			: base(conString, networkTimeouts)
		{ }

		internal async Task<DateTime> GetSysTimeAsync(CancellationToken cancelToken = default)
		{
			// Returned only if a ThreadAbortException is caught. Otherwise the method either
			// returns the parsed time or throws.
			DateTime dateTime = DateTime.MinValue;
			try
			{
				using (var client = HttpSource.GetHttpClient(conString, networkTimeouts))
				{
					// A POST with no body. The operation is chosen by the path alone.
					var resp = await CameraResponse.FromHttpClientAsync(client, GetRequestString("action/GetSysTime"), HttpMethod.Post, null, null, cancelToken).ConfigureAwait(false);
					CheckHTTPStatusOK(resp); //if not - throw
					CheckTfrApiStatusOK(resp.BodyLinesStr);
					return SysTimeTFRJsonAssistant.GetOptionFromJson(resp.BodyLinesStr);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				throw new CameraParamsReceptionException(conString, "GetSysTimeAsync", e);
			}
			return dateTime;
		}

		internal DateTime GetSysTime(CancellationToken cancelToken = default)
		{
			DateTime dateTime = DateTime.MinValue;
			HttpWebRequest webRequest = null;
			try
			{
				webRequest = HttpSource.GetWebRequest(GetRequestString("action/GetSysTime"), conString, networkTimeouts, true, true);
				// Synchronous counterpart of the call above, made through HttpWebRequest.
				var resp = new CameraResponse(webRequest, conString, 0, true, null, cancelToken, true);
				CheckHTTPStatusOK(resp);
				CheckTfrApiStatusOK(resp.BodyLinesStr);
				return SysTimeTFRJsonAssistant.GetOptionFromJson(resp.BodyLinesStr);
			}
			catch (ThreadAbortException) { }
			catch (Exception e)
			{
				// Aborts the request on failure so the connection is not left open.
				webRequest?.Abort();
				throw new CameraParamsReceptionException(conString, "GetSysTimeAsync", e);
			}
			return dateTime;
		}

		internal async Task SetSysTimeAsync(DateTime dateTime, CancellationToken cancelToken = default)
		{
			try
			{
				using (var client = HttpSource.GetHttpClient(conString, networkTimeouts))
				{
					// The JSON body is built inside the try, so an error while building it is
					// wrapped like any other set failure.
					var content = GetJsonHttpContent(SysTimeTFRJsonAssistant.GetJsonStringForSetRequest(dateTime));
					var resp = await CameraResponse.FromHttpClientAsync(client, GetRequestString("action/SetSysTime"), HttpMethod.Post, content, null, cancelToken).ConfigureAwait(false);
					CheckHTTPStatusOK(resp);
					CheckTfrApiStatusOK(resp.BodyLinesStr);
				}
			}
			catch (ThreadAbortException) { }
			catch (ArgumentInvalidException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new CameraParamsSetException(conString, "SetSysTimeAsync", e);
			}
		}

		internal void SetSysTime(DateTime dateTime, CancellationToken cancelToken = default)
		{
			HttpWebRequest webRequest = null;
			// Unlike the async version, the body is encoded before the try, so errors here reach
			// the caller unwrapped.
			var content = Encoding.UTF8.GetBytes(SysTimeTFRJsonAssistant.GetJsonStringForSetRequest(dateTime));
			try
			{
				webRequest = HttpSource.GetWebRequest(GetRequestString("action/SetSysTime"), conString, networkTimeouts, true, true);
				webRequest.ContentType = "application/json";
				// ContentLength must equal the encoded byte count written below.
				webRequest.ContentLength = content.Length;

				using (Stream stream = webRequest.GetRequestStream())
				{
					stream.Write(content, 0, content.Length);
					stream.Close();
				}
				// The response is read only after the body stream is closed, and then the same two
				// status checks run as in the async path.
				var resp = new CameraResponse(webRequest, conString, 0, true, null, cancelToken, true);
				CheckHTTPStatusOK(resp); //if not - throw
				CheckTfrApiStatusOK(resp.BodyLinesStr);
			}
			catch (ThreadAbortException) { }
			catch (ArgumentInvalidException)
			{
				throw;
			}
			catch (Exception e)
			{
				webRequest?.Abort();
				throw new CameraParamsSetException(conString, "SetSysTimeAsync", e);
			}
		}
	}
}
