/*
 * Converts enumeration values to and from strings: a string is matched against the field names of
 * _EnumType, and a value is shown as its DescriptionAttribute text, or as its own name when it has
 * none.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public partial class K2BEnumConverter : EnumConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Unknown names and non-string inputs give null rather than throwing.
            FieldInfo[] flds = _EnumType.GetFields();
            if (value == null)
            {
                return null;
            }
            if (value.GetType() == typeof(string))
            {
                for (int i = 0; i < flds.Length; i++)
                {
                    FieldInfo field = flds[i];
                    // String equality is ordinal and case-sensitive, so "red" does not match a
                    // field named Red; the name itself is returned, not an enum value.
                    if (field.Name == value.ToString())
                        return field.Name;
                }
                return null;
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != null && (destinationType == typeof(string)))
            {
                // The value must be non-null; its ToString must name a declared field, whose first
                // DescriptionAttribute supplies the display text.
                object[] objAttrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (objAttrs.Length == 0)
                    return value.ToString();
                else
                    return ((DescriptionAttribute)objAttrs[0]).Description;

            }

            // Any destination other than string gives null.
            return null;
        }
    }
}
