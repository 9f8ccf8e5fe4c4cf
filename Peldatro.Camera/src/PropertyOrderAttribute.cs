using System;
using System.ComponentModel;

namespace Peldatro.Camera
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        private readonly int _order;

        public PropertyOrderAttribute(int order)
        {
            _order = order;
        }

        // make the parameter readonly
        public int Order
        {
            get { return _order; }
        }
    }

    public class PropertyOrderPair : IComparable
    {
        private readonly int _order;
        private readonly string _name;

        public String Name
        {
            get { return _name; }
        }

        public PropertyOrderPair(String name, int order)
        {
            _order = order;
            _name = name;
        }

        public int CompareTo(object obj)
        {
            var other = ((PropertyOrderPair) obj)._order;
            // compare the actual PropertyNames if the there's no explicit order
            if (other == _order)
            {
                var typeName = ((PropertyOrderPair) obj)._name;
                return String.Compare(_name, typeName);
            }
            // check for explicit order
            if (other > _order)
            {
                return -1;
            }
            return 1;
        }
    }

    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
                                                                   Object value,
                                                                   Attribute[] attributes)
        {
            var pdc = TypeDescriptor.GetProperties(value, attributes);
            var orderedProperties = new System.Collections.ArrayList();
            foreach (PropertyDescriptor property in pdc)
            {
                var attribute = property.Attributes[typeof(PropertyOrderAttribute)];

                if (attribute != null)
                {
                    // add PropertyOrderAttribute.Order to our list
                    var poa = (PropertyOrderAttribute) attribute;
                    orderedProperties.Add(new PropertyOrderPair(property.Name, poa.Order));
                }
                else
                {
                    // won't be ordered, so alphabetize me using 0 as transparent order
                    orderedProperties.Add(new PropertyOrderPair(property.Name, 0));
                }
            }
            // perform the sort using our internal helper class
            orderedProperties.Sort();
            // build a string list of the ordered names

            var propertyNames = new System.Collections.ArrayList();
            foreach (PropertyOrderPair pair in orderedProperties)
            {
                propertyNames.Add(pair.Name);
            }

            // pass in the ordered list for the PropertyDescriptorCollection to sort by
            return pdc.Sort((string[]) propertyNames.ToArray(typeof(String)));
        }
    }
}
