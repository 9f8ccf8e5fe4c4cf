/*
 * Reads and sets the camera clock through date_cgi. It uses BaseLegacyAuthCgiHelper, so each path
 * passes through AppendLegacyAuthIfNeeded with the firmware version given to the constructor.
 * GetDateTime parses the reply in two stages. It first applies a regular expression to the raw
 * body text. If that does not match, it reads individual year, month, day, hour, minute and second
 * keys from the parsed table. SetDateTime writes the six components of the given DateTime as query
 * parameters after whatever the auth step added.
 */
using System;
using System.Threading;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.BSeries;
using VideoSource;
using System.Text.RegularExpressions;

namespace Peldatro.BSeries.API.CgiHelpers
{
    /// <summary>
    /// Клиент date_cgi
    /// </summary>
    class DateCgiHelper : BaseLegacyAuthCgiHelper
    {
        public DateCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, FirmwareVersion firmwareVersion)
            : base(conString, networkTimeouts, firmwareVersion) { }

        /// <summary>
        /// Получить текущую дату и время на камере.
        /// </summary>
        public DateTime GetDateTime()
        {
            DateTime res = DateTime.MinValue;
            // Declared outside the try so the catch can attach it to the exception. It holds the
            // path without the auth part.
            string requestStr = "";
            try
            {
                requestStr = "/cgi-bin/date_cgi?action=get";
                var authRequestStr = AppendLegacyAuthIfNeeded(requestStr);
                CameraResponse response = HttpSource.GetCameraResponse(
                    authRequestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, authRequestStr, response.BodyLinesStr, response.ResponseCode);
                // The whole response is passed because the parser needs both the raw text and the
                // parsed table.
                res = ParseGetDateTimeResponse(response);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "GetDateTime", e, requestStr);
            }
            return res;
        }

        /// <summary>
        /// Установить время на камере.
        /// </summary>
        /// <param name="dateTime">Время, которое необходимо установить</param>
        public void SetDateTime(DateTime dateTime)
        {
            try
            {
                var requestStr = "/cgi-bin/date_cgi?action=set";
                // Auth is appended before the date fields, so the date parameters always follow
                // whatever the base class adds.
                requestStr = AppendLegacyAuthIfNeeded(requestStr);
                FillSetDateTimeRequest(dateTime, ref requestStr);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "SetDateTime", e);
            }
        }

       
        #region Private methods

        /// <summary>
        /// Регулярное выражение для распознования ответа на запрос получения даты и времени.
        /// </summary>
        private static Regex datetimeTemplate = new Regex(
            @"^(?<month>\d{1,2})\s(?<day>\d{1,2})\,\s(?<year>\d{4})\s*(?<hour>\d{1,2}):(?<minutes>\d{1,2}):(?<seconds>\d{1,2})*\s(?<ntp>\d{2})*\s(?<server>[\w'.']{1,})",
            RegexOptions.Compiled);

        /// <summary>
        /// The pattern expects: month and day of one or two digits with a comma after the day, a
        /// four-digit year, then hour:minutes:seconds. An optional two-digit ntp field and a server
        /// token of word characters, dots or apostrophes follow. The seconds group is optional, so
        /// a match without it leaves the group empty and Convert.ToInt32("") throws
        /// FormatException. GetDateTime wraps that exception.
        /// </summary>
        private DateTime ParseGetDateTimeResponse(CameraResponse response)
        {
            DateTime res = DateTime.MinValue;

            Match datetimeMatch = datetimeTemplate.Match(response.BodyLinesStr);

            if (datetimeMatch.Success)
            {
                // An impossible combination such as month 13 makes the DateTime constructor throw
                // ArgumentOutOfRangeException, which GetDateTime also wraps.
                res = new DateTime(Convert.ToInt32(datetimeMatch.Groups["year"].Value), Convert.ToInt32(datetimeMatch.Groups["month"].Value), Convert.ToInt32(datetimeMatch.Groups["day"].Value),
                                    Convert.ToInt32(datetimeMatch.Groups["hour"].Value), Convert.ToInt32(datetimeMatch.Groups["minutes"].Value), Convert.ToInt32(datetimeMatch.Groups["seconds"].Value));
            }
            else
            {
                // Fallback defaults of year 1, month 1, day 1 and 0:00:00 mean a body with none of
                // the keys produces a value equal to DateTime.MinValue.
                int yyyy = 1;
                byte mm = 1;
                byte dd = 1;
                byte h = 0;
                byte m = 0;
                byte s = 0;

                string parKey = "year";
                if (response.BodyLines.ContainsKey(parKey))
                    yyyy = Convert.ToInt32(response.BodyLines[parKey].ToString());
                parKey = "month";
                if (response.BodyLines.ContainsKey(parKey))
                    mm = Convert.ToByte(response.BodyLines[parKey].ToString());
                parKey = "day";
                if (response.BodyLines.ContainsKey(parKey))
                    dd = Convert.ToByte(response.BodyLines[parKey].ToString());
                parKey = "hour";
                if (response.BodyLines.ContainsKey(parKey))
                    h = Convert.ToByte(response.BodyLines[parKey].ToString());
                // The table keys are minute and second, unlike the regex groups minutes and
                // seconds.
                parKey = "minute";
                if (response.BodyLines.ContainsKey(parKey))
                    m = Convert.ToByte(response.BodyLines[parKey].ToString());
                parKey = "second";
                if (response.BodyLines.ContainsKey(parKey))
                    s = Convert.ToByte(response.BodyLines[parKey].ToString());
                res = new DateTime(yyyy, mm, dd, h, m, s);
            }

            return res;
        }

        private void FillSetDateTimeRequest(DateTime opts, ref string requestStr) 
        {
            // The components are taken as stored, with no time-zone conversion and no zero
            // padding. For example, 9:05:03 becomes hour=9&minute=5&second=3.
            requestStr += string.Format("&year={0}&month={1}&day={2}&hour={3}&minute={4}&second={5}", opts.Year, opts.Month, opts.Day, opts.Hour, opts.Minute, opts.Second);
        }

        #endregion //Private methods
    }
}
