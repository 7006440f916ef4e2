/*
 * Defines the input-type property and a nested visibility resolver that shows it only when the
 * bag's ControlType is Edit.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Properties.Booleans;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class InputTypeProperty : Property<InputType_Enum>
	{

		private class InputTypeVisibleResolver : IVisibleResolver
		{
			internal InputTypeVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;					
			}

			public string[] GetDependencies()
			{
				// This must name every key that IsVisible reads, which here is only ControlType.
				return new string[] { "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return (properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Edit);
			}

			private IControlInfoResolverProxy proxy;
		}
	}
}
