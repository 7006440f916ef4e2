/*
 * Wraps a SELDAZOGeneralSettings object passed to the constructor and keeps it in a private field.
 */
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.UI
{
	public class K2BGeneralSettingsOldEditState
	{
		private SELDAZOGeneralSettings _KBObject;

		public K2BGeneralSettingsOldEditState(SELDAZOGeneralSettings generalSettings)
		{
			this._KBObject = generalSettings;
		}

	}
}
