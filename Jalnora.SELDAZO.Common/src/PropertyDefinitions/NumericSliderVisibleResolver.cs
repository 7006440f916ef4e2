/*
 * Shows a property only when the bag's ControlType is the numeric slider, and declares ControlType
 * as its sole dependency. GetDependencies and IsVisible are virtual so subclasses can add
 * conditions on top.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class NumericSliderVisibleResolver : IVisibleResolver
	{
        protected string GetControlTypePropertyName()
        {
            return "ControlType";
        }
		
		protected LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(GetControlTypePropertyName());
		}

		public virtual string[] GetDependencies()
        {
			return new string[] { GetControlTypePropertyName() };
        }

		public virtual bool IsVisible(IPropertyBag properties)
		{
			return GetControlType(properties) == LanviRaControlType_Enum.NumericSliderLanviRa;
		}
	}
}
