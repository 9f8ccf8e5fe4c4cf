/*
 * Uses the CGI alarm-state poll as the secondary request of the SDK listener. The request comes
 * from AlarmListenerCGIv1r1.GetRequest with a 1 s restart interval and 1 s run delay. Each reply
 * goes through the shared ParseData and is reduced to a single flag for the base handler.
 */
using Peldatro.Camera;
using Peldatro.Net.DeviceRequests;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Diagnostics.CodeAnalysis;
using Peldatro.BSeries.SDK.Definitions;
using static Peldatro.Net.DeviceRequests.RequestEventArgs;
using VideoSource;

namespace Peldatro.AlarmListeners.BSeries
{
    public class AlarmListenerSDK_CGIv1r1 : AlarmListenerSDK
    {
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            // Status changes of the poll are ignored; the connection's status drives state in the
            // base class.
            if (e is InnerRequestStatusChangedEventArgs) return;
            // The pin and area options stay false, so the result holds at most key 0. A reply
            // without a matching line reports false, and a parse error reports nothing.
            if (AlarmListenerCGIv1r1.ParseData(this, (FullHttpDeviceRequest)sender, (DataReceivedEventArgs)e,
                AlarmType, ConString, out var res))
                Request_DataReceivedEventHandler(res.ContainsValue(true));
        }

        /// <summary>
        /// Создаёт новый экземпляр AlarmListener-а.
        /// </summary>
        public AlarmListenerSDK_CGIv1r1(VideoSource.ConString conString, AlarmType alarmType, bool periodicRequest) : base(conString, alarmType, periodicRequest)
        {
        }

        protected override SharedDeviceRequest GetRequest()
        {
            // Called from the base constructor; ConString is already set by then.
            var req = AlarmListenerCGIv1r1.GetRequest(ConString, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            req.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            return req;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                if (Request != null)
                {
                    // Releases the request this class obtained through GetShared.
                    Request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                    Request.ReleaseShared();
                }
                // освобождение управляемых ресурсов
        }
    }
}
