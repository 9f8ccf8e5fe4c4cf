/*
 * Manages RFID keys stored on the device through the mifare_cgi endpoint, implementing
 * IRfidRequest with blocking calls. Each method checks its arguments against the apartment range
 * 1..9999 and the sector range 1..15. It then builds a relative /cgi-bin/mifare_cgi path with an
 * action of list, add, delete or update, sends it with HttpSource.GetCameraResponse and checks the
 * reply with ThrowExceptionIfErrorRespose. Other failures are wrapped in CameraParamsSetException
 * or CameraParamsReceptionException. A ThreadAbortException is caught without rethrow, as is a
 * TaskCanceledException in the list call. Key types travel as the numbers 0 to 3, mapped one way
 * in AddRfidKey and back in GetRfidKeyType.
 */
namespace Peldatro.BSeries.API
{
    using Peldatro.Camera;
    using Peldatro.Camera.Settings;
    using Peldatro.WebSourceView;
    using System.Collections.Generic;
    using System.Collections;
    using System.Threading.Tasks;
    using System.Threading;
    using VideoSource;
    using System;
    using log4net;

    internal class MifareCgiRequest :
        BSeriesCgiRequest,
        IRfidRequest
    {
        #region fields
        /// <summary>
        /// Lower and upper bounds for apartment numbers in requests. A value of 0 is used to mean
        /// no apartment: AddRfidKey skips the range check for it, and UnbindRfidKeyFromApartment
        /// sends it.
        /// </summary>
        private const int apartmentNumberMin = 1;

        private const int apartmentNumberMax = 9999;

        /// <summary>
        /// Bounds for the key's sector; in AddRfidKey a Sector of 0 means none and skips this
        /// check.
        /// </summary>
        private const int sectorNumberMin = 1;

        private const int sectorNumberMax = 15;

        private readonly ILog log = LogManager.GetLogger(typeof(MifareCgiRequest));
        /// <summary>
        /// MAC address passed in by the constructor; it is read only to name the device in the
        /// warning logged when a list field cannot be parsed.
        /// </summary>
        private string deviceMac;
        #endregion
        #region constructors
        public MifareCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts, string mac)
      : base(conString, networkTimeouts)
        {
            this.deviceMac = mac;
        }
        #endregion
        #region interface IRfidRequest
        /// <summary>
        /// Lists keys, optionally filtered. A negative indexFrom, indexTo or apartmentNumber (the
        /// default is -1) leaves that parameter out, so with all defaults the path is just
        /// ?action=list. An apartmentNumber above 9999 throws before any request, while 0 is sent
        /// as Apartment=0.
        /// </summary>
        public List<RfidKeySettings> ListRfidKeys(
            int indexFrom = -1, int indexTo = -1, int apartmentNumber = -1)
        {
            if (apartmentNumber > apartmentNumberMax)
            {
                throw new ArgumentOutOfRangeException(nameof(apartmentNumber));
            }
            bool isIndexFromSet = indexFrom >= 0;
            bool isIndexToSet = indexTo >= 0;
            bool isApartmentNumberSet = apartmentNumber >= 0;
            List<RfidKeySettings> result = null;
            try
            {
                string requestStr = "/cgi-bin/mifare_cgi?action=list";
                if (isIndexFromSet)
                {
                    requestStr = $"{requestStr}&IndexFrom={indexFrom}";
                }

                if (isIndexToSet)
                {
                    requestStr = $"{requestStr}&IndexTo={indexTo}";
                }

                if (isApartmentNumberSet)
                {
                    requestStr = $"{requestStr}&Apartment={apartmentNumber}";
                }

                var resp = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, noBodyLines: true);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
                // Turns the indexed reply keys into RfidKeySettings through the private
                // ParseListResponse below.
                result = ParseListResponse(resp.BodyLines);
            }
            catch (TaskCanceledException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, nameof(ListRfidKeys), exc);
            }

            // result stays null when the call is cancelled or the thread aborts, because those
            // catches leave it unassigned; callers must be ready for a null list.
            return result;
        }
        /// <summary>
        /// Adds one key. All validation runs before the try, so bad arguments throw their own
        /// exception types rather than CameraParamsSetException.
        /// </summary>
        public void AddRfidKey(RfidKeySettings set)
        {
            RfidKeyType keyType = set.KeyType;
            // Maps the key type to the device's number, the inverse of GetRfidKeyType. An enum
            // value outside the four listed cases throws EnumValueIsUnexpectedException.
            int getValueForRfidKeyType()
            {
                switch (keyType)
                {
                    case RfidKeyType.EmMarin:
                        return 0;
                    case RfidKeyType.HiTag1:
                        return 1;
                    case RfidKeyType.HiTag2:
                        return 2;
                    case RfidKeyType.MifareClassic:
                        return 3;
                    default:
                        throw new EnumValueIsUnexpectedException<RfidKeyType>(set.KeyType);
                }
            }
            // An empty UID is rejected, since Key is the one parameter every add request carries.
            if (set.KeyUID == string.Empty)
            {
                throw new ArgumentInvalidException(nameof(RfidKeySettings.KeyUID));
            }
            // A non-empty KeyCode turns on protected mode, which needs a positive CipherIndex.
            // When KeyCode is empty, CipherIndex is neither checked nor sent.
            if (set.KeyCode != string.Empty)
            {
                if (set.CipherIndex <= 0)
                {
                    throw new ArgumentInvalidException(nameof(RfidKeySettings.CipherIndex));
                }
            }
            // ApartmentNumber 0 means unbound: it skips this check and is left out of the query
            // below. Any other value outside 1..9999, negatives included, throws here.
            if (set.ApartmentNumber != 0)
            {
                if (set.ApartmentNumber > apartmentNumberMax || set.ApartmentNumber < apartmentNumberMin)
                {
                    throw new ArgumentOutOfRangeExceptionWithRange(nameof(RfidKeySettings.ApartmentNumber), set.ApartmentNumber, apartmentNumberMin, apartmentNumberMax);
                }
            }
            // Sector 0 means no sector and skips the check; any other value outside 1..15,
            // negatives included, throws.
            if (set.Sector != 0)
            {
                if (set.Sector > sectorNumberMax || set.Sector < sectorNumberMin)
                {
                    throw new ArgumentOutOfRangeExceptionWithRange(nameof(RfidKeySettings.Sector), set.Sector, sectorNumberMin, sectorNumberMax);
                }
            }
            // Called only for its possible throw, so an unsupported KeyType fails before any
            // request is built; the number is computed again when the Type parameter is appended.
            getValueForRfidKeyType();

            try
            {
                // Example: UID 0A1B2C, apartment 12, type EmMarin, sector 0 and no code give the
                // path /cgi-bin/mifare_cgi?action=add&Key=0A1B2C&Apartment=12&Type=0.
                string requestStr = "/cgi-bin/mifare_cgi?action=add";
                requestStr = $"{requestStr}&Key={set.KeyUID}";
                if (set.ApartmentNumber >= apartmentNumberMin)
                {
                    requestStr = $"{requestStr.ToString()}&Apartment={set.ApartmentNumber}";
                }

                requestStr = $"{requestStr}&Type={getValueForRfidKeyType()}";
                if (set.Sector > 0)
                {
                    requestStr = $"{requestStr}&Sector={set.Sector}";
                }

                // With a code set, Code, CipherIndex and ProtectedMode=on are appended together,
                // as in &Code=X&CipherIndex=2&ProtectedMode=on.
                if (set.KeyCode != string.Empty)
                {
                    requestStr = $"{requestStr}&Code={set.KeyCode}";
                    requestStr = $"{requestStr}&CipherIndex={set.CipherIndex}";
                    requestStr = $"{requestStr}&ProtectedMode=on";
                }
                var resp = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, noBodyLines: true);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                // Any other failure, including an error reply raised by
                // ThrowExceptionIfErrorRespose, is wrapped here. A ThreadAbortException is caught
                // by the earlier clause, so it is not wrapped.
                throw new CameraParamsSetException(
                    conString,
                    nameof(AddRfidKey),
                    exc);
            }
        }
        /// <summary>
        /// Deletes one key by UID. Only the empty string is rejected up front, and the key is
        /// appended to the query as given.
        /// </summary>
        public void DeleteRfidKey(string key)
        {
            if (key == string.Empty)
            {
                throw new ArgumentInvalidException(nameof(key));
            }

            try
            {
                string requestStr = "/cgi-bin/mifare_cgi?action=delete";
                requestStr = requestStr + "&Key=" + key;
                var resp = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, noBodyLines: true);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(DeleteRfidKey),
                    exc);
            }
        }
        /// <summary>
        /// Deletes all keys bound to one apartment with ?action=delete&amp;Apartment=N. Only the
        /// upper bound 9999 is checked here.
        /// </summary>
        public void DeleteRfidKeysForApartment(int apartmentNumber)
        {
            if (apartmentNumber > apartmentNumberMax)
            {
                throw new ArgumentOutOfRangeException(nameof(apartmentNumber));
            }

            try
            {
                string requestStr = $"/cgi-bin/mifare_cgi?action=delete&Apartment={apartmentNumber}";
                var resp = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, noBodyLines: true);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(DeleteRfidKeysForApartment),
                    exc);
            }
        }
        /// <summary>
        /// Deletes keys for a span of apartments; with no arguments it covers the whole range
        /// 1..9999. Each end is checked against both bounds before the request is built.
        /// </summary>
        public void DeleteRfidKeysForApartmentRange(
            int firstApartmentNumber = apartmentNumberMin,
            int lastApartmentNumber = apartmentNumberMax)
        {
            if (firstApartmentNumber > apartmentNumberMax)
            {
                throw new ArgumentOutOfRangeException(nameof(firstApartmentNumber));
            }
            if (lastApartmentNumber > apartmentNumberMax)
            {
                throw new ArgumentOutOfRangeException(nameof(lastApartmentNumber));
            }
            if (firstApartmentNumber < apartmentNumberMin)
            {
                throw new ArgumentOutOfRangeException(nameof(firstApartmentNumber));
            }
            if (lastApartmentNumber < apartmentNumberMin)
            {
                throw new ArgumentOutOfRangeException(nameof(lastApartmentNumber));
            }
            bool isFirstApartmentNumberSet = firstApartmentNumber >= 0;
            bool isLastApartmentNumberSet = lastApartmentNumber >= 0;

            try
            {
                string requestStr = "/cgi-bin/mifare_cgi?action=delete";
                if (isFirstApartmentNumberSet)
                {
                    // Example: first 10 and last 20 give
                    // ?action=delete&FirstApartmentNumber=10&LastApartmentNumber=20.
                    requestStr = $"{requestStr}&FirstApartmentNumber={firstApartmentNumber}";
                }

                if (isLastApartmentNumberSet)
                {
                    requestStr = $"{requestStr}&LastApartmentNumber={lastApartmentNumber}";
                }

                var resp = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, noBodyLines: true);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(DeleteRfidKeysForApartmentRange),
                    exc);
            }
        }
        /// <summary>
        /// Sets the apartment a key is bound to using action=update. Only values above 9999 make
        /// this check throw, and 0 passes, which lets UnbindRfidKeyFromApartment reuse this method.
        /// </summary>
        public void BindRfidKeyToApartment(string key, int apartmentNumber)
        {
            if ((apartmentNumber > apartmentNumberMax) || (apartmentNumber < apartmentNumberMin && apartmentNumber > 0))
            {
                throw new ArgumentOutOfRangeException(nameof(apartmentNumber));
            }

            try
            {
                string requestStr = $"/cgi-bin/mifare_cgi?action=update&Key={key}&Apartment={apartmentNumber}";
                var resp = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts, noBodyLines: true);
                ThrowExceptionIfErrorRespose(
                    conString,
                    requestStr,
                    resp.BodyLinesStr,
                    resp.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(
                    conString,
                    nameof(BindRfidKeyToApartment),
                    exc);
            }
        }
        /// <summary>
        /// Unbinds by sending Apartment=0 through BindRfidKeyToApartment, so it shares that
        /// method's exception wrapping.
        /// </summary>
        public void UnbindRfidKeyFromApartment(string key) => this.BindRfidKeyToApartment(key, 0);
        #endregion
        #region private methods
        /// <summary>
        /// Builds one RfidKeySettings per index from keys named key, apartment, type, code, sector
        /// and cipherindex, each followed by the index. A missing key leaves that field at its
        /// default.
        /// </summary>
        private List<RfidKeySettings> ParseListResponse(Hashtable respBodyLines)
        {
            return ParseListResponse<RfidKeySettings>(
                respBodyLines, 
                "key",
                index =>
                {
                    // Declared outside the try so the catch can report which field was being read
                    // when a conversion failed.
                    string curKey = string.Empty;
                    try
                    {
                        RfidKeySettings record = new RfidKeySettings();
                        curKey = $"key{index}";
                        if (respBodyLines.Contains(curKey))
                        {
                            record.KeyUID = respBodyLines[curKey].ToString();
                        }

                        curKey = $"apartment{index}";
                        if (respBodyLines.Contains(curKey))
                        {
                            // Convert.ToInt32 throws on a non-numeric value, which lands in the
                            // general catch below.
                            record.ApartmentNumber = Convert.ToInt32(respBodyLines[curKey]);
                        }

                        curKey = $"type{index}";
                        if (respBodyLines.Contains(curKey))
                        {
                            // An unknown type number makes GetRfidKeyType throw, which the general
                            // catch below also handles.
                            record.KeyType = GetRfidKeyType(Convert.ToInt32(respBodyLines[curKey]));
                        }

                        curKey = $"code{index}";
                        if (respBodyLines.Contains(curKey))
                        {
                            record.KeyCode = respBodyLines[curKey].ToString();
                        }

                        curKey = $"sector{index}";
                        if (respBodyLines.Contains(curKey))
                        {
                            record.Sector = Convert.ToInt32(respBodyLines[curKey]);
                        }

                        curKey = $"cipherindex{index}";
                        if (respBodyLines.Contains(curKey))
                        {
                            record.CipherIndex = Convert.ToInt32(respBodyLines[curKey]);
                        }

                        return record;
                    }
                    catch (TaskCanceledException)
                    {
                        // Cancellation and thread abort are rethrown unchanged so they are not
                        // logged as a bad field value.
                        throw;
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure logs the index, device MAC, field name and raw value.
                        // This index then yields null, which is handed back to ParseListResponse
                        // in place of a record.
                        log.WarnFormat(
                            BSeries.LogMessages.Log_InvalidRfidParamValue,
                            index,
                            deviceMac,
                            curKey,
                            respBodyLines[curKey].ToString());
                        return null;
                    }
                }
            );
        }
        /// <summary>
        /// Maps the device's type numbers to RfidKeyType: 0 EmMarin, 1 HiTag1, 2 HiTag2, 3
        /// MifareClassic. Any other number throws EnumValueIsUnexpectedException&lt;int&gt;. Keep
        /// this in step with the mapping inside AddRfidKey.
        /// </summary>
        internal static RfidKeyType GetRfidKeyType(int index)
        {
            switch (index)
            {
                case 0:
                    return RfidKeyType.EmMarin;
                case 1:
                    return RfidKeyType.HiTag1;
                case 2:
                    return RfidKeyType.HiTag2;
                case 3:
                    return RfidKeyType.MifareClassic;
                default:
                    throw new EnumValueIsUnexpectedException<int>(index);
            }
        }
        #endregion
    }
}
