/*
 * Abstract BasedOnReference property that its static constructor names ItemValues; an always-true
 * resolver supplies its visibility.
 */
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemValuesProperty : Property<BasedOnReference>
	{
		static ItemValuesProperty()
		{
			PropertyName = "ItemValues";
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
