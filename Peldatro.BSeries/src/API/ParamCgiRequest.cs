/*
 * Reads and writes a camera's date and time configuration through its param.cgi HTTP interface.
 * FillSettings sends a list request, checks the response for errors, then maps the known root.time
 * keys onto the settings container. SendSettings builds an update query from only the settings
 * flagged as changed, and sends it only when at least one parameter was added. Both paths rethrow
 * NotSupportedException, turn an HTTP protocol error found in the exception chain into
 * NotSupportedException, wrap other failures in camera-specific exceptions, and give
 * ThreadAbortException its own empty catch.
 */
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.WebSourceView;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using VideoSource;

namespace Peldatro.BSeries.API
{
    class ParamCgiRequest : BSeriesCgiRequest
    {
        /// <summary>
        /// Used when the stored server value has no ":port" suffix; 123 is the standard NTP port.
        /// </summary>
        private static int DefaultNtpServerPort = 123;

        public ParamCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }

        public void FillSettings(BSettingsContainer settings)
        {
            // Declared before the try so the catch can report which request failed; it is still
            // empty if the failure happens before assignment.
            string requestStr = "";
            try
            {
                requestStr = "/cgi-bin/param.cgi?action=list";
                var response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                // The error check runs before parsing, so an error page is never parsed as
                // settings.
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                ParseListResponse(response, settings);
            }
            catch (ThreadAbortException)
            {
                ///skip
            }
            catch (NotSupportedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The filter matches a WebException with ProtocolError status, which covers HTTP
                // error codes. When CheckInnerException reports a match, the camera is treated as
                // not supporting this endpoint.
                if (ex.CheckInnerException(e => e is WebException && ((WebException)e).Status.In(WebExceptionStatus.ProtocolError)))
                {
                    throw new NotSupportedException();
                }
                else
                {
                    throw new CameraParamsReceptionException(conString, "BSettingsContainer", ex, requestStr);
                }
            }
        }

        private void ParseListResponse(CameraResponse response, BSettingsContainer settings)
        {
            // Set on every successful list response, whatever keys the response contains.
            settings.BDateTimeSettings.NtpServerSetModeSupported = true;
            var keyToCheck = "root.time.syncsource";
            // Any value other than exactly "ntp" maps to Manual. A missing key leaves the previous
            // SyncMode untouched.
            if (response.BodyLines.ContainsKey(keyToCheck))
            {
                //ntp, manual
                settings.DateTimeSettings.SyncMode.Value = (response.BodyLines[keyToCheck].ToString() == "ntp" ? DeviceDateTimeSyncMode.NTP : DeviceDateTimeSyncMode.Manual);
            }

            // This key must be parsed before the server key below, because NtpServerSetManually
            // decides which server key is read.
            keyToCheck = "root.time.typentp";
            if (response.BodyLines.ContainsKey(keyToCheck))
            {//manual, auto
                //! NTPServerSetMode отображает выбор между автоматически назначаемыми DNS-серверами, и серверами
                //!тайм-сервера
                //! поэтому для проверки, заданы ли параметры в настрйоках даты и времени вручную - проверяем его        
                settings.DateTimeSettings.NtpServerSetManually.Value = (response.BodyLines[keyToCheck].ToString() == "manual");
            }

            //Частный случай - если велась работе по DNS,
            var keyToCheck2 = "root.time.volatileserver";
            // Manual mode reads root.time.serverntp; otherwise the volatile server key is read. If
            // the typentp key was absent, the flag's earlier value decides.
            if (settings.DateTimeSettings.NtpServerSetManually.Value)
            {
                keyToCheck = "root.time.serverntp";
            }
            else
            {
                keyToCheck = keyToCheck2;
            }

            // If the chosen key is missing, the address and port keep their previous values.
            if (response.BodyLines.ContainsKey(keyToCheck))
            {
                ParseAddressAndPort(
                    response.BodyLines[keyToCheck].ToString(),
                    out string address,
                    out int port);
                settings.DateTimeSettings.NtpServerAddress.Value = address;
                settings.DateTimeSettings.NtpServerPort.Value = port;

            }

            keyToCheck = "root.time.update";
            if (response.BodyLines.ContainsKey(keyToCheck))
            {
                // The camera reports minutes, so "60" becomes a one-hour interval. Non-numeric
                // text throws here, and the catch in FillSettings handles it.
                var syncIntervalMins = Convert.ToInt32(response.BodyLines[keyToCheck]);
                settings.DateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromMinutes(syncIntervalMins);
            }

            keyToCheck = "root.time.timezone";
            if (response.BodyLines.ContainsKey(keyToCheck))
            {
                var tzIndex = Convert.ToInt32(response.BodyLines[keyToCheck]);
                // The camera stores a zone index, and the container translates it into its own
                // time zone item.
                var tzItem = settings.BDateTimeSettings.TimeZoneFromIndex(tzIndex);
                settings.DateTimeSettings.TimeZone.Value = tzItem;
            }
        }

        private void ParseAddressAndPort(string input, out string address, out int port)
        {
            address = input;
            port = DefaultNtpServerPort;
            if (input.Contains(":"))
            {
                var split = input.Split(':');
                address = split[0];
                port = Convert.ToInt32(split[1]);
            }
        }

        public void SendSettings(BSettingsContainer settings)
        {
            try
            {
                // The bare prefix with no parameters; the comparison below uses it to detect
                // whether anything was appended.
                var requestBegin = "/cgi-bin/param.cgi?action=update";

                var requestStr = FillUpdateRequest(settings, requestBegin);
                // When no setting changed, no request is sent at all.
                if (requestStr != requestBegin)
                {
                    var response = HttpSource.GetCameraResponse(
                        requestStr,
                        conString, networkTimeouts);
                    ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                }
            }
            catch (ThreadAbortException)
            {
                ///skip
            }
            catch (NotSupportedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if(ex.CheckInnerException(e => e is WebException && ((WebException)e).Status.In(WebExceptionStatus.ProtocolError)))
                {
                    throw new NotSupportedException();
                }
                else
                {
                    throw new CameraParamsSetException(conString, "BSettingsContainer", ex);
                }
            }
        }

        private string FillUpdateRequest(BSettingsContainer settings, string requestBegin)
        {
            var requestStr = requestBegin;
            // SyncSource is also resent when only the manual flag changed, so the camera gets both
            // values together.
            if (settings.DateTimeSettings.SyncMode.IsValueChanged || settings.DateTimeSettings.NtpServerSetManually.IsValueChanged)
            {
                //Если было активировано получение внешнего времени, реализованное
                //Через NTP, выбор автоматического или ручного получения синхронизации
                var syncMode = settings.DateTimeSettings.SyncMode.Value == DeviceDateTimeSyncMode.NTP
                    ? "ntp" : "manual";
                // Update parameters use Time.* names, which differ in case and prefix from the
                // root.time.* keys read in ParseListResponse.
                requestStr = $"{requestStr}&{"Time.SyncSource"}={syncMode}";
            }

            if (settings.DateTimeSettings.NtpServerSetManually.IsValueChanged)
            {
                var ntpServerSetMode = settings.DateTimeSettings.NtpServerSetManually.Value ? "manual" : "auto";
                requestStr = $"{requestStr}&{"Time.TypeNTP"}={ntpServerSetMode}";
            }

            if (settings.DateTimeSettings.NtpServerSetManually.Value)
            {
                if (settings.DateTimeSettings.NtpServerAddress.IsValueChanged || settings.DateTimeSettings.NtpServerPort.IsValueChanged)
                {
                    var ntpAddr = $"{"Time.ServerNTP"}={settings.DateTimeSettings.NtpServerAddress.Value}:{settings.DateTimeSettings.NtpServerPort.Value}";
                    requestStr = $"{requestStr}&{ntpAddr}";
                }
            }

            if (settings.DateTimeSettings.NtpSyncInterval.IsValueChanged)
            {
                //Интервал обновления параметров
                var syncIntervalStr = settings.DateTimeSettings.NtpSyncInterval.Value.TotalMinutes;
                // TotalMinutes converts the interval back to camera units, so one hour gives
                // Time.Update=60.
                requestStr += $"&{"Time.Update"}={syncIntervalStr}";
            }

            if (settings.DateTimeSettings.TimeZone.IsValueChanged)
            {
                //Задаётся значением индекса в локальном хранилище TimeZoneItem значений индекса.
                var timeZoneStr = settings.BDateTimeSettings.IndexFromTimeZone(settings.DateTimeSettings.TimeZone.Value);
                // Sends the index, which is the reverse of TimeZoneFromIndex used when parsing.
                requestStr += $"&{"Time.Timezone"}={timeZoneStr}";
            }
            return requestStr;
        }

    }
}
