/*
 * Defines a filter-operator property with two nested resolvers: one decides when the property is
 * shown, and the other maps between its enum values and display names. The visibility resolver
 * reads Suggest and ControlType from the property bag and lists those same two keys as its
 * dependencies. The values resolver offers exactly STARTSWITH and CONTAINS under the names "Begins
 * with" and "Contains", in both directions. Those name strings must therefore stay identical
 * across all three of its mapping methods.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class FilterOperatorProperty : Property<FilterOperator_Enum>
	{
		/// <summary>
		/// Shown when suggest is on and the control is Edit or SuggestLanviRa, or when
		/// suggest is NO and the control is SuggestLanviRa.
		/// </summary>
		private class FilterOperatorVisibleResolver : IVisibleResolver
		{
			internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				return new string[] { "ControlType", "Suggest" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum type = LanviRaControlType_Enum.Edit;

				// Suggest is checked first. For any value other than NO, both Edit and
				// SuggestLanviRa qualify, so Suggest on with ControlType Edit gives true.
				if (properties.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NO)
				{
					type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					if ((type == LanviRaControlType_Enum.Edit) ||
						(type == LanviRaControlType_Enum.SuggestLanviRa))

					{
						return true;
					}
				}
				else
				{
					// With Suggest set to NO, only SuggestLanviRa qualifies, so an Edit control
					// with Suggest NO falls through to false.
					type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					if (type == LanviRaControlType_Enum.SuggestLanviRa)
					{
						return true;
					}
				}

				return false;
			}

			private IControlInfoResolverProxy proxy;
		}

		private class FilterOperatorValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// The as-cast to a nullable enum yields null for a null value or for any boxed
				// value that is not a FilterOperator_Enum, and that case falls through to return
				// null.
				FilterOperator_Enum? op = value as FilterOperator_Enum?;

				if (op != null)
				{
					if (op.GetValueOrDefault() == FilterOperator_Enum.STARTSWITH)
					{
						return "Begins with";
					}
					else if (op.GetValueOrDefault() == FilterOperator_Enum.CONTAINS)
					{
						return "Contains";
					}
				}

				// Null means the value is not one of the two listed operators.
				return null;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				if (name == "Begins with")
				{
					return FilterOperator_Enum.STARTSWITH;
				}
				else if (name == "Contains")
				{
					return FilterOperator_Enum.CONTAINS;
				}

				// Names are compared case-sensitively, so any other text, such as "begins with",
				// yields null.
				return null;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The yield order sets the order in which the two choices are listed.
				yield return new ValuesItem(FilterOperator_Enum.STARTSWITH, "Begins with");
				yield return new ValuesItem(FilterOperator_Enum.CONTAINS, "Contains");
			}
		}
	}
}
