/*
 * Narrows the slider rule: the property shows only when the control is a numeric slider and the
 * number-visible property is true. That property's name is therefore added to the dependencies.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class NumericSliderNumberReadonlyVisibleResolver : NumericSliderVisibleResolver
	{
		private static string NumberVisiblePropertyName
		{
			get
			{
				// Forces the static initialization of NumericSliderNumberVisibleProperty before
				// its PropertyName is read.
				RuntimeHelpers.RunClassConstructor(typeof(NumericSliderNumberVisibleProperty).TypeHandle);
				return NumericSliderNumberVisibleProperty.PropertyName;
			}
		}
		public override string[] GetDependencies()
		{
			return base.GetDependencies()
				.Append(NumberVisiblePropertyName)
				.ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
		{
			return base.IsVisible(properties)
				&& properties.GetPropertyValue<bool>(NumberVisiblePropertyName);
		}
	}
}
