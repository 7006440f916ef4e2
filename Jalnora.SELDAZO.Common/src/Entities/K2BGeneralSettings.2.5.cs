/*
 * Loads, creates or repairs the settings object for a model. It looks up the object's key by the
 * fixed settings GUID and loads it, and returns a new instance, not saved by this method, when
 * nothing loads. A loaded object whose Guid differs is given the fixed GUID and force-saved,
 * unless the model's version is frozen.
 */
using System;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
	public partial class K2BGeneralSettings : KBObject
	{
		private class settings : LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings>
		{
			public override K2BGeneralSettings Get(KBModel model)
			{
				K2BGeneralSettings k2bGeneralSettings = null; 
				Jalnora.Udm.Framework.EntityKey key = KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID);
				if (key != null)
				{
					k2bGeneralSettings = KBObject.Get(model, key) as K2BGeneralSettings;
				}
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

				// A new instance returns at once and never reaches the GUID check or save below.
				if (k2bGeneralSettings == null)
				{
					k2bGeneralSettings = new K2BGeneralSettings(model);
					return k2bGeneralSettings;
				}

				Guid generateSettingsObjectGUID = k2bGeneralSettings.Guid;
				if (!generateSettingsObjectGUID.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					k2bGeneralSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
					KBObjectSavePreferences dependencyPreferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						dependencyPreferences.ForceSave = true;
						k2bGeneralSettings.Save(dependencyPreferences);
					}
				}
				return k2bGeneralSettings;
			}
		}
	}
}
