/*
 * Manages the temporary RFID registration codes on the device through temprfid_cgi: listing them,
 * adding or deleting one, and clearing all. Each method sends one GET request, runs the shared
 * error-text check, and wraps any failure in a reception or set exception. The list call also
 * turns numbered code and key entries into pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    internal class TemprfidCgiHelper : BaseCgiHelper
    {
        public TemprfidCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts) { }

        /// <summary>
        /// Returns the pairs in ascending index order, as produced by the base list parser.
        /// </summary>
        public List<RfidKeyRegCodePair> ListTempRfidRegistrationCodes()
        {
            List<RfidKeyRegCodePair> result = null;
            try
            {
                string request = "/cgi-bin/temprfid_cgi?action=list";

                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);

                result = ParseListResponse(response.BodyLines);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                // The exception is wrapped as it is, without HandleCommonException, so a protocol
                // violation is not reported as a forbidden response here.
                throw new CameraParamsReceptionException(conString, "ListTempRfidRegistrationCodes", ex);
            }

            return result;
        }

        public void AddTempRfidRegistrationCode(string code)
        {
            try
            {
                string request = "/cgi-bin/temprfid_cgi?action=add&Code=" + code;

                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "AddTempRfidRegistrationCode", ex);
            }
        }

        public void DeleteTempRfidRegistrationCode(string code)
        {
            try
            {
                // Deletes only the code given; any error text in the reply is turned into an
                // exception by the shared check.
                string request = "/cgi-bin/temprfid_cgi?action=delete&Code=" + code;

                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "DeleteTempRfidRegistrationCode", ex);
            }
        }

        /// <summary>
        /// Removes all temporary codes with a single clear request instead of deleting them one by
        /// one.
        /// </summary>
        public void DeleteTempRfidRegistrationCodes()
        {
            try
            {
                string request = "/cgi-bin/temprfid_cgi?action=clear";

                CameraResponse response = HttpSource.GetCameraResponse(
                    request,
                    conString,
                    networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, request, response.BodyLinesStr, response.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "DeleteTempRfidRegistrationCodes", ex);
            }
        }

        private List<RfidKeyRegCodePair> ParseListResponse(Hashtable respBodyLines)
        {
            // Indexes come only from codeN keys, so a keyN without a matching code is ignored. For
            // code0, key0 and code2 the result is two pairs, and the second has a RegCode but no
            // Key set.
            return ParseListResponse<RfidKeyRegCodePair>(respBodyLines, "code", index =>
            {
                // The builder never returns null, so every index found produces one pair.
                RfidKeyRegCodePair res = new RfidKeyRegCodePair();

                string prefix = string.Format("code{0}", index);
                if (respBodyLines.Contains(prefix)) res.RegCode = respBodyLines[prefix].ToString();

                prefix = string.Format("key{0}", index);
                if (respBodyLines.Contains(prefix)) res.Key = respBodyLines[prefix].ToString();

                return res;
            });
        }
    }
}
