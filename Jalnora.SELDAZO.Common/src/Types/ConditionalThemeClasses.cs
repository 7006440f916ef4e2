/*
 * Holds a list of condition and class-name pairs and stores it as a JSON array.
 * ConditionalThemeClassesConverter deserializes string, KMString or StringStorage text into that
 * list. It also serializes the list back to any of those three forms. The JSON keys come from the
 * JsonProperty attributes on ConditionalThemeClass.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using System.ComponentModel;
using Artech.Common.Properties;
using System.Globalization;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(ConditionalThemeClassesConverter))]
    public class ConditionalThemeClasses
    {
        public List<ConditionalThemeClass> ConditionalClasses { get; set; }
        public ConditionalThemeClasses(List<ConditionalThemeClass> conditionalClasses)
        {
            ConditionalClasses = conditionalClasses;
        }
    }

    public class ConditionalThemeClass
    {
        /// <summary>
        /// Each stored element has the shape {"condition": ..., "className": ...}, for example
        /// [{"condition":"&amp;A &gt; 0","className":"Highlight"}].
        /// </summary>
        [JsonProperty("condition")]
        public string Condition { get; set; }

        [JsonProperty("className")]
        public string ClassName { get; set; }
        /// <summary>
        /// The parameterless constructor lets Json.NET create elements while deserializing.
        /// </summary>
        public ConditionalThemeClass() { }

        public ConditionalThemeClass(string condition, string className)
        {
            Condition=condition;
            ClassName=className;
        }
    }

    public class ConditionalThemeClassesConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null or whitespace text yields null instead of an object. JSON text null yields an
            // object whose list is null.
            if (value == null || value.ToString().Trim() == "")
                return null;
            if (value is string || value is KMString || value is StringStorage)
            {
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    return new ConditionalThemeClasses(JsonConvert.DeserializeObject<List<ConditionalThemeClass>>(value.ToString()));
                }
            }

            return null;
        }
        //END ConvertFrom

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage))
            {
                if (value is ConditionalThemeClasses)
                {
                    // Only the list is serialized, not the wrapper, so the output is the bare
                    // array ConvertFrom expects. A null list serializes as null.
                    string jsonString = JsonConvert.SerializeObject((value as ConditionalThemeClasses).ConditionalClasses);
                    if (destinationType == typeof(string))
                    {
                        return jsonString;
                    }
                    if (destinationType == typeof(KMString))
                    {
                        return new KMString(jsonString);
                    }
                    if (destinationType == typeof(StringStorage))
                    {
                        return new StringStorage(jsonString);
                    }
                }
            }
            // Reached when the value is not a ConditionalThemeClasses or the destination is not
            // one of the three text types.
            return null;

        }
        // END ConvertTo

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
