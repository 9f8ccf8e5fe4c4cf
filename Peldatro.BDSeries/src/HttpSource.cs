/*
 * Extends the generic HTTP video source. After the base constructor runs, it asks the camera for
 * its MJPEG port through param.cgi, writes that port into streamInfo.Port and sets a "--" boundary
 * prefix. Any failure, including a missing port key, is rethrown as HttpSourceCreateException, and
 * the request is always aborted.
 */
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using System;
using System.Net;
using System.Threading;
using VideoSource;

namespace Peldatro.BDSeries
{
    internal class HttpSource : Peldatro.WebSourceView.HttpSource
    {
        public HttpSource(string source, ConString connectingParams, StreamInfo streamInfo)
            : base(source, connectingParams, streamInfo)
        {
            HttpWebRequest request = null;
            try
            {
                // The port suffix is added only when connectingParams.port is above zero, so a
                // port of 0 leaves the scheme's default HTTP port.
                request = GetWebRequest("http://" + connectingParams.ip + (connectingParams.port > 0 ? ":" + connectingParams.port.ToString() : "") + "/cgi-bin/admin/param.cgi?action=list&group=Network.HTTP.MjpegPort", connectingParams, true, true, 100000, "GET");
                CameraResponse response = new CameraResponse(request, null, 0, true, null, default(CancellationToken), true);
                if (response.BodyLines.ContainsKey("root.network.http.mjpegport"))
                {
                    streamInfo.Port = Convert.ToInt32(response.BodyLines["root.network.http.mjpegport"]);
                    boundaryPrefix = "--";
                }
                else
                {
                    throw new CameraParamsReceptionException(connectingParams, "MjpegPort", "");
                }
            }
            catch (Exception ex)
            {
                throw new HttpSourceCreateException(connectingParams, ex);
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }
        }
    }
}
