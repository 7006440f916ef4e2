/*
 * Supplies the single general-settings object of a knowledge base, plus small helpers that read
 * values from it. A nested single-instance provider looks the object up by a fixed GUID in the
 * design model. When the object is missing, the provider creates it, seeds its design-system
 * family from the model's web form defaults and responsive theme, and saves it if the object is
 * writable. When the object exists and is writable, the provider restores the fixed GUID and
 * raises VersionChanged if the stored object version is older than CurrentVersion.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using LanviRa.Utils;

using LanviRa.Utils.PropertiesDefinition;

using Artech.Genexus.Common;

using WebFormDefaults_Enum = Artech.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum;
using WebUserExperience_Enum = Artech.Genexus.Common.Properties.WBP.WebUserExperience_Enum;

namespace Jalnora.SELDAZO.Common.Entities
{
    #region Knowledge Base Object
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.UserCanCreateNew | ObjectTypeFlags.UserCanOpenDesigner | ObjectTypeFlags.UserCanOpenSources | ObjectTypeFlags.UserCanSendToSource | ObjectTypeFlags.UserCanUseAsNewReference) 
    ]
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the settings object and its stored and target versions to VersionChanged
            /// handlers. For example, an object stored at 1.0 with CurrentVersion 1.2 arrives with
            /// FromVersion 1.0 and ToVersion 1.2.
            /// </summary>
            public GeneralSettingsVersionChangedEventArgs(SELDAZOGeneralSettings generalSettings, Version fromVersion, Version toVersion)
            {
                GeneralSettings = generalSettings;
                FromVersion = fromVersion;
                ToVersion = toVersion;
            }
        }

        /// <summary>
        /// Provider registered as a SingleInstanceObject, so callers obtain the settings through
        /// Get rather than constructing them.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            public settings()
            {
            }

            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                // The passed model only leads to its KB; lookup and creation always happen in the
                // design model, so every model of one KB resolves to the same object.
                KBModel dsgnModel = model.KB.DesignModel;
                var res = KBObjectUtils.GetKBObjectFromGUID(dsgnModel, SELDAZOGeneralSettings._GeneralSettingsObjectGUID) as SELDAZOGeneralSettings;
                if (res == null)
                {
                    var cm = new SELDAZOGeneralSettings(dsgnModel);

                    // Seeding rule: previous-versions-compatible forms whose responsive theme is
                    // one of the flat theme names get Fluent, and responsive forms get Material.
                    // Any other combination leaves the family unset here.
                    if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.PreviousVersionsCompatible
                        &&
                        LanviRa.Utils.Constants.DefaultThemes.FlatThemes.Any(familyName => familyName == ResponsiveWebThemeProperty.Instance.GetValue(dsgnModel)))
                    {
                        DesignSystemFamilyProperty.Instance.SetValue(cm, DesignSystemFamily.Fluent);
                    }
                    else if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == WebFormDefaults_Enum.Responsive)
                    {
                        DesignSystemFamilyProperty.Instance.SetValue(cm, DesignSystemFamily.Material);
                    }

                    // A read-only object is not saved but is still returned, so callers get an
                    // in-memory instance either way.
                    if (!cm.IsReadOnly)
                        cm.Save();

                    res = cm;
                }
                else 
                {
                    if (!res.IsReadOnly)
                    {
                        // Re-stamps the fixed GUID when the loaded object carries another one. The
                        // save uses preferences with OverrideCleanDirty set.
                        if (!res.Guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
                        {
                            res.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
                            KBObjectSavePreferences savePrefs = new KBObjectSavePreferences();
                            savePrefs.OverrideCleanDirty = true;
                            res.Save(savePrefs);
                        }

                        Version designVersion = ObjectVersionProperty.Instance.GetValue(res);
                        if (designVersion < SELDAZOGeneralSettings.CurrentVersion)
                        {
                            // Copying the delegate to a local keeps the null check and the call on
                            // the same handler list. Nothing is raised when the stored version is
                            // equal or newer, or when the object is read-only.
                            EventHandler<GeneralSettingsVersionChangedEventArgs> handler = VersionChanged;
                            if (handler != null)
                                handler(this, new GeneralSettingsVersionChangedEventArgs(res, designVersion, CurrentVersion));
                        }
                    }
                }
                return res;
            }
        }
        #endregion

        public string GetSmoothUXValue()
        {
            // Reads the WebUserExperience property by name. Smooth maps to "SMOOTH", and every
            // other value maps to "COMPATIBLE".
            return (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Smooth) ? "SMOOTH" : "COMPATIBLE";
        }
        public bool HasSmoothUX()
        {
            // Compares the string from GetSmoothUXValue, so both methods always agree on the same
            // rule.
            return (GetSmoothUXValue() == "SMOOTH");
        }

        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute a;
            // Limits the property to references to Image objects. References are declared weak,
            // the owning object cannot pick itself, and both an empty choice and a reference to a
            // missing object are refused.
            a = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            a.DeclareReferences = ReferenceType.Weak;
            a.SelfExclude = true;
            a.AllowNone = false;
            a.AllowMissingObject = false;

            // Assigns a new array, so any attributes the definition held before are replaced
            // rather than extended.
            definition.Attributes = new Attribute[] { a };
        }
    }
}
