/*
 * Extends the K2BGeneralSettings knowledge-base object with a user-experience reading, an
 * image-only reference restriction for property definitions, and a single-instance accessor. The
 * accessor always works against the knowledge base's design model. If no settings object exists
 * there, it creates one, picks a design system family from the web form defaults, and saves it
 * only when the object is writable and the installation status is Active. If the object exists and
 * is writable, it aligns the object's Guid with the fixed settings Guid. It then raises
 * GeneralSettingsVersionChanged when the stored version is older than CurrentVersion, and leaves
 * any migration to the subscribers.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties.WBP;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Properties.MODEL;

namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75A2B955-749A-3F29-99E0-AEC666F802A2")]
	[KBObjectDescriptor(nameof(K2BGeneralSettings), "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	public partial class K2BGeneralSettings : KBObject
	{
		public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
		{
			public GeneralSettingsVersionChangedEventArgs(K2BGeneralSettings generalSettings, Version fromVersion, Version toVersion)
			{
				GeneralSettings = generalSettings;
				FromVersion = fromVersion;
				ToVersion = toVersion;
			}
		}

		public string GetSmoothUXValue()
		{
			// Any value other than SmoothUserExperience reads as "COMPATIBLE".
			if (this.GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.SmoothUserExperience)
				return "SMOOTH";
			else
				return "COMPATIBLE";
		}

		public bool HasSmoothUX() => GetSmoothUXValue() == "SMOOTH";

		/// <summary>
		/// Replaces any existing attributes on the definition with one restriction. It admits only
		/// Image objects, demands a value, and rejects the object itself and references to missing
		/// objects.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			var attribute = new KBObjectReferenceSettingsAttribute(new[] { ObjClass.Image });

			attribute.DeclareReferences = ReferenceType.Inner;
			attribute.SelfExclude = true;
			attribute.AllowNone = false;
			attribute.AllowMissingObject = false;

			definition.Attributes = new Attribute[] { attribute };
		}

		private partial class Settings : SingleInstanceObject<K2BGeneralSettings>
		{
			public override K2BGeneralSettings Get(KBModel model)
			{
				df df = new df();
				df.dsgnModel = model.KB.DesignModel;
				// The model passed in is swapped for the design model, so every model of the same
				// knowledge base resolves to one instance.
				K2BGeneralSettings generalSettings = K2BGeneralSettings.Get(df.dsgnModel);

				if (generalSettings == null)
				{
					generalSettings = new K2BGeneralSettings(df.dsgnModel);

					//Check the current theme of the properties is flat
					if (WebFormDefaultsProperty.Instance.GetValue(df.dsgnModel) == WebFormDefaults_Enum.ResponsiveWebDesign && Constants.DefaultThemes.FlatThemes.Any(df.yc))
						DesignSystemFamilyProperty.Instance.SetValue(generalSettings, DesignSystemFamily.Fluid);
					else if (WebFormDefaultsProperty.Instance.GetValue(df.dsgnModel) == WebFormDefaults_Enum.HTML5)
						DesignSystemFamilyProperty.Instance.SetValue(generalSettings, DesignSystemFamily.Standard);

					// When the status is not Active or the object is read-only, the new object is
					// returned without being saved.
					if (!KBObjectUtils.IsReadOnly(generalSettings) && LanviRaInstallationStatusProperty.Instance.GetValue(model) == LanviRaStatus.Active)
						generalSettings.Save();
				}
				else if (!KBObjectUtils.IsReadOnly(generalSettings))
				{
					Guid guid = generalSettings.Guid;
					if (!guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
					{
						// The save is marked as a finished transaction.
						generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
						generalSettings.Save(new KBObjectSavePreferences { MarkAsDoneTransaction = true });
					}

					Version version = ObjectVersionProperty.Instance.GetValue(generalSettings);

					// For example, a stored 1.0 against a CurrentVersion of 2.0 raises the event
					// from 1.0 to 2.0. The version property itself is not updated here.
					if (version < K2BGeneralSettings.CurrentVersion)
					{
						// Copying the delegate first keeps the null check and the call on the same
						// handler list.
						var eventHandler = GeneralSettingsVersionChanged;

						if (eventHandler != null)
							eventHandler(this, new K2BGeneralSettings.GeneralSettingsVersionChangedEventArgs(generalSettings, version, K2BGeneralSettings.CurrentVersion));
					}
				}

				return generalSettings;
			}
		}
	}
}
