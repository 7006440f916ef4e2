// Stand-in for the host IDE SDK: converter of object references to and from their key text.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectReferenceConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || sourceType == typeof(StringStorage) || sourceType == typeof(EntityKey) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is EntityKey key)
                return new KBObjectReference(key);
            if (value is StringStorage storage)
                value = storage.Value;
            if (value is string s)
            {
                if (string.IsNullOrEmpty(s))
                    return KBObjectReference.None;
                if (EntityKey.TryParse(s, out EntityKey parsed))
                    return new KBObjectReference(parsed);
                KBModel model = (context as TypeDescriptorContext)?.Model;
                if (KBObjectNameKey.TryParse(s, model, out KBObjectNameKey nameKey))
                    return new KBObjectReference(nameKey);
                return KBObjectReference.None;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is KBObjectReference r)
                return r.EntityKey.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
