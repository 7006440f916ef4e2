/*
 * Models the LanviRa installation state as a LanviRaStatus property. A nested default resolver
 * derives the state from whether K2BGeneralSettings reports saved settings for the bag's model.
 * Setting a changed value saves the bag when it is a KBModel.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class LanviRaInstallationStatusProperty : Property<LanviRaStatus>
	{
		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Installed if settings are saved for the model, otherwise NotInstalled; the
				// method always returns true.
				value = K2BGeneralSettings.IsSaved((KBModel)properties.Model()) ? LanviRaStatus.Installed : LanviRaStatus.NotInstalled;
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				// Returns null rather than a list of dependent property names.
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetValue(IPropertyBag kbobject, LanviRaStatus value)
		{
			// An unchanged value returns early, so the model is not saved again.
			if (GetValue(kbobject) == value)
			{
				return;
			}
			base.SetValue(kbobject, value);
			// Only a KBModel is saved; other bags just receive the new value.
			KBModel kBModel = kbobject as KBModel;
			if (kBModel != null)
			{
				kBModel.Save();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LanviRaInstallationStatusProperty()
		{
			Instance = new LanviRaInstallationStatusProperty();
		}
	}
}
