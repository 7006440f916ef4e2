/*
 * Shadows the inherited Instance so callers get one WidthProperty of this derived type, created by
 * the static constructor.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
	{
		static WidthProperty instance;

		public static new WidthProperty Instance
		{
			get { return instance; }
		}

		static WidthProperty()
		{
			instance = new WidthProperty();
		}
	}
}
