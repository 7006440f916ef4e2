/*
 * Part of a settings KB object that reports the web user experience mode, restricts a property
 * definition to required image references, and supplies a single-instance accessor. The accessor
 * always works in the design model: it creates, initializes and saves defaults when no settings
 * object exists, otherwise corrects the object's GUID and raises VersionChanged when its stored
 * version is behind CurrentVersion. Read-only objects are returned without any changes.
 */
using System;
using System.Drawing;
using System.Linq;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties.MODEL;
using Jalnora.Genexus.Common.Properties.WBP;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Jalnora.Udm.Framework.References;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor(Guids.SELDAZOGeneralSettings_string, "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.Default | ObjectTypeFlags.NotCustomizable)]
	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
		{
			public GeneralSettingsVersionChangedEventArgs(SELDAZOGeneralSettings generalSettings, Version fromVersion, Version toVersion)
			{
				GeneralSettings = generalSettings;
				FromVersion = fromVersion;
				ToVersion = toVersion;
			}
		}

		public string GetSmoothUXValue()
		{
			// Any WebUserExperience value other than SMOOTH yields COMPATIBLE.
			if (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.SMOOTH)
			{
				return "SMOOTH";
			}
			return "COMPATIBLE";
		}

		public bool HasSmoothUX()
		{
			// Goes through the string mapping, so it is true only for the SMOOTH enum value.
			return GetSmoothUXValue() == "SMOOTH";
		}

		public void ImageRestriction(PropDefinition definition)
		{
			// Accepts only Image objects and allows neither a missing object nor none.
			KBObjectReferenceSettingsAttribute imagesAttribute = new KBObjectReferenceSettingsAttribute(new Guid[1] { ObjClass.Image })
			{
				AllowMissingObject = false,
				AllowNone = false,
				DeclareReferences = ReferenceType.Required
			};
			imagesAttribute.SelfExclude = true;
			// Replaces any attributes the definition already had with this single one.
			definition.Attributes = new Attribute[1] { imagesAttribute };
		}

		private partial class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Resolves against the KB's design model whatever model is passed, so every model
				// gets the same object.
				KBModel dsgnModel = model.KB.DesignModel;
				SELDAZOGeneralSettings value = KBObjectUtils.GetKBObjectFromGUID(dsgnModel, SELDAZOGeneralSettings._GeneralSettingsObjectGUID) as SELDAZOGeneralSettings;
				if (value == null)
				{
					value = new SELDAZOGeneralSettings(dsgnModel);
					// Flat is chosen only with previous-versions-compatible defaults and a
					// usergroup style containing a flat theme name; Bootstrap defaults pick
					// bootstrap; otherwise the family is left as is.
					if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.PreviousVersionsCompatible && Constants.DefaultThemes.FlatThemes.Any((string ue) => value.UsergroupStyle.Contains(ue)))
					{
						DesignSystemFamilyProperty.Instance.SetValue(value, DesignSystemFamily.flat);
					}
					else
					{
						if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.Bootstrap)
						{
							DesignSystemFamilyProperty.Instance.SetValue(value, DesignSystemFamily.bootstrap);
						}
					}
					// A new object is returned without being saved when it is read-only.
					if (!IsReadOnly(value))
					{
						SaveSettings(value);
					}
					// A newly created object returns here, so VersionChanged is not raised for it.
					return value;
				}
				if (IsReadOnly(value))
				{
					return value;
				}
				Guid guid = value.Guid;
				// An object whose Guid differs from the fixed settings GUID is reassigned to it
				// and saved, staying checked out.
				if (!guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
				{
					value.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
					SELDAZOGeneralSettings value2 = value;
					KBObjectSavePreferences preferences = new KBObjectSavePreferences();
					preferences.KeepCheckedOut = true;
					value2.Save(preferences);
				}
				Version version = ObjectVersionProperty.Instance.GetValue(value);
				// For example, a stored 1.0 against a current 1.2 raises the event with 1.0 and
				// 1.2.
				if (version < CurrentVersion)
				{
					// Copying the handler to a local keeps the null check and the call on the same
					// delegate.
					EventHandler<GeneralSettingsVersionChangedEventArgs> eventHandler = SELDAZOGeneralSettings.VersionChanged;
					if (eventHandler != null)
					{
						eventHandler(this, new GeneralSettingsVersionChangedEventArgs(value, version, CurrentVersion));
					}
				}
				return value;
			}

			public settings()
			{
			}
		}
	}
}
