/*
 * Base for requests whose device expects credentials as query parameters. The constructor records
 * whether URL authentication was chosen, and AppendAuthIfNeeded adds user and pwd to a request
 * string only in that case.
 */
namespace Peldatro.BSeries.API
{
    using VideoSource;
    using Peldatro.BSeries.Support;

    internal abstract class UrlAuthCgiRequest :
        BSeriesCgiRequest
    {
        #region fields
        /// <summary>
        /// True only when the protocol passed in is HttpAuthenticationProtocol.Url; null or any
        /// other value leaves request strings unchanged.
        /// </summary>
        private readonly bool appendAuthToRequestUrl;
        #endregion
        #region constructors
        protected UrlAuthCgiRequest(ConString conString,
            INetworkTimeoutAggregator networkTimeouts, HttpAuthenticationProtocol? authProtocol = null)
            : base(conString, networkTimeouts)
        {
            this.appendAuthToRequestUrl = authProtocol == HttpAuthenticationProtocol.Url;
        }
        #endregion
        #region protected methods
        /// <summary>
        /// Добавить аутентификацию в запрос в случае необходимости
        /// </summary>
        protected string AppendAuthIfNeeded(string requestStr)
        {
            if (appendAuthToRequestUrl)
            {
                // Appends with &, so requestStr must already hold a query started with ?. Login
                // and password are percent-encoded with Uri.EscapeDataString, and null becomes an
                // empty value; a login of a b gives user=a%20b.
                requestStr = $"{requestStr}&user={System.Uri.EscapeDataString(conString.login ?? string.Empty)}&pwd={System.Uri.EscapeDataString(conString.password ?? string.Empty)}";
            }
            return requestStr;
        }
        #endregion
    }
}
