/*
 * Reads the user list of an RK device. It sends an empty POST to the UserList endpoint, then turns
 * each element of data.user_list into a UserOptions with username, password and level taken from
 * its fields. Cancellation returns null, while any other failure is rethrown as
 * CameraParamsReceptionException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.RKSeries.Requests
{
    internal class UserRKRequest : BaseRKRequest
    {
        public UserRKRequest(HttpAuthorizationContext authorizationContext, ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(authorizationContext, conString, networkTimeouts)
        { }

        /// <summary>
        /// Получить список пользователей устройства
        /// </summary>
        public async Task<List<UserOptions>> GetUserConfigAsync(CancellationToken token = default)
        {
            try
            {
                string requestStr = "http://" + conString.HttpHost + "/API/UserConfig/UserList/Get";
                // The request has no body; the device is addressed only through the connection
                // string host.
                var response = await SendRequestAsync(requestStr, HttpMethod.Post, null, token).ConfigureAwait(false);
                var result = new List<UserOptions>();
                // A reply with no data object or no user_list yields an empty list, not null.
                var usersJson = JObject.Parse(response.BodyLinesStr)["data"]?.Value<JToken>("user_list");

                if (usersJson != null)
                {
                    foreach (var userJson in usersJson)
                    {
                        var user = new UserOptions();
                        // Names match regardless of case and unknown fields are ignored. A value
                        // that TryGetValue rejects leaves that property unset.
                        foreach (JProperty prop in userJson)
                        {
                            switch (prop.Name.ToLower())
                            {
                                case "username":
                                    if (prop.TryGetValue(out string name))
                                        user.Username = name;
                                    break;
                                case "password":
                                    if (prop.TryGetValue(out string password))
                                        user.Password = password;
                                    break;
                                case "level":
                                    if (prop.TryGetValue(out int level))
                                        user.Level = level;
                                    break;
                            }
                        }
                        // Added even when none of its fields matched, so the result keeps one
                        // entry per list element.
                        result.Add(user);
                    }
                }
                return result;
            }
            catch (OperationCanceledException) { return null; }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, nameof(GetUserConfigAsync), exc);
            }
        }
    }
}
