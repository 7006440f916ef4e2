/*
 * Shows a property only when the control type read from the bag is RadioButton, and declares that
 * control type property as its single dependency.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	internal class RadioDirectionVisibleResolver : IVisibleResolver
	{
		#region IVisibleResolver Members

		public string[] GetDependencies()
		{
			return new string[] { ControlTypeProperty.PropertyName };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<LanviRaControlType_Enum>(ControlTypeProperty.PropertyName) == LanviRaControlType_Enum.RadioButton;
		}

		#endregion

	}
}
