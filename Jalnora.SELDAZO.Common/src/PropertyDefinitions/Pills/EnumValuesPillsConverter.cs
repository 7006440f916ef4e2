/*
 * Converts an EnumValuesPills value to and from text holding a JSON array of EnumValuePill
 * objects, using Json.NET. Only plain string, KMString and StringStorage are accepted in either
 * direction. Blank text reads as null, and writing emits only the Pills list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Common.Properties;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public class EnumValuesPillsConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value or text such as "   " returns null, so a blank stored value yields no
            // EnumValuesPills object.
            if (value == null || value.ToString().Trim() == "")
            {
                return null;
            }
            if (value is string || value is KMString || value is StringStorage)
            {
                // Non-array or malformed JSON makes DeserializeObject throw, and the exception
                // leaves this method.
                if (!string.IsNullOrEmpty(value.ToString()))
                    return new EnumValuesPills(JsonConvert.DeserializeObject<List<EnumValuePill>>(value.ToString()));
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage))
            {
                if (value is EnumValuesPills)
                {
                    // Each pill is written with the JSON keys fixed by the attributes on
                    // EnumValuePill.
                    string res = JsonConvert.SerializeObject((value as EnumValuesPills).Pills);
                    if (destinationType == typeof(string))
                        return res;
                    if (destinationType == typeof(KMString))
                        return new KMString(res);
                    if (destinationType == typeof(StringStorage))
                        return new StringStorage(res);
                }
            }
            // A null value, a different value type or an unsupported destination all yield the
            // literal text "[]".
            return "[]";
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(KMString) || sourceType == typeof(StringStorage);
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage);
        }
    }

}
