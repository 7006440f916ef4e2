/*
 * Defines the knowledge-base object that holds the K2B general settings and gives code one way to
 * reach it. The nested settings class finds the stored object by a fixed GUID, or builds a new one
 * when none is found. It also rewrites the GUID of a found object when it differs from the fixed
 * one. Static properties on the class read and write individual values through Instance, using the
 * string keys that ExtendObjectPropertyDefinition registers. These keys must stay identical in
 * both places, or reads return the resolver or default value instead of what was written. The
 * definition method also sets each property's category, default, allowed values, resolvers and
 * reference rules, and hides the inherited Name and Description.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Artech.Common.Properties;
using System.Reflection;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties.WBP;
using Jayrock.Json;
using GarmeLin.Common;
using Artech.Architecture.Common.Properties;
using System.Drawing;
using System.Drawing.Design;
using Artech.Genexus.Common;
using Artech.Common.Services.Notifications;
using Artech.Udm.Framework.References;


namespace Jalnora.SELDAZO.Common.Entities
{
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.ReferenceType)]

    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed identity of the settings object in every model. Get looks the object up by this
        /// GUID, and it writes this GUID back onto a found object whose own GUID differs.
        /// </summary>
        private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// One shared cache object for the whole process. Both InstanceCache and Instance go
        /// through it, so every static accessor below reaches the settings through this field.
        /// </summary>
        private static settings instance = new settings();

        /// <summary>
        /// Loader used by the single-instance cache. Its Get method is the only code shown that
        /// decides whether an existing stored object is reused or a new one is built.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Resolves the settings for one model. It looks the object up by the fixed GUID,
            /// records whether the model's KB version is frozen, and builds a new object when the
            /// lookup fails. When it reuses an object with a different GUID, it assigns the fixed
            /// GUID and force-saves only outside a frozen version. NoInlining on this and the other
            /// members means the JIT keeps each of them as a separate call.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                // Stays null unless the lookup below finds a stored object that is a
                // K2BGeneralSettings.
                K2BGeneralSettings result = null;
                bool modified;
                Guid guid;
                KBObjectSavePreferences savePreferences;

              
                // GetKey is called once to test for a stored key and again to load the object. If
                // no key exists, result stays null and a new object is built further down. If the
                // stored object has another type, the as cast also yields null and the same path
                // is taken.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    result = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }
                // The flag holds the frozen state of the KB version, and false when the model has
                // no version. It is read only to decide whether the GUID correction below may be
                // saved.
                if (model.KBVersion != null)
                {
                    modified = model.KBVersion.IsFrozen;
                }
                else
                {
                    modified = false;
                }
               

                // A missing or mistyped object leads to a fresh instance for this model. This
                // method neither saves it nor sets its GUID, so callers get an in-memory object
                // until something else saves it.
                if (result == null)
                {
                    result = new K2BGeneralSettings(model);
                }
                else
                {
                    // Guid is a value type, so this copy is compared on its own and the object is
                    // not touched until the assignment below.
                    guid = result.Guid;
                    // Realigns a found object whose GUID does not match the fixed one, so later
                    // lookups by _GeneralSettingsObjectGUID reach it.
                    if (!guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                    {
                        result.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
                        // Default preferences are built even when the version is frozen, but they
                        // are used only when a save happens.
                        savePreferences = new KBObjectSavePreferences();
                        // In a frozen version the new GUID is set on the object but not saved
                        // here. Otherwise ForceSave makes the save go through, since setting the
                        // GUID alone may not count as a change the save picks up.
                        if (!modified)
                        {
                            savePreferences.ForceSave = true;
                            result.Save(savePreferences);
                        }
                    }
                } 

                // Either the reused, possibly realigned, object or a new unsaved one; this method
                // never returns null.
                return result;
            }

             
        }
        
        
        /// <summary>
        /// Exposes the shared cache object itself, for callers that need the SingleInstanceObject
        /// API rather than the settings object.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return K2BGeneralSettings.instance;
            }
        }

        /// <summary>
        /// Returns whatever the cache's Instance yields. Every static setting property in this
        /// class reads and writes through this object, never through a model passed in by the
        /// caller.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return K2BGeneralSettings.instance.Instance;
            }
        }

        /// <summary>
        /// Returns the settings for a given model. For the context model it uses the cached
        /// Instance. For any other model it calls Get directly, which repeats the key lookup on
        /// every call. When nothing is stored, that path returns a new unsaved object each time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // Compares the argument with Context.Model. Only a match takes the cached path; every
            // other model, including null, goes to Get.
            if (model == Context.Model)
            {
                return Instance;
            }
            else
            {
                return K2BGeneralSettings.instance.Get(model);
            }
        }


        /// <summary>
        /// Delegates to the DefaultUxConfigurationProperty helper, whose definition
        /// ExtendObjectPropertyDefinition adds. The value is always stored on Instance.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// Note the key "TransactionDescriptionsLayout", which differs from this property's name.
        /// It must match the definition added in ExtendObjectPropertyDefinition, where the value is
        /// typed as string with the allowed values Left and Top.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (DescriptionLayoutValue)Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            // Stores the enum as its name text, because the registered property is string-typed.
            // The getter then turns that text back into DescriptionLayoutValue through
            // Property<T>.ConvertTo.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Same pattern as TransactionDescriptionLayout, but under the key
        /// "FiltersDescriptionsLayout", which is registered in the filters category with the same
        /// Left/Top values.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (DescriptionLayoutValue)Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// The stored value is run through Property&lt;Boolean&gt;.ConvertTo and cast. The setter
        /// writes the bool itself, unlike the layout setters above, which write text.
        /// </summary>
        public static Boolean IncludeGenericFilter
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (Boolean)Property<Boolean>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Read and written under the key "GridActionsVisibility", whose definition has no explicit
        /// default and gets its value from GridActionsVisibilityResolver.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (GridActionsVisibility)Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Registered with a default of false, so this reads false until the value is set.
        /// </summary>
        public static Boolean GenerateRecordCountTextblock
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (Boolean)Property<Boolean>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Goes through the GeneratePanelTitlesProperty helper rather than a string key. The
        /// helper's definition is the first one registered in ExtendObjectPropertyDefinition.
        /// </summary>
        public static Boolean GeneratePanelTitles
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// Returns the raw reference, whose default is null. When unset, ImageResolver is given
        /// "LanviRaComponentOpen" to supply a value.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        /// <summary>
        /// Loads the referenced object from Instance's model and returns its Name. The reference
        /// must be set and point to an object present in that model, because EntityKey and Name are
        /// read with no null check.
        /// </summary>
        public static String CollapsibleOpenImageName
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (String)(KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleOpenImage.EntityKey).Name); }
            
        }

        /// <summary>
        /// A theme class name stored as text; the default is
        /// "LanviRaTable_CollapsedComponentContainer".
        /// </summary>
        public static String ComponentContainerCollapsedClass
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerCollapsedClass"); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        /// <summary>
        /// A plain string setting with the default "LanviRaTable_ComponentContainer"; the setter
        /// stores the text as given.
        /// </summary>
        public static String ComponentContainerClass
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerClass"); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        /// <summary>
        /// Read under the key "ComponentIconClass", whose registered default is
        /// "LanviRaImage_ComponentIcon".
        /// </summary>
        public static String ComponentIconClass
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<String>("ComponentIconClass"); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Counterpart of CollapsibleOpenImage, with a default reference of null and ImageResolver
        /// given "LanviRaComponentCollapse".
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        /// <summary>
        /// Same lookup as CollapsibleOpenImageName, applied to the collapse image reference, and
        /// with the same need for a set, resolvable reference.
        /// </summary>
        public static String CollapsibleCollapseImageName
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (String)(KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleCollapseImage.EntityKey).Name); }           

        }
        
        /// <summary>
        /// Builds a System.Version from the assembly's informational version.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private System.Version GetLanviRaVersion()
        {
            // Looks only at attributes applied directly to this class's assembly. The array may be
            // empty when the attribute is absent.
            object[] attributes = typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            // Uses the first attribute found. System.Version accepts only two to four
            // dot-separated numbers, for example "3.5.1" gives major 3, minor 5, build 1. Text
            // with any other suffix makes the constructor throw.
            return new System.Version((attributes[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

       

        /// <summary>
        /// Registers every general setting on this object. Each block builds a PropDefinition with
        /// a key, type, category path, description and usually a default, then may add resolvers or
        /// reference rules before adding it. The keys are the strings that GetPropertyValue and
        /// SetPropertyValue use elsewhere, so renaming one cuts off values already stored under it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Holds each definition while it is being set up. One variable is reused throughout,
            // so each block must finish configuring its definition before the next assignment.
            PropDefinition combo;
            KBObjectReferenceSettingsAttribute kbReferenceType;
            KBObjectReference styleRef;
            KBObjectReferenceSettingsAttribute kbReferenceTypeTop;
            KBObjectReferenceSettingsAttribute kbReferenceTypeProc;
            KBObjectReferenceSettingsAttribute kbReferenceTypeWT;
            string multipleFiltersCategory;

            // Must run first. It adds the inherited definitions, including Name and Description,
            // which are looked up and hidden at the end of this method.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Reuses the helper's definition instead of building one, and only replaces its
            // description before adding it.
            combo = GeneratePanelTitlesProperty.PropertyDefinition;
            combo.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(combo);

            // No category is given, so this and GridActionsVisibility are placed without a
            // category path.
            combo = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            combo.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(combo);

            // The explicit null default means GridActionsVisibilityResolver provides the effective
            // value.
            combo = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", (Object)null);
            combo.Resolvers.Add(new GridActionsVisibilityResolver());
            combo.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(combo);

            // Category paths are passed as written. Some begin with a backslash and some do not,
            // so a new property should copy the exact form used by its neighbours.
            combo = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(combo);

            combo = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            combo.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(combo);

            // Declared as string, not as DescriptionLayoutValue. The TransactionDescriptionLayout
            // accessor therefore converts in both directions.
            combo = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            combo.DisplayName = "Descriptions Layout";
            // StandardValuesConverter together with BasicValuesResolver limits the editor to the
            // listed values, Left and Top.
            combo.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            combo.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // UXConfigurationDefaultResolver receives three candidate defaults, here Top, Left and
            // Left; which one applies is decided inside that resolver.
            combo.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(combo);

            // The null default leaves the reference empty until ImageResolver or a user supplies
            // one.
            combo = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            combo.DisplayName = "Collapsible Component Open Image";
            // ImageRestriction replaces combo.Attributes, so it has to be called before any other
            // attribute setup on the same definition.
            ImageRestriction(combo);
            combo.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(combo);

            combo = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            combo.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(combo);
            combo.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(combo);

            // This and the next two class-name settings store theme class names as plain text,
            // with no resolver or value list.
            combo = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            combo.DisplayName = "Component Icon Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            combo.DisplayName = "Component Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            combo.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            combo.DisplayName = "Generate Date Filters";
            propDefinition.Add(combo);

            // From here the filter settings use a category path with a leading backslash, while
            // GenerateDateFilters above uses the form without one.
            combo = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            combo.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(combo);

            combo = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            // LanguageStringResolver receives its three texts in Spanish, English, Portuguese
            // order, matching the Resources names passed at the date-range definition below.
            combo.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            combo.DisplayName = "Label Date From";
            propDefinition.Add(combo);

            // Unlike LabelDateFrom, the fourth argument here is "Label Date To" rather than empty.
            // The label text itself comes from the resolver.
            combo = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            combo.DisplayName = "Label Date To";
            combo.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(combo);

            // The default is the expression text "ServerDate() - 30", stored verbatim. Nothing
            // here evaluates it.
            combo = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            combo.DisplayName = "Default Date From";
            propDefinition.Add(combo);

            combo = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            combo.DisplayName = "Default Date To";
            propDefinition.Add(combo);

            // Restricted to Right and Bottom by the standard-values converter and value list; the
            // default is Right.
            combo = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            combo.DisplayName = "Search Button Layout";
            combo.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            combo.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(combo);

            // The default is a condition template that keeps the placeholders <attName> and
            // <varName> as literal text.
            combo = new PropDefinition("StringSearch", typeof(String), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            combo.DisplayName = "String Search";
            propDefinition.Add(combo);

            combo = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            combo.DisplayName = "Descriptions Layout";
            combo.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            combo.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            combo.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(combo);

            // Reference to a procedure. It is declared as a hard reference and may be left empty
            // (AllowNone is true), but it may not point to a missing object.
            combo = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            combo.DisplayName = "Default Summary Generator";
            combo.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            kbReferenceTypeProc = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            kbReferenceTypeProc.DeclareReferences = ReferenceType.Hard;
            kbReferenceTypeProc.AllowNone = true;
            kbReferenceTypeProc.AllowMissingObject = false;
            // Assigning a new one-element array replaces any attributes the definition had before.
            combo.Attributes = new System.Attribute[1] { kbReferenceTypeProc };
            propDefinition.Add(combo);

            // Enum-typed setting whose default is FilterSummaryRender_Enum.Tags.
            combo = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(combo);

            combo = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            combo.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(combo);

            // Its value is read through the static IncludeGenericFilter accessor. The default is
            // true.
            combo = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            combo.DisplayName = "Include Generic Filter";
            propDefinition.Add(combo);

            combo = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            combo.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(combo);

            combo = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            combo.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(combo);

            // An empty KBObjectReference is the default here, not null. DefaultThemeResolver
            // supplies the actual theme.
            styleRef = new KBObjectReference();
            combo = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", styleRef);
            combo.Resolvers.Add(new DefaultThemeResolver());
            combo.DisplayName = "WebTheme";
            // Restricts the value to objects of the Theme class, declared as a hard reference.
            // AllowNone and AllowMissingObject are both false.
            kbReferenceTypeTop = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            kbReferenceTypeTop.DeclareReferences = ReferenceType.Hard;
            kbReferenceTypeTop.AllowNone = false;
            kbReferenceTypeTop.AllowMissingObject = false;
            combo.Attributes = new System.Attribute[1] { kbReferenceTypeTop };
            propDefinition.Add(combo);
            // The responsive theme definition comes from its own helper and is added with no
            // changes.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            combo = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            combo.DisplayName = "Set Object Theme";
            propDefinition.Add(combo);
            // Adds the definition that backs the static DefaultUXConfiguration accessor.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default is given; DefaultWebUserExperienceResolver supplies it. GetSmoothUXValue
            // reads this key.
            combo = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            combo.DisplayName = "Web User Experience";
            combo.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            combo.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(combo);

            combo = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            combo.DisplayName = "OrderedBy";
            propDefinition.Add(combo);

            // The null default hands the text to LanguageStringResolver, with Spanish, English and
            // Portuguese variants.
            combo = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", (Object)null);
            combo.DisplayName = "GridLevelHeaderTitle";
            combo.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(combo);

            combo = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", (Object)null);
            combo.DisplayName = "FreeStyleLevelHeaderTitle";
            combo.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(combo);

            // An image reference with a weak external declaration, SelfExclude set, and neither an
            // empty nor a missing object allowed. DefaultSelectActionInComboImageResolver supplies
            // the default.
            combo = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            combo.DisplayName = "SelectActionInComboImage";
            // A new attribute object is created for each definition, so changing one definition's
            // settings does not affect the others.
            kbReferenceType = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            kbReferenceType.DeclareReferences = ReferenceType.WeakExternal;
            kbReferenceType.SelfExclude = true;
            kbReferenceType.AllowNone = false;
            kbReferenceType.AllowMissingObject = false;
            combo.Attributes = new System.Attribute[1] { kbReferenceType };
            combo.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            combo.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(combo);

            // The explicit default of false sits beside a resolver that gets the candidates false,
            // false and true.
            combo = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            combo.DisplayName = "Add Start/End Captions In Combo Actions";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)false, (Object)false, (Object)true));
            propDefinition.Add(combo);

            // Limited to OnlyVisibleRows and AllSelectedRows; the default is AllSelectedRows.
            combo = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            combo.DisplayName = "RowSelectionScope";
            combo.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            combo.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(combo);

            combo = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            combo.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(combo);

            combo = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            combo.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(combo);

            combo = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            combo.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(combo);

            // This default includes the double-quote characters in the stored text, unlike the
            // other message defaults in this section.
            combo = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            combo.DisplayName = "ConfirmMessage";
            propDefinition.Add(combo);

            combo = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            combo.DisplayName = "ConfirmOK";
            propDefinition.Add(combo);

            combo = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", (Object)null);
            // The null default leaves the class name to UXConfigurationDefaultResolver and its
            // three candidate class names.
            combo.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            combo.DisplayName = "ConfirmOKClass";
            propDefinition.Add(combo);

            combo = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            combo.DisplayName = "ConfirmCancel";
            propDefinition.Add(combo);

            combo = new PropDefinition("ConfirmCancelClass", typeof(String), @"\General\Actions", "", (Object)null);
            combo.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            combo.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(combo);

            combo = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(combo);

            // Default popup size in whole numbers: 430 for height and, in the next definition, 650
            // for width.
            combo = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            combo.DisplayName = "PopUpHeight";
            propDefinition.Add(combo);

            combo = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            combo.DisplayName = "PopUpWidth";
            propDefinition.Add(combo);

            // The registered default is false, while the resolver is given true, true and false as
            // its candidates.
            combo = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            combo.DisplayName = "Hide Search Button";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)true, (Object)true, (Object)false));
            propDefinition.Add(combo);

            combo = new PropDefinition("ExecuteComboActionOnClick", typeof(Boolean), "\\General\\Actions", "Execute Combo Action On Click", true);
            combo.DisplayName = "Execute Combo Action On Click";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)true, (Object)true, (Object)false));
            propDefinition.Add(combo);

            combo = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            combo.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(combo);

            // Font settings carry a default Font plus FontEditor and FontConverter types, so the
            // designer can edit them and turn them into text. This default is the generic
            // monospace family at size 26, bold.
            combo = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            combo.DisplayName = "Title Font";
            propDefinition.Add(combo);

            combo = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            combo.DisplayName = "NotAuthorized Font";
            propDefinition.Add(combo);

            combo = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            combo.DisplayName = "Filter Desc Font";
            propDefinition.Add(combo);

            combo = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            combo.DisplayName = "Filter Field Font";
            propDefinition.Add(combo);

            combo = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            combo.DisplayName = "Columns Font";
            propDefinition.Add(combo);

            combo = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(System.Drawing.FontConverter));
            combo.DisplayName = "Row Field Font";
            propDefinition.Add(combo);

            combo = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            combo.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(combo);

            // An integer default of 8, read under the key "SpaceBetweenColumns".
            combo = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            combo.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(combo);

            combo = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            combo.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(combo);

            combo = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            combo.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(combo);

            combo = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            combo.DisplayName = "UseBaseTrn";
            propDefinition.Add(combo);

            combo = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            combo.DisplayName = "NoResultsLabel";
            propDefinition.Add(combo);

            combo = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            combo.DisplayName = "RecordCountCaption";
            propDefinition.Add(combo);

            // The default is one string of ten comma-separated class names with no spaces, and the
            // value is stored and returned as that single string.
            combo = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            combo.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(combo);

            combo = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            combo.DisplayName = "ShowActionsOnlyIfAvailable";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)true, (Object)true, (Object)false));
            propDefinition.Add(combo);

            combo = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            combo.DisplayName = "UseGenexusPaging";
            propDefinition.Add(combo);

            combo = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
            combo.DisplayName = "UniversalDefaultDataSelector";
            kbReferenceTypeWT = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            kbReferenceTypeWT.DeclareReferences = ReferenceType.WeakExternal;
            kbReferenceTypeWT.SelfExclude = true;
            kbReferenceTypeWT.AllowNone = false;
            kbReferenceTypeWT.AllowMissingObject = false;
            combo.Attributes = new System.Attribute[1] { kbReferenceTypeWT };
            propDefinition.Add(combo);

            combo = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            combo.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(combo);

            combo = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            combo.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(combo);

            combo = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            combo.DisplayName = "GenerateMessageQueueDisplayCode";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)true, (Object)true, (Object)false));
            propDefinition.Add(combo);

            // The key "UseNewPagination" and the label "UsePaginationBar" differ. Code reading the
            // value must use the key.
            combo = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            combo.DisplayName = "UsePaginationBar";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)true, (Object)true, (Object)false));
            propDefinition.Add(combo);

            // The key is "PageLastCaption" and the label shown is "Page Previous Caption". The
            // default is the HTML entity text "&laquo;", stored verbatim.
            // PaginationBarVisibleResolver is attached to both caption settings.
            combo = new PropDefinition("PageLastCaption", typeof(String), "\\General\\Responsive Web Design", "", "&laquo;");
            combo.Resolvers.Add(new PaginationBarVisibleResolver());
            combo.DisplayName = "Page Previous Caption";
            propDefinition.Add(combo);

            combo = new PropDefinition("PageNextCaption", typeof(String), "\\General\\Responsive Web Design", "", "&raquo;");
            combo.DisplayName = "Page Next Caption";
            combo.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(combo);

            combo = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            combo.DisplayName = "RowsPerPage";
            propDefinition.Add(combo);

            // This call uses a six-argument constructor overload, with the label text given twice
            // before the default of true.
            combo = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            combo.DisplayName = "PersistSelectedRows";
            propDefinition.Add(combo);

            combo = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            combo.DisplayName = "CheckBox Column Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            combo.DisplayName = "Check All Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            combo.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            combo.DisplayName = "GenerateGridSettings";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver((Object)true, (Object)true, (Object)false));
            propDefinition.Add(combo);

            // No default is given; GridSettingsLabelresolver supplies the title.
            combo = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            combo.DisplayName = "GridSettingsLabel";
            combo.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            combo.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            combo.DisplayName = "GridSettingsExpandSymbol";
            // The resolver gets an empty string, an HTML character reference and another empty
            // string as its three candidates, so two of them give no symbol.
            combo.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            combo.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            combo.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            combo.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            combo.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(combo);

            combo = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            combo.DisplayName = "GridSettingsSaveButtonClass";
            combo.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(combo);

            // The default is assigned through the DefaultValue property after construction, not
            // through a constructor argument. It has the same effect for reads as the other
            // defaults.
            combo = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            combo.DisplayName = "No Skip Responsive Sizes Default";
            combo.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(combo);

            // The advanced-filter settings use the category root "Grid" instead of "General".
            combo = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            combo.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(combo);

            // The default state is OpenIfInUse.
            // CollapsibleAdvancedFiltersStartStateVisibleResolver is attached to this setting.
            combo = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            combo.DisplayName = "Collapsible Advanced Filters Start State";
            combo.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            combo.DisplayName = "Advanced Filters Title";
            propDefinition.Add(combo);

            combo = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            combo.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(combo);

            // This class setting and the next three are built without a default and then get one
            // through DefaultValue.
            combo = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            combo.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(combo);

            combo = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            combo.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(combo);

            combo = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            combo.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(combo);

            combo = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            combo.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(combo);

            combo = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(combo);

            combo = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(combo);

            // An image reference with the same rules ImageRestriction applies, written out inline
            // and with no resolver.
            combo = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            kbReferenceType = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            kbReferenceType.DeclareReferences = ReferenceType.WeakExternal;
            kbReferenceType.SelfExclude = true;
            kbReferenceType.AllowNone = false;
            kbReferenceType.AllowMissingObject = false;
            combo.Attributes = new System.Attribute[1] { kbReferenceType };
            propDefinition.Add(combo);

            combo = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            combo.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(combo);

            combo = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(combo);

            combo = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            combo.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(combo);

            // The same image rules as AddFilterActionImage, plus
            // RemoveFilterActionImageDefaultResolver to supply the image.
            combo = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            kbReferenceType = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            kbReferenceType.DeclareReferences = ReferenceType.WeakExternal;
            kbReferenceType.SelfExclude = true;
            kbReferenceType.AllowNone = false;
            kbReferenceType.AllowMissingObject = false;
            combo.Attributes = new System.Attribute[1] { kbReferenceType };
            combo.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            combo.DefaultValue = "Image_Action";
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            combo.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(combo);

            // Every definition until the reassignment below goes into this MultipleCombo category.
            // Moving a block past the reassignment changes its category.
            multipleFiltersCategory = @"Grid\Filters\MultipleFilters\MultipleCombo";

            combo = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
            combo.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
            combo.DisplayName = "Allow Search In List";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
            combo.DisplayName = "Search In List Invite Message";
            // The resolver is given three empty strings, so this invite message resolves to empty
            // text in each of its three languages.
            combo.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
            combo.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            combo.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(combo);

            // ImageRestriction only adds reference rules; no default image resolver is attached,
            // so the reference stays null until set.
            combo = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
            combo.DisplayName = "Clear Selection Action Image";
            ImageRestriction(combo);
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            combo.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            combo.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            combo.DisplayName = "Clear Selection Action Alternate Text";
            // ObjectReferenceNotNullVisibleResolver is given the key of the image setting above,
            // so it works from that setting's reference.
            combo.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
            combo.DisplayName = "Expand Label Caption";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
            combo.DisplayName = "Main Table Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
            combo.DisplayName = "Table Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
            combo.DisplayName = "Table Filter Title Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
            combo.DisplayName = "Combo Title Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
            combo.DisplayName = "List Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
            combo.DisplayName = "List Filter Variable Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
            combo.DisplayName = "Grid Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", (Object)null);
            combo.DisplayName = "Table Items To Select Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
            combo.DisplayName = "Label Item To Select Class";
            propDefinition.Add(combo);

            // From here on, definitions go into the TagsCollection category.
            multipleFiltersCategory = @"Grid\Filters\MultipleFilters\TagsCollection";

            combo = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
            combo.DisplayName = "Filter Invite Message";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
            combo.DisplayName = "Tags Columns";
            propDefinition.Add(combo);

            combo = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
            combo.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(combo);

            combo = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
            combo.DisplayName = "Add Tag Action Image";
            ImageRestriction(combo);
            propDefinition.Add(combo);

            combo = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            combo.DisplayName = "Add Tag Action Class";
            propDefinition.Add(combo);

            // This overload gets "K2BT_MultipleFilterAdd" as its fourth argument and no separate
            // default value.
            combo = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
            combo.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(combo);

            combo = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
            combo.DisplayName = "Add Tag Action AlternateText";
            combo.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
            combo.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(combo);

            // The default here is an empty string rather than null. DefaultImageResolver is given
            // "K2BActionTagRemove" after the image rules are applied.
            combo = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
            combo.DisplayName = "Remove Tag Action Image";
            ImageRestriction(combo);
            combo.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
            combo.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            combo.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(combo);

            combo = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            combo.DisplayName = "Remove Tag Action AlternateText";
            combo.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(combo);

            // The default holds two class names separated by a space, stored as one value.
            combo = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            combo.DisplayName = "Table Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", (Object)null);
            combo.DisplayName = "Table Grid Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
            combo.DisplayName = "Grid Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
            combo.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", (Object)null);
            combo.DisplayName = "Table All Items Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
            combo.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
            combo.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
            combo.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
            combo.DisplayName = "Items To Select Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
            combo.DisplayName = "Tags Variable Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            combo.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(combo);

            // A collection-typed setting edited by the editor named in EditorTypeName. Its default
            // text comes from three resources passed in Spanish, English, Portuguese order.
            combo = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            combo.DisplayName = "Default Semantic Date Ranges";
            combo.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            combo.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(combo);

            combo = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            combo.DisplayName = "Main Table Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            combo.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            combo.DisplayName = "Separator Class";
            propDefinition.Add(combo);

            combo = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            combo.DisplayName = "Separator Text";
            propDefinition.Add(combo);

            combo = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
            combo.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(combo);

            // Lower-case expression text kept as written. Its Date To counterpart uses
            // "servernow()" where the filters above use ServerDate().
            combo = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            combo.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(combo);

            combo = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            combo.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(combo);

            combo = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            combo.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(combo);

            combo = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            combo.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(combo);

            // The key "ActivateSortablePropery" is read exactly as spelled, so it must not be
            // changed to match the label.
            combo = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            combo.DisplayName = "Activate Sortable Grids (Client Sorting)";
            combo.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(combo);

            // These caption defaults are message keys. Per the descriptions, the <AttDescription>
            // placeholder is replaced later with the order attribute's description.
            combo = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(combo);

            combo = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(combo);

            combo = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(combo);

            combo = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(combo);

            combo = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(combo);

            combo = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(combo);

            // The other-type captions reuse the numeric ascending key and the character descending
            // key as their defaults.
            combo = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(combo);

            combo = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(combo);

            // An empty category and description with no default; GenerateListProgramsResolver
            // provides the value.
            combo = new PropDefinition("GenerateListPrograms", typeof(bool), @"", "");
            combo.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(combo);

            // A separate filter template under a top-level "Filters" category. Its default wraps
            // the variable in percent signs for a contains-style match.
            combo = new PropDefinition("GenericFilterStringSearchTemplate", typeof(String), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(combo);

            // GetPropDefinition relies on the base call having added Name and Description.
            // InvisibleResolver is attached to both of these inherited properties.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Maps the stored web user experience to text. Smooth gives "SMOOTH", and every other
        /// value, including a resolved default that is not Smooth, gives "COMPATIBLE".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public String GetSmoothUXValue()
        {
            if (this.GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Smooth)
            {
                return "SMOOTH";
            }
            else
            {
                return "COMPATIBLE";
            }
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns "SMOOTH", so the two methods always agree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Boolean HasSmoothUX()
        {
            return this.GetSmoothUXValue() == "SMOOTH";

        }

        /// <summary>
        /// Limits a reference definition to Image objects, declared as weak external references,
        /// with SelfExclude set, and with neither an empty value nor a missing object allowed.
        /// Callers pass a definition built just before, and any resolvers are added afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
            {
                KBObjectReferenceSettingsAttribute kbReferenceType;
                 // A new attribute is made on each call, so definitions passed to this method
                 // never share one settings object.
                 kbReferenceType = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
                    kbReferenceType.DeclareReferences = ReferenceType.WeakExternal;
                    kbReferenceType.SelfExclude = true;
                    kbReferenceType.AllowNone = false;
                    kbReferenceType.AllowMissingObject = false;
                   
                   // Replaces, not extends, the definition's attributes, so any attributes set
                   // earlier on the same definition are lost.
                   definition.Attributes = new System.Attribute[1] { kbReferenceType };
            }

        }        
}
