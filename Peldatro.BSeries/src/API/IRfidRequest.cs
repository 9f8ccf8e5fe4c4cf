/*
 * RFID key operations implemented by RfidCgiRequest. There, a negative index or apartment number
 * leaves that filter out of the request. Range deletion called through this interface defaults to
 * apartments 1 to 9999.
 */
using Peldatro.Camera.Settings;
using System.Collections.Generic;

namespace Peldatro.BSeries.API
{
    internal interface IRfidRequest
    {
        void AddRfidKey(RfidKeySettings set);
        void BindRfidKeyToApartment(string key, int apartmentNumber);
        void DeleteRfidKey(string key);
        void DeleteRfidKeysForApartment(int apartmentNumber);
        void DeleteRfidKeysForApartmentRange(int firstApartmentNumber = 1, int lastApartmentNumber = 9999);
        List<RfidKeySettings> ListRfidKeys(int indexFrom = -1, int indexTo = -1, int apartmentNumber = -1);
        void UnbindRfidKeyFromApartment(string key);
    }
}
