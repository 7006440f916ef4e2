/*
 * Decides whether a property is shown. It is visible only when the bag's ControlType is a dynamic
 * list box or a dynamic combo box and the proxy reports a collection context. ControlType is its
 * only declared dependency.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	internal class EnableClearSelectionActionVisibleResolver : IVisibleResolver
	{
		protected readonly IControlInfoResolverProxy proxy;

		public EnableClearSelectionActionVisibleResolver(IControlInfoResolverProxy proxy)
		{
			this.proxy = proxy;
		}

		#region IResolver implementation

		public virtual string[] GetDependencies()
		{
			return new string[] { "ControlType" };
		}

		public virtual bool IsVisible(IPropertyBag properties)
		{
			// Because of the && short-circuit, the proxy is asked only when the control type
			// already matches.
			return (properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicListBoxLanviRa ||
				properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.DynamicComboBoxLanviRa) &&
			proxy.IsInCollectionContext(properties);
		}
		#endregion
	}
}
