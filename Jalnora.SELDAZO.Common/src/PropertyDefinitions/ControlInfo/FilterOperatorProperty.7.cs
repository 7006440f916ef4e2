/*
 * Defines a property that holds a filter operator. Its values resolver maps the two operators to
 * the labels "Begins with" and "Contains" and back again. Its visible resolver reads the
 * ControlType and Suggest values from the property bag to decide whether the property is shown.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	using System.Collections.Generic;
	
	using global::Artech.Common.Properties;
	using Artech.Genexus.Common.Properties.ATT;
	using Jalnora.SELDAZO.Common.Types;

	using LanviRa.Utils;

	public class FilterOperatorProperty : Property<FilterOperator_Enum>
	{
		private class FilterOperatorValuesResolver : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// The as-cast to a nullable enum gives no value for null or for any other boxed
				// type, so those inputs fall through and return null.
				FilterOperator_Enum? filterOp = value as FilterOperator_Enum?;

				if (filterOp.HasValue)
				{
					switch (filterOp.Value)
					{
						case FilterOperator_Enum.Begins:
							return "Begins with";
						case FilterOperator_Enum.Contains:
							return "Contains";
					}
				}
				
				return null;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				// Matching is exact and case-sensitive, so any other name, null included, yields
				// null.
				if (name == "Begins with")
					return FilterOperator_Enum.Begins;

				else if (name == "Contains")
					return FilterOperator_Enum.Contains;

				else
					return null;

			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The bag is not read. These labels must stay identical to the strings in both
				// mapping methods.
				yield return new ValuesItem(FilterOperator_Enum.Begins, "Begins with");
				yield return new ValuesItem(FilterOperator_Enum.Contains, "Contains");
			}
		}

		private class FilterOperatorVisibleResolver : IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;
		
			internal FilterOperatorVisibleResolver(IControlInfoResolverProxy proxy)
			{ 
				this.proxy = proxy;
 			}
			
			public string[] GetDependencies()
			{
				// Names the two properties that IsVisible reads.
				return new string[] { "ControlType", "Suggest" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");

				// Visible for Edit only while suggestions are on, and always for SuggestLanviRa.
				if (suggest != Suggest_Enum.NoSuggest && controlType == LanviRaControlType_Enum.Edit)
					return true;

				return controlType == LanviRaControlType_Enum.SuggestLanviRa;
			}
		}
	}
}
