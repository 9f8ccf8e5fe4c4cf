/*
 * Translates between PersonSettings and the device's JSON person record. ToPersonSettings walks
 * each property of a record and maps fixed keys such as PersonType, Tempvalid and the Wiegand
 * fields through small code tables. Name fields are matched through key names held in
 * PersonSettingsRequirements. ToJson goes the other way, writing codes with the ToInt extensions,
 * which invert the reading tables for the supported values. The requirements object also decides
 * whether a name is kept in separate fields or in one full-name field, and it supplies the date
 * limits applied in both directions.
 */
using Peldatro.Camera.Settings;
using Peldatro.Camera;
using Peldatro.BSeries.Support;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace Peldatro.BSeries.TFR.Requests
{
    internal class PersonTFRJsonAssistant
    {
        /// <summary>
        /// Device-specific rules: the API key for each name field, whether names are split, and the
        /// valid date range.
        /// </summary>
        private PersonSettingsRequirements psReq { get; }

        public PersonTFRJsonAssistant(PersonSettingsRequirements requirements) { psReq = requirements; }
  
        /// <summary>
        /// Expects respToken to be a JSON object, since each child is cast to JProperty. Unknown
        /// keys are ignored unless they match a mapped name field. Keys read with GetValue (LibID,
        /// EffectNumber, MjCardNo, picinfo) throw on bad values. An unsupported code for
        /// PersonType, Tempvalid, MjCardFrom or CardMode throws ParameterNotSupportedException, so
        /// one bad field fails the whole record.
        /// </summary>
        public PersonSettings ToPersonSettings(JToken respToken)
        {
            PersonSettings personSettings =
                new PersonSettings
                {
                    AccessSettings = new Camera.Settings.AccessSettings()
                };                
                
            // Wiegand values are collected here and attached only after the loop, once the card
            // number is known.
            WiegandSettings wSettings = new WiegandSettings();
       
            foreach (JProperty item in respToken)
            {
                switch (item.Name)
                {
                    case "CustomizeID":
                        // Non-positive IDs are ignored, matching ToJson, which sends only IDs
                        // above 0.
                        if (item.TryGetValue<int>(out int cid) && cid > 0)
                        {
                            personSettings.ID = cid;
                        }
                        break;
                    case "LibID":
                        personSettings.InternalID = item.GetValue<int>();
                        break;
                    case "PersonType":
                        // A value that isn't an integer falls back to the enum default; an integer
                        // outside 0–2 throws from GetFilterListType.
                        if (item.TryGetValue<int>(out int pType))
                        {
                            personSettings.PersonAccessListType = GetFilterListType(pType);
                        } else
                            personSettings.PersonAccessListType = default(Camera.PersonAccessListType);
                        break;
                    case "IdCard":
                        if (item.TryGetValue<string>(out string stNumber) && !string.IsNullOrWhiteSpace(stNumber))
                        {
                            personSettings.StaffNumber = stNumber;
                        }
                        break;
                    case "Tempvalid":
                        // A non-integer value falls back to the enum default; an integer outside
                        // 0–3 throws from GetAccessType.
                        if (item.TryGetValue<int>(out int tValid))
                        {                            
                            personSettings.AccessSettings.AccessType = GetAccessType(tValid);                                                    
                        } else
                        personSettings.AccessSettings.AccessType = default(AccessType);
                        break;
                    case "ValidBegin":
                        if (item.TryGetValue<DateTime>(out DateTime validBegin))
                        {
                            personSettings.AccessSettings.ValidBegin = validBegin;
                        }                        
                        break;
                    case "ValidEnd":
                        if (item.TryGetValue<DateTime>(out DateTime validEnd))
                        {
                            personSettings.AccessSettings.ValidEnd = validEnd;
                        }                       
                        break;
                    case "EffectNumber":
                        personSettings.AccessSettings.PassCount = item.GetValue<int>();                        
                        break;
                    case "MjCardFrom":
                        // A non-integer value becomes Undefined; an integer outside 0–3 throws.
                        if (item.TryGetValue<int>(out int mjCardFrom))
                        {
                            wSettings.CardNumberInitMode = GetWiegandCardNumberInitMode(mjCardFrom);
                        } else
                        wSettings.CardNumberInitMode = WiegandCardNumberInitMode.Undefined;
                        break;
                    case "CardMode":
                        if (item.TryGetValue<int>(out int cardMode))
                        {
                            wSettings.NumeralSystem = GetWiegandCardNumeralSystem(cardMode);
                        } else
                        wSettings.NumeralSystem = WiegandCardNumeralSystem.Undefined;
                        break;
                    case "MjCardNo":
                        wSettings.CardNumber = item.GetValue<uint>();
                        break;
                    // Both spellings of the key map to the portrait.
                    case "picinfo":
                    case "Picinfo":
                        personSettings.Portrait = item.GetValue<string>();
                        break;
                    default:
                        // Name keys are not constant, so they are matched here against the names
                        // from the requirements. Patronymic is tried first and is read in either
                        // name mode.
                        if (item.Name == GetApiFieldName(nameof(PersonSettings.Patronymic))
                            && item.TryGetValue<string>(out string patronymic) && !string.IsNullOrWhiteSpace(patronymic))
                        {
                            // The text is turned back into bytes with Encoding.Default and decoded
                            // as UTF-8. Every name field gets the same treatment.
                            personSettings.Patronymic = Encoding.UTF8.GetString(Encoding.Default.GetBytes(patronymic));                                
                        }
                        else if (psReq.FullNameInSeparateFields)
                        {
                            if (item.Name == GetApiFieldName(nameof(PersonSettings.Name))
                                && item.TryGetValue<string>(out string name) && !string.IsNullOrWhiteSpace(name))
                            {
                                personSettings.Name = Encoding.UTF8.GetString(Encoding.Default.GetBytes(name));
                            }
                            else if (item.Name == GetApiFieldName(nameof(PersonSettings.Surname))
                                && item.TryGetValue<string>(out string surname) && !string.IsNullOrWhiteSpace(surname))
                            {
                                personSettings.Surname = Encoding.UTF8.GetString(Encoding.Default.GetBytes(surname));
                            }
                        }
                        else
                        {
                            // In full-name mode, the single name field holds "Surname Name", which
                            // FixNameSurname splits at the first space.
                            if (item.Name == GetApiFieldName(nameof(PersonSettings.Name)))
                            {                                
                                if (item.TryGetValue<string>(out string fullname) && !string.IsNullOrWhiteSpace(fullname))
                                {
                                    fullname = Encoding.UTF8.GetString(Encoding.Default.GetBytes(fullname));

                                    string personSurname = string.Empty;
                                    PersonTFRJsonAssistant.FixNameSurname(ref fullname, ref personSurname);

                                    personSettings.Name = fullname;
                                    personSettings.Surname = personSurname;                                    
                                }
                            }
                        }
                        break;
                }
            }

            // Card numbers 0 and 1 count as no card, so WiegandSettings stays unset; ToJson uses
            // the same threshold.
            if (wSettings.CardNumber > 1)
            {
                personSettings.WiegandSettings = wSettings;
            }

            // Applies the date limits from the requirements to the access settings before
            // returning.
            personSettings.AccessSettings.NormalizationBoundaryValues(psReq.MinValidDateTime, DateTime.MinValue,
                psReq.MaxValidDateTime, DateTime.MaxValue);                        
            return personSettings;
        }
        
        /// <summary>
        /// Joins as "Surname Name", the order FixNameSurname expects. Surname "Alpha" and Name
        /// "Beta" give "Alpha Beta", which splits back to the same pair. Either part alone is
        /// returned as it is; if both are empty, the result is an empty string.
        /// </summary>
        public static string GetFullName(PersonSettings set)
        {
            if (string.IsNullOrEmpty(set.Name))
            {
                if (string.IsNullOrEmpty(set.Surname))
                    return string.Empty;
                else
                    return set.Surname;
            }
            else
            {
                if (string.IsNullOrEmpty(set.Surname))
                    return set.Name;
                else
                    return set.Surname + " " + set.Name;
            }
        }
        
        /// <summary>
        /// Splits only when a name is present and the surname is blank, and only at the first
        /// space. "Alpha Beta Gamma" gives surname "Alpha" and name "Beta Gamma". A single word is
        /// left unchanged.
        /// </summary>
        public static void FixNameSurname(ref string name, ref string surname)
        {
            if (string.IsNullOrWhiteSpace(name)) return;
            if (!string.IsNullOrWhiteSpace(surname)) return;

            string[] subStr = name.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (subStr.Length < 2) return;

            surname = subStr[0];
            name = subStr[1];
        }
                
        /// <summary>
        /// Builds the property list for a person record. PersonType and Tempvalid are always
        /// included; the rest only when set. Null text fields are omitted, but an empty string is
        /// still sent.
        /// </summary>
        public List<JProperty> ToJson(PersonSettings set)
        {
            List<JProperty> jprops = new List<JProperty>();
            jprops.Add(new JProperty("PersonType", set.PersonAccessListType.ToInt()));

            if (set.ID > 0)
            {
                jprops.Add(new JProperty("CustomizeID", set.ID));
            }

            // In split mode, each name part goes under its own mapped key.
            if (psReq.FullNameInSeparateFields)
            {
                if (!(set.Name is null))
                {
                    jprops.Add(new JProperty(GetApiFieldName(nameof(set.Name)), set.Name));
                }
                if (!(set.Surname is null))
                {
                    jprops.Add(new JProperty(GetApiFieldName(nameof(set.Surname)), set.Surname));
                }                
            }
            else
            {
                // If either part is set, the single name field gets the value joined by
                // GetFullName.
                if (!(set.Name is null && set.Surname is null))
                {
                    jprops.Add(new JProperty(GetApiFieldName(nameof(set.Name)), PersonTFRJsonAssistant.GetFullName(set)));
                }
            }            

            if (!(set.Patronymic is null))
            {
                jprops.Add(new JProperty(GetApiFieldName(nameof(set.Patronymic)), set.Patronymic));
            }

            if (!(set.StaffNumber is null))
            {
                jprops.Add(new JProperty("IdCard", set.StaffNumber));
            }
            // Access dates are brought inside the device's range from the requirements before
            // being written.
            Camera.Settings.AccessSettings accessSet = set.AccessSettings.GetAccessSetNormalBoundaryValues(psReq.MinValidDateTime, psReq.MinValidDateTime,
                                               psReq.MaxValidDateTime, psReq.MaxValidDateTime);
            {
                jprops.Add(new JProperty("Tempvalid", accessSet.AccessType.ToInt()));
                switch (accessSet.AccessType)
                {
                    case AccessType.TimePeriod:
                    case AccessType.DailyTimePeriod:
                        // Dates are written without a time zone, and only for the two period
                        // types. FixedNumber sends EffectNumber instead, and Permanent sends
                        // neither.
                        jprops.Add(new JProperty("ValidBegin", accessSet.ValidBegin.ToString("yyyy-MM-ddTHH:mm:ss")));
                        jprops.Add(new JProperty("ValidEnd", accessSet.ValidEnd.ToString("yyyy-MM-ddTHH:mm:ss")));
                        break;
                    case AccessType.FixedNumber:
                        jprops.Add(new JProperty("EffectNumber", accessSet.PassCount));
                        break;
                }                
            }
            // A null WiegandSettings makes the lifted comparison false, so no card fields are
            // sent.
            if (set.WiegandSettings?.CardNumber > 1)
            {
                jprops.Add(new JProperty("MjCardFrom", set.WiegandSettings.CardNumberInitMode.ToInt()));
                jprops.Add(new JProperty("CardMode", set.WiegandSettings.NumeralSystem.ToInt()));
                jprops.Add(new JProperty("MjCardNo", set.WiegandSettings.CardNumber));
            }
            return jprops;
        }

        /// <summary>
        /// Throws KeyNotFoundException, with the field name as the message, when the requirements
        /// have no API key for that field.
        /// </summary>
        public static string GetApiFieldName(string classFieldName, PersonSettingsRequirements psr)
        {
            if (!psr.ApiFiedsNames.ContainsKey(classFieldName))
                throw new KeyNotFoundException(classFieldName);
            
            return psr.ApiFiedsNames[classFieldName];
        }

        private string GetApiFieldName(string classFieldName)
        {
            return GetApiFieldName(classFieldName, psReq);            
        }

        /// <summary>
        /// Tempvalid codes 0–3, the inverse of AccessType.ToInt; any other code throws.
        /// </summary>
        private static AccessType GetAccessType(int intValue)
        {
            switch (intValue)
            {
                case 0:
                    return AccessType.Permanent;
                case 1:
                    return AccessType.TimePeriod;
                case 2:
                    return AccessType.DailyTimePeriod;
                case 3:
                    return AccessType.FixedNumber;
                default:
                    throw new ParameterNotSupportedException("Tempvalid");
            }

        }

        /// <summary>
        /// PersonType codes: 0 whitelist, 1 undefined, 2 blacklist; any other code throws.
        /// </summary>
        private static PersonAccessListType GetFilterListType(int intValue)
        {
            switch (intValue)
            {
                case 0:
                    return Camera.PersonAccessListType.Whitelist;
                case 1:
                    return Camera.PersonAccessListType.Undefined;
                case 2:
                    return Camera.PersonAccessListType.Blacklist;
                default:
                    throw new ParameterNotSupportedException("PersonType");
            }
        }

        /// <summary>
        /// MjCardFrom codes 0–3, the inverse of WiegandCardNumberInitMode.ToInt.
        /// </summary>
        private static WiegandCardNumberInitMode GetWiegandCardNumberInitMode(int intValue)
        {
            switch (intValue)
            {
                case 0:
                    return WiegandCardNumberInitMode.PublicCardNumber;
                case 1:
                    return WiegandCardNumberInitMode.AutomaticGeneration;
                case 2:
                    return WiegandCardNumberInitMode.ManualInput;
                case 3:
                    return WiegandCardNumberInitMode.DoNotUse;
                default:
                    throw new ParameterNotSupportedException("MjCardFrom");
            }
        }

        /// <summary>
        /// CardMode codes: 0 for decimal and 1 for hexadecimal card numbers.
        /// </summary>
        private static WiegandCardNumeralSystem GetWiegandCardNumeralSystem(int intValue)
        {
            switch (intValue)
            {
                case 0:
                    return WiegandCardNumeralSystem.DEC;
                case 1:
                    return WiegandCardNumeralSystem.HEX;
                default:
                    throw new ParameterNotSupportedException("CardMode");
            }
        }
    }

    /// <summary>
    /// Write-side code tables, each the inverse of the matching reader in PersonTFRJsonAssistant.
    /// </summary>
    static class PersonSettingsExtensions
    {
        public static int ToInt(this AccessType accessType)
        {
            switch (accessType)
            {
                case AccessType.Permanent: return 0;
                case AccessType.TimePeriod: return 1;
                case AccessType.DailyTimePeriod: return 2;
                case AccessType.FixedNumber: return 3;
                default:
                    throw new EnumValueIsUnexpectedException<AccessType>(accessType);
            }
        }

        public static int ToInt(this PersonAccessListType filterListType)
        {
            switch (filterListType)
            {
                case PersonAccessListType.Whitelist:
                    return 0;
                case PersonAccessListType.Undefined:
                    return 1;
                case PersonAccessListType.Blacklist:
                    return 2;
                // Unlike the other tables, an unknown list type does not throw here but is sent as
                // 2, the blacklist code.
                default:
                    return 2;
            }
        }

        public static int ToInt(this WiegandCardNumberInitMode mode)
        {
            switch (mode)
            {
                case WiegandCardNumberInitMode.PublicCardNumber: return 0;
                case WiegandCardNumberInitMode.AutomaticGeneration: return 1;
                case WiegandCardNumberInitMode.ManualInput: return 2;
                case WiegandCardNumberInitMode.DoNotUse: return 3;
                default:
                    throw new EnumValueIsUnexpectedException<WiegandCardNumberInitMode>(mode);
            }
        }

        public static int ToInt(this WiegandCardNumeralSystem nSys)
        {
            switch (nSys)
            {
                case WiegandCardNumeralSystem.DEC: return 0;
                case WiegandCardNumeralSystem.HEX: return 1;
                default:
                    throw new EnumValueIsUnexpectedException<WiegandCardNumeralSystem>(nSys);
            }
        }
    }

}
