/*
 * Converts between enum members and their display text. Parsing accepts a string only when it
 * exactly matches a public field name of _EnumType. Display text comes from the member's
 * DescriptionAttribute when it has one, and otherwise from the member name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public partial class SELDAZOEnumConverter : EnumConverter
    {
        #region EnumConverter Overrides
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
            if (value != null)
            {
                if (value.GetType() == typeof(string))
                {
                    // The comparison is case-sensitive, so "red" does not match a member named
                    // Red.
                    FieldInfo[] EnumFields = _EnumType.GetFields();
                    foreach (FieldInfo EnumField in EnumFields)
                    {
                        if (EnumField.Name == value.ToString())
                        {
                            return EnumField.Name;
                        }
                    }
                    // A string that matches no field name gives null rather than an exception.
                    return null;
                }
            }

            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Finds the field named by value's ToString, so a member Red marked
                // [Description("Red colour")] is shown as "Red colour".
                DescriptionAttribute[] Attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                // When there is no description, the member name itself is shown.
                if (Attributes.Length == 0) { return value.ToString(); }
                return Attributes[0].Description;
            }

            // Any other target type gives null, in line with CanConvertTo accepting only string.
            return null;
        }
        #endregion
    }
}
