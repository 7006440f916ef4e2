/*
 * Abstract string property whose visibility is resolved by an always-true resolver, with no name
 * set.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class SearchFieldInviteMessageProperty : Property<string>
	{
		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
