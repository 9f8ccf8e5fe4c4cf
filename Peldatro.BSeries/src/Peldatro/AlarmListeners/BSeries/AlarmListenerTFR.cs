/*
 * Receives push messages from a device over a long-lived multiline HTTP request and turns each
 * JSON message into an alarm pulse for the one AlarmType this instance serves. The constructor
 * obtains a shared request and subscribes to it. DoStart runs the request and DoStop cancels that
 * run. A locked dispatcher drops events from older runs, clears alarm states when a new run
 * starts, and routes status changes to the connection-status path and data to the JSON path. The
 * JSON path builds a table once per event args that maps person pass, lock open, face, no-mask and
 * high-temperature types to arguments, and each listener reports its own entry as on and then
 * immediately off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Newtonsoft.Json.Linq;

namespace Peldatro.AlarmListeners.BSeries
{
    /// <summary>
    /// Описывает реализацию получения тревог Peldatro серии B по TFR.
    /// </summary>
    [AlarmListenerConnectionStatusChangedSupported]
    public class AlarmListenerTFR : BaseAlarmListener
    {
        /// <summary>
        /// Always obtained through GetShared, so several listeners of the same device may share the
        /// request and its event args.
        /// </summary>
        private readonly Peldatro.Net.DeviceRequests.MultilineHttpDeviceRequest request;
        /// <summary>
        /// Run ID kept so DoStop cancels only the run this listener started.
        /// </summary>
        private int runRequestID;
        /// <summary>
        /// Serializes the dispatcher, including the status replay started in DoStart.
        /// </summary>
        private readonly object eventHandlerSyncObject = new object();
        /// <summary>
        /// Newest RequestID seen; it stays zero until the first event arrives.
        /// </summary>
        private int latestRequestID = 0;
        private readonly AlarmType alarmType;

        public override AlarmType AlarmType
        {
            get
            {
                return this.alarmType;
            }
        }

        protected override void DoStart()
        {
            this.runRequestID = this.request.Run();
            var requestState = request.GetRequestState();
            // Replays the request's last status change on the thread pool, so a listener joining
            // an already running shared request learns its connection state.
            var requestConfirmed = requestState == null ? null : requestState.LastInnerRequestStatusChangedEventArgs;
            if (requestConfirmed != null)
            {
                Task.Run(() => this.InnerRequestStatusChangedOrDataReceivedEventHandler(this, requestConfirmed));
            }
        }

        protected override void DoStop()
        {
            this.request.Cancel(this.runRequestID);
        }

        /// <summary>
        /// Off arguments use the same derived type as the on arguments built in the data path for
        /// this AlarmType. Every type other than PersonPass and LockOpen, including
        /// NoFaceMaskDetector and HighTemperatureDetector, gets FaceDetectorEventArgs with no name
        /// and no temperature.
        /// </summary>
        protected override AlarmStatusChangedArgs CreateAlarmOffEventArgs(ushort alarmIndex)
        {
            if (this.AlarmType == AlarmType.PersonPass)
                return new PersonPassEventArgs(this.AlarmType, false, alarmIndex, null, PersonPassVerificationType.Undefined, null, null, null, null, null, null, PersonAccessListType.Undefined, null, null, null, null, null, null, TemperatureUnit.Undefined, null);
            else if (this.AlarmType == AlarmType.LockOpen)
                return new LockOpenEventArgs(this.AlarmType, false, alarmIndex, null, LockOpenMethod.Unknown, null, null);
            else
                return new FaceDetectorEventArgs(this.AlarmType, false, alarmIndex, null, null);
        }

        /// <summary>
        /// Events from a run older than the latest are ignored. The first event of a newer run
        /// clears all alarm states before it is routed to the status or data path.
        /// </summary>
        private void InnerRequestStatusChangedOrDataReceivedEventHandler(object sender, Peldatro.Net.DeviceRequests.RequestEventArgs e)
        {
            lock (eventHandlerSyncObject)
            {
                if (this.latestRequestID != 0)
                {
                    if (Peldatro.Net.DeviceRequests.BaseDeviceRequest.CompareRequestID(e.RequestID, this.latestRequestID) < 0)
                    {
                        return;
                    }
                }
                if (this.latestRequestID != e.RequestID)
                {
                    this.latestRequestID = e.RequestID;
                    ClearAlarmStatuses(true);
                }

                var innerRequestStatusChangedEventArgs = e as Peldatro.Net.DeviceRequests.InnerRequestStatusChangedEventArgs;
                if (innerRequestStatusChangedEventArgs != null)
                {
                    InnerRequestStatusChangedEventHandler(sender, innerRequestStatusChangedEventArgs);
                }
                else
                {
                    DataReceivedEventHandler(sender, (Peldatro.Net.DeviceRequests.DataReceivedEventArgs)e);
                }
            }
        }

        /// <summary>
        /// When UpdateConnectionStatus returns false, the change is not applied and alarm states
        /// are left alone.
        /// </summary>
        private void InnerRequestStatusChangedEventHandler(object sender, Peldatro.Net.DeviceRequests.InnerRequestStatusChangedEventArgs e)
        {
            if (!base.UpdateConnectionStatus(sender, e))
            {
                return;
            }

            if (e.Status == Peldatro.Net.DeviceRequests.InnerRequestStatus.Completed) //Если соединение только что установлено, то устанавливать/сбрасывать (если есть) результат тревог пока не требуется.
            {
                base.ClearAlarmStatuses(true); //ложные срабатывания при сбое нужно сбрасывать, иначе может произойти залипание состояния тревоги, если ее сброс на самом устройстве по тем или иным причинам не приходит.
            }
        }

        private void DataReceivedEventHandler(object sender, Peldatro.Net.DeviceRequests.DataReceivedEventArgs e)
        {
            // A table already stored in UserData by another handler of the same args is reused,
            // and parsing is skipped.
            var statusTable = e.UserData as Dictionary<AlarmType, AlarmStatusChangedArgs>;

            if (statusTable == null)  //Если эта мы еще не обработали тревогу.
            {
                // Each data block is a list of received lines, which are rejoined with newlines
                // into one JSON text. An empty block returns without cancelling and without
                // caching.
                var eData = ((List<string>)e.Data);
                if (eData.Count == 0)
                {
                    return;
                }
                string dataStr = string.Join("\n", eData);
                
                if (this.log.IsTraceEnabled)
                    this.log.TraceFormat(Peldatro.Net.LogMessages.DReq_ReceivedDataBlock, this.GetLogPrefix(), dataStr);

                try
                {
                    // Any exception from parsing or from the casts below, such as a non-numeric
                    // code, goes to the catch and is published as wrong-format data.
                    var json = JObject.Parse(dataStr);
                    string operatorStr = (string)json["operator"];
                    int? code = (int?)json["code"];
                    var info = (JObject)json["info"];
                    
                    // A missing code is accepted and code 0 passes. Any other value is published
                    // as a protocol error that includes info.Detail when present; for example,
                    // code 5 with Detail x gives Code 5: x.
                    if (code != null)
                    {
                        switch (code)
                        {
                            case 0: // "Okay"
                                break;
                            default:
                                string detail = (string)info?["Detail"];
                                throw new RequestProtocolErrorException(sender, $"Code {code}: {detail}");
                        }
                    }
                    if (operatorStr == null || info == null)
                    {
                        throw new RequestDataWrongFormatException(sender, dataStr, null);
                    }
                    // Only SnapPush and VerifyPush carry alarms. Other operators are cancelled
                    // without publishing anything.
                    if (!operatorStr.In("SnapPush", "VerifyPush"))
                    {
                        e.Cancel = true;
                        return;
                    }
                    uint? VerifyType = (uint?)info["VerifyType"];
                    // VerifyType feeds two decoders, and a value may decode to a person-pass type,
                    // a lock-open method, or neither.
                    var personPassVerificationType = VerifyType == null ? PersonPassVerificationType.Undefined : FillPersonPassVerificationType(VerifyType.Value);
                    var lockOpenMethod = VerifyType == null ? LockOpenMethod.Unknown : FillLockOpenMethod(VerifyType.Value);
                    string name = (string)info["Name"];
                    double? temperature = (double?)info["Temperature"];
                    int? temperatureAlarm = (int?)info["TemperatureAlarm"];
                    int? mask = (int?)info["Mask"];

                    statusTable = new Dictionary<AlarmType, AlarmStatusChangedArgs>();
                    // For VerifyPush, a defined verification type wins over a lock method.
                    // VerifyType 0x101 gives MobileApp plus Face and a PersonPass entry. 0x1b
                    // decodes to Undefined, then to Rfid, and gives a LockOpen entry. When both
                    // decode to nothing, no entry is added.
                    if (operatorStr == "VerifyPush")
                    {
                        if (personPassVerificationType != PersonPassVerificationType.Undefined)
                        {
                            statusTable[AlarmType.PersonPass] = FillPersonPassEventArgs(json);
                        }
                        else if(lockOpenMethod != LockOpenMethod.Unknown)
                        {
                            statusTable[AlarmType.LockOpen] = FillLockOpenEventArgs(json);
                        }
                    }
                    else if (operatorStr == "SnapPush" && !string.IsNullOrEmpty((string)json["SnapPic"]))
                    {
                        statusTable[AlarmType.PersonPass] = FillPersonPassEventArgs(json);
                    }

                    // Face-type entries are added for every SnapPush, with or without a picture,
                    // and for a VerifyPush only when its verification includes Face, MobileApp or
                    // QR. All three use index 0 and the name and temperature read above.
                    if(operatorStr != "VerifyPush" || 
                        personPassVerificationType.HasFlag(PersonPassVerificationType.Face) 
                        || personPassVerificationType.HasFlag(PersonPassVerificationType.MobileApp) 
                        || personPassVerificationType.HasFlag(PersonPassVerificationType.QR))
                    {
                        statusTable[AlarmType.FaceDetector] = new FaceDetectorEventArgs(AlarmType.FaceDetector, true, 0, name, temperature);
                        if (mask == 0) // 0 = "WithoutMask"
                        {
                            statusTable[AlarmType.NoFaceMaskDetector] = new FaceDetectorEventArgs(AlarmType.NoFaceMaskDetector, true, 0, name, temperature);
                        }
                        if (temperatureAlarm == 1) // 1 = "HasAlarm"
                        {
                            statusTable[AlarmType.HighTemperatureDetector] = new FaceDetectorEventArgs(AlarmType.HighTemperatureDetector, true, 0, name, temperature);
                        }
                    }
                } catch(Exception exc) {
                    // Protocol and format exceptions are published as they are, and anything else
                    // is wrapped as wrong-format data with the original as the inner exception. No
                    // table is cached, so another handler receiving these args parses again.
                    if (!(exc is RequestDataWrongFormatException) && !(exc is RequestProtocolErrorException))
                        exc = new RequestDataWrongFormatException(sender, dataStr, exc);
                    ExceptionManager.Publish(exc, this, TimeSpan.FromMinutes(1));
                    e.Cancel = true;
                    return;
                }
                e.UserData = statusTable;
            }

            AlarmStatusChangedArgs alarmStatusChangedArgs;
            // Push messages have no matching off message, so the on state is reported and
            // immediately followed by the off arguments for the same index, which makes each push
            // a single pulse.
            if (statusTable.TryGetValue(this.AlarmType, out alarmStatusChangedArgs))
            {
                base.UpdateAlarmStatus(alarmStatusChangedArgs);
                base.UpdateAlarmStatus(CreateAlarmOffEventArgs(alarmStatusChangedArgs.AlarmIndex));
            }
        }

        /// <summary>
        /// Reads every field with null-conditional access, so missing keys become null.
        /// isPersonPass is null for a VerifyPush without VerifyStatus, false for VerifyStatus 3 or
        /// any SnapPush, and true for other VerifyPush statuses. isPersonPassRefusal is true for
        /// status 1, false for 2 or 3, and null otherwise, so status 1 yields true for both.
        /// </summary>
        private static PersonPassEventArgs FillPersonPassEventArgs(JObject json)
        {
            string operatorStr = (string)json["operator"];
            var info = (JObject)json["info"];
            long? eventId = (long?)info?["EventID"];
            uint? VerifyType = (uint?)info?["VerifyType"];
            var personPassVerificationType = VerifyType == null ? PersonPassVerificationType.Undefined : FillPersonPassVerificationType(VerifyType.Value);
            int? VerifyStatus = (int?)info?["VerifyStatus"];
            bool? isPersonPass = operatorStr == "VerifyPush" ? (VerifyStatus == 3 ? false : (VerifyStatus == null ? (bool?)null : true)) : (operatorStr == "SnapPush" ? false : (bool?)null);
            bool? isPersonPassRefusal = VerifyStatus == 1 ? true : ((VerifyStatus == 2 || VerifyStatus == 3) ? false : (bool?)null);
            string name = (string)info?["Name"];
            string surname = (string)info?["Surname"];
            // name and surname are passed by reference, so the helper may change both before they
            // are used.
            PersonTFRJsonAssistant.FixNameSurname(ref name, ref surname);
            // Patronymic is preferred. Notes is read only when the Patronymic key is absent,
            // because a JSON null value is still a non-null token.
            var notes = (string)(info?["Patronymic"] ?? info?["Notes"]);
            int? person_id = (int?)info?["CustomizeID"];
            int? personType = (int?)info?["PersonType"];
            // PersonType 0 maps to Whitelist and 1 to Blacklist; anything else, or a missing
            // value, maps to Undefined. Mask, TemperatureMode and TemperatureAlarm below follow
            // the same 0/1 pattern.
            var personCategory = personType == 0 ? PersonAccessListType.Whitelist : (personType == 1 ? PersonAccessListType.Blacklist : PersonAccessListType.Undefined);
            string idCard = (string)info?["IdCard"];
            uint? cardNo = (uint?)info?["MjCardNo"];
            // SnapPic and RegisteredPic sit at the top level of the message, not under info.
            string snapPic = (string)json?["SnapPic"];
            string registeredPic = (string)json?["RegisteredPic"];
            int? mask = (int?)info?["Mask"];
            bool? wearMask = mask == 1 ? true : (mask == 0 ? false : (bool?)null);
            double? temperature = (double?)info?["Temperature"];
            int? temperatureMode = (int?)info?["TemperatureMode"];
            TemperatureUnit temperatureValueMode = temperatureMode == 0 ? TemperatureUnit.Celsius : (temperatureMode == 1 ? TemperatureUnit.Fahrenheit : TemperatureUnit.Undefined);
            int? temperatureAlarm = (int?)info?["TemperatureAlarm"];
            bool? temperatureStatusAlarm = temperatureAlarm == 1 ? true : (temperatureAlarm == 0 ? false : (bool?)null);
            return new PersonPassEventArgs(AlarmType.PersonPass, true, 0, eventId, personPassVerificationType, isPersonPass, isPersonPassRefusal, name, surname, notes, person_id, personCategory, idCard, cardNo, snapPic, registeredPic, wearMask, temperature, temperatureValueMode, temperatureStatusAlarm);
        }

        /// <summary>
        /// Переводит значение поля VerifyType из структуры Info из JSON-объекта события PersonVerification в тип PersonPassVerificationType.
        /// </summary>
        public static PersonPassVerificationType FillPersonPassVerificationType(uint deviceValue)
        {
            PersonPassVerificationType result = PersonPassVerificationType.Undefined;
            // Bits 0x100 and 0x200 add MobileApp and QR independently of the low byte, which
            // selects at most one base method. 0x301 gives MobileApp, QR and Face, and 0x220 gives
            // QR and Card. An unlisted low byte such as 0x02 adds nothing beyond those two bits.
            if ((deviceValue & 0x100) != 0)
                result |= PersonPassVerificationType.MobileApp;
            if ((deviceValue & 0x200) != 0)
                result |= PersonPassVerificationType.QR;
            switch (deviceValue & 0xFF)
            {
                case 0x01:
                    result |= PersonPassVerificationType.Face;
                    break;
                case 0x18: //24
                    result |= PersonPassVerificationType.IdCaptured;
                    break;
                case 0x19: //25
                    result |= PersonPassVerificationType.IdVerified;
                    break;
                case 0x20: //32
                    result |= PersonPassVerificationType.Card;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Lock-open arguments carry only the event ID and the decoded method. The index is 0 and
        /// the remaining fields stay null.
        /// </summary>
        private static LockOpenEventArgs FillLockOpenEventArgs(JObject json)
        {
            var info = (JObject)json["info"];
            long? eventId = (long?)info?["EventID"];
            uint? VerifyType = (uint?)info?["VerifyType"];
            var lockOpenMethod = VerifyType == null ? LockOpenMethod.Unknown : FillLockOpenMethod(VerifyType.Value);
            return new LockOpenEventArgs(AlarmType.LockOpen, true, 0, eventId, lockOpenMethod, null, null);
        }
        
        /// <summary>
        /// Переводит значение поля VerifyType из структуры Info из JSON-объекта события PersonVerification в тип LockOpenMethod.
        /// </summary>
        public static LockOpenMethod FillLockOpenMethod(uint deviceValue)
        {
            // Unlike the person-pass decoder, this compares the whole value rather than the low
            // byte, so 0x11b yields Unknown and not Rfid.
            switch (deviceValue)
            {
                case 0x1b: //27
                    return LockOpenMethod.Rfid;
                case 0x1E: //30
                    return LockOpenMethod.BluetoothCode;
                case 0x1f: //31
                    return LockOpenMethod.QRCode;
                default:
                    return LockOpenMethod.Unknown;
            }
        }

        private const string pushActionPath = "action/PushMessage";

        /// <summary>
        /// Создаёт новый экземпляр AlarmListener-а: долгоживущий запрос, в котором устройство присылает
        /// JSON-сообщения VerifyPush и SnapPush.
        /// </summary>
        public AlarmListenerTFR(VideoSource.ConString conString, AlarmType alarmType)
            : base(conString)
        {
            try
            {
                this.alarmType = alarmType;

                // The URI carries no credentials; the parameters enable basic authentication with
                // the login and password instead.
                var uri = new Uri($"http://{conString.HttpHost}/{pushActionPath}");
                // The connect timeout is the per-IP timeout, and read/write adds 10000 ms. For
                // example, 5000 ms gives 5 s and 15 s.
                VideoSource.IRequestTimeout timeout = new VideoSource.NetworkTimeoutAggregator();
                var requestParams = new Peldatro.Net.DeviceRequests.HttpDeviceRequestParams(
                    restartOnError: true,
                    restartOnSuccess: true,
                    useBasicAuth: true,
                    login: conString.login,
                    password: conString.password,
                    connectTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip)),
                    readWriteTimeout: TimeSpan.FromMilliseconds(timeout.GetRequestTimeoutByIP(conString.ip) + 10000),
                    description: GetRequestDescription(uri));

                this.request = Peldatro.Net.DeviceRequests.MultilineHttpDeviceRequest.GetShared(uri, requestParams);
                this.request.InnerRequestStatusChangedOrDataReceived += InnerRequestStatusChangedOrDataReceivedEventHandler;
            }
            catch
            {
                // A partially built listener is disposed before rethrowing. Dispose checks request
                // for null because the failure may come before it is assigned.
                Dispose();
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. This listener then unsubscribes and releases its share of
            // the request.
            base.Dispose(disposing);
            if (disposing)
            {
                if (this.request != null)
                {
                    this.request.InnerRequestStatusChangedOrDataReceived -= InnerRequestStatusChangedOrDataReceivedEventHandler;
                    this.request.ReleaseShared();
                }
            }
        }
    }
}
