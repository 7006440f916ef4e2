/*
 * Defines the Suggest property and two nested resolvers for it. One resolver shows the property
 * only when the ControlType in the same bag is Edit. The other maps each of the three Suggest_Enum
 * values to a display label and back.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Suggest_Enum = Artech.Genexus.Common.Properties.ATT.Suggest_Enum;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestProperty : Property<Suggest_Enum>
	{
		private class SuggestPropertyVisibleResolver : IVisibleResolver, IResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				// Lists ControlType, the only property that IsVisible reads.
				return new string[1] { "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;
			}
		}

		private class SuggestPropertyValuesResolver : IValuesResolver, IResolver
		{
			public SuggestPropertyValuesResolver()
			{
			}

			public string GetNameFromValue(object value)
			{
				// Any value that is not a boxed Suggest_Enum, or an enum value outside these three
				// cases, gives null.
				Suggest_Enum? suggest_Enum = value as Suggest_Enum?;
				if (suggest_Enum.HasValue)
				{
					switch (suggest_Enum.GetValueOrDefault())
					{
					case Suggest_Enum.No:
						return "No";
					case Suggest_Enum.OnRequest:
						return "On Request";
					case Suggest_Enum.Incremental:
						return "Incremental";
					}
				}
				return null;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				// Only one Suggest value can be chosen at a time.
				return false;
			}

			/// <summary>
			/// Matching is exact and case-sensitive against the labels GetNameFromValue returns, so
			/// "on request" gives null.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "On Request")
				{
					return Suggest_Enum.OnRequest;
				}
				if (name == "No")
				{
					return Suggest_Enum.No;
				}
				if (name == "Incremental")
				{
					return Suggest_Enum.Incremental;
				}
				return null;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Offers the same three items in this order whatever the bag holds.
				yield return new ValuesItem(Suggest_Enum.No, "No");
				yield return new ValuesItem(Suggest_Enum.Incremental, "Incremental");
				yield return new ValuesItem(Suggest_Enum.OnRequest, "On Request");
			}
		}
	}
}
