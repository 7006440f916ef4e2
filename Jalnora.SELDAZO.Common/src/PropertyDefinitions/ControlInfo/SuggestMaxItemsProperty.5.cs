/*
 * Defines an integer property for the maximum number of suggestion items. Its visible resolver
 * reads the Suggest and ControlType values from the property bag to decide whether the property is
 * shown.
 */
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestMaxItemsProperty : Property<int>
	{
		private class SuggestMaxItemsVisibleResolver : global::Jalnora.Common.Properties.IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;
		
			public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
			{ 
				this.proxy = proxy;
 			}
			
			public string[] GetDependencies()
			{
				// Lists the two properties that IsVisible reads, so a change to either one bears
				// on visibility.
				return new string[] { "Suggest", "ControlType" };
			}

			public bool IsVisible(global::Jalnora.Common.Properties.IPropertyBag properties)
			{
				// For example, with Suggest set to NoSuggest, an Edit control hides the property,
				// while a SuggestLanviRa control still shows it.
				Suggest_Enum suggest = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		
				// && binds tighter than ||, so this reads (suggestions on and Edit) or
				// SuggestLanviRa, which is the same rule FilterOperatorProperty uses.
				return (suggest != Suggest_Enum.NoSuggest) && (controlType == LanviRaControlType_Enum.Edit)
					|| (controlType == LanviRaControlType_Enum.SuggestLanviRa);
			}
		}
	}
}
