/*
 * Subclass of the common columns responsive sizes property; its static constructor stores an
 * object of this subclass in the inherited Instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ColumnsResponsiveSizesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsResponsiveSizesProperty
	{
		static ColumnsResponsiveSizesProperty()
		{
			Instance = new ColumnsResponsiveSizesProperty();
		}
	}
}
