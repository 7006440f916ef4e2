/*
 * Enum converter that converts only between enums and strings. Incoming text is matched against
 * the public field names of _EnumType. Outgoing values are shown by their Description attribute
 * text when they have one, else by their name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public partial class SELDAZOEnumConverter : EnumConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null and non-string input both give null rather than an exception.
            if (value == null)
                return null;

            if (value.GetType() != typeof(string))
                return null;

            // Names are compared with ==, so matching is ordinal and case-sensitive: "red" does
            // not match a field "Red" and gives null. A match returns the field name string
            // itself, not an enum value.
            FieldInfo[] fields = _EnumType.GetFields();
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].Name == value.ToString())
                    return fields[i].Name;
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                return null;

            if (destinationType != typeof(string))
                return null;

            // The field named by the value's ToString is looked up on its runtime type, and its
            // DescriptionAttribute is read without inheritance.
            DescriptionAttribute[] attributeArray = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributeArray.Length > 0)
                return attributeArray[0].Description;

            // With no description, the display text falls back to the plain name.
            return value.ToString();
        }
    }
}
