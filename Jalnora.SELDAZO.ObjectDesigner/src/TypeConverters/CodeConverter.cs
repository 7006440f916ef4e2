/*
 * Lets designer property grids edit a Code value as plain text. A string becomes a new Code, a
 * Code turns back into its StrCode string, and any other type is refused.
 */
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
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

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value passes through as null instead of becoming a Code with no text.
            if (value == null)
                return null;

            if (value.GetType() == typeof(string))
                return new Code((string)value);

            throw new NotSupportedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // This check comes before the destination check, so a null value converts to null
            // whatever destination type is asked for.
            if ((Code)value == null)
                return null;

            if (destinationType == typeof(string))
                return ((Code)value).StrCode;

            throw new NotSupportedException();
        }
    }
}
