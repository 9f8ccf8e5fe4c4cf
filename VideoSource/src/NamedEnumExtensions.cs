/*
 * Turns enum values into display text and converts between two format enums. Most GetName
 * overloads read the NameAttribute on the enum member and look its Name up in the Messages
 * resources. The others look the member name up directly. Both kinds fall back to the member's own
 * name when nothing is found. ConvertTo maps one enum to another by member name, which
 * ToStreamFormat and ToVideoFormat use. Reflection failures are published through ExceptionManager
 * and are not rethrown.
 */
using System;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace VideoSource
{
    public static class NamedEnumExtensions
    {
        /// <summary>
        /// The conversion goes by name: value.ToString() is parsed into T, and Enum.Parse throws
        /// ArgumentException when T has no member with that name.
        /// </summary>
        public static T ConvertTo<T>(this Enum value) where T : struct
        {
            if (!typeof (T).IsEnum)
            {
                throw new ArgumentException("Destination type is not enum");
            }
            return (T) Enum.Parse(typeof (T), value.ToString());
        }

        public static StreamFormat ToStreamFormat(this VideoFormat value)
        {
            return value.ConvertTo<StreamFormat>();
        }

        public static VideoFormat ToVideoFormat(this StreamFormat value)
        {
            return value.ConvertTo<VideoFormat>();
        }


        public static string GetName(this NET_PROTOCOL_TYPE value)
        {
            return GetNameByAttribute(value);
        }

        public static string GetName(this ConStatus status)
        {
            return GetNameByAttribute(status);
        }

        public static string GetName(this TVSystem tvSystem)
        {
            return GetNameFromResource(tvSystem);
        }

        public static string GetName(this RateControl control)
        {
            return GetNameByAttribute(control);
        }

        public static string GetName(this VideoFormat value)
        {
            return GetNameByAttribute(value);
        }

        public static string GetName(this StreamFormat format)
        {
            return GetNameFromResource(format);
        }

        public static string GetName(this AudioSource value)
        {
            return GetNameByAttribute(value);
        }

        public static string GetName(this VideoStreamDisplayState value)
        {
            return GetNameByAttribute(value);
        }

        public static string GetName(this ImageCrop value)
        {
            return GetNameByAttribute(value);
        }

        /// <summary>
        /// Uses AltName when isIntercom is true and AltName is set, otherwise Name. If there is no
        /// attribute or the resource lookup returns null, value.ToString() is returned.
        /// </summary>
        public static string GetName(this RecordType value, bool isIntercom)
        {
            string name = null;
            NameAttribute attribute = GetNameAttribute(value);
            if (attribute != null)
            {
                name = Messages.ResourceManager.GetString(isIntercom && attribute.AltName != null ? attribute.AltName : attribute.Name);
            }

            return name ?? value.ToString();
        }

        #region private methods

        /// <summary>
        /// For a value with no matching member, GetMember returns an empty array and [0] throws.
        /// That is caught and published, and null is returned.
        /// </summary>
        static NameAttribute GetNameAttribute(this Enum value)
        {
            string str = value.ToString();
            NameAttribute result = null;
            try
            {
                var attributeType = typeof (NameAttribute);
                // The exact-type filter ignores attributes derived from NameAttribute.
                result = (NameAttribute) value.GetType().GetMember(str)[0].GetCustomAttributes(attributeType, false)
                    .FirstOrDefault(a => a.GetType() == attributeType);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

            return result;
        }

        /// <summary>
        /// Tries the key "Refl_" plus the member name, then the member name alone. Empty or
        /// whitespace resources count as missing, so member X falls back from "Refl_X" to "X" and
        /// finally to the text "X".
        /// </summary>
        static string GetNameFromResource(this Enum value)
        {
            var str = value.ToString();

            string name = Messages.ResourceManager.GetString("Refl_" + str);
            if (string.IsNullOrWhiteSpace(name))
                name = Messages.ResourceManager.GetString(str);
            if (!string.IsNullOrWhiteSpace(name))
                return name;
            return str;
        }

        /// <summary>
        /// Unlike GetNameFromResource, only a null resource falls back, so an empty resource string
        /// is returned as is.
        /// </summary>
        static string GetNameByAttribute(this Enum value)
        {
            string str = value.ToString();
            try
            {
                var attributeType = typeof (NameAttribute);
                var attribute = value.GetType().GetMember(str)[0].GetCustomAttributes(attributeType, false)
                    .FirstOrDefault(a => a.GetType() == attributeType);
                if (attribute != null)
                {
                    var resKey = ((NameAttribute) attribute).Name;
                    var resValue = Messages.ResourceManager.GetString(resKey);
                    if (resValue != null)
                    {
                        return resValue;
                    }
                }

                // Reached when the member has no NameAttribute or its key has no resource.
                return str;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                return str;
            }
        }

        #endregion
    }
}
