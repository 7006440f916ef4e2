/*
 * Keeps the design-time settings object of a knowledge-base model and exposes its values as typed
 * properties. A nested SingleInstanceObject subclass finds that object by a fixed GUID, builds an
 * unsaved one when none is found, and re-stamps and force-saves a found object whose Guid differs,
 * unless the design model's KB version is frozen. Most static accessors read and write through
 * Instance, the context model's object; GetSELDAZOGeneralSettings reaches other models, and
 * OverflowMenuPosition, GetSmoothUXValue and HasSmoothUX act on whichever object they are called
 * on. ExtendObjectPropertyDefinition registers the settings' names, types, categories, defaults
 * and resolvers, and the string names the accessors pass must match the names registered there.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Properties;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.Common.Utils;
    using Artech.Genexus.Common.Parts.UserControl;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Common.Diagnostics;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common.Resolvers;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.Common.Types;
    using Artech.Udm.Framework.References;
    using System.Drawing.Design;
    using Artech.Genexus.Common.Properties.MODEL;
    using Artech.Architecture.UI.Framework.Extensions;
    using Artech.Genexus.Common.Properties.WBP;
    using LanviRa.Utils.PropertiesDefinition;
    using LanviRa.Utils;

    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", SELDAZOConstants.AllKBObject)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed identity of the settings object inside a model. settings.Get looks the object up
        /// by this GUID and writes it onto a found object whose Guid differs, so changing this
        /// value would make the lookup stop finding objects stored under the old one, and Get would
        /// then build new ones.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// Static, so every model and every caller in the process share this one resolver object;
        /// it is built from the nested settings class, returned as is by InstanceCache and read
        /// through by Instance.
        /// </summary>
        private static SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

        /// <summary>
        /// Gives the SingleInstanceObject base its lookup: for a model it returns that model's
        /// settings object, loading, constructing or re-stamping it as the steps below require.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Nothing in this method caches its result, so each call repeats the key lookup;
            /// GetSELDAZOGeneralSettings calls it directly for any model that is not the context
            /// model.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                // Stays null when the model has no key for the fixed GUID, and also when the
                // object found is not a SELDAZOGeneralSettings, because the as cast yields null
                // instead of throwing.
                SELDAZOGeneralSettings instance = null;
                // A null key means the model holds no object under the fixed GUID; the same GetKey
                // call is made again on the next line to load the object.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    instance = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
                }
                // Both null cases above end here: a missing key and an object of another type are
                // treated the same way.
                if (instance == null)
                {
                    // The new object is only constructed here, not saved, so while the model
                    // stores none, each call that reaches this line returns a different in-memory
                    // instance.
                    instance = new SELDAZOGeneralSettings(model);
                }
                else
                {
                    // A loaded object whose Guid differs from the fixed one is given the fixed
                    // Guid, so the object's own Guid and the GUID used for lookup agree
                    // afterwards.
                    Guid id = instance.Guid;
                    if (!id.Equals(_GeneralSettingsObjectGUID))
                    {
                        instance.Guid = _GeneralSettingsObjectGUID;

                        // Saves when the design model has no KB version or its version is not
                        // frozen. Example: KBVersion null, save; KBVersion present and not frozen,
                        // save; KBVersion frozen, the new Guid stays only on the in-memory object.
                        if (model.KB.DesignModel.KBVersion == null || !model.KB.DesignModel.KBVersion.IsFrozen)
                        {
                            // ForceSave is turned on in the preferences handed to Save for this
                            // Guid-only change.
                            KBObjectSavePreferences prefs = new KBObjectSavePreferences();
                            prefs.ForceSave = true;
                            instance.Save(prefs);
                        }
                    }
                }
                // Never null: it is either the loaded settings object or the one just constructed.
                return instance;
            }
        }

        /// <summary>
        /// Returns the resolver object itself rather than a settings instance, for callers that
        /// work with the SingleInstanceObject directly. NoInlining keeps the getter a separate call
        /// that the JIT does not inline.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Every static property accessor in this class reads and writes through this instance.
        /// Settings of a model other than the context model must be read with
        /// GetSELDAZOGeneralSettings instead.
        /// </summary>
        public static SELDAZOGeneralSettings Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns whatever the resolver's Instance property yields;
                // GetSELDAZOGeneralSettings hands back this same value when it is given the
                // context model.
                return instance.Instance;
            }
        }

        /// <summary>
        /// NoInlining keeps this method a separate call that the JIT does not inline, as with the
        /// other marked members here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            // Reference comparison: only the exact KBModel object held as the context model takes
            // the Instance path; every other model goes through instance.Get, which repeats the
            // lookup on each call.
            if (model == LanviRa.Utils.Context.Model)
            {
                return Instance;
            }
            else return instance.Get(model);
        }

        /// <summary>
        /// Read and written through the DefaultUxConfigurationProperty object against the context
        /// model's settings; the matching definition is added in the UX region of
        /// ExtendObjectPropertyDefinition.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get
            {
                return DefaultUxConfigurationProperty.Instance.GetValue(Instance);
            }
            set
            {
                DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
            }
        }

        #region Definiciones de properties        
        /// <summary>
        /// Backed by the setting named TransactionDescriptionsLayout, with an extra s that the
        /// property name lacks; the getter converts the stored value with
        /// Property&lt;DescriptionLayoutValue&gt;.ConvertTo.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            set
            {
                // Stores the text of the enum value rather than the enum itself, because the
                // TransactionDescriptionsLayout definition declares type string and lists its
                // values as text.
                Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }
        /// <summary>
        /// Same pattern as TransactionDescriptionLayout, backed by FiltersDescriptionsLayout in the
        /// filters category; the setter again stores value.ToString().
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get
            {
                return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            set
            {
                Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Unlike the layout accessors, the bool is stored as is, matching the bool type of the
        /// IncludeGenericFilter definition, whose default is true.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get
            {
                return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            set
            {
                Instance.SetPropertyValue("IncludeGenericFilter", value);
            }
        }

        /// <summary>
        /// Stores the enum value itself; its definition passes null as default and carries a
        /// GridActionsVisibilityResolver.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get
            {
                return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
            }
            set
            {
                Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }

        /// <summary>
        /// Instance member, unlike its static neighbours: it reads and writes the object it is
        /// called on, so it works on an object from GetSELDAZOGeneralSettings as well as on
        /// Instance. Its definition comes from OverflowMenuPositionProperty and is added near the
        /// end of ExtendObjectPropertyDefinition.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            get
            {
                return OverflowMenuPositionProperty.Instance.GetValue(this);
            }
            set
            {
                OverflowMenuPositionProperty.Instance.SetValue(this, value);
            }
        }

        /// <summary>
        /// Backed by a bool setting defined in the Panels region with a null category and default
        /// false.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get
            {
                return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            set
            {
                Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        /// <summary>
        /// Goes through GeneratePanelTitlesProperty instead of a name string; the definition from
        /// that property is the first one ExtendObjectPropertyDefinition adds, after its
        /// Description is set from the resources.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get
            {
                return GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
            }
            set
            {
                GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// Reference to an image object; its definition passes through ImageRestriction and carries
        /// an ImageResolver given the name LanviRaComponentOpen.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
            }
        }

        public static string CollapsibleOpenImageName
        {
            get
            {
                // Loads the referenced object from the context model by the reference's EntityKey
                // and reads its Name. Precondition: CollapsibleOpenImage must be set and must
                // point to an object present in that model; a null reference or a lookup that
                // returns null makes the member access throw NullReferenceException.
                var value = (String)(KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleOpenImage.EntityKey).Name);
                return value;
            }
        }

        /// <summary>
        /// String setting from the Component Icon Management region, with default
        /// LanviRaTable_CollapsedComponentContainer in its definition.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
            }
        }

        /// <summary>
        /// String setting with default LanviRaTable_ComponentContainer in its definition; read and
        /// written on the context model's object.
        /// </summary>
        public static string ComponentContainerClass
        {
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
            }
        }

        /// <summary>
        /// String setting with default LanviRaImage_ComponentIcon in its definition; read and
        /// written on the context model's object.
        /// </summary>
        public static string ComponentIconClass
        {
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
            }
        }

        /// <summary>
        /// Companion of CollapsibleOpenImage, set up the same way but with an ImageResolver given
        /// LanviRaComponentCollapse.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
            }
        }

        public static string CollapsibleCollapseImageName
        {
            get
            {
                // Same precondition as CollapsibleOpenImageName: the CollapsibleCollapseImage
                // reference must be set and resolve to an existing object, or the Name access
                // throws NullReferenceException.
                var value = (String)(KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleCollapseImage.EntityKey).Name);
                return value;
            }
        }

        #endregion

        #region Common Methods
        private Version GetLanviRaVersion()
        {
            // Reads the assembly's AssemblyInformationalVersionAttribute and parses its text into
            // a Version. It needs the attribute to be present, since indexing [0] into an empty
            // array throws IndexOutOfRangeException, and the text to be dotted numbers such as
            // 1.2.3; text such as 1.2.3-beta makes the Version constructor throw.
            return new Version(((System.Reflection.AssemblyInformationalVersionAttribute)(typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0]).InformationalVersion);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Must stay first: the base registers definitions, including Name and Description,
            // that the last two lines of this method look up with GetPropDefinition to hide them.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable serves every setting: each block assigns a new PropDefinition,
            // configures it and adds it, so lines that configure a definition must come before the
            // variable is reassigned for the next setting.
            PropDefinition definition;

            #region Panels
            // Takes the definition from GeneratePanelTitlesProperty and sets its Description from
            // the resources before adding it, rather than building a new PropDefinition.
            definition = GeneratePanelTitlesProperty.PropertyDefinition;
            definition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(definition);

            // Arguments here are name, type, category (null), description and default (false); the
            // blocks below follow the same order, with a category path such as
            // General\\Transaction in the third place.
            definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            definition.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(definition);

            // Passes null as the default; GridActionsVisibilityResolver is attached, and the
            // description comes from the resources.
            definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            definition.Resolvers.Add(new GridActionsVisibilityResolver());
            definition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(definition);
            #endregion

            #region Transactions
            // Category strings are passed exactly as written: some start with a backslash, some do
            // not, such as General\\Transaction here and \\General\\Filters further down. This
            // bool defaults to true.
            definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            // DisplayName changes only the shown label; lookups still use the name given first,
            // GenerateAutoLinksInTransaction.
            definition.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(definition);

            // No default argument; TransactionDescriptionLayout reads this value back through
            // ConvertTo.
            definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            definition.DisplayName = "Descriptions Layout";
            // StandardValuesConverter together with BasicValuesResolver offers the two texts Left
            // and Top as values for this string setting.
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // UXConfigurationDefaultResolver carries one value per UX configuration: Top for the
            // first, Left for the second and third.
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(definition);
            #endregion

            #region Component Icon Management
            // Empty description and null default; ImageRestriction then replaces the whole
            // Attributes array, so any attribute assigned before that call would be dropped.
            definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(definition);

            definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            definition.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(definition);
            definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(definition);

            // Default class name LanviRaImage_ComponentIcon, returned through the
            // ComponentIconClass accessor.
            definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            definition.DisplayName = "Component Icon Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            definition.DisplayName = "Component Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            definition.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(definition);
            #endregion

            #region Filters
            // Filters region: both date-filter switches default to true, and their categories
            // differ only by the leading backslash.
            definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            definition.DisplayName = "Generate Date Filters";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            definition.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(definition);

            definition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            // LanguageStringResolver takes three texts in the order Spanish, English, Portuguese,
            // the same order as the DefaultDateRangeSet resources passed to it further down; here
            // Desde, From and Desde.
            definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            definition.DisplayName = "Label Date From";
            propDefinition.Add(definition);

            // Here the fourth argument repeats the label as description, while LabelDateFrom above
            // passes an empty one; the resolver gives Hasta, To and Até.
            definition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            definition.DisplayName = "Label Date To";
            definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(definition);

            // Defaults are expressions kept as text, ServerDate() - 30 for the start and
            // ServerDate() for the end; nothing in this class evaluates them.
            definition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            definition.DisplayName = "Default Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            definition.DisplayName = "Default Date To";
            propDefinition.Add(definition);

            // Limited to Right and Bottom through the converter and BasicValuesResolver, with
            // default Right.
            definition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            definition.DisplayName = "Search Button Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(definition);

            // Template with placeholders in angle brackets, <attName> and <varName>; the default
            // is <attName> like &<varName>. GenericFilterStringSearchTemplate near the end holds a
            // similar template that wraps the variable in percent signs.
            definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            definition.DisplayName = "String Search";
            propDefinition.Add(definition);

            // Backing setting of FilterDescriptionLayout, set up like
            // TransactionDescriptionsLayout with the same two values and the same
            // per-configuration defaults Top, Left, Left.
            definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            definition.DisplayName = "Descriptions Layout";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(definition);

            // Null default with DefaultSummaryGeneratorResolver attached; the reference settings
            // below replace the Attributes array.
            definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            definition.DisplayName = "Default Summary Generator";
            definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            // Lists only ObjClass.Procedure, declares Hard references, sets AllowNone true and
            // AllowMissingObject false; the image references further down use Out references and
            // AllowNone false instead.
            var summaryGeneratorProcedures = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            summaryGeneratorProcedures.DeclareReferences = ReferenceType.Hard;
            summaryGeneratorProcedures.AllowNone = true;
            summaryGeneratorProcedures.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { summaryGeneratorProcedures };
            propDefinition.Add(definition);

            // Enum setting defaulting to FilterSummaryRender_Enum.Tags; no DisplayName is set.
            definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(definition);

            definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            definition.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(definition);

            // Backing setting of the IncludeGenericFilter accessor, default true.
            definition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            definition.DisplayName = "Include Generic Filter";
            propDefinition.Add(definition);

            // Generic filter texts: invite message and report label, each with its own default
            // string passed as the fifth argument.
            definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            definition.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(definition);

            definition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            definition.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(definition);
            #endregion

            #region Theme
            // The default is an empty KBObjectReference object rather than null;
            // DefaultThemeResolver is attached.
            KBObjectReference themeReference = new KBObjectReference();
            definition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", themeReference);
            definition.Resolvers.Add(new DefaultThemeResolver());
            definition.DisplayName = "WebTheme";
            // Allowed types come from StyleObject.Types, with Hard references, AllowNone false and
            // AllowMissingObject false.
            var themeStyles = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
            themeStyles.DeclareReferences = ReferenceType.Hard;
            themeStyles.AllowNone = false;
            themeStyles.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { themeStyles };
            propDefinition.Add(definition);

            // Definition supplied by ResponsiveWebThemeProperty, added between Theme and
            // SetObjectTheme.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            definition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            definition.DisplayName = "Set Object Theme";
            propDefinition.Add(definition);
            #endregion

            #region UX
            // Backing definition for the static DefaultUXConfiguration accessor, taken from
            // DefaultUxConfigurationProperty.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // Type comes from the Jalnora.Genexus.Common.Properties.MODEL namespace and no default
            // is passed; DefaultWebUserExperienceResolver is attached, and GetSmoothUXValue reads
            // this setting.
            definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            definition.DisplayName = "Web User Experience";
            definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(definition);
            #endregion

            #region Labels
            definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            // InvisibleResolver is attached here, the same resolver the end of this method adds to
            // Name and Description; the default is true.
            definition.Resolvers.Add(new InvisibleResolver());
            definition.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(definition);

            // Default string K2BT_OrderedBy, stored as given.
            definition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            definition.DisplayName = "OrderedBy";
            propDefinition.Add(definition);

            // Category goes one level deeper, \\General\\Labels\\TooltipText; default null, and
            // the resolver holds Maximizar/Minimizar, Maximize/Minimize and Maximizar/Minimização.
            definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            definition.DisplayName = "GridLevelHeaderTitle";
            definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(definition);

            // Same texts and resolver as GridLevelHeaderTitle, for the FreeStyle grid header.
            definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            definition.DisplayName = "FreeStyleLevelHeaderTitle";
            definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(definition);
            #endregion

            #region Actions
            // No description or default arguments; the image settings below match what
            // ImageRestriction builds, written inline here.
            definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            definition.DisplayName = "SelectActionInComboImage";
            // Only Image objects, Out references, SelfExclude, AllowNone false and
            // AllowMissingObject false; DefaultSelectActionInComboImageResolver is attached after
            // the Attributes array is set.
            var attImageDefaultValue = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            attImageDefaultValue.DeclareReferences = ReferenceType.Out;
            attImageDefaultValue.SelfExclude = true;
            attImageDefaultValue.AllowNone = false;
            attImageDefaultValue.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { attImageDefaultValue };
            definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            definition.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(definition);

            // Constructor default false; the resolver holds false, false, true for the three UX
            // configurations.
            definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            definition.DisplayName = "Add Start/End Captions In Combo Actions";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(definition);

            // Two offered values, OnlyVisibleRows and AllSelectedRows, with default
            // AllSelectedRows.
            definition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            definition.DisplayName = "RowSelectionScope";
            definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(definition);

            definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            definition.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(definition);

            definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            definition.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(definition);

            definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            definition.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(definition);

            // The default carries its own double quotes, so the stored text is "K2BT_AreYouSure"
            // with the quotes, while ConfirmOK and ConfirmCancel below have none.
            definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            definition.DisplayName = "ConfirmMessage";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            definition.DisplayName = "ConfirmOK";
            propDefinition.Add(definition);

            // Null default; the resolver holds LanviRaButton_MainAction_Confirm for the first two
            // UX configurations and Button_Confirm for the third.
            definition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            definition.DisplayName = "ConfirmOKClass";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            definition.DisplayName = "ConfirmCancel";
            propDefinition.Add(definition);

            definition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            // Resolver values differ for each configuration: Button_Standard,
            // LanviRaButton_GreyAction and Button_Confirm.
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            definition.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(definition);

            // PopUpAutoresize, PopUpHeight and PopUpWidth are separate settings with defaults
            // true, 430 and 650; only the last two get a DisplayName.
            definition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(definition);

            definition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            definition.DisplayName = "PopUpHeight";
            propDefinition.Add(definition);

            definition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            definition.DisplayName = "PopUpWidth";
            propDefinition.Add(definition);

            // Constructor default false, while the resolver holds true, true, false;
            // ExecuteComboActionOnClick below carries the same resolver values with constructor
            // default true.
            definition = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            definition.DisplayName = "Hide Search Button";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            definition.DisplayName = "Execute Combo Action On Click";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Int setting with default 20.
            definition = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            definition.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(definition);
            #endregion

            #region ReportProperties
            // Each font default is a new Font on the generic monospace family: 26 bold for the
            // title, 20 bold for not-authorized, 8 bold for filter descriptions and columns, 8
            // regular for filter fields and rows. The last two arguments name FontEditor and
            // FontConverter for this Font-typed setting.
            definition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            definition.DisplayName = "Title Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            definition.DisplayName = "NotAuthorized Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            definition.DisplayName = "Filter Desc Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            definition.DisplayName = "Filter Field Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            definition.DisplayName = "Columns Font";
            propDefinition.Add(definition);

            definition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            definition.DisplayName = "Row Field Font";
            propDefinition.Add(definition);

            // Category nests under \\General\\Report\\Label; default string
            // K2BT_NotAuthorizedToViewReport.
            definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            definition.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(definition);

            // Int setting with default 8.
            definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            definition.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(definition);
            #endregion

            #region Security
            // Both security switches default to true.
            definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            definition.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(definition);

            definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(definition);
            #endregion

            #region Grid
            // Definition supplied by AllowRuntimeColumnReorderSettingsProperty.Instance, the first
            // entry of the Grid region.
            propDefinition.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            definition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            definition.DisplayName = "UseBaseTrn";
            propDefinition.Add(definition);

            definition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            definition.DisplayName = "NoResultsLabel";
            propDefinition.Add(definition);

            // The description comes from the RecordCountCaptionHelper resource instead of a
            // literal; default K2BT_RecordCountCaption.
            definition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            definition.DisplayName = "RecordCountCaption";
            propDefinition.Add(definition);

            // One comma-separated string of ten class names with no spaces after the commas; it is
            // stored as a single string and not split here.
            definition = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            definition.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(definition);

            // Constructor default true; the resolver holds true, true, false.
            definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            definition.DisplayName = "ShowActionsOnlyIfAvailable";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // Default false.
            definition = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            definition.DisplayName = "UseGenexusPaging";
            propDefinition.Add(definition);

            // Although declared inside the Grid region, its category is \\General\\Filters; it
            // lists only DataSelector objects, with the same Out, SelfExclude, AllowNone false and
            // AllowMissingObject false settings as the image references.
            definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            definition.DisplayName = "UniversalDefaultDataSelector";
            var attFilterDefaultValue = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            attFilterDefaultValue.DeclareReferences = ReferenceType.Out;
            attFilterDefaultValue.SelfExclude = true;
            attFilterDefaultValue.AllowNone = false;
            attFilterDefaultValue.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { attFilterDefaultValue };
            propDefinition.Add(definition);

            // Enum default ResetFilters; IncludeCleanFiltersAction below defaults to false.
            definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            definition.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(definition);

            definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            definition.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(definition);
            #endregion

            #region UserFeedback
            // Constructor default true; the resolver holds true, true, false.
            definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            definition.DisplayName = "GenerateMessageQueueDisplayCode";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);
            #endregion

            #region Pagination
            // Stored name UseNewPagination, shown as UsePaginationBar; the resolver holds true,
            // true, false.
            definition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            definition.DisplayName = "UsePaginationBar";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // PaginationBarVisibleResolver controls whether this caption is shown. The default is
            // the HTML entity text "&laquo;".
            definition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            definition.Resolvers.Add(new PaginationBarVisibleResolver());
            definition.DisplayName = "Page Previous Caption";
            propDefinition.Add(definition);

            // Companion caption with default &raquo; and the same PaginationBarVisibleResolver as
            // PageLastCaption.
            definition = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            definition.DisplayName = "Page Next Caption";
            definition.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(definition);

            // Default true; no DisplayName is set.
            definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(definition);

            // Category is \\General\\Grid although it sits in the Pagination region; default
            // K2BT_RowsPerPage.
            definition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            definition.DisplayName = "RowsPerPage";
            propDefinition.Add(definition);
            #endregion

            #region Grid columns
            // Enum default FreezeColumnTitlesEnum.Runtime.
            definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            definition.DisplayName = "Freeze Column Titles";
            propDefinition.Add(definition);

            // Enum default HorizontalScrollEnum.Unset.
            definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            definition.DisplayName = "Horizontal Scroll";
            propDefinition.Add(definition);

            // Built with six arguments: the text Persist Selected Rows appears twice before the
            // default true.
            definition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            definition.DisplayName = "PersistSelectedRows";
            propDefinition.Add(definition);

            // Checkbox and grid container class names, each with its default as the fifth
            // argument.
            definition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            definition.DisplayName = "CheckBox Column Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            definition.DisplayName = "Check All Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            definition.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(definition);
            #endregion

            #region GridSettings
            // Constructor default true; the resolver holds true, true, false.
            definition = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            definition.DisplayName = "GenerateGridSettings";
            definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(definition);

            // No default argument; GridSettingsLabelresolver is attached.
            definition = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            definition.DisplayName = "GridSettingsLabel";
            definition.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            definition.DisplayName = "GridSettingsExpandSymbol";
            // The expand symbol is empty for the first and third UX configurations and "&#x25BC;"
            // for the second.
            definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(definition);
            #endregion

            // The default is assigned through DefaultValue after construction instead of as a
            // constructor argument; the category \\Responsive Web Design sits outside General.
            definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            definition.DisplayName = "No Skip Responsive Sizes Default";
            definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(definition);

            #region Advanced Filters
            // Shared category for the advanced-filter settings below; it has no leading backslash
            // and no General prefix.
            String advancedFiltersFolder = "Grid\\Advanced Filters";

            // Default false: collapsible advanced filters are off unless changed.
            definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), advancedFiltersFolder, "Generate Collapsible Advanced Filters", false);
            definition.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(definition);

            // Enum default OpenIfInUse, with CollapsibleAdvancedFiltersStartStateVisibleResolver
            // attached.
            definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), advancedFiltersFolder, "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            definition.DisplayName = "Collapsible Advanced Filters Start State";
            definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(definition);

            // Null description, with the default string passed as the fifth argument.
            definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersTitle");
            definition.DisplayName = "Advanced Filters Title";
            propDefinition.Add(definition);

            definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersEmptyState");
            definition.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(definition);

            // The class settings in this region get their defaults through DefaultValue after
            // construction, such as Group_AdvancedFilters here.
            definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), advancedFiltersFolder, "");
            definition.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(definition);

            definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), advancedFiltersFolder, "");
            definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(definition);

            definition = new PropDefinition("AdvancedFilterRowClass", typeof(string), advancedFiltersFolder, "");
            definition.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(definition);

            definition = new PropDefinition("AdvancedFilterComboClass", typeof(string), advancedFiltersFolder, "");
            definition.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(definition);

            definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionCaption", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(definition);

            // No default; restrictions equal to those ImageRestriction builds, written inline, and
            // no default resolver, unlike RemoveFilterActionImage below.
            definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), advancedFiltersFolder);
            var addFilterActionImage = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            addFilterActionImage.DeclareReferences = ReferenceType.Out;
            addFilterActionImage.SelfExclude = true;
            addFilterActionImage.AllowNone = false;
            addFilterActionImage.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { addFilterActionImage };
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionClass", typeof(string), advancedFiltersFolder, "");
            definition.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionTooltip", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(definition);

            definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), advancedFiltersFolder, "");
            // No default argument; AddFilterActionAlternateTextResolver is attached.
            definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(definition);

            // Inline image restrictions plus RemoveFilterActionImageDefaultResolver, added after
            // the Attributes array is set.
            definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), advancedFiltersFolder);
            var removeFilterActionImage = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            removeFilterActionImage.DeclareReferences = ReferenceType.Out;
            removeFilterActionImage.SelfExclude = true;
            removeFilterActionImage.AllowNone = false;
            removeFilterActionImage.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { removeFilterActionImage };
            definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionClass", typeof(string), advancedFiltersFolder, "");
            definition.DefaultValue = "Image_Action";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), advancedFiltersFolder, null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), advancedFiltersFolder, "");
            // No default argument; RemoveFilterActionAlternateTextResolver is attached.
            definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(definition);
            #endregion

            #region Multiple Filters
            // Category for the multiple-combo settings; the variable is reassigned to the
            // TagsCollection path further down, and each definition takes whatever value it holds
            // when constructed.
            string multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // Int setting with default 3.
            definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
            definition.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
            definition.DisplayName = "Allow Search In List";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
            definition.DisplayName = "Search In List Invite Message";
            // All three language texts are empty strings.
            definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
            definition.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(definition);

            // Null default; ImageRestriction sets the allowed types, and the alternate-text
            // setting below refers to this setting by name.
            definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
            definition.DisplayName = "Clear Selection Action Image";
            ImageRestriction(definition);
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            definition.DisplayName = "Clear Selection Action Alternate Text";
            // The string passed must equal the image setting's name,
            // MultipleFiltersGenerateClearSelectionActionImage, whose prefix is MultipleFilters
            // while the class, tooltip and alternate-text names start with MultipleFilter.
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(definition);

            // The default is "&#x25BC" with no trailing semicolon, kept as written.
            definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
            definition.DisplayName = "Expand Label Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
            definition.DisplayName = "Main Table Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
            definition.DisplayName = "Table Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
            definition.DisplayName = "Table Filter Title Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
            definition.DisplayName = "Combo Title Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
            definition.DisplayName = "List Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
            definition.DisplayName = "List Filter Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
            definition.DisplayName = "Grid Class";
            propDefinition.Add(definition);

            // Null default.
            definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", null);
            definition.DisplayName = "Table Items To Select Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
            definition.DisplayName = "Label Item To Select Class";
            propDefinition.Add(definition);

            // From here on, definitions fall under the TagsCollection category.
            multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
            definition.DisplayName = "Filter Invite Message";
            propDefinition.Add(definition);

            // Int setting with default 2.
            definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
            definition.DisplayName = "Tags Columns";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
            definition.DisplayName = "Add Tag Action Image";
            ImageRestriction(definition);
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            definition.DisplayName = "Add Tag Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
            definition.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
            definition.DisplayName = "Add Tag Action AlternateText";
            // Tied by name to AddMultipleFilterTagsActionImage through
            // ObjectReferenceNotNullVisibleResolver.
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(definition);

            // Empty-string default.
            definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
            definition.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
            definition.DisplayName = "Remove Tag Action Image";
            ImageRestriction(definition);
            // DefaultImageResolver is given the name SELDAZOActionTagRemove.
            definition.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
            definition.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(definition);

            definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            definition.DisplayName = "Remove Tag Action AlternateText";
            // Tied by name to RemoveMultipleFilterTagsActionImage through
            // ObjectReferenceNotNullVisibleResolver.
            definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(definition);

            // The default holds two class names separated by a space.
            definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            definition.DisplayName = "Table Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", null);
            definition.DisplayName = "Table Grid Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
            definition.DisplayName = "Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
            definition.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", null);
            definition.DisplayName = "Table All Items Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
            definition.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
            definition.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
            definition.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
            definition.DisplayName = "Items To Select Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
            definition.DisplayName = "Tags Variable Class";
            propDefinition.Add(definition);
            #endregion

            #region Date Range Filters
            // Date range filters in grid generation default to true.
            definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            definition.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(definition);

            // Collection-typed setting whose editor is named by a full type-name string rather
            // than a Type; its per-language values come from the DefaultDateRangeSet resources in
            // Spanish, English, Portuguese order.
            definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            definition.DisplayName = "Default Semantic Date Ranges";
            definition.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            definition.DisplayName = "Main Table Class";
            propDefinition.Add(definition);

            // Empty-string default.
            definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            definition.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            definition.DisplayName = "Separator Class";
            propDefinition.Add(definition);

            // The separator text default is a single hyphen.
            definition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            definition.DisplayName = "Separator Text";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            definition.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(definition);

            // Expressions kept as text with lowercase function names, serverdate() - 30 and
            // servernow(), unlike the DefaultDateFrom and DefaultDateTo defaults above.
            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            definition.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(definition);

            definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            definition.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(definition);

            // Enum default OneField; the Description is assigned separately, replacing the short
            // text passed as the fourth argument.
            definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            definition.DisplayName = "Manual Input Type";
            definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            propDefinition.Add(definition);
            #endregion

            #region Orders
            // Orders region: server-side column-header sorting defaults to true, while the two
            // settings below default to false.
            definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            definition.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(definition);

            definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(definition);

            // Stored name is spelled ActivateSortablePropery; any lookup must use that exact
            // spelling. ActivateSortablePropertyVisibleResolver is attached.
            definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
            definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(definition);
            #endregion

            #region Checkbox labels
            // Checkbox descriptions default to GXM_Yes and GXM_No; the unchecked setting is named
            // CheckBoxUnchedkedDescription, and lookups must match that spelling.
            definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            propDefinition.Add(definition);

            definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            propDefinition.Add(definition);
            #endregion

            #region Order captions
            // Each caption description says <AttDescription> is replaced; numeric, character and
            // date orders each have an ascending and a descending setting.
            definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(definition);

            definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(definition);

            definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(definition);

            definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(definition);

            definition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(definition);

            definition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(definition);

            definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(definition);

            definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(definition);
            #endregion

            // Empty category and description, no default; GenerateListProgramsResolver is
            // attached.
            definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            definition.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(definition);

            // Template <attName> like "%" + &<varName> + "%", with the inner quotes escaped in the
            // literal.
            definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(definition);

            // Backing definition of the OverflowMenuPosition instance property.
            propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

            // Hides the base Name and Description definitions by attaching InvisibleResolver;
            // GetPropDefinition relies on the base call at the top having registered them.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Maps this object's WebUserExperience setting to one of two strings: Smooth gives SMOOTH,
        /// and any other value gives COMPATIBLE.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetSmoothUXValue()
        {
            if (base.GetPropertyValue<Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum.Smooth)
            {
                return "SMOOTH";
            }
            else
            {
                return "COMPATIBLE";
            }
        }

        /// <summary>
        /// True exactly when GetSmoothUXValue returns SMOOTH, that is when WebUserExperience is
        /// Smooth on this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Sets definition.Attributes to one KBObjectReferenceSettingsAttribute listing only Image
        /// objects, with Out references, SelfExclude, AllowNone false and AllowMissingObject false.
        /// It replaces any attributes already on the definition, and it reads no state of this
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            var filterImages = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            filterImages.DeclareReferences = ReferenceType.Out;
            filterImages.SelfExclude = true;
            filterImages.AllowNone = false;
            filterImages.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { filterImages };
        }
    }
}
