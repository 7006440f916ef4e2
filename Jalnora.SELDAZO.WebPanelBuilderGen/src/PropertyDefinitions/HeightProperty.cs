/*
 * Shadows the inherited Instance so callers get one HeightProperty of this derived type, created
 * by the static constructor.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
	{
		static HeightProperty instance;

		public static new HeightProperty Instance
		{
			get { return instance; }
		}

		static HeightProperty()
		{
			instance = new HeightProperty();
		}
	}
}
