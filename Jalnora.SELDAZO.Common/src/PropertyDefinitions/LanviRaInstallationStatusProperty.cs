/*
 * Defines the status property that records whether LanviRa is active for a knowledge base model.
 * When the property has not been set, its default is computed from whether the SELDAZO general
 * settings have been saved for that model. Writing a new value also saves the model when the
 * property bag is a KBModel.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public class LanviRaInstallationStatusProperty : Property<LanviRaStatus>
	{
		public const string Name = "LanviRaStatus";

		public static readonly LanviRaInstallationStatusProperty Instance = new LanviRaInstallationStatusProperty();
		private LanviRaInstallationStatusProperty() : base(Name, "LanviRa status")
		{
			Category = @"item\SELDAZO Tools";
			DefaultResolver = new LocalDefaultResolver();
			// Visibility is read once, when the singleton is built, so a change to the flag file
			// shows only after the type is loaded again.
			Visible = FileUtils.GetFileFlag("K2BT_ViewHiddenProperties.flag");			
		}

        /// <summary>
        /// Compares with the current effective value, which may come from the default resolver.
        /// Setting the same value therefore writes nothing and triggers no save.
        /// </summary>
        public override void SetValue(IPropertyBag kbobject, LanviRaStatus value)
		{
			LanviRaStatus oldValue = GetValue(kbobject);
			if(value != oldValue)
			{
				base.SetValue(kbobject, value);
				// Only a KBModel bag is saved here. Any other bag receives the value but is not
				// persisted by this method.
				if(kbobject is KBModel model)
					model.Save();
			}
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Active if general settings exist for the model, otherwise Inactive. The method
				// always reports that it produced a default.
				value = SELDAZOGeneralSettings.IsSaved(PropertyBag.Model(properties)) ? LanviRaStatus.Active : LanviRaStatus.Inactive;
				return true;
			}

            public string[] GetDependencies()
            {
                return null;
            }
        }
	}
}
