/*
 * Asks the device how many control records fall between two times and returns that count.
 * GetSearchControlNumAsync posts the JSON built by the assistant class to action/SearchControlNum,
 * checks the HTTP status and then the API status in the body, and only then parses the count.
 * Every failure except a thread abort is wrapped in CameraParamsReceptionException tagged
 * "SearchControlNum".
 */
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
	internal class SearchControlNumTFRRequest: BaseTFRRequest
	{
		public SearchControlNumTFRRequest (ConString conString, INetworkTimeoutAggregator networkTimeouts) : base (conString, networkTimeouts) { }

		/// <summary>
		/// Получить информацию о количестве событий доступа за установленный период
		/// </summary>
		public async Task<int> GetSearchControlNumAsync (DateTime beginPeriod, DateTime endPeriod, CancellationToken cancelToken = default(CancellationToken))
		{
			try
			{
				// The client is disposed with the using block, so each call opens its own client.
				using (var httpClient = HttpSource.GetHttpClient (conString, networkTimeouts, true, false, true))
				{
					var httpContent = GetJsonHttpContent (SearchControlNumTFRJsonAssistant.GetJsonStringForRequest (beginPeriod, endPeriod));

					var response = await CameraResponse.FromHttpClientAsync (
						httpClient,
						GetRequestString ("action/SearchControlNum"),
						HttpMethod.Post,
						httpContent,
						null,
						cancelToken, true, true).ConfigureAwait (false);

					CheckHTTPStatusOK (response, "");
					CheckTfrApiStatusOK (response.BodyLinesStr);

					return SearchControlNumTFRJsonAssistant.GetAccessEventsNumFromJson (response.BodyLinesStr);
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				throw new CameraParamsReceptionException (conString, "SearchControlNum", ex);
			}

			// Reached only when a ThreadAbortException was caught; every successful path returns
			// from inside the using block.
			return 0;
		}
	}

	internal class SearchControlNumTFRJsonAssistant
	{
		/// <summary>
		/// Times are written without a zone or offset, so the device reads them exactly as given.
		/// </summary>
		public static string GetJsonStringForRequest (DateTime begin, DateTime end)
		{
			var json = new JObject
			{
				new JProperty("operator", "SearchControlNum"),
				new JProperty("info", new JObject
					// Input
					{
						new JProperty("BeginTime", begin.ToString("yyyy-MM-ddTHH:mm:ss")),
						new JProperty("EndTime", end.ToString("yyyy-MM-ddTHH:mm:ss"))
					}
				)
			};

			return json.ToString();
		}

		public static int GetAccessEventsNumFromJson (string str)
		{
			// A body that is not valid JSON makes Parse throw, which the caller turns into
			// CameraParamsReceptionException.
			var info = JObject.Parse(str) ["info"];
			// The count comes from the ControlNum field inside the info object of the reply.
			BaseTFRRequest.TryGetParameterValue (info, "ControlNum", out int num);
			return num;
		}
	}
}
