// Stand-in for the host IDE SDK: the converter of a list of object references to and from its text (keys separated by ';').
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Artech.Udm.Framework;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectReferenceCollectionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                var result = new KBObjectReferenceCollection();
                foreach (string part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    if (EntityKey.TryParse(part.Trim(), out EntityKey key))
                        result.Add(new KBObjectReference(key));
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is KBObjectReferenceCollection list)
                return string.Join(";", list.Select(r => r.EntityKey.ToString()));
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
