/*
 * Writes the design-system control property type as its string form when control configuration
 * properties are serialized with Newtonsoft.Json; reading that type back through this converter is
 * rejected.
 */
using LanviRa.Utils.UI.Controls;
using System;
using LanviRa.KBUtilities;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPage
    {
        public partial class Control
        {
            public partial class ConfigProperty
            {
				/// <summary>
				/// To convert properties type to string
				/// </summary>
				public class PropertyTypeJsonConverter : JsonConverter
                {
					[MethodImpl(MethodImplOptions.NoInlining)]
					public override bool CanConvert(Type objectType)
					{
						// Matches only this exact type, so no other type is routed through the
						// converter.
						return objectType == typeof(LanviRa.KBUtilities.DesignSystemConfiguration.Control.PropertyType);
					}

					[MethodImpl(MethodImplOptions.NoInlining)]
					public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
					{
						// Deserialization is not supported, so any attempt to read this type
						// through the converter throws.
						throw new NotSupportedException();
					}

					[MethodImpl(MethodImplOptions.NoInlining)]
					public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
					{
						// Writes the value's ToString() text as a JSON string.
						writer.WriteValue(value.ToString());
					}
                }
            }
        }
    }
}
