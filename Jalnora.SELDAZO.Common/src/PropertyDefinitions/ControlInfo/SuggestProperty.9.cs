/*
 * Defines a non-abstract property whose value is a Suggest_Enum and nests two resolvers. One
 * decides visibility from the ControlType property, and the other maps each of the three enum
 * values to and from its display text.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestProperty : LanviRa.Utils.Property<Genexus.Common.Properties.ATT.Suggest_Enum>
	{
		private class SuggestPropertyVisibleResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			/// <summary>
			/// Lists ControlType, the only property that IsVisible reads.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "ControlType" };
			}
			/// <summary>
			/// Shows the property only when ControlType is Edit; every other control type hides it.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				return type == LanviRaControlType_Enum.Edit;
			}
		}

		private class SuggestPropertyValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// The as-cast gives an empty nullable for null or for a boxed value of another
				// type, and that case returns null.
				Genexus.Common.Properties.ATT.Suggest_Enum? suggest = value as Genexus.Common.Properties.ATT.Suggest_Enum?;
				if (!suggest.HasValue)
					return null;
				switch (suggest.Value)
				{
					case Genexus.Common.Properties.ATT.Suggest_Enum.No: return "No";
					case Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest: return "On Request";
					case Genexus.Common.Properties.ATT.Suggest_Enum.Incremental: return "Incremental";
					default: return null;
				}
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false; // Es ComboBox en vez de CheckComboBox.
			}

			/// <summary>
			/// The comparison is exact and case-sensitive and matches the texts that
			/// GetNameFromValue returns. For example, "On Request" round-trips to OnRequest, while
			/// "on request" gives null.
			/// </summary>
			public object GetValueFromName(string name)
			{
					if (name == "No") return Genexus.Common.Properties.ATT.Suggest_Enum.No;
					if (name == "On Request") return Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest;
					if (name == "Incremental") return Genexus.Common.Properties.ATT.Suggest_Enum.Incremental;
				return null;
			}

			/// <summary>
			/// Yields the three choices in the order No, Incremental, On Request, which differs
			/// from the order of the switch cases above.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.No, "No");
				yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.Incremental, "Incremental");
				yield return new ValuesItem(Genexus.Common.Properties.ATT.Suggest_Enum.OnRequest, "On Request");
			}
		}
	}
}
