/*
 * Reads and writes a device's clock and time-sync settings through one date CGI endpoint, using
 * action=get or action=set, with authentication added to the URI by the inherited
 * AppendAuthIfNeeded. A get response is parsed in two ways: first as a single free-text line
 * matched by a regular expression, and if that fails, as separate key/value lines. One get
 * response supplies both the date and time and the NTP settings, which FillDateTimeSettings copies
 * into a settings object. SendDateTimeSettings goes the other way and sends only the values marked
 * as changed, except the sync mode, which is always sent. Other failures are rethrown as reception
 * or set exceptions, while ThreadAbortException is not wrapped.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;

using VideoSource;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.BSeries.Support;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries.API
{
    internal class DateCgiRequest : UrlAuthCgiRequest
    {
        #region Construction and initializing

        public DateCgiRequest(
            ConString conString,
            INetworkTimeoutAggregator networkTimeouts,
            HttpAuthenticationProtocol? authProtocol = null)
            : base(conString, networkTimeouts, authProtocol)
        {}

        #endregion // Construction and initializing

        #region Requests info
        /// <summary>
        /// Sends the get request and converts the response through ParseDateTimeParameters. Any
        /// failure, including an error response detected by ThrowExceptionIfErrorRespose, is
        /// rethrown as CameraParamsReceptionException carrying the URI that was requested.
        /// </summary>
        public DateTime GetDateTime()
        {
            var dateTime = DateTime.MinValue;
            // Declared outside the try so the catch block can report the URI in the exception.
            var requestURI = "";

            try
            {
                requestURI = "/cgi-bin/date_cgi?action=get";
                // The auth part must be in place before the request is sent and before any set
                // parameters are appended.
                requestURI = AppendAuthIfNeeded(requestURI);

                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 

                dateTime = ParseDateTimeParameters(resp);
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    "GetDateTime",
                    exc,
                    requestURI);
            }

            return dateTime;
        }
        /// <summary>
        /// Makes its own request through GetDateTime and then records in UTC the moment the device
        /// value was stored.
        /// </summary>
        public void FillDateTime(BSeriesDateTimeSettings settings)
        {
            settings.DeviceDateTime.Value = GetDateTime();
            settings.DeviceDateTimeFilledAt = DateTime.UtcNow;
        }
        /// <summary>
        /// Reuses a single get response for both the time fields and the NTP fields. The device's
        /// time-zone number becomes a zone through the settings object's TimeZoneFromIndex. Sync
        /// mode becomes NTP only when the parsed config is enabled, and Manual otherwise.
        /// </summary>
        public void FillDateTimeSettings(BSeriesDateTimeSettings settings)
        {
            var requestURI = "";

            try
            {
                requestURI = "/cgi-bin/date_cgi?action=get";
                requestURI = AppendAuthIfNeeded(requestURI);

                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode);

                settings.DeviceDateTime.Value = ParseDateTimeParameters(resp);
                settings.DeviceDateTimeFilledAt = DateTime.UtcNow;

                var parameters = ParseNtpParameters(resp);

                settings.TimeZone.Value = settings.TimeZoneFromIndex(parameters.TimeZone);
                settings.NtpServerAddress.Value = parameters.ServerURL;
                settings.SyncMode.Value =
                    parameters.Enabled ? DeviceDateTimeSyncMode.NTP : DeviceDateTimeSyncMode.Manual;
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(
                    conString,
                    "GetDateTime",
                    exc,
                    requestURI);
            }
        }
        /// <summary>
        /// Sends the year, month, day, hour, minute and second of the given value as they are, with
        /// no time-zone conversion. The response is only checked for an error.
        /// </summary>
        public void SetDateTime(DateTime dateTime)
        {
            try
            {
                string requestURI = "/cgi-bin/date_cgi?action=set";
                requestURI = AppendAuthIfNeeded(requestURI);
                // Appended after the auth part, so the URI reads action=set, then the auth part,
                // then the date fields.
                FillDateTimeParameters(dateTime, ref requestURI);

                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode); 
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    "SetDateTime",
                    exc);
            }
        }
        /// <summary>
        /// Builds a single set request. Date and time are included only when DeviceDateTime is
        /// marked changed, so a send without clock edits leaves the device clock alone. The NTP
        /// part is always appended and adds at least ntpEnable.
        /// </summary>
        public void SendDateTimeSettings(BSeriesDateTimeSettings settings)
        {
            try
            {
                string requestURI = "/cgi-bin/date_cgi?action=set";
                requestURI = AppendAuthIfNeeded(requestURI);
                if (settings.DeviceDateTime.IsValueChanged)
                {
                    FillDateTimeParameters(settings.DeviceDateTime.Value, ref requestURI);
                }
                FillNtpParameters(settings, ref requestURI);

                // if authorization is required it will be performed at GetCameraResponse call
                var resp = HttpSource.GetCameraResponse(requestURI, conString, networkTimeouts);

                // Throws DeviceProtocolParameterErrorException if error
                ThrowExceptionIfErrorRespose(conString, requestURI, resp.BodyLinesStr, resp.ResponseCode);
            }
            catch (ThreadAbortException) { } // pass

            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    "SetDateTime",
                    exc);
            }
        }

        #region Response parsing

        /// <summary>
        /// Matches the one-line form anchored at the start of the body: month, day, a comma, a
        /// four-digit year, then the time, an optional time-zone number, and a server name of word
        /// characters, dots or apostrophes. The seconds and time-zone groups may be absent. It is
        /// static and compiled because both parsers reuse it for every response.
        /// </summary>
        static Regex datetimeTemplate = new Regex(
            @"^(?<month>\d{1,2})\s(?<day>\d{1,2})\,\s(?<year>\d{4})\s*(?<hour>\d{1,2}):(?<minutes>\d{1,2}):(?<seconds>\d{1,2})*\s(?<timezone>\d{1,2})*\s(?<server>[\w'.']{1,})",
            RegexOptions.Compiled);

        /// <summary>
        /// Tries the one-line regex form first and falls back to separate year, month, day, hour,
        /// minute and second keys. In the fallback, a missing key keeps its default, so a body with
        /// none of these keys yields year 1, month 1, day 1 at midnight, which equals
        /// DateTime.MinValue.
        /// </summary>
        private DateTime ParseDateTimeParameters(CameraResponse response)
        {
            var dateTime = DateTime.MinValue;
            Match mtch = datetimeTemplate.Match(response.BodyLinesStr);

            if (mtch.Success)
            {
                dateTime = new DateTime(
                    Convert.ToInt32(mtch.Groups["year"].Value),
                    Convert.ToInt32(mtch.Groups["month"].Value),
                    Convert.ToInt32(mtch.Groups["day"].Value),
                    Convert.ToInt32(mtch.Groups["hour"].Value),
                    Convert.ToInt32(mtch.Groups["minutes"].Value),
                    Convert.ToInt32(mtch.Groups["seconds"].Value));
            }
            else
            {
                // These defaults form the earliest valid DateTime, so absent keys never make the
                // constructor throw. Out-of-range values such as month 13 still throw
                // ArgumentOutOfRangeException, which the callers wrap.
                int year = 1, month = 1, day = 1;
                int hour = 0, minute = 0, second = 0;
                string parameterName;

                parameterName = "year";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    year = Convert.ToInt32(response.BodyLines[parameterName].ToString());
                }

                parameterName = "month";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    // Month through second go through Convert.ToByte, so a negative value or one
                    // above 255 throws OverflowException before the DateTime range check.
                    month = Convert.ToByte(response.BodyLines[parameterName].ToString());
                }

                parameterName = "day";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    day = Convert.ToByte(response.BodyLines[parameterName].ToString());
                }

                parameterName = "hour";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    hour = Convert.ToByte(response.BodyLines[parameterName].ToString());
                }

                parameterName = "minute";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    minute = Convert.ToByte(response.BodyLines[parameterName].ToString());
                }

                parameterName = "second";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    second = Convert.ToByte(response.BodyLines[parameterName].ToString());
                }

                dateTime = new DateTime(
                    year, month, day,
                    hour, minute, second);
            }

            return dateTime;
        }
        /// <summary>
        /// In the one-line form, NTP is taken as enabled and the server is the last token; the time
        /// zone is set only when its group captured digits. In the key/value form, each field is
        /// set only if its key is present, and otherwise NTPConfig keeps its default.
        /// </summary>
        private NTPConfig ParseNtpParameters(CameraResponse response)
        {
            var parameters = new NTPConfig();
            Match mtch = datetimeTemplate.Match(response.BodyLinesStr);

            if (mtch.Success)
            {
                if (mtch.Groups["timezone"].Success)
                {
                    parameters.TimeZone = Convert.ToInt32(mtch.Groups["timezone"].Value);
                }
                parameters.ServerURL = mtch.Groups["server"].Value;
                parameters.Enabled = true;
            }
            else
            {
                string parameterName;

                parameterName = "timezone";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    parameters.TimeZone = Convert.ToInt32(response.BodyLines[parameterName].ToString());
                }

                parameterName = "ntpenable";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    // Only the exact word "open" enables NTP, matching what the request fillers
                    // write.
                    parameters.Enabled = response.BodyLines[parameterName].ToString() == "open";
                }

                parameterName = "ntphost";
                if (response.BodyLines.ContainsKey(parameterName))
                {
                    parameters.ServerURL = response.BodyLines[parameterName].ToString();
                }
            }

            return parameters;
        }

        #endregion // Response parsing

        #region Request filling

        private void FillDateTimeParameters(DateTime opts, ref string requestStr)
        {
            requestStr += string.Format("&year={0}&month={1}&day={2}&hour={3}&minute={4}&second={5}",
                opts.Year, opts.Month, opts.Day,
                opts.Hour, opts.Minute, opts.Second);
        }
        /// <summary>
        /// Always writes all three fields. A null server becomes an empty ntpHost, and the host is
        /// percent-encoded so characters such as &amp; or = cannot split the query.
        /// </summary>
        private void FillNtpParameters(NTPConfig opts, ref string requestStr)
        {
            string serverEnabled = opts.Enabled ? "open" : "close";

            requestStr += string.Format("&timezone={0}&ntpEnable={1}&ntpHost={2}",
                opts.TimeZone, serverEnabled, Uri.EscapeDataString(opts.ServerURL ?? string.Empty));
        }
        /// <summary>
        /// Sends timezone and ntpHost only when changed, but sends ntpEnable every time, mapping
        /// NTP to "open" and any other mode to "close". The zone is turned back into the device
        /// number by IndexFromTimeZone, the reverse of TimeZoneFromIndex used when reading.
        /// </summary>
        private void FillNtpParameters(BSeriesDateTimeSettings set, ref string requestStr)
        {
            if (set.TimeZone.IsValueChanged)
            {
                requestStr += string.Format("&timezone={0}", set.IndexFromTimeZone(set.TimeZone.Value));
            }
            string syncEnabled = set.SyncMode.Value == DeviceDateTimeSyncMode.NTP ? "open" : "close";
            requestStr += "&ntpEnable=" + syncEnabled;
            if (set.NtpServerAddress.IsValueChanged)
            {
                requestStr += "&ntpHost=" + Uri.EscapeDataString(set.NtpServerAddress.Value ?? string.Empty);
            }
        }

        #endregion // Request filling

        #endregion // Requests info
    }
}
