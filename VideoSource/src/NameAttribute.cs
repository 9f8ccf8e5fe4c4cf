/*
 * Marks an enum member with a resource key in Name and an optional second key in AltName, which
 * the naming extensions look up in the Messages resources.
 */
using System;
using System.Resources;

namespace VideoSource
{
    public class NameAttribute : Attribute
    {
        public string Name { get; private set; }
        public string AltName { get; private set; }

        public NameAttribute(string name, string alt = null)
        {
            Name = name;
            AltName = alt;
        }
    }
}
