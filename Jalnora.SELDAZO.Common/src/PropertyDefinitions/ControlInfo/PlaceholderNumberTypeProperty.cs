using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Placeholder number type for the phone input. It defaults to Landline and stays editable, so
	/// the placeholder shows a landline number unless changed.
	/// </summary>
	public abstract class PlaceholderNumberTypeProperty : Property<PhoneInputPlaceholderNumberType>
	{
		static PlaceholderNumberTypeProperty()
		{
			PropertyName = "PlaceholderNumberType";
		}

		#region Overridden Properties/Methods

		public override PhoneInputPlaceholderNumberType DefaultValue
		{
			get
			{
				return PhoneInputPlaceholderNumberType.FIXED_LINE;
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
