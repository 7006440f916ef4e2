/*
 * Defines an input type property that is visible only when the ControlType value in the property
 * bag is Edit. Its visible resolver declares ControlType as its single dependency, which is the
 * one value IsVisible reads.
 */
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class InputTypeProperty : Property<InputType_Enum>
	{
		private class InputTypeVisibleResolver : global::Jalnora.Common.Properties.IVisibleResolver
		{
			private IControlInfoResolverProxy proxy;
		
			internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
			{ 
				this.proxy = proxy;
 			}
			
			public string[] GetDependencies()
			{
				return new string[] { "ControlType" };
			}

			public bool IsVisible(global::Jalnora.Common.Properties.IPropertyBag properties)
			{
				LanviRaControlType_Enum controlType = properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
		
				return controlType == LanviRaControlType_Enum.Edit;
			}
		}
	}
}
