/*
 * Manages the camera's license-plate list through the lnpr_cgi endpoint. Each method builds an
 * absolute http URL on conString.HttpHost with an action of add, edit, remove, clear or list. It
 * sends that URL with HttpSource.GetResponseAsync under the shared network timeouts and the
 * caller's token, then checks the reply with ThrowExceptionIfErrorRespose. Argument checks run
 * before the try block, so they surface as plain ArgumentNullException. Any later failure,
 * including cancellation and error replies, is wrapped in CameraParamsSetException for writes or
 * CameraParamsReceptionException for the list. The list call turns the indexed number, begin and
 * end reply keys back into LicensePlateSettings records.
 */
namespace Peldatro.BSeries.API
{
    using Peldatro.Camera;
    using Peldatro.WebSourceView;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using VideoSource;

    /// <summary>
    /// Has no fields of its own; every request uses conString and networkTimeouts from
    /// BSeriesCgiRequest, so all calls go to the same device with the same timeouts.
    /// </summary>
    internal class LnprCgiRequest :
        BSeriesCgiRequest
    {
        #region constructors
        public LnprCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }
        #endregion
        #region public methods
        #region lpr
        /// <summary>
        /// Adds one plate entry. Number is required, while Begin and End are optional and left out
        /// of the query when null. For Number A123BC with only End set, the URL is
        /// ?action=add&amp;Number=A123BC&amp;End= followed by the End date.
        /// </summary>
        public async System.Threading.Tasks.Task AddLicensePlateSettingsAsync(
            LicensePlateSettings set, CancellationToken token = default(CancellationToken))
        {
            if (set == null)
            {
                throw new ArgumentNullException(nameof(set));
            }
            // An empty or null Number is rejected here, outside the try, so the caller gets this
            // ArgumentNullException itself rather than a wrapped one.
            if (string.IsNullOrEmpty(set.Number))
            {
                throw new ArgumentNullException(nameof(set.Number));
            }
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/lnpr_cgi?action=add";
                requestStr = $"{requestStr}&Number={set.Number}";
                if (set.Begin != null)
                {
                    // Dates are written as yyyy-MM-dd with the invariant culture, so the thread's
                    // culture cannot change the digits or separators; the time part of the
                    // DateTime is dropped.
                    requestStr = $"{requestStr}&Begin={set.Begin.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
                }

                if (set.End != null)
                {
                    requestStr = $"{requestStr}&End={set.End.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
                }

                // ConfigureAwait(false) lets the rest of the method continue without returning to
                // the caller's synchronization context.
                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                // A reply can arrive and still carry an error code or error body; this call turns
                // that into an exception, which the catch below then wraps like any other failure.
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                // Wraps every failure raised inside the try, including OperationCanceledException
                // from the token, together with the method name, so callers handle one exception
                // type for the whole operation.
                throw new CameraParamsSetException(
                    conString,
                    nameof(AddLicensePlateSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Same request shape as AddLicensePlateSettingsAsync but with action=edit. Number is the
        /// only required field, and Begin and End are sent only when they have a value.
        /// </summary>
        public async System.Threading.Tasks.Task EditLicensePlateSettingsAsync(
            LicensePlateSettings set, CancellationToken token = default(CancellationToken))
        {
            if (set == null)
            {
                throw new ArgumentNullException($"{nameof(set)}");
            }
            if (string.IsNullOrEmpty(set.Number))
            {
                throw new ArgumentNullException($"{nameof(LicensePlateSettings)}");
            }

            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/lnpr_cgi?action=edit";
                requestStr = $"{requestStr}&Number={set.Number}";
                if (set.Begin != null)
                {
                    requestStr = $"{requestStr}&Begin={set.Begin.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
                }

                if (set.End != null)
                {
                    requestStr = $"{requestStr}&End={set.End.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}";
                }

                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(EditLicensePlateSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Removes an entry by Number alone; Begin and End in set are ignored and never reach the
        /// query.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteLicensePlateSettingsAsync(
            LicensePlateSettings set, CancellationToken token = default(CancellationToken))
        {
            if (set == null)
            {
                throw new ArgumentNullException($"{nameof(set)}");
            }
            if (string.IsNullOrEmpty(set.Number))
            {
                throw new ArgumentNullException($"{nameof(LicensePlateSettings)}");
            }
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/lnpr_cgi?action=remove";
                requestStr = $"{requestStr}&Number={set.Number}";
                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(DeleteLicensePlateSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Sends action=clear with no parameters. Any exception, including cancellation, comes back
        /// wrapped in CameraParamsSetException.
        /// </summary>
        public async System.Threading.Tasks.Task
            ClearLicensePlateSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/lnpr_cgi?action=clear";
                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(ClearLicensePlateSettingsAsync),
                    exc);
            }
        }
        /// <summary>
        /// Reads the whole plate list. The reply is a flat table of indexed keys such as number0,
        /// begin0, end0, number1 and so on. ParseListResponse is given the number prefix and
        /// getRecord, which builds one record per index.
        /// </summary>
        public async System.Threading.Tasks.Task
            <IEnumerable<LicensePlateSettings>>
            ListLicensePlateSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            try
            {
                string requestStr = $"http://{conString.HttpHost}/cgi-bin/lnpr_cgi?action=list";
                var resp = await HttpSource.GetResponseAsync(
                    uri: new Uri(requestStr),
                    conString: conString,
                    timeout: networkTimeouts,
                    cancelToken: token).ConfigureAwait(continueOnCapturedContext: false);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
                var respBodyLines = resp.BodyLines;
                // Builds one record from the keys ending in index. A missing number key leaves
                // Number unset, and a missing or empty begin or end value leaves that date unset.
                LicensePlateSettings getRecord(int index)
                {
                    LicensePlateSettings record = new LicensePlateSettings();
                    string curKey = $"number{index}";
                    if (respBodyLines.Contains(curKey))
                    {
                        record.Number = respBodyLines[curKey].ToString();
                    }

                    curKey = $"begin{index}";
                    if (respBodyLines.Contains(curKey) && !string.IsNullOrEmpty(respBodyLines[curKey].ToString()))
                    {
                        // ParseExact throws FormatException unless the value matches yyyy-MM-dd
                        // exactly, so a value carrying a time part or another separator fails.
                        record.Begin = DateTime.ParseExact(respBodyLines[curKey].ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    curKey = $"end{index}";
                    if (respBodyLines.Contains(curKey) && !string.IsNullOrEmpty(respBodyLines[curKey].ToString()))
                    {
                        record.End = DateTime.ParseExact(respBodyLines[curKey].ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    }

                    return record;
                }

                // Calling ToList here makes any deferred parsing finish inside the try, so errors
                // from getRecord are caught and wrapped here rather than surfacing during the
                // caller's enumeration.
                var result = ParseListResponse<LicensePlateSettings>(
                    respBodyLines,
                    "number",
                    getRecord).ToList();
                return result;
            }
            catch (Exception exc)
            {
                // Read failures use CameraParamsReceptionException, unlike the write methods
                // above, which use CameraParamsSetException.
                throw new CameraParamsReceptionException(
                    conString,
                    nameof(ListLicensePlateSettingsAsync),
                    exc);
            }
        }
        #endregion
        #endregion
    }
}
