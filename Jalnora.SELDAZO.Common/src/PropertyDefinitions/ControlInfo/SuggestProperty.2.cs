/*
 * Defines a Suggest_Enum property with two nested resolvers: one shows the property only when the
 * bag's ControlType is Edit, the other maps the three enum members to the display names "No",
 * "Incremental" and "On Request" and back.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestProperty : Property<Suggest_Enum>
	{
		private class SuggestPropertyVisibleResolver : IVisibleResolver, IResolver
		{
			private IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}
			/// <summary>
			/// Lists the one key IsVisible reads, and it must match the key passed to
			/// GetPropertyValue.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[1]
				{
					"ControlType"
				};
			}
			/// <summary>
			/// Any ControlType other than Edit hides the property.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum propertyValue = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				return propertyValue == LanviRaControlType_Enum.Edit;
			}
		}

		private class SuggestPropertyValuesResolver : IValuesResolver, IResolver
		{
			public string GetNameFromValue(object value)
			{
				// The as-cast yields null for null or a non-Suggest_Enum object, and an unnamed
				// enum value skips every case, so both return null.
				Suggest_Enum? suggest_Enum = value as Suggest_Enum?;
				if (suggest_Enum.HasValue)
				{
					switch (suggest_Enum.GetValueOrDefault())
					{
					case Suggest_Enum.No:
						return "No";
					case Suggest_Enum.Incremental:
						return "Incremental";
					case Suggest_Enum.OnRequest:
						return "On Request";
					}
				}
				return null;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Exact, case-sensitive match on display names; "On Request" gives OnRequest, while
			/// "OnRequest" or "no" give null.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "No")
				{
					return Suggest_Enum.No;
				}
				if (name == "Incremental")
				{
					return Suggest_Enum.Incremental;
				}
				if (name == "On Request")
				{
					return Suggest_Enum.OnRequest;
				}
				return null;
			}

			/// <summary>
			/// Yields the three choices lazily in fixed order, ignoring the bag, with the same
			/// names GetNameFromValue returns.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(Suggest_Enum.No, "No");
				yield return new ValuesItem(Suggest_Enum.Incremental, "Incremental");
				yield return new ValuesItem(Suggest_Enum.OnRequest, "On Request");
			}
		}
	}
}
