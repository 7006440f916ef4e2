/*
 * Converts between strings and enum members. Reading a string yields the matching field name of
 * _EnumType. Writing a value yields its DescriptionAttribute text, or its name if there is none.
 * Only string is reported as a convertible type in either direction.
 */
using System;
using System.ComponentModel;
using System.Globalization;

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

        /// <summary>
        /// The result is the field name as a string, not an enum value. Input "Red" returns "Red",
        /// while "red", unknown names and non-string input all return null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                if (value.GetType() == typeof(string))
                {
                    var fieldInfos = _EnumType.GetFields();

                    for (int i = 0; i < fieldInfos.Length; i++)
                    {
                        var fi = fieldInfos[i];

                        // String.Equals here is ordinal and case-sensitive.
                        if (String.Equals(fi.Name, value.ToString()))
                        {
                            return fi.Name;
                        }
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != null)
            {
                if (destinationType == typeof(string))
                {
                    // Looks up the enum field named by the value. A member marked
                    // [Description("Big")] shows "Big"; an unmarked one falls through to its name.
                    var attribs = (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attribs.Length > 0)
                    {
                        return attribs[0].Description;
                    }

                    return value.ToString();
                }
                // Non-string targets return null rather than deferring to the base converter.
                return null;
            }

            return null;
        }
    }
}
