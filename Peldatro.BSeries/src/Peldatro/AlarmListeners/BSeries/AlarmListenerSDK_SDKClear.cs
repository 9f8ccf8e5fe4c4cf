/*
 * Sends HHCMD_SET_ALARM_CLEAR over the shared SDK connection as the secondary request. A
 * successful reply carries no alarm status, so the base handler is called without one and only
 * decides whether the request keeps running or is cancelled. The alarm state itself comes from the
 * packets the device pushes on the connection.
 */
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Diagnostics.CodeAnalysis;
using static Peldatro.Net.DeviceRequests.RequestEventArgs;
using Peldatro.BSeries.SDK.Definitions;
using VideoSource;

namespace Peldatro.AlarmListeners.BSeries
{
    public class AlarmListenerSDK_SDKClear : AlarmListenerSDK
    {
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            // Status changes of this request are ignored; the base class handles connection
            // status.
            if (e is DataReceivedEventArgs) DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
        }

        private void DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            var packet = (SDKPacketSequence)e.Data;
            // Replies to other commands are skipped, judged by the last header of the sequence.
            if (packet.LastHeader.nCommand != HHCMD_NET.HHCMD_SET_ALARM_CLEAR.To_HHNET_CMD_TYPE()) return;

            // A non-zero code is published as a protocol error and the event cancelled, so the
            // base handler is not called.
            if (packet.LastHeader.nErrorCode != 0)
            {
                ExceptionManager.Publish(
                    new RequestProtocolErrorException(sender, packet.LastHeader.nErrorCode.ToString()), this,
                    TimeSpan.FromMinutes(1));
                e.Cancel = true;
                return;
            }

            // No argument means no status update; the base class keeps the request running only
            // while PeriodicRequest is set and an alarm is on.
            Request_DataReceivedEventHandler();
        }

        /// <summary>
        /// Создаёт новый экземпляр AlarmListener-а.
        /// </summary>
        public AlarmListenerSDK_SDKClear(VideoSource.ConString conString, AlarmType alarmType, bool periodicRequest) : base(conString, alarmType, periodicRequest)
        {
        }

        protected override SharedDeviceRequest GetRequest()
        {
            // PeriodicRequest is already set here because the base constructor assigns it before
            // calling GetRequest; it picks 3 s instead of 1 s for the third argument.
            var req = SDKDeviceRequest.GetShared(Connection,
                new SDKPacket(new COMM_HEAD(HHCMD_NET.HHCMD_SET_ALARM_CLEAR, 0, 3, 0, 0)),
                new SDKDeviceRequestParams(true, true, TimeSpan.FromSeconds(PeriodicRequest ? 3 : 1),
                    TimeSpan.FromSeconds(1), false, true, true, 0, null));
            req.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            
            return req;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                if (Request != null)
                {
                    // Releases the request from GetShared; the base class then releases the
                    // connection.
                    Request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                    Request.ReleaseShared();
                }
                // освобождение управляемых ресурсов
        }
    }
}
