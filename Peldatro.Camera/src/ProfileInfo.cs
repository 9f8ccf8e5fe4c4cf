/*
 * Describes a profile by its key and display name and exposes itself to property grids through
 * ICustomTypeDescriptor. Most descriptor queries go straight to TypeDescriptor with the flag set
 * to true, which reads the class's own metadata without calling back into this implementation.
 * Property queries instead go through GetFilteredProperties, which hides a property marked with
 * DynamicPropertyFilterAttribute unless another property's current value matches. Clone and the
 * protected copy constructor copy the shared fields.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Peldatro.Attributes;

namespace Peldatro.Camera
{
    [Serializable]
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    public class ProfileInfo : ICloneable, ICustomTypeDescriptor
    {
        protected string name;

        /// <summary>
        /// The key "0" marks the default profile; a null ProfileKey matches neither
        /// IsDefaultProfileKey nor IsEmptyProfileKey.
        /// </summary>
        public static readonly string DefaultProfileKey = "0";

        public const string DataRowKey = "Profile";

        /// <summary>
        /// Ключ профиля
        /// </summary>
        [Browsable(false)]
        public virtual string ProfileKey { get; protected set; }

        [Browsable(false)]
        public bool IsDefaultProfileKey
        {
            get { return ProfileKey == DefaultProfileKey; }
        }

        [Browsable(false)]
        public bool IsEmptyProfileKey
        {
            get { return ProfileKey == String.Empty; }
        }

        [Browsable(false)]
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Being a public field rather than a property, it is what the SA1401 suppression on the
        /// class covers; the copy constructor carries it over.
        /// </summary>
        [Browsable(false)]
        public Boolean IsEnable = true;

        /// <summary>
        /// Name starts as String.Empty, so ToString returns an empty string rather than null until
        /// Name is set.
        /// </summary>
        public ProfileInfo(string profileKey)
        {
            ProfileKey = profileKey;
            Name = String.Empty;
        }

        /// <summary>
        /// Writes the name field directly, so a subclass override of the virtual Name setter is not
        /// invoked while copying.
        /// </summary>
        protected ProfileInfo(ProfileInfo profile)
        {
            ProfileKey = profile.ProfileKey;
            name = profile.name;
            IsEnable = profile.IsEnable;
        }

        /// <summary>
        /// Has no base behaviour and throws; a subclass that builds profiles from a dictionary must
        /// override it.
        /// </summary>
        public virtual void CreateProfile(IDictionary values)
        {
            throw new NotImplementedException();
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual String GetDetailedInformation()
        {
            return ToString();
        }

        #region ICloneable Members

        /// <summary>
        /// Returns a plain ProfileInfo, so a subclass that does not override Clone gets back the
        /// base type without its own fields.
        /// </summary>
        public virtual object Clone()
        {
            return new ProfileInfo(this);
        }

        #endregion

        #region ICustomTypeDescriptor implementation

        /// <summary>
        /// Перекрываем GetProperties для фильтрации свойств по DynamicPropertyFilterAttribute
        /// </summary>
        /// <returns>Отфильтрованная коллекция свойств</returns>
        protected virtual PropertyDescriptorCollection GetFilteredProperties(Attribute[] attributes)
        {
            //Получаем коллекцию встроенных descriptors
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this, attributes, true);
            // Starts empty and receives descriptors in their original order, keeping only those
            // that pass the filter.
            PropertyDescriptorCollection newCollection = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

            //Перебираем все descriptors
            foreach (PropertyDescriptor v in pdc)
            {
                bool ok = false;
                bool isdynamic = false;

                //Проверяем какие атрибуты у него есть
                foreach (Attribute a in v.Attributes)
                {
                    //нас интересуют атрибуты типа DynamicPropertyFilterAttribute
                    if (a is DynamicPropertyFilterAttribute)
                    {
                        // Any filter attribute makes the property conditional; a property without
                        // one is always kept.
                        isdynamic = true;

                        //пробуем привести атрибут к типу DynamicPropertyFilterAttribute
                        DynamicPropertyFilterAttribute dynAttr = a as DynamicPropertyFilterAttribute;

                        //если получилось ищем в pdc свойство, по которому происходит фильтрация
                        PropertyDescriptor otherDesc = pdc[dynAttr.PropertyName];

                        //если значение этого свойства входит в ShowOn, то текущий descriptor оставляем в коллекции
                        // dynAttr.ShowOn - строка тригеро при вхождении, которой это свойтво добавляется
                        if (dynAttr.ShowOn.IndexOf(otherDesc.GetValue(this).ToString()) > -1)
                        {
                            // One match is enough: with several filter attributes the property
                            // stays if any of them matches. The other property's value is turned
                            // into text with ToString and searched for in ShowOn.
                            ok = true;
                        }
                    }
                }

                // a также если это не DynamicProperty
                if (!isdynamic || ok)
                    newCollection.Add(v);
            }

            return newCollection;
        }

        #region Misc implementation details
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors", Justification = "Reviewed. Suppression is OK here.")]
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }
        /// <summary>
        /// The filtered descriptors come from this instance, so it owns every property they read.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        #endregion

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetFilteredProperties(attributes);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Filters with an empty attribute array, so no attribute restricts which properties
            // are considered before filtering.
            return GetFilteredProperties(new Attribute[0]);
        }
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        #endregion
    }
}
