/*
 * Manages RFID keys on a camera through the rfid_cgi script: listing, adding, deleting by key,
 * apartment or apartment range, and binding or unbinding a key to an apartment. Each method checks
 * its apartment argument before the try, so a range error reaches the caller as an unwrapped
 * ArgumentOutOfRangeException. It then builds a host-relative URL, sends it synchronously with the
 * inherited conString and networkTimeouts, and checks the reply with ThrowExceptionIfErrorRespose.
 * Other failures are wrapped in CameraParamsReceptionException for listing and
 * CameraParamsSetException for changes. The methods share no state of their own.
 */
namespace Peldatro.BSeries.API
{
    using Peldatro.Camera;
    using Peldatro.Camera.Settings;
    using Peldatro.WebSourceView;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using VideoSource;

    internal class RfidCgiRequest : BSeriesCgiRequest, IRfidRequest
    {
        /// <summary>
        /// Inclusive apartment number bounds; each method applies them differently, as noted on it.
        /// </summary>
        private const int apartmentNumberMin = 1;
        private const int apartmentNumberMax = 9999;

        public RfidCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts)
        {
        }

        public List<RfidKeySettings> ListRfidKeys(int indexFrom = -1, int indexTo = -1, int apartmentNumber = -1)
        {
            // Only the upper bound is checked here: values from 0 up are sent, and a negative
            // value leaves the filter out.
            if (apartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("apartmentNumber");
            bool hasIndexFrom = indexFrom >= 0;
            bool hasIndexTo = indexTo >= 0;
            bool hasApartmentNumber = apartmentNumber >= 0;
            List<RfidKeySettings> results = null;
            // ThreadAbortException is kept out of the wrapping by the empty handler after this
            // block, and the runtime raises it again when that handler ends; every method below
            // uses the same pattern.
            try
            {
                // Example: indexFrom 0, indexTo 9 and apartmentNumber -1 give
                // "/cgi-bin/rfid_cgi?action=list&IndexFrom=0&IndexTo=9".
                string url = "/cgi-bin/rfid_cgi?action=list";
                if (hasIndexFrom)
                    url += $"&IndexFrom={indexFrom}";
                if (hasIndexTo)
                    url += $"&IndexTo={indexTo}";
                if (hasApartmentNumber)
                    url += $"&Apartment={apartmentNumber}";
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
                // Parsing runs inside the try, so a malformed apartment number in the reply is
                // wrapped like a transport error.
                results = ParseListResponse(respBodyLines: response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "ListRfidKeys", exc);
            }
            return results;
        }

        public void AddRfidKey(RfidKeySettings set)
        {
            // A default apartment number skips the range check and is left out of the URL; any
            // other value must lie between 1 and 9999.
            if (set.ApartmentNumber != default)
                if (set.ApartmentNumber > apartmentNumberMax || set.ApartmentNumber < apartmentNumberMin)
                    throw new ArgumentOutOfRangeException("ApartmentNumber");

            // Computed after validation, so it is true only for an in-range number. Example:
            // KeyUID "A1B2" with apartment 12 gives
            // "/cgi-bin/rfid_cgi?action=add&Key=A1B2&Apartment=12".
            bool hasApartmentNumber = set.ApartmentNumber >= apartmentNumberMin;
            try
            {
                string url = "/cgi-bin/rfid_cgi?action=add&Key=" + set.KeyUID;
                if (hasApartmentNumber)
                    url += $"&Apartment={set.ApartmentNumber}";
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "AddRfidKey", exc);
            }
        }

        public void DeleteRfidKey(string key)
        {
            try
            {
                string url = "/cgi-bin/rfid_cgi?action=delete&Key=" + key;
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "DeleteRfidKey", exc);
            }
        }

        public void DeleteRfidKeysForApartment(int apartmentNumber)
        {
            // Only the upper bound is enforced, so 0 or a negative number is sent unchanged.
            if (apartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("apartmentNumber");
            try
            {
                string url = $"/cgi-bin/rfid_cgi?action=delete&Apartment={apartmentNumber}";
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "DeleteRfidKeysForApartment", exc);
            }
        }

        /// <summary>
        /// These -1 defaults apply only to direct calls on this class. Calls through IRfidRequest
        /// get that interface's defaults of 1 and 9999, because C# takes optional values from the
        /// compile-time type.
        /// </summary>
        public void DeleteRfidKeysForApartmentRange(int firstApartmentNumber = -1, int lastApartmentNumber = -1)
        {
            if (firstApartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("firstApartmentNumber");
            if (lastApartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("lastApartmentNumber");
            // A negative bound is left out of the clear request, while 0 is sent. Example: first
            // 10 and last -1 give "/cgi-bin/rfid_cgi?action=clear&FirstApartmentNumber=10".
            bool hasFirstApartmentNumber = firstApartmentNumber >= 0;
            bool hasLastApartmentNumber = lastApartmentNumber >= 0;
            try
            {
                string url = "/cgi-bin/rfid_cgi?action=clear";
                if (hasFirstApartmentNumber)
                    url += $"&FirstApartmentNumber={firstApartmentNumber}";
                if (hasLastApartmentNumber)
                    url += $"&LastApartmentNumber={lastApartmentNumber}";
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "DeleteRfidKeysForApartmentRange", exc);
            }
        }

        public void BindRfidKeyToApartment(string key, int apartmentNumber)
        {
            // Because && binds tighter than ||, this rejects numbers above 9999 and exactly 0,
            // while negative numbers pass and are sent. Example: 0 throws, -5 becomes
            // Apartment=-5, and 9999 is accepted.
            if (apartmentNumber > apartmentNumberMax || apartmentNumber < apartmentNumberMin && apartmentNumber >= 0)
                throw new ArgumentOutOfRangeException("apartmentNumber");
            try
            {
                string url = $"/cgi-bin/rfid_cgi?action=update&Key={key}&Apartment={apartmentNumber}";
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "BindRfidKeyToApartment", exc);
            }
        }

        public void UnbindRfidKeyFromApartment(string key)
        {
            try
            {
                // Uses the same update action as binding, but with no Apartment parameter.
                string url = $"/cgi-bin/rfid_cgi?action=update&Key=" + key;
                var response = HttpSource.GetCameraResponse(url: url,
                           conString: conString,
                           timeoutNet: networkTimeouts);
                this.ThrowExceptionIfErrorRespose(conString, url, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "UnbindRfidKeyFromApartment", exc);
            }
        }

        /// <summary>
        /// The inherited generic ParseListResponse handles the indexed entries under the "keyvalue"
        /// prefix; this lambda builds one key for a given index.
        /// </summary>
        private List<RfidKeySettings> ParseListResponse(Hashtable respBodyLines)
        {
            return ParseListResponse<RfidKeySettings>(respBodyLines, "keyvalue", index =>
            {
                var result = new RfidKeySettings();
                // For index 3 the lines read are keyvalue3 and keyapartment3; a missing line
                // leaves that property at its default.
                string requestStr = $"keyvalue{index}";
                if (respBodyLines.Contains(requestStr))
                    result.KeyUID = respBodyLines[requestStr].ToString();
                requestStr = $"keyapartment{index}";
                // Convert.ToInt32 throws on non-numeric text, and ListRfidKeys then wraps that in
                // CameraParamsReceptionException.
                if (respBodyLines.Contains(requestStr))
                    result.ApartmentNumber = Convert.ToInt32(respBodyLines[requestStr]);
                return result;
            });
        }
    }
}
