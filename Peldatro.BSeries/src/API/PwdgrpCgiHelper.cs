/*
 * Reads and changes the device user accounts through pwdgrp_cgi. GetUserOptions parses the account
 * list and, as a side effect, records in two fields which line layout and which name and password
 * encoding the device uses. The request builders read those fields, so accounts must be fetched
 * before any add, update or remove request is built, and SetUserOptions does this first.
 * SetUserOptions compares the requested list with the device list position by position, sends
 * update requests and then add and remove pairs, and keeps the connection string's credentials in
 * step. When the device answers 400, it retries the whole batch once without Base64.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    internal class PwdgrpCgiHelper : BaseLegacyAuthCgiHelper
    {
        internal enum DataFormat
        {
            Unknown = 0,
            UsernamePasswordLevel,
            UsernameCapabilities,
        }

        internal enum UserPassEncoding
        {
            Unknown = 0,
            None,
            Base64,
        }

        /// <summary>
        /// Detected from the header line of a get response. It stays Unknown until a response
        /// carries one; after that, a response without a header keeps the last detected value for
        /// this instance.
        /// </summary>
        private DataFormat _dataFormat = DataFormat.Unknown;
        /// <summary>
        /// Set by the parsers and lowered to None after a 400 response. CreateAddRequest,
        /// CreateUpdateRequest and CreateRemoveRequest encode names and passwords only while it is
        /// Base64.
        /// </summary>
        private UserPassEncoding _userPassEncoding = UserPassEncoding.Unknown;

        public PwdgrpCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, FirmwareVersion firmwareVersion) : base(conString, networkTimeouts, firmwareVersion) {}
        
        public PwdgrpCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts, bool legacyAuth) : base(conString, networkTimeouts, legacyAuth) {}

        public List<UserOptions> GetUserOptions()
        {
            List<UserOptions> resultList = null;
            string request = "";
            try
            {
                request = "/cgi-bin/pwdgrp_cgi?action=get";
                request = AppendLegacyAuthIfNeeded(request);

                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);

                resultList = ParseGetResponse(response.BodyLines);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "GetUserOptions", HandleCommonException(ex, request));
            }

            // Sorting by username gives the order SetUserOptions relies on when it pairs device
            // and requested accounts by position.
            return resultList.OrderBy(o => o.Username).ToList();
        }

        /// <summary>
        /// The requested list is sorted by username, then compared with the device list position by
        /// position. A user whose name changed is handled as an add followed by a remove.
        /// </summary>
        public void SetUserOptions(List<UserOptions> options)
        {
            try
            {
                // Uses the same ordering as GetUserOptions, so equal names line up at the same
                // position in both lists.
                options = options.OrderBy(o => o.Username).ToList();
                string requestBegin = "/cgi-bin/pwdgrp_cgi?";

                // Also refreshes the detected data format and encoding that the request builders
                // below depend on.
                List<UserOptions> old = GetUserOptions();

                // For example, device alice/old and bob/x against requested alice/new and bob/x
                // selects only alice for an update.
                List<UserOptions> usersToUpdate = GetUsersToUpdate(old, options);
                
                // For example, device alice and bob against requested alice and carol yields carol
                // to add and bob to remove, paired at the same index.
                List<UserOptions> usersToAdd = GetUsersToAddRemove(old, options, out List<UserOptions> usersToRemove);

                if (usersToAdd.Count != usersToRemove.Count) throw new ArgumentException("options");

                int attempts = 2; // число попыток для устройств, которые не поддерживают набор кодировок Base64
                do
                {
                    try
                    {
                        foreach (var userToUpdate in usersToUpdate)
                        {
                            string request = CreateUpdateRequest(userToUpdate, requestBegin);
                            request = AppendLegacyAuthIfNeeded(request);

                            CameraResponse response = HttpSource.GetCameraResponse(
                                request,
                                conString,
                                networkTimeouts);
                            ThrowExceptionIfErrorAddRemoveUpdateRespose(conString, request, response.BodyLinesStr, response.ResponseCode);

                            // Requests are sent with conString, so after the connected account's
                            // password changes, the following requests must carry the new one.
                            if (conString.login == userToUpdate.Username) conString.password = userToUpdate.Password;
                        }

                        // Each pair adds the new account before removing the old one, so the
                        // replacement exists before its predecessor goes. The remove is still sent
                        // with the old login, which switches to the new account only after the
                        // remove succeeds.
                        for (int i = 0; i < usersToAdd.Count; i++)
                        {
                            // add
                            string request = CreateAddRequest(usersToAdd[i], requestBegin);
                            request = AppendLegacyAuthIfNeeded(request);

                            CameraResponse response = HttpSource.GetCameraResponse(
                                request,
                                conString,
                                networkTimeouts);
                            ThrowExceptionIfErrorAddRemoveUpdateRespose(conString, request, response.BodyLinesStr, response.ResponseCode);

                            // remove
                            request = CreateRemoveRequest(usersToRemove[i], requestBegin);
                            request = AppendLegacyAuthIfNeeded(request);

                            response = HttpSource.GetCameraResponse(
                                request,
                                conString,
                                networkTimeouts);
                            ThrowExceptionIfErrorAddRemoveUpdateRespose(conString, request, response.BodyLinesStr, response.ResponseCode);

                            // When the removed account was the one in use, the connection switches
                            // to the added account at the same index, together with its password.
                            if (conString.login == usersToRemove[i].Username)
                            {
                                conString.login = usersToAdd[i].Username;
                                conString.password = usersToAdd[i].Password;
                            }
                        }

                        // Reaching this line means the whole batch succeeded; zero ends the retry
                        // loop.
                        attempts = 0;
                    }
                    catch (Exception ex)
                    {
                        // Only a batch sent with Base64 names can be retried. The encoding drops
                        // to None and continue rechecks the loop condition, so with two attempts
                        // the batch runs once more from the start, including updates already sent.
                        // A second failure finds the encoding at None and is rethrown.
                        if (_userPassEncoding == UserPassEncoding.Base64)
                        {
                            // Matches a WebException whose HTTP response has status 400
                            // BadRequest. Other failures, including ones without a response, do
                            // not match.
                            if (ex.CheckInnerException(item => ((System.Net.HttpWebResponse)(item as System.Net.WebException)?.Response)?.StatusCode == System.Net.HttpStatusCode.BadRequest))
                            {
                                _userPassEncoding = UserPassEncoding.None;
                                --attempts;
                                continue;
                            }
                        }

                        // Rethrown to the outer catch, which wraps it in CameraParamsSetException.
                        throw;
                    }
                } while (attempts > 0);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "UserOptions", ex);
            }
        }

        private void ThrowExceptionIfErrorAddRemoveUpdateRespose(ConString conString, string request, string response, System.Net.HttpStatusCode statusCode)
        {
            ThrowExceptionIfErrorRespose(conString, request, response, statusCode);
            // Beyond the common checks, a change request also needs the text ok somewhere in the
            // lowercased body, so an empty body fails.
            if (!response.ToLower().Contains("ok")) throw new CameraErrorResponseException(conString, request, response.Replace('\r', ' ').Replace('\n', ' '), statusCode);
        }

        /// <summary>
        /// The header line names the layout and is removed so it is not parsed as an account.
        /// </summary>
        private List<UserOptions> ParseGetResponse(Hashtable bodyLines)
        {
            string dataFormatStr = "Username:password:level";
            if (bodyLines.ContainsKey(dataFormatStr))
            {
                _dataFormat = DataFormat.UsernamePasswordLevel;
                bodyLines.Remove(dataFormatStr);
            }

            dataFormatStr = "username:capabilities";
            // If both header lines are present, this later check wins and the capabilities layout
            // is used.
            if (bodyLines.ContainsKey(dataFormatStr))
            {
                _dataFormat = DataFormat.UsernameCapabilities;
                bodyLines.Remove(dataFormatStr);
            }

            switch (_dataFormat)
            {
                case DataFormat.UsernamePasswordLevel:
                    return ParseUsernamePasswordLevel(bodyLines);

                case DataFormat.UsernameCapabilities:
                    return ParseUsernameCapabilities(bodyLines);

                // Reached only when this instance has never seen either header; a response without
                // a header reuses the format found earlier.
                default:
                    throw new EnumValueIsUnexpectedException<DataFormat>(_dataFormat);
            }
        }

        private List<UserOptions> ParseUsernamePasswordLevel(Hashtable bodyLines)
        {
            List<UserOptions> options = new List<UserOptions>();

            foreach (var userLineKey in bodyLines.Keys)
            {
                var item = new UserOptions();

                // There are two line shapes. A line stored with no value holds name:password:level
                // in plain text, so admin:secret:2 gives admin, secret and level 2. A line with a
                // value holds the three fields in that value, with name and password in Base64.
                if (bodyLines[userLineKey] == null)
                {
                    var lineBits = ((string)userLineKey).Split(':');

                    item.Username = lineBits[0];
                    item.Password = lineBits[1];
                    item.Level = Convert.ToInt32(lineBits[2]);
                }
                else
                {
                    // Splitting on ':' works here because ':' is not in the Base64 alphabet.
                    // Seeing this shape marks the device as using Base64.
                    var lineBits = bodyLines[userLineKey].ToString().Split(':');

                    item.Username = Encoding.Default.GetString(Convert.FromBase64String(lineBits[0]));
                    item.Password = Encoding.Default.GetString(Convert.FromBase64String(lineBits[1]));
                    item.Level = Convert.ToInt32(lineBits[2]);

                    _userPassEncoding = UserPassEncoding.Base64;
                }

                options.Add(item);
            }

            return options;
        }

        private List<UserOptions> ParseUsernameCapabilities(Hashtable bodyLines)
        {
            List<UserOptions> options = new List<UserOptions>();

            foreach (var userLineKey in bodyLines.Keys)
            {
                var item = new UserOptions();

                if (bodyLines[userLineKey] == null)
                {
                    var lineBits = ((string)userLineKey).Split(':');

                    // Lines that do not split into exactly a name and a capability list are
                    // skipped.
                    if (lineBits.Length != 2) continue;
                    //First element is username, second contains capabilities

                    int countZero = lineBits[1].Split(',').Select(c => Convert.ToInt32(c)).Count(p => p == 0);

                    item.Username = lineBits[0];
                    // This layout returns no passwords, so the password is empty. Any non-empty
                    // requested password at the same position then counts as a change.
                    item.Password = "";
                    // Any zero in the comma-separated list makes the account an administrator:
                    // 1,1,0 gives level 2 and 1,1,1 gives level 1. A non-numeric entry makes
                    // Convert.ToInt32 throw.
                    item.Level = countZero == 0 ?
                        1 : // Operator
                        2;  // Administrator
                }
                options.Add(item);
            }

            // For this layout Base64 is assumed unless an earlier response or a retry already set
            // the encoding. A 400 answer in SetUserOptions then falls back to plain values.
            if (_userPassEncoding == UserPassEncoding.Unknown) _userPassEncoding = UserPassEncoding.Base64;

            return options;
        }

        private string CreateAddRequest(UserOptions opts, string requestBegin)
        {
            string request = requestBegin + "action=add";
            string username = opts.Username;
            string password = opts.Password;

            if (_userPassEncoding == UserPassEncoding.Base64)
            {
                // Base64 output can contain +, / and =, so the escaping below is still needed
                // after encoding.
                username = Convert.ToBase64String(Encoding.Default.GetBytes(username));
                password = Convert.ToBase64String(Encoding.Default.GetBytes(password));
            }

            request += "&username=" + Uri.EscapeDataString(username);
            request += "&password=" + Uri.EscapeDataString(password);

            // The level is sent only for the username, password and level layout, the one whose
            // get response carries it.
            if (_dataFormat == DataFormat.UsernamePasswordLevel)
                request += string.Format("&level={0}", opts.Level);

            return request;
        }

        /// <summary>
        /// Sends only the name and password; a changed level is not part of this request.
        /// </summary>
        private string CreateUpdateRequest(UserOptions opts, string requestBegin)
        {
            string request = requestBegin + "action=update";
            string username = opts.Username;
            string password = opts.Password;

            if (_userPassEncoding == UserPassEncoding.Base64)
            {
                username = Convert.ToBase64String(Encoding.Default.GetBytes(username));
                password = Convert.ToBase64String(Encoding.Default.GetBytes(password));
            }

            request += "&username=" + Uri.EscapeDataString(username);
            request += "&password=" + Uri.EscapeDataString(password);

            return request;
        }

        private string CreateRemoveRequest(UserOptions opts, string requestBegin)
        {
            string request = requestBegin + "action=remove";
            string username = opts.Username;

            if (_userPassEncoding == UserPassEncoding.Base64)
            {
                username = Convert.ToBase64String(Encoding.Default.GetBytes(username));
            }

            request += "&username=" + Uri.EscapeDataString(username);

            return request;
        }

        /// <summary>
        /// Picks requested entries that keep the device name at the same position but carry a
        /// different password. Positions past the end of the shorter list are not compared.
        /// </summary>
        List<UserOptions> GetUsersToUpdate(List<UserOptions> deviceOpts, List<UserOptions> requestedOpts)
        {
            List<UserOptions> result = new List<UserOptions>();

            for (int i = 0; i < Math.Min(deviceOpts.Count, requestedOpts.Count); i++)
            {
                if (deviceOpts[i].Password != requestedOpts[i].Password && deviceOpts[i].Username == requestedOpts[i].Username)
                    result.Add(requestedOpts[i]);
            }

            return result;
        }

        /// <summary>
        /// Pairs every position where the names differ. The requested entry goes to the add result
        /// and the device entry at the same index goes to usersToRemove, so both lists have the
        /// same length.
        /// </summary>
        List<UserOptions> GetUsersToAddRemove(List<UserOptions> deviceOpts, List<UserOptions> requestedOpts, out List<UserOptions> usersToRemove)
        {
            List<UserOptions> result = new List<UserOptions>();

            usersToRemove = new List<UserOptions>();
            for (int i = 0; i < Math.Min(deviceOpts.Count, requestedOpts.Count); i++)
            {
                if (deviceOpts[i].Username != requestedOpts[i].Username)
                {
                    result.Add(requestedOpts[i]);
                    usersToRemove.Add(deviceOpts[i]);
                }
            }

            return result;
        }
    }
}
