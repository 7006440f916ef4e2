using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.UI
{
	/// <summary>
	/// Holds the settings object it was built with; it exposes no members, so nothing reads that
	/// reference from outside.
	/// </summary>
	public class K2BGeneralSettingsOldEditState
	{
		private K2BGeneralSettings _KBObject;

		public K2BGeneralSettingsOldEditState(K2BGeneralSettings generalSettings)
		{
			this._KBObject = generalSettings;
		}

	}
}
