// Stand-in for the host IDE SDK: converts a list of values with descriptions from and to its text.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Artech.Genexus.Common.CustomTypes
{
    public class CT_GXTXVAL_TypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => value is string s ? new CT_GXTXVAL_type(s) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => destinationType == typeof(string) && value is CT_GXTXVAL_type t ? t.ToString() : base.ConvertTo(context, culture, value, destinationType);
    }
}
