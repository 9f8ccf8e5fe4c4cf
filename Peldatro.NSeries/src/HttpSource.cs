/*
 * Builds an HTTP-based video source for an NSeries camera and, before streaming, checks the
 * camera's viewer slots and RTSP state through parameter queries. The constructor calls
 * GetConnectingCount first, which throws when the viewer count has reached the camera's maximum.
 * It then calls IsRTSPEnabled; when RTSP is on and the camera reports that setting, SetRTSPEnabled
 * switches RTSP off, but only if no client is connected. Query and update failures other than a
 * thread abort are rethrown as camera parameter exceptions carrying the connection data.
 */
using System;
using System.Net;
using log4net;

using VideoSource;

using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Peldatro.Camera;

namespace Peldatro.NSeries
{
    #region класс, описывающий источник, получающий изображения с камеры с помощью http сервера камеры
    /// <summary>
    /// класс, описывающий источник, получающий изображения с камеры с помощью http сервера камеры
    /// </summary>
    public class HttpSource: Peldatro.WebSourceView.HttpSource
    {
        #region поля
        private Camera device;
        #endregion

        #region конструкторы
        /// <summary>
        /// Создает источник получения видео потока от сетевой камеры на базе Peldatro NSeries
        /// </summary>
        /// <param name="source">строка, содержащая полный uri источника</param>
        /// <param name="connectingParams">структура, содержащая имя пользователя и его пароль</param>
        /// <param name="streamInfo">сведения о видеопотоке</param>
        /// <param name="device">камера, от которой принимается видеопоток</param>
        public HttpSource(String source, ConString connectingParams, StreamInfo streamInfo, Camera device):
            base(source, connectingParams, streamInfo)
        {
            this.device = device;

            bool isRTSPDisablingSupport = false;
            // Runs before the RTSP check, so a camera at its viewer limit fails with
            // ConnectionLimitException before any setting is changed.
            int connectingCount = GetConnectingCount(device);
            // Disabling is attempted only when RTSP is on and the camera exposes the enabled flag;
            // a camera without the flag reports enabled but unsupported, so nothing is changed.
            if (IsRTSPEnabled(device, out isRTSPDisablingSupport) && isRTSPDisablingSupport)
            {
                // With zero connections RTSP is switched off; with any connection, say 2, the
                // change is refused by throwing RTSPCannotChangedException.
                if (connectingCount == 0)
                    SetRTSPEnabled(connectingParams, device.NetworkTimeouts, false);
                else
                    throw new RTSPCannotChangedException(this.connectingParams);
            }
        }
        #endregion


        /// <summary>
        /// Returns true when the enabled key equals 1, and also when the key is absent; the out
        /// flag is true only when the key was present.
        /// </summary>
        public static bool IsRTSPEnabled(Camera device, out bool isRTSPDisablingSupport)
        {
            isRTSPDisablingSupport = false;
            bool result = false;

            try
            {
                CameraResponse paramResponse = device.GetParamsResponse("&group=General.Network.RTSP",
                                                                        NSeriesConstant.MaxRequestLifetime,
                                                                        null);
                if (paramResponse.BodyLines.ContainsKey("root.general.network.rtsp.enabled"))
                {
                    isRTSPDisablingSupport = true;
                    result = Convert.ToInt32(paramResponse.BodyLines["root.general.network.rtsp.enabled"]) == 1;
                }
                else
                {
                    result = true;
                }
            }
            catch (System.Threading.ThreadAbortException mess)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(device.conString, "General.Network.RTSP.Enabled", ex);
            }

            return result;
        }


        /// <summary>
        /// Reads the max-viewers and connection groups in one request and returns the current
        /// connection count. Example: maxviewers 10 with connection 3 returns 3; maxviewers 10 with
        /// connection 10 throws ConnectionLimitException.
        /// </summary>
        public static int GetConnectingCount(Camera device)
        {
            CameraResponse paramResponse = null;
            int curViewersCount = 0;

            try
            {
                paramResponse = device.GetParamsResponse("&group=Image.MaxViewers&group=connection",
                                                         NSeriesConstant.MaxRequestLifetime,
                                                         null);
            }
            catch (System.Threading.ThreadAbortException mess)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(device.conString, "Image.MaxViewers&Connection", ex);
            }

            curViewersCount = Convert.ToInt32(paramResponse.BodyLines["connection"]);

            if (paramResponse.BodyLines.ContainsKey("root.image.maxviewers") && paramResponse.BodyLines.ContainsKey("connection") &&
                Convert.ToInt32(paramResponse.BodyLines["root.image.maxviewers"]) == curViewersCount)
                throw new ConnectionLimitException(device.conString.ip);
            
            return curViewersCount;
        }

        /// <summary>
        /// Sends a GET to the camera's parameter update CGI setting General.Network.RTSP.Enabled to
        /// 1 or 0; the response body is not read, only whether the request succeeds.
        /// </summary>
        public static void SetRTSPEnabled(ConString connectingParams, INetworkTimeoutAggregator networkTimeouts, bool enabled)
        {
            HttpWebRequest request = null;

            try
            {
                // The port is appended only when positive and not 80: port 8080 yields host:8080,
                // while 80 or 0 leaves the bare host.
                request = GetWebRequest(
                              "http://" + connectingParams.ip + (connectingParams.port > 0 && connectingParams.port != 80 ? ":" + connectingParams.port.ToString() : "") +
                              "/cgi-bin/admin/param?action=update&General.Network.RTSP.Enabled=" + (enabled ? "1" : "0"),
                              connectingParams,
                              networkTimeouts,
                              true,
                              true,
                              "GET");
                request.GetResponse();
            }
            catch (System.Threading.ThreadAbortException mess)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(connectingParams, "RTSP.Enabled", ex);
            }
            finally
            {
                // Aborting in finally releases the request whether the update succeeded or failed.
                if (request != null)
                    request.Abort();
            }
        }

    }

    #endregion
}
