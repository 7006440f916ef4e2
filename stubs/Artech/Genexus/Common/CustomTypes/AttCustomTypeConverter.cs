// Stand-in for the host IDE SDK: converts a type text ("Type[.Level], Module") to an AttCustomType and back.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Artech.Genexus.Common.CustomTypes
{
    public class AttCustomTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string s ? new AttCustomType(s) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is AttCustomType t ? t.TypeString : base.ConvertTo(context, culture, value, destinationType);
    }
}
