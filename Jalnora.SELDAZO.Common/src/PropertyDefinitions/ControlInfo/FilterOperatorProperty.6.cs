/*
 * Defines a property holding a filter operator and nests two resolvers for it.
 * FilterOperatorVisibleResolver decides whether the property shows by reading the ControlType and
 * Suggest values from the property bag. FilterOperatorValuesResolver converts in both directions
 * between the two operators, BeginsWith and Contains, and their display names, and lists them as
 * the choices.
 */
using Artech.Common.Properties;
using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	#region Property

	public class FilterOperatorProperty : Property<FilterOperator_Enum>
	{
		#region Resolvers

		#region Visible Resolver

		class FilterOperatorVisibleResolver : IVisibleResolver
		{
			private readonly IControlInfoResolverProxy proxy;

			internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			#region Implementation of IResolver

			/// <summary>
			/// Names the same two properties that IsVisible reads from the bag.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[] { "ControlType", "Suggest" };
			}

			#endregion

			#region Implementation of IVisibleResolver

			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				// Visible when Suggest is not None on an Edit control, or always on a
				// SuggestLanviRa control, since && binds tighter than ||.
				// SuggestMaxItemsProperty applies the same rule.
				if ((properties.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.None) &&
					(controlType == LanviRaControlType_Enum.Edit) ||
					(controlType == LanviRaControlType_Enum.SuggestLanviRa))
					return true;
				else
					return false;
			}

			#endregion
		}
		#endregion

		#region Values Resolver

		class FilterOperatorValuesResolver : IValuesResolver
		{
			#region Implementation of IValuesResolver

			public string GetNameFromValue(object value)
			{
				// The "as" cast gives null for anything that is not a boxed FilterOperator_Enum,
				// so such input falls to default; for example, the string "Contains" returns null.
				switch (value as FilterOperator_Enum?)
				{
					case FilterOperator_Enum.BeginsWith:
						return "Begins with";
					case FilterOperator_Enum.Contains:
						return "Contains";
					default:
						return null;
				}
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Inverse of GetNameFromValue; the match is exact and case-sensitive, so "contains" or
			/// "Begins With" returns null.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "Begins with")
					return FilterOperator_Enum.BeginsWith;
				else if (name == "Contains")
					return FilterOperator_Enum.Contains;
				else
					return null;
			}

			/// <summary>
			/// Yields both values in a fixed order whatever the bag holds; its display strings must
			/// stay identical to those in the two mapping methods.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(FilterOperator_Enum.BeginsWith, "Begins with");
				yield return new ValuesItem(FilterOperator_Enum.Contains, "Contains");
			}
			#endregion
		}
		#endregion
		#endregion
	}
	#endregion
}
