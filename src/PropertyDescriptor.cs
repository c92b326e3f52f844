using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Linq;
using System.Reflection;

namespace ToolFramework
{
  /// <summary>
  /// This is a type converter used to grab the list of available standard
  /// values that we have.
  /// </summary>
  public class StandardValuesTypeConverter : System.ComponentModel.TypeConverter
  {
    /// <summary>
    /// Can we convert from a string type?
    /// </summary>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // Strings are passed through unchanged; the editable list comes from GetStandardValues in
      // derived converters.
      if (sourceType == typeof(string)) return true;
      return base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Convert from string type to our value format.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string) return value;
      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Can we convert to string type?
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string)) return true;
      return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Convert from our value type to string type.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string) && value is string) return value;
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Do we support a standard set of values?
    /// </summary>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    /// <summary>
    /// Is this value set explicit?
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      // Returning false lets the user type a value that is not among the standard values.
      return false;
    }
  }

  /// <summary>
  /// Helper class to manage a custom string list attribute.
  /// </summary>
  public class StringListConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
        return true;

      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        List<string> stringList = ConvertStringList((string)value);

        // With several objects selected, the parsed list is also written straight into each of
        // them.
        if (context != null && context.Instance is Array)
        {
          // Loop through all of the instances of this object and assign it the validated string 
          // list. Valid strings are parsed to make sure there is no garbage.
          object[] objArray = context.Instance as object[];
          for (int i = 0; i < objArray.Length; i++)
          {
            PropertyDescriptorCollection descriptorCollection = TypeDescriptor.GetProperties(objArray[i]);
            PropertyDescriptor descriptor = descriptorCollection.Find(context.PropertyDescriptor.Name, false);
            // Each object gets the same list instance, so a later change to one object's list
            // shows up in the others.
            descriptor.SetValue(objArray[i], stringList);
          }
          return stringList;
        }
        else
        {
          return stringList;
        }
      }

      return base.ConvertFrom(context, culture, value);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
        return true;

      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        // With a multi-selection, the text shown is the union of all lists, without duplicates, in
        // first-seen order; e.g. {a,b} and {b,c} show as "a, b, c".
        if (context != null && context.Instance is Array)
        {
          // We only support emitting strings that are shared through the array
          // of objects.

          PropertyDescriptorCollection properties;
          PropertyDescriptor finalProperty;
          object[] objArray = context.Instance as object[];

          List<string> sharedSubset = new List<string>();
          for (int i = 0; i < objArray.Length; i++)
          {
            properties = TypeDescriptor.GetProperties(objArray[i]);
            finalProperty = properties.Find(context.PropertyDescriptor.Name, false);
            // Assumes every selected object returns a non-null List<string> for this property
            // name.
            List<string> thisInstanceList = (List<string>)(finalProperty.GetValue(objArray[i]));

            sharedSubset.AddRange(thisInstanceList);
          }

          return ConvertStringList(sharedSubset.Distinct());
        }
        else if (value is List<string>)
        {
          return ConvertStringList((List<string>)value);
        }
      }

      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Joins with ", "; an empty sequence gives "". An empty first entry adds no separator, because
    /// the length check sees nothing yet.
    /// </summary>
    public static string ConvertStringList(IEnumerable<string> stringList)
    {
      string val = "";

      foreach (string s in stringList)
      {
        if (val.Length > 0)
        {
          val += ", ";
        }

        val += s;
      }

      return val;
    }

    /// <summary>
    /// Splits on commas, trims, and drops blanks, so " a, ,b ," gives [a, b]. Entries cannot
    /// contain commas.
    /// </summary>
    public static List<string> ConvertStringList(string stringList)
    {
      List<String> entries = stringList.Split(',').ToList<string>();

      // Trim the whitespace around the entries.
      for (int i = 0; i < entries.Count; i++)
      {
        entries[i] = entries[i].Trim();
      }

      // Remove empty strings.
      entries.RemoveAll(s => s.Length == 0);

      return entries;
    }
  }
}
