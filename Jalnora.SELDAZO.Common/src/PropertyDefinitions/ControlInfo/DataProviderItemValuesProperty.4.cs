/*
 * Abstract string property named DataProviderItemValues in its static constructor, with visibility
 * given by an always-true resolver.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataProviderItemValuesProperty : Property<string>
	{
		static DataProviderItemValuesProperty()
		{
			PropertyName = "DataProviderItemValues";
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
