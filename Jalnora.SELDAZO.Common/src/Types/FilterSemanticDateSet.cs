/*
 * Describes the date ranges a filter offers and stores them as one JSON object. The three values
 * are a default set name, a list of manually defined SemanticDateRange entries and a default range
 * name. FilterSemanticDateSetConverter moves the three properties through the nested
 * DeserializationDummyClass, which carries the JSON key names. FilterSemanticDateSet itself
 * therefore has no JSON attributes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(FilterSemanticDateSetConverter))]
    public class FilterSemanticDateSet
    {
        public FilterSemanticDateSet()
        {
        }

        public FilterSemanticDateSet(string defaultSetName, List<SemanticDateRange> manuallyDefinedRanges, string defaultRangeName)
        {
            DefaultSetName = defaultSetName;
            ManuallyDefinedRanges = manuallyDefinedRanges;
            DefaultRangeName = defaultRangeName;
        }
        /// <summary>
        /// These properties have no JsonProperty names; their stored keys are defined only on
        /// DeserializationDummyClass in the converter.
        /// </summary>
        public string DefaultSetName { get; set; }
        public List<SemanticDateRange> ManuallyDefinedRanges { get; set; }
        public string DefaultRangeName { get; set; }
    }

    public class FilterSemanticDateSetConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null or whitespace text yields null instead of an object.
            if (value == null || value.ToString().Trim() == "")
                return null;
            if (value is string || value is KMString || value is StringStorage)
            {
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    // Expects an object such as
                    // {"defaultSetName":"Default","manuallyDefinedRanges":[],"defaultRangeName":"Today"}.
                    // A missing key leaves the matching property null. The range entries use the
                    // SemanticDateRange keys.
                    DeserializationDummyClass deserialized=JsonConvert.DeserializeObject<DeserializationDummyClass>(value.ToString());
                    return new FilterSemanticDateSet(deserialized.DefaultSetName, deserialized.ManuallyDefinedRanges, deserialized.DefaultRangeName);
                }
            }
            return null;
        }

        //END ConvertFrom

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage))
            {
                if (value is FilterSemanticDateSet)
                {
                    FilterSemanticDateSet filter = value as FilterSemanticDateSet;
                    // The range list reference is handed over unchanged. Serializing the
                    // intermediate object keeps the written keys identical to the ones ConvertFrom
                    // reads.
                    string jsonString = JsonConvert.SerializeObject(new DeserializationDummyClass {DefaultSetName = filter.DefaultSetName, DefaultRangeName = filter.DefaultRangeName, ManuallyDefinedRanges = filter.ManuallyDefinedRanges });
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
            // Any value that is not a FilterSemanticDateSet, or any other destination type,
            // returns null.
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

        /// <summary>
        /// The camelCase keys for both reading and writing are defined in this one place.
        /// </summary>
        private class DeserializationDummyClass
        {
            [JsonProperty("defaultSetName")]
            public string DefaultSetName { get; set; }

            [JsonProperty("manuallyDefinedRanges")]
            public List<SemanticDateRange> ManuallyDefinedRanges { get; set; }

            [JsonProperty("defaultRangeName")]
            public string DefaultRangeName { get; set; }
        }
    }
}
