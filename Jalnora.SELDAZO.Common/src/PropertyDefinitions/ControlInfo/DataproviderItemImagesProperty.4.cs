/*
 * Abstract string property with an always-true visibility resolver; it sets no property name in
 * this class.
 */
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataproviderItemImagesProperty : Property<string>
	{
		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
