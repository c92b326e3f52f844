/*
 * Adapts values to the System.ComponentModel PropertyDescriptor model so descriptor-based property
 * editors can show and edit them. CustomProperty is a mutable holder of a name, category,
 * description, value and read-only and visible flags. CustomPropertyDescriptor exposes one such
 * holder and reads and writes its Value directly. PropertyInfoDescriptor instead wraps a reflected
 * property of a fixed object and takes its description and category from attributes. Both
 * descriptors ignore the component argument of GetValue and SetValue and act on what they captured
 * at construction.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ToolFramework
{
    public class CustomProperty
    {
        private string m_name        = "";
        private string m_category    = "";
        private string m_description = "";
        private object m_value       = null;
        private bool m_bReadOnly     = false;
        private bool m_bVisible      = true;

        /// <summary>
        /// Reflected property, set only by the first constructor or the setter; the descriptors
        /// here do not read it.
        /// </summary>
        PropertyInfo m_propInfo      = null;

        /// <summary>
        /// Stores the instance as the value and leaves name, category and description empty.
        /// </summary>
        public CustomProperty(PropertyInfo propInfo, object instance)
        {
            m_propInfo = propInfo;
            m_value = instance;
        }

        public CustomProperty(string name, string category, string description, object value)
        {
            m_name = name;
            m_category = category;
            m_description = description;
            m_value = value;
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public bool IsReadOnly
        {
            get { return m_bReadOnly; }
            set { m_bReadOnly = value; }
        }

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public bool IsVisible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }

        public string Category
        {
            get { return m_category; }
            set { m_category = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public PropertyInfo PropertyInfo
        {
            get { return m_propInfo; }
            set { m_propInfo = value; }
        }
    }

    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        CustomProperty m_property;

        /// <summary>
        /// The descriptor's Name is fixed from property.Name at this point; a later rename changes
        /// only DisplayName.
        /// </summary>
        public CustomPropertyDescriptor(ref CustomProperty property, Attribute[] attrs)
            : base(property.Name, attrs) 
        {
            m_property = property;
        }

        public override Type ComponentType
        {
            // Returns null, as the descriptor is not bound to a component type.
            get { return null; }
        }

        public override Type PropertyType
        {
            // Taken from the runtime type of Value, so Value must be non-null whenever this is
            // read.
            get { return m_property.Value.GetType(); }
        }

        public override bool IsReadOnly
        {
            get { return m_property.IsReadOnly; }
        }

        public override string Description
        {
            get { return m_property.Description; }
        }

        public override string Category
        {
            get { return m_property.Category; }
        }

        public override string DisplayName
        {
            get { return m_property.Name; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
            
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override void SetValue(object component, object value)
        {
            // The component argument is ignored; the value goes into the wrapped CustomProperty.
            m_property.Value = value;
        }

        public override object GetValue(object component)
        {
            return m_property.Value;
        }
    }

    public class PropertyInfoDescriptor : PropertyDescriptor
    {
        PropertyInfo m_propertyInfo;
        object m_instance;

        /// <summary>
        /// instance is the object whose property is read and written on every GetValue and
        /// SetValue.
        /// </summary>
        public PropertyInfoDescriptor(PropertyInfo propertyInfo, object instance, Attribute[] attrs)
            : base(propertyInfo.Name, attrs)
        {
            m_propertyInfo = propertyInfo;
            m_instance = instance;
        }

        public override Type ComponentType
        {
            get { return null; }
        }

        public override Type PropertyType
        {
            get { return m_propertyInfo.PropertyType; }
        }

        public override bool IsReadOnly
        {
            // A property without a setter is reported as read-only.
            get { return (!m_propertyInfo.CanWrite); }
        }

        public override string Description
        {
            get
            {
                // Inherited attributes are included; the first DescriptionAttribute found wins,
                // and null is returned when there is none.
                object[] attributes = m_propertyInfo.GetCustomAttributes(true);
                foreach (object attribute in attributes)
                {
                    if (attribute is DescriptionAttribute)
                    {
                        return (attribute as DescriptionAttribute).Description;
                    }
                }
                return null;
            }
        }

        public override string Category
        {
            get
            {
                // Same scan as Description, but for CategoryAttribute.
                object[] attributes = m_propertyInfo.GetCustomAttributes(true);
                foreach (object attribute in attributes)
                {
                    if (attribute is CategoryAttribute)
                    {
                        return (attribute as CategoryAttribute).Category;
                    }
                }
                return null;
            }
        }

        public override string DisplayName
        {
            get { return m_propertyInfo.Name; }
        }

        /// <summary>
        /// Reset is not supported, and ShouldSerializeValue likewise reports nothing to serialize.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {

        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override void SetValue(object component, object value)
        {
            // Writes through reflection to the captured instance; the null index argument is for a
            // non-indexed property.
            m_propertyInfo.SetValue(m_instance, value, null);
        }

        public override object GetValue(object component)
        {
            return m_propertyInfo.GetValue(m_instance, null);
        }
    }
}
