/*
 * Records one request and its outcome. Construction stamps the creation time and starts in the
 * Requesting state; a later call either stores a string response or a Hashtable of body lines and
 * moves to SuccessResponse, or marks FailedResponse.
 */
using System;
using System.Collections;

namespace Peldatro.WebSourceView
{
	public class NetCacheItem
	{
		public string Request { get; private set; }

		public string Response { get; private set; }

		public DateTime ResponseDateTime { get; private set; }

		public Hashtable BodyLines { get; private set; }

		public DateTime CreateDateTime { get; private set; }

		public NetCacheItemState State { get; private set; }

		public NetCacheItem(string request)
		{
			Request = request;
			CreateDateTime = DateTime.Now;
			State = NetCacheItemState.Requesting;
		}

		public NetCacheItem(string request, string response)
			: this(request)
		{
			RegisterSuccessResponse(response);
		}

		public NetCacheItem(string request, Hashtable response)
			: this(request)
		{
			RegisterSuccessResponse(response);
		}

		public void RegisterSuccessResponse(string response)
		{
			Response = response;
			RegisterSucessResponse();
		}

		/// <summary>
		/// Each RegisterSuccessResponse overload sets only its own property, so a Hashtable
		/// response leaves Response unchanged, and a string response leaves BodyLines unchanged.
		/// </summary>
		public void RegisterSuccessResponse(Hashtable response)
		{
			BodyLines = response;
			RegisterSucessResponse();
		}

		private void RegisterSucessResponse()
		{
			ResponseDateTime = DateTime.Now;
			State = NetCacheItemState.SuccessResponse;
		}

		public void RegisterFailedResponse()
		{
			ResponseDateTime = DateTime.MinValue;
			State = NetCacheItemState.FailedResponse;
		}
	}
}
