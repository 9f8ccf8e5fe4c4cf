/*
 * Manages RFID key fobs through the camera's rfid_cgi endpoint. It covers registration options
 * (code, master key and their on/off switches) and generating a new registration code. It also
 * lists, adds, deletes, binds and unbinds keys against apartment numbers. Optional integer
 * arguments use negative values, -1 by default, to mean the parameter is omitted. Apartment
 * numbers above 9999 are rejected with ArgumentOutOfRangeException before the try block, so that
 * exception reaches the caller unwrapped. Listing hands index walking to the base class's generic
 * ParseListResponse. Other failures are rewrapped as reception or set exceptions naming the
 * operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Клиент rfid_cgi
    /// </summary>
    class RfidCgiHelper : BaseCgiHelper
    {
        /// <summary>
        /// The lower bound is enforced only by AddRfidKey and BindRfidKeyToApartment, which reject
        /// 0. Every method that takes an apartment checks the upper bound.
        /// </summary>
        private const int apartmentNumberMin = 1;
        private const int apartmentNumberMax = 9999;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="conString"Строка подключения к камере></param>
        /// <param name="networkTimeouts">Аггрегатор сетевых таймаутов</param>
        public RfidCgiHelper(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }

        /// <summary>
        /// Получить дополнительные настройки подключения RFID брелоков
        /// </summary>
        public VideoSource.RfidRegistrationOptions GetRfidRegistrationOptions()
        {
            VideoSource.RfidRegistrationOptions res = null;
            try
            {
                var requestStr = "/cgi-bin/rfid_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                // The parser always returns a new object, so null is returned only if the parse
                // step is never reached.
                res = ParseGetResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "RfidRegistrationOptions", e);
            }
            return res;
        }

        /// <summary>
        /// Установить дополнительные настройки подключения RFID брелоков
        /// </summary>
        public void SetRfidRegistrationOptions(VideoSource.RfidRegistrationOptions options)
        {
            try
            {
                var requestStr = "/cgi-bin/rfid_cgi?action=set";
                // All four registration fields are always appended, so each call sends a complete
                // set.
                FillSetRequest(options, ref requestStr);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "RfidRegistrationOptions", e);
            }
        }

        /// <summary>
        /// Запросить у камеры новый код привязки
        /// </summary>
        public string GenerateRfidRegistrationCode()
        {
            string result = null;
            try
            {
                // The generate request returns nothing this method reads, so the new code is
                // fetched afterwards with a second request.
                var requestStr = "/cgi-bin/rfid_cgi?action=set&RegCode=generate";
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                // If this second request fails, its CameraParamsReceptionException is caught below
                // and wrapped again as CameraParamsSetException. This happens even though the
                // generate request already passed the error check.
                result = GetRfidRegistrationOptions().RfidRegistrationCode;
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "GenerateRfidRegistrationCode", e);
            }
            return result;
        }

        /// <summary>
        /// Получить список ключей RFID
        /// </summary>
        public List<VideoSource.RfidKeyApartmentPair> ListRfidKeys(int indexFrom = -1, int indexTo = -1, int apartmentNumber = -1)
        {
            // Only the upper bound is checked here; any negative value simply omits the Apartment
            // filter.
            if (apartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("apartmentNumber");

            // Example: ListRfidKeys(0, 9) builds action=list&IndexFrom=0&IndexTo=9, and
            // ListRfidKeys() builds a bare action=list.
            bool isIndexFromSet = (indexFrom >= 0);
            bool isIndexToSet = (indexTo >= 0);
            bool isApartmentNumberSet = (apartmentNumber >= 0);

            List<VideoSource.RfidKeyApartmentPair> res = null;
            try
            {
                var requestStr = "/cgi-bin/rfid_cgi?action=list";
                if (isIndexFromSet)
                    requestStr += string.Format("&IndexFrom={0}", indexFrom);
                if (isIndexToSet)
                    requestStr += string.Format("&IndexTo={0}", indexTo);
                if (isApartmentNumberSet)
                    requestStr += string.Format("&Apartment={0}", apartmentNumber);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
                res = ParseListResponse(response.BodyLines);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "ListRfidKeys", e);
            }
            return res;
        }

        /// <summary>
        /// Добавить ключ RFID
        /// </summary>
        public void AddRfidKey(string key, int apartmentNumber = -1)
        {
            // Traced values: -1 is allowed and omitted, 0 throws, 1 to 9999 are sent as Apartment,
            // and 10000 throws.
            if (apartmentNumber > apartmentNumberMax || (apartmentNumber < apartmentNumberMin && apartmentNumber >= 0))
                throw new ArgumentOutOfRangeException("apartmentNumber");

            bool isApartmentNumberSet = (apartmentNumber >= apartmentNumberMin);

            try
            {
                // The key is concatenated without escaping, so the caller must pass a value that
                // is already valid inside a query string.
                var requestStr = "/cgi-bin/rfid_cgi?action=add&Key=" + key;
                if (isApartmentNumberSet)
                    requestStr += string.Format("&Apartment={0}", apartmentNumber);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "AddRfidKey", e);
            }
        }

        /// <summary>
        /// Удалыить ключ RFID
        /// </summary>
        public void DeleteRfidKey(string key)
        {
            try
            {
                var requestStr = "/cgi-bin/rfid_cgi?action=delete&Key=" + key;
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "DeleteRfidKey", e);
            }
        }

        /// <summary>
        /// Удалить все ключи RFID, привязанные к указанной квартире
        /// </summary>
        public void DeleteRfidKeysForApartment(int apartmentNumber)
        {
            // Only the upper bound is checked, so a negative number is formatted as-is. For
            // example, -1 sends Apartment=-1.
            if (apartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("apartmentNumber");

            try
            {
                var requestStr = string.Format("/cgi-bin/rfid_cgi?action=delete&Apartment={0}", apartmentNumber);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "DeleteRfidKeysForApartment", e);
            }
        }

        /// <summary>
        /// Удалить ключи RFID для заданого диапазона квартир
        /// </summary>
        public void DeleteRfidKeysForApartmentRange(int firstApartmentNumber = -1, int lastApartmentNumber = -1)
        {
            if (firstApartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("firstApartmentNumber");
            if (lastApartmentNumber > apartmentNumberMax)
                throw new ArgumentOutOfRangeException("lastApartmentNumber");

            // Either bound can be sent alone. With both negative the request is a bare
            // action=clear.
            bool isFirstApartmentNumberSet = (firstApartmentNumber >= 0);
            bool isLastApartmentNumberSet = (lastApartmentNumber >= 0);

            try
            {
                var requestStr = "/cgi-bin/rfid_cgi?action=clear";
                if (isFirstApartmentNumberSet)
                    requestStr += string.Format("&FirstApartmentNumber={0}", firstApartmentNumber);
                if (isLastApartmentNumberSet)
                    requestStr += string.Format("&LastApartmentNumber={0}", lastApartmentNumber);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "DeleteRfidKeysForApartmentRange", e);
            }
        }

        /// <summary>
        /// Привязать ключ RFID к квартире
        /// </summary>
        public void BindRfidKeyToApartment(string key, int apartmentNumber)
        {
            // Uses the same range rule as AddRfidKey, but a negative apartment is not omitted
            // here. It is formatted into the path, so -1 sends Apartment=-1.
            if (apartmentNumber > apartmentNumberMax || (apartmentNumber < apartmentNumberMin && apartmentNumber >= 0))
                throw new ArgumentOutOfRangeException("apartmentNumber");

            try
            {
                var requestStr = string.Format("/cgi-bin/rfid_cgi?action=update&Key={0}&Apartment={1}", key, apartmentNumber);
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "BindRfidKeyToApartment", e);
            }
        }

        /// <summary>
        /// Отвязать ключ RFID от любой квартиры
        /// </summary>
        public void UnbindRfidKeyFromApartment(string key)
        {
            try
            {
                // This is the same update action as binding, differing only in having no Apartment
                // parameter.
                var requestStr = "/cgi-bin/rfid_cgi?action=update&Key=" + key;
                CameraResponse response = HttpSource.GetCameraResponse(
                    requestStr,
                    conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "UnbindRfidKeyFromApartment", e);
            }
        }

        /// <summary>
        /// Разобрать полученные от камеры хэштаблицы с параметрами
        /// </summary>
        private VideoSource.RfidRegistrationOptions ParseGetResponse(Hashtable respBodyLines)
        {
            VideoSource.RfidRegistrationOptions res = new VideoSource.RfidRegistrationOptions();
            string key = "regcode";
            if (respBodyLines.Contains(key))
                res.RfidRegistrationCode = respBodyLines[key].ToString();
            key = "regcodeactive";
            if (respBodyLines.Contains(key))
                res.IsRfidRegistrationCodeEnabled = (respBodyLines[key].ToString()=="on") ? true : false;
            key = "regkeyvalue";
            if (respBodyLines.Contains(key))
                res.RfidRegistrationMasterKey = respBodyLines[key].ToString();
            key = "regmodeactive";
            if (respBodyLines.Contains(key))
                res.IsRfidRegistrationModeEnabled = (respBodyLines[key].ToString()=="on") ? true : false;

            return res;
        }

        /// <summary>
        /// Разобрать полученные от камеры хэштаблицы с RFID ключами
        /// </summary>
        private List<VideoSource.RfidKeyApartmentPair> ParseListResponse(Hashtable respBodyLines)
        {
            // The base method is given the keyvalue prefix and a factory called once per index.
            // For index 3 the factory reads keyvalue3 and keyapartment3. Entries that are missing
            // leave that item's defaults in place.
            return ParseListResponse<VideoSource.RfidKeyApartmentPair>(respBodyLines, "keyvalue", index =>
            {
                VideoSource.RfidKeyApartmentPair resItem = new VideoSource.RfidKeyApartmentPair();
                var parKey = string.Format("keyvalue{0}", index);
                if (respBodyLines.Contains(parKey))
                    resItem.Key = respBodyLines[parKey].ToString();
                parKey = string.Format("keyapartment{0}", index);
                if (respBodyLines.Contains(parKey))
                    resItem.Apartment = Convert.ToInt32(respBodyLines[parKey]);
                return resItem;
            });
        }

        /// <summary>
        /// Заполнить запрос
        /// </summary>
        private void FillSetRequest(VideoSource.RfidRegistrationOptions options, ref string requestStr)
        {
            // Code and master key are concatenated without escaping. A null value produces an
            // empty parameter such as "&RegCode=".
            requestStr += "&RegCode="+options.RfidRegistrationCode;
            requestStr += "&RegCodeActive=" + ((options.IsRfidRegistrationCodeEnabled == true) ? "on" : "off");
            requestStr += "&RegKeyValue=" + options.RfidRegistrationMasterKey;
            requestStr += "&RegModeActive=" + ((options.IsRfidRegistrationModeEnabled == true) ? "on" : "off");
        }
    }
}
