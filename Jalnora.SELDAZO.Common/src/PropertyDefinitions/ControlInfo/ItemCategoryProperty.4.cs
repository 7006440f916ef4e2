/*
 * Abstract BasedOnReference property with visibility from an always-true resolver; no property
 * name is set here.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemCategoryProperty : Property<BasedOnReference>
	{
		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
