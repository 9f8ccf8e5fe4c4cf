/*
 * Fetches a single person by custom identifier through a POST to action/SearchPerson. It returns
 * null when the device answers code 467 with Detail "Unknown SearchID". Otherwise it checks the
 * HTTP and API status and maps "info" to PersonSettings. When a picture was requested, it copies
 * "picinfo" into Portrait. Any failure other than ThreadAbortException is wrapped in
 * CameraParamsReceptionException.
 */
using System;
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
    class SearchPersonTFRRequest : BaseTFRRequest
    {
        #region private 
        private PersonSettingsRequirements psReq { get; }
        #endregion

        #region Constructor
        public SearchPersonTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements requirements) : base(conString, networkTimeouts)
        {
            psReq = requirements; 
        }
        #endregion

        #region Methods
        #region Public
        public async Task<PersonSettings> SearchPersonAsync(int customizeID, bool getPicture = false, CancellationToken cancelToken = default)
        {
            PersonSettings result = null;
            try
            {
                using var httpClient = HttpSource.GetHttpClient(conString, networkTimeouts);

                var requestBody = GetJsonHttpContent(GetSearchPersonRequestJson(customizeID, getPicture));
                var response = await CameraResponse.FromHttpClientAsync(httpClient, GetRequestString("action/SearchPerson"), HttpMethod.Post, requestBody, null, cancelToken).ConfigureAwait(continueOnCapturedContext: false);
                // This label is passed to the status checks so that their errors name the
                // identifier that was searched for.
                string paramType = $"СustomizeID={customizeID}";

                CheckHTTPStatusOK(response, paramType);
                // The unknown-ID reply is detected before CheckTfrApiStatusOK, so the caller
                // receives null instead of an exception.
                if (TryCheckResponceStatusNotFound(response.BodyLinesStr))
                {
                    return null;
                }
                CheckTfrApiStatusOK(response.BodyLinesStr, paramType);

                var pa = new PersonTFRJsonAssistant(psReq);
                result = pa.ToPersonSettings(JObject.Parse(response.BodyLinesStr)["info"]);
                // Portrait is overwritten only when a picture was requested and "picinfo" is found
                // in the response.
                if (getPicture && TryGetParameterValue(response.BodyLinesStr, "picinfo", out string picinfo))
                {
                    result.Portrait = picinfo;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, nameof(SearchPersonAsync), e);
            }
            return result;
        }
        #endregion

        #region Private
        private static string GetSearchPersonRequestJson(int customizeID, bool getPicture)
        {
            // SearchType 0 is sent together with the custom identifier as SearchID.
            var jo = new JObject(
                new JProperty("operator", "SearchPerson"),
                new JProperty("info",
                    new JObject(
                        new JProperty("SearchType", 0),
                        new JProperty("SearchID", customizeID),
                        new JProperty("Picture", getPicture ? 1 : 0))));
            return jo.ToString();
        }

        private static bool TryCheckResponceStatusNotFound(string bodyLinesStr)
        {
            // The not-found result requires a non-empty body, code 467 and a Detail of exactly
            // "Unknown SearchID". Any other error is left to CheckTfrApiStatusOK.
            return (bodyLinesStr != string.Empty &&
                TryGetParameterValue<int>(bodyLinesStr, "code", out var resCode) &&
                resCode == 467 &&
                TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string resDetail)
                && resDetail == "Unknown SearchID");
        }
        #endregion
        #endregion
    }
}
