/*
 * Defines the knowledge base object that holds one set of general generation settings per model,
 * and the property definitions that give each setting its category, default value and resolvers.
 * Static properties read and write the shared Instance. OverflowMenuPosition, GetSmoothUXValue and
 * HasSmoothUX read the object they are called on. GetSELDAZOGeneralSettings returns the shared
 * Instance when asked for the context model and otherwise goes through the nested settings cache.
 * That cache looks up the stored object by a fixed GUID, builds an unsaved new object when none is
 * found, and re-stamps and force-saves an object whose Guid does not match, unless the design
 * model's version is frozen. ExtendObjectPropertyDefinition must register each key that the typed
 * accessors read by string, or those accessors have nothing behind them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using static Jalnora.Architecture.Common.ObjectTypeFlags;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "SELDAZOGeneralSettings","SELDAZOGeneralSettings", Settings)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Cyclometric complexity decreases readibility. The alternative for performing this refactoring would introduce excessive complexity. This is a special case and this warning can be ignored.")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed identity of the stored settings object. settings.Get uses it both to find the
        /// object's key in a model and to re-stamp a loaded object whose Guid differs. It is a
        /// separate value from the Guid attribute placed on the class.
        /// </summary>
        static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// Exposes the private nested cache through its base type, so outside code can call Get or
        /// Instance without access to the settings class.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache => instance;

        /// <summary>
        /// Single cache object for the whole type, created once during static initialization and
        /// never replaced, because it is readonly.
        /// </summary>
        static readonly settings instance = new settings();

        /// <summary>
        /// Every static setting property below reads or writes through this value, so all of them
        /// act on the object the cache treats as current.
        /// </summary>
        public static SELDAZOGeneralSettings Instance { get { return instance.Instance; } }

        /// <summary>
        /// Picks the settings object for a model. For the context model it returns the cached
        /// shared Instance, so no key lookup or save happens on that path. For any other model the
        /// call goes to settings.Get, which may return a freshly built object that was not saved.
        /// </summary>
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model)
            {
                return (SELDAZOGeneralSettings)Instance;
            }
            // The result can be a new object that was never persisted, or an existing one whose
            // Guid was just corrected and saved. Callers that change it are responsible for saving
            // it.
            return instance.Get(model);
        }

        #region Properties

        /// <summary>
        /// Getter and setter both act on the shared Instance. Values for other models must be read
        /// from the object returned by GetSELDAZOGeneralSettings.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            // Typed conversion and storage are handled by the DefaultUxConfigurationProperty
            // helper. The definition for this value is added from that same helper in
            // ExtendObjectPropertyDefinition, so the key is defined in one place.
            get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }
        /// <summary>
        /// Reads the key "TransactionDescriptionsLayout", with the plural "Descriptions", not the
        /// property's own name. Renaming either side breaks the link.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            // The stored value is text, so Property<T>.ConvertTo turns it into a
            // DescriptionLayoutValue. When nothing is stored, the value comes from the resolvers
            // registered on the definition, which limit it to "Left" or "Top".
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            // Stores the enum's name as a string, because the definition is registered with
            // typeof(string) and not with the enum type.
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }
        /// <summary>
        /// Same pattern as the transaction layout, but it reads "FiltersDescriptionsLayout". That
        /// definition also uses the Left/Top values resolver and UX configuration defaults.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            // Converts the stored string to DescriptionLayoutValue. The key must match the
            // definition added under the Filters category.
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            // Writes the enum name as text, to match the string type of the registered definition.
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }
        /// <summary>
        /// Backed by a bool definition with default true. That default serves as the starting value
        /// for the "Include Generic Filter" property in filter nodes, as the definition's
        /// description says.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            // Unlike the layout setters, this passes the bool itself, since the definition's type
            // is bool.
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }
        /// <summary>
        /// The definition for this key is registered with a null default and a
        /// GridActionsVisibilityResolver. When nothing is stored, the value returned here depends
        /// on that resolver.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            // Stores the enum value directly, matching the definition's type of
            // GridActionsVisibility.
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }
        /// <summary>
        /// Instance property, unlike its neighbours. It reads and writes the object it is called
        /// on, so an object from GetSELDAZOGeneralSettings for another model gives that model's
        /// value.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            // OverflowMenuPositionProperty provides both the conversion and the definition that
            // ExtendObjectPropertyDefinition adds near its end.
            get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
            set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
        }
        /// <summary>
        /// Backed by a bool definition with default false and no category.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            // Passes the bool directly, in line with the definition's bool type.
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }
        /// <summary>
        /// Value handling and definition both come from GeneratePanelTitlesProperty. This class
        /// only sets the definition's description text from Messages.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
        }

        /// <summary>
        /// Image reference for the open state of a collapsible component. Its definition limits it
        /// to image objects through ImageRestriction and adds ImageResolver("LanviRaComponentOpen")
        /// for when nothing is stored.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get
            {
                // The cast selects PropertiesObject's generic GetPropertyValue<T>, which returns
                // the value already typed as KBObjectReference.
                return ((PropertiesObject)Instance).GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
            }
            set
            {
                // Stores the reference object as given. The attribute set by ImageRestriction
                // governs which objects the editor accepts.
                Instance.SetPropertyValue("CollapsibleOpenImage", value);
            }
        }

        /// <summary>
        /// Read-only. On each call it resolves the reference and loads the referenced object, so it
        /// depends on CollapsibleOpenImage pointing at an object that exists in the Instance's
        /// model.
        /// </summary>
        public static string CollapsibleOpenImageName
        {
            get
            {
                // Loads the object by the reference's EntityKey in Instance.Model and takes only
                // its Name. Nothing is cached between calls.
                return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name;
            }
        }

        /// <summary>
        /// CSS-style class name for a collapsed component container. Getter and setter both work on
        /// the shared Instance, and the key matches the definition under General\Appearance.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            get
            {
                // Registered default is "LanviRaTable_CollapsedComponentContainer".
                return ((PropertiesObject)Instance).GetPropertyValue<string>("ComponentContainerCollapsedClass");
            }
            set
            {
                // Stores the text exactly as given. Clearing it to null or empty is not checked
                // here.
                Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
            }
        }

        /// <summary>
        /// Class name for the component container. It is read and written by string key on the
        /// shared Instance.
        /// </summary>
        public static string ComponentContainerClass
        {
            get
            {
                // Registered default is "LanviRaTable_ComponentContainer".
                return ((PropertiesObject)Instance).GetPropertyValue<string>("ComponentContainerClass");
            }
            set
            {
                // Writes the class name to the Instance under "ComponentContainerClass", the same
                // key the getter and the registered definition use.
                Instance.SetPropertyValue("ComponentContainerClass", value);
            }
        }

        /// <summary>
        /// Class applied to component icons, backed by a string definition whose default is given
        /// both in the getter's comment and in the definition.
        /// </summary>
        public static string ComponentIconClass
        {
            get
            {
                // Registered default is "LanviRaImage_ComponentIcon".
                return ((PropertiesObject)Instance).GetPropertyValue<string>("ComponentIconClass");
            }
            set
            {
                // Stores the text directly. No validation of the class name is performed.
                Instance.SetPropertyValue("ComponentIconClass", value);
            }
        }

        /// <summary>
        /// Image reference for the collapse state, the counterpart of CollapsibleOpenImage. It uses
        /// the same image-only restriction from ImageRestriction.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get
            {
                // Value comes from ImageResolver with the name "LanviRaComponentCollapse"
                // when nothing is stored.
                return ((PropertiesObject)Instance).GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
            }
            set
            {
                // Replaces the stored reference. When the stored value is absent, the registered
                // ImageResolver supplies the fallback again on the next read.
                Instance.SetPropertyValue("CollapsibleCollapseImage", value);
            }
        }

        /// <summary>
        /// Read-only companion of CollapsibleCollapseImage. Each read loads the referenced object
        /// to get its name.
        /// </summary>
        public static string CollapsibleCollapseImageName
        {
            get
            {
                // Resolves the reference in the shared Instance's model. A reference to an object
                // that is not in that model gives no name to return.
                return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
            }
        }

        #endregion

        /// <summary>
        /// Builds a Version from this assembly's informational version attribute. Index [0] expects
        /// the attribute to be present, and Version's parser accepts only dotted numbers. For
        /// example, "2.5.1" parses, while a value with a suffix such as "2.5.1-beta" makes the
        /// constructor throw.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            return new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        /// <summary>
        /// Registers every general setting on the object's property definitions. Each block builds
        /// a definition with a key, type, category path, description and default, then adds display
        /// names, converters, resolvers or reference attributes before the definition is added.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Execution plan generation causes this")]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            // Runs first because the final statements look up "Name" and "Description", which are
            // not added in this method and must already exist when they are fetched.
            base.ExtendObjectPropertyDefinition(props);

            // One variable is reused for every definition. Each block assigns a new definition
            // before changing it, so settings never carry over between keys.
            PropDefinition prop;

            // Uses the shared definition from GeneratePanelTitlesProperty, so the key and type
            // stay in step with the GeneratePanelTitles accessor. Only the localized description
            // is supplied here.
            prop = GeneratePanelTitlesProperty.PropertyDefinition;
            prop.Description = Messages.GeneratePanelTitlesPropertyDescription;
            props.Add(prop);

            // A null category and a default of false. The string key must equal the one read by
            // the GenerateRecordCountTextblock accessor.
            prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            prop.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            props.Add(prop);

            // The (object)null cast makes the call use the overload with a default-value argument.
            // The default is null, so the value comes from GridActionsVisibilityResolver.
            prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", (object)null);
            prop.Resolvers.Add(new GridActionsVisibilityResolver());
            prop.Description = Messages.GridActionsVisibilityPropertyDescription;
            props.Add(prop);

            // Keys under "General\Transaction" form the transaction group. This one has no display
            // name, so the editor shows whatever the definition produces from its other arguments.
            prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(prop);

            // The display name differs from the key's wording. Code must use the key
            // "GenerateAutoLinksInTransaction", not the shown text.
            prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            prop.DisplayName = "Generate Autolinks In Transactions";
            props.Add(prop);

            // No default argument is given. StandardValuesConverter together with
            // BasicValuesResolver offers only "Left" and "Top". UXConfigurationDefaultResolver
            // then gives one of three candidates, "Top", "Left" or "Left", depending on UX
            // configuration.
            prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            prop.DisplayName = "Descriptions Layout";
            // The converter is recorded as an assembly-qualified type name string rather than a
            // Type, so it can be loaded by name.
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(prop);

            // Empty description and null default. ImageRestriction runs before the resolver is
            // added and sets the Attributes array, which limits choices to image objects.
            prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            props.Add(prop);

            // Same setup as the open image, with the collapse image name passed to ImageResolver.
            // The CollapsibleCollapseImage accessor reads this key.
            prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            props.Add(prop);

            // Class-name defaults live here. The accessors above only read and write them, so
            // changing a default means changing this argument.
            prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            prop.DisplayName = "Component Icon Class";
            props.Add(prop);

            // The default class for the container. ComponentContainerClass returns it while no
            // value is stored.
            prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            prop.DisplayName = "Component Container Class";
            props.Add(prop);

            // Collapsed counterpart of the container class. The collapsed state gets its own key
            // so it can be styled separately.
            prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            prop.DisplayName = "Component Container Collapsed Class";
            props.Add(prop);

            // Bool defaults of true switch date filter generation on unless a user turns it off.
            prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            prop.DisplayName = "Generate Date Filters";
            props.Add(prop);

            // Category paths are given with and without a leading backslash within this method.
            // The editor groups by whatever text is passed.
            prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            prop.DisplayName = "Generate DateTime Filters";
            props.Add(prop);

            // No default value. LanguageStringResolver takes three strings, in the same Spanish,
            // English, Portuguese order used by the DefaultSemanticDateRanges resolver further
            // down.
            prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            prop.DisplayName = "Label Date From";
            props.Add(prop);

            // Pairs with LabelDateFrom, using its own three language strings.
            prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            prop.DisplayName = "Label Date To";
            prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(prop);

            // The default is expression text, not a date. The setting stores the text
            // "ServerDate() - 30" as written.
            prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            prop.DisplayName = "Default Date From";
            props.Add(prop);

            // Counterpart expression text for the end date. It has no offset, unlike the start
            // default.
            prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            prop.DisplayName = "Default Date To";
            props.Add(prop);

            // Choices are limited to "Right" and "Bottom" through the standard-values converter
            // and resolver. The default is "Right".
            prop = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            prop.DisplayName = "Search Button Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            props.Add(prop);

            // Default filter condition text with <attName> and &<varName> markers.
            // GenericFilterStringSearchTemplate near the end of this method holds a separate
            // template that adds "%" around the variable.
            prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            prop.DisplayName = "String Search";
            props.Add(prop);

            // Backs the FilterDescriptionLayout accessor. The layout choices and UX defaults are
            // the same as for the transaction descriptions, but kept under a separate key.
            prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(prop);

            // Reference limited to Procedure objects. AllowNone is true, so an empty choice is
            // valid. DeclareReferences is default(ReferenceType), the enum's zero value, unlike
            // the RequiredStrong used for image references.
            prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            prop.DisplayName = "Default Summary Generator";
            prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            prop.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure }) { DeclareReferences = default(ReferenceType), AllowNone = true, AllowMissingObject = false } };
            props.Add(prop);

            // Enum setting with default Tags and no display name.
            prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(prop);

            // Default is a message key stored as plain text. The empty-state text is looked up
            // from that key wherever it is used.
            prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            prop.DisplayName = "Filter Summary Empty State Message";
            props.Add(prop);

            // Backs the static IncludeGenericFilter property. Its default of true is what that
            // property returns while no value is stored.
            prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            prop.DisplayName = "Include Generic Filter";
            props.Add(prop);

            // Text default for the invite message of generic filters. Filter nodes take this value
            // as their starting value.
            prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            prop.DisplayName = "Generic Filter Invite Message";
            props.Add(prop);

            // Label text used for the generic filter in report and export objects.
            prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            prop.DisplayName = "Generic Filter Report Label";
            props.Add(prop);

            // Default is an empty KBObjectReference instead of null, and DefaultThemeResolver
            // supplies a theme. AllowNone is false, and the choices are limited to the style
            // object types listed in StyleObject.Types.
            prop = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            prop.Resolvers.Add(new DefaultThemeResolver());
            prop.DisplayName = "WebTheme";
            prop.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(StyleObject.Types) { DeclareReferences = default(ReferenceType), AllowNone = false, AllowMissingObject = false } };
            props.Add(prop);

            // The responsive theme definition comes from its helper class, so its key, type and
            // behaviour are defined there.
            props.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            // Bool default true, kept next to the theme settings in "\General\Theme".
            prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            prop.DisplayName = "Set Object Theme";
            props.Add(prop);

            // Backs the static DefaultUXConfiguration property. Several
            // UXConfigurationDefaultResolver instances in this method choose their candidate
            // according to UX configuration.
            props.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default argument is given, so DefaultWebUserExperienceResolver supplies the
            // value. GetSmoothUXValue reads this key to pick between "SMOOTH" and "COMPATIBLE".
            prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            prop.DisplayName = "Web User Experience";
            prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
            props.Add(prop);

            // Gets the same InvisibleResolver that this method attaches to Name and Description at
            // its end. The default is true.
            prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            prop.Resolvers.Add(new InvisibleResolver());
            prop.DisplayName = "Use contextual title for descriptions";
            props.Add(prop);

            // Label text for order captions, stored as a message key.
            prop = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            prop.DisplayName = "OrderedBy";
            props.Add(prop);

            // Null default. The resolver gives a language-specific tooltip text for the grid level
            // header.
            prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            prop.DisplayName = "GridLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(prop);

            // Same three language strings as GridLevelHeaderTitle, kept under a separate key for
            // free-style grids.
            prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            prop.DisplayName = "FreeStyleLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(prop);

            // Image reference with an inline attribute identical to what ImageRestriction builds:
            // required strong references, self excluded, no empty choice and no missing object.
            // DefaultSelectActionInComboImageResolver supplies the default.
            prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            prop.DisplayName = "SelectActionInComboImage";
            prop.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = ReferenceType.RequiredStrong, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            props.Add(prop);

            // Tooltip default stored as a message key under the Actions tooltip category.
            prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            prop.DisplayName = "SelectActionInComboTooltip";
            props.Add(prop);

            // The constructor default is false, and the UX resolver candidates are false, false,
            // true. So only the third UX case turns start and end captions on.
            prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            prop.DisplayName = "Add Start/End Captions In Combo Actions";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            props.Add(prop);

            // Choices are limited to "OnlyVisibleRows" and "AllSelectedRows". The default,
            // "AllSelectedRows", is one of them.
            prop = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            prop.DisplayName = "RowSelectionScope";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            props.Add(prop);

            // Error text default used when more than one row is selected, kept as a message key.
            prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            prop.DisplayName = "ErrorMoreThanOneRowSelected";
            props.Add(prop);

            // Error text default used when no row is selected.
            prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            prop.DisplayName = "ErrorNoneRowsSelected";
            props.Add(prop);

            // Bool default true for refreshing the grid after an action.
            prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            prop.DisplayName = "Default Action Refresh Grid Value";
            props.Add(prop);

            // The default text includes surrounding double quotes, unlike the ConfirmOK and
            // ConfirmCancel defaults, which are bare message keys.
            prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            prop.DisplayName = "ConfirmMessage";
            props.Add(prop);

            // Caption default for the confirm button.
            prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            prop.DisplayName = "ConfirmOK";
            props.Add(prop);

            // Null default. The class name comes from the UX resolver, whose first two candidates
            // are the same class and whose third candidate differs.
            prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            prop.DisplayName = "ConfirmOKClass";
            props.Add(prop);

            // Caption default for the cancel button.
            prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            prop.DisplayName = "ConfirmCancel";
            props.Add(prop);

            // Null default, with three UX candidates for the cancel button class.
            prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            prop.DisplayName = "ConfirmCancelClass";
            props.Add(prop);

            // Bool default true. There is no display name, so the editor uses the definition's own
            // text.
            prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            props.Add(prop);

            // Integer default of 430 for popup height, used together with PopUpWidth.
            prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            prop.DisplayName = "PopUpHeight";
            props.Add(prop);

            // Integer default of 650 for popup width.
            prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            prop.DisplayName = "PopUpWidth";
            props.Add(prop);

            // The constructor default is false, but the UX resolver candidates are true, true,
            // false. The search button is therefore hidden by default in the first two UX cases.
            prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            prop.DisplayName = "Hide Search Button";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // The UX resolver repeats the pattern true, true, false, so the third case does not
            // execute the combo action on click.
            prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            prop.DisplayName = "Execute Combo Action On Click";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // Integer default of 20 for the width of image action columns.
            prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            prop.DisplayName = "ImageActionColumnWidth";
            props.Add(prop);

            // Each font definition creates a new System.Drawing.Font in the generic monospace
            // family each time this method runs. FontEditor and FontConverter are passed so the
            // editor can pick and serialize fonts. The title uses 26 points in bold.
            prop = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Title Font";
            props.Add(prop);

            // Bold monospace at 20 points for the not-authorized text in reports.
            prop = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "NotAuthorized Font";
            props.Add(prop);

            // Report filter description font, bold at 8 points. FontFilterField next uses the same
            // size without bold.
            prop = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Desc Font";
            props.Add(prop);

            // Regular 8-point monospace. The absence of a style argument means no bold.
            prop = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Field Font";
            props.Add(prop);

            // Column headers use bold 8-point monospace, and row fields after it use regular
            // 8-point monospace.
            prop = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Columns Font";
            props.Add(prop);

            // Regular 8-point monospace for report row fields.
            prop = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Row Field Font";
            props.Add(prop);

            // Report label text default, stored as a message key under "\General\Report\Label".
            prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            prop.DisplayName = "NotAuthorizedToViewReport";
            props.Add(prop);

            // Integer default of 8 for the space between report columns.
            prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            prop.DisplayName = "SpaceBetweenColumns";
            props.Add(prop);

            // Security settings default to true, so the permission prefix applies to all generated
            // objects unless turned off.
            prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            prop.DisplayName = "SetPermissionPrefixInAllObjects";
            props.Add(prop);

            // Bool default true for using the entity security name as the permission prefix.
            prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            props.Add(prop);

            // This helper exposes its definition as Instance.Definition. The other helpers use a
            // static PropertyDefinition member.
            props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            // Bool default true for using the base transaction when generating grid objects.
            prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            prop.DisplayName = "UseBaseTrn";
            props.Add(prop);

            // Message key text shown when a grid has no results.
            prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            prop.DisplayName = "NoResultsLabel";
            props.Add(prop);

            // The description comes from the Messages resources, and the default is a message key
            // for the record count caption.
            prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            prop.DisplayName = "RecordCountCaption";
            props.Add(prop);

            // Default is one comma-separated string holding ten class names, not a list type.
            // Anything reading it has to split on commas.
            prop = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            prop.DisplayName = "AvailableConditionalClasses";
            props.Add(prop);

            // The constructor default is true, and the UX candidates are true, true, false, as
            // with HideSearchButton.
            prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            prop.DisplayName = "ShowActionsOnlyIfAvailable";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // Bool default false for using the platform's own paging in grids with automatic
            // refresh.
            prop = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            prop.DisplayName = "UseGenexusPaging";
            props.Add(prop);

            // Reference limited to DataSelector objects, required strong, with no empty choice
            // allowed. No default or resolver is registered.
            prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            prop.DisplayName = "UniversalDefaultDataSelector";
            prop.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector }) { DeclareReferences = ReferenceType.RequiredStrong, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            props.Add(prop);

            // Enum default ResetFilters, describing what the clean-filters action does.
            prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            prop.DisplayName = "CleanFiltersActionBehavior";
            props.Add(prop);

            // Default false, so the clean-filters action is not generated unless enabled.
            prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            prop.DisplayName = "IncludeCleanFiltersAction";
            props.Add(prop);

            // UX resolver pattern true, true, false for generating the message queue display code.
            prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            prop.DisplayName = "GenerateMessageQueueDisplayCode";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // Key "UseNewPagination" is shown as "UsePaginationBar". PaginationBarVisibleResolver
            // on the page captions below is tied to this setting.
            prop = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            prop.DisplayName = "UsePaginationBar";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            prop = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            // Shown only when the pagination bar is enabled by UseNewPagination. The display name
            // says "Previous" while the key is "PageLastCaption", and "&laquo;" renders as «.
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            prop.DisplayName = "Page Previous Caption";
            props.Add(prop);

            // Uses the same visibility resolver as PageLastCaption. "&raquo;" renders as », the
            // mirror of the previous-page caption.
            prop = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            prop.DisplayName = "Page Next Caption";
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            props.Add(prop);

            // Bool default true for hiding the paging bar when all rows fit on one page. It has no
            // display name.
            prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            props.Add(prop);

            // Caption default for the rows-per-page variable, stored as a message key.
            prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            prop.DisplayName = "RowsPerPage";
            props.Add(prop);

            // Default is Runtime. As the description explains, a grid with Generate Grid Settings
            // set to False uses Never instead.
            prop = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            prop.DisplayName = "Freeze Column Titles";
            props.Add(prop);

            // Enum default Unset for horizontal scroll in grids.
            prop = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            prop.DisplayName = "Horizontal Scroll";
            props.Add(prop);

            // This overload takes two strings before the default value, so true is still the
            // default here.
            prop = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            prop.DisplayName = "PersistSelectedRows";
            props.Add(prop);

            // Class defaults for the checkbox column, the check-all control and their container
            // follow in three separate keys.
            prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            prop.DisplayName = "CheckBox Column Class";
            props.Add(prop);

            prop = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            prop.DisplayName = "Check All Class";
            props.Add(prop);

            prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            prop.DisplayName = "Check All And Grid Container Class";
            props.Add(prop);

            // Constructor default true, with the UX candidates true, true, false.
            prop = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            prop.DisplayName = "GenerateGridSettings";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // No default argument is given. GridSettingsLabelresolver supplies the title.
            prop = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            prop.DisplayName = "GridSettingsLabel";
            prop.Resolvers.Add(new GridSettingsLabelresolver());
            props.Add(prop);

            prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            prop.DisplayName = "GridSettingsExpandSymbol";
            // Only the middle UX candidate gets an expand symbol, "&#x25BC;", a downward triangle.
            // The other two get an empty string.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            props.Add(prop);

            // The default is set through DefaultValue after construction rather than as a
            // constructor argument. The category "\Responsive Web Design" sits outside the General
            // tree.
            prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            prop.DisplayName = "No Skip Responsive Sizes Default";
            prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            props.Add(prop);

            // Advanced filter settings use the "Grid\Advanced Filters" category. Collapsible
            // generation is off by default.
            prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            prop.DisplayName = "Generate Collapsible Advanced Filters";
            props.Add(prop);

            // Enum default OpenIfInUse. CollapsibleAdvancedFiltersStartStateVisibleResolver is
            // added to this definition.
            prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            prop.DisplayName = "Collapsible Advanced Filters Start State";
            prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(prop);

            // A null description is passed, and the default is a message key for the advanced
            // filters title.
            prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            prop.DisplayName = "Advanced Filters Title";
            props.Add(prop);

            // Message key default for the text shown when no advanced filters are present.
            prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            prop.DisplayName = "Advanced Filters Empty State Text";
            props.Add(prop);

            // Class defaults in this group are assigned through DefaultValue after an empty
            // description, which has the same effect as passing them to the constructor.
            prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Group_AdvancedFilters";
            props.Add(prop);

            // Class for the empty-state text block of advanced filters.
            prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            props.Add(prop);

            // Class applied to each advanced filter row.
            prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_AdvancedFilterRow";
            props.Add(prop);

            // Class for the option combo in advanced filters.
            prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_FilterOptionCombo";
            props.Add(prop);

            // Text default for the combo's empty item. No display name is set.
            prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(prop);

            // Caption and tooltip defaults for adding a filter use the same message key.
            prop = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(prop);

            // Image-only reference with the inline attribute and no resolver, so it has no default
            // image. RemoveFilterActionImage below does add a default resolver.
            prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            prop.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = ReferenceType.RequiredStrong, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            props.Add(prop);

            // Class default for the add-filter action button.
            prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRaButton_FlatAction";
            props.Add(prop);

            prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(prop);

            // Empty description with no default. AddFilterActionAlternateTextResolver is attached
            // to this definition.
            prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            props.Add(prop);

            // Caption default for removing a filter. The tooltip below reuses the same message
            // key.
            prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(prop);

            // Same inline image restriction as AddFilterActionImage, plus
            // RemoveFilterActionImageDefaultResolver to supply an image.
            prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            prop.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = ReferenceType.RequiredStrong, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
            prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            props.Add(prop);

            // Class default for the remove-filter action.
            prop = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Image_Action";
            props.Add(prop);

            prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(prop);

            // No default. RemoveFilterActionAlternateTextResolver is attached, mirroring the add
            // action's alternate text.
            prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            props.Add(prop);

            // Integer default 3 for the number of items shown in the multiple-combo summary.
            prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
            prop.DisplayName = "Summary Max Visible Items";
            props.Add(prop);

            // Bool default true for searching within the combo list.
            prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            prop.DisplayName = "Allow Search In List";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
            prop.DisplayName = "Search In List Invite Message";
            prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
            props.Add(prop);

            // Bool default true for generating the clear-selection action.
            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            prop.DisplayName = "Generate Clear Selection Action";
            props.Add(prop);

            // Caption default for clearing a multiple-filter selection. The tooltip and alternate
            // text below use the same message key.
            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Caption";
            props.Add(prop);

            // Null default and no resolver, so no image is chosen until a user picks one.
            // ImageRestriction limits the choice to image objects.
            prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            prop.DisplayName = "Clear Selection Action Image";
            ImageRestriction(prop);
            props.Add(prop);

            // Class default for the clear-selection action.
            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Clear Selection Action Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Tooltip";
            props.Add(prop);

            // The string passed to ObjectReferenceNotNullVisibleResolver must equal the image key
            // "MultipleFiltersGenerateClearSelectionActionImage" exactly. Renaming the image key
            // requires changing it here too.
            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Alternate Text";
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(prop);

            // "&#x25BC" has no terminating semicolon, unlike the grid settings symbol.
            prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
            // Display name for the expand label caption of the multiple combo.
            prop.DisplayName = "Expand Label Caption";
            props.Add(prop);

            // The multiple-combo class defaults follow, one key per element of the combo layout.
            prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
            prop.DisplayName = "Main Table Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
            prop.DisplayName = "Table Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
            prop.DisplayName = "Table Filter Title Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
            prop.DisplayName = "Combo Title Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
            prop.DisplayName = "List Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
            prop.DisplayName = "List Filter Variable Class";
            props.Add(prop);

            // Grid class default for the multiple combo's free-style grid.
            prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
            prop.DisplayName = "Grid Class";
            props.Add(prop);

            // Null default, so no class is applied unless one is set.
            prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            prop.DisplayName = "Table Items To Select Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
            prop.DisplayName = "Label Item To Select Class";
            props.Add(prop);

            // Settings for tag-collection multiple filters use their own category below
            // MultipleFilters.
            prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
            prop.DisplayName = "Filter Invite Message";
            props.Add(prop);

            // Integer default 2 for the number of tag columns.
            prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
            prop.DisplayName = "Tags Columns";
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Caption";
            props.Add(prop);

            // Null default with the image restriction. The alternate text definition below checks
            // this key through ObjectReferenceNotNullVisibleResolver.
            prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            prop.DisplayName = "Add Tag Action Image";
            ImageRestriction(prop);
            props.Add(prop);

            // Class default for the add-tag action.
            prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Add Tag Action Class";
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Tooltip";
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
            prop.DisplayName = "Add Tag Action AlternateText";
            // The resolver argument names the image key above. Both strings must stay identical.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(prop);

            // Default is an empty caption for the remove-tag action.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            prop.DisplayName = "Remove Tag Action Caption";
            props.Add(prop);

            // Uses DefaultImageResolver with "SELDAZOActionTagRemove" to supply the image when
            // none is chosen.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            prop.DisplayName = "Remove Tag Action Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            props.Add(prop);

            // Class default for the remove-tag action.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
            prop.DisplayName = "Remove Tag Action Class";
            props.Add(prop);

            // Tooltip and alternate text defaults share one message key.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action Tooltip";
            props.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action AlternateText";
            // Refers to "RemoveMultipleFilterTagsActionImage", the key of the image definition
            // above, which uses DefaultImageResolver.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(prop);

            // Default holds two class names separated by a space.
            prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            prop.DisplayName = "Table Container Class";
            props.Add(prop);

            // Null default, so no grid container class is applied unless one is set.
            prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            prop.DisplayName = "Table Grid Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
            prop.DisplayName = "Grid Class";
            props.Add(prop);

            // Class default for the responsive table inside the tags grid.
            prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
            prop.DisplayName = "Responsive Table Inside Grid Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            prop.DisplayName = "Table All Items Class";
            props.Add(prop);

            // Class defaults for the selected-items container, the description variable and the
            // hidden value variable follow.
            prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
            prop.DisplayName = "Table Selected Items Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
            prop.DisplayName = "Selected Description Variable Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
            prop.DisplayName = "Invisible Selected Value Class";
            props.Add(prop);

            // Class for the container of items still available for selection.
            prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
            prop.DisplayName = "Items To Select Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
            prop.DisplayName = "Tags Variable Class";
            props.Add(prop);

            // Bool default true for using date range filters when generating grids.
            prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            prop.DisplayName = "Use Date Range Filters In Grid Generation";
            props.Add(prop);

            // Collection-typed setting edited through a designer editor named by string. Its
            // default comes from LanguageStringResolver, fed with three resource strings in
            // Spanish, English, Portuguese order.
            prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            prop.DisplayName = "Default Semantic Date Ranges";
            prop.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            props.Add(prop);

            // Class defaults for the date range filter's main table and manual definition table.
            // The second one defaults to empty text.
            prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            prop.DisplayName = "Main Table Class";
            props.Add(prop);

            prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            prop.DisplayName = "Manual Definition Table Class";
            props.Add(prop);

            // Separator class "SideLabel" and separator text "-" are placed between the two dates
            // of a range.
            prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            prop.DisplayName = "Separator Class";
            props.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            prop.DisplayName = "Separator Text";
            props.Add(prop);

            // Message key text for the option that lets the user define a range manually.
            prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            prop.DisplayName = "Manual Definition Option Text";
            props.Add(prop);

            // Expression text defaults written in lower case, "serverdate() - 30" and
            // "servernow()", kept as strings like the earlier date defaults.
            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            prop.DisplayName = "Manual Definition Default Date From";
            props.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            prop.DisplayName = "Manual Definition Default Date To";
            props.Add(prop);

            // Enum default OneField. The description states that date-time and list filters ignore
            // it.
            prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            prop.DisplayName = "Manual Input Type";
            prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            props.Add(prop);

            // Bool default true for sorting column headers on the server.
            prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            prop.DisplayName = "GenerateColumnHeaderSortingInServer";
            props.Add(prop);

            // Bool default false, so the Order by combo is hidden when a grid has only simple
            // orders.
            prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            props.Add(prop);

            // Bool default false, with ActivateSortablePropertyVisibleResolver attached. The
            // display name describes client-side sorting.
            prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
            prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            props.Add(prop);

            // Texts for checked and unchecked checkbox values in filter summaries and reports,
            // stored as message keys. Code must use the key strings exactly as written.
            prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(prop);

            prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(prop);

            // Each order caption pair has a key per attribute kind. The descriptions say
            // <AttDescription> is replaced with the attribute's description.
            prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            props.Add(prop);

            prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(prop);

            prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            props.Add(prop);

            // Defaults for attributes of other types reuse message keys from the numeric and
            // character pairs.
            prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(prop);

            // Empty category and description with no default. GenerateListProgramsResolver
            // provides the value.
            prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            prop.Resolvers.Add(new GenerateListProgramsResolver());
            props.Add(prop);

            // The escaped quotes produce the text <attName> like "%" + &<varName> + "%", which
            // places the wildcard on both sides of the variable.
            prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            props.Add(prop);

            // Backs the instance property OverflowMenuPosition. It is added after all string-built
            // definitions.
            props.Add(OverflowMenuPositionProperty.Instance.Definition);

            // Both definitions come from the base call at the top of this method. An
            // InvisibleResolver is appended to each, not put in place of its existing resolvers.
            props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        #region generic methods
        /// <summary>
        /// Maps the WebUserExperience value of this object to one of two strings. SmoothUX gives
        /// "SMOOTH", and any other value, including one supplied by
        /// DefaultWebUserExperienceResolver, gives "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum.SmoothUX)
            {
                return "SMOOTH";
            }
            return "COMPATIBLE";
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns "SMOOTH", so it follows the same single-value
        /// test.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Limits a reference definition to image objects: required strong references, the object
        /// itself excluded, no empty choice and no missing target. Several definitions in
        /// ExtendObjectPropertyDefinition call it before adding their resolvers.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute image = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image })
            {
                DeclareReferences = ReferenceType.RequiredStrong,
                SelfExclude = true,
                AllowNone = false,
                AllowMissingObject = false
            };
            // Assigns a new one-element array, so any attributes set earlier on the same
            // definition are replaced, not merged.
            definition.Attributes = new Attribute[] { image };
        }
        #endregion
        #region General Settings internal services
        /// <summary>
        /// Cache behind InstanceCache and Instance. Only Get is overridden here, and it locates,
        /// creates or repairs the stored settings object for a model.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Trace: no key, or a loaded object of another type, returns a new unsaved object. A
            /// matching Guid returns the loaded object as is. A mismatched Guid is overwritten,
            /// then the object is saved with ForceSave, except when the design model's KB version
            /// is frozen.
            /// </summary>
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings instance = null;
                // Looks up the key registered for the fixed GUID in this model. A null result
                // means no such object exists there.
                EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);

                if (key != null)
                {
                    // The "as" cast yields null when the stored object is not a
                    // SELDAZOGeneralSettings, which sends control into the creation branch below.
                    instance = KBObject.Get(model, key) as SELDAZOGeneralSettings;
                }

                if (instance == null)
                {
                    // The new object is returned without saving. Persisting it is left to the
                    // caller.
                    instance = new SELDAZOGeneralSettings(model);
                    return instance;
                }

                // Compares the loaded object's Guid with the fixed one. Equality means no repair
                // is needed.
                Guid guid = instance.Guid;
                if (guid.Equals(_GeneralSettingsObjectGUID))
                {
                    return instance;
                }

                // Set before the frozen check, so even when saving is skipped the returned object
                // carries the fixed Guid in memory.
                instance.Guid = _GeneralSettingsObjectGUID;
                // The null check guards the IsFrozen access. A frozen version returns the object
                // with its changed Guid unsaved.
                if (model.KB.DesignModel.KBVersion != null && model.KB.DesignModel.KBVersion.IsFrozen)
                {
                    return instance;
                }
                // ForceSave is set so the save goes through for a change that only touches the
                // Guid.
                KBObjectSavePreferences saveOptions = new KBObjectSavePreferences();
                saveOptions.ForceSave = true;
                instance.Save(saveOptions);
                return instance;
            }
        }
        #endregion
    }
}
