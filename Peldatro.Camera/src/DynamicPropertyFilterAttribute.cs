/*
 * Property attribute that stores the name of another property and a value string, exposed as
 * PropertyName and ShowOn; it applies no filtering itself.
 */
using System;

namespace Peldatro.Camera
{
    // Custom attribute
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class DynamicPropertyFilterAttribute : Attribute
    {
        private string _propertyName;
        public string PropertyName { get { return _propertyName; } }
        private string _showOn;
        public string ShowOn { get { return _showOn; } }

        public DynamicPropertyFilterAttribute(string propertyName, string value)
        {
            _propertyName = propertyName;
            _showOn = value;
        }
    }
}
