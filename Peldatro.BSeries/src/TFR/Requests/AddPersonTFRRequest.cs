/*
 * Sends an AddPerson command to the device as a JSON POST and turns its reply into exceptions.
 * AddPersonAsync builds the body with GetAddPersonRequestJson and posts it to action/AddPerson. It
 * then checks the HTTP status, the add-specific error codes and the general API status, in that
 * order. Any exception raised inside the request, including the specific person errors, reaches
 * the caller wrapped in CameraParamsSetException.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using VideoSource;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.WebSourceView;
using Newtonsoft.Json.Linq;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries.TFR.Requests
{
	class AddPersonTFRRequest : BaseTFRRequest
	{
		PersonSettingsRequirements psReq { get; }
		/// <summary>
		/// Maps device reply codes to person errors. Only these codes get a specific error; any
		/// other non-200 code is left to CheckTfrApiStatusOK.
		/// </summary>
		readonly Dictionary<int, UpdatePersonErrors> AddPersonErrorDetailDict = new Dictionary<int, UpdatePersonErrors>
		{
			[471] = UpdatePersonErrors.PersonFaceAlreadyExisted,
			[469] = UpdatePersonErrors.WiegandCardNumberAlreadyExisted,
			[466] = UpdatePersonErrors.IDAlreadyExisted
		};

		public AddPersonTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements requirements) : base(conString, networkTimeouts)
		{
            psReq = requirements;
		}

		public async Task AddPersonAsync(PersonSettings person, bool сheckPortraitUnique, CancellationToken cancelToken = default)
		{
			// Built before the try, so a failure while building the JSON reaches the caller
			// unwrapped rather than as CameraParamsSetException.
			HttpContent httpContent = GetJsonHttpContent(GetAddPersonRequestJson(person, сheckPortraitUnique));
			try
			{
				using (HttpClient httpClient = HttpSource.GetHttpClient(conString, networkTimeouts, reuseSocket: true))
				{
                    CameraResponse rs = await CameraResponse.FromHttpClientAsync(httpClient, GetRequestString("action/AddPerson"), HttpMethod.Post, httpContent, null, cancelToken, onlyGetBody: true).ConfigureAwait(false);

					CheckHTTPStatusOK(rs, $"{person}");
					CheckAddPersonStatusOK(rs.BodyLinesStr, person.ID, $"{person}");
					CheckTfrApiStatusOK(rs.BodyLinesStr, $"{person}");

				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsSetException(conString, nameof(AddPersonAsync), ex);
			}
		}

		string GetAddPersonRequestJson(PersonSettings set, bool сheckPortraitUnique)
		{
            var personTFRJsonAssistant = new PersonTFRJsonAssistant(psReq);
            var personJson = personTFRJsonAssistant.ToJson(set);

            if (!string.IsNullOrEmpty(set.Portrait))
			{
				// Sent only when a portrait is present; for example, true adds
				// "isCheckSimilarity": 1 inside info.
				personJson.Add(new JProperty("isCheckSimilarity", сheckPortraitUnique ? 1 : 0));
			}

            var respJsonBody = new List<JProperty>() {   new JProperty("operator", "AddPerson"),
			    new JProperty("info", new JObject(personJson))};

			// The portrait travels beside info as picinfo, giving a body shaped like
			// {"operator":"AddPerson","info":{...},"picinfo":...}.
			if (!string.IsNullOrEmpty(set.Portrait))
			{
				respJsonBody.Add(new JProperty("picinfo", set.Portrait));
			}
            var respObj = new JObject(respJsonBody.ToArray());

			return respObj.ToString();
		}
	
		void CheckAddPersonStatusOK(string bodyLinesStr, int personId, string personDescription)
		{
			if (bodyLinesStr != string.Empty
				&& TryGetParameterValue(bodyLinesStr, "code", out int code))
			{
				// An empty body or a missing code passes silently. Example: code 469 throws
				// WiegandCardNumberAlreadyExisted, carrying info.Detail when the device sends it
				// and a null detail otherwise.
				if (code != 200 && AddPersonErrorDetailDict.ContainsKey(code))
				{
					if (TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string errorDetail))
						throw new SetPersonSettingsException(code, AddPersonErrorDetailDict[code], errorDetail, personId, personDescription);
					throw new SetPersonSettingsException(code, AddPersonErrorDetailDict[code], null, personId, personDescription);
				}
			}
		}
	}
}
