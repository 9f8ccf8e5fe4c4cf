using System;
using System.Net;

namespace Peldatro.WebSourceView
{
	/// <summary>
	/// A container used to hold requests and its responses together and release unmanaged resources of them together.
	/// </summary>
	public class HttpWebContainer : IDisposable
	{
		private bool disposed;
		
		private HttpWebRequest request;
		
		private HttpWebResponse response;

		/// <summary>
		/// Gets the current request.
		/// </summary>
		public HttpWebRequest Request => request;
		
		/// <summary>
		/// Gets the response related to current request.
		/// </summary>
		public HttpWebResponse Response => response;

		/// <summary>
		/// Initializes a new instance of <see cref="HttpWebContainer"/> class.
		/// </summary>
		public HttpWebContainer(HttpWebRequest request, HttpWebResponse response)
		{
			this.request = request;
			this.response = response;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls return here without touching the request or response again.
			if (disposed)
				return;

			// Abort and Close each sit in their own try, so an exception from one never stops the
			// other from running.
			try
			{
				if (request != null)
					request.Abort();
			}
			catch { }

			try
			{
				if (response != null)
					response.Close();
			}
			catch { }

			disposed = true;
		}

		/// <summary>
		/// Runs only if Dispose was never called.
		/// </summary>
		~HttpWebContainer()
		{
			Dispose(false);
		}
	}
}
