/*
 * Abstract BasedOnReference property named ItemDescriptions by its static constructor, which runs
 * once before the type is first used; visibility always resolves true.
 */
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemDescriptionsProperty : Property<BasedOnReference>
	{
		static ItemDescriptionsProperty()
		{
			PropertyName = "ItemDescriptions";
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
