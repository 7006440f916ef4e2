/*
 * Lets Json.NET write a MasterPageControl.PropertyType value as a JSON string made from its
 * ToString() text. It can write but not read.
 */
using Newtonsoft.Json;
using System;
using MasterPageControl = Jalnora.SELDAZO.Packages.Common.UI.MasterPage.Control;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public partial class MasterPagesPage
	{
		public partial class Control
		{
			public partial class ConfigProperty
			{
				public class PropertyTypeJsonConverter : JsonConverter
				{
					public override bool CanConvert(Type objectType)
					{
						return objectType == typeof(MasterPageControl.PropertyType);
					}

					public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
					{
						// Reading is not supported, so JSON that contains a PropertyType value
						// cannot be deserialized through this converter.
						throw new NotSupportedException();
					}

					public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
					{
						writer.WriteValue(value.ToString());
					}
				}
			}
		}
	}
}
