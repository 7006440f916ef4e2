/*
 * Defines an integer-valued property with a nested visibility resolver that reads Suggest and
 * ControlType from the property bag and names both as dependencies.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SuggestMaxItemsProperty : Property<int>
	{
		private class SuggestMaxItemsVisibleResolver : IVisibleResolver
		{
			public SuggestMaxItemsVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				return new string[] { "Suggest", "ControlType" };
			}

			/// <summary>
			/// Shown for an Edit control with suggest not NO, and for a SuggestLanviRa
			/// control whatever suggest is.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				// Both values are read up front, even in cases where ControlType alone decides the
				// result.
				Suggest_Enum suggestVal = properties.GetPropertyValue<Suggest_Enum>("Suggest");
				LanviRaControlType_Enum type = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");

				// A SuggestLanviRa control always qualifies, while Edit needs Suggest other than
				// NO. For example, Edit with Suggest NO yields false, and SuggestLanviRa with NO
				// yields true.
				return ((suggestVal != Suggest_Enum.NO && type == LanviRaControlType_Enum.Edit) ||
						type == LanviRaControlType_Enum.SuggestLanviRa);
			}

			private IControlInfoResolverProxy proxy;
		}
	}
}
