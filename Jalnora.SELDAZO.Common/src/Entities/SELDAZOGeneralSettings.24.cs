/*
 * Keeps one settings object per knowledge-base model and declares the properties it carries, each
 * with a value type, a backslash-separated category, often a default, and for many of them
 * resolvers or object-reference constraints. The nested settings class finds that object through a
 * fixed Guid and creates one in memory when none is found. When the stored object's Guid differs,
 * it overwrites the Guid and, outside frozen versions, saves the object. Static accessors read and
 * write a few of these properties on the instance for the context model, so their string keys must
 * match the names registered in ExtendObjectPropertyDefinition exactly. The static constructor
 * sets the fixed Guid before any lookup can use it, and ExtendObjectPropertyDefinition registers
 * the base properties first so that Name and Description exist when it hides them at the end.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using System.ComponentModel;
using System.Reflection;
using LanviRa;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Drawing;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties.MODEL;
using System.Runtime.InteropServices;
using Jalnora.Genexus.Common.Properties.WBP;
using System.Drawing.Design;
using Jalnora.Architecture.Common;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (Jalnora.Architecture.Common.ObjectTypeFlags)31)]
    public partial class SELDAZOGeneralSettings: KBObject
    {
        /// <summary>
        /// Supplies the lookup that SingleInstanceObject performs for this type. Every step it
        /// takes keys off _GeneralSettingsObjectGUID, so that field must already hold the fixed
        /// Guid before the first call; the static constructor ensures this.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings> 
        {
            /// <summary>
            /// Resolves the settings object for the given model in three steps: look up the stored
            /// key for the fixed Guid, load the object behind that key and cast it, then either
            /// build a new object or repair the Guid of the one found. This method does not save a
            /// newly built object.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings seldazoGeneralSettings = null;

                // A null key leaves the variable null and skips the load, so the creation branch
                // below runs.
                EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);

                if (key != null)
                { 
                    // The as cast yields null when a stored object exists but is of another type,
                    // which sends control to the creation branch just as a missing object would.
                    seldazoGeneralSettings = KBObject.Get(model, key) as SELDAZOGeneralSettings;
                }

                // Read once here, but it matters only in the Guid repair branch, where a frozen
                // version blocks the save.
                bool isPartOfRelease = model.KBVersion.IsFrozen;

                if (seldazoGeneralSettings == null)
                {
                    // Built only in memory for this model and returned without a save; a caller
                    // that needs it stored must save it.
                    seldazoGeneralSettings = new SELDAZOGeneralSettings(model);
                }
                else if (!seldazoGeneralSettings.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // Reached when a stored object was found but carries a different Guid. The
                    // Guid is overwritten before the save, so whatever gets written carries the
                    // fixed identity.
                    seldazoGeneralSettings.Guid = _GeneralSettingsObjectGUID;
                    KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                    // In a frozen version the corrected Guid stays on the in-memory object only.
                    // If the stored object keeps the old Guid, each later call to Get meets the
                    // same mismatch and repeats this assignment.
                    if (!isPartOfRelease)
                    {
                        // ForceSave is set on the preferences handed to Save, so this write goes
                        // out with explicit preferences rather than default ones.
                        savePreferences.ForceSave = true;
                        seldazoGeneralSettings.Save(savePreferences);
                    }
                }
                // Returns the loaded, repaired or newly built object. In the paths shown Get never
                // returns null, because every null outcome of the lookup ends in the constructor.
                return seldazoGeneralSettings;
            }
        }

        /// <summary>
        /// Static field initializers, including the settings cache below, run before this body.
        /// That order causes no problem, because the settings class reads the Guid only when Get is
        /// called, after type initialization has finished.
        /// </summary>
        static SELDAZOGeneralSettings()
		{
            // The fixed identity of the settings object. Changing it changes both the key Get asks
            // for and the Guid it writes onto a found object whose Guid differs.
            _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        }

        /// <summary>
        /// A single static cache, created during type initialization and shared by InstanceCache,
        /// Instance and GetSELDAZOGeneralSettings.
        /// </summary>
        static settings instance = new settings();
        /// <summary>
        /// Returns the same cache object, typed as its base class, for callers that work with
        /// SingleInstanceObject directly.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache { get { return SELDAZOGeneralSettings.instance; } }

        /// <summary>
        /// Delegates to the cache's Instance property. All six static accessors below go through
        /// it, so they act on whatever object the cache returns and never on a model the caller
        /// chose.
        /// </summary>
        public static SELDAZOGeneralSettings Instance { get { return SELDAZOGeneralSettings.instance.Instance; } }

        /// <summary>
        /// Returns the settings for any model. The context model is served from Instance. Any other
        /// model goes straight to Get, so each such call repeats the key lookup, the load and, when
        /// the Guid differs and the version is not frozen, the save.
        /// </summary>
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            // Uses KBModel's equality operator; without an overload this is reference identity, so
            // a distinct model object that is not Context.Model takes the Get path.
            if (model == Context.Model)
                return SELDAZOGeneralSettings.Instance;
            else
                return SELDAZOGeneralSettings.instance.Get(model);
        }

        /// <summary>
        /// Parses the informational version attribute of the assembly that defines this class into
        /// a Version.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            Version toolsVersion = new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
            return toolsVersion;
        }

        /// <summary>
        /// Reads and writes the UX configuration through the DefaultUxConfigurationProperty helper
        /// rather than a string key, always against Instance. The same helper supplies the
        /// definition registered in ExtendObjectPropertyDefinition.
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

        /// <summary>
        /// Stored as text under the key TransactionDescriptionsLayout, with an s that the accessor
        /// name lacks. The key must match the definition registered in the General\Transaction
        /// category.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                // The round trip relies on ConvertTo accepting the member name the setter writes.
                // For example, a value set from the Top member is stored as the string Top and
                // converted back here. The editor offers only Left and Top.
                return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); 
            }

            set
            {
                // Writes value.ToString(), the member name, because the definition declares this
                // property as a string with a fixed value list rather than as the enumeration
                // type.
                Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Same string-backed pattern as TransactionDescriptionLayout, but keyed by
        /// FiltersDescriptionsLayout, the filters-category definition with its own Left and Top
        /// list and its own UXConfigurationDefaultResolver.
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
        /// Unlike the layout accessors, the setter stores the bool itself, matching the bool type
        /// of the IncludeGenericFilter definition, whose default is true.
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
        /// The enumeration value is stored as is, because the definition is typed as
        /// GridActionsVisibility; it has a null default and a GridActionsVisibilityResolver
        /// attached.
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
        /// Bool-backed like IncludeGenericFilter; the definition is registered with a null category
        /// and a false default.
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
        /// Goes through the GeneratePanelTitlesProperty helper, whose definition is the first one
        /// added after the base registration, with its Description replaced by text from Messages.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get
            {
                return GeneratePanelTitlesProperty.Instance.GetValue(Instance);
            }

            set
            {
                GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);
            }
        }

        /// <summary>
        /// Adds this object's own property definitions to those the base registers. Each definition
        /// is built into the reused variable p, adjusted and added; the built-in Name and
        /// Description definitions are hidden last. Constructor arguments read as name, value type,
        /// backslash-separated category, description and default value. Some definitions pass no
        /// default and rely on attached resolvers, and some set DefaultValue after construction.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Reused for every definition in turn. Each block must assign the next definition to p
            // before changing it; otherwise it would modify the definition already added before
            // it.
            PropDefinition p = null;
            KBObjectReferenceSettingsAttribute imageReferenceSettings = null;
            KBObjectReferenceSettingsAttribute procedureReferenceSettings = null;
            KBObjectReferenceSettingsAttribute themeReferenceSettings = null;
            KBObjectReferenceSettingsAttribute dataSelectorReferenceSettings = null;
            KBObjectReference defaultTheme = null;
            // Holds the category path shared by the multiple-filter definitions. It is reassigned
            // once midway, so a definition's category depends on which side of that reassignment
            // it is added.
            string multipleFiltersCategory = null;

            // Must run first: the base registers Name and Description, which the two lookups at
            // the end of this method fetch and hide.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // The helper's own definition object is taken and its Description overwritten with
            // text from Messages before it is added.
            p = GeneratePanelTitlesProperty.PropertyDefinition;
            p.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(p);

            // Registered with a null category, as is GridActionsVisibility just below, unlike the
            // General paths used by most definitions that follow.
            p = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            p.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(p);

            p = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            p.Resolvers.Add(new GridActionsVisibilityResolver());
            p.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(p);

            p = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(p);

            // The DisplayName differs from the key, so the label shown and the name used in code
            // are different texts; code must use GenerateAutoLinksInTransaction.
            p = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            p.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(p);

            // Four-argument form, so no default value is passed, and two resolvers are attached.
            // This is the key the TransactionDescriptionLayout accessor reads and writes.
            p = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            p.DisplayName = "Descriptions Layout";
            // StandardValuesConverter is referenced by assembly-qualified name. Every fixed-list
            // string property in this method uses this pattern, paired with a BasicValuesResolver
            // that receives the allowed strings.
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // UXConfigurationDefaultResolver takes three candidate values: here Top, Left and
            // Left. The filters layout definition is given the same three, so the two layouts
            // resolve alike.
            p.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(p);

            p = new PropDefinition("CollapsibleOpenImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
            p.DisplayName = "Collapsible Component Open Image";
            // ImageRestriction replaces Attributes with a single image reference constraint, so it
            // must run before anything else is placed in Attributes for this definition.
            ImageRestriction(p);
            // The constructor default is null and this ImageResolver, given a fixed image name, is
            // the only resolver attached; the collapse image below follows the same shape with its
            // own name.
            p.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(p);

            p = new PropDefinition("CollapsibleCollapseImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
            p.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(p);
            p.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(p);

            // This and the next two class properties carry plain string defaults and no resolvers.
            p = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            p.DisplayName = "Component Icon Class";
            propDefinition.Add(p);

            p = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            p.DisplayName = "Component Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            p.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(p);

            p = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            p.DisplayName = "Generate Date Filters";
            propDefinition.Add(p);

            p = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            p.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(p);

            p = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            // LanguageStringResolver takes three strings in the order Spanish, English,
            // Portuguese, as the DefaultSemanticDateRanges definition shows with its named
            // resources. This definition passes no constructor default.
            p.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            p.DisplayName = "Label Date From";
            propDefinition.Add(p);

            p = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            p.DisplayName = "Label Date To";
            p.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(p);

            // Date defaults are stored as expression text, not as dates: ServerDate() - 30 here
            // and ServerDate() below are kept verbatim as strings.
            p = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            p.DisplayName = "Default Date From";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            p.DisplayName = "Default Date To";
            propDefinition.Add(p);

            // Right and Bottom are offered through the converter and resolver pair, and Right is
            // passed as the default.
            p = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            p.DisplayName = "Search Button Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(p);

            // The default is a like-condition template in which <attName> and <varName> appear in
            // angle brackets; it is stored verbatim as one string.
            p = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            p.DisplayName = "String Search";
            propDefinition.Add(p);

            p = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            p.DisplayName = "Descriptions Layout";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            p.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(p);

            // DefaultSummaryGeneratorResolver is attached alongside a null default, and the
            // reference settings built next constrain which objects can be chosen.
            p = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            p.DisplayName = "Default Summary Generator";
            p.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            // Procedure is the only class listed. AllowNone is set to true here, unlike the theme,
            // image and data selector references, and AllowMissingObject to false.
            procedureReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            procedureReferenceSettings.DeclareReferences = (ReferenceType)0;
            procedureReferenceSettings.AllowNone = true;
            procedureReferenceSettings.AllowMissingObject = false;
            // Attributes is replaced with a one-element array, so this reference carries only the
            // procedure settings.
            p.Attributes = new System.Attribute[] { procedureReferenceSettings };
            propDefinition.Add(p);

            p = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            p.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(p);

            // The key read and written by the IncludeGenericFilter accessor.
            p = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            p.DisplayName = "Include Generic Filter";
            propDefinition.Add(p);

            p = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            p.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(p);

            p = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            p.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(p);

            // An object built with the parameterless constructor serves as the Theme default, so
            // the default is a non-null reference; DefaultThemeResolver is attached as well.
            defaultTheme = new KBObjectReference();

            p = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
            p.Resolvers.Add(new DefaultThemeResolver());
            p.DisplayName = "WebTheme";
            themeReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
            themeReferenceSettings.DeclareReferences = (ReferenceType)0;
            // AllowNone is false here, unlike the summary generator reference.
            themeReferenceSettings.AllowNone = false;
            themeReferenceSettings.AllowMissingObject = false;
            p.Attributes = new System.Attribute[] { themeReferenceSettings };
            propDefinition.Add(p);

            // The responsive theme definition comes from its helper class and is added unmodified,
            // between WebTheme and SetObjectTheme.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            p = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            p.DisplayName = "Set Object Theme";
            propDefinition.Add(p);

            // Registers the definition behind the DefaultUXConfiguration accessor. Many
            // definitions below carry a UXConfigurationDefaultResolver with three values per
            // property.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default is passed and DefaultWebUserExperienceResolver is attached;
            // GetSmoothUXValue reads this key.
            p = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            p.DisplayName = "Web User Experience";
            p.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(p);

            p = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            p.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(p);

            // Like most text properties here, the default is a K2BT_-prefixed name.
            p = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            p.DisplayName = "OrderedBy";
            propDefinition.Add(p);

            // The category nests a third level, Labels\TooltipText. The default is null, and a
            // LanguageStringResolver with three strings is attached; the FreeStyle tooltip below
            // gets the same three.
            p = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            p.DisplayName = "GridLevelHeaderTitle";
            p.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(p);

            p = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            p.DisplayName = "FreeStyleLevelHeaderTitle";
            p.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(p);

            // An image reference built by hand with the same settings ImageRestriction applies.
            // DefaultSelectActionInComboImageResolver is added after the attributes are set.
            p = new PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Actions");
            p.DisplayName = "SelectActionInComboImage";
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.DeclareReferences = (ReferenceType)1;
            imageReferenceSettings.SelfExclude = true;
            imageReferenceSettings.AllowNone = false;
            imageReferenceSettings.AllowMissingObject = false;
            p.Attributes = new System.Attribute[] { imageReferenceSettings };
            p.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(p);

            p = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            p.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(p);

            // The constructor default false matches the first two UX resolver values, while the
            // third value is true.
            p = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            p.DisplayName = "Add Start/End Captions In Combo Actions";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(p);

            // OnlyVisibleRows and AllSelectedRows form the fixed list, with AllSelectedRows as the
            // default.
            p = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            p.DisplayName = "RowSelectionScope";
            p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            p.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(p);

            p = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            p.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(p);

            p = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            p.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(p);

            p = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            p.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(p);

            // This default keeps double quotes inside the string around K2BT_AreYouSure, unlike
            // the unquoted K2BT_ defaults around it.
            p = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            p.DisplayName = "ConfirmMessage";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            p.DisplayName = "ConfirmOK";
            propDefinition.Add(p);

            // Null default with a UX resolver that holds three class names; ConfirmCancelClass
            // below follows the same shape with different names.
            p = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            p.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            p.DisplayName = "ConfirmOKClass";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            p.DisplayName = "ConfirmCancel";
            propDefinition.Add(p);

            p = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            p.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            p.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(p);

            p = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(p);

            // Integer defaults are 430 for PopUpHeight and 650 for PopUpWidth. PopUpAutoresize,
            // added just before, defaults to true and has no DisplayName set.
            p = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            p.DisplayName = "PopUpHeight";
            propDefinition.Add(p);

            p = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            p.DisplayName = "PopUpWidth";
            propDefinition.Add(p);

            // Defaults to false while the UX resolver carries true, true, false.
            // ExecuteComboActionOnClick below has the same resolver values but defaults to true.
            p = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            p.DisplayName = "Hide Search Button";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            p.DisplayName = "Execute Combo Action On Click";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            p.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(p);

            // Each report font default is a new System.Drawing.Font on the generic monospace
            // family, built on every run of this method, with sizes in points. The title is 26
            // bold and the not-authorized text 20 bold. The filter description and column fonts
            // are 8 bold, and the two field fonts 8 regular. FontEditor and FontConverter supply
            // the editor and conversion types.
            p = new PropDefinition("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Title Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));            
            p.DisplayName = "NotAuthorized Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Filter Desc Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Filter Field Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Columns Font";
            propDefinition.Add(p);

            p = new PropDefinition("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            p.DisplayName = "Row Field Font";
            propDefinition.Add(p);

            p = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            p.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(p);

            p = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 2);
            p.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(p);

            p = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            p.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(p);

            p = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            p.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(p);

            p = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            p.DisplayName = "UseBaseTrn";
            propDefinition.Add(p);

            p = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            p.DisplayName = "NoResultsLabel";
            propDefinition.Add(p);

            // The description comes from Messages.RecordCountCaptionHelper instead of a literal,
            // unlike its neighbours.
            p = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            p.DisplayName = "RecordCountCaption";
            propDefinition.Add(p);

            // The default packs ten class names into one comma-separated string without spaces;
            // the property stays a single string rather than a list.
            p = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            p.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(p);

            p = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            p.DisplayName = "ShowActionsOnlyIfAvailable";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            p.DisplayName = "UseGenexusPaging";
            propDefinition.Add(p);

            // A data selector reference in the General\Filters category with no default and no
            // resolver. Its settings use the same DeclareReferences value, SelfExclude and Allow
            // flags as the hand-built image references.
            p = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters");
            p.DisplayName = "UniversalDefaultDataSelector";
            dataSelectorReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            dataSelectorReferenceSettings.DeclareReferences = (ReferenceType)1;
            dataSelectorReferenceSettings.SelfExclude = true;
            dataSelectorReferenceSettings.AllowNone = false;
            dataSelectorReferenceSettings.AllowMissingObject = false;
            p.Attributes = new System.Attribute[] { dataSelectorReferenceSettings };
            propDefinition.Add(p);

            // Defaults to true with UX resolver values true, true, false, the same combination
            // used by several grid and action switches in this method.
            p = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            p.DisplayName = "GenerateMessageQueueDisplayCode";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // The key UseNewPagination is displayed as UsePaginationBar; code must use the key.
            // The two caption definitions that follow attach PaginationBarVisibleResolver.
            p = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            p.DisplayName = "UsePaginationBar";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            // The defaults are HTML entity text, &laquo; here and &raquo; below, stored as
            // written.
            p = new PropDefinition("PagePreviousCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            p.Resolvers.Add(new PaginationBarVisibleResolver());
            p.DisplayName = "Page Previous Caption";
            propDefinition.Add(p);

            p = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            p.DisplayName = "Page Next Caption";
            p.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(p);

            p = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(p);

            p = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            p.DisplayName = "RowsPerPage";
            propDefinition.Add(p);

            p = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            p.DisplayName = "PersistSelectedRows";
            propDefinition.Add(p);

            p = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            p.DisplayName = "CheckBox Column Class";
            propDefinition.Add(p);

            p = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            p.DisplayName = "Check All Class";
            propDefinition.Add(p);

            p = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            p.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(p);

            // Starts the General\Grid\GridSettings block. GridSettingsLabel below passes no
            // default and relies on an attached resolver.
            p = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            p.DisplayName = "GenerateGridSettings";
            p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            p.DisplayName = "GridSettingsLabel";
            p.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            p.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(p);

            // No default is passed; its UX resolver carries the entity &#x25BC; as the second of
            // its three values.
            p = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            p.DisplayName = "GridSettingsExpandSymbol";
            p.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            p.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            p.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            p.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            p.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(p);

            p = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            p.DisplayName = "GridSettingsSaveButtonClass";
            p.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(p);

            // Registered directly under \Responsive Web Design rather than under General; the
            // AlignFields member becomes the default through DefaultValue after construction.
            p = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            p.DisplayName = "No Skip Responsive Sizes Default";
            p.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(p);

            // The advanced filter definitions below use the Grid\Advanced Filters path without a
            // leading General segment.
            p = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            p.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(p);

            // The enumeration default is OpenIfInUse, and
            // CollapsibleAdvancedFiltersStartStateVisibleResolver is attached.
            p = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            p.DisplayName = "Collapsible Advanced Filters Start State";
            p.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            p.DisplayName = "Advanced Filters Title";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            p.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(p);

            // This and the next three class properties are built with the four-argument form and
            // receive their defaults through DefaultValue afterwards.
            p = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(p);

            p = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(p);

            // An image reference built by hand with the settings ImageRestriction would apply, and
            // no resolver; the remove image below adds RemoveFilterActionImageDefaultResolver.
            p = new PropDefinition("AddFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Advanced Filters");
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.DeclareReferences = (ReferenceType)1;
            imageReferenceSettings.SelfExclude = true;
            imageReferenceSettings.AllowNone = false;
            imageReferenceSettings.AllowMissingObject = false;
            p.Attributes = new System.Attribute[] { imageReferenceSettings };
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(p);

            p = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            p.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.DeclareReferences = (ReferenceType)1;
            imageReferenceSettings.SelfExclude = true;
            imageReferenceSettings.AllowNone = false;
            imageReferenceSettings.AllowMissingObject = false;
            p.Attributes = new System.Attribute[] { imageReferenceSettings };
            p.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            p.DefaultValue = "Image_Action";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(p);

            p = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            p.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(p);

            // First value of the shared category: every combo-style multiple-filter setting below
            // takes this path until the reassignment to TagsCollection.
            multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // Integer default of 3; the tags block later sets MultipleFiltersTagsColumns to 2.
            p = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
            p.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
            p.DisplayName = "Allow Search In List";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
            p.DisplayName = "Search In List Invite Message";
            p.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
            p.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(p);

            // Null default with ImageRestriction applied and no resolver, unlike
            // RemoveMultipleFilterTagsActionImage, which adds a DefaultImageResolver.
            p = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), multipleFiltersCategory, "", null);
            p.DisplayName = "Clear Selection Action Image";
            ImageRestriction(p);
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            p.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            p.DisplayName = "Clear Selection Action Alternate Text";
            // The string passed is the key of the image property registered just above. The two
            // must match exactly, so renaming that property requires changing this argument.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
            p.DisplayName = "Expand Label Caption";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
            p.DisplayName = "Main Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
            p.DisplayName = "Table Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "Table");
            p.DisplayName = "Table Filter Title Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
            p.DisplayName = "Combo Title Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
            p.DisplayName = "List Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
            p.DisplayName = "List Filter Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
            p.DisplayName = "Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", "Table");
            p.DisplayName = "Table Items To Select Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
            p.DisplayName = "Label Item To Select Class";
            propDefinition.Add(p);

            // Reassigned here, so every definition from this point up to the DateRangeFilters
            // block takes the TagsCollection path. Moving a definition across this assignment
            // changes its category.
            multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            p = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
            p.DisplayName = "Filter Invite Message";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
            p.DisplayName = "Tags Columns";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
            p.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(p);

            // Null default with ImageRestriction applied; the alternate-text definition below
            // refers to this key by name.
            p = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), multipleFiltersCategory, "", null);
            p.DisplayName = "Add Tag Action Image";
            ImageRestriction(p);
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            p.DisplayName = "Add Tag Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
            p.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
            p.DisplayName = "Add Tag Action AlternateText";
            // Names its image property by the string AddMultipleFilterTagsActionImage, which must
            // stay identical to that definition's key.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
            p.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), multipleFiltersCategory, "", "");
            p.DisplayName = "Remove Tag Action Image";
            ImageRestriction(p);
            // DefaultImageResolver receives a fixed image name. ImageRestriction ran first, so the
            // reference constraint is already in Attributes when the resolver is added.
            p.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
            p.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            p.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(p);

            p = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            p.DisplayName = "Remove Tag Action AlternateText";
            // Refers by string to RemoveMultipleFilterTagsActionImage, so the two names must stay
            // in step.
            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(p);

            // The default holds two class names separated by a space in one string.
            p = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            p.DisplayName = "Table Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", "Table");
            p.DisplayName = "Table Grid Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
            p.DisplayName = "Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
            p.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", "Table");
            p.DisplayName = "Table All Items Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
            p.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
            p.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
            p.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "Table");
            p.DisplayName = "Items To Select Class";
            propDefinition.Add(p);

            p = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
            p.DisplayName = "Tags Variable Class";
            propDefinition.Add(p);

            p = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            p.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(p);

            // The value type is a collection type from this library. No constructor default is
            // given, and a LanguageStringResolver is attached with three resource strings in
            // Spanish, English, Portuguese order.
            p = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            p.DisplayName = "Default Semantic Date Ranges";
            // The editor is set by type name string, so the compiler does not check it; renaming
            // or moving that editor class requires updating this text.
            p.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            p.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            p.DisplayName = "Main Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            p.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            p.DisplayName = "Separator Class";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            p.DisplayName = "Separator Text";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            p.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(p);

            // Lowercase expression text, serverdate() - 30 here and servernow() below, kept
            // verbatim like the differently written DefaultDateFrom and DefaultDateTo defaults
            // above.
            p = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            p.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(p);

            p = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            p.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(p);

            p = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            p.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(p);

            p = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            p.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(p);

            // Code must use the key exactly as written here; the display name is separate text.
            // ActivateSortablePropertyVisibleResolver is attached.
            p = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            p.DisplayName = "Activate Sortable Grids (Client Sorting)";
            p.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(p);

            // Caption defaults per attribute kind. The descriptions state that <AttDescription> in
            // the caption is replaced by the attribute's description.
            p = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(p);

            p = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(p);

            p = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(p);

            // The other-type captions take K2BT_NumericOrderAsc and, below,
            // K2BT_CharacterOrderDesc as defaults, the same names used by the numeric ascending
            // and character descending captions.
            p = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(p);

            p = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(p);

            // Empty category and description, with no default; GenerateListProgramsResolver is the
            // only resolver attached.
            p = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            p.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(p);

            // Both lookups depend on the base registration at the start having added Name and
            // Description; an InvisibleResolver is appended to each.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        public string GetSmoothUXValue()
        {
            //This is implemented because the UX value must be read in caps for generation purposes
            return (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)?"SMOOTH":"COMPATIBLE";
        }

        /// <summary>
        /// True only for Smooth, since GetSmoothUXValue returns SMOOTH for that member alone;
        /// string == here is an ordinal equality check.
        /// </summary>
        public bool HasSmoothUX()
        {
            return this.GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Gives a definition the image reference constraint used throughout this class: Image as
        /// the only class, SelfExclude true, AllowNone and AllowMissingObject false, and the same
        /// DeclareReferences value as the hand-built image references.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imageReferenceSettings = null;
            imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageReferenceSettings.DeclareReferences = (ReferenceType)1;
            imageReferenceSettings.SelfExclude = true;
            imageReferenceSettings.AllowNone = false;
            imageReferenceSettings.AllowMissingObject = false;

            // Assigns a new one-element array and discards any attributes the definition held
            // before, so call this before attaching other attributes, not after.
            definition.Attributes = new System.Attribute[] { imageReferenceSettings };
        }
    }
}
