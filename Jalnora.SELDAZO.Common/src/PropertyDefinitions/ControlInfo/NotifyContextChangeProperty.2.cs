/*
 * Base for a NotifyContextChange flag that defaults to false. CanSetValue returns false, so the
 * value is not settable.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class NotifyContextChangeProperty : Property<bool>
	{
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
				return false;
			}
		}

		#endregion
	}
}
