/*
 * Converts between strings and the names of an enum's fields for property grids and similar
 * designers. Only string is accepted in either direction. Reading a string yields the matching
 * field name, not an enum value. Writing uses a field's Description attribute text when it has one
 * and falls back to the field's name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public partial class K2BEnumConverter : EnumConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            //Evaluate the sourceType to be assigned. In this example we evaluate strings
            return sourceType == typeof(string);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            //Evaluate the destinationType to be assigned. In this example we evaluate strings
            return destinationType == typeof(string);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A null value, a non-string value, or a string that matches no field all give null.
            if (value != null)
            {
                if (value.GetType() != typeof(string))
                {
                    return null;
                }
                // Names are compared with exact, case-sensitive string equality, so "red" does not
                // match a field named "Red".
                FieldInfo[] fi = _EnumType.GetFields();
                for (int i = 0; i < fi.Length; i++)
                {
                    FieldInfo tempType = fi[i];
                    if (tempType.Name == value.ToString())
                    {
                        return tempType.Name;
                    }
                }
                return null;
            }

            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Finds the field named by the value's ToString on the value's own runtime type,
                // so Color.Red yields the Description attributes of the Red field; inherited
                // attributes are not searched.
                DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
                return value.ToString();
            }

            return null;
        }
    }
}
