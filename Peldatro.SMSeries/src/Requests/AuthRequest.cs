/*
 * Performs a two-step login against an SM-series camera over a caller-supplied HttpClient.
 * GetAuthNonceAsync fetches a nonce string together with the device clock taken from the HTTP Date
 * header. AuthOnDeviceAsync then posts an MD5 digest of login, password and that nonce, and sends
 * the nonce again as the auth cookie. In both methods a cancellation requested through the token
 * is rethrown unchanged, and any other failure is wrapped in a camera exception that names the
 * method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using log4net;
using VideoSource;

namespace Peldatro.SMSeries.Requests
{
    public class AuthRequest : SMSeriesRequest
    {
        #region Constructors
        public AuthRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }
        #endregion Constructors

        #region Methods
        public async Task<Tuple<string, DateTime>> GetAuthNonceAsync(HttpClient client, DateTime reguestNonceTime, CancellationToken token)
        {
            string nonce = string.Empty;
            DateTime deviceDateTime = DateTime.MinValue;

            // Everything inside this try, including the CameraResponseException thrown below, ends
            // up wrapped in CameraParamsReceptionException unless the token itself was cancelled.
            try
            {
                // Milliseconds since 1970-01-01; for example, 1970-01-01 00:00:01 gives 1000. The
                // DateTime Kind is not taken into account, so a local time is sent as if it were
                // UTC.
                var reqNonceTimeMs = (long)reguestNonceTime.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
                using (var request = new HttpRequestMessage{Method = HttpMethod.Get, RequestUri = new Uri($"http://{conString.Host}/key==nonce?now={reqNonceTimeMs}")})
                {
                    request.Headers.Add("Connection", "Keep-Alive");

                    using (var response = await client.SendAsync(request, token).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();

                        IEnumerable<string> dateValues;
                        DateTime dateResult;
                        // Only the first Date value is read, and it must match the token layout
                        // that TryParseDateTime expects.
                        if (response.Headers.TryGetValues("Date", out dateValues) &&
                            dateValues.Any() && TryParseDateTime(dateValues.First(), out dateResult))
                        {
                            deviceDateTime = dateResult;
                        }

                        nonce = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // Both parts are required: a non-empty body without a parsable Date header
                        // fails in the same way as an empty body.
                        if (string.IsNullOrEmpty(nonce) || deviceDateTime == DateTime.MinValue)
                            throw new CameraResponseException(conString, request.RequestUri + " => " + response);
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { throw; } catch (Exception e) { throw new CameraParamsReceptionException(conString, "GetAuthNonceAsync", e); }

            return new Tuple<string, DateTime>(nonce, deviceDateTime);
        }

        public async Task AuthOnDeviceAsync(HttpClient client, string nonce, CancellationToken token)
        {
            try
            {
                // The posted value is "admin:" followed by the lower-case hex MD5 of
                // "login:password:nonce", where login and password come from the connection
                // string.
                var params_auth = $"admin:{CreateMD5(conString.login + ":" + conString.password + ":" + nonce).ToLower()}";

                var dict = new Dictionary<string, string>(3)
                {
                    { "encoded", params_auth },
                    { "CurLanguage", "ru" },
                    { "ReturnPage", "/" }
                };

                // The nonce is sent both inside the digest and as the auth cookie. UpgradeRequest
                // sends the same cookie format.
                using (var request = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri($"http://{conString.Host}/"),
                    Headers =
                    {
                        { "Connection", "Keep-Alive" },
                        { "Cache-Control", "no-cache" },
                        { "Cookie", $"auth={nonce}" },
                    },
                    Content = new FormUrlEncodedContent(dict)
                })
                using (var response = await client.SendAsync(request, token).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { throw; } catch (Exception e) { throw new CameraParamsSetException(conString, "AuthOnDeviceAsync", e); }
        }

        #endregion Methods

        #region Helpers
        /// <summary>
        /// Encodes the input as ASCII, so any non-ASCII character is hashed as '?'. BitConverter
        /// yields text such as "0A-1B-…", and removing the hyphens leaves 32 upper-case hex digits.
        /// </summary>
        private static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                return BitConverter.ToString(hashBytes).Replace("-", "");
            }
        }

        /// <summary>
        /// Expects at least six space-separated tokens, shaped like "Day Mon DD HH:mm:ss YYYY
        /// Zone": token 1 is the month abbreviation, token 2 the day, token 3 the time and token 4
        /// the year. Tokens 0 and 5 are ignored. A month or time token that does not match makes
        /// ParseExact throw FormatException instead of returning false. The result has Kind
        /// Unspecified.
        /// </summary>
        private static bool TryParseDateTime(string input, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrEmpty(input)) return false;
            var strarr = input.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (strarr.Length < 6) return false;
            var month = DateTime.ParseExact(strarr[1], "MMM", CultureInfo.InvariantCulture).Month;
            int day;
            if (!int.TryParse(strarr[2], out day)) return false;
            var time = DateTime.ParseExact(strarr[3], "HH:mm:ss", CultureInfo.InvariantCulture);
            int year;
            if (!int.TryParse(strarr[4], out year)) return false;
            result = new DateTime(year, month, day, time.Hour, time.Minute, time.Second);
            return true;
        }
        #endregion Helpers

        #region Private fields
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Private fields
    }
}
