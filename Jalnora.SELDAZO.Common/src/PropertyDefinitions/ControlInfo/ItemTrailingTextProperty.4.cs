/*
 * Abstract BasedOnReference property, visible through an always-true resolver, that sets no
 * property name here.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ItemTrailingTextProperty : Property<BasedOnReference>
	{
		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
