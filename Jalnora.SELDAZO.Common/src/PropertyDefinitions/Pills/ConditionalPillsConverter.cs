/*
 * Converts a ConditionalPills value to and from its stored text form, a JSON array of
 * ConditionalPill objects, using Json.NET. Plain string, KMString and StringStorage are the only
 * source and target types accepted. Reading turns blank text into null, and writing serializes
 * only the Pills list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Common.Properties;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public class ConditionalPillsConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null input or text that is only whitespace, such as "  ", gives null rather than an
            // empty ConditionalPills object.
            if (value == null || value.ToString().Trim() == "")
            {
                return null;
            }
            if (value is string || value is KMString || value is StringStorage)
            {
                // The text must be a JSON array of pill objects. Malformed JSON makes JsonConvert
                // throw out of this method.
                if (!string.IsNullOrEmpty(value.ToString()))
                    return new ConditionalPills(JsonConvert.DeserializeObject<List<ConditionalPill>>(value.ToString()));
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage))
            {
                if (value is ConditionalPills)
                {
                    // Only the Pills list is serialized, so the stored form is a bare JSON array
                    // such as [{...},{...}].
                    string res = JsonConvert.SerializeObject((value as ConditionalPills).Pills);
                    if (destinationType == typeof(string))
                        return res;
                    if (destinationType == typeof(KMString))
                        return new KMString(res);
                    if (destinationType == typeof(StringStorage))
                        return new StringStorage(res);
                }
            }
            // Any value that is not a ConditionalPills, including null, and any other destination
            // type both produce the literal "[]".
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
