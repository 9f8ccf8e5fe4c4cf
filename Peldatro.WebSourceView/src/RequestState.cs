/*
 * Bundles an HttpWebRequest with an untyped options object, so that both can be passed together as
 * one state value.
 */
using System.Net;

namespace Peldatro.WebSourceView
{
	public class RequestState
	{
		public HttpWebRequest request;
		
		public object options;

		public RequestState()
		{ }

		public RequestState(HttpWebRequest request)
		{
			this.request = request;
		}

		public RequestState(HttpWebRequest request, object options)
		{
			this.request = request;
			this.options = options;
		}
	}
}
