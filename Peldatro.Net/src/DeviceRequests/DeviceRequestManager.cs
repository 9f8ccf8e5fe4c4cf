/*
 * Lets callers share one request object per key through a static, reference-counted dictionary.
 * Both Get methods build a key from the request type name, the params' string form and the URI.
 * Under a lock on the dictionary, they either reuse the stored object, raising its count, or
 * create and store a new one with count 1. ReleaseHttpDeviceRequest rebuilds the key from the
 * request itself and removes the entry once its count reaches zero. An entry stays until it has
 * been released as many times as it was obtained.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using log4net;

namespace Peldatro.Net.DeviceRequests
{
	public static class DeviceRequestManager
	{
		private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		private class DeviceRequestInfo
		{
			public BaseDeviceRequest Request { get; private set; }
			/// <summary>
			/// Gets not yet matched by a release; starts at 1 for the caller that created the
			/// request.
			/// </summary>
			public int ReferenceCounter { get; set; }

			public DeviceRequestInfo( BaseDeviceRequest request )
			{
				Request = request;
				ReferenceCounter = 1;
			}
		}

		/// <summary>
		/// Two params objects share an entry only if their ToString results match; every access
		/// happens inside lock(requests).
		/// </summary>
		private static Dictionary<String, DeviceRequestInfo> requests = new Dictionary<String, DeviceRequestInfo>();

		public static HttpDeviceRequest GetHttpDeviceRequest( Uri uri, HttpDeviceRequestParams requestParams )
		{
			if ( uri == null )
				throw new ArgumentNullException( ExtensionMethods.NameOf( () => uri ) );
			if ( requestParams == null )
				throw new ArgumentNullException( ExtensionMethods.NameOf( () => requestParams ) );

			var key = String.Format( "{0}, {1}, {2}", typeof( HttpDeviceRequest ).Name, requestParams, uri );

			lock ( requests )
			{
				// A miss returns null, so the cast succeeds and the new object is stored below.
				var request = ( HttpDeviceRequest )GetRequest( key );
				if ( request == null )
				{
					request = new HttpDeviceRequest( uri, requestParams );
					requests[key] = new DeviceRequestInfo( request );
				}
				return request;
			}
		}

		public static FullHttpDeviceRequest GetFullHttpDeviceRequest( Uri uri, HttpDeviceRequestParams requestParams )
		{
			if ( uri == null )
				throw new ArgumentNullException( ExtensionMethods.NameOf( () => uri ) );
			if ( requestParams == null )
				throw new ArgumentNullException( ExtensionMethods.NameOf( () => requestParams ) );

			var key = String.Format( "{0}, {1}, {2}", typeof( FullHttpDeviceRequest ).Name, requestParams, uri );

			lock ( requests )
			{
				var request = ( FullHttpDeviceRequest )GetRequest( key );
				if ( request == null )
				{
					request = new FullHttpDeviceRequest( uri, requestParams );
					requests[key] = new DeviceRequestInfo( request );
				}
				return request;
			}
		}

		public static void ReleaseHttpDeviceRequest( HttpDeviceRequest request )
		{
			if ( request == null )
				return;

			// Must yield the same string as the Get method did, so it relies on the runtime type
			// name, RequestParams and Uri formatting unchanged.
			var key = String.Format( "{0}, {1}, {2}", request.GetType().Name, request.RequestParams, request.Uri );

			lock ( requests )
			{
				ReleaseRequest( key );
			}
		}

		/// <summary>
		/// Called only under the lock; a hit increments the count, and a miss adds nothing, leaving
		/// insertion to the caller.
		/// </summary>
		private static BaseDeviceRequest GetRequest( string key )
		{
			if ( key == null )
				throw new ArgumentNullException( ExtensionMethods.NameOf( () => key ) );

			DeviceRequestInfo info;

			if ( requests.TryGetValue( key, out info ) )
			{
				info.ReferenceCounter++;
				if ( log.IsDebugEnabled )
					log.DebugFormat( LogMessages.DReq_GettingExistentRequestObject, key, info.ReferenceCounter );

				return info.Request;
			}
			else
			{
				if ( log.IsDebugEnabled )
					log.DebugFormat( LogMessages.DReq_CreatingNewRequestObject, key );

				return null;
			}
		}

		private static void ReleaseRequest( string key )
		{
			if ( key == null )
				return;

			DeviceRequestInfo info;

			// Releasing an unknown or already removed key does nothing.
			if ( !requests.TryGetValue( key, out info ) )
				return;

			// Pre-decrement: a count of 2 becomes 1 and the entry stays, while 1 becomes 0 and the
			// entry is removed.
			if ( --info.ReferenceCounter == 0 )
			{
				if ( log.IsDebugEnabled )
					log.DebugFormat( LogMessages.DReq_DeletingRequestObject, key );
				requests.Remove( key );
			}
			else
			{
				if ( log.IsDebugEnabled )
					log.DebugFormat( LogMessages.DReq_ReleasingRequestObject, key, info.ReferenceCounter );
			}
		}
	}
}
