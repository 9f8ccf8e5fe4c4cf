/*
 * Sends a TFR "AddPersons" POST for a batch of persons and turns the per-person failures reported
 * by the device into exceptions. AddPersonsAsync serialises the batch with
 * GetAddPersonsRequestJson, posts it, and checks the HTTP and API status. It then reads the
 * ErrInfo entries through GetErorsForAddPersons. Each entry is matched back to a submitted person
 * by ID and described with the error-code table when the code is known. Failures leave the method
 * wrapped in CameraParamsSetException, while a ThreadAbortException is caught with no handling.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using VideoSource;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.BSeries.Support;
using Peldatro.WebSourceView;


namespace Peldatro.BSeries.TFR.Requests
{
    internal class AddPersonsTFRRequest : BaseTFRRequest
    {
        /// <summary>
        /// Maps device error codes from ErrInfo to an UpdatePersonErrors value plus English text. A
        /// code not listed here, such as 472, still produces an exception, only without this detail
        /// pair.
        /// </summary>
        private readonly Dictionary<int, KeyValuePair<UpdatePersonErrors, string>> AddPersonsErrorDetailDict =
            new Dictionary<int, KeyValuePair<UpdatePersonErrors, string>>()
            {
                { 461, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.IDAlreadyExisted, "CustomizeID or UUID had existed") },
                { 463, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.FailedGetPictureUriKeyword, "Failed to get picURI keyword")},
                { 464, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.FailedResolveServerAddressOfPicture, "Failed to resolve the server address of the picture")},
                { 465, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.GetUriImageTimeoutOrDownloadImageFailed, "Get URI image timeout or download image failed")},
                { 466, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.FailedGetUriImageDataContent, "Failed to get URI image data content")},
                { 467, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.ImageDataIsTooLarge, "Image data is too large")},
                { 468, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.FailedExtractFacialFeaturesFromPictures, "Failed to extract facial features from pictures")},
                { 469, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.DatabaseFailedToWriteImageData, "Database failed to write image data")},
                { 470, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.DatabaseFailedToWriteListData, "The database failed to write the list data")},
                { 471, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.PersonFaceAlreadyExisted, "Person already exist")},
                { 474, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.ExceedingLimitOfList, "Exceeding the limit of the list")},
                { 475, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.WiegandCardNumberAlreadyExisted, "Wiegand number already exists")},
                { 476, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.FailedObtainWGFacilityCodeKeyword, "Failed to obtain the WGFacilityCode keyword")},
                { 477, new KeyValuePair<UpdatePersonErrors, string>(UpdatePersonErrors.FailedGetMjCardKeyword, "Failed to get the MjCardNo keyword")}
            };

        /// <summary>
        /// Requirements handed to PersonTFRJsonAssistant when each person is serialised into the
        /// request.
        /// </summary>
        private PersonSettingsRequirements psReq { get; }

        public AddPersonsTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements requirements)
            : base(conString, networkTimeouts)
        {
            psReq = requirements;
        }

        public async Task AddPersonsAsync(IEnumerable<PersonSettings> persons, bool сheckPortraitUnique, CancellationToken cancelToken = new CancellationToken())
        {
            // The body is built before the try block, so an exception while serialising reaches
            // the caller as it is rather than as CameraParamsSetException.
            var httpContent = GetJsonHttpContent(GetAddPersonsRequestJson(persons, сheckPortraitUnique));
            try
            {
                using (var httpClient = HttpSource.GetHttpClient(this.conString, this.networkTimeouts, true, false))
                {
                    var cameraResponse = await CameraResponse.FromHttpClientAsync(httpClient,
                        GetRequestString("action/AddPersons"), HttpMethod.Post, httpContent, null, cancelToken).ConfigureAwait(false);

                    // HTTP status and then API status must pass before the body is searched for
                    // per-person errors; a failing check throws and is wrapped by the catch below.
                    CheckHTTPStatusOK(cameraResponse);
                    CheckTfrApiStatusOK(cameraResponse.BodyLinesStr);

                    // Each pair holds the CustomizeID as key and the device error code as value.
                    var personsErrors = GetErorsForAddPersons(cameraResponse.BodyLinesStr);

                    // если есть ошибки добавления персон, сохраняем их в список,
                    // периодически проверяя на совпадение персон в персонах с ошибками
                    if (personsErrors.Count > 0)
                    {
                        List<Exception> exceptionEnum = new List<Exception>(personsErrors.Count);
                        foreach (var personError in personsErrors)
                        {
                            // Example: an ErrInfo entry with CustomizeID 17 and errcode 467 gives
                            // a SetPersonSettingsException with ImageDataIsTooLarge, "Image data
                            // is too large", 17 and person 17's ToString(). If no submitted person
                            // has that ID, the text falls back to "CustomizeID=17".
                            var person = persons.FirstOrDefault(pers => pers.ID == personError.Key);
                            var tString = person != null ? person.ToString() : $"CustomizeID={personError.Key}";
                            if (AddPersonsErrorDetailDict.ContainsKey(personError.Value))
                            {
                                exceptionEnum.Add(new SetPersonSettingsException(personError.Value,
                                    AddPersonsErrorDetailDict[personError.Value].Key,
                                    AddPersonsErrorDetailDict[personError.Value].Value,
                                    personError.Key, tString));
                            }
                            else
                            {
                                exceptionEnum.Add(new SetPersonSettingsException(personError.Value, personError.Key, tString));
                            }
                        }

                        // One exception is added per error entry, so this holds whenever
                        // personsErrors is not empty.
                        if (exceptionEnum.Any())
                        {
                            // This AggregateException is thrown inside the try, so the caller
                            // receives it as the inner exception of CameraParamsSetException.
                            throw new AggregateException(exceptionEnum);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // do nothing
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(this.conString, $"{nameof(AddPersonsAsync)}", e);
            }
        }

        /// <summary>
        /// Produces one flat object: operator, Total, then Personinfo_0, Personinfo_1 and so on,
        /// one per person in enumeration order. Two persons give Total 2 and the keys Personinfo_0
        /// and Personinfo_1. setList is enumerated several times (two Count calls and the foreach),
        /// so it must yield the same sequence each time.
        /// </summary>
        string GetAddPersonsRequestJson(IEnumerable<PersonSettings> setList, bool сheckPortraitUnique)
        {
            // operator
            var persInfoArray = new List<JProperty>(setList.Count() + 2)
            {
                new JProperty("operator", "AddPersons"),
                new JProperty("Total", setList.Count())
            };

            // persons
            int j = 0;
            PersonTFRJsonAssistant personAssistant = new PersonTFRJsonAssistant(this.psReq);
            foreach (var pers in setList)
            {
                // персона
                var singlePersonObj = personAssistant.ToJson(pers);
                // персона с фото - добавляем доп. трибуты
                if (!string.IsNullOrEmpty(pers.Portrait))
                {
                    singlePersonObj.Add(new JProperty("isCheckSimilarity", (сheckPortraitUnique ? 1 : 0)));
                    singlePersonObj.Add(new JProperty("picinfo", pers.Portrait));
                }

                // The person's properties are nested as an object under the indexed key, and j
                // keeps the suffix in step with the enumeration.
                persInfoArray.Add(new JProperty($"Personinfo_{j}", new JObject(singlePersonObj.ToArray())));
                j++;
            }
            var stSetRequestJSON = new JObject(persInfoArray.ToArray());
            return stSetRequestJSON.ToString();
        }

        /// <summary>
        /// Делает выборку кодов ошибок (кода и CustomizeID) для конкретных персон из JSON-описания ответа
        /// </summary>
        /// <param name="bodyLinesStr">JSON-описание ответа</param>
        private static List<KeyValuePair<int, int>> GetErorsForAddPersons(string bodyLinesStr)
        {
            var outList = new List<KeyValuePair<int, int>>();

            // JObject.Parse throws on a body that is not a JSON object. That exception surfaces
            // through AddPersonsAsync's catch as CameraParamsSetException.
            var aj = JObject.Parse(bodyLinesStr);
            // Looks for the array at info.ErrInfo; a missing info or ErrInfo leaves errjTokens
            // null and the result empty.
            var errjTokens = aj?.GetValue("info")?.Value<JToken>("ErrInfo")?.ToArray();

            if (errjTokens != null)
            {
                foreach (var token in errjTokens)
                {
                    // An entry whose CustomizeID or errcode is missing or not an integer is
                    // skipped, so it raises no exception.
                    if (TryGetParameterValue(token, "CustomizeID", out string customIDstr) && int.TryParse(customIDstr, out int customID) &&
                        TryGetParameterValue(token, "errcode", out string errStr) && int.TryParse(errStr, out int errCode))
                    {
                        outList.Add(new KeyValuePair<int, int>(customID, errCode));
                    }
                }
            }

            return outList;
        }

    }
}
