using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ToolFramework
{
  /// <summary>
  /// Exposes a list of CustomProperty entries to a property grid as if each were a real property of
  /// this object, ahead of the object's own properties.
  /// </summary>
  public class Custom_Properties : ICustomTypeDescriptor
  {
    #region Private Members

    /// <summary>
    /// List
    /// </summary>
    private List<object> List = new List<object>();

    #endregion

    #region Properties

    /// <summary>
    /// Indexer
    /// </summary>
    public CustomProperty this[int index]
    {
      // The cast throws InvalidCastException if a non-CustomProperty was ever stored, since the
      // backing list holds plain objects.
      get { return ((CustomProperty)List[index]); }
      set { List[index] = value; }
    }

    #endregion


    #region Methods

    /// <summary>
    /// Add CustomProerty
    /// </summary>
    public int Add(CustomProperty value)
    {
      List.Add(value);

      // Returns the index of the appended entry, which is always the last slot.
      return List.Count - 1;
    }

    /// <summary>
    /// Find CustomProerty
    /// </summary>
    public int IndexOf(CustomProperty value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Insert CustomProerty
    /// </summary>
    public void Insert(int index, CustomProperty value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Remove CustomProperty
    /// </summary>
    public void Remove(CustomProperty value)
    {
      List.Remove(value);
    }

    /// <summary>
    /// Contains CustomProperty
    /// </summary>
    public bool Contains(CustomProperty value)
    {
      return (List.Contains(value));
    }

    /// <summary>
    /// Get Count Of CustomProperty
    /// </summary>
    [Browsable(false)]
    public int Count
    {
      get { return List.Count; }
    }

    #endregion

    #region ICustomTypeDescriptor interface definitions

    public String GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public AttributeCollection GetAttributes()
    {
      return TypeDescriptor.GetAttributes(this, true);
    }

    public String GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public PropertyDescriptor GetDefaultProperty()
    {
      return TypeDescriptor.GetDefaultProperty(this, true);
    }

    public Object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    public EventDescriptorCollection GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }


    //  Note that most of the code for this class is right here.
    /// <summary>
    /// Called to get the properties of this type.  Returns a descriptor for each
    /// custom property, followed by the native properties of this object.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      // First get the default collection.
      PropertyDescriptorCollection internalProperties = TypeDescriptor.GetProperties(this, true);

      // Create a new collection and copy the CustomPropertyDescriptors to it.
      PropertyDescriptorCollection propCollection = new PropertyDescriptorCollection(new PropertyDescriptor[] { });

      // Custom entries are emitted in list order, so the grid shows them in the order they were
      // added or inserted.
      for (int i = 0; i < Count; i++)
      {
        CustomProperty thisProp = this[i];
        // An entry carrying reflection info is described through its PropertyInfo, with the stored
        // value as the target; otherwise the entry itself supplies name and value.
        if (thisProp.PropertyInfo != null)
        {
          propCollection.Add(new PropertyInfoDescriptor(thisProp.PropertyInfo, thisProp.Value, attributes));
        }
        else
        {
          propCollection.Add(new CustomPropertyDescriptor(ref thisProp, attributes));
        }
      }

      // Add the native properties as well.
      for (int i = 0; i < internalProperties.Count; i++)
        propCollection.Add(internalProperties[i]);

      // The custom entries come before the native properties, and a name present in both is not
      // removed, so the grid can show it twice.
      return propCollection;
    }

    public PropertyDescriptorCollection GetProperties()
    {
      return TypeDescriptor.GetProperties(this, true);
    }

    /// <summary>
    /// Every descriptor, custom or native, resolves against this object as its owner.
    /// </summary>
    public Object GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    #endregion
  }
}
