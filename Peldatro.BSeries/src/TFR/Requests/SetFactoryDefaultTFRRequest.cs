/*
 * Resets device settings to factory defaults. It encodes the config's request body as UTF-8 JSON,
 * POSTs it to action/SetFactoryDefault with HttpWebRequest, and checks the response status. On
 * failure it aborts the request and wraps the error in SetDefaultCameraParameterException, except
 * for ThreadAbortException.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
    class SetFactoryDefaultTFRRequest : BaseTFRRequest
    {
        internal SetFactoryDefaultTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts) { }

        #region Internal

        internal void SetDefaultParams(SetDefaultTFRConfig config)
        {
            HttpWebRequest req = null;
            // The body is encoded before the try block, so an exception from GetReguestBody
            // reaches the caller unwrapped.
            byte[] data = Encoding.UTF8.GetBytes(config.GetReguestBody());
            try
            {
                req = HttpSource.GetWebRequest(GetRequestString("action/SetFactoryDefault"), conString, networkTimeouts, true, true, "POST");
                req.ContentType = "application/json";
                // ContentLength is the UTF-8 byte count, which differs from the string length when
                // the body contains non-ASCII text.
                req.ContentLength = data.Length;

                using (var stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }

                using HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                CheckResponceStatusOK(resp);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // req is still null here if GetWebRequest itself threw.
                req?.Abort();
                throw new SetDefaultCameraParameterException(conString, ex);
            }
        }

        #endregion
    }
}
