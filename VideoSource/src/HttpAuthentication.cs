using System.Collections.Generic;
using System.Linq;
using System.Net;
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Text;

namespace VideoSource
{
    /// <summary>
    /// Provide methods operating with http authentication logic
    /// </summary>
    public abstract class HttpAuthentication
    {
        /// <summary>
        /// Template for parsing intro part of http Authentication head
        /// </summary>
        private static Regex headTemplate =
            new Regex(@"((www-authenticate\:\s)?)?(?<scheme>(((?:basic)?)?((?:digest)?)?)){1}\s(?<parameters>([\S\s])+)",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Form http Authentication full head
        /// </summary>
        /// <param name="authParams">http Authentication parameters, taken from WWW-Authenticate http head</param>
        /// <param name="conString">Current connection string</param>
        /// <param name="uri">Uri of the request being sent</param>
        /// <param name="method">http method of the request</param>
        /// <returns>http Authentication full head</returns>
        public static string GetAuthorizationHead(
            Dictionary<string, string> authParams,
            ConString conString,
            string uri,
            string method)
        {
            string head = GetAuthorizationHeadValue(authParams, conString, uri, method);
            if (string.IsNullOrEmpty(head))
            {
                // An empty result means no Authorization line is sent at all, rather than an empty
                // header.
                return "";
            }
            else
            {
                // The line ends with CRLF so it can be concatenated directly into a raw request
                // header block.
                return string.Format("Authorization: {0}\r\n", head);
            }
        }

        /// <summary>
        /// Form http Authentication head value
        /// </summary>
        /// <param name="authParams">http Authentication parameters, taken from WWW-Authenticate http head</param>
        /// <param name="conString">Current connection string</param>
        /// <param name="uri">Uri of the request being sent</param>
        /// <param name="method">http method of the request</param>
        /// <returns>http Authentication head value</returns>
        public static string GetAuthorizationHeadValue(
            Dictionary<string, string> authParams,
            ConString conString,
            string uri,
            string method)
        {
            string head = "";

            if (authParams.ContainsKey("scheme"))
            {
                // The scheme is matched in lowercase. ParseWWWAuthenticateHead stores it
                // lowercased. Unknown schemes, or a missing "scheme" key, give an empty string.
                switch (authParams["scheme"])
                {
                    case "digest":

                        string realm = GetAuthParam(authParams, "realm");
                        string nonce = GetAuthParam(authParams, "nonce");
                        string algorithm = GetAuthParam(authParams, "algorithm");
                        if (string.IsNullOrEmpty(algorithm))
                        {
                            //по умолчанию алгоритм MD5
                            algorithm = "MD5";
                        }
                        string qop = GetAuthParam(authParams, "qop");

                        string nc = "";
                        string cnonce = "";
                        // nc and cnonce are only produced when qop is exactly "auth" (any case).
                        // For other qop values they stay empty and the response hash uses only the
                        // nonce.
                        if (!string.IsNullOrEmpty(qop) && qop.ToLower() == "auth")
                        {
                            const string ncParamName = "nc";
                            nc = GetAuthParam(authParams, ncParamName);
                            if (string.IsNullOrEmpty(nc))
                            {
                                nc = "00000001";
                                // The counter and cnonce are stored back into authParams, so later
                                // calls with the same dictionary reuse the cnonce and continue the
                                // count.
                                authParams.Add(ncParamName, nc);
                            }
                            else
                            {
                                // Each call for the same authParams advances nc by one, e.g.
                                // stored "00000001" becomes "00000002". The value is parsed as hex
                                // and written back as 8 uppercase hex digits. Parse throws if the
                                // stored value is not hex.
                                int ncValue = Int32.Parse(nc, System.Globalization.NumberStyles.HexNumber) + 1;
                                nc = ncValue.ToString("X8");
                                authParams[ncParamName] = nc;
                            }

                            const string cnonceParamName = "cnonce";
                            cnonce = GetAuthParam(authParams, cnonceParamName);
                            if (string.IsNullOrEmpty(cnonce))
                            {
                                Guid cn = Guid.NewGuid();
                                // A GUID without dashes gives 32 hex characters, used as the
                                // client nonce for the rest of this dictionary's life.
                                cnonce = cn.ToString().Replace("-", "");
                                authParams.Add(cnonceParamName, cnonce);
                            }
                        }

                        //Формирование скалярной записи
                        head = string.Format("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\", algorithm={5}",
                            conString.login,
                            realm,
                            nonce,
                            uri,
                            GetDigestAuthorizationResponse(
                                conString.login,
                                realm,
                                conString.password,
                                method,
                                uri,
                                nonce,
                                qop,
                                nc,
                                cnonce),
                            algorithm);

                        //т.к. opaque и qop в кавычках, а algorithm нет, форматирование с ними реализовано тут
                        head = QuoteAuthParam(head, authParams, "opaque");
                        // qop must be appended after opaque, because QuoteAuthParam also appends
                        // nc and cnonce when it handles qop "auth". They come out as
                        // ,qop="auth",nc=00000001,cnonce="..." with nc unquoted.
                        head = QuoteAuthParam(head, authParams, "qop");

                        break;

                    case "basic":

                        //вычисление визуального представления "Basic" авторизации-проверки подлинности HTTP
                        head = string.Format("Basic {0}",
                            Convert.ToBase64String(Encoding.Default.GetBytes(conString.login + ":" + conString.password)));

                        break;
                }
            }

            return head;
        }

        /// <summary>
        /// Format authentication parameter as required by http Authentication protocol
        /// </summary>
        /// <param name="head">String presentation of http Authentication head</param>
        /// <param name="authParams">List of auhtentication parameters</param>
        /// <param name="paramName">Name of authentication parameter</param>
        /// <returns>string presentation of http Authentication head with added formatted auhentication parameter</returns>
        private static string QuoteAuthParam(
            string head,
            Dictionary<string, string> authParams,
            string paramName)
        {
            string res = head;
            string paramValue = GetAuthParam(authParams, paramName);
            if (!string.IsNullOrEmpty(paramValue))
            {
                // Quoted values are appended with no space after the comma, unlike the fields
                // built above. An empty or missing parameter adds nothing.
                res = res + string.Format(@",{0}=""{1}""", paramName, paramValue);
                //definition from http://tools.ietf.org/html/rfc2617#section-3.2.2 :
                //digest-uri = "uri" "=" digest-uri-value
                //digest-uri-value = request-uri   ; As specified by HTTP/1.1
                //message-qop = "qop" "=" qop-value
                //cnonce = "cnonce" "=" cnonce-value
                //nc = "nc" "=" nc-value
                if (paramName.ToLower() == "qop" && paramValue.ToLower() == "auth")
                {
                    string _paramName = "nc";
                    paramValue = GetAuthParam(authParams, _paramName);
                    if (!string.IsNullOrEmpty(paramValue))
                    {
                        res = res + string.Format(@",{0}={1}", _paramName, paramValue);
                    }

                    _paramName = "cnonce";
                    paramValue = GetAuthParam(authParams, _paramName);
                    if (!string.IsNullOrEmpty(paramValue))
                    {
                        res = res + string.Format(@",{0}=""{1}""", _paramName, paramValue);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Get the value corresponding to specified http Authentication parameter from authParams variable
        /// </summary>
        /// <param name="authParams">List of authentication parameters</param>
        /// <param name="paramName">Name of authentication parameter</param>
        /// <returns>value of the specified http Authentication parameter</returns>
        private static string GetAuthParam(Dictionary<string, string> authParams, string paramName)
        {
            string res = "";
            if (authParams.ContainsKey(paramName))
            {
                res = authParams[paramName];
            }
            return res;
        }

        /// <summary>
        /// Form http Authentication request digest head formatted in accordance with Digest http Authentication specification
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="realm">Realm name</param>
        /// <param name="password">User password related to the specified user name</param>
        /// <param name="method">http method of request</param>
        /// <param name="digestURI">Digest URI in request</param>
        /// <param name="nonce">Nonce</param>
        /// <param name="qop">qop value — quality of protection applied</param>
        /// <param name="nc">Number of authentication request retries carried out before this one</param>
        /// <param name="cnonce">Special identifier generated by client in HTTP authorization string</param>
        /// <returns>Calculated http Authentication request digest head value</returns>
        public static string GetDigestAuthorizationResponse(
            string userName,
            string realm,
            string password,
            string method,
            string digestURI,
            string nonce,
            string qop = "",
            string nc = "",
            string cnonce = "")
        {
            // ASCII encoding turns non-ASCII characters in the login, password or uri into '?',
            // and the hash is computed over those bytes.
            ASCIIEncoding encoder = new ASCIIEncoding();
            MD5 hash = MD5.Create();

            //md5(username:realm:password);
            byte[] ha1 = hash.ComputeHash(encoder.GetBytes(string.Format("{0}:{1}:{2}", userName, realm, password)));

            //md5(method:digestURI);
            byte[] ha2 = hash.ComputeHash(encoder.GetBytes(string.Format("{0}:{1}", method, digestURI)));

            // Without qop the middle part is only the nonce. With qop "auth" it becomes
            // nonce:nc:cnonce:qop, and qop keeps the case the server sent.
            string qopValue = nonce;
            //qop=auth
            if (qop.ToLower() == "auth")
            {
                //nonce:nc:cnonce:qop
                qopValue = string.Format("{0}:{1}:{2}:{3}", qopValue, nc, cnonce, qop);
            }

            //md5(str(md5(username:realm:password):nonce:md5(method:digestURI));                                           
            byte[] hashString = hash.ComputeHash(
                encoder.GetBytes(string.Format("{0}:{1}:{2}",
                string.Join("", ha1.Select(c => c.ToString("x2"))),
                qopValue,
                string.Join("", ha2.Select(c => c.ToString("x2"))))));

            return string.Join("", hashString.Select(c => c.ToString("x2")));
        }

        /// <summary>
        /// Parse WWW-Authenticate: http head
        /// </summary>
        /// <param name="head">Value of the WWW-Authenticate http head</param>
        /// <returns>Extracted parameters as pairs "parameter name"-"parameter value"</returns>
        public static Dictionary<string, string> ParseWWWAuthenticateHead(string head)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();

            // The optional "WWW-Authenticate: " prefix lets both the whole header line and just
            // its value be parsed. Both scheme alternatives are optional, so the match can also
            // succeed with an empty scheme.
            Match m = headTemplate.Match(head);
            if (m.Success)
            {
                res.Add("scheme", m.Groups["scheme"].Value.Trim().ToLower());

                const string delimiter = @",";
                // Parameters are split on commas outside quoted values, so a quoted value keeps
                // its commas. A piece without '=' at position 1 or later is dropped.
                string[] authParam = Regex.Matches(
                    m.Groups["parameters"].Value,
                    "(?:\"[^\"]*\"|[^" + delimiter + "\r\n])+")
                    .Cast<Match>()
                    .Select(x => x.Value)
                    .ToArray();

                foreach (string p in authParam)
                {
                    int sepIndex = p.IndexOf("=");
                    if (sepIndex > 0)
                    {
                        string paramName = p.Substring(0, sepIndex).Trim();
                        string paramValue = p.Substring(sepIndex + 1).Trim();
                        // Only one leading and one trailing quote are removed. Escaped quotes
                        // inside the value are kept as they are.
                        if (paramValue.StartsWith("\""))
                        {
                            paramValue = paramValue.Substring(1);
                        }
                        if (paramValue.EndsWith("\""))
                        {
                            paramValue = paramValue.Substring(0, paramValue.Length - 1);
                        }
                        // Add throws ArgumentException if the server repeats a parameter name, or
                        // sends one named "scheme". Names keep their case, so lookups such as
                        // "realm" need an exact match.
                        res.Add(paramName, paramValue);
                    }
                }
            }

            return res;
        }
    }
}
