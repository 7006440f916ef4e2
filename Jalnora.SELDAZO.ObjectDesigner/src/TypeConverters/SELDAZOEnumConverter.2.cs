/*
 * Converts enum members to and from text for property editing, and handles strings only. Reading
 * text, ConvertFrom returns the name of a matching field of _EnumType rather than an enum value.
 * Writing, ConvertTo shows a member's Description attribute text when it has one, and its name
 * otherwise.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using System.Globalization;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public partial class SELDAZOEnumConverter : EnumConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null) { return null; }
            // Input that is not a string gives null instead of throwing.
            if (value.GetType() != typeof(string))
            {
                return null;
            }

            // try to find an "editorframwork string"
            FieldInfo[] fi = _EnumType.GetFields();
            // The name comparison is case-sensitive, so "red" does not match a member named Red.
            foreach (FieldInfo field in fi)
            {
                if (field.Name == value.ToString())
                {
                    // The matched name is returned as a string, not as an enum value.
                    return field.Name;
                }

            }

            // Text that matches no field name converts to null.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != null && destinationType == typeof(string))
            {
                // The value's ToString gives the member name, which is used to find its field and
                // read the attributes on that field. For example, Red marked [Description("Bright
                // red")] gives "Bright red".
                DescriptionAttribute[] attributes =
                (DescriptionAttribute[])value.GetType()
                    .GetField(value.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length == 0)
                {
                    // With no Description attribute the plain member name is shown, so an unmarked
                    // Red gives "Red".
                    return value.ToString();   
                }
                //get attribute description
                return attributes[0].Description;
            }
            else
            {
                // Any destination type other than string gives null.
                return null;
            }
        }
    }
}
