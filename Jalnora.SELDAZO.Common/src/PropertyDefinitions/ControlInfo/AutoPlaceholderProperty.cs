/*
 * Describes the settable AutoPlaceholder phone-input option. The static constructor assigns
 * PropertyName before the type is first used, and the default is Input.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class AutoPlaceholderProperty : Property<PhoneInputAutoPlaceholder>
	{
		static AutoPlaceholderProperty()
		{
			PropertyName = "AutoPlaceholder";
		}

		#region Overridden Properties/Methods

		public override PhoneInputAutoPlaceholder DefaultValue
		{
			get
			{
				return PhoneInputAutoPlaceholder.Input;
			}
		}

		public override bool CanSetValue
		{
			get
			{
				return true;
			}
		}

		#endregion
	}
}
