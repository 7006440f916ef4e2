/*
 * Abstract string property that its static constructor names DataProviderItemDescriptions; an
 * always-true resolver decides its visibility.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataProviderItemDescriptionsProperty : Property<string>
	{
		static DataProviderItemDescriptionsProperty()
		{
			PropertyName = "DataProviderItemDescriptions";
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
