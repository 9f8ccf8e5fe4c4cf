/*
 * Asks an RK device for the parameters used to encrypt the password for secondary authentication.
 * It sends an empty POST to the TransKey endpoint, then copies the fields of the reply's data
 * object into a CryptographyParams. Every failure, cancellation included, is rethrown as
 * CameraParamsReceptionException.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    internal class TransKeyRKRequest : BaseRKRequest
    {
        public TransKeyRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(authorizationContext, conString, networkTimeouts)
        { }

        /// <summary>
        /// Получить параметры шифрования пароля для повторной авторизации (соль, число итераций, номер последовательности)
        /// </summary>
        public async Task<CryptographyParams> GetCryptographyParamsAsync(CancellationToken token = default)
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/Login/TransKey/Get";
                var response = await SendRequestAsync(requestStr, HttpMethod.Post, null, token).ConfigureAwait(false);
                var result = new CryptographyParams();
                var dataJson = JObject.Parse(response.BodyLinesStr)["data"];

                // A reply without data gives null here, which fails and is wrapped below.
                foreach (JProperty prop in dataJson)
                {
                    // Names match regardless of case and other fields are ignored. A field whose
                    // value TryGetValue rejects leaves the default.
                    switch (prop.Name.ToLower())
                    {
                        case "base_salt":
                            if (prop.TryGetValue(out string salt))
                                result.BaseSalt = salt;
                            break;
                        case "iter":
                            if (prop.TryGetValue(out int iter))
                                result.Iter = iter;
                            break;
                        case "seq":
                            if (prop.TryGetValue(out int seq))
                                result.Seg = seq;
                            break;
                    }
                }
                // Absent fields keep the values a new CryptographyParams has.
                return result;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, nameof(GetCryptographyParamsAsync), exc);
            }
        }
    }
}
