/*
 * Defines named sets of semantic date ranges and stores a collection of sets as JSON. Each range
 * is an internal name plus description, from and to expressions kept as text.
 * DefaultSemanticDateRangeSetCollectionConverter reads the JSON from string, KMString or
 * StringStorage into the collection, and writes the collection's list back to those forms. The
 * keys come from the JsonProperty names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.Types
{
    public class SemanticDateRange
    {
        /// <summary>
        /// Parameterless constructors here and on the set let Json.NET build the objects during
        /// deserialization.
        /// </summary>
        public SemanticDateRange()
        {
        }
        public SemanticDateRange(string internalName, string descriptionExpression, string rangeFromExpression, string rangeToExpression)
        {
            InternalName = internalName;
            DescriptionExpression = descriptionExpression;
            RangeFromExpression = rangeFromExpression;
            RangeToExpression = rangeToExpression;
        }        
        [JsonProperty("internalName")]
        public string InternalName { get; set; }
        [JsonProperty("descriptionExpression")]
        public string DescriptionExpression { get; set; }        
        /// <summary>
        /// The JSON key is fromExpression, not the property name. Stored text must use these keys,
        /// so changing a JsonProperty name changes the format.
        /// </summary>
        [JsonProperty("fromExpression")]
        public string RangeFromExpression { get; set; }
        [JsonProperty("toExpression")]
        public string RangeToExpression { get; set; }        
    }

    public class DefaultSemanticDateRangeSet
    {
        public DefaultSemanticDateRangeSet()
        {
        }

        public DefaultSemanticDateRangeSet(string name, List<SemanticDateRange> ranges)
        {
            Name = name;
            Ranges = ranges;
        }

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("ranges")]
        public List<SemanticDateRange> Ranges { get; set; }
    }

    [TypeConverter(typeof(DefaultSemanticDateRangeSetCollectionConverter))]
    public class DefaultSemanticDateRangeSetCollection
    {
        /// <summary>
        /// A new collection starts with an empty list, while the other constructor keeps whatever
        /// list it is given, including null.
        /// </summary>
        public DefaultSemanticDateRangeSetCollection()
        {
            DefaultSets = new List<DefaultSemanticDateRangeSet>();
        }
        public DefaultSemanticDateRangeSetCollection(List<DefaultSemanticDateRangeSet> defaultSets)
        {
            DefaultSets = defaultSets;
        }
        public List<DefaultSemanticDateRangeSet> DefaultSets { get; set; }
    }
    public class DefaultSemanticDateRangeSetCollectionConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Blank input gives null. Other text must be a JSON array of sets, such as
            // [{"name":"Default","ranges":[{"internalName":"Today","descriptionExpression":"","fromExpression":"","toExpression":""}]}].
            if (value == null || value.ToString().Trim() == "")
                return null;
            if (value is string || value is KMString || value is StringStorage)
            {
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    // JSON text null reaches the list constructor as null, so DefaultSets is null
                    // rather than the empty list the parameterless constructor gives.
                    return new DefaultSemanticDateRangeSetCollection(JsonConvert.DeserializeObject<List<DefaultSemanticDateRangeSet>>(value.ToString()));
                }
            }

            return null;
        }

        //END ConvertFrom

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage))
            {
                if (value is DefaultSemanticDateRangeSetCollection)
                {
                    // Only DefaultSets is serialized, so the output is the bare array ConvertFrom
                    // reads.
                    string jsonString = JsonConvert.SerializeObject((value as DefaultSemanticDateRangeSetCollection).DefaultSets);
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
            // Any value that is not a collection, or any other destination type, returns null.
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
