/*
 * Binds the shared national mode property definition to this builder by handing the common
 * ControlInfoResolverProxy singleton to its base constructor.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class NationalModeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NationalModeProperty
	{
		public static NationalModeProperty Instance { get; } = new NationalModeProperty();
		protected NationalModeProperty() : base(ControlInfoResolverProxy.Instance)
		{
		}
	}
}
