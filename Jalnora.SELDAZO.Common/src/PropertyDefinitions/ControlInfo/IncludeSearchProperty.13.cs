/*
 * Abstract boolean property that its static constructor names IncludeSearch; its visibility always
 * resolves true through AlwaysTrueResolver.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class IncludeSearchProperty : Property<bool>
	{
		static IncludeSearchProperty()
		{
			PropertyName = "IncludeSearch";
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
