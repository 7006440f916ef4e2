/*
 * Binds the shared auto-placeholder property definition to this builder by handing the common
 * ControlInfoResolverProxy singleton to its base constructor.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class AutoPlaceholderProperty : Common.PropertyDefinitions.ControlInfo.AutoPlaceholderProperty
	{
		public static AutoPlaceholderProperty Instance { get; } = new AutoPlaceholderProperty();
		protected AutoPlaceholderProperty() : base(ControlInfoResolverProxy.Instance)
		{
		}
	}
}
