/*
 * Converts between enum values and strings for property editors, accepting string as the only
 * source type and the only target type. Converting from a string checks it against the public
 * field names of _EnumType and returns the matching name as a string, not as an enum value, or
 * null when nothing matches. Converting to a string finds the enum field named by the value and
 * returns the text of its DescriptionAttribute, falling back to the plain name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.Design;

namespace Jalnora.SELDAZO.ObjectDesigner.TypeConverters
{
    public partial class K2BEnumConverter : EnumConverter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            // Null or non-string input yields null rather than an exception.
            if (value == null)
                return null;
            if (value.GetType() != typeof(string))
                return null;
            // Matching is exact and case-sensitive: "Red" matches a field Red, but "red" falls
            // through and returns null.
            foreach (FieldInfo field in this._EnumType.GetFields())
            {
                if (field.Name == value.ToString())
                {
                    return field.Name;
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            // A null or non-string destination returns null instead of deferring to the base
            // converter.
            if (destinationType == null)
            {
                return null;
            }

            if (destinationType != typeof(string))
            {
                return null;
            }

            // Finds the enum member by its name; for a value Color.Red this is the field Red.
            var fieldInfo = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])(fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false));

            // A member without a DescriptionAttribute shows its own name; otherwise the first
            // attribute wins, so [Description("Dark red")] gives "Dark red". ConvertFrom matches
            // names only, so that text is not accepted back unless it equals the name.
            if (attributes.Length == 0)
            {
                return value.ToString();
            }
            
            return attributes[0].Description;
        }
    }
}
