/*
 * Defines a concrete property holding a Suggest_Enum value, together with two private resolvers.
 * One shows the property only when the bag's ControlType is Edit and reports ControlType as its
 * dependency. The other maps each of the three enum members to a display name and back, and lists
 * them in a fixed order.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties.ATT;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestProperty : LanviRa.Utils.Property<Suggest_Enum>
	{
		private class SuggestPropertyVisibleResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}
			/// <summary>
			/// Names ControlType, the one value that IsVisible reads.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "ControlType" };
			}
			public bool IsVisible(IPropertyBag properties)
			{
				return properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit;
			}
		}

		private class SuggestPropertyValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// Any input that is not a Suggest_Enum, or an enum value outside the three handled
				// members, falls through to null.
				if (value is Suggest_Enum suggestEnum)
				{
					switch (suggestEnum)
					{
						case Suggest_Enum.None: return "No";
						case Suggest_Enum.Incremental: return "Incremental";
						case Suggest_Enum.Request: return "On Request";
					}
				}
				return null;
			}

			/// <summary>
			/// Only one value may be selected at a time.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Uses an exact, case-sensitive match on the same texts that GetNameFromValue returns,
			/// so the two round-trip: "On Request" gives Request, while "on request" gives null.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "No")
					return Suggest_Enum.None;
				if (name == "Incremental")
					return Suggest_Enum.Incremental;
				if (name == "On Request")
					return Suggest_Enum.Request;
				return null;
			}

			/// <summary>
			/// Yields the three choices in a fixed order and does not read the bag.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(Suggest_Enum.None, "No");
				yield return new ValuesItem(Suggest_Enum.Incremental, "Incremental");
				yield return new ValuesItem(Suggest_Enum.Request, "On Request");
			}
		}
	}
}
