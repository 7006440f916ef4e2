/*
 * Defines one knowledge-base object that holds tool-wide generation settings and exposes them
 * through static accessors. The static constructor fixes the object's Guid and creates a private
 * settings lookup. The lookup's Get loads the object stored under that Guid in a model, or builds
 * a new unsaved one when there is none. When a loaded object carries another Guid, Get assigns the
 * fixed Guid and force-saves it, unless the KB version is frozen. Every static property reads and
 * writes through Instance, and ExtendObjectPropertyDefinition registers each setting's key, type,
 * category, default and resolvers; the string keys used by the accessors must match the names
 * registered there.
 */
using System;
using System.Drawing;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("SELDAZO Tools General Settings", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.TransactionLike | ObjectTypeFlags.AutomaticskBuild | ObjectTypeFlags.SkipAutomaticskBuildAll)]
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        #region SingleInstanceHandler
        /// <summary>
        /// Runs once before any static member of the class is used, so both the fixed Guid and the
        /// lookup object exist before Instance, InstanceCache or GetSELDAZOGeneralSettings can run.
        /// Both assignments are needed: settings.Get reads the Guid on every call, and every
        /// accessor goes through instance.
        /// </summary>
        static SELDAZOGeneralSettings()
        {
            // Fixed identity of the settings object in every model. settings.Get finds the stored
            // object by this Guid and writes it onto a loaded object whose Guid differs. Changing
            // this value would make existing models resolve to a different object or a newly built
            // one.
            _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
            // The private settings subclass is the object held in instance; its Get override
            // decides how a model's settings object is found, built or given the fixed Guid.
            instance = new settings();
        }

        /// <summary>
        /// Exposes the lookup object itself rather than a settings object, for callers that need
        /// the SingleInstanceObject members directly.
        /// </summary>
        public static LanviRa.Utils.SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Returns whatever the lookup object's own Instance yields. Every static setting below
        /// reads and writes through this property, so they all act on that one object and never on
        /// a model chosen by the caller.
        /// </summary>
        public static SELDAZOGeneralSettings Instance
        {
            get
            {
                return instance.Instance;
            }
        }

        /// <summary>
        /// For the model held in LanviRa.Utils.Context.Model this returns Instance. For any other
        /// model it calls the settings override of Get directly, which loads the stored object or
        /// builds an unsaved one on every call. To read another model's values, use instance
        /// members such as GetPropertyValue on the returned object, since the static properties
        /// only see Instance.
        /// </summary>
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model)
            {
                return Instance;
            }
            return instance.Get(model);
        }

        #endregion

        // The object Guid is mandatory to prevent duplicates caused by the use of GUID that has been used by another entity
        private class settings : LanviRa.Utils.SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Resolves one model's settings object in three cases. When no stored object is found,
            /// a new one is built. When the stored object already has the fixed Guid, it is
            /// returned as loaded. When it has another Guid, the fixed Guid is assigned. For
            /// example, a stored object with a different Guid in a frozen KB version comes back
            /// with the fixed Guid set in memory and nothing saved.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings obj = null;
                // GetKey yields null when the model has nothing registered under the fixed Guid;
                // the load below is then skipped and obj stays null.
                EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
                if (key != null)
                {
                    // The as cast turns a stored object of any other type into null. That object
                    // then takes the creation branch below, just like a missing one.
                    obj = KBObject.Get(model, key) as SELDAZOGeneralSettings;
                }

                // A frozen KB version is treated as read-only here. This flag is computed for
                // every call, but it only decides whether the Guid change below is saved.
                bool fromCache = (model.KBVersion != null && model.KBVersion.IsFrozen);
                if (obj == null)
                {
                    // The new object exists only in memory; this method does not save it, so a
                    // model without a stored object gets a fresh unsaved instance on each call.
                    obj = new SELDAZOGeneralSettings(model);
                }
                else if (!obj.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // Assigning the fixed Guid keeps later lookups by that Guid pointing at this
                    // same object.
                    obj.Guid = _GeneralSettingsObjectGUID;
                    KBObjectSavePreferences sp = new KBObjectSavePreferences();
                    if (!fromCache)
                    {
                        // The save runs with ForceSave set, and only when the version is not
                        // frozen. In a frozen version the changed Guid stays in memory and is not
                        // persisted.
                        sp.ForceSave = true;
                        obj.Save(sp);
                    }
                }
                // The result is never null: it is the loaded object, the loaded object with the
                // fixed Guid assigned, or a newly built one.
                return obj;
            }
        }

        #region Properties

        /// <summary>
        /// Delegates to the shared DefaultUxConfigurationProperty helper, whose PropertyDefinition
        /// is also the one added in ExtendObjectPropertyDefinition, so this accessor and the
        /// registration share one key and type.
        /// </summary>
        public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
        {
            get
            {
                return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(Instance);
            }
            set
            {
                LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
            }
        }

        /// <summary>
        /// Reads the string setting registered under the plural key TransactionDescriptionsLayout
        /// and converts it with Property&lt;T&gt;.ConvertTo. The setter writes the enum's name
        /// because the registered property is a string offered as Left or Top, so the key text here
        /// and at the registration must stay identical.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            set
            {
                Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Same pattern as TransactionDescriptionLayout, but against the FiltersDescriptionsLayout
        /// key registered in the Filters category. Its default also comes from a UX-configuration
        /// resolver rather than a fixed literal.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get
            {
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            set
            {
                Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// The registered definition is a bool with default true, so the setter stores the value as
        /// is. The getter still passes the stored object through Property&lt;bool&gt;.ConvertTo.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get
            {
                return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            set
            {
                Instance.SetPropertyValue("IncludeGenericFilter", value);
            }
        }

        /// <summary>
        /// Reads and writes the enum value itself, since the GridActionsVisibility definition is
        /// typed as that enum and GridActionsVisibilityResolver supplies its default.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get
            {
                return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
            }
            set
            {
                Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }

        /// <summary>
        /// Bool setting registered with a null category and a default of false; the getter converts
        /// the stored value with Property&lt;bool&gt;.ConvertTo.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get
            {
                return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            set
            {
                Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        /// <summary>
        /// Goes through the shared GeneratePanelTitlesProperty helper, whose PropertyDefinition is
        /// the first one added in ExtendObjectPropertyDefinition.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get
            {
                return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(Instance);
            }
            set
            {
                LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
            }
        }

        /// <summary>
        /// Holds a reference to an image object rather than the image itself. The definition limits
        /// it to images through ImageRestriction, and an ImageResolver supplies the default.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get
            {
                return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
            }
            set
            {
                Instance.SetPropertyValue("CollapsibleOpenImage", value);
            }
        }

        public static string CollapsibleOpenImageName
        {
            get
            {
                // Loads the referenced object from the model of Instance by the reference's
                // EntityKey and returns its Name. It expects CollapsibleOpenImage to hold a
                // reference, because EntityKey is read from it directly, and the referenced object
                // to exist in that model.
                return ((string)(KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleOpenImage.EntityKey).Name));                
            }
        }

        /// <summary>
        /// The three component class settings are plain strings. Their literal defaults are
        /// registered under General\Appearance, and they are read and written by these exact keys.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            get
            {
                return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
            }
            set
            {
                Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
            }
        }

        /// <summary>
        /// Same string-key pattern as ComponentContainerCollapsedClass; the default class name
        /// comes from the registration.
        /// </summary>
        public static string ComponentContainerClass
        {
            get
            {
                return Instance.GetPropertyValue<string>("ComponentContainerClass");
            }
            set
            {
                Instance.SetPropertyValue("ComponentContainerClass", value);
            }
        }

        /// <summary>
        /// Same string-key pattern; the registered default is the component icon class name.
        /// </summary>
        public static string ComponentIconClass
        {
            get
            {
                return Instance.GetPropertyValue<string>("ComponentIconClass");
            }
            set
            {
                Instance.SetPropertyValue("ComponentIconClass", value);
            }
        }

        /// <summary>
        /// Counterpart of CollapsibleOpenImage for the collapse state, with its own ImageResolver
        /// default and the same image restriction.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get
            {
                return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
            }
            set
            {
                Instance.SetPropertyValue("CollapsibleCollapseImage", value);
            }
        }

        public static string CollapsibleCollapseImageName
        {
            get
            {
                // Same lookup as CollapsibleOpenImageName, with the same expectation that the
                // collapse image reference is set and resolves in the model of Instance.
                return ((string)(KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleCollapseImage.EntityKey).Name));                
            }
        }

        #endregion

        #region Support

        /// <summary>
        /// Reads the first AssemblyInformationalVersionAttribute on the assembly that defines this
        /// class and parses its text with the Version string constructor. That constructor accepts
        /// two to four dot-separated numeric parts; for example, "3.1.7" gives Major 3, Minor 1 and
        /// Build 7. Indexing with [0] expects the attribute to be present on the assembly.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            return new Version((((System.Reflection.AssemblyInformationalVersionAttribute)(typeof(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0]).InformationalVersion));
        }

        #endregion
		
		#region Property Definition

        /// <summary>
        /// Registers every general setting of this object on top of the base definitions. The base
        /// call comes first so that the Name and Description entries exist when they are hidden at
        /// the end. Most blocks build a PropDefinition from key, type, category, description and
        /// default, then set a display name, converter, resolvers or reference attributes before
        /// Add. The keys given here are the strings that the static accessors pass to
        /// GetPropertyValue.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable carries each definition from construction to Add. A new definition has
            // to be assigned to it before its properties are set, or the settings land on the
            // previous one.
            PropDefinition pd;
            pd = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
            // The description comes from the messages resource rather than a literal, so it
            // follows that resource's localization.
            pd.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(pd);

            // The null category keeps this flag outside the General groups used by most other
            // settings. The static GenerateRecordCountTextblock accessor reads it by this exact
            // key.
            pd = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            pd.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(pd);

            // No fixed default is passed; GridActionsVisibilityResolver supplies it, and the
            // static GridActionsVisibility accessor reads this key.
            pd = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            pd.Resolvers.Add(new GridActionsVisibilityResolver());
            pd.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(pd);

            // Both transaction flags are bools in General\Transaction with a default of true.
            pd = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(pd);

            pd = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            pd.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(pd);

            // The setting is stored as a string. StandardValuesConverter together with
            // BasicValuesResolver offers Left and Top as its values.
            // UXConfigurationDefaultResolver picks the default from three per-configuration
            // values: Top for the first and Left for the other two.
            pd = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            pd.DisplayName = "Descriptions Layout";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            pd.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(pd);

            // No default object is passed. ImageRestriction limits the reference to image objects,
            // and ImageResolver supplies the named default image. ImageRestriction replaces the
            // whole Attributes array, so it has to run before any other attribute is put on pd.
            pd = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            pd.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(pd);
            pd.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(pd);
            pd = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            pd.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(pd);
            pd.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(pd);
            // Component class names with literal defaults. The static ComponentIconClass,
            // ComponentContainerClass and ComponentContainerCollapsedClass accessors read them by
            // these keys.
            pd = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            pd.DisplayName = "Component Icon Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            pd.DisplayName = "Component Container Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            pd.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(pd);

            // Date and DateTime filter generation are separate bool flags, each defaulting to
            // true.
            pd = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            pd.DisplayName = "Generate Date Filters";
            propDefinition.Add(pd);
            pd = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            pd.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(pd);

            // The label is resolved per language. The three LanguageStringResolver arguments
            // follow the Spanish, English, Portuguese order used with the date range resources
            // further down.
            pd = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            pd.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            pd.DisplayName = "Label Date From";
            propDefinition.Add(pd);
            pd = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            pd.DisplayName = "Label Date To";
            pd.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(pd);

            // Date defaults are kept as expression text, not as dates. From is "ServerDate() - 30"
            // and To is "ServerDate()", so the default range starts thirty days before the server
            // date and ends on it.
            pd = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            pd.DisplayName = "Default Date From";
            propDefinition.Add(pd);
            pd = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            pd.DisplayName = "Default Date To";
            propDefinition.Add(pd);

            // A string offered as Right or Bottom through the standard values converter,
            // defaulting to Right.
            pd = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            pd.DisplayName = "Search Button Layout";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(pd);

            // The default condition is template text holding the <attName> and <varName> tokens.
            // GenericFilterStringSearchTemplate, near the end, holds a second template of the same
            // form.
            pd = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            pd.DisplayName = "String Search";
            propDefinition.Add(pd);

            pd = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            pd.DisplayName = "Descriptions Layout";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            pd.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(pd);

            // Restricted to procedure objects and declared as a hard reference. AllowNone is true
            // here, unlike the Theme reference, so an empty choice is allowed, while
            // AllowMissingObject is false. DefaultSummaryGeneratorResolver is attached to supply
            // the default.
            pd = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            pd.DisplayName = "Default Summary Generator";
            pd.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            pd.Attributes = new System.Attribute[]
            {
                new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure })
                {
                    DeclareReferences = ReferenceType.Hard,
                    AllowNone = true,
                    AllowMissingObject = false
                }
            };
            propDefinition.Add(pd);

            pd = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            pd.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(pd);

            // The static IncludeGenericFilter accessor reads this key. The next two string
            // settings keep their defaults as the literal text given.
            pd = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            pd.DisplayName = "Include Generic Filter";
            propDefinition.Add(pd);
            pd = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            pd.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(pd);
            pd = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            pd.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(pd);

            // The web theme must reference a Theme object, and AllowNone is false. The default is
            // an empty KBObjectReference, with DefaultThemeResolver attached to supply a value.
            pd = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            pd.Resolvers.Add(new DefaultThemeResolver());
            pd.DisplayName = "WebTheme";
            pd.Attributes = new System.Attribute[]
            {
                new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme })
                {
                    DeclareReferences = ReferenceType.Hard,
                    AllowNone = false,
                    AllowMissingObject = false
                }
            };
            propDefinition.Add(pd);
            // The responsive theme definition and, below, the default UX configuration definition
            // come prebuilt from the shared helpers. This keeps them consistent with the
            // DefaultUXConfiguration accessor.
            propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

            pd = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            pd.DisplayName = "Set Object Theme";
            propDefinition.Add(pd);
            propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

            // Declared with the MODEL WebUserExperience enum type, with
            // DefaultWebUserExperienceResolver attached. GetSmoothUXValue reads this same key.
            pd = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            pd.DisplayName = "Web User Experience";
            pd.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(pd);

            pd = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            pd.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(pd);
            pd = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            pd.DisplayName = "OrderedBy";
            propDefinition.Add(pd);
            // Both level header tooltips use the same three-language text, resolved by
            // LanguageStringResolver with no fixed default.
            pd = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            pd.DisplayName = "GridLevelHeaderTitle";
            pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(pd);
            pd = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            pd.DisplayName = "FreeStyleLevelHeaderTitle";
            pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(pd);

            // The inline attribute repeats the settings that ImageRestriction builds: image
            // objects only, a weak reference, self excluded, no empty value and no missing object.
            pd = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            pd.DisplayName = "SelectActionInComboImage";
            pd.Attributes = new System.Attribute[]
            {
                new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image })
                {
                    DeclareReferences = ReferenceType.Weak,
                    SelfExclude = true,
                    AllowNone = false,
                    AllowMissingObject = false
                }
            };
            pd.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(pd);
            // The tooltip and the start/end caption flag share the Actions\TooltipText category.
            // The flag's fixed default is false, and its resolver gives true only as its third
            // value.
            pd = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            pd.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            pd.DisplayName = "Add Start/End Captions In Combo Actions";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(pd);

            // Stored as a string offered as OnlyVisibleRows or AllSelectedRows, defaulting to
            // AllSelectedRows.
            pd = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            pd.DisplayName = "RowSelectionScope";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(pd);

            pd = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            pd.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(pd);
            pd = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            pd.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(pd);
            pd = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            pd.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(pd);
            // Unlike ConfirmOK and ConfirmCancel, the ConfirmMessage default keeps its surrounding
            // double quotes as part of the stored text.
            pd = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            pd.DisplayName = "ConfirmMessage";
            propDefinition.Add(pd);
            pd = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            pd.DisplayName = "ConfirmOK";
            propDefinition.Add(pd);
            // The OK and Cancel button classes have no fixed default. Each takes its value from
            // the three per-configuration class names given to its resolver.
            pd = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            pd.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            pd.DisplayName = "ConfirmOKClass";
            propDefinition.Add(pd);
            pd = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            pd.DisplayName = "ConfirmCancel";
            propDefinition.Add(pd);
            pd = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            pd.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            pd.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(pd);

            // Popup defaults are autoresize on, a height of 430 and a width of 650, all stored as
            // plain values.
            pd = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(pd);
            pd = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            pd.DisplayName = "PopUpHeight";
            propDefinition.Add(pd);
            pd = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            pd.DisplayName = "PopUpWidth";
            propDefinition.Add(pd);

            // Hide Search Button and Execute Combo Action On Click both get resolver values true,
            // true, false. Their fixed defaults differ: false for the first and true for the
            // second.
            pd = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            pd.DisplayName = "Hide Search Button";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);
            pd = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            pd.DisplayName = "Execute Combo Action On Click";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);
            // Integer setting for the image action column, default 20.
            pd = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            pd.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(pd);

            // Report fonts default to the generic monospace family, sized in points by this Font
            // constructor. The defaults are 26 bold for the title, 20 bold for not-authorized, 8
            // bold for filter descriptions and columns, and 8 regular for filter and row fields.
            // FontEditor and FontConverter let the designer edit the value and turn it into text
            // and back.
            pd = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "Title Font";
            propDefinition.Add(pd);
            pd = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "NotAuthorized Font";
            propDefinition.Add(pd);
            pd = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "Filter Desc Font";
            propDefinition.Add(pd);
            pd = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "Filter Field Font";
            propDefinition.Add(pd);
            pd = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "Columns Font";
            propDefinition.Add(pd);
            pd = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "Row Field Font";
            propDefinition.Add(pd);
            pd = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            pd.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(pd);
            // Column spacing in reports is an integer, default 8.
            pd = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            pd.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(pd);

            // Both security flags default to true.
            pd = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            pd.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(pd);
            pd = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            pd.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(pd);

            pd = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            pd.DisplayName = "UseBaseTrn";
            propDefinition.Add(pd);
            pd = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            pd.DisplayName = "NoResultsLabel";
            propDefinition.Add(pd);
            pd = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            pd.DisplayName = "RecordCountCaption";
            propDefinition.Add(pd);
            // One comma-separated string holds the ten default conditional classes, from Column_OK
            // to Column_Yellow, kept as a single value rather than a list.
            pd = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            pd.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(pd);
            pd = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            pd.DisplayName = "ShowActionsOnlyIfAvailable";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);
            pd = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            pd.DisplayName = "UseGenexusPaging";
            propDefinition.Add(pd);

            // A data selector reference with a weak declaration and no empty value allowed; it has
            // no resolver and no fixed default.
            pd = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            pd.DisplayName = "UniversalDefaultDataSelector";
            pd.Attributes = new System.Attribute[]
            {
                new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector })
                {
                    DeclareReferences = ReferenceType.Weak,
                    SelfExclude = true,
                    AllowNone = false,
                    AllowMissingObject = false
                }
            };
            propDefinition.Add(pd);

            // Clean-filters behavior is an enum defaulting to ResetFilters, while the separate
            // flag for including the action defaults to false.
            pd = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            pd.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(pd);
            pd = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            pd.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(pd);

            pd = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            pd.DisplayName = "GenerateMessageQueueDisplayCode";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            // The stored key is UseNewPagination, but the editor shows it as UsePaginationBar;
            // code has to use the key.
            pd = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            pd.DisplayName = "UsePaginationBar";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);
            // The key PageLastCaption carries the display name Page Previous Caption. Its default
            // is the HTML entity &laquo;, and PageNextCaption's default is &raquo;. Both have a
            // PaginationBarVisibleResolver attached.
            pd = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            pd.Resolvers.Add(new PaginationBarVisibleResolver());
            pd.DisplayName = "Page Previous Caption";
            propDefinition.Add(pd);
            pd = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            pd.DisplayName = "Page Next Caption";
            pd.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(pd);
            pd = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(pd);

            pd = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            pd.DisplayName = "RowsPerPage";
            propDefinition.Add(pd);
            pd = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            pd.DisplayName = "PersistSelectedRows";
            propDefinition.Add(pd);
            pd = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            pd.DisplayName = "CheckBox Column Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            pd.DisplayName = "Check All Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            pd.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(pd);

            // The GridSettings group writes its category as a verbatim string; it is the same path
            // text as the escaped form used elsewhere.
            pd = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            pd.DisplayName = "GenerateGridSettings";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);
            // The label has no literal default; GridSettingsLabelresolver is attached to provide
            // it.
            pd = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            pd.DisplayName = "GridSettingsLabel";
            pd.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(pd);
            pd = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            pd.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(pd);
            // The expand symbol has no fixed default and comes from the resolver, whose second
            // per-configuration value is the HTML entity &#x25BC;.
            pd = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            pd.DisplayName = "GridSettingsExpandSymbol";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(pd);
            pd = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            pd.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(pd);
            pd = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            pd.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(pd);
            pd = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            pd.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(pd);
            pd = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            pd.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(pd);
            // The fixed default is LanviRaButton_MainAction, with a resolver that also offers
            // LanviRaButton_MinimalAction as its first per-configuration value.
            pd = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            pd.DisplayName = "GridSettingsSaveButtonClass";
            pd.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(pd);

            // The default, AlignFields, is set through DefaultValue after construction rather than
            // through the constructor. The category path starts outside General.
            pd = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            pd.DisplayName = "No Skip Responsive Sizes Default";
            pd.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(pd);

            // From here the categories start with Grid instead of General, so these settings sit
            // in a separate branch of the property tree.
            pd = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            pd.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(pd);
            // The start state is an enum defaulting to OpenIfInUse, with
            // CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
            pd = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            pd.DisplayName = "Collapsible Advanced Filters Start State";
            pd.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            pd.DisplayName = "Advanced Filters Title";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            pd.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(pd);
            // Class names in this group are assigned through DefaultValue after construction, with
            // an empty description.
            pd = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(pd);
            pd = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(pd);

            pd = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(pd);
            // The add and remove images carry the same inline image restriction, but only the
            // remove image has a default resolver.
            pd = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            pd.Attributes = new System.Attribute[]
            {
                new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image })
                {
                    DeclareReferences = ReferenceType.Weak,
                    SelfExclude = true,
                    AllowNone = false,
                    AllowMissingObject = false
                }
            };
            propDefinition.Add(pd);
            pd = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(pd);
            pd = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // The alternate text has no literal default; AddFilterActionAlternateTextResolver
            // supplies it, as its remove counterpart does below.
            pd.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            pd.Attributes = new System.Attribute[]
            {
                new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image })
                {
                    DeclareReferences = ReferenceType.Weak,
                    SelfExclude = true,
                    AllowNone = false,
                    AllowMissingObject = false
                }
            };
            pd.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Image_Action";
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            pd.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(pd);

            // The local category is shared by every definition up to its reassignment for
            // TagsCollection, so new MultipleCombo settings belong before that point.
            string category = @"Grid\Filters\MultipleFilters\MultipleCombo";
            // The combo summary shows at most 3 items by default.
            pd = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            pd.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            pd.DisplayName = "Allow Search In List";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            pd.DisplayName = "Search In List Invite Message";
            pd.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            pd.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
            pd.DisplayName = "Clear Selection Action Image";
            ImageRestriction(pd);
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            pd.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Alternate Text";
            // The resolver receives the key of the clear-selection image property. The two names
            // must match exactly, so renaming that image property means changing this string too.
            pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            pd.DisplayName = "Expand Label Caption";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            pd.DisplayName = "Main Table Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            pd.DisplayName = "Table Container Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
            pd.DisplayName = "Table Filter Title Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            pd.DisplayName = "Combo Title Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            pd.DisplayName = "List Container Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            pd.DisplayName = "List Filter Variable Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            pd.DisplayName = "Grid Class";
            propDefinition.Add(pd);
            // A null default leaves this class unset unless a user enters one.
            pd = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
            pd.DisplayName = "Table Items To Select Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            pd.DisplayName = "Label Item To Select Class";
            propDefinition.Add(pd);

            // Reassigned for the tags collection group; every definition that follows, through
            // MultipleFiltersTagsVariableClass, uses this category.
            category = @"Grid\Filters\MultipleFilters\TagsCollection";
            pd = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            pd.DisplayName = "Filter Invite Message";
            propDefinition.Add(pd);
            // Tags are laid out in 2 columns by default.
            pd = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            pd.DisplayName = "Tags Columns";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            pd.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
            pd.DisplayName = "Add Tag Action Image";
            ImageRestriction(pd);
            propDefinition.Add(pd);
            pd = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            pd.DisplayName = "Add Tag Action Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
            pd.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(pd);
            pd = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            pd.DisplayName = "Add Tag Action AlternateText";
            // Tied by key to AddMultipleFilterTagsActionImage; the resolver's string and that key
            // must stay identical.
            pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            pd.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(pd);
            // The default is an empty string rather than null; DefaultImageResolver supplies the
            // "SELDAZOActionTagRemove" image.
            pd = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
            pd.DisplayName = "Remove Tag Action Image";
            ImageRestriction(pd);
            pd.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            pd.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            pd.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(pd);
            pd = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            pd.DisplayName = "Remove Tag Action AlternateText";
            // Tied by key to RemoveMultipleFilterTagsActionImage in the same way as the add
            // action's alternate text.
            pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(pd);
            // The default holds two class names separated by a space.
            pd = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            pd.DisplayName = "Table Container Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
            pd.DisplayName = "Table Grid Container Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            pd.DisplayName = "Grid Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            pd.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
            pd.DisplayName = "Table All Items Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            pd.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            pd.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            pd.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
            pd.DisplayName = "Items To Select Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            pd.DisplayName = "Tags Variable Class";
            propDefinition.Add(pd);

            // The date range settings spell out their category literally instead of using the
            // category variable.
            pd = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            pd.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(pd);
            // The value is a DefaultSemanticDateRangeSetCollection whose editor is named only by a
            // string, so a rename of that editor type is not caught by the compiler. The default
            // set is chosen per language from three resources in Spanish, English, Portuguese
            // order.
            pd = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            pd.DisplayName = "Default Semantic Date Ranges";
            pd.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            pd.Resolvers.Add(new LanguageStringResolver(Jalnora.SELDAZO.Common.Resources.DefaultDateRangeSetSpanish, Jalnora.SELDAZO.Common.Resources.DefaultDateRangeSetEnglish, Jalnora.SELDAZO.Common.Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            pd.DisplayName = "Main Table Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            pd.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            pd.DisplayName = "Separator Class";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            pd.DisplayName = "Separator Text";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            pd.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(pd);
            // Manual date defaults are expression text. From is "serverdate() - 30"; To is
            // "servernow()", a date-time call rather than the ServerDate() used by DefaultDateTo.
            pd = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            pd.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(pd);
            pd = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            pd.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(pd);

            // Server-side header sorting defaults to true. The other two order flags default to
            // false, and the client sorting flag also has ActivateSortablePropertyVisibleResolver
            // attached.
            pd = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            pd.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(pd);
            pd = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            pd.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(pd);
            pd = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            pd.DisplayName = "Activate Sortable Grids (Client Sorting)";
            pd.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(pd);

            // The order caption defaults are split by attribute type. The other-type captions
            // reuse the numeric ascending and character descending defaults.
            pd = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(pd);
            pd = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(pd);
            pd = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(pd);
            pd = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(pd);
            pd = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(pd);
            pd = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(pd);
            pd = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(pd);
            pd = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(pd);

            // No category, description or fixed default is given; the value comes from
            // GenerateListProgramsResolver.
            pd = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            pd.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(pd);

            // A template with <attName> and <varName> tokens in which the variable sits between
            // two "%" literals joined by +.
            pd = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(pd);

            // None of the definitions added above is named Name or Description, so these lookups
            // rely on the base call at the top having registered them. InvisibleResolver is then
            // attached to both.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        #endregion

        /// <summary>
        /// Maps this object's WebUserExperience setting to a label, reading it as the WBP
        /// WebUserExperience enum. SmoothUx gives "SMOOTH", and any other value gives "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.SmoothUx ? "SMOOTH" : "COMPATIBLE";
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns "SMOOTH", that is, only for SmoothUx. As an
        /// instance method it reads the object it is called on, which need not be Instance.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Assigns a new one-element Attributes array restricting the reference to image objects,
        /// with a weak declaration, self excluded, no empty value and no missing object. The array
        /// is replaced rather than appended to, so any attribute already on the definition is
        /// dropped.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute ori = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            ori.DeclareReferences = ReferenceType.Weak;
            ori.SelfExclude = true;
            ori.AllowNone = false;
            ori.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { ori };
        }
    }
}
