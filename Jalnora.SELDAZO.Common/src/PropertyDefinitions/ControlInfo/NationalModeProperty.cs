/*
 * Describes the settable NationalMode flag, which is off by default. Its static constructor
 * assigns PropertyName before the type is first used.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NationalModeProperty : Property<bool>
	{
		static NationalModeProperty()
		{
			PropertyName = "NationalMode";
		}

		#region Overridden Properties/Methods

		public override bool DefaultValue
		{
			get
			{
				return false;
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
