/*
 * Decides once, at construction, whether CGI requests must carry the login and password as query
 * parameters, and appends them to request strings when they must. The decision comes either from
 * the firmware version or from a flag passed by the derived helper.
 */
using System;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.API
{
    internal abstract class BaseLegacyAuthCgiHelper : BaseCgiHelper
    {
        protected bool legacyAuth;

        /// <summary>
        /// The checks run in order. Null firmware means legacy auth; a prefix containing "CD" (any
        /// case) means none; otherwise a first version level below 3 means legacy. For example,
        /// prefix "cd" with level 2 gives none, because the prefix check comes first.
        /// </summary>
        protected BaseLegacyAuthCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, FirmwareVersion firmwareVersion)
            : base(conString, networkTimeouts)
        {
            if (firmwareVersion == null)
            {
                legacyAuth = true;
                return;
            }
            
            if (!string.IsNullOrWhiteSpace(firmwareVersion.Prefix) && firmwareVersion.Prefix.ToUpper().Contains("CD"))
            {
                legacyAuth = false;
                return;
            }
	
            if (firmwareVersion != null && firmwareVersion.Levels != null && firmwareVersion.Levels.Length != 0 && firmwareVersion != null && firmwareVersion.Levels[0] < 3)
            {
                legacyAuth = true;
                return;
            }
            
            legacyAuth = false;
        }

        protected BaseLegacyAuthCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, bool legacyAuth) : base(conString, networkTimeouts)
        {
            this.legacyAuth = legacyAuth;
        }

        protected string AppendLegacyAuthIfNeeded(string requestStr)
        {
            if (legacyAuth)
            {
                // The request string is expected to already contain a query, since this adds "&".
                // A null login or password is sent as an empty value, as "&user=&pwd=".
                requestStr += "&user=" + Uri.EscapeDataString(conString.login ?? string.Empty) + "&pwd=" + Uri.EscapeDataString(conString.password ?? string.Empty);
            }
            return requestStr;
        }
    }
}
