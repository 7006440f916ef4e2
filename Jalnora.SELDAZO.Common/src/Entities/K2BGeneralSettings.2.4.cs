/*
 * Extends the settings object with helpers for the web experience mode, an event-argument type for
 * version changes, and a single-instance accessor that fetches or creates the settings object. The
 * accessor always works on the knowledge base's design model and looks the object up by a fixed
 * GUID. When the object is missing, it creates one, seeds its design system family from the
 * model's web form defaults, and saves it unless it is read-only. When the object exists and is
 * writable, the accessor fixes its GUID and raises the class-level GeneralSettingsVersionChanged
 * handlers if the stored version differs from CurrentVersion.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Artech.Common.Properties;
using Artech.Architecture.Common.Attributes.Descriptors;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Architecture.Common.Collections;
using Artech.Common.Collections;
using Artech.Architecture.Common.Array;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Descriptors.Properties;
using Artech.Architecture.Common.Categories;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Converters;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Xml;
using Artech.Architecture.Common.Services;
using Artech.Common.Forms;
using Artech.Common.Helpers.Packages;
using Artech.Architecture.Language.Objects;
using Artech.Architecture.Language.Commands;
using LanviRa.Utils.Attributes;
using LanviRa.Utils;
using Artech.Genexus.Common;
using System.Windows.Forms;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Properties.WBP;
using LanviRa.Utils.Attributes.PropertyAttributes;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties.MODEL;
using System.Drawing;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor(KB_OBJ_TYPE_NAME, "K2BGeneralSettings", "K2BGeneralSettings", KBObjectDescriptor.KB_OBJ_STD_FLAGS)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Returns "SMOOTH" only when WebUserExperience is Full. Every other value yields
        /// "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (this.GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Full)
            {
                return "SMOOTH";
            }

            return "COMPATIBLE";
        }

        /// <summary>
        /// Compares against the literal returned above, so that string and this one must change
        /// together.
        /// </summary>
        public bool HasSmoothUX()
        {
            return this.GetSmoothUXValue() == "SMOOTH";
        }

        public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the settings object plus the stored version (from) and CurrentVersion (to),
            /// so handlers can decide what to migrate.
            /// </summary>
            public GeneralSettingsVersionChangedEventArgs(K2BGeneralSettings generalSettings, Version fromVersion, Version toVersion)
            {
                this.GeneralSettings = generalSettings;
                this.FromVersion = fromVersion;
                this.ToVersion = toVersion;
            }
        }

        private partial class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Ignores which model is passed and resolves through model.KB.DesignModel, so every
            /// model shares the same settings object.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings generalSettings;
                var dsgnModel = (KBModel)model.KB.DesignModel;
                generalSettings = KBObjectUtils.GetKBObjectFromGUID(dsgnModel, K2BGeneralSettings._GeneralSettingsObjectGUID) as K2BGeneralSettings;
                if (generalSettings == null)
                {
                    // Seeds the design system family from the model's web form defaults. GeneXus
                    // maps to the GeneXus family. Bootstrap maps to Flat only if at least one flat
                    // default theme passes IsResponsiveTheme. Any other case keeps the new
                    // object's default.
                    generalSettings = new K2BGeneralSettings(dsgnModel);

                    if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.GeneXus)
                    {
                        LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.SetValue(generalSettings, LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.GeneXus);
                    }
                    else if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.Bootstrap)
                    {
                        if (Constants.DefaultThemes.FlatThemes.Any(generalSettings.IsResponsiveTheme))
                        {
                            LanviRa.Utils.PropertiesDefinition.DesignSystemFamilyProperty.Instance.SetValue(generalSettings, LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.Flat);
                        }
                    }

                    // A read-only object is returned unsaved, so the next call creates a fresh one
                    // again.
                    if (!IsReadOnly(generalSettings))
                    {
                        SaveGeneralSettings(generalSettings);
                    }
                }
                else if (!IsReadOnly(generalSettings))
                {
                    // Forces the fixed GUID onto the existing object and saves it with checkout
                    // shown, so later lookups by that GUID find it.
                    if (!generalSettings.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                    {
                        generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
                        KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                        preferences.ShowCheckout = true;
                        generalSettings.Save(preferences);
                    }

                    // Version's != compares component values, not references. The stored version
                    // is read as Version before comparing.
                    Version version = (Version)ObjectVersionProperty.Instance.GetValue(generalSettings);
                    if (version != CurrentVersion)
                    {
                        // Copying the handler to a local keeps it from turning null between the
                        // check and the call. The event fires on every writable Get while the
                        // versions still differ.
                        var ce = K2BGeneralSettings.GeneralSettingsVersionChanged;
                        if (ce != null)
                        {
                            ce(this, new GeneralSettingsVersionChangedEventArgs(generalSettings, version, CurrentVersion));
                        }
                    }
                }

                return generalSettings;

            }
        }


        public void ImageRestriction(PropDefinition definition)
        {
            // Replaces any existing attributes with one strong reference restricted to Image
            // objects. The reference must not be none, must not point to the owner itself, and
            // must not name a missing object.
            definition.Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) 
                { DeclareReferences = ReferenceType.Strong, AllowNone = false, SelfExclude = true, AllowMissingObject = false} };
        }
    }
}
