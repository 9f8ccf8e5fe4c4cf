/*
 * Pairs a host string with a dictionary of authentication parameters, both set by the constructor
 * and publicly writable.
 */
using System.Collections.Generic;

namespace Peldatro.Net
{
	public class AuthenticationCacheItem
	{
		public string Host { get; set; }
		public Dictionary<string, string> AuthParameters { get; set; }

		public AuthenticationCacheItem( string host, Dictionary<string, string> authParameters )
		{
			Host = host;
			AuthParameters = authParameters;
		}
	}
}
