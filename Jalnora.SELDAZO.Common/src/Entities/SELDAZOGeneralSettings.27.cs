/*
 * Defines the knowledge-base object that holds one model-wide record of settings for pattern
 * generation, and reaches it through a per-model single-instance cache and static shortcuts.
 * ExtendObjectPropertyDefinition registers the settings, each with a category path, description,
 * optional constant default and optional resolvers that supply computed defaults, allowed values
 * or visibility. The static properties read and write the context model's instance by property
 * name, so each name they use must match a name registered in ExtendObjectPropertyDefinition. The
 * nested cache class finds the stored object by a fixed GUID. If none is stored it builds a fresh
 * object, and if the stored object carries a different Guid it rewrites the Guid and force-saves
 * it unless the KB version is frozen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils;
using Artech.Udm.Framework;

using SELDAZOUtils = LanviRa.Utils;
using SELDAZOCommon = Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.ShowInKBExplorer | ObjectTypeFlags.NoUserName | ObjectTypeFlags.HiddenNotSearch)]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        #region Consts
        /// <summary>
        /// Fixed object identity for the settings record of every model, separate from the type's
        /// Guid attribute on the class. settings.Get resolves the entity key from this value and
        /// stamps it onto any stored object whose Guid differs. If this value changes, Get stops
        /// finding objects stored under the old value and returns fresh instances instead.
        /// </summary>
        private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        #endregion
        #region CacheMembers

        /// <summary>
        /// The single cache object behind Instance, InstanceCache and GetSELDAZOGeneralSettings. It
        /// is static, so the whole process shares it, and its Get override at the bottom of this
        /// class does all lookup, creation and Guid repair.
        /// </summary>
        static settings instance = new settings();
        /// <summary>
        /// Exposes the cache under its base type, so callers can use the SingleInstanceObject
        /// members without seeing the private nested class.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache { get { return instance; } }
        /// <summary>
        /// The object that every static setting accessor below reads and writes. It is whatever the
        /// cache reports as its current instance, so those accessors follow the cache rather than
        /// any model passed in by a caller.
        /// </summary>
        public static SELDAZOGeneralSettings Instance { get { return instance.Instance; } }

        /// <summary>
        /// Returns the settings object for a given model. For the context model it returns the
        /// cached Instance, so repeated calls share one object. For any other model it calls
        /// settings.Get directly, which repeats the key lookup on each call and may build a new
        /// unsaved object or re-save a stored one whose Guid differs.
        /// </summary>
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            // Compares with the == operator against the context model. Only a match takes the
            // cached path, and any other model, including null, falls through to Get.
            if (model == SELDAZOUtils.Context.Model)
            { return SELDAZOGeneralSettings.Instance; }
            else
            { return instance.Get(model); }
        }
        #endregion
        #region Setting Properties
        /// <summary>
        /// All static accessors in this region read and write SELDAZOGeneralSettings.Instance,
        /// meaning the context model only. For another model, call
        /// GetSELDAZOGeneralSettings(model) and use the instance methods instead.
        /// </summary>
        public static SELDAZOUtils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
        {
            // Delegates to a property helper singleton in SELDAZOUtils. The same helper supplies
            // the definition that ExtendObjectPropertyDefinition registers for this setting, so
            // the accessor and the registration share one name and type. Like the other static
            // accessors, it acts only on the context model's instance.
            get { return SELDAZOUtils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
            set { SELDAZOUtils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
        }
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get
            {
                // Reads the setting registered as "TransactionDescriptionsLayout" (plural
                // Descriptions) and converts it with Property<T>.ConvertTo. The registration
                // declares it as a string limited to "Left" and "Top", so the stored value is text
                // and the conversion has to map that text onto a DescriptionLayoutValue member.
                return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            set
            {
                // Stores the enum member's name through ToString. For example, a member named Top
                // is stored as "Top", which is one of the two allowed values. A round trip works
                // only while the enum member names match the allowed strings exactly.
                SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get
            {
                // Same pattern as TransactionDescriptionLayout, but keyed on
                // "FiltersDescriptionsLayout", which is registered under the Filters category with
                // the same allowed values and the same three resolver candidates.
                return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }
        public static bool IncludeGenericFilter
        {
            // Registered as a bool with constant default true, so an untouched object returns true
            // through this conversion.
            get { return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            // Passes the bool as is, unlike the layout setters that convert to string, because
            // this definition is typed bool rather than string.
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        public static GridActionsVisibility GridActionsVisibility
        {
            // The registration gives this enum-typed setting a null constant default and attaches
            // a GridActionsVisibilityResolver. The value read here therefore comes either from a
            // stored value or from whatever that resolver provides.
            get { return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }
        #endregion

        private Version GetLanviRaVersion()
        {
            return new Version(
                (Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion
                );
        }

        public static bool GenerateRecordCountTextblock
        {
            // Registered as a bool with constant default false, so it is off until set.
            get { return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Registers this object's settings on top of the inherited definitions. Each block builds
        /// a PropDefinition, optionally sets DisplayName, converters, reference attributes or
        /// resolvers, and then adds it. Judging from the values passed, the constructor arguments
        /// are name, type, category path, description and constant default. Some blocks assign
        /// DefaultValue afterwards instead of passing a default.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
        {
            // Runs first so the inherited definitions are in place before this method adds its own
            // and, at the end, looks up Name and Description.
            base.ExtendObjectPropertyDefinition(propDefinition);
            // One variable is reused for every block. Each block must reach propDefinition.Add
            // before the next assignment, or the definition it built is dropped.
            PropDefinition prop;
            #region GeneratePanelTitles
            // The category is null, so unlike the others this setting has no category path.
            // Nothing in this class reads it through a static accessor, so it is reached only
            // through GetPropertyValue with this exact name.
            prop = new PropDefinition("GeneratePanelTitles", typeof(bool), null, "GeneratePanelTitles", true);
            propDefinition.Add(prop);
            #endregion
            #region GenerateRecordCountTextblock
            prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            propDefinition.Add(prop);
            #endregion
            #region GridActionsVisibility
            // No constant default: the null argument leaves the value to the attached resolver
            // until something is stored.
            prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            prop.Resolvers.Add(new GridActionsVisibilityResolver());
            propDefinition.Add(prop);
            #endregion
            #region GenerateGridRowSettingsSlot
            // The verbatim string @"General\Transaction" and the escaped "General\\Transaction" on
            // the next definition give the same category text, so both settings land in one
            // category.
            prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(prop);
            #endregion
            #region Generate Autolinks In Transactions
            prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            // The display name has spaces while the registered name
            // "GenerateAutoLinksInTransaction" does not. Lookups by name must use the registered
            // form.
            prop.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(prop);
            #endregion
            #region TransactionDescriptionsLayout
            // Uses the four-argument form, so no constant default is given. The value comes from a
            // stored entry or from the UX configuration resolver added below.
            prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            prop.DisplayName = "Descriptions Layout";
            // Given as an assembly-qualified type name, so the converter type can be loaded by
            // name from its own assembly. The same converter is used on every string setting that
            // also has a BasicValuesResolver.
            prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            // Limits the editable values to the two strings listed. TransactionDescriptionLayout
            // stores the enum member name, so that name has to be one of these.
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // Supplies three candidate defaults, and the resolver chooses among them. Two of the
            // three are "Left", so only one case yields "Top".
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(prop);
            #endregion
            #region CollapsibleOpenImage
            // An object-reference setting with a null constant default. ImageRestriction limits
            // the reference to image objects, and ImageResolver is given the image name to fall
            // back on.
            prop = new PropDefinition("CollapsibleOpenImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Open Image";
            // Must come before any other assignment to prop.Attributes, because ImageRestriction
            // overwrites that array.
            ImageRestriction(prop);
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(prop);
            #endregion
            #region CollapsibleCollapseImage
            prop = new PropDefinition("CollapsibleCollapseImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(prop);
            #endregion
            #region ComponentIconClass
            // Theme class names are plain strings with constant defaults and no resolver, so
            // whatever is stored is used verbatim.
            prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            prop.DisplayName = "Component Icon Class";
            propDefinition.Add(prop);
            #endregion
            #region ComponentContainerClass
            prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            prop.DisplayName = "Component Container Class";
            propDefinition.Add(prop);
            #endregion
            #region ComponentContainerCollapsedClass
            prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            prop.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(prop);
            #endregion
            #region GenerateDateFilters
            // Constant default true, so date filters are generated unless this is turned off.
            prop = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
            prop.DisplayName = "Generate Date Filters";
            propDefinition.Add(prop);
            #endregion
            #region GenerateDateTimeFilters
            prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            prop.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(prop);
            #endregion
            #region LabelDateFrom
            prop = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            // The three strings follow the Spanish, English, Portuguese order noted at the
            // date-range definition further down, and the resolver chooses among them. This
            // definition passes an empty description and no constant default, so the label comes
            // from the resolver.
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
            prop.DisplayName = "Label Date From";
            propDefinition.Add(prop);
            #endregion
            #region LabelDateTo
            prop = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            prop.DisplayName = "Label Date To";
            // Same three-language resolver pattern as LabelDateFrom. Here the DisplayName is set
            // before the resolver, which makes no difference to the result because each only
            // assigns or appends to the definition.
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(prop);
            #endregion
            #region DefaultDateFrom
            // The default is expression text kept as a string. Nothing in this class evaluates it,
            // so "ServerDate() - 30" stays literal text.
            prop = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            prop.DisplayName = "Default Date From";
            propDefinition.Add(prop);
            #endregion
            #region DefaultDateTo
            prop = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            prop.DisplayName = "Default Date To";
            propDefinition.Add(prop);
            #endregion
            #region SearchButtonLayout
            // Constant default "Right" is one of the two values the BasicValuesResolver allows, so
            // the default is always a valid pick.
            prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            prop.DisplayName = "Search Button Layout";
            prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(prop);
            #endregion
            #region StringSearch
            // The default is a condition template with the placeholders <attName> and &<varName>.
            // This class stores the template as text and does not substitute the placeholders.
            prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            prop.DisplayName = "String Search";
            propDefinition.Add(prop);
            #endregion
            #region FiltersDescriptionsLayout
            prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(prop);
            #endregion
            #region DefaultSummaryGenerator
            // References are limited to procedure objects. AllowNone is true, so this setting may
            // stay empty, and DefaultSummaryGeneratorResolver can supply a value when nothing is
            // chosen.
            prop = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            prop.DisplayName = "Default Summary Generator";
            prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            KBObjectReferenceSettingsAttribute summaryGeneratorAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            // default(ReferenceType) is the enum's zero value, which differs from the image and
            // data selector references below that explicitly use ReferenceType.Include.
            summaryGeneratorAttr.DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType);
            summaryGeneratorAttr.AllowNone = true;
            summaryGeneratorAttr.AllowMissingObject = false;
            // Replaces the Attributes array with this one attribute, so the reference restrictions
            // apply only to this definition.
            prop.Attributes = new Attribute[] { summaryGeneratorAttr };
            propDefinition.Add(prop);
            #endregion
            #region FilterSummaryEmptyStateMessage
            // String defaults of this kind are stored and returned verbatim. This class does not
            // resolve or translate them.
            prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            prop.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(prop);
            #endregion
            #region IncludeGenericFilter
            // This default feeds the IncludeGenericFilter static accessor, which therefore returns
            // true on an untouched object.
            prop = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            prop.DisplayName = "Include Generic Filter";
            propDefinition.Add(prop);
            #endregion
            #region GenericFilterInviteMessage
            prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            prop.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(prop);
            #endregion
            #region GenericFilterReportLabel
            prop = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            prop.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(prop);
            #endregion
            #region Theme
            // Unlike the other references, the default is an empty KBObjectReference instance
            // rather than null. AllowNone is false, and DefaultThemeResolver is attached to
            // provide the actual theme.
            prop = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Theme", "Theme", new Jalnora.Architecture.Common.Objects.KBObjectReference());
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
            prop.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute themeAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
            themeAttr.DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType);
            themeAttr.AllowNone = false;
            themeAttr.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { themeAttr };
            propDefinition.Add(prop);
            #endregion
            #region ResponsiveWebTheme
            // Adds a prebuilt definition from SELDAZOUtils rather than constructing one here, so
            // its name, type and resolvers are defined in that helper.
            propDefinition.Add(SELDAZOUtils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);
            #endregion
            #region SetObjectTheme
            prop = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            prop.DisplayName = "Set Object Theme";
            propDefinition.Add(prop);
            #endregion
            #region DefaultUXConfiguration
            // The same helper type that the DefaultUXConfiguration static accessor uses to read
            // and write the value, so registration and accessor cannot drift apart in name.
            propDefinition.Add(SELDAZOUtils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);
            #endregion
            #region WebUserExperience
            // No constant default. DefaultWebUserExperienceResolver provides it. GetSmoothUXValue
            // reads this setting by the name "WebUserExperience", so renaming it would change that
            // method's result.
            prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            prop.DisplayName = "Web User Experience";
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
            propDefinition.Add(prop);
            #endregion
            #region UseContextualTitleForDescriptions
            // Constant default true under the Labels category.
            prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            prop.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(prop);
            #endregion
            #region OrderedBy
            prop = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            prop.DisplayName = "OrderedBy";
            propDefinition.Add(prop);
            #endregion
            #region GridLevelHeaderTitle
            // A null constant default with a three-language resolver, so the tooltip text depends
            // on what the resolver picks.
            prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            prop.DisplayName = "GridLevelHeaderTitle";
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(prop);
            #endregion
            #region FreeStyleLevelHeaderTitle
            prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            prop.DisplayName = "FreeStyleLevelHeaderTitle";
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(prop);
            #endregion
            #region SelectActionInComboImage
            // The reference restrictions are built inline and match what ImageRestriction writes:
            // image class, Include references, self excluded, and neither none nor a missing
            // object allowed. DefaultSelectActionInComboImageResolver then supplies the default
            // image.
            prop = new PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Actions");
            prop.DisplayName = "SelectActionInComboImage";
            KBObjectReferenceSettingsAttribute selectActionAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            selectActionAttr.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Include;
            selectActionAttr.SelfExclude = true;
            selectActionAttr.AllowNone = false;
            selectActionAttr.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { selectActionAttr };
            prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(prop);
            #endregion
            #region SelectActionInComboTooltip
            prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            prop.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(prop);
            #endregion
            #region AddStartEndCaptionInComboActions
            // Has both a constant default of false and a UX configuration resolver whose
            // candidates are false, false and true, so the effective default depends on which
            // candidate the resolver selects.
            prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            prop.DisplayName = "Add Start/End Captions In Combo Actions";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(prop);
            #endregion
            #region RowSelectionScope
            // Constant default "AllSelectedRows" is one of the two values the BasicValuesResolver
            // allows.
            prop = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            prop.DisplayName = "RowSelectionScope";
            prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(prop);
            #endregion
            #region ErrorMoreThanOneRowSelected
            prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            prop.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(prop);
            #endregion
            #region ErrorNoneRowsSelected
            prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            prop.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(prop);
            #endregion
            #region DefaultActionRefreshInGridValue
            prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            prop.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(prop);
            #endregion
            #region ConfirmMessage
            // The default holds the double-quote characters themselves, so the stored text is
            // "K2BT_AreYouSure" with the quotes included. ConfirmOK on the next definition has no
            // quotes.
            prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            prop.DisplayName = "ConfirmMessage";
            propDefinition.Add(prop);
            #endregion
            #region ConfirmOK
            prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            prop.DisplayName = "ConfirmOK";
            propDefinition.Add(prop);
            #endregion
            #region ConfirmOKClass
            // A null constant default, so the class name comes entirely from the UX configuration
            // resolver's three candidates.
            prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            prop.DisplayName = "ConfirmOKClass";
            propDefinition.Add(prop);
            #endregion
            #region ConfirmCancel
            prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            prop.DisplayName = "ConfirmCancel";
            propDefinition.Add(prop);
            #endregion
            #region ConfirmCancelClass
            prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            // The resolver's three candidates are all different, so each case the resolver selects
            // yields a different button class.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            prop.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(prop);
            #endregion
            #region PopUpAutoresize
            // No DisplayName is set, so this setting is shown under whatever the definition
            // provides by default.
            prop = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(prop);
            #endregion
            #region PopUpHeight
            // Integer defaults of 430 for height and 650 for width. No range check is attached
            // here, so any int that is stored is returned as is.
            prop = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            prop.DisplayName = "PopUpHeight";
            propDefinition.Add(prop);
            #endregion
            #region PopUpWidth
            prop = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            prop.DisplayName = "PopUpWidth";
            propDefinition.Add(prop);
            #endregion
            #region HideSearchButton
            // The constant default is false, while the resolver candidates are true, true and
            // false. Two of the three cases therefore turn the search button off.
            prop = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            prop.DisplayName = "Hide Search Button";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion
            #region ExecuteComboActionOnClick
            prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            prop.DisplayName = "Execute Combo Action On Click";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion
            #region ImageActionColumnWidth
            prop = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            prop.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(prop);
            #endregion
            #region Title Font
            // A Font default built from the generic monospace family at 26 points, bold.
            // FontEditor gives a font picker, and FontConverter converts between Font values and
            // their text form.
            prop = new PropDefinition("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", 
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26.0f, System.Drawing.FontStyle.Bold));
            prop.EditorType = typeof(System.Drawing.Design.FontEditor);
            prop.ConverterType = typeof(System.Drawing.FontConverter);
            prop.DisplayName = "Title Font";
            propDefinition.Add(prop);
            #endregion
            #region NotAuthorized Font
            prop = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20.0f, System.Drawing.FontStyle.Bold));
            prop.EditorType = typeof(System.Drawing.Design.FontEditor);
            prop.ConverterType = typeof(System.Drawing.FontConverter);
            prop.DisplayName = "NotAuthorized Font";
            propDefinition.Add(prop);
            #endregion
            #region Filter Desc Font
            prop = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.0f, System.Drawing.FontStyle.Bold));
            prop.EditorType = typeof(System.Drawing.Design.FontEditor);
            prop.ConverterType = typeof(System.Drawing.FontConverter);
            prop.DisplayName = "Filter Desc Font";
            propDefinition.Add(prop);
            #endregion
            #region Filter Field Font
            // The two-argument Font constructor uses FontStyle.Regular. This field font is regular
            // at 8 points, while the filter description font above is bold at the same size.
            prop = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.0f));
            prop.EditorType = typeof(System.Drawing.Design.FontEditor);
            prop.ConverterType = typeof(System.Drawing.FontConverter);
            prop.DisplayName = "Filter Field Font";
            propDefinition.Add(prop);
            #endregion
            #region Columns Font
            prop = new PropDefinition("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.0f, System.Drawing.FontStyle.Bold));
            prop.EditorType = typeof(System.Drawing.Design.FontEditor);
            prop.ConverterType = typeof(System.Drawing.FontConverter);
            prop.DisplayName = "Columns Font";
            propDefinition.Add(prop);
            #endregion
            #region Row Field Font
            prop = new PropDefinition("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font",
                new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8.0f));
            prop.EditorType = typeof(System.Drawing.Design.FontEditor);
            prop.ConverterType = typeof(System.Drawing.FontConverter);
            prop.DisplayName = "Row Field Font";
            propDefinition.Add(prop);
            #endregion
            #region NotAuthorizedToViewReport
            prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            prop.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(prop);
            #endregion
            #region SpaceBetweenColumns
            // Integer default 2, with no range check attached here.
            prop = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 2);
            prop.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(prop);
            #endregion
            #region Set Permission Prefix In All Objects
            // Both security settings default to true under the Security category. Neither has a
            // resolver, so a stored value is the only way to change them.
            prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            prop.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(prop);
            #endregion
            #region Use Entity Security Name as Permission Prefix
            prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(prop);
            #endregion
            #region UseBaseTrn
            prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            prop.DisplayName = "UseBaseTrn";
            propDefinition.Add(prop);
            #endregion
            #region NoResultsLabel
            prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            prop.DisplayName = "NoResultsLabel";
            propDefinition.Add(prop);
            #endregion
            #region RecordCountCaption
            // The description comes from a resource string rather than a literal, so it follows
            // the resource's content.
            prop = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            prop.DisplayName = "RecordCountCaption";
            propDefinition.Add(prop);
            #endregion
            #region AvailableConditionalClasses
            // One string holding ten comma-separated class names with no spaces. It is stored and
            // returned as that single string.
            prop = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            prop.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(prop);
            #endregion
            #region ShowActionsOnlyIfAvailable
            prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            prop.DisplayName = "ShowActionsOnlyIfAvailable";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion
            #region UseGenexusPaging
            prop = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            prop.DisplayName = "UseGenexusPaging";
            propDefinition.Add(prop);
            #endregion
            #region UniversalDefaultDataSelector
            // Uses the three-argument form, so there is no description and no constant default.
            // The reference must be a data selector, and AllowNone is false.
            prop = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Filters");
            prop.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute attr3 = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            attr3.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Include;
            attr3.SelfExclude = true;
            attr3.AllowNone = false;
            attr3.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { attr3 };
            propDefinition.Add(prop);
            #endregion
            #region GenerateMessageQueueDisplayCode
            prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            prop.DisplayName = "GenerateMessageQueueDisplayCode";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion
            #region UseNewPagination
            // The display name "UsePaginationBar" differs from the registered name
            // "UseNewPagination". Code that reads the value must use the registered name.
            prop = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            prop.DisplayName = "UsePaginationBar";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion
            #region PageLastCaption
            // Registered as "PageLastCaption" but shown as "Page Previous Caption". Its default is
            // HTML entity text stored as typed. PaginationBarVisibleResolver is attached, as it is
            // on PageNextCaption.
            prop = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            prop.DisplayName = "Page Previous Caption";
            propDefinition.Add(prop);
            #endregion
            #region PageNextCaption
            prop = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            prop.DisplayName = "Page Next Caption";
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            propDefinition.Add(prop);
            #endregion
            #region HidePagingBarIfOnePage
            // Constant default true. No DisplayName is set.
            prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(prop);
            #endregion
            #region RowsPerPage
            prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            prop.DisplayName = "RowsPerPage";
            propDefinition.Add(prop);
            #endregion
            #region PersistSelectedRows
            prop = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            prop.DisplayName = "PersistSelectedRows";
            propDefinition.Add(prop);
            #endregion
            #region CheckBoxColumnClass
            prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            prop.DisplayName = "CheckBox Column Class";
            propDefinition.Add(prop);
            #endregion
            #region GridCheckAllClass
            prop = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            prop.DisplayName = "Check All Class";
            propDefinition.Add(prop);
            #endregion
            #region CheckAllAndGridContainerClass
            prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            prop.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(prop);
            #endregion
            #region GenerateGridSettings
            // Constant default true, plus a UX configuration resolver with candidates true, true
            // and false.
            prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            prop.DisplayName = "GenerateGridSettings";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsLabel
            // No constant default. GridSettingsLabelresolver supplies the title text.
            prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            prop.DisplayName = "GridSettingsLabel";
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsSaveLabel
            prop = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            prop.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsExpandSymbol
            prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            prop.DisplayName = "GridSettingsExpandSymbol";
            // Two of the three resolver candidates are empty strings, so only one case yields a
            // symbol, an HTML numeric character reference.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsContainerClass
            prop = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            prop.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsTitleClass
            prop = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            prop.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsSectionClass
            prop = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            prop.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsContentSectionClass
            prop = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            prop.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(prop);
            #endregion
            #region GridSettingsSaveButtonClass
            prop = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            prop.DisplayName = "GridSettingsSaveButtonClass";
            // The constructor default "LanviRaButton_MainAction" is given together with UX
            // variants, one of which is empty.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(prop);
            #endregion
            #region NoSkipResponsiveSizesDefault
            // The category path sits outside "General". The default is assigned through
            // DefaultValue after construction, as the four-argument constructor is used here.
            prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            prop.DisplayName = "No Skip Responsive Sizes Default";
            prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(prop);
            #endregion
            #region GenerateCollapsibleAdvancedFilters
            // This group of advanced filter settings uses the category root "Grid" rather than
            // "\General".
            prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            prop.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(prop);
            #endregion 
            #region CollapsibleAdvancedFiltersStartState
            // An enum default of OpenIfInUse. CollapsibleAdvancedFiltersStartStateVisibleResolver
            // is attached alongside it.
            prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            prop.DisplayName = "Collapsible Advanced Filters Start State";
            prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFiltersTitle
            // A null description with a constant default key string.
            prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            prop.DisplayName = "Advanced Filters Title";
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFiltersEmptyStateText
            prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            prop.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFilterGroupClass
            prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            // The default is set through the DefaultValue property instead of a constructor
            // argument. The following class settings follow the same pattern.
            prop.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFiltersEmptyStateClass
            prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFilterRowClass
            prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFilterComboClass
            prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(prop);
            #endregion
            #region AdvancedFilterComboEmptyItemText
            prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(prop);
            #endregion
            #region AddFilterActionCaption
            prop = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(prop);
            #endregion
            #region AddFilterActionImage
            // Builds the same image restriction as ImageRestriction but inline. There is no
            // default and no resolver, so this setting stays unset until a user picks an image.
            prop = new PropDefinition("AddFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Advanced Filters");
            KBObjectReferenceSettingsAttribute attr = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attr.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Include;
            attr.SelfExclude = true;
            attr.AllowNone = false;
            attr.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { attr };
            propDefinition.Add(prop);
            #endregion
            #region AddFilterActionClass
            prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(prop);
            #endregion
            #region AddFilterActionTooltip
            prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(prop);
            #endregion
            #region AddFilterActionAlternateText
            prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // The alternate text has no constant default, and AddFilterActionAlternateTextResolver
            // is attached.
            prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(prop);
            #endregion
            #region RemoveFilterActionCaption
            prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(prop);
            #endregion
            #region RemoveFilterActionImage
            // Same inline image restriction as AddFilterActionImage. It also adds
            // RemoveFilterActionImageDefaultResolver, which the add variant does not have.
            prop = new PropDefinition("RemoveFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Advanced Filters");
            KBObjectReferenceSettingsAttribute attr2 = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attr2.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Include;
            attr2.SelfExclude = true;
            attr2.AllowNone = false;
            attr2.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { attr2 };
            prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(prop);
            #endregion
            #region RemoveFilterActionClass
            prop = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Image_Action";
            propDefinition.Add(prop);
            #endregion
            #region RemoveFilterActionTooltip
            prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(prop);
            #endregion
            #region RemoveFilterActionAlternateText
            prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            // Matches the add variant, with its own resolver and no constant default.
            prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboSummaryMaxVisibleItems
            // Integer default 3, with no range check attached.
            prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
            prop.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboAllowSearchInList
            prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            prop.DisplayName = "Allow Search In List";
            propDefinition.Add(prop);
            #endregion
            #region SearchInListInviteMessage
            prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
            prop.DisplayName = "Search In List Invite Message";
            // All three language strings are empty, so whichever one the resolver picks is an
            // empty string.
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("", "", ""));
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboGenerateClearSelectionAction
            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            prop.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboGenerateClearSelectionActionCaption
            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersGenerateClearSelectionActionImage
            // Restricted to images through ImageRestriction, with a null default and no resolver.
            prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            prop.DisplayName = "Clear Selection Action Image";
            ImageRestriction(prop);
            propDefinition.Add(prop);
            #endregion
            #region MultipleFilterGenerateClearSelectionActionClass
            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFilterGenerateClearSelectionActionTooltip
            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFilterGenerateClearSelectionActionAlternateText
            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Alternate Text";
            // Names another setting by string. If
            // "MultipleFiltersGenerateClearSelectionActionImage" is renamed, this argument must
            // change with it, or the resolver refers to a name that no longer exists.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboExpandLabelCaption
            prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
            prop.DisplayName = "Expand Label Caption";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboMainTableClass
            prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
            prop.DisplayName = "Main Table Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboTableContainerClass
            prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
            prop.DisplayName = "Table Container Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboTableFilterTitleClass
            // Several container class defaults in this group are the single word "Table".
            prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "Table");
            prop.DisplayName = "Table Filter Title Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboTitleClass
            prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
            prop.DisplayName = "Combo Title Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboListContainerClass
            prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
            prop.DisplayName = "List Container Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboListFilterVariableClass
            prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
            prop.DisplayName = "List Filter Variable Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboGridClass
            prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
            prop.DisplayName = "Grid Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboTableItemsToSelectContainerClass
            prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "Table");
            prop.DisplayName = "Table Items To Select Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersComboLabelItemToSelectClass
            prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
            prop.DisplayName = "Label Item To Select Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsInviteMessage
            prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
            prop.DisplayName = "Filter Invite Message";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsColumns
            prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
            prop.DisplayName = "Tags Columns";
            propDefinition.Add(prop);
            #endregion
            #region AddMultipleFilterTagsActionCaption
            prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(prop);
            #endregion
            #region AddMultipleFilterTagsActionImage
            // Restricted to images through ImageRestriction, with a null default.
            prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection","", null);
            prop.DisplayName = "Add Tag Action Image";
            ImageRestriction(prop);
            propDefinition.Add(prop);
            #endregion
            #region AddMultipleFilterTagsActionClass
            prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Add Tag Action Class";
            propDefinition.Add(prop);
            #endregion
            #region AddMultipleFilterTagsActionTooltip
            prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(prop);
            #endregion
            #region AddMultipleFilterTagsActionAlternateText
            prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
            prop.DisplayName = "Add Tag Action AlternateText";
            // Refers to "AddMultipleFilterTagsActionImage" by name, so that name and this string
            // must stay identical.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(prop);
            #endregion
            #region RemoveMultipleFilterTagsActionCaption
            prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            prop.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(prop);
            #endregion
            #region RemoveMultipleFilterTagsActionImage
            // Image restriction plus DefaultImageResolver, which is given the image name to use.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            prop.DisplayName = "Remove Tag Action Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(prop);
            #endregion
            #region RemoveMultipleFilterTagsActionClass
            prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
            prop.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(prop);
            #endregion
            #region RemoveMultipleFilterTagsActionTooltip
            prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(prop);
            #endregion
            #region RemoveMultipleFilterTagsActionAlternateText
            prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action AlternateText";
            // Refers to "RemoveMultipleFilterTagsActionImage" by name, in the same way as the add
            // variant.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsTableContainerClass
            // The default holds two class names separated by a space.
            prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            prop.DisplayName = "Table Container Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsGridContainerClass
            prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "Table");
            prop.DisplayName = "Table Grid Container Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsGridClass
            prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
            prop.DisplayName = "Grid Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsResponsiveTableInsideGridClass
            prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
            prop.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsTableAllItemsClass
            prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "Table");
            prop.DisplayName = "Table All Items Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsTableSelectedItemsContainerClass
            prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
            prop.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsSelectedDescriptionVariableClass
            prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
            prop.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsInvisibleSelectedValueClass
            prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
            prop.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsItemsToSelectClass
            prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "Table");
            prop.DisplayName = "Items To Select Class";
            propDefinition.Add(prop);
            #endregion
            #region MultipleFiltersTagsVariableClass
            prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
            prop.DisplayName = "Tags Variable Class";
            propDefinition.Add(prop);
            #endregion
            #region UseDateRangeFiltersInGridGeneration
            prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            prop.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(prop);
            #endregion
            #region DefaultSemanticDateRanges
            // A typed collection setting. The editor is named by a string rather than a typeof, so
            // this assembly needs no compile-time reference to the editor's assembly.
            prop = new PropDefinition("DefaultSemanticDateRanges", typeof(SELDAZOCommon.Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            prop.DisplayName = "Default Semantic Date Ranges";
            prop.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            // The defaults come from three resource strings passed in the order given in the
            // trailing comment.
            prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));//Spanish, Enlgish, Portuguese
            propDefinition.Add(prop);
            #endregion
            #region DateRangeFilterMainTableClass
            prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            prop.DisplayName = "Main Table Class";
            propDefinition.Add(prop);
            #endregion
            #region DateRangeFilterManualDefinitionTableClass
            prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            prop.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(prop);
            #endregion
            #region DateRangeSeparatorClass
            prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            prop.DisplayName = "Separator Class";
            propDefinition.Add(prop);
            #endregion
            #region DateRangeSeparatorText
            prop = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            prop.DisplayName = "Separator Text";
            propDefinition.Add(prop);
            #endregion
            #region DateRangeManualDefinitionOptionText
            prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            prop.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(prop);
            #endregion
            #region DateRangeManualDefinitionDefaultDateFrom
            // Expression text stored as a string, like DefaultDateFrom. It is not evaluated here.
            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            prop.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(prop);
            #endregion
            #region DateRangeManualDefinitionDefaultDateTo
            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            prop.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(prop);
            #endregion
            #region GenerateColumnHeaderSortingInServer
            prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            prop.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(prop);
            #endregion
            #region ShowOrderByWhenOnlySimpleOrders
            prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(prop);
            #endregion
            #region ActivateSortablePropery
            // The registered name is spelled "ActivateSortablePropery", and any lookup must use
            // exactly that spelling. ActivateSortablePropertyVisibleResolver is attached.
            prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
            prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(prop);
            #endregion
            #region NumericAscendingOrderCaption
            prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(prop);
            #endregion
            #region NumericDescendingOrderCaption
            prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(prop);
            #endregion
            #region CharacterAscendingOrderCaption
            prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(prop);
            #endregion
            #region CharacterDescendingOrderCaption
            prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(prop);
            #endregion
            #region DateAscendingOrderCaption
            prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(prop);
            #endregion
            #region DateDescendingOrderCaption
            prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(prop);
            #endregion
            #region OtherTypeAscendingOrderCaption
            prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(prop);
            #endregion
            #region OtherTypeDescendingOrderCaption
            prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(prop);
            #endregion
            #region GenerateListPrograms
            // Empty category and description with no constant default.
            // GenerateListProgramsResolver alone determines the value.
            prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            prop.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(prop);
            #endregion
            #region Name and Description
            // Attaches InvisibleResolver to the Name and Description definitions. This method
            // never adds those two, so they must already exist, either from the base call at the
            // top or in propDefinition as passed in.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
            #endregion
        }
        /// <summary>
        /// Reads WebUserExperience through the generic GetPropertyValue and maps it to a token.
        /// SmoothUX gives "SMOOTH", and any other value gives "COMPATIBLE". It is an instance
        /// method, so it works on the object for any model returned by GetSELDAZOGeneralSettings.
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.SmoothUX)
            {
                return "SMOOTH";
            }
            else
            {
                return "COMPATIBLE";
            }
        }
        /// <summary>
        /// Compares the token from GetSmoothUXValue with an ordinal string ==, so the result is
        /// true exactly when that method returns "SMOOTH".
        /// </summary>
        public bool HasSmoothUX()
        {
            return (this.GetSmoothUXValue() == "SMOOTH");
        }

        /// <summary>
        /// Sets the definition's reference restrictions to images only: Include references, self
        /// excluded, and neither none nor a missing object allowed. It replaces the whole
        /// Attributes array, so attributes set earlier are lost, and assigning Attributes
        /// afterwards discards this restriction. Each call creates its own attribute object.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute attr = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attr.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Include;
            attr.SelfExclude = true;
            attr.AllowNone = false;
            attr.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { attr };
        }

        /// <summary>
        /// The cache that backs Instance and GetSELDAZOGeneralSettings. It overrides only Get, so
        /// creation and repair live entirely in that method.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Looks up the stored settings object for the model by the fixed GUID. If none is
            /// found, it returns a newly constructed object. Otherwise it makes sure the found
            /// object's Guid equals the fixed GUID and returns that object.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings generalSettings = null;
                // The key may be null. The lookup is then skipped and generalSettings stays null,
                // which leads to the new-object branch.
                EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
                if (key != null)
                {
                    // The as cast yields null when the stored object is of another type, which
                    // also leads to the new-object branch.
                    generalSettings = KBObject.Get(model, key) as SELDAZOGeneralSettings;
                }
                // Read once here and used only in the Guid repair branch below, where it decides
                // whether the repair is saved.
                bool isFrozen = model.KBVersion.IsFrozen;
                if (generalSettings == null)
                {
                    // The new object is returned without being saved here. While nothing is
                    // stored, each call that reaches this line builds another new instance.
                    return new SELDAZOGeneralSettings(model);
                }
                if (!generalSettings.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // The Guid is overwritten in memory on every path through this branch, so the
                    // returned object carries the fixed GUID even when it is not saved.
                    generalSettings.Guid = _GeneralSettingsObjectGUID;
                    KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        // ForceSave is set only in the unfrozen case, where the repaired object is
                        // saved at once. For a frozen version the change stays in memory only.
                        preferences.ForceSave = true;
                        generalSettings.Save(preferences);
                    }
                }
                return generalSettings;
            }
        }
    }
   
}
