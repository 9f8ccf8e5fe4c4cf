/*
 * Sends an EditPerson command to the device and maps its reply to exceptions. EditPersonAsync
 * builds the body with GetEditPersonRequestJson and posts it to action/EditPerson. It checks the
 * HTTP status, the edit-specific codes and the general API status in that order, and wraps any
 * failure in CameraParamsSetException. The body is assembled field by field, and fields left null
 * are omitted. The name layout, the valid-date bounds and the API field names all come from the
 * PersonSettingsRequirements given at construction.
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
	class EditPersonTFRRequest : BaseTFRRequest
	{
		PersonSettingsRequirements psReq { get; }
		/// <summary>
		/// Codes that get a specific error: 464 maps to IDNotFound and 477 to FaceUndetected. Other
		/// non-200 codes fall through to CheckTfrApiStatusOK.
		/// </summary>
		readonly Dictionary<int, UpdatePersonErrors> EditPersonErrorDetailDict = new Dictionary<int, UpdatePersonErrors>
		{
			[464] = UpdatePersonErrors.IDNotFound,
			[477] = UpdatePersonErrors.FaceUndetected
		};

		public EditPersonTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements requirements) : base(conString, networkTimeouts)
		{
            psReq = requirements;
		}

		public async Task EditPersonAsync(PersonSettings person, bool сheckPortraitUnique, bool updatePicture = false, CancellationToken cancelToken = default)
		{
			HttpContent httpContent = GetJsonHttpContent(GetEditPersonRequestJson(person, updatePicture, сheckPortraitUnique));
			try
			{
				using (HttpClient httpClient = HttpSource.GetHttpClient(conString, networkTimeouts, reuseSocket: true))
				{

                    CameraResponse rs = await CameraResponse.FromHttpClientAsync(httpClient, GetRequestString("action/EditPerson"), HttpMethod.Post, httpContent, null, cancelToken, onlyGetBody: true).ConfigureAwait(false);
					
					CheckHTTPStatusOK(rs, $"{person}");
					CheckEditPersonStatusOK(rs.BodyLinesStr, person.ID, $"{person}");
					CheckTfrApiStatusOK(rs.BodyLinesStr, $"{person}");
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsSetException(conString, nameof(EditPersonAsync), ex);
			}
		}

		string GetEditPersonRequestJson(PersonSettings newSet, bool updatePicture, bool сheckPortraitUnique)
		{
			var personInfo = new List<object>();
			// The person is addressed by its own ID through CustomizeID, and IdType is always 0
			// here.
			personInfo.Add(new JProperty("IdType", 0));
			personInfo.Add(new JProperty("CustomizeID", newSet.ID));
			personInfo.Add(new JProperty("PersonType", newSet.PersonAccessListType.ToInt()));

			// With separate fields, Name and Surname go out under their own API names. Otherwise,
			// if either one is set, a single combined name from GetFullName is sent under the Name
			// field.
			if (psReq.FullNameInSeparateFields)
			{
				if (newSet.Name != null)
				{
					personInfo.Add(new JProperty(GetApiFieldName(nameof(newSet.Name)), newSet.Name));
				}
				if (newSet.Surname != null)
				{
					personInfo.Add(new JProperty(GetApiFieldName(nameof(newSet.Surname)), newSet.Surname));
				}
			}
			else
			{
				if (newSet.Name != null || newSet.Surname != null)
				{
					personInfo.Add(new JProperty(GetApiFieldName(nameof(newSet.Name)), PersonTFRJsonAssistant.GetFullName(newSet)));
				}
			}

			if (newSet.Patronymic != null)
			{
				personInfo.Add(new JProperty(GetApiFieldName(nameof(newSet.Patronymic)), newSet.Patronymic));
			}
			if (newSet.StaffNumber != null)
			{
				personInfo.Add(new JProperty("IdCard", newSet.StaffNumber));
			}

			if (!string.IsNullOrEmpty(newSet.Portrait))
			{
				personInfo.Add(new JProperty("isCheckSimilarity", сheckPortraitUnique ? 1 : 0));
			}

			// Access dates are normalised against the requirement's MinValidDateTime and
			// MaxValidDateTime before sending, and Tempvalid carries the resulting access type as
			// an int.
			AccessSettings accSet = newSet.AccessSettings.GetAccessSetNormalBoundaryValues(psReq.MinValidDateTime, psReq.MinValidDateTime, psReq.MaxValidDateTime, psReq.MaxValidDateTime);
			personInfo.Add(new JProperty("Tempvalid", accSet.AccessType.ToInt()));
			// Only the two period types send ValidBegin and ValidEnd, formatted without offset or
			// fractions. FixedNumber sends EffectNumber from PassCount, and any other type sends
			// Tempvalid alone.
			switch (accSet.AccessType)
			{
				case AccessType.TimePeriod:
				case AccessType.DailyTimePeriod:
					personInfo.Add(new JProperty("ValidBegin", accSet.ValidBegin.ToString("yyyy-MM-ddTHH:mm:ss")));
					personInfo.Add(new JProperty("ValidEnd", accSet.ValidEnd.ToString("yyyy-MM-ddTHH:mm:ss")));
					break;
				case AccessType.FixedNumber:
					personInfo.Add(new JProperty("EffectNumber", accSet.PassCount));
					break;
			}

			// The null-conditional comparisons are false when WiegandSettings is null, so the card
			// block is skipped. Otherwise the block is sent when the card number is above 1 or the
			// init mode is DoNotUse. For example, card 1 with another mode sends nothing, while
			// card 5 sends MjCardFrom, CardMode and MjCardNo.
			if ( newSet.WiegandSettings?.CardNumber > 1u ||
				 newSet.WiegandSettings?.CardNumberInitMode == WiegandCardNumberInitMode.DoNotUse )
			{
				personInfo.Add(new JProperty("MjCardFrom", newSet.WiegandSettings.CardNumberInitMode.ToInt()));
				personInfo.Add(new JProperty("CardMode", newSet.WiegandSettings.NumeralSystem.ToInt()));
				personInfo.Add(new JProperty("MjCardNo", newSet.WiegandSettings.CardNumber));
			}
			
			JObject respObj;
			// picinfo is included only when updatePicture is set, even though a non-empty portrait
			// always adds isCheckSimilarity to info.
			if(updatePicture)
				respObj= new JObject(new JProperty("operator", "EditPerson"),
											new JProperty("info", new JObject(personInfo.ToArray())),
											new JProperty("picinfo", newSet.Portrait));
			else
				respObj = new JObject(new JProperty("operator", "EditPerson"),
											new JProperty("info", new JObject(personInfo.ToArray())));
				
			return respObj.ToString();
		}

		string GetApiFieldName(string classFieldName)
		{
			return PersonTFRJsonAssistant.GetApiFieldName(classFieldName, psReq);
		}

		

		/// <summary>
		/// Follows the same scheme as adding. An empty body or a missing code passes, and a mapped
		/// code throws SetPersonSettingsException with info.Detail when the device gives one.
		/// </summary>
		void CheckEditPersonStatusOK(string bodyLinesStr, int personId, string personDescription)
		{
			if (bodyLinesStr != string.Empty
				&& TryGetParameterValue(bodyLinesStr, "code", out int code))
			{
				if (code != 200 && EditPersonErrorDetailDict.ContainsKey(code))
				{
					if (TryGetParameterValue(JObject.Parse(bodyLinesStr)["info"], "Detail", out string errorDetail))
						throw new SetPersonSettingsException(code, EditPersonErrorDetailDict[code], errorDetail, personId, personDescription);
					throw new SetPersonSettingsException(code, EditPersonErrorDetailDict[code], null, personId, personDescription);
				}
			}

		}

	}
}
