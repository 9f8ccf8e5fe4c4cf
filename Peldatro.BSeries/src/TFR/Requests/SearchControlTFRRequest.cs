/*
 * Reads one page of control events between two times from action/SearchControl, optionally asking
 * for the live and registered pictures. The reply text is corrected before parsing, a "No Control
 * Record" reply is returned as an empty list, and anything else must pass the API status check
 * before SearchControlTFRJsonAssistant turns it into AccessEvent objects using the requirements
 * given to the constructor. Errors other than a thread abort become
 * CameraParamsReceptionException.
 */
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.WebSourceView;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	/// <summary>
	/// API для прочтения списка событий контроля
	/// </summary>
	internal class SearchControlTFRRequest: BaseTFRRequest
	{
		/// <summary>
		/// Handed to the JSON parser for every page this instance reads.
		/// </summary>
		PersonSettingsRequirements psReq { get; }

		internal SearchControlTFRRequest (ConString conString, INetworkTimeoutAggregator networkTimeouts, PersonSettingsRequirements requirements) : base (conString, networkTimeouts) { psReq = requirements; }

		/// <summary>
		/// Получить информацию о событиях контроля за установленный период
		/// </summary>
		internal async Task<IEnumerable<AccessEvent>> GetSearchControlAsync (DateTime beginPeriod, DateTime endPeriod, int index, int count, bool getActualPicture, bool getRegistrationPicture, CancellationToken cancelToken = default(CancellationToken))
		{
			IEnumerable<AccessEvent> result = new List<AccessEvent>();
			try
			{
				using (var httpClient = HttpSource.GetHttpClient (conString, networkTimeouts, true, false, true))
				{
					var httpContent = GetJsonHttpContent(SearchControlTFRJsonAssistant.GetJsonStringForRequest(
						beginPeriod, endPeriod, index, count, getActualPicture, getRegistrationPicture
					));

					var response = await CameraResponse.FromHttpClientAsync (
						httpClient,
						GetRequestString("action/SearchControl"),
						HttpMethod.Post,
						httpContent,
						null,
						cancelToken, true, true).ConfigureAwait(false);

					CheckHTTPStatusOK (response, "");

					// Inserts the comma that is missing before a SnapPicinfo property, turning
					// "...\"\r\n\"SnapPicinfo" into "...\",\r\n\"SnapPicinfo", so the body parses
					// as JSON.
					var rslt = response.BodyLinesStr.Replace("\"\r\n\"SnapPicinfo", "\",\r\n\"SnapPicinfo");

					// A period without records comes back as code 468 and is returned as an empty
					// list before the status check runs.
					if (CheckSearchPersonListResponceNotFound (rslt))
						return result;

					CheckTfrApiStatusOK (rslt);
					result = SearchControlTFRJsonAssistant.GetAccessEventsFromJson (rslt, psReq);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException (conString, nameof (SearchControlTFRRequest), ex);
			}

			return result;
		}

		bool CheckSearchPersonListResponceNotFound (string bodyLinesStr)
		{
			if (bodyLinesStr == String.Empty) return false;

			if (!TryGetParameterValue<int> (bodyLinesStr, "code", out int respCode))
				return false;

			if (respCode != 468)
				return false;

			if (!TryGetParameterValue<string> (JObject.Parse (bodyLinesStr) ["info"], "Detail", out string detail))
				return false;

			// Only this Detail text counts as "no data"; code 468 with any other text goes on to
			// the status check.
			return detail == "No Control Record";
		}


	}

}
