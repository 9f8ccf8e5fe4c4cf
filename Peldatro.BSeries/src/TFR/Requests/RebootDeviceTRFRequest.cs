/*
 * Sends a reboot command to the device as a JSON POST to action/RebootDevice and verifies the
 * reply. Reboot builds the body, writes it to the request stream, then reads the response lines
 * and hands them with the response to the base class status check. Any failure other than a thread
 * abort cancels the pending request and is rethrown as CameraRebootException carrying the
 * connection string.
 */
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	/// <summary>
	/// Перезагрузка устройства
	/// </summary>
	internal class RebootDeviceTRFRequest: BaseTFRRequest
	{
		public RebootDeviceTRFRequest (ConString conString, INetworkTimeoutAggregator networkTimeouts) : base (conString, networkTimeouts) { }

		public void Reboot()
		{
			HttpWebRequest webReq = null;
			var json = new JObject
			{
				new JProperty ("operator", "RebootDevice"),
				new JProperty ("info", new JObject { new JProperty ("IsRebootDevice", 1) } )
			};
			// The body is encoded before the request is created so ContentLength can be set to the
			// exact byte count before anything is written.
			var postBytes = Encoding.UTF8.GetBytes (json.ToString());
			try
			{
				webReq = HttpSource.GetWebRequest (GetRequestString ("action/RebootDevice"), conString, networkTimeouts, true, true, "POST");
				webReq.ContentType = "application/json";
				webReq.ContentLength = postBytes.Length;
				using (Stream streamWrite = webReq.GetRequestStream())
				{
					streamWrite.Write (postBytes, 0, postBytes.Length);
					streamWrite.Close();
				}
				using (HttpWebResponse response = (HttpWebResponse)webReq.GetResponse())
				{
					var respBodyLines = GetResponceBodyLines (response);
					CheckResponceStatusOK (response, respBodyLines);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				// webReq is still null if creating the request itself failed, so Abort is only
				// called on a request that exists.
				if (webReq != null) webReq.Abort();
				throw new Peldatro.Camera.CameraRebootException (this.conString, ex);
			}
		}
	}
}
