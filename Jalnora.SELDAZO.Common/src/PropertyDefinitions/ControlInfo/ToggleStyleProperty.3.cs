/*
 * Abstract ToggleStyle property that its static constructor names ToggleStyle; its visibility
 * always resolves true through AlwaysTrueResolver.
 */
using Jalnora.SELDAZO.Common.ObjectImplementations.Theme;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class ToggleStyleProperty : Property<ToggleStyle>
	{
		static ToggleStyleProperty()
		{
			PropertyName = "ToggleStyle";
		}

		public override IPropertyResolver<bool> GetVisibleResolver()
		{
			return new AlwaysTrueResolver();
		}
	}
}
