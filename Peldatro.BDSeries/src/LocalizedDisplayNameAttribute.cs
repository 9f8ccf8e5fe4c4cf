/*
 * Supplies a property's display name by looking up the given resource key in Messages, falling
 * back to the key itself when the lookup throws.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace Peldatro.BDSeries
{
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string resourceName;


        public LocalizedDisplayNameAttribute(string resourceName)
        {
            this.resourceName = resourceName;
        }


        public override string DisplayName
        {
            get
            {
                try
                {
                    return Messages.ResourceManager.GetString(resourceName);
                }
                catch (Exception)
                {
                    return resourceName;
                }
            }
        }
    }
}
