// Вариант SearchControlTFRJsonAssistant, стоявший в SearchControlTFRRequest.cs, со своим форматом запроса и ответа
// (SendFaceImage, SearchControlList); в сборку не входит, собирается отдельный SearchControlTFRJsonAssistant.cs.
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.Extensions;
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
	/// Static helpers for the SearchControl exchange: one builds the request JSON, the other turns
	/// the reply's SearchControlList array into AccessEvent objects.
	/// </summary>
	internal class SearchControlTFRJsonAssistant
	{
		/// <summary>
		/// Times are written as local wall-clock text with no offset. BeginNO and RequestCount page
		/// through the results: index 20 with count 10 asks for the third page of ten. The two bool
		/// flags are sent as 1 or 0.
		/// </summary>
		public static string GetJsonStringForRequest (DateTime begin, DateTime end, int index, int count, bool getActualPicture, bool getRegistrationPicture)
		{
			var json = new JObject
			{
				new JProperty("operator", "SearchControl"),
				new JProperty("info", new JObject
					// Input
					{
						new JProperty("BeginTime", begin.ToString("yyyy-MM-ddTHH:mm:ss")),
						new JProperty("EndTime", end.ToString("yyyy-MM-ddTHH:mm:ss")),
						new JProperty("BeginNO", index),    // number of first element
						new JProperty("RequestCount", count), // number of requested elements
						new JProperty("SendFaceImage", getActualPicture ? 1: 0),       // целочисленный, 1 - отправлять, 0 - не отправлять фрагмент изображения лица
						new JProperty("SendIDCardFaceImage", getRegistrationPicture ? 1: 0) // целочисленный, 1 - отправлять, 0 - не отправлять фото из базы данных идентификатора
					}
				)
			};

			return json.ToString();
		}


		/// <summary>
		/// Из ответа выделить массив событий доступа за установленный период
		/// </summary>
		public static List<AccessEvent> GetAccessEventsFromJson (string str, PersonSettingsRequirements psReq)
		{
			List<AccessEvent> result = new List<AccessEvent>();
			// A missing "info" or "SearchControlList" gives null through the ?. chain rather than
			// an exception, and the method then returns an empty list. A body that is not JSON
			// makes JObject.Parse throw.
			var info = JObject.Parse(str)["info"]?.Value<JToken>("SearchControlList")?.ToArray();
			var events = info?.Count() > 0 ? info: null;

			bool? mask = null;
			string pic = null;
			double? temperature = null;
			bool? alarmTemperature = null;
			var temperatureUnit = TemperatureUnit.Kelvin;

			if (events != null && events.Count() > 0)
			{
				foreach (var ev in events)
				{
					var data = new AccessEvent();

#region parse parametrs

					// Properties are matched by exact name and unknown names are ignored. A
					// continue inside the switch skips only that one property, so ID stays 0 when
					// LibSnapID is absent, is not a number or is not positive.
					foreach (JProperty prop in ev)
					{
						switch (prop.Name)
						{
							case "LibSnapID":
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
								// Only 1 and 0 map to true and false; any other integer gives
								// null.
								mask = mi == 1 ? (bool?)true: mi == 0 ? (bool?)false: null;
								break;

							case "Temperature":
								prop.TryGetValue (out temperature);
								break;

							case "TemperatureAlarm":
								if (!prop.TryGetValue (out int t))
									continue;

								alarmTemperature = t == 1 ? (bool?)true: t == 0 ? (bool?)false: null;
								break;

							case "TemperatureMode":
								if (!prop.TryGetValue (out int tu))
									continue;

								// 1 selects Fahrenheit, 0 Celsius, and any other integer Kelvin,
								// which is also the value held before any TemperatureMode is read.
								temperatureUnit =
									tu == 1 ? TemperatureUnit.Farenheit:
									tu == 0 ? TemperatureUnit.Celcium:
									Peldatro.Camera.Settings.TemperatureUnit.Kelvin;

								break;
						}
					}

#endregion
					
					// add person event
					data.PersonEvent = new PersonPassEventArgs (
						AlarmType.VisitorsRegistrationControl,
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
						psReq.PassAccessListType,
						null,
						null,
						pic,
						null,
						alarmTemperature,
						temperature,
						temperatureUnit,
						mask
					);

					// The event type set here is the same alarm type given to PersonPassEventArgs
					// above.
					data.EventType = AlarmType.VisitorsRegistrationControl;
					result.Add (data);
				}
			}

			return result;
		}

	}

}
