using System;
using System.Linq;
using System.Reflection;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    public class ResourceKeyAttribute : Attribute
    {
        /// <summary>
        /// Name of a Resourece (resx-file) key
        /// </summary>
        public string Name { get; private set; }

        public ResourceKeyAttribute(string name) { this.Name = name; }
    }

    public static class LocalizedEnumExtensions
    {
        /// <summary>
        /// Берёт локализованное значение перечисления, установленное с атрибутом <see cref="ResourceKeyAttribute"/> из ресурса <see cref="OptionsLocalize"/>
        /// </summary>
        /// <param name="val">Значение перечисления</param>
        /// <returns>Локализованое описание значеия, установленное у перечисления с атрибутом ResourceKeyAttribute</returns>
        public static string GetName(this FisheyeCorrection val)
        {
            return GetNameByAttribute(val);
        }

        /// <summary>
        /// Берёт локализованное значение перечисления, установленное с атрибутом <see cref="ResourceKeyAttribute"/> из ресурса <see cref="OptionsLocalize"/>
        /// </summary>
        /// <param name="val">Значение перечисления</param>
        /// <returns>Локализованое описание значеия, установленное у перечисления с атрибутом ResourceKeyAttribute</returns>
        public static string GetName(this ICR val)
        {
            return GetNameByAttribute(val);
        }

        /// <summary>
        /// Берёт локализованное значение перечисления, установленное с атрибутом <see cref="ResourceKeyAttribute"/> из ресурса <see cref="OptionsLocalize"/>
        /// </summary>
        /// <param name="val">Значение перечисления</param>
        /// <returns>Локализованое описание значеия, установленное у перечисления с атрибутом ResourceKeyAttribute</returns>
        public static string GetName(this AudioModes val)
        {
            return GetNameByAttribute(val);
        }

        /// <summary>
        /// Берёт локализованное значение перечисления, установленное с атрибутом <see cref="ResourceKeyAttribute"/> из ресурса <see cref="OptionsLocalize"/>
        /// </summary>
        /// <param name="val">Значение перечисления</param>
        /// <returns>Локализованое описание значеия, установленное у перечисления с атрибутом ResourceKeyAttribute</returns>
        public static string GetName(this DeviceDateTimeSyncMode val)
        {
            return GetNameByAttribute(val);
        }

        private static string GetNameByAttribute(Enum value)
        {
            string result = value.ToString();

            try
            {
                Type attributeType = typeof(ResourceKeyAttribute);
                ResourceKeyAttribute attr = (ResourceKeyAttribute)(value.GetType()
                    .GetMember(result)[0].GetCustomAttributes(attributeType, false).
                    FirstOrDefault(a => a.GetType() == attributeType));
                if (attr != null)
                    return OptionsLocalize.ResourceManager.GetString(attr.Name) ?? result;
                else
                    return result;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                return result;
            }  
        }
    }
}
