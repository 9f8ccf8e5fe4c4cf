/*
 * Reads and writes the camera's date/time and UPnP settings through GET requests to param.cgi.
 * FillDateTimeSettings turns the device's time configuration into typed values in currentSettings
 * and accepts them as the baseline. SendDateTimeSettingsToDevice later sends only the values
 * marked as changed and then accepts them again. SetTimeConfig and SetUPNPConfig send every field
 * in one request. GetUPNPConfig reads the UPnP group and throws one exception naming every missing
 * key. HTTP failures are wrapped in camera parameter exceptions; ThreadAbortException is swallowed
 * by the two setters and rethrown by the reader.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Text;
using VideoSource;
using Peldatro.Log4net.Extensions;
using log4net;
using Peldatro.Net;
using Peldatro.Camera;
using System.Globalization;
using System.Windows.Forms;
using Peldatro.WebSourceView;
using Peldatro.Camera.Settings;
using Peldatro.NetworkDeviceInfo;
using System.Linq;
namespace Peldatro.BDSeries
{
    public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
    {
        #region [Internal Methods:]

        /// <summary>
        /// Фиксация настроек даты и времени для дальнейшей работы с ними.
        /// </summary>
        private void FillDateTimeSettings() {
            TimeOptions dateTimeVal = GetTimeConfig();
            currentSettings.BDDateTimeSettings.DeviceDateTime.Value = dateTimeVal.SysTime;
            // The UTC moment of the read is kept next to the device time.
            currentSettings.BDDateTimeSettings.DeviceDateTimeFilledAt = DateTime.UtcNow;
            // TimeSpan.MinValue marks "unknown zone" and remains when the zone is missing or fails
            // to parse.
            currentSettings.BDDateTimeSettings.TimeZone.Value = TimeSpan.MinValue;// по умолчанию
            if (!String.IsNullOrEmpty(dateTimeVal.TimeZone)) {
                // Strips "GMT" and turns a decimal comma into a point. For example, "GMT+3"
                // becomes "+3", which gives 3 hours; "GMT-5,5" becomes "-5.5", which gives -5:30.
                // A bare "GMT" becomes "" and is then read as "0".
                string timeZoneVal = dateTimeVal.TimeZone.Replace("GMT", "").Replace(',', '.');
                if (timeZoneVal == "") {
                    timeZoneVal = "0";
                }
                double curTZOffset;
                // Invariant culture with only a sign and a decimal point allowed, so the result
                // does not depend on the machine's locale.
                if (Double.TryParse(timeZoneVal, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint,
                    System.Globalization.CultureInfo.InvariantCulture, out curTZOffset)) {
                    currentSettings.BDDateTimeSettings.TimeZone.Value = TimeSpan.FromHours(curTZOffset);
                }
            }
            // "none" and any unrecognized source leave the mode UNDEFINED.
            currentSettings.BDDateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.UNDEFINED;//по умолчанию
            if (!string.IsNullOrEmpty(dateTimeVal.SyncSource)) {
                switch (dateTimeVal.SyncSource.ToLowerInvariant()) {
                    case "none": {
                            currentSettings.BDDateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.UNDEFINED;
                            break;
                        }
                    case "pc": {
                            currentSettings.BDDateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.PC_SYNC;
                            break;
                        }
                    case "ntp": {
                            currentSettings.BDDateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.NTP;
                            break;
                        }
                }
            }
            currentSettings.BDDateTimeSettings.NtpServerAddress.Value = null;//по умолчанию
            if (dateTimeVal.NTPServer != null) {
                currentSettings.BDDateTimeSettings.NtpServerAddress.Value = dateTimeVal.NTPServer;
            }
            // MinValue marks "unknown interval" and remains for non-numeric text other than the
            // four keywords.
            currentSettings.BDDateTimeSettings.NtpSyncInterval.Value = TimeSpan.MinValue;//по умолчанию
            if (!string.IsNullOrEmpty(dateTimeVal.UpdateInterval)) {
                switch (dateTimeVal.UpdateInterval.ToLowerInvariant()) {
                    case "min": {
                            currentSettings.BDDateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromMinutes(1);
                            break;
                        }
                    case "hour": {
                            currentSettings.BDDateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromHours(1);
                            break;
                        }
                    case "day": {
                            currentSettings.BDDateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromDays(1);
                            break;
                        }
                    case "week": {
                            currentSettings.BDDateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromDays(7);
                            break;
                        }
                    default: {
                            ulong minutesValue;
                            // A plain number is read as minutes, for example "30" becomes 30
                            // minutes. ulong.TryParse rejects negative numbers.
                            if (ulong.TryParse(dateTimeVal.UpdateInterval, out minutesValue)) {
                                currentSettings.BDDateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromMinutes(minutesValue);
                            }
                            break;
                        }
                }
            }
            // Marks the values just read as unchanged, so only later edits count as changes for
            // SendDateTimeSettingsToDevice.
            currentSettings.BDDateTimeSettings.AcceptChanges();
        }

        /// <summary>
        /// Отправка камере настроек ntp(время/синхронизация).
        /// </summary>
        public HHERR_CODE SetTimeConfig(TimeOptions options) {
            // The sync source is compared case-sensitively. For "PC" the clock is set before the
            // parameter update, and for "None" after it. Any other source sends only the
            // parameters. The result is HHERR_NOERROR whenever no exception escapes, including
            // after a swallowed thread abort.
            HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;
            try {
                if (options.SyncSource == "PC") {
                    SetDateTime(options.SysTime);
                }
                // "+" in the zone is sent as %2B because a literal plus in a query string is read
                // as a space.
                HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update"
                                                + "&Time.SynSource=" + options.SyncSource
                                                + "&Time.TimeZone=" + options.TimeZone.Replace("+", "%2B")
                                                + "&Time.NTP.Server=" + options.NTPServer
                                                + "&Time.NTP.Update=" + options.UpdateInterval,
                                            _conString, NetworkTimeouts,
                                            receiveHandler: null, cancelToken: default(System.Threading.CancellationToken), 
                                            requestHandler: null, addHttpResponseCodeCheck: true, verb: "GET");
                if (options.SyncSource == "None") {
                    SetDateTime(options.SysTime);
                }
            }
            catch (ThreadAbortException) {
                //Поток прерван.
            }
            catch (Exception ex) {
                throw new CameraParamsSetException(conString, "SetRTPConfig", ex);
            }
            return ret;
        }

        /// <summary>
        /// Отправка настроек даты и времени DateTime в PeldatroDS.
        /// </summary>
        private void SendDateTimeSettingsToDevice(object bdSettings) {
            // Any argument that is not a BDSettingsContainer throws ArgumentInvalidException.
            BDSettingsContainer currentContainer = bdSettings as BDSettingsContainer;
            if (bdSettings is BDSettingsContainer == false) {
                throw new ArgumentInvalidException("bdSettings", bdSettings);
            }
            BDSeriesDateTimeSettings currentExternalSettings = currentContainer.BDDateTimeSettings;
            // Returns without any request when there are no date/time settings or nothing has
            // changed.
            if (currentExternalSettings?.HasChanges != true) {
                return;
            }
            // The permission check comes after the change check, so an unchanged container never
            // raises a permission error.
            if (securityLevel < UserSecurityLevelType.Administrator) {
                throw new PermissionRestrictionException(_conString, securityLevel);
            }
            StringBuilder urlPartBuilder = new StringBuilder();
            string syncSource = null;
            string syncSrcParam = null;
            //триггеры на наличие изменений:
            if (currentExternalSettings.TimeZone.IsValueChanged) {
                // The sign comes from TotalHours itself and "+" is added for zero or positive
                // zones, with the decimal point written as a comma. For example, -3.5 h becomes
                // "GMT-3,5", 3 h becomes "GMT+3", and zero is shortened to "GMT".
                var gmtStr = $"GMT{(currentExternalSettings.TimeZone.Value < TimeSpan.Zero ? "" : "+")}{currentExternalSettings.TimeZone.Value.TotalHours}".Replace('.',',');
                if (gmtStr == "GMT+0") {
                    gmtStr = "GMT";
                }
                urlPartBuilder.Append("&Time.TimeZone=").Append(gmtStr.Replace("+","%2B"));
            }
            // Only these three modes yield a sync source; any other value sends no SynSource
            // parameter.
            switch (currentExternalSettings.SyncMode.Value) {
                case DeviceDateTimeSyncMode.UNDEFINED: {
                        syncSource = "None";
                        break;
                    }
                case DeviceDateTimeSyncMode.PC_SYNC: {
                        syncSource = "PC";
                        break;
                    }
                case DeviceDateTimeSyncMode.NTP: {
                        syncSource = "NTP";
                        break;
                    }
            }
            if (syncSource != null) {
                syncSrcParam = "&Time.SynSource=" + syncSource;
                // The sync source is added to the combined request only when it changed, but
                // syncSrcParam is kept for the resend after a PC clock set.
                if (currentExternalSettings.SyncMode.IsValueChanged) {
                    urlPartBuilder.Append(syncSrcParam);
                }
            }
            if (currentExternalSettings.NtpServerAddress.IsValueChanged) {
                urlPartBuilder.Append("&Time.NTP.Server=").Append(currentExternalSettings.NtpServerAddress.Value);
            }
            if (currentExternalSettings.NtpSyncInterval.IsValueChanged) {
                string period2Send;
                // Inverse of the mapping in FillDateTimeSettings: 1, 60, 1440 and 10080 minutes
                // become keywords, and any other length is sent as whole minutes. For example, 90
                // minutes is sent as "90"; the cast drops fractional minutes.
                switch ((long)currentExternalSettings.NtpSyncInterval.Value.TotalMinutes) {
                    case 1: {
                            period2Send = "min";
                            break;
                        }
                    case 60: {
                            period2Send = "hour";
                            break;
                        }
                    case 1440: {
                            period2Send = "day";
                            break;
                        }
                    case 10080: {
                            period2Send = "week";
                            break;
                        }
                    default: {
                            period2Send = ((long)currentExternalSettings.NtpSyncInterval.Value.TotalMinutes).ToString();
                            break;
                        }
                }
                urlPartBuilder.Append("&Time.NTP.Update=").Append(period2Send);
            }
            {
                // All changed fields go out in one request, sent only when at least one field
                // changed.
                if (urlPartBuilder.Length > 0) {
                    HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update" + urlPartBuilder.ToString(),
                                                 _conString, NetworkTimeouts,
                                                 receiveHandler: null, cancelToken: default(System.Threading.CancellationToken), 
                                                 requestHandler: null, addHttpResponseCodeCheck: true, verb: "GET");
                }
            }
            // The clock is written for PC sync, or in manual mode when the device time was edited.
            // For PC sync, the sync source is then sent again on its own one second after
            // SetDateTime.
            if (currentExternalSettings.SyncMode.Value == DeviceDateTimeSyncMode.PC_SYNC ||
                (currentExternalSettings.SyncMode.Value == DeviceDateTimeSyncMode.UNDEFINED && currentExternalSettings.DeviceDateTime.IsValueChanged)) {
                SetDateTime(currentExternalSettings.DeviceDateTime.Value);
                if (currentExternalSettings.SyncMode.Value != DeviceDateTimeSyncMode.UNDEFINED && syncSrcParam != null) {
                    Thread.Sleep(1000);
                    HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update" + syncSrcParam.ToString(),
                                                 _conString, NetworkTimeouts,
                                                 receiveHandler: null, cancelToken: default(System.Threading.CancellationToken), 
                                                 requestHandler: null, addHttpResponseCodeCheck: true, verb: "GET");
                }
            }
            // Changes are accepted only after every request succeeded; an exception leaves them
            // pending, so a later call sends them again.
            currentExternalSettings.AcceptChanges();
        }

        /// <summary>
        /// Чтение настроек сети UPNP
        /// </summary>
        private UPNPOptions GetUPNPConfig() {
            // val collects the names of missing keys, comma-separated. For example, missing
            // friendlyname and nattraversal produce "UPNPName, NATTraversal", which is thrown
            // after the try so it is not wrapped again.
            string val = "";
            UPNPOptions options = new UPNPOptions();
            try {
                CameraResponse response = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Network.UPnP",
                                                                    _conString, NetworkTimeouts,
                                                                    receiveHandler: null, cancelToken: default(System.Threading.CancellationToken), 
                                                                    requestHandler: null, addHttpResponseCodeCheck: true, verb: "GET");
                if (response.BodyLines.ContainsKey("root.network.upnp.enabled")) {
                    // Only a value equal to cYes means enabled; any other text reads as disabled.
                    if ((string)response.BodyLines["root.network.upnp.enabled"] == cYes)
                        options.UPNPOn = true;
                    else
                        options.UPNPOn = false;
                }
                else {
                    val += (val.Length == 0 ? "" : ", ") + "UPNPOn";
                }
                if (response.BodyLines.ContainsKey("root.network.upnp.friendlyname")) {
                    options.FriendlyName = (string)response.BodyLines["root.network.upnp.friendlyname"];
                }
                else {
                    val += (val.Length == 0 ? "" : ", ") + "UPNPName";
                }
                if (response.BodyLines.ContainsKey("root.network.upnp.nattraversal.enabled")) {
                    if ((string)response.BodyLines["root.network.upnp.nattraversal.enabled"] == cYes)
                        options.NATTraversal = true;
                    else
                        options.NATTraversal = false;
                }
                else {
                    val += (val.Length == 0 ? "" : ", ") + "NATTraversal";
                }
            }
            catch (ThreadAbortException ex) {
                throw ex;
            }
            catch (Exception ex) {
                throw new CameraParamsReceptionException(_conString, "GetUPNPConfig", ex);
            }
            if (val.Length > 0) {
                throw new CameraParamsReceptionException(_conString, val);
            }
            return options;
        }

        /// <summary>
        /// Отправка камере настроек сети UPNP
        /// </summary>
        public HHERR_CODE SetUPNPConfig(UPNPOptions options) {
            // The friendly name is URL-escaped, and null is sent as empty. Any flag that is not
            // true is sent as cNo. The result is HHERR_NOERROR whenever no exception escapes.
            HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;
            try {
                HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update"
                                                + "&Network.UPnP.FriendlyName=" + Uri.EscapeDataString(options.FriendlyName ?? "")
                                                + "&Network.UPnP.Enabled=" + ((options.UPNPOn == true) ? cYes : cNo)
                                                + "&Network.UPnP.NATTraversal.Enabled=" + ((options.NATTraversal == true) ? cYes : cNo),
                                            _conString, NetworkTimeouts,
                                            receiveHandler: null, cancelToken: default(System.Threading.CancellationToken), 
                                            requestHandler: null, addHttpResponseCodeCheck: true, verb: "GET");
            }
            catch (ThreadAbortException) {
                //Поток прерван.
            }
            catch (Exception ex) {
                throw new CameraParamsSetException(conString, "SetUPNPConfig", ex);
            }
            return ret;
        }
        #endregion [Internal Methods:]
    }
}
