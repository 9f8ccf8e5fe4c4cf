using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Peldatro.Net
{
    /// <summary>	HTTP authentication parameters </summary>
    public abstract class HttpAuthentication
    {
        #region Constructor

        /// <summary>	Initializes a new instance of the <see cref="HttpAuthentication"/> class. </summary>
        protected HttpAuthentication()
        {
        }
        #endregion

        #region HTTP authentication header parsing

        /// <summary>	Header regexp template. </summary>
        private static Regex headTemplate = new Regex(@"((www-authenticate\:\s)?)?(?<scheme>(((?:basic)?)?((?:digest)?)?)){1}\s(?<parameters>([\S\s])+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        #endregion

        #region GetAuthorizationHead


        /// <summary>	Gets an authorization head line with input data. </summary>
        /// <exception cref="ArgumentNullException">	conString is null. </exception>
        /// <param name="conString">	Object with authorization info (login, password, authParams). </param>
        /// <param name="uri">		 	URI of query destination. </param>
        /// <param name="method">	 	Type of request. </param>
        /// <returns>	The authorization head. </returns>
        public static string GetAuthorizationHead(Dictionary<string, string> authParams, VideoSource.ConString conString, string uri, string method)
        {
            string authorizationHeadValue = GetAuthorizationHeadValue(authParams, conString, uri, method);

            if (string.IsNullOrWhiteSpace(authorizationHeadValue))
            {
                return "";
            }

            return $"Authorization: {authorizationHeadValue}\r\n";
        }

        /// <summary>	Gets the authorization head value. </summary>
        /// <exception cref="ArgumentNullException">	conString is null. </exception>
        /// <param name="conString">	Object with authorization info (login, password, authParams). </param>
        /// <param name="uri">		 	URI of query destination. </param>
        /// <param name="method">	 	Type of request. </param>
        /// <returns>	The authorization head value. </returns>
        public static string GetAuthorizationHeadValue(Dictionary<string, string> authParams, VideoSource.ConString conString, string uri, string method)
        {
            if ((conString is null))
            {
                throw new ArgumentNullException(nameof(conString));
            }

            return GetAuthorizationHeadValue(authParams, conString.login, conString.password, uri, method);
        }

        /// <summary>	Gets the authorization head value. </summary>
        /// <exception cref="ArgumentNullException">	authParams is null. </exception>
        /// <param name="userName">			 	Name of the user. </param>
        /// <param name="password">			 	The password. </param>
        /// <param name="uri">				 	URI of query destination. </param>
        /// <param name="method">			 	Type of request. </param>
        /// <returns>	The authorization head value. </returns>
        public static string GetAuthorizationHeadValue(Dictionary<string, string> authParams, string userName, string password, string uri, string method)
        {
            if (authParams is null) { throw new ArgumentNullException(nameof(authParams)); }

            string authorizationHeadValue = "";

            if (authParams.ContainsKey("scheme"))
            {
                string theDict = authParams["scheme"];
                switch (theDict)
                {
                    case "digest":
                        lock (authParams)
                        {
                            string realm = GetAuthParam(authParams, "realm");
                            string nonce = GetAuthParam(authParams, "nonce");
                            string algorithm = GetAuthParam(authParams, "algorithm");
                            if (!string.IsNullOrWhiteSpace(algorithm))
                            {
                                algorithm = "algorithm=" + algorithm;
                            }
                            string qop = GetAuthParam(authParams, "qop");
                            string nc = "";
                            string cnonce = "";
                            if (!string.IsNullOrWhiteSpace(qop) && qop.ToLower() == "auth")
                            {
                                string theParamName = "nc";
                                nc = GetAuthParam(authParams, theParamName);
                                if (string.IsNullOrWhiteSpace(nc))
                                {
                                    nc = "00000001";
                                }
                                else
                                {
                                    nc = (int.Parse(nc, System.Globalization.NumberStyles.HexNumber) + 1).ToString("X8");
                                }
                                authParams[theParamName] = nc;

                                theParamName = "cnonce";
                                cnonce = GetAuthParam(authParams, theParamName);
                                if (string.IsNullOrWhiteSpace(cnonce))
                                {
                                    cnonce = Guid.NewGuid().ToString().Replace("-", "");
                                    authParams[theParamName] = cnonce;
                                }
                            }

                            authorizationHeadValue = string.Format("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\", response=\"{4}\"",
                                                                   userName, realm, nonce, uri, GetDigestAuthorizationResponse(userName, realm, password, method, uri, nonce, qop, nc, cnonce));
                            if (!string.IsNullOrWhiteSpace(algorithm))
                            {
                                authorizationHeadValue += ", " + algorithm;
                            }
                            authorizationHeadValue = QuoteAuthParam(authorizationHeadValue, authParams, "opaque");
                            authorizationHeadValue = QuoteAuthParam(authorizationHeadValue, authParams, "qop");
                        }
                        break;
                    case "basic":
                        authorizationHeadValue = string.Format("Basic {0}", Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(userName + ":" + password)));
                        break;
                    default:
                        break;
                }
            }
            return authorizationHeadValue;
        }

        /// <summary>	Quote authentication parameter. </summary>
        /// <param name="head">			The head. </param>
        /// <param name="authParams">   	Dictionary of autorization parameters. </param>
        /// <param name="paramName">	   	Name of the parameter. </param>
        /// <returns>	The head with the quoted parameter appended. </returns>
        private static string QuoteAuthParam(string head, Dictionary<string, string> authParams, string paramName)
		{
			string outHead = head;
			string paramValue = GetAuthParam(authParams,
											 paramName);
			if (!string.IsNullOrWhiteSpace(paramValue))
			{
				outHead += "," + paramName + "=\"" + paramValue + "\"";

				if (paramName.ToLower() == "qop" && paramValue.ToLower() == "auth")
				{
					string theParamName = "nc";
					paramValue = GetAuthParam(authParams, theParamName);
					if (!string.IsNullOrWhiteSpace(paramValue))
					{
						outHead += "," + theParamName + "=" + paramValue;
					}
					theParamName = "cnonce";
					paramValue = GetAuthParam(authParams, theParamName);
					if (!string.IsNullOrWhiteSpace(paramValue))
					{
						outHead += "," + theParamName + "=\"" + paramValue + "\"";
					}
				}
			}
			return outHead;
		}

        /// <summary>	Gets the authentication parameter. </summary>
        /// <param name="authParams">   	Authorization parameters dictionary. </param>
        /// <param name="paramName">	   	The parameter name. </param>
        /// <returns>	The authentication parameter or empty string if no entry found. </returns>
        private static string GetAuthParam(Dictionary<string, string> authParams, string paramName)
		{
			string value = "";
			if (authParams.ContainsKey(paramName))
			{
				value = authParams[paramName];
			}
			return value;
		}
		#endregion

		#region   Digest methods
		/// <summary>	
		/// Digest uses a Hypertext Transfer Protocol (HTTP) GET with an optional random nonce as 
		/// challenge data to pass a hash of the password (H(A1)) and the other parameters to the 
		/// DigestAccessHandler for validation. </summary>
		/// <param name="realm">		The realm. </param>
		/// <param name="password">		password of the user. </param>
		/// <param name="method">		The method. </param>
		/// <param name="digestURI">	Destination URI of the query. </param>
		/// <param name="nonce">		The nonce. </param>
		/// <returns>	The digest authorization response. </returns>
		public static string GetDigestAuthorizationResponse(string userName,
															string realm,
															string password,
															string method,
															string digestURI,
															string nonce,
															string qop = "",
															string nc = "",
															string cnonce = "")
		{
			ASCIIEncoding ascii = new ASCIIEncoding();
			MD5 md5Hash = MD5.Create();
			byte[] hashA1 = md5Hash.ComputeHash(ascii.GetBytes(userName + ":" + realm + ":" + password));
			byte[] hashA2 = md5Hash.ComputeHash(ascii.GetBytes(method + ":" + digestURI));
			string responsePart12 = nonce;
			if (qop.ToLower() == "auth")
			{
				responsePart12 += ":" + nc + ":" + cnonce + ":" + qop;
			}
			byte[] response = md5Hash.ComputeHash(ascii.GetBytes(string.Format("{0}:{1}:{2}",
																			   string.Join("", hashA1.Select(c => c.ToString("x2"))),
																			   responsePart12,
																			   string.Join("", hashA2.Select(c => c.ToString("x2"))))));
			return string.Join("", response.Select(c => c.ToString("x2")));
		}
		#endregion

		#region   Parse WWW-Authenticate head
		public static Dictionary<string, string> ParseWWWAuthenticateHead(string head)
		{
			Dictionary<string, string> authParams = new Dictionary<string, string>();
			Match matchHeadTemplate = headTemplate.Match(head);
			if (matchHeadTemplate.Success)
			{
				authParams.Add("scheme", matchHeadTemplate.Groups["scheme"].Value.Trim().ToLower());
				foreach (string paramLine in Regex.Matches(matchHeadTemplate.Groups["parameters"].Value, "(?:\"[^\"]*\"|[^,\r\n])+").Cast<Match>().Select(x => x.Value))
				{
					int separatorIndex = paramLine.IndexOf("=");
					if (separatorIndex > 0)
					{
						string key = paramLine.Substring(0, separatorIndex).Trim();
						string value = paramLine.Substring(separatorIndex + 1).Trim();
						if (value.StartsWith("\""))
						{
							value = value.Substring(1);
						}
						if (value.EndsWith("\""))
						{
							value = value.Substring(0, value.Length - 1);
						}

                        // Invalid header: control characters in a value or an empty nonce
                        if (value.Any(char.IsControl) ||
                            (key == "nonce" && value == string.Empty))
                        {
                            return new Dictionary<string, string>();
                        }

						authParams.Add(key, value);
					}
				}
			}
			return authParams;
		}
		#endregion
	}
}
