/*
 * An integer property paired with a visibility resolver. The static constructor fills
 * supportedControlTypes, which IsVisible checks after an injected proxy confirms collection
 * context.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public partial class ControlInfoCollectionMaxSelectionSizeProperty : Property<int>
	{
		static ControlInfoCollectionMaxSelectionSizeProperty()
		{
			// A ControlType outside this array keeps the property hidden.
			supportedControlTypes = new[] { LanviRaControlType_Enum.ImageRegionSelectorLanviRa , LanviRaControlType_Enum.ColorOptionPickerLanviRa};
		}

		private partial class ControlInfoCollectionMaxSelectionSizeVisibleResolver : IVisibleResolver
		{
			public ControlInfoCollectionMaxSelectionSizeVisibleResolver(IControlInfoResolverProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				return new[] { "ControlType" };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Because of the && short circuit, ControlType is read only after the proxy check
				// passes.
				return proxy.IsInCollectionContext(properties)
					&& supportedControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType"));
			}
		}
	}
}
