/*
 * Base for listeners that keep a shared SDK connection to the device and react to alarm packets
 * the device pushes on it, backed by a second request that a subclass supplies through GetRequest.
 * Connection status drives everything: Running starts that request and opens a 900 ms guard
 * window, while any other status clears alarms, cancels the request and stops using its results.
 * Pushed status and lost packets set the alarm for the configured channel's bit. Subclasses pass
 * request replies to Request_DataReceivedEventHandler, which ignores them until the guard time has
 * passed. The request keeps running only while PeriodicRequest is set and the alarm is on.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using VideoSource;


using static Peldatro.Net.DeviceRequests.RequestEventArgs;

namespace Peldatro.AlarmListeners.BSeries
{
    public abstract class AlarmListenerSDK : BaseAlarmListener
    {
        readonly object eventHandlerSyncObject = new object();
        readonly SDKDeviceConnection connection;
        readonly SharedDeviceRequest request;
        /// <summary>
        /// runRequestID is 0 whenever the secondary request is not running; RunRequest and
        /// CancelRequest rely on that.
        /// </summary>
        int runConnectionID, runRequestID, latestConnectionID;
        /// <summary>
        /// Request results count only once UtcNow reaches useAlarmStatusFromRequestStartTime;
        /// DateTime.MaxValue turns them off until a connection start or a pushed alarm reopens the
        /// window.
        /// </summary>
        private static readonly TimeSpan useAlarmStatusFromRequestGuardInterval = TimeSpan.FromMilliseconds(900);
        private DateTime useAlarmStatusFromRequestStartTime;

        /// <summary>
        /// Called once from the base constructor, before any derived constructor body runs, so an
        /// override may use only state the base has set; it must subscribe its own handler.
        /// </summary>
        protected abstract SharedDeviceRequest GetRequest();

        protected SDKDeviceConnection Connection => connection;
        protected SharedDeviceRequest Request => request;

        private readonly AlarmType alarmType;
        public override AlarmType AlarmType => alarmType;
        public bool PeriodicRequest { get; private set; }


        protected override void DoStart()
        {
            runConnectionID = connection.Run();
            RunRequest();
        }
        protected override void DoStop()
        {
            connection.Cancel(runConnectionID);
            CancelRequest();
        }

        /// <summary>
        /// The zero check stops a second Run while one is active; nothing starts unless the
        /// listener is running.
        /// </summary>
        private void RunRequest()
        {
            lock (InternalDisposeLockObject)
                if (IsRunning && runRequestID == 0)
                    runRequestID = request.Run();
        }
        /// <summary>
        /// Resetting to 0 lets a later RunRequest start the request again.
        /// </summary>
        private void CancelRequest()
        {
            lock (InternalDisposeLockObject)
                if (IsRunning && runRequestID != 0)
                {
                    request.Cancel(runRequestID);
                    runRequestID = 0;
                }
        }

        /// <summary>
        /// A null alarmStatus leaves the status untouched and only drives the keep-or-cancel step
        /// below; before the guard time the whole call is ignored.
        /// </summary>
        protected void Request_DataReceivedEventHandler(bool? alarmStatus = null)
        {
            lock (eventHandlerSyncObject)
            {
                if (DateTime.UtcNow >= useAlarmStatusFromRequestStartTime)
                {
                    if(alarmStatus != null) UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType, alarmStatus.Value));
                    // IsAlarmOn is read after the update, so a true reply keeps the request
                    // running when PeriodicRequest is set; a false reply cancels it and ignores
                    // later replies.
                    if (PeriodicRequest && IsAlarmOn()) RunRequest();
                    else//Регулярный запрос отменяется, когда тревога сработала, т.к. тревога только включается и не выключается.
                    {
                        CancelRequest();
                        useAlarmStatusFromRequestStartTime = DateTime.MaxValue;
                    }
                }
            }
        }

        private void Connection_InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, RequestEventArgs e)
        {
            lock (eventHandlerSyncObject)
            {
                // The same stale-ID check as the CGI listener, but a new connection ID does not
                // clear statuses here; that happens on status changes.
                if (latestConnectionID != 0 &&
                    BaseDeviceRequest.CompareRequestID(e.RequestID, latestConnectionID) < 0) return;

                latestConnectionID = e.RequestID;


                if (e is InnerRequestStatusChangedEventArgs) Connection_InnerRequestStatusChangedEventHandler(sender, (InnerRequestStatusChangedEventArgs)e);
                else Connection_DataReceivedEventHandler(sender, (DataReceivedEventArgs)e);
            }
        }
        private void Connection_InnerRequestStatusChangedEventHandler(object sender, InnerRequestStatusChangedEventArgs e)
        {
            // Running restarts the guard, so request replies in the first 900 ms after connecting
            // are ignored.
            if (e.Status == InnerRequestStatus.Running)
            {
                RunRequest();
                useAlarmStatusFromRequestStartTime = DateTime.UtcNow + useAlarmStatusFromRequestGuardInterval;
            }
            else
            {
                ClearAlarmStatuses(true);
                CancelRequest();
                useAlarmStatusFromRequestStartTime = DateTime.MaxValue;
            }
        }
        private void Connection_DataReceivedEventHandler(object sender, DataReceivedEventArgs e)
        {
            // Connection data must be an SDKPacket.
            var packet = (SDKPacket)e.Data;
            int sensorId;
            switch (packet.Header.nCommand)
            {
                //Отдаётся состояние тревоги на момент подключения. Может быть также запрошено регулярно. Необходимо для штатных тревог и хотим использовать его для IVS тревог.
                case HHNET_CMD_TYPE.HHNET_ALARM_STATUS:
                // Both old-format commands carry an ALARM_STATUS_OUTPUT payload.
                case HHNET_CMD_TYPE.HHNET_ALARM_LOST:
                    if (packet.Header.nErrorCode != HHERR_CODE.HHERR_NOERROR)
                    {
                        ExceptionManager.Publish(
                            new RequestProtocolErrorException(sender, packet.Header.nErrorCode.ToString()), this,
                            TimeSpan.FromMinutes(1));
                        // A device error is published and the event cancelled; the alarm status is
                        // not changed.
                        e.Cancel = true;
                        return;
                    }

                    var alarms = MarshalEx.ByteArrayToStructure<ALARM_STATUS_OUTPUT>(packet.Data);
                    if (log.IsDebugEnabled) log.DebugFormat(Peldatro.Net.LogMessages.DReq_ReceivedData, ((BaseDeviceRequest)sender).GetLogPrefix(e.RequestID), alarms);
                    // Motion reads the motion bitmask; every other type, in practice Input, reads
                    // the sensor bitmask.
                    sensorId = AlarmType switch
                    {
                        AlarmType.Motion => alarms.statusMotionAlarm,
                        _ => alarms.statusSensorAlarm,
                    };

                    break;
                // Отдаётся состояние на момент обнаружения тревоги
                case HHNET_CMD_TYPE.HHNET_ALARM_STATUS_NEW:
                case HHNET_CMD_TYPE.HHNET_ALARM_LOST_NEW:
                    if (packet.Header.nErrorCode != HHERR_CODE.HHERR_NOERROR)
                    {
                        ExceptionManager.Publish(
                            new RequestProtocolErrorException(sender, packet.Header.nErrorCode.ToString()), this,
                            TimeSpan.FromMinutes(1));
                        e.Cancel = true;
                        return;
                    }

                    // The newer payload is accepted even if its length differs from the structure.
                    var alarm = MarshalEx.ByteArrayToStructure<ALARM_STATUS_OUTPUT_NEW>(packet.Data,
                        ByteArrayToStructureFlags.AllowShorterArray | ByteArrayToStructureFlags.AllowLongerArray);
                    if (log.IsDebugEnabled) log.DebugFormat(Peldatro.Net.LogMessages.DReq_ReceivedData, ((BaseDeviceRequest)sender).GetLogPrefix(e.RequestID), alarm);
                    sensorId = AlarmType switch
                    {
                        AlarmType.Motion => alarm.MotionAlarm,
                        _ => alarm.SensorAlarm,
                    };

                    break;
                // Any other command is ignored without touching state.
                default: return;
            }

            // One bit per channel: for channel 2 the mask is 4, so sensorId 5 passes and sensorId
            // 3 is ignored. The constructor keeps the channel at most 7.
            if ((sensorId & (1 << (int)ConString.channel)) == 0) return;

            // STATUS commands mean on and LOST commands mean off; the default arm cannot be
            // reached because other commands returned above.
            var alarmStatus = packet.Header.nCommand switch
            {
                HHNET_CMD_TYPE.HHNET_ALARM_STATUS or
                HHNET_CMD_TYPE.HHNET_ALARM_STATUS_NEW => true,
                HHNET_CMD_TYPE.HHNET_ALARM_LOST or
                HHNET_CMD_TYPE.HHNET_ALARM_LOST_NEW => false,
                _ => default
            };
            
            UpdateAlarmStatus(new AlarmStatusChangedArgs(AlarmType, alarmStatus));

            // An alarm that turns on restarts the guard window, so a request reply already in
            // flight cannot override it within 900 ms.
            if (PeriodicRequest && alarmStatus)
            {
                RunRequest();
                useAlarmStatusFromRequestStartTime = DateTime.UtcNow + useAlarmStatusFromRequestGuardInterval;
            }
            else//Регулярный запрос отменяется, когда тревога сработала, т.к. тревога только включается и не выключается.
            {
                CancelRequest();
                useAlarmStatusFromRequestStartTime = DateTime.MaxValue;
            }
        }


        /// <summary>
        /// Создаёт новый экземпляр AlarmListener-а.
        /// </summary>
        public AlarmListenerSDK(VideoSource.ConString conString, AlarmType alarmType, bool periodicRequest) : base(conString)
        {
            try
            {
                // Channels above 7 are rejected because the channel selects a bit in the device's
                // bitmask.
                if (conString.channel > 7) throw new ArgumentOutOfRangeException(nameof(conString));
                if (!alarmType.In(AlarmType.Motion, AlarmType.Input))
                    throw new ArgumentInvalidException(nameof(alarmType));

                this.alarmType = alarmType;
                PeriodicRequest = periodicRequest;

                // Held so that connection events arriving right after subscribing wait until the
                // guard time and the request are set.
                lock (eventHandlerSyncObject)
                {
                    var param = new SDKDeviceConnectionParams(conString.login, conString.password,
                        restartMinInterval: null, encryptCredentials: false);
                    // IPAddress.Parse throws for a non-address string, which is caught below and
                    // disposes the object.
                    connection = SDKDeviceConnection.GetShared(new IPEndPoint(IPAddress.Parse(conString.ip), conString.port), param);
                    connection.InnerRequestStatusChangedOrDataReceived += Connection_InnerRequestStatusChangedOrDataReceivedEventHandler;
                    useAlarmStatusFromRequestStartTime = DateTime.UtcNow + useAlarmStatusFromRequestGuardInterval;
                    request = GetRequest();
                }
            }
            catch { Dispose(); throw; }
        }

        /// <summary>
        /// Only the connection is released here; each subclass releases the request it created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                if (connection != null)
                {
                    connection.InnerRequestStatusChangedOrDataReceived -= Connection_InnerRequestStatusChangedOrDataReceivedEventHandler;
                    connection.ReleaseShared();
                }
                // освобождение управляемых ресурсов
        }
    }
}
