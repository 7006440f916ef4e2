/*
 * Subclass of the common columns content distribution property; its static constructor stores an
 * object of this subclass in the inherited Instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
	{
		static ColumnsContentDistributionProperty()
		{
			Instance = new ColumnsContentDistributionProperty();
		}
	}
}
