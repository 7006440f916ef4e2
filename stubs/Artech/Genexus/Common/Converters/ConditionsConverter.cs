// Stand-in for the host IDE SDK: converter of condition values: text becomes a ConditionType of the edited object.
using System;
using System.ComponentModel;
using System.Globalization;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common.Converters
{
    public class ConditionsConverter : ParseableStringConverter
    {
        public ConditionsConverter() { }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || sourceType == typeof(KMString) || sourceType == typeof(StringStorage) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string data = value is string s ? s : value is KMString km ? km.Data : value is StringStorage ss ? ss.Value : null;
            if (data == null)
                return base.ConvertFrom(context, culture, value);
            return new ConditionType(GetParentFromContext(context), data);
        }
    }
}
