/*
 * Extends the K2BGeneralSettings knowledge-base object with helpers that read the web
 * user-experience setting and restrict a property to image references, plus a single-instance
 * accessor that finds or creates the settings object in the KB's design model. For a new object,
 * the accessor seeds the design system family from model properties and saves it when allowed. For
 * an existing writable object, it forces the Guid to a fixed value and raises
 * GeneralSettingsVersionChanged when the stored version differs from CurrentVersion.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Resources.UI;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.UI.Framework.Services;

using GXProperties = Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.Visible | ObjectTypeFlags.Designer | ObjectTypeFlags.GenerateModel | ObjectTypeFlags.IncludeParents)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the settings object, the version read from it and the version it was
            /// compared against, for handlers of GeneralSettingsVersionChanged.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public GeneralSettingsVersionChangedEventArgs(K2BGeneralSettings generalSettings, Version fromVersion, Version toVersion)
            {
                GeneralSettings = generalSettings;
                FromVersion = fromVersion;
                ToVersion = toVersion;
            }
        }

        /// <summary>
        /// Collapses the WebUserExperience enum into two strings: Smooth gives "SMOOTH", and every
        /// other value gives "COMPATIBLE".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<GXProperties.WBP.WebUserExperience_Enum>("WebUserExperience") == GXProperties.WBP.WebUserExperience_Enum.Smooth)
                return "SMOOTH";
            else
                return "COMPATIBLE";
        }

        /// <summary>
        /// True only when the mapping above yields SMOOTH, so both methods always agree on the same
        /// property check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Overwrites any attributes already on the definition with a single reference-settings
        /// attribute. It limits choices to Image objects, declares weak references, excludes the
        /// object itself and requires an existing object rather than none.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImageRestriction(Jalnora.Common.Properties.PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute attribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            attribute.DeclareReferences = Udm.Framework.References.ReferenceType.Weak;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { attribute };
        }

        /// <summary>
        /// Get always resolves the object in the KB's design model, whatever model is passed in,
        /// while the installation status is read from the passed model.
        /// </summary>
        private class Settings : SingleInstanceObject<K2BGeneralSettings>
        {
            public override K2BGeneralSettings Get(KBModel model)
            {
                var designModel = model.KB.DesignModel;
                K2BGeneralSettings generalSettings = FindGeneralSettings(designModel);
                if (generalSettings == null)
                {
                    generalSettings = new K2BGeneralSettings(designModel);
                    // Flat is chosen only when the model defaults to FlatUX and the responsive
                    // theme matches a known flat theme, ignoring case. For example, FlatUX with a
                    // non-flat theme fails this check and the next one too, so the family is left
                    // unset.
                    if (WebFormDefaultsProperty.Instance.GetValue(designModel) == GXProperties.MODEL.WebFormDefaults_Enum.FlatUX
                        && LanviRa.Utils.Constants.DefaultThemes.FlatThemes.Any(theme => theme.Equals(ResponsiveWebThemeProperty.Instance.GetValue(designModel), StringComparison.OrdinalIgnoreCase)))
                    {
                        DesignSystemFamilyProperty.Instance.SetValue(generalSettings, LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.Flat);
                    }
                    else if (WebFormDefaultsProperty.Instance.GetValue(designModel) == GXProperties.MODEL.WebFormDefaults_Enum.NoWFDefaults)
                    {
                        DesignSystemFamilyProperty.Instance.SetValue(generalSettings, LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.Theme);
                    }

                    // The new object is stored only when it is writable and LanviRa is active in
                    // the model; otherwise the unsaved instance is still returned.
                    if (!generalSettings.IsReadOnly && Jalnora.SELDAZO.Common.PropertyDefinitions.LanviRaInstallationStatusProperty.Instance.GetValue(model) == LanviRaStatus.Active)
                        generalSettings.Save();

                    return generalSettings;
                }

                // Read-only objects are returned as found, with no Guid correction and no version
                // event.
                if (generalSettings.IsReadOnly)
                    return generalSettings;

                // Normalizes the Guid to the fixed settings Guid. PreventDirtyFlag is set on this
                // save so the correction is not treated as a user modification.
                if (!generalSettings.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    generalSettings.Guid = _GeneralSettingsObjectGUID;
                    KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                    preferences.PreventDirtyFlag = true;
                    generalSettings.Save(preferences);
                }

                // Any difference between the stored version and CurrentVersion raises the event,
                // whether the stored version is older or newer. The stored version is not updated
                // here, and the object is returned either way.
                Version oldVersion = ObjectVersionProperty.Instance.GetValue(generalSettings);
                if (!CurrentVersion.Equals(oldVersion))
                {
                    // The handler is copied to a local before the null check so the invocation
                    // uses one consistent delegate. The sender passed is this accessor, not the
                    // settings object.
                    var settingsVersionChangedEvent = GeneralSettingsVersionChanged;
                    if (settingsVersionChangedEvent != null)
                        settingsVersionChangedEvent(this, new GeneralSettingsVersionChangedEventArgs(generalSettings, oldVersion, CurrentVersion));
                }

                return generalSettings;
            }
        }
    }
}
