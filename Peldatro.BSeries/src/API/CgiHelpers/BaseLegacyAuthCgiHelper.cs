/*
 * Extends the CGI helper base with a firmware version taken at construction. When the check on
 * that version passes, it appends the connection string's user name and password to a request as
 * query parameters.
 */
using System;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.BSeries;
using VideoSource;

namespace Peldatro.BSeries.API.CgiHelpers
{
    /// <summary>
    /// Базовый класс помошник, учитывающий специфику устаревшей схемы авторизации для некоторых CGI
    /// </summary>
    class BaseLegacyAuthCgiHelper : BaseCgiHelper
    {
        private FirmwareVersion firmwareVersion;

        public BaseLegacyAuthCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, FirmwareVersion firmwareVersion)
            : base(conString, networkTimeouts)
        {
            this.firmwareVersion = firmwareVersion;
        }

        /// <summary>
        /// Добавить к запросу параметры для устаревшей версии авторизации
        /// </summary>
        public string AppendLegacyAuthIfNeeded(string request)
        {
            if (IsVersionSupportLegacyAuth(firmwareVersion))
            {
                // Picks the separator: "?" starts a new query and "&" extends an existing one. For
                // example, "/cgi-bin/x" becomes "/cgi-bin/x?user=a&pass=b" and "/cgi-bin/x?id=1"
                // becomes "/cgi-bin/x?id=1&user=a&pass=b". Null credentials become empty values,
                // and both are percent-escaped.
                if (request.Contains("?"))
                    request = request + string.Format("&user={0}&pass={1}", Uri.EscapeDataString(conString.UserName ?? string.Empty), Uri.EscapeDataString(conString.Password ?? string.Empty));
                else
                    request = request + string.Format("?user={0}&pass={1}", Uri.EscapeDataString(conString.UserName ?? string.Empty), Uri.EscapeDataString(conString.Password ?? string.Empty));
            }
            // The request comes back unchanged when the version check fails.
            return request;
        }
    }
}
