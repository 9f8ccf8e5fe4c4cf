/*
 * Deletes persons on a TFR device through "action/DeletePerson" POSTs, keyed either by CustomizeID
 * or by the device's library ID. Both public entry points split their input by ID kind and call
 * the private DeletePersonAsync once per kind, customize IDs first. That method cuts lists longer
 * than 256 into batches and sends each through DeletePersonRequestAsync. It collects batch
 * failures into one AggregateException, thrown after all batches have been tried. Each request
 * checks HTTP status, then a not-found code, then API status.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using VideoSource;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

namespace Peldatro.BSeries.TFR.Requests
{
    internal class DeletePersonTFRRequest : BaseTFRRequest
    {
        /// <summary>
        /// Largest number of IDs sent in one request; 600 IDs go out as 256, 256 and 88.
        /// </summary>
        readonly int maxDeletePersonCountByRequest = 256;

        public DeletePersonTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        { }

        public async Task DeletePersonAsync(IEnumerable<PersonSettings> persons, CancellationToken cancelToken = new CancellationToken())
        {
            var personsWithoutCustomizeID = new List<PersonSettings>();
            var customIDPersons = new List<PersonSettings>();
            if (persons == null)
            {
                throw new ArgumentNullException("persons");
            }
            foreach (var pers in persons)
            {
                // A positive ID takes precedence, and InternalID is used only when ID is not
                // positive. A person with neither throws ArgumentInvalidException before any
                // request is sent.
                if (pers.ID > 0)
                {
                    customIDPersons.Add(pers);
                    continue;
                }
                if (pers is PersonSettings p && p.InternalID > 0)
                {
                    personsWithoutCustomizeID.Add(p);
                    continue;
                }

                throw new ArgumentInvalidException("persons");
            }

            // Customize-ID deletion runs first, and if it throws, deletion by internal ID is not
            // attempted.
            if (customIDPersons.Count > 0)
            {
                // Запрос на удаление по CustomID
                await DeletePersonAsync(customIDPersons.Select(p => p.ID), true, cancelToken).ConfigureAwait(false);
            }

            if (personsWithoutCustomizeID.Count > 0)
            {
                // Запрос на удаление по internalID (если в списке переданных значений есть Персоны без CustomID)
                await DeletePersonAsync(personsWithoutCustomizeID.Select(p => p.InternalID), false, cancelToken).
                    ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike DeletePersonAsync, a pair with no positive ID is skipped without error, and
        /// duplicate IDs are dropped by Distinct before batching.
        /// </summary>
        public async Task DeletePersonByCustomizeIDAsync(IEnumerable<PersonIdentifierPair> ids, CancellationToken cancelToken = new CancellationToken())
        {
            var libIDs = new List<int>();
            var customIDs = new List<int>();

            foreach(var id in ids)
            {
                if(id.CustomID > 0)
                {
                    customIDs.Add(id.CustomID);
                    continue;
                }
                if (id.InternalID > 0)
                {
                    libIDs.Add(id.InternalID);
                    continue;
                }
            }

            if (customIDs.Any())
            {
                await DeletePersonAsync(customIDs.Distinct(), true, cancelToken).ConfigureAwait(false);
            }

            if (libIDs.Any())
            {
                await DeletePersonAsync(libIDs.Distinct(), false, cancelToken).
                    ConfigureAwait(false);
            }
        }

        /// <summary>
        /// personRange is enumerated repeatedly (Count, then Skip/Take per batch), so it must yield
        /// the same sequence each time.
        /// </summary>
        async Task DeletePersonAsync(IEnumerable<int> personRange, bool isCustomizeID, CancellationToken cancelToken = new CancellationToken())
        {
            AggregateException exception = null;
            int personCount = personRange.Count();

            if (personCount > maxDeletePersonCountByRequest)
            {
                // i steps by 256 (0, 256, 512, and so on), and each step sends one batch.
                for (int i = 0; i < personCount; i += maxDeletePersonCountByRequest)
                {
                    IEnumerable<int> pRange = null;
                    // Handles the last, partial batch: with 600 IDs, i = 512 takes the remaining
                    // 88.
                    if (personCount - i < maxDeletePersonCountByRequest)
                    {
                        pRange = personRange.Skip(i).Take(personCount - i);
                    }
                    else
                    {
                        pRange = personRange.Skip(i).Take(maxDeletePersonCountByRequest);
                    }

                    // A failing batch does not stop the later batches from being sent.
                    try
                    {
                        // Distinct works only within a batch, so a duplicate split across two
                        // batches is sent twice.
                        await DeletePersonRequestAsync(pRange.Distinct(), isCustomizeID, cancelToken).ConfigureAwait(false);
                    }
                    catch (Exception exc)
                    {
                        if (exception == null)
                        {
                            exception = new AggregateException(exc);
                        }
                        else
                        {
                            // The aggregate is rebuilt from its earlier inner exceptions plus the
                            // new one, giving a flat list with one entry per failed batch.
                            var excCollection = new List<Exception>();
                            excCollection.AddRange(exception.InnerExceptions);
                            excCollection.Add(exc);
                            exception = new AggregateException(excCollection);
                        }
                    }
                }

                if(exception != null)
                {
                    throw exception;
                }
            }
            else
            {
                // For 256 IDs or fewer, one request is made and its exception propagates directly,
                // without an AggregateException.
                await DeletePersonRequestAsync(personRange.Distinct(), isCustomizeID, cancelToken).ConfigureAwait(false);
            }
        }

        private async Task DeletePersonRequestAsync(IEnumerable<int> personsID, bool isCustomizeID, CancellationToken cancelToken = new CancellationToken())
        {
            try
            {
                using (var httpClient = HttpSource.GetHttpClient(this.conString, this.networkTimeouts, true, false))
                {
                    // The body is built inside the try, so serialisation errors are wrapped as
                    // well.
                    var httpContent = GetJsonHttpContent(GetDeletePersonByCustomizeIDRequestJson(personsID, isCustomizeID));
                    var cameraResponse = await CameraResponse.FromHttpClientAsync(httpClient,
                        GetRequestString("action/DeletePerson"), HttpMethod.Post, httpContent, null, cancelToken).ConfigureAwait(false);

                    CheckHTTPStatusOK(cameraResponse);
                    // The not-found check runs before the general API check, so a missing person
                    // surfaces as KeyNotFoundException (wrapped by the catch below) rather than as
                    // a generic API failure.
                    CheckResponseStatusNotFound(cameraResponse.BodyLinesStr, isCustomizeID);
                    CheckTfrApiStatusOK(cameraResponse.BodyLinesStr);
                }
            }
            catch (ThreadAbortException)
            {
                // do nothing
            }
            catch (ArgumentInvalidException)
            {
                // ArgumentInvalidException is rethrown unwrapped, keeping its original type for
                // callers.
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(this.conString,
                    $"{nameof(DeletePersonRequestAsync)}", e);
            }
        }

        /// <summary>
        /// Example: customize IDs 5 and 9 give
        /// {"operator":"DeletePerson","info":{"IdType":0,"TotalNum":2,"CustomizeID":[5,9]}}.
        /// Library IDs use IdType 1 and the key LibID instead.
        /// </summary>
        private static string GetDeletePersonByCustomizeIDRequestJson(IEnumerable<int> persons, bool IsCustomizeID)
        {
            var IdType = IsCustomizeID ? 0 : 1;

            string idKeyString = IsCustomizeID ? "CustomizeID" : "LibID";

            var deletePersonJSON = new JObject(
                                  new JProperty("operator", "DeletePerson"),
                                  new JProperty("info", new JObject(
                                      new JProperty("IdType", IdType),
                                      new JProperty("TotalNum", persons.Count()),
                                      new JProperty(idKeyString, persons.ToArray()))
                                     ));
            // JObject.ToString() indents by default, and this removes the line breaks; indentation
            // spaces remain.
            return deletePersonJSON.ToString().Replace(Environment.NewLine, "");
        }

        /// <summary>
        /// Бросает ошибку KeyNotFound, если не могла удалить
        /// </summary>
        /// <param name="bodyLinesStr">Тело ответа</param>
        /// <param name="isCustomizeID">Сообщает, что удаление было по CustomizeID (а не по внутреннему ID контроллера)</param>
        private static void CheckResponseStatusNotFound(string bodyLinesStr, bool isCustomizeID)
        {
            // Code 464 is treated as not found for customize-ID deletes and 465 for library-ID
            // deletes. The exception is thrown only when info.Detail can be read; otherwise
            // control falls through to CheckTfrApiStatusOK.
            if (bodyLinesStr != string.Empty &&
                TryGetParameterValue(bodyLinesStr, "code", out int code) && code == (isCustomizeID ? 464 : 465) && 
                TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string detail))
            {
                throw new KeyNotFoundException(detail);
            }
        }
    }
}
