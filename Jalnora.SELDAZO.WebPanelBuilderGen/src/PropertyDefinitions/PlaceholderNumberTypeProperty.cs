/*
 * Binds the shared placeholder number type property definition to this builder by handing the
 * common ControlInfoResolverProxy singleton to its base constructor.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{	
	public class PlaceholderNumberTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PlaceholderNumberTypeProperty
	{
		public static PlaceholderNumberTypeProperty Instance { get; } = new PlaceholderNumberTypeProperty();
		protected PlaceholderNumberTypeProperty() : base(ControlInfoResolverProxy.Instance)
		{
		}
	}
}
