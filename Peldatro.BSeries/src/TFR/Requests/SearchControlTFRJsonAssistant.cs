/*
 * Builds the JSON body of a "SearchControl" query and turns the device's reply into AccessEvent
 * objects. GetJsonStringForRequest encodes a time window, a picture selector and a paging window.
 * GetAccessEventsFromJson walks the "info.SearchInfo" array. For each record it builds person
 * settings with PersonTFRJsonAssistant, gathers the record's properties into shared locals, and
 * then fills either a lock-open or a person-pass event. The two local functions read those locals,
 * so they are only meaningful once the property loop for the current record has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.NetworkDeviceInfo;
using Newtonsoft.Json.Linq;

namespace Peldatro.BSeries.TFR.Requests
{
    internal class SearchControlTFRJsonAssistant
    {
        #region public static
        public static string GetJsonStringForRequest(DateTime begin, DateTime end, int index, int count, bool getActualPicture, bool getRegistrationPicture)
        {
            // The picture selector combines both flags: both true gives 3, only the actual picture
            // gives 2, only the registration picture gives 1, and neither gives 0.
            int pictureParam = 0;
            if (getActualPicture && getRegistrationPicture)
            {
                pictureParam = 3;
            }
            else if (getActualPicture)
            {
                pictureParam = 2;
            }
            else if (getRegistrationPicture)
            {
                pictureParam = 1;
            }
            // Both times are formatted to whole seconds with no time zone suffix, so the DateTime
            // Kind is not sent. BeginNO and RequestCount carry the paging start and page size.
            var jo = new JObject(
                new JProperty("operator", "SearchControl"),
                new JProperty("info", new JObject(
                    new JProperty("BeginTime", begin.ToString("yyyy-MM-ddTHH:mm:ss")),
                    new JProperty("EndTime", end.ToString("yyyy-MM-ddTHH:mm:ss")),
                    new JProperty("Picture", pictureParam),
                    new JProperty("BeginNO", index),
                    new JProperty("RequestCount", count))));
            return jo.ToString();
        }
        public static List<AccessEvent> GetAccessEventsFromJson(string str, PersonSettingsRequirements psReq)
        {
            var aeList = new List<AccessEvent>();
            // A missing "info" or "SearchInfo" gives null, and the guard below turns that into an
            // empty list. Text that is not valid JSON makes JObject.Parse throw to the caller.
            var searchInfo = JObject.Parse(str)["info"]?.Value<JToken>("SearchInfo")?.ToArray();
            var pa = new PersonTFRJsonAssistant(psReq);
            // These are declared outside the loop so that the local functions at the end can
            // capture them. They hold the values of the record being processed.
            bool? closeContact = default;
            uint? verifyType = default;
            bool? passAllowed = default;
            bool? maskDetected = default;
            string currentPhoto = null;
            double? temperature = default;
            bool? temperatureAlarm = default;
            var temperatureUnit = TemperatureUnit.Undefined;
            var alarmType = AlarmType.unknown;
            if (searchInfo != null && searchInfo.Count() > 0)
            {
                foreach (var info in searchInfo)
                {
                    var ae = new AccessEvent();
                    // Person settings are built from the whole record before the property scan, so
                    // a later "RegPicinfo" can still overwrite Portrait.
                    var ps = pa.ToPersonSettings(info);
                    // Every per-record value is reset here so that a property missing from this
                    // record cannot inherit the previous record's value.
                    closeContact = null; verifyType = null; passAllowed = null; maskDetected = null; currentPhoto = null;
                    temperature = null; temperatureAlarm = null; temperatureUnit = TemperatureUnit.Undefined; alarmType = AlarmType.unknown;
                    foreach (JProperty p in info)
                    {
                        switch (p.Name)
                        {
                            case "EventID":
                                // An ID of zero or below is ignored, and ae.ID keeps its default.
                                if (p.TryGetValue<long>(out var item) && item > 0)
                                {
                                    ae.ID = item;
                                }

                                break;
                            case "Time":
                                if (p.TryGetValue<DateTime>(out var item2))
                                {
                                    ae.TimeStamp = item2;
                                }

                                break;
                            case "VerifyType":
                                p.TryGetValue(out verifyType);
                                break;
                            case "RegPicinfo":
                                if (p.TryGetValue<string>(out var item3))
                                {
                                    ps.Portrait = item3;
                                }
                                // Each person-related property marks the record as a person pass,
                                // and "RemoteOpenDoor" marks it as a lock open. When both kinds
                                // appear, whichever property comes last in the JSON decides
                                // alarmType.
                                alarmType = AlarmType.PersonPass;
                                break;
                            case "VerifyStatus":
                                if (p.TryGetValue<int?>(out var item4))
                                {
                                    // VerifyStatus 1 means allowed, 2 means denied, and any other
                                    // value, including null, leaves the outcome unknown.
                                    switch (item4)
                                    {
                                        case 1:
                                            passAllowed = true;
                                            break;
                                        case 2:
                                            passAllowed = false;
                                            break;
                                        default:
                                            passAllowed = null;
                                            break;
                                    }
                                }

                                alarmType = AlarmType.PersonPass;
                                break;
                            case "SnapPicinfo":
                                p.TryGetValue(out currentPhoto);
                                alarmType = AlarmType.PersonPass;
                                break;
                            case "Mask":
                                if (p.TryGetValue<int?>(out var item5))
                                {
                                    // Mask uses 1 and 0 rather than VerifyStatus's 1 and 2: 1
                                    // means a mask was detected, 0 means none, and anything else
                                    // is unknown.
                                    switch (item5)
                                    {
                                        case 1:
                                            maskDetected = true;
                                            break;
                                        case 0:
                                            maskDetected = false;
                                            break;
                                        default:
                                            maskDetected = null;
                                            break;
                                    }
                                }

                                alarmType = AlarmType.PersonPass;
                                break;
                            case "Temperature":
                                p.TryGetValue(out temperature);
                                alarmType = AlarmType.PersonPass;
                                break;
                            case "TemperatureAlarm":
                                if (p.TryGetValue<int>(out var item6))
                                {
                                    // 1 means the temperature alarm fired, 0 means it did not, and
                                    // other values leave it unknown.
                                    switch (item6)
                                    {
                                        case 1:
                                            temperatureAlarm = true;
                                            break;
                                        case 0:
                                            temperatureAlarm = false;
                                            break;
                                        default:
                                            temperatureAlarm = null;
                                            break;
                                    }
                                }

                                alarmType = AlarmType.PersonPass;
                                break;
                            case "TemperatureMode":
                                {
                                    if (p.TryGetValue<int>(out var item7))
                                    {
                                        // 0 selects Celsius, 1 selects Fahrenheit, and any other
                                        // number stays Undefined.
                                        temperatureUnit = item7 switch
                                        {
                                            0 => TemperatureUnit.Celsius,
                                            1 => TemperatureUnit.Fahrenheit,
                                            _ => TemperatureUnit.Undefined,
                                        };
                                    }

                                    alarmType = AlarmType.PersonPass;
                                    break;
                                }
                            case "RemoteOpenDoor":
                                if (p.TryGetValue<int>(out var item8))
                                {
                                    // Only the value 1 sets closeContact to true. If the property
                                    // is absent, FillLockOpenEventArgs later treats closeContact
                                    // as true.
                                    closeContact = item8 == 1;
                                }

                                alarmType = AlarmType.LockOpen;
                                break;
                        }
                    }

                    // VerifyType takes priority over alarmType. If it maps to a nonzero lock-open
                    // method, the record becomes a lock-open event even when it carried
                    // person-pass fields. Otherwise a nonzero person-pass verification type wins.
                    // alarmType is consulted only when VerifyType is absent or maps to zero in
                    // both cases.
                    if (verifyType.HasValue && AlarmListenerTFR.FillLockOpenMethod(verifyType.Value) != 0)
                    {
                        FillLockOpenEventArgs(ae);
                    }
                    else if (verifyType.HasValue && AlarmListenerTFR.FillPersonPassVerificationType(verifyType.Value) != 0)
                    {
                        FillPersonPassEventArgs(ps, ae);
                    }
                    else if (alarmType == AlarmType.LockOpen)
                    {
                        FillLockOpenEventArgs(ae);
                    }
                    else if (alarmType == AlarmType.PersonPass)
                    {
                        FillPersonPassEventArgs(ps, ae);
                    }

                    // Every record is added, including one whose kind could not be decided. Such a
                    // record has neither PersonEvent nor LockOpenEvent set.
                    aeList.Add(ae);
                }
            }

            return aeList;

            // The person-pass event always reports isAlarmOn true, alarm index 0 and registered
            // true. The card number is taken from WiegandSettings only when those settings exist.
            // The reference photo is ps.Portrait, which may have been replaced by "RegPicinfo".
            void FillPersonPassEventArgs(PersonSettings ps, AccessEvent ae)
            {
                ae.PersonEvent = new PersonPassEventArgs(AlarmType.PersonPass, isAlarmOn: true, alarmIndex: 0, eventId: ae.ID, personPassVerificationType: ((!verifyType.HasValue) ? PersonPassVerificationType.Undefined : AlarmListenerTFR.FillPersonPassVerificationType(verifyType.Value)), registered: true, passAllowed: passAllowed, name: ps.Name, surname: ps.Surname, patronymic: ps.Patronymic, personId: ps.ID, personAccessListType: ps.PersonAccessListType, staffNumber: ps.StaffNumber, cardNumber: ps.WiegandSettings?.CardNumber, currentPhoto: currentPhoto, referencePhoto: ps.Portrait, maskDetected: maskDetected, temperature: temperature, temperatureUnit: temperatureUnit, temperatureAlarm: temperatureAlarm);
                ae.EventType = AlarmType.PersonPass;
            }

            void FillLockOpenEventArgs(AccessEvent ae)
            {
                // closeContact defaults to true when "RemoteOpenDoor" was absent. The method is
                // Unknown when the record had no VerifyType.
                ae.LockOpenEvent = new LockOpenEventArgs(AlarmType.LockOpen, closeContact.HasValue ? closeContact.Value : true, 0, ae.ID, verifyType.HasValue ? AlarmListenerTFR.FillLockOpenMethod(verifyType.Value) : LockOpenMethod.Unknown);
                ae.EventType = AlarmType.LockOpen;
            }
        }
        #endregion
    }
}
