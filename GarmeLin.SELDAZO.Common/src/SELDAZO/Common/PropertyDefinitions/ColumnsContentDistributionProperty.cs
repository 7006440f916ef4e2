/*
 * Replaces the inherited static Instance with an object of this subclass when this type's static
 * constructor runs.
 */
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class ColumnsContentDistributionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty
	{
		static ColumnsContentDistributionProperty()
		{
			ColumnsContentDistributionProperty.Instance = new ColumnsContentDistributionProperty();
		}
	}
}
