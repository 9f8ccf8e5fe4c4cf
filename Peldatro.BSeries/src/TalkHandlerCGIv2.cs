/*
 * Adapts the raw-socket talk handler to a device variant with a different CGI path, fixed
 * audio/basic content and "#error" failure lines. Before the base class opens its socket, it
 * updates the device's audio receiver-timeout parameter through a separate HTTP request. Audio
 * chunks are then sent bare, without the boundary marker the base class appends.
 */
using System;
using System.Text;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using VideoSource;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries
{
    public class TalkHandlerCGIv2 : TalkHandlerCGIv1
    {
        public TalkHandlerCGIv2(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }

        #region overrides

        protected override void OpenDeviceConnection()
        {
            try
            {
                // If this update fails, the error is wrapped as TalkHandlerInitException and the
                // base open never runs, so no socket is created.
                SetReceiverTimeout(9999);
            }
            catch (Exception ex)
            {
                throw new TalkHandlerInitException(conString, ex);
            }
            base.OpenDeviceConnection();
        }

        /// <summary>
        /// Same locking and return value as the base method, without the boundary write, since this
        /// request declares no boundary.
        /// </summary>
        protected override int SendSoundOverSocket(byte[] content, int length, int offset = 0)
        {
            int sent = 0;
            lock (socketLocker)
            {
                if (socket != null)
                {
                    sent = socket.Send(content, offset, length, System.Net.Sockets.SocketFlags.None);
                }
            }

            return sent;
        }

        protected override string GetRequestString(ConString conString, long contentLength)
        {
            string authCode = Convert.ToBase64String(Encoding.Default.GetBytes(conString.login + ":" + conString.password));

            // Content-Type is fixed at audio/basic whatever the output format, and Content-Length
            // still uses the value passed in by the base open.
            string requestString = String.Format(
                "POST /cgi-bin/audio/transmit.cgi HTTP/1.0\r\n" +
                "Content-Type: audio/basic\r\n" +
                "Content-Length: {0}\r\n" +
                "Connection: Keep-Alive\r\n" +
                "Cache-Control: no-cache\r\n" +
                "Authorization: Basic {1}\r\n" +
                "\r\n", contentLength, authCode);

            return requestString;
        }

        /// <summary>
        /// Same throwing rule as the base method, but a failure line is one containing "#error",
        /// matched case-insensitively.
        /// </summary>
        protected override void ParseDeviceResponse(string[] responseLines, System.Net.HttpStatusCode httpCode)
        {
            foreach (var responseLine in responseLines)
            {
                if (responseLine.ToLower().Contains("#error"))
                {
                    var ex = new UnexpectedDeviceResponse(conString, httpCode, responseLine);
                    if (responseLine.ToLower().Contains("busy"))
                    {
                        throw new TalkInitException(conString, ex, true);
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sends a param.cgi update setting root.Audio.ReceiverTimeout to the given value, then
        /// logs the reply body and the elapsed milliseconds. The finally block aborts the request
        /// whether or not reading the reply succeeded; exceptions still reach the caller.
        /// </summary>
        private void SetReceiverTimeout(int timeoutMs)
        {
            System.Net.HttpWebRequest webRequest = null;

            try
            {
                var start = DateTime.Now;
                var name = "root.Audio.ReceiverTimeout";
                webRequest = HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/param.cgi?action=update&{1}={2}", conString.HttpHost, name, timeoutMs),
                    conString, networkTimeouts, true, true);
                var cameraResponse = new CameraResponse(webRequest, conString, 0);
                log.DebugFormat(LogMessages.Log_TalkTrySetReceiverTimeout, timeoutMs, name, conString.HttpHost, (DateTime.Now - start).TotalMilliseconds,
                    cameraResponse.BodyLinesStr);
            }
            finally
            {
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
            }
        }

        #endregion
    }
}
