/*
 * Queries the device's person list by POSTing to action/SearchPersonList with a time window and
 * paging. It returns either full PersonSettings or just identifier pairs, together with the
 * device's total count. Both public methods follow the same flow: build the JSON, post it, check
 * the HTTP status, and treat a specific "not found" reply as an empty result. Otherwise they check
 * the API status and parse "info.List" and "info.Totalnum" through
 * ParseResponceForSearchPersonList. Any exception other than ThreadAbortException is wrapped in
 * CameraParamsReceptionException, which carries the connection and the method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.WebSourceView;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
    class SearchPersonListTFRRequest : BaseTFRRequest
    {
        #region private 
        /// <summary>
        /// Requirements passed to PersonTFRJsonAssistant, which maps each list entry to
        /// PersonSettings.
        /// </summary>
        private PersonSettingsRequirements psReq { get; }
        #endregion

        #region Constructor
        public SearchPersonListTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements requirements) : base(conString, networkTimeouts)
        {
            psReq = requirements;
        }
        #endregion

        #region Methods
        #region Public
        public async Task<SearchPersonListResult> SearchPersonListAsync(DateTime beginDateTime, DateTime endDateTime, int beginIndex, int count, bool getPicture = false, CancellationToken cancelToken = default)
        {
            // The result starts with an empty list and a total of 0. A "not found" reply therefore
            // returns an empty collection rather than null.
            var result = new SearchPersonListResult
            {
                PersonSettings = new List<PersonSettings>(),
            };
            try
            {
                // The client is disposed when the try block ends, after the response has been
                // read.
                using var httpClient = HttpSource.GetHttpClient(conString, networkTimeouts);

                var requestBody = GetJsonHttpContent(GetSearchPersonListRequestJson(beginDateTime, endDateTime, beginIndex, count, getPicture));
                var response = await CameraResponse.FromHttpClientAsync(httpClient, GetRequestString("action/SearchPersonList"), HttpMethod.Post, requestBody, null, cancelToken).ConfigureAwait(continueOnCapturedContext: false);

                CheckHTTPStatusOK(response);
                // The not-found check runs first, so that reply becomes an empty result instead of
                // being passed to CheckTfrApiStatusOK.
                if (!CheckSearchPersonListResponceNotFound(response.BodyLinesStr))
                {
                    CheckTfrApiStatusOK(response.BodyLinesStr);
                    result.PersonSettings = GetPersonsForSearchPersonList(response.BodyLinesStr, out var totalNum);
                    result.TotalCountPersonsOnDevice = totalNum;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, nameof(SearchPersonListAsync), e);
            }
            return result;
        }
        public async Task<SearhPersonIDListResult> SearhPersonIDListAsync(DateTime beginDateTime, DateTime endDateTime, int beginIndex, int count, CancellationToken cancelToken = default)
        {
            var result = new SearhPersonIDListResult
            {
                PersonIDs = new List<PersonIdentifierPair>(),
            };
            try
            {
                using var httpClient = HttpSource.GetHttpClient(conString, networkTimeouts);
                // Pictures are never requested here because only the identifiers are read.
                var requestBody = GetJsonHttpContent(GetSearchPersonListRequestJson(beginDateTime, endDateTime, beginIndex, count, false));
                var response = await CameraResponse.FromHttpClientAsync(httpClient, GetRequestString("action/SearchPersonList"), HttpMethod.Post, requestBody, null, cancelToken).ConfigureAwait(continueOnCapturedContext: false);

                CheckHTTPStatusOK(response);
                if (!CheckSearchPersonListResponceNotFound(response.BodyLinesStr))
                {
                    CheckTfrApiStatusOK(response.BodyLinesStr);
                    result.PersonIDs = GetPersonsIDForSearchPersonList(response.BodyLinesStr, out var totalNum);
                    result.TotalCountPersonsOnDevice = totalNum;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, nameof(SearhPersonIDListAsync), e);
            }
            return result;
        }
        #endregion

        #region Private
        private IEnumerable<PersonSettings> GetPersonsForSearchPersonList(string bodyLinesStr, out int totalNum)
        {
            var result = new List<PersonSettings>();
            ParseResponceForSearchPersonList(bodyLinesStr, out totalNum, out var personJSArray);

            var pa = new PersonTFRJsonAssistant(psReq);
            // A null or empty list leaves the result empty, while totalNum still carries whatever
            // the device reported.
            if (personJSArray != null && personJSArray.Count() > 0)
            {
                foreach (var per in personJSArray)
                {
                    result.Add(pa.ToPersonSettings(per));
                }
            }
            return result;
        }

        private static bool CheckSearchPersonListResponceNotFound(string bodyLinesStr)
        {
            // A reply counts as "not found" only when the body is non-empty, "code" is 468 and
            // "info.Detail" is exactly "can't find person". Any other 468 reply goes on to the
            // status check. Invalid JSON makes JObject.Parse throw, and the caller wraps that
            // exception.
            return (bodyLinesStr != string.Empty && 
                TryGetParameterValue<int>(bodyLinesStr, "code", out var resCode) && 
                resCode == 468 &&
                TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string resDetail)
                && resDetail == "can't find person");
        }

        private static string GetSearchPersonListRequestJson(DateTime beginDateTime, DateTime endDateTime, int beginIndex, int count, bool getPicture)
        {
            // The query always asks for whitelist persons. Gender 2 and the Age range are fixed
            // values; the interpolation produces "-1000-2147483647".
            var jo = new JObject(
                new JProperty("operator", "SearchPersonList"),
                new JProperty("info",
                    new JObject(
                        new JProperty("PersonType", PersonAccessListType.Whitelist.ToInt()),
                        new JProperty("Gender", 2),
                        new JProperty("Age", $"-1000-{int.MaxValue}"),
                        new JProperty("Picture", getPicture ? 1 : 0),
                        new JProperty("BeginNO", beginIndex),
                        new JProperty("RequestCount", count),
                        new JProperty("BeginTime", beginDateTime.ToString("yyyy-MM-ddTHH:mm:ss")),
                        new JProperty("EndTime", endDateTime.ToString("yyyy-MM-ddTHH:mm:ss")))));
            return jo.ToString();
        }

        private static IEnumerable<PersonIdentifierPair> GetPersonsIDForSearchPersonList(string bodyLinesStr, out int totalNum)
        {
            var result = new List<PersonIdentifierPair>();
            ParseResponceForSearchPersonList(bodyLinesStr, out totalNum, out var personJSArray);

            if (personJSArray != null && personJSArray.Count() > 0)
            {
                foreach (var per in personJSArray)
                {
                    var ids = new PersonIdentifierPair();
                    // The scan stops early once both CustomizeID and LibID are positive. An
                    // identifier missing from the record keeps its default.
                    foreach (JProperty p in per)
                    {
                        switch (p.Name)
                        {
                            case "CustomizeID":
                                ids.CustomID = p.GetValue<int>();
                                break;
                            case "LibID":
                                ids.InternalID = p.GetValue<int>();
                                break;
                        }

                        if (ids.InternalID > 0 && ids.CustomID > 0)
                        {
                            break;
                        }
                    }
                    // Each list entry adds one pair, even when one or both identifiers were not
                    // found.
                    result.Add(ids);
                }
            }

            return result;
        }

        private static void ParseResponceForSearchPersonList(string bodyLinesStr, out int totalNum, out JToken[] personsJson)
        {
            totalNum = 0;
            // personsJson is null when "info" or its "List" is missing. totalNum receives whatever
            // TryGetParameterValue writes.
            JToken jToken = JObject.Parse(bodyLinesStr)["info"];
            TryGetParameterValue(jToken, "Totalnum", out totalNum);
            personsJson = jToken?.Value<JToken>("List")?.ToArray();
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Carry one page of results plus the device-wide person count, which lets callers page through
    /// the list by advancing beginIndex.
    /// </summary>
    class SearchPersonListResult
    {
        public IEnumerable<PersonSettings> PersonSettings { get; set; }
        public int TotalCountPersonsOnDevice { get; set; }
    }

    class SearhPersonIDListResult
    {
        public IEnumerable<PersonIdentifierPair> PersonIDs { get; set; }
        public int TotalCountPersonsOnDevice { get; set; }
    }
}
