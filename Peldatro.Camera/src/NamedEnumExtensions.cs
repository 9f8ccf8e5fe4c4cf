/*
 * Turns the values of three enums into display names. Each public GetName overload passes its
 * value to GetNameByAttribute. That method looks for a NameAttribute on the enum member and uses
 * its Name as a key into the Messages resources. Whenever no name is found, the enum's own text is
 * returned.
 */
namespace Peldatro.Camera
{
    using System;
    using System.Linq;
    using Microsoft.ApplicationBlocks.ExceptionManagement;

    public static class NamedEnumExtensions
    {
        public static string GetName(this PinNormalState control)
        {
            return GetNameByAttribute(control);
        }

        public static string GetName(this TypeContact control)
        {
            return GetNameByAttribute(control);
        }

        public static string GetName(this ImageQuality control)
        {
            return GetNameByAttribute(control);
        }

        private static string GetNameByAttribute(Enum control)
        {
            // The plain member text is the fallback result for every path that finds no resource
            // name.
            string result = control.ToString();
            try
            {
                var nameAttributeType = typeof(NameAttribute);
                // This looks up the member named by the value's text. A value that is not a named
                // member, such as a combined or out-of-range number, gives an empty array, so
                // indexing it throws and the catch below returns the fallback.
                var attribute = control.GetType().GetMember(result)[0].GetCustomAttributes(nameAttributeType, false).FirstOrDefault(a => a.GetType() == nameAttributeType);
                // ReSharper disable once InvertIf
                if (attribute != null)
                {
                    var name = ((NameAttribute)attribute).Name;
                    // A NameAttribute whose key has no entry in the resources falls back to the
                    // member text.
                    var messageName = Messages.ResourceManager.GetString(name);
                    if (messageName != null)
                    {
                        return messageName;
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                // A failed lookup is published rather than thrown, so callers always get a string.
                ExceptionManager.Publish(exception);
                return result;
            }
        }
    }
}
