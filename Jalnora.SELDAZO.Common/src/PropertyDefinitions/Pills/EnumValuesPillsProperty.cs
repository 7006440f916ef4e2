/*
 * Holds per-enum-value pill settings for a domain, along with the property that stores them.
 * EnumValuesPills wraps a list of EnumValuePill entries and uses EnumValuesPillsConverter for text
 * storage. Each entry links an enumeration value name to a pill text and class. The property is
 * shown only when the object being edited is an enumerated Domain.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.CustomTypes;
using Newtonsoft.Json;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    /// <summary>
    /// The TypeConverter attribute ties storage to the JSON text format handled by
    /// EnumValuesPillsConverter.
    /// </summary>
    [TypeConverter(typeof(EnumValuesPillsConverter))]
    public class EnumValuesPills
    {
        public List<EnumValuePill> Pills { get; set; }

        public EnumValuesPills()
        {
            Pills = new List<EnumValuePill>();
        }

        /// <summary>
        /// The list passed in is kept as is. A null argument leaves Pills null.
        /// </summary>
        public EnumValuesPills(List<EnumValuePill> columnPills)
        {
            Pills = columnPills;
        }
    }

    public class EnumValuePill
    {
        /// <summary>
        /// The JsonProperty names fix the stored keys, as in {"enumValueName":..., "text":...,
        /// "class":...}. Renaming the C# properties leaves stored JSON unchanged.
        /// </summary>
        [JsonProperty("enumValueName")]
        public string EnumValueName { get; set; }
        [JsonProperty("text")]
        public string Text { get; set; }
        [JsonProperty("class")]
        public string Class { get; set; }

        public EnumValuePill()
        {
        }

        public EnumValuePill(string enumValueName,string text, string @class)
        {
            EnumValueName = enumValueName;
            Text = text;
            Class = @class;
        }
    }

    class EnumValuesPillsProperty : Property<EnumValuesPills>
    {
        public const string PropertyName = "EnumValuesPills";

        protected EnumValuesPillsProperty() : base(PropertyName)
        {
            VisibleResolver = new LocalVisibleResolver();
        }

        public static readonly EnumValuesPillsProperty Instance = new EnumValuesPillsProperty();

        private class LocalVisibleResolver : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                return new string[] { };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // A null object or any object that is not a Domain hides the property, as does a
                // Domain that is not enumerated.
                Domain enumeratedDomain = ResolverHelper.GetObject(properties) as Domain;
                return (enumeratedDomain != null && enumeratedDomain.IsEnumerated);
            }
        }
    }
}
