/*
 * Opens an RTSP stream from a camera and sets it up before any data flows. The constructor stores
 * the connection data, may switch RTSP on in the device through HttpSource, and turns on RTCP
 * sending for TCP transport. If any step throws, the object disposes itself and rethrows.
 */
using System;
using Peldatro.Core;
using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.AudioVideoFormats;

namespace Peldatro.NSeries
{
    public class RTSPSource : Peldatro.WebSourceView.RTSPSource
    {
        #region fields
        private Camera device;
        #endregion

        #region constructors
        public RTSPSource(string endAddress, ConString connectingParams, Peldatro.CameraStream.StreamInfo streamInfo, Camera device)
        {
            try
            {
                this.connectingParams = connectingParams;
                this.streamInfo = streamInfo;
                this.source = endAddress;
                this.device = device;

                bool isRTSPEnabled = false;

                int refCount = HttpSource.GetConnectingCount(device);
                if (!HttpSource.IsRTSPEnabled(device, out isRTSPEnabled) && isRTSPEnabled)
                {
                    // The device setting is changed only when no other connection is counted on
                    // the device; otherwise RTSPCannotChangedException is thrown.
                    if (refCount == 0)
                        HttpSource.SetRTSPEnabled(connectingParams, device.NetworkTimeouts, true);
                    else
                        throw new RTSPCannotChangedException(this.connectingParams);
                }
                
                if (streamInfo.TransportProtocolType == NET_PROTOCOL_TYPE.TCP
                    || device.IsRtspOnTcpNeedFeedback)
                {
                    RTCPSendEnabled = true;
                    RTCPSendInterval = NSeriesConstant.rtcpSendInterval;
                }

                // Runs last, so the stream opens with the fields and RTCP settings above already
                // set.
                OpenStream(null);
            }
            catch (Exception)
            {
                // Frees whatever was opened before the failure; the bare throw keeps the original
                // stack trace.
                Dispose();
                throw;
            }
        }
        #endregion
    }
}
