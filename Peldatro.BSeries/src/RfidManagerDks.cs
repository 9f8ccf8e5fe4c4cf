/*
 * Manages RFID access keys and temporary registration codes on a B-series device through CGI
 * request objects. Key operations go through GetRfidRequest, which builds a fresh request on every
 * call and picks the Mifare or plain RFID CGI by the protocol cached at construction.
 * Registration-code operations always use the temporary RFID CGI. Add and delete may first list
 * existing entries, turning a duplicate add or a missing delete into a silent no-op. Cipher and
 * code-length lookups are local tables with no device traffic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Peldatro.BSeries.API;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using VideoSource;

namespace Peldatro.BSeries
    {
    public class RfidManagerDks : BaseSettingsManager, IRfidManager
        {
        private RfidManageProtocol rfidManageProtocol;

        #region Constructors

        /// <summary>
        /// Protocol, supported key types and protected-mode support are read once here, so later
        /// changes in the camera's support functions are not seen by this instance.
        /// </summary>
        public RfidManagerDks(BSeriesBaseCamera camera)
            : base(camera)
            {
            rfidManageProtocol = camera.CamSupportFunctions.RfidManageProtocol;
            SupportedKeyTypes = camera.CamSupportFunctions.SupportedRfidKeyTypes;
            ProtectedModeSupport = camera.CamSupportFunctions.ProtectedModeSupport;
            }

        #endregion

        #region IRfidManager Members

        public List<RfidKeySettings> ListRfidKeys(int indexFrom = -1, int indexTo = -1, int apartmentNumber = -1)
            {
            return GetRfidRequest().ListRfidKeys(indexFrom, indexTo, apartmentNumber);
            }

        public void AddRfidKey(RfidKeySettings key, bool throwIfAlreadyExists = false)
            {
            var rfidRequest = GetRfidRequest();
            // With the default false, the whole key list is fetched first, and an already present
            // key makes the call return without sending anything. With true, the add goes straight
            // to the device and the request decides what a duplicate does.
            if (!throwIfAlreadyExists)
                {
                var allKeys = rfidRequest.ListRfidKeys(-1, -1, -1);

                // Firmware can't recognize key if there are leading zeros. User application has to eliminate them before setting
                var trimmedKey = key.KeyUID.TrimStart('0');

                // Leading zeros are stripped on both sides, so a stored "00A1B2" and a new "A1B2"
                // both become "A1B2" and the add is skipped. When the add does go ahead, the key
                // itself is sent as given.
                if (allKeys.Count(k => k.KeyUID.TrimStart('0') == trimmedKey) > 0)
                    {
                    return;
                    }
                }

            rfidRequest.AddRfidKey(key);
            }

        public void DeleteRfidKey(String key, bool throwIfNoneToDelete = false)
            {
            var rfidRequest = GetRfidRequest();
            if (!throwIfNoneToDelete)
                {
                var allKeys = rfidRequest.ListRfidKeys(-1, -1, -1);

                // Firmware can't recognize key if there are leading zeros. User application has to eliminate them before setting
                var trimmedKey = key.TrimStart('0');

                // Mirrors the add check: when no stored key matches after stripping zeros, nothing
                // is sent and the call returns quietly.
                if (allKeys.Count(k => k.KeyUID.TrimStart('0') == trimmedKey) == 0)
                    {
                    return;
                    }
                }

            rfidRequest.DeleteRfidKey(key);
            }

        public void DeleteRfidKeysForApartment(Int32 apartmentNumber)
            {
            GetRfidRequest().DeleteRfidKeysForApartment(apartmentNumber);
            }

        public void DeleteRfidKeysForApartmentRange(Int32 firstApartmentNumber = -1, Int32 lastApartmentNumber = -1)
            {
            GetRfidRequest().DeleteRfidKeysForApartmentRange(firstApartmentNumber, lastApartmentNumber);
            }

        public void BindRfidKeyToApartment(String key, Int32 apartmentNumber)
            {
            GetRfidRequest().BindRfidKeyToApartment(key, apartmentNumber);
            }

        public void UnbindRfidKeyFromApartment(String key)
            {
            GetRfidRequest().UnbindRfidKeyFromApartment(key);
            }

        public void ImportRfidKeysFromFile(FileInfo fileInfo)
            {
            // The file is posted over HTTP to the import action of rfid_cgi on the connection's
            // HttpHost, bypassing the request objects used by the other key methods.
            var url = $"http://{camera.conString.HttpHost}/cgi-bin/rfid_cgi?action=import";
            ((BSeriesBaseCamera)camera).UploadFile(fileInfo, requestStr: url);
            }

        public List<RfidKeyRegCodePair> ListTempRfidRegistrationCodes()
            {
            var request = new TemprfidCgiRequest(camera.conString, camera.NetworkTimeouts);
            return request.ListTempRfidRegistrationCodes();
            }

        public void AddTempRfidRegistrationCode(String code, bool throwIfAlreadyExists = false)
            {
            var request = new TemprfidCgiRequest(camera.conString, camera.NetworkTimeouts);
            if (!throwIfAlreadyExists)
                {
                var allKeys = request.ListTempRfidRegistrationCodes();

                // Registration codes are compared exactly, with no zero trimming, so "0123" and
                // "123" count as different codes.
                if (allKeys.Count(k => k.RegCode == code) > 0)
                    {
                    return;
                    }
                }

            request.AddTempRfidRegistrationCode(code);
            }

        public void DeleteTempRfidRegistrationCode(String code, bool throwIfNoneToDelete = false)
            {
            var request = new TemprfidCgiRequest(camera.conString, camera.NetworkTimeouts);
            if (!throwIfNoneToDelete)
                {
                var allKeys = request.ListTempRfidRegistrationCodes();

                if (allKeys.Count(k => k.RegCode == code) == 0)
                    {
                    return;
                    }
                }

            request.DeleteTempRfidRegistrationCode(code);
            }

        public void DeleteTempRfidRegistrationCodes()
            {
            var request = new TemprfidCgiRequest(camera.conString, camera.NetworkTimeouts);
            request.DeleteTempRfidRegistrationCodes();
            }

        public IEnumerable<CipherType> GetSupportedCiphers(RfidKeyType type)
            {
            var list = new List<CipherType>();
            // Each key type maps to at most one cipher, and iCode and UniCode share ByUser. Any
            // type not listed, including a new enum value, gets an empty list rather than an
            // error.
            switch (type)
                {
                case RfidKeyType.MifareClassic:
                    list.Add(CipherType.Crypto1KeyA);
                    break;

                case RfidKeyType.Clock:
                    list.Add(CipherType.Clock);
                    break;

                case RfidKeyType.iCode:
                case RfidKeyType.UniCode:
                    list.Add(CipherType.ByUser);
                    break;

                case RfidKeyType.EmMarin:
                    list.Add(CipherType.RfidEM);
                    break;

                default:
                    break;
                }
            return list;
            }

        public IEnumerable<RfidKeyTypeSettings> SupportedKeyTypes { get; }

        public int GetCodeStringLength(RfidKeyType type)
            {
            // EmMarin and any other type not listed fall to the default and return 0.
            switch (type)
                {
                case RfidKeyType.Clock:
                    return 8;

                case RfidKeyType.MifareClassic:
                case RfidKeyType.iCode:
                case RfidKeyType.UniCode:
                    return 14;

                default:
                    return 0;
                }
            }

        public Boolean? ProtectedModeSupport { get; }

        #endregion

        #region Private methods

        private IRfidRequest GetRfidRequest()
            {
            // Only the Mifare CGI needs the camera MAC, formatted with "-" separators. Every other
            // protocol value falls back to the plain RFID CGI.
            if (rfidManageProtocol == RfidManageProtocol.MifareCgi)
                {
                return new MifareCgiRequest(camera.conString, camera.NetworkTimeouts, MACAddress.MacAddressToString(camera.MacAddress, "-"));
                }

            return new RfidCgiRequest(camera.conString, camera.NetworkTimeouts);
            }

        #endregion
        }
    }
