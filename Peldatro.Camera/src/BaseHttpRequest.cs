/*
 * Base for camera HTTP requests. It holds the connection string and the timeout aggregator, both
 * of which must be non-null, and offers helpers that make values fit inside query strings.
 */
using System;

namespace Peldatro.Camera
{
        /// <summary>
        /// Базовый класс для всех HTTP-запросов к камере
        /// </summary>
        public abstract class BaseHttpRequest
        {
            protected VideoSource.ConString conString;
            protected VideoSource.INetworkTimeoutAggregator networkTimeouts;

            protected BaseHttpRequest(VideoSource.ConString conString, VideoSource.INetworkTimeoutAggregator networkTimeouts)
            {
                this.conString = conString ?? throw new ArgumentNullException(nameof(conString));
                this.networkTimeouts = networkTimeouts ?? throw new ArgumentNullException(nameof(networkTimeouts));
            }

            /// <summary>
            /// Экранирование строки согласно правилам RFC 3986
            /// https://en.wikipedia.org/wiki/Percent-encoding
            /// </summary>
            protected string ToEscapedString(string cgiValue)
            {
                // Only '+', '#', '&' and '=' are percent-encoded; a space, '/' or '%' passes
                // through unchanged.
                return cgiValue.Replace("+", "%2B").Replace("#", "%23").Replace("&", "%26").Replace("=", "%3D");
            }

            protected string ToBase64EscapedString(string cgiValue)
            {
                // The text becomes bytes via Encoding.Default and is Base64-encoded before
                // escaping, so Base64 '+' and '=' padding become %2B and %3D while '/' stays as
                // is.
                return ToEscapedString(Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(cgiValue)));
            }
        }
}
