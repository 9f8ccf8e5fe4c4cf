/*
 * Drives a camera's alarm output through the alarmoutstate_cgi endpoint. Matching asynchronous and
 * blocking methods build the same set request from the connection settings, and every failure
 * except cancellation becomes a CameraParamsSetException.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSSeries.CgiRequests
{
   public class AlarmoutstateCgiRequest : BaseHttpRequest
   {
      public string IpAddPort
      {
         get
         {
            // The port suffix is added only for a positive port: host "cam" with port 8080 gives
            // "cam:8080", and with port 0 it gives just "cam".
            return conString.ip + (conString.port > 0 ? ":" + conString.port : "");
         }
      }

      public AlarmoutstateCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
      {

      }
      
      public async Task SetOutputPinStateAsync(bool close, int numberContact = 0, CancellationToken token = default)
      {
         Peldatro.WebSourceView.CameraResponse resp;
         try
         {
            var action = "alarmoutstate_cgi";
            // Login and password are URI-escaped; close = true sends state=off and close = false
            // sends state=on.
            resp = await Peldatro.WebSourceView.HttpSource.GetResponseAsync(
                 new Uri(string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                 conString.Host, action, "set", Uri.EscapeDataString(conString.login), Uri.EscapeDataString(conString.password), conString.channel) + "&state=" + (close ? "off" : "on")), conString, networkTimeouts, cancelToken: token).ConfigureAwait(false);
         }
         catch (OperationCanceledException)
         {
            // Cancellation and thread aborts pass through unchanged so callers can tell them apart
            // from a failed request; any other error is wrapped, with the original as the inner
            // exception.
            throw;
         }
         catch (ThreadAbortException)
         {
            throw;
         }
         catch (Exception ex)
         {
            throw new CameraParamsSetException(conString, "OutputPinsConfig", ex);
         }

         // A missing response or any status other than 200 OK also counts as a failure, wrapped
         // without an inner exception.
         if (resp == null || resp.ResponseCode != HttpStatusCode.OK)
            throw new CameraParamsSetException(conString, "OutputPinsConfig");
      }

      public void SetOutputPinState(bool close, int numberContact = 0, CancellationToken token = default)
      {
         Peldatro.WebSourceView.CameraResponse resp;
         try
         {
            var action = "alarmoutstate_cgi";
            // This is the blocking twin of the asynchronous method; it passes the URL as a string
            // instead of a Uri.
            resp = Peldatro.WebSourceView.HttpSource.GetCameraResponse(
                 string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                 conString.Host, action, "set", Uri.EscapeDataString(conString.login), Uri.EscapeDataString(conString.password), conString.channel) + "&state=" + (close ? "off" : "on"), conString, networkTimeouts, cancelToken: token);
         }
         catch (OperationCanceledException)
         {
            throw;
         }
         catch (ThreadAbortException)
         {
            throw;
         }
         catch (Exception ex)
         {
            throw new CameraParamsSetException(conString, "OutputPinsConfig", ex);
         }

         if (resp == null || resp.ResponseCode != HttpStatusCode.OK)
            throw new CameraParamsSetException(conString, "OutputPinsConfig");
      }
   }
}
