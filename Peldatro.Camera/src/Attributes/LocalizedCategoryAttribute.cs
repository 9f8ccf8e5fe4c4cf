/*
 * Makes a property's designer category come from the Messages resources, using the category string
 * passed to the constructor as the resource key.
 */
using System;
using System.ComponentModel;
using Peldatro.Camera;

namespace Peldatro.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category)
            : base(category)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            try
            {
                return Messages.ResourceManager.GetString(value);
            }
            catch (Exception)
            {
                // If the lookup throws, the key itself is shown as the category.
                return value;
            }
        }
    }
}
