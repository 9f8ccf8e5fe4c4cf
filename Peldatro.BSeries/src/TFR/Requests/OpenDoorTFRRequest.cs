/*
 * Asks the device to open its door. A blocking and an async variant send the same JSON body,
 * {"operator":"OpenDoor","info":{"status":1}}, to action/OpenDoor. Both check the reply only for
 * the disabled remote-opening case, and both wrap failures in CameraParamsSetException.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using VideoSource;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.BSeries.Support;
using Newtonsoft.Json.Linq;

namespace Peldatro.BSeries.TFR.Requests
{
	class OpenDoorTFRRequest : BaseTFRRequest
	{
		public OpenDoorTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
		{ }

		public void OpenDoor()
		{
			HttpWebRequest request = null;
			JObject requestJson = new JObject(new JProperty("operator", "OpenDoor"),
												new JProperty("info", new JObject(new JProperty("status", 1))));

			byte[] strByte = System.Text.Encoding.UTF8.GetBytes(requestJson.ToString());
			try
			{
				request = HttpSource.GetWebRequest(GetRequestString("action/OpenDoor"), conString, networkTimeouts, true, true, "POST");
				request.ContentType = "application/json";
				// ContentLength must equal the bytes written below, so it uses the encoded array's
				// length.
				request.ContentLength = strByte.Length;


				using (Stream newStream = request.GetRequestStream())
				{
					newStream.Write(strByte, 0, strByte.Length);
					newStream.Close();
				}

				// The response is read only after the body stream is closed, and only its body is
				// kept.
				CameraResponse rs = new CameraResponse(request, onlyGetBody: true);
				if (CheckAccessModeNotEnabledCode(rs.BodyLinesStr))
				{
					throw new SettingNotEnabledException(Peldatro.BSeries.Messages.AccessModeRemoteOpening);
				}

			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				if (request != null)
				{
					request.Abort();
				}
				throw new CameraParamsSetException(conString, nameof(OpenDoor), ex);
			}
		}

		public async Task OpenDoorAsync(CancellationToken token)
		{
			try
			{
				JObject requestJson = new JObject(new JProperty("operator", "OpenDoor"),
													new JProperty("info", new JObject(new JProperty("status", 1))));
				using (HttpClient httpClient = HttpSource.GetHttpClient(conString, networkTimeouts, reuseSocket: true))
				using (HttpContent httpContent = new StringContent(requestJson.ToString(), System.Text.Encoding.UTF8, "application/json"))
				{
					// The final true is onlyGetBody, as in the blocking variant.
					CameraResponse rs = await CameraResponse.FromHttpClientAsync(httpClient, GetRequestString("action/OpenDoor"), HttpMethod.Post, httpContent, null, token, true).ConfigureAwait(false);
					if (CheckAccessModeNotEnabledCode(rs.BodyLinesStr))
					{
						throw new SettingNotEnabledException(Peldatro.BSeries.Messages.AccessModeRemoteOpening);
					}
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new CameraParamsSetException(conString, nameof(OpenDoorAsync), ex);
			}
		}

		bool CheckAccessModeNotEnabledCode(string bodyLinesStr)
		{
			// Returns true only for code 465 when info.Detail is exactly "Not Remote Open Type".
			// Short-circuiting means JObject.Parse runs only when the code is 465. Other codes,
			// including errors, are not reported by this check.
			return TryGetParameterValue(bodyLinesStr, "code", out int code) &&
					code == 465 &&
					TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string detail) &&
					detail == "Not Remote Open Type";
		}

	}

}
