/*
 * Reads one page of capture events between two times and turns them into AccessEvent objects.
 * GetSearchCaptureAsync posts BeginTime, EndTime, BeginNO and RequestCount to
 * action/SearchCapture, checks the HTTP status, and treats the device's "not found" reply as an
 * empty result before checking the API status. SearchCaptureTFRJsonAssistant builds the request
 * body and parses the List array of the reply, reading each entry's ID, time, picture, mask and
 * temperature fields into a PersonPassEventArgs attached to the event. Errors other than a thread
 * abort become CameraParamsReceptionException.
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
	/// API для прочтения списка событий доступа
	/// </summary>
	internal class SearchCaptureTFRRequest: BaseTFRRequest
	{
		internal SearchCaptureTFRRequest (ConString conString, INetworkTimeoutAggregator networkTimeouts) : base (conString, networkTimeouts) { }

		/// <summary>
		/// Получить информацию о событиях доступа за установленный период
		/// </summary>
		internal async Task<IEnumerable<AccessEvent>> GetSearchCaptureAsync (DateTime beginPeriod, DateTime endPeriod, int index, int count, CancellationToken cancelToken = default(CancellationToken))
		{
			// Starts as an empty list so both the not-found return and the thread-abort path hand
			// back an empty sequence instead of null.
			IEnumerable<AccessEvent> result = new List<AccessEvent>();
			try
			{
				using (var httpClient = HttpSource.GetHttpClient (conString, networkTimeouts, true, false, true))
				{
					var httpContent = GetJsonHttpContent (SearchCaptureTFRJsonAssistant.GetJsonStringForRequest (beginPeriod, endPeriod, index, count));

					var response = await CameraResponse.FromHttpClientAsync(
						httpClient,
						GetRequestString("action/SearchCapture"),
						HttpMethod.Post,
						httpContent,
						null,
						cancelToken, true, true).ConfigureAwait(false);
					
					CheckHTTPStatusOK (response, "");

					// A period with no captures comes back as an error reply; it is caught here
					// and returned as an empty list before the API status check runs.
					if (CheckSearchPersonListResponceNotFound (response.BodyLinesStr))
						return result;

					CheckTfrApiStatusOK (response.BodyLinesStr);

					result = SearchCaptureTFRJsonAssistant.GetAccessEventsFromJson (response.BodyLinesStr);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException (conString, nameof (SearchCaptureTFRRequest), ex);
			}

			return result;
		}

		bool CheckSearchPersonListResponceNotFound (string bodyLinesStr)
		{
			// An empty body cannot be the not-found reply, so it goes on to the normal status
			// check.
			if (bodyLinesStr == String.Empty) return false;

			if (!TryGetParameterValue<int> (bodyLinesStr, "code", out int respCode))
				return false;

			// Only code 468 is considered; any other code is handled by the normal status check.
			if (respCode != 468)
				return false;

			if (!TryGetParameterValue<string> (JObject.Parse (bodyLinesStr) ["info"], "Detail", out string detail))
				return false;

			// Code 468 with a different Detail text is not treated as "no data" and goes on to the
			// status check.
			return detail == "can't find person";
		}
	}

	internal class SearchCaptureTFRJsonAssistant
	{
		/// <summary>
		/// BeginNO and RequestCount page through the results; for example index 0 and count 20 ask
		/// for the first 20 records.
		/// </summary>
		public static string GetJsonStringForRequest (DateTime begin, DateTime end, int index, int count)
		{
			var json = new JObject
			{
				new JProperty("operator", "SearchCapture"),
				new JProperty("info", new JObject
					// Input
					{
						new JProperty("BeginTime", begin.ToString("yyyy-MM-ddTHH:mm:ss")),
						new JProperty("EndTime", end.ToString("yyyy-MM-ddTHH:mm:ss")),
						new JProperty("BeginNO", index),    // number of first element
						new JProperty("RequestCount", count) // number of requested elements
					}
				)
			};

			return json.ToString();
		}


		/// <summary>
		/// Из ответа выделить массив событий доступа за установленный период
		/// </summary>
		public static List<AccessEvent> GetAccessEventsFromJson (string str)
		{
			List<AccessEvent> result = new List<AccessEvent>();

			// A missing info object or List field yields null through the null-conditional
			// operators rather than an exception.
			var info = JObject.Parse(str)["info"]?.Value<JToken>("List")?.ToArray();
			// An empty List array is turned into null, so the loop below is skipped and an empty
			// list is returned.
			var events = info?.Count() > 0 ? info: null;

			bool? mask = null;
			string pic = null;
			double? temperature = null;
			bool? alarmTemperature = null;
			var temperatureUnit = TemperatureUnit.Undefined;

			if (events != null && events.Count() > 0)
			{
				foreach (var ev in events)
				{
					var data = new AccessEvent();
					// Reset for each entry so a field missing from one event never carries the
					// previous event's value.
					mask = null;
					pic = null;
					temperature = null;
					alarmTemperature = null;
					temperatureUnit = TemperatureUnit.Undefined;

					foreach (JProperty prop in ev)
					{
						switch (prop.Name)
						{
							case "LibSnapID":
								// A missing, non-numeric or non-positive LibSnapID leaves data.ID
								// at its default; continue only moves on to the entry's next
								// property.
								if (!prop.TryGetValue (out long snapId) || snapId <= 0)
									continue;

								data.ID = snapId;
								break;

							case "CreateTime":
								if (!prop.TryGetValue (out DateTime ctime))
									continue;

								data.TimeStamp = ctime;
								break;

							case "SnapPicinfo":
								prop.TryGetValue (out pic);
								break;

							case "Mask":
								if (!prop.TryGetValue (out int? mi))
									continue;
								// 1 maps to true, 0 to false, and any other number, for example 2,
								// to null meaning unknown.
								mask = mi == 1 ? (bool?)true: mi == 0 ? (bool?)false: null;
								break;

							case "Temperature":
								prop.TryGetValue (out temperature);
								break;

							case "TemperatureAlarm":
								if (!prop.TryGetValue (out int t))
									continue;

								// Same mapping as Mask: 1 is true, 0 is false, anything else is
								// null.
								alarmTemperature = t == 1 ? (bool?)true: t == 0 ? (bool?)false: null;
								break;

							case "TemperatureMode":
								if (!prop.TryGetValue (out int tu))
									continue;

								// 1 means Fahrenheit and 0 means Celsius; any other value leaves
								// the unit Undefined.
								temperatureUnit =
									tu == 1 ? TemperatureUnit.Fahrenheit:
									tu == 0 ? TemperatureUnit.Celsius:
									Peldatro.Camera.Settings.TemperatureUnit.Undefined;

								break;

						}
					}

					// add person event
					data.PersonEvent = new PersonPassEventArgs (
						AlarmType.VisitorsRegistrationCapture,
						true,
						0,
						data.ID,
						PersonPassVerificationType.Face,
						false,
						false,
						null,
						null,
						null,
						null,
						PersonAccessListType.Whitelist,
						null,
						null,
						pic,
						null,
						mask,
						temperature,
						temperatureUnit,
						alarmTemperature
					);

					// EventType matches the alarm type given to PersonEvent, so both describe the
					// event the same way.
					data.EventType = AlarmType.VisitorsRegistrationCapture;
					result.Add (data);
				}
			}

			return result;
		}

	}

}
