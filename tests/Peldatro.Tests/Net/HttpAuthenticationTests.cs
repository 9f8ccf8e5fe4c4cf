/*
 * Checks HTTP authentication against LocalDevice. A digest response is compared with the RFC 2617
 * example, and the test then follows how a 401 challenge is parsed into AuthenticationCache and
 * answered by a shared FullHttpDeviceRequest. It also covers basic auth with a right and a wrong
 * password, and two parsing cases of ParseWWWAuthenticateHead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Xunit;

namespace Peldatro.Tests.Net
{
    public class HttpAuthenticationTests
    {
        private const string Login = "Mufasa", Password = "Circle Of Life";

        /// <summary>
        /// Gives the hash as lowercase hex, the form that digest values are compared in.
        /// </summary>
        private static string Md5(string text) =>
            string.Concat(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("x2")));

        /// <summary>
        /// Reads name=value pairs from the request's Authorization Digest line, where a value is
        /// either quoted or runs up to a comma or space.
        /// </summary>
        private static Dictionary<string, string> AuthorizationParams(string head)
        {
            Match line = Regex.Match(head, @"^Authorization: Digest (.*)$", RegexOptions.Multiline);
            return Regex.Matches(line.Groups[1].Value, @"(\w+)=(?:""([^""]*)""|([^,\s]*))").Cast<Match>()
                        .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        }

        // A camera demanding digest auth (RFC 2617, qop=auth). As the camera libraries do, the 401 challenge
        // is parsed into the authentication cache; the device request then answers it from the cache.
        [Fact]
        public void DigestChallenge_IsAnsweredAsRfc2617Says()
        {
            const string realm = "testrealm@host.com", nonce = "dcd98b7102dd2f0e8b11d0f600bfb0c093", opaque = "5ccc069c403ebaf9f0171e9517f40e41";
            // The RFC's own example (section 3.5).
            Assert.Equal("6629fae49393a05397450978507c4ef1",
                HttpAuthentication.GetDigestAuthorizationResponse(Login, realm, Password, "GET", "/dir/index.html", nonce, "auth", "00000001", "0a4f113b"));

            Dictionary<string, string> answered = null;
            using (var camera = new LocalDevice(head =>
            {
                var p = AuthorizationParams(head);
                // This is the qop=auth response: MD5 of HA1, nonce, nc, cnonce, "auth" and HA2,
                // where HA1 is MD5(login:realm:password) and HA2 is MD5("GET:" + uri).
                string expected = Md5($"{Md5($"{Login}:{realm}:{Password}")}:{nonce}:{GetOr(p, "nc")}:{GetOr(p, "cnonce")}:auth:{Md5("GET:" + GetOr(p, "uri"))}");
                // A request with no Authorization header yields nulls here, so the first request
                // always gets the challenge.
                if (GetOr(p, "response") != expected || GetOr(p, "opaque") != opaque)
                    return LocalDevice.Http("401 Unauthorized", $"WWW-Authenticate: Digest realm=\"{realm}\", qop=\"auth\", nonce=\"{nonce}\", opaque=\"{opaque}\"\r\n", "");
                answered = p;
                return LocalDevice.Http("200 OK", "", "Motion=1\nInput=0\n");
            }))
            {
                var uri = new Uri($"http://127.0.0.1:{camera.Port}/dir/index.html");
                // The plain WebRequest sends no credentials and fails with a WebException that
                // carries the 401 response and its challenge.
                var challenge = Assert.Throws<WebException>(() => WebRequest.Create(uri).GetResponse().Dispose());
                // The cache is keyed by host and port, so the device request for the same
                // authority finds these parameters.
                AuthenticationCache.Instance.SetAuthParameters(uri.Authority,
                    HttpAuthentication.ParseWWWAuthenticateHead(challenge.Response.Headers["WWW-Authenticate"]));

                var request = FullHttpDeviceRequest.GetShared(uri, new HttpDeviceRequestParams(useAuthenticationCache: true, login: Login, password: Password));
                var result = LocalDevice.RunOnce(request);
                request.ReleaseShared();

                Assert.Equal(RequestCompletionStatus.Success, result.Completed.CompletionStatus);
                // The full-body request reports the whole body as one data item, holding its
                // lines.
                Assert.Equal(new[] { "Motion=1", "Input=0" }, Assert.Single(result.Data));
                Assert.Equal(Login, answered["username"]);
                Assert.Equal("/dir/index.html", answered["uri"]);
                // This is the first use of the nonce, so the nonce count must be 00000001.
                Assert.Equal("00000001", answered["nc"]);
            }
        }

        /// <summary>
        /// Returns null for a missing parameter, so a missing value fails the comparison in the
        /// device instead of throwing there.
        /// </summary>
        private static string GetOr(Dictionary<string, string> p, string key) => p.TryGetValue(key, out string v) ? v : null;

        [Fact]
        public void BasicAuth_SendsLoginAndPasswordInBase64_WrongOnesEndInError()
        {
            // The device accepts only the exact Base64 of "login:password" followed by the
            // header's CRLF, and challenges anything else.
            using (var camera = new LocalDevice(head =>
                head.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(Login + ":" + Password)) + "\r\n")
                    ? LocalDevice.Http("200 OK", "", "Motion=0\n")
                    : LocalDevice.Http("401 Unauthorized", "WWW-Authenticate: Basic realm=\"cam\"\r\n", "")))
            {
                var uri = new Uri($"http://127.0.0.1:{camera.Port}/cgi-bin/alarm");
                var good = LocalDevice.RunOnce(new HttpDeviceRequest(uri, new HttpDeviceRequestParams(useBasicAuth: true, login: Login, password: Password)));
                var bad = LocalDevice.RunOnce(new HttpDeviceRequest(uri, new HttpDeviceRequestParams(useBasicAuth: true, login: Login, password: "wrong")));

                Assert.Equal(RequestCompletionStatus.Success, good.Completed.CompletionStatus);
                Assert.Equal(new object[] { "Motion=0" }, good.Data);
                Assert.Equal(RequestCompletionStatus.Error, bad.Completed.CompletionStatus);
                // A wrong password ends the request as Error, and the error is the WebException
                // holding the 401 response.
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)Assert.IsType<WebException>(bad.Completed.Error).Response).StatusCode);
            }
        }

        // A camera whose digest realm holds a comma.
        [Fact]
        public void Challenge_QuotedRealmWithAComma_IsKeptWhole()
        {
            // The comma inside the quoted realm must not split that value.
            var p = HttpAuthentication.ParseWWWAuthenticateHead("WWW-Authenticate: Digest realm=\"Cam, Hall 2\", qop=\"auth\", nonce=\"abc\"");

            Assert.Equal("Cam, Hall 2", p["realm"]);
            Assert.Equal("auth", p["qop"]);
            Assert.Equal("abc", p["nonce"]);
        }

        [Fact]
        public void Challenge_WithEmptyNonce_GivesNoParameters()
        {
            // The scheme is stored in lowercase under "scheme". A challenge with an empty nonce
            // gives an empty result instead.
            Assert.Equal("digest", HttpAuthentication.ParseWWWAuthenticateHead("WWW-Authenticate: Digest realm=\"cam\", nonce=\"abc\"")["scheme"]);
            Assert.Empty(HttpAuthentication.ParseWWWAuthenticateHead("WWW-Authenticate: Digest realm=\"cam\", nonce=\"\""));
        }
    }
}
