/*
 * Extends a knowledge-base settings object with a UX-mode check, an image-reference restriction
 * for property definitions, and a single-instance accessor. The accessor looks the object up in
 * the KB's design model by a fixed GUID. If none exists, it creates one, seeds its design system
 * family from the KB's web form defaults and theme, and saves it when writable. An existing
 * writable object is re-saved under the fixed GUID when its Guid differs. VersionChanged is raised
 * when the object's stored version is older than CurrentVersion.
 */
using System;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Properties.MODEL;
using Artech.Genexus.Common.Properties.WBP;

#region EntityDescriptor
namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.Editable | ObjectTypeFlags.CanMerge | ObjectTypeFlags.CanMove | ObjectTypeFlags.DefaultInExport)]
    public partial class K2BGeneralSettings : KBObject
    {
        public string GetSmoothUXValue()
        {
            // Every WebUserExperience value other than Smooth maps to "COMPATIBLE".
            return GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
        }

        public bool HasSmoothUX()
        {
            // Relies on the same "SMOOTH" literal that GetSmoothUXValue returns, so the two must
            // change together.
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Lets a property reference only one existing Image object, never itself, recorded as a
        /// hard reference; any attributes the definition already had are replaced.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            var att = new KBObjectReferenceSettingsAttribute(new[] { ObjClass.Image });
            att.AllowNone = false;
            att.AllowMissingObject = false;
            att.SelfExclude = true;
            att.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard;
            definition.Attributes = new Attribute[] { att };
        }
    }
    #endregion // EntityDescriptor

    #region Versioning

    public partial class K2BGeneralSettings
    {
        public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
        {
            public GeneralSettingsVersionChangedEventArgs(K2BGeneralSettings generalSettings, Version fromVersion, Version toVersion) : base()
            {
                GeneralSettings = generalSettings;
                FromVersion = fromVersion;
                ToVersion = toVersion;
            }
        }
    
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            public override K2BGeneralSettings Get(KBModel model)
            {
                // Settings are always read from the design model whatever model is passed, so
                // every model of a KB resolves to the same object.
                KBModel dsgnModel = model.KB.DesignModel;

                var settingsObject = KBObject.Get(dsgnModel, _GeneralSettingsObjectGUID) as K2BGeneralSettings;

                if (settingsObject == null)
                {
                    settingsObject = new K2BGeneralSettings(dsgnModel);

                    // Previous-versions-compatible forms with a flat theme get the DesignSystem
                    // family, and responsive web design gets Default; any other combination leaves
                    // the family unset here.
                    if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.PreviousVersionsCompatible
                        && LanviRa.Utils.Constants.DefaultThemes.FlatThemes.Any(UsedTheme => UsedTheme == LanviRa.Utils.PropertiesDefinition.DefaultThemeWebProperty.Instance.GetValue(dsgnModel)))
                    {
                        DesignSystemFamilyProperty.Instance.SetValue(settingsObject, DesignSystemFamily.DesignSystem);
                    }
                    else if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.ResponsiveWebDesign)
                    {
                        DesignSystemFamilyProperty.Instance.SetValue(settingsObject, DesignSystemFamily.Default);
                    }

                    // A read-only new object is still returned, just not saved.
                    if (!settingsObject.IsReadOnly)
                    {
                        settingsObject.Save();
                    }
                    return settingsObject;
                }

                // Read-only objects skip both the GUID correction and the version notification.
                if (settingsObject.IsReadOnly)
                {
                    return settingsObject;
                }

                if (!settingsObject.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    settingsObject.Guid = _GeneralSettingsObjectGUID;
                    KBObjectSavePreferences objSavePref = new KBObjectSavePreferences();
                    // Validation errors are ignored so the GUID reassignment is saved even if
                    // other settings fail validation.
                    objSavePref.IgnoreValidationErrors = true;
                    settingsObject.Save(objSavePref);
                }

                Version fromVersion = (Version)LanviRa.Utils.PropertiesDefinition.ObjectVersionProperty.Instance.GetValue(settingsObject);

                // With a stored version of 1.0 and a CurrentVersion of 2.0, the event fires with
                // from 1.0 and to 2.0; an equal or newer version fires nothing, and this method
                // never updates the stored version itself.
                if (fromVersion < CurrentVersion)
                {
                    // The sender is this accessor, not the settings object, which handlers receive
                    // through the event args.
                    VersionChanged?.Invoke(this, new GeneralSettingsVersionChangedEventArgs(settingsObject, fromVersion, CurrentVersion));
                }

                return settingsObject;
            }
        }
    }

    #endregion // Versioning
}
