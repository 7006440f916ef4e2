/*
 * Defines the Suggest choice for a control. The constructor installs a visibility resolver keyed
 * on "ControlType" and a values resolver that maps the three options to display names.
 */
using System.Collections.Generic;
using System.Collections;

using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class SuggestProperty : Property<Suggest_Enum>
    {
        public SuggestProperty() 
        {
			ValuesResolver = new SuggestPropertyValuesResolver();
			VisibleResolver = new SuggestPropertyVisibleResolver(ControlInfoResolverProxy);
        }
	
		private class SuggestPropertyVisibleResolver : IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;

			internal SuggestPropertyVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			/// <summary>
			/// ControlType is the only property this visibility depends on.
			/// </summary>
			public string[] GetDependencies()
			{
				return new string[]{"ControlType"};
			}
			
			public bool IsVisible(IPropertyBag properties)
			{
				// Visible only for Edit controls; every other control type hides it.
				LanviRaControlType_Enum ctrlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
				return ctrlType == LanviRaControlType_Enum.Edit;
			}
		}

		private class SuggestPropertyValuesResolver : IValuesResolver 
		{
			public string GetNameFromValue(object value)
			{
				// A null or non-Suggest_Enum value becomes null and falls to the default case.
				Suggest_Enum? valueAsEnum = value as Suggest_Enum?;
				switch (valueAsEnum)
				{
					case Suggest_Enum.No:
						return "No";
					case Suggest_Enum.Incremental:
						return "Incremental";
					case Suggest_Enum.OnRequest:
						return "On Request";
					default:
						return null;
				}
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Exact, case-sensitive match, so "on request" or "OnRequest" return null; keep these
			/// strings in step with GetNameFromValue and GetValues.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == "No")
					return Suggest_Enum.No;
				
				if (name == "On Request")
					return Suggest_Enum.OnRequest;

				if (name == "Incremental")
					return Suggest_Enum.Incremental;

				return null;
			}

			/// <summary>
			/// Fixed list in this order, ignoring the property bag.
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
