/*
 * Converts between Code and string in both directions for the type descriptor system, accepting
 * string as the only source and target type.
 */
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common
{
    public class CodeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A null input converts to null rather than to a Code holding null.
            if (value == null)
                return null;
            string str = value as string;
            if (str != null)
                return new Code(str);
            // Any non-null input that is not a string, for example an int, is rejected here.
            throw new NotSupportedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {	
            if ((Code)value == null)
                return null;	
            // The only supported target is string, which gives back the wrapped StrCode unchanged.
            if (destinationType == typeof(string))
                return (value as Code)?.StrCode;
            throw new NotSupportedException();
        }
    }
}
