/*
 * Defines the single general-settings object that a knowledge-base model keeps, and the list of
 * properties that object offers. ExtendObjectPropertyDefinition registers each property after the
 * base definitions: its name, value type, editor category, default, resolvers and reference
 * restrictions. The static accessors then read and write those same names on the instance that the
 * shared cache returns. The nested settings class finds a model's object through a fixed GUID. It
 * builds a fresh object when none is found, and re-stamps and force-saves an object whose Guid
 * differs unless the KB version is frozen. GetK2BGeneralSettings picks between the context model's
 * cached instance and that lookup for any other model.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using System.Resources;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Architecture.Common.Extensions.ObjectExtensions;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Architecture.Common.Model;
using Artech.Genexus.Common.Properties.MODEL;
using System.Drawing;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.ComponentModel;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (Jalnora.Architecture.Common.ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
	{
        #region Constants

        /// <summary>
        /// Fixed identity of the settings object. settings.Get looks a model's settings up by this
        /// value and overwrites a found object's Guid with it, so changing the value changes which
        /// object every model's lookup finds.
        /// </summary>
        private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        #endregion

        /// <summary>
        /// Returns the settings of the given model. For the ambient Context.Model it goes through
        /// Instance. Any other model goes straight to settings.Get, which performs the GUID lookup
        /// and may construct or save an object as a side effect.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // The shortcut applies only when the argument equals Context.Model under ==. Every
            // other model, including a null argument when Context.Model is not null, is resolved
            // by the lookup below.
            if (model == Context.Model)
                return Instance;

            // settings.Get runs on each call for a non-context model. Nothing in this class stores
            // its result, so repeated calls repeat the lookup and any save it decides on.
            return instance.Get(model);
        }


        #region Instance
        /// <summary>
        /// One static settings object serves the whole process. It is both the cache that
        /// InstanceCache and Instance expose and the lookup used for models other than
        /// Context.Model; the nested class declares no fields of its own.
        /// </summary>
        private static settings instance = new settings();

        /// <summary>
        /// Exposes the same object as the private field, typed as its
        /// SingleInstanceObject&lt;K2BGeneralSettings&gt; base. Callers outside the class can reach
        /// the base members without seeing the private nested type.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Every static accessor below goes through this property. None of them take a model, so
        /// they always act on whatever the cache's Instance returns and never on a model passed to
        /// GetK2BGeneralSettings.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            get { return instance.Instance; }
        }

        /// <summary>
        /// Static pair over DefaultUxConfigurationProperty. ExtendObjectPropertyDefinition adds
        /// that property object's PropertyDefinition directly, so the stored key and the registered
        /// definition come from one place.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get { return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        #endregion
        #region Filters

        /// <summary>
        /// The layout settings are registered as strings whose offered choices are "Left" and
        /// "Top". The getter converts the stored text to DescriptionLayoutValue through
        /// Property&lt;T&gt;.ConvertTo, and the setter writes value.ToString(), so a value
        /// round-trips through its name.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            // The key must stay "TransactionDescriptionsLayout", plural, because that is the name
            // given to the definition in the Transaction region; the accessor's own name is
            // singular.
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            // Reads the key "FiltersDescriptionsLayout", which is the name registered in the
            // Filters region with the same Left/Top choices and the same three-value UX default
            // resolver as the transaction layout.
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Boolean settings are written as the bool itself and read back through
        /// Property&lt;bool&gt;.ConvertTo. This one is registered in the Filters region with a
        /// default of true.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }
        /// <summary>
        /// Registered with a null default and with GridActionsVisibilityResolver attached. Here the
        /// enum value is passed to SetPropertyValue as-is, unlike the layout setters, which store
        /// text.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Unlike its neighbours, this is an instance property that reads and writes through
        /// OverflowMenuPositionProperty on this object. It therefore works on settings obtained for
        /// any model, not only on Instance. Its definition is added near the end of
        /// ExtendObjectPropertyDefinition.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
            set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
        }

        /// <summary>
        /// Registered with a null category path and a default of false, right after the
        /// panel-titles entry, at the top of ExtendObjectPropertyDefinition.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        #region Favorites
        /// <summary>
        /// Delegates to GeneratePanelTitlesProperty, whose PropertyDefinition is the first entry
        /// added in ExtendObjectPropertyDefinition (with its Description replaced there). Reads,
        /// writes and the editor entry therefore share one property object.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get { return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            set { LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// Holds a KBObjectReference. The definition restricts it to image objects through
        /// ImageRestriction and attaches an ImageResolver built with a fixed image name.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        /// <summary>
        /// Resolves the stored reference's EntityKey in the model of Instance and returns that
        /// object's Name.
        /// </summary>
        public static String CollapsibleOpenImageName
        {
            get
            {
                // Needs the reference to be set and to resolve to an object: a null
                // CollapsibleOpenImage, or a null result from KBObject.Get, makes this expression
                // throw NullReferenceException.
                return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;
            }
        }

        /// <summary>
        /// The class-name settings are plain strings. Their defaults are the class names given in
        /// the Appearance region of ExtendObjectPropertyDefinition, and the setters store any
        /// string unchanged.
        /// </summary>
        public static String ComponentContainerCollapsedClass
        {
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        public static String ComponentContainerClass
        {
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        public static String ComponentIconClass
        {
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Counterpart of CollapsibleOpenImage for the collapse state, restricted the same way but
        /// given its own ImageResolver image name.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        /// <summary>
        /// Same lookup and the same precondition as CollapsibleOpenImageName, applied to
        /// CollapsibleCollapseImage: the reference must be set and must resolve to an existing
        /// object.
        /// </summary>
        public static String CollapsibleCollapseImageName
        {
            get
            {
                return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
            }
        }
        #endregion
        #endregion

        #region construct

        /// <summary>
        /// Builds a System.Version from the informational version text that this assembly carries
        /// in its AssemblyInformationalVersionAttribute.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            // GetCustomAttributes returns an empty array when the attribute is absent, and [0]
            // then throws IndexOutOfRangeException. When the attribute is present, the Version
            // constructor accepts only two to four dot-separated non-negative integers, so text
            // with a suffix such as "-beta" throws FormatException.
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(
                                    typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
        }
        #endregion

        #region properties
        /// <summary>
        /// Builds the settings object's property list. Each block creates a PropDefinition whose
        /// arguments are, by position, name, value type, category path, help text and default. It
        /// then adjusts the display name, resolvers or reference attributes, and adds the
        /// definition. The name is the key that the accessors and GetSmoothUXValue pass to
        /// GetPropertyValue and SetPropertyValue, so renaming a definition means renaming each of
        /// those strings.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            PropDefinition systemProperty;
            KBObjectReferenceSettingsAttribute objectTypeReference;
            KBObjectReference defaultTheme;
            KBObjectReferenceSettingsAttribute stylesAttribute, imageAttribute, dataselectorAttribute;
            // Starts empty and is used only in the Multiple Filters regions, where it is set to a
            // category path that the following definitions share.
            String groupName = "";

            // The base definitions go in first. The last two lines of this method look up "Name"
            // and "Description", and no Add in this method uses those names, so those lookups
            // depend on this call having run.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // This entry is taken from GeneratePanelTitlesProperty rather than built here. The
            // cast requires PropertyDefinition to be a PropDefinition, and setting Description
            // changes the object that the property returns.
            systemProperty = (PropDefinition)GeneratePanelTitlesProperty.PropertyDefinition;
            systemProperty.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(systemProperty);

            // A null category path places this entry and the next one outside the General tree
            // that most entries use. The bool default here is false.
            systemProperty = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            systemProperty.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(systemProperty);

            // Enum-typed, with a null default and GridActionsVisibilityResolver attached. The
            // static GridActionsVisibility accessor reads it back through Property<T>.ConvertTo.
            systemProperty = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            systemProperty.Resolvers.Add(new GridActionsVisibilityResolver());
            systemProperty.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(systemProperty);

            #region Transaction
            // Both Transaction booleans default to true. Only the autolinks entry overrides its
            // display name; the grid-row slot entry keeps the one that PropDefinition derives.
            systemProperty = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            systemProperty.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(systemProperty);

            // Stored as a string, not as DescriptionLayoutValue. StandardValuesConverter with
            // BasicValuesResolver offers the fixed choices "Left" and "Top". No constructor
            // default is given, and UXConfigurationDefaultResolver picks one of the three values
            // passed to it.
            systemProperty = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            systemProperty.DisplayName = "Descriptions Layout";
            systemProperty.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            systemProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(systemProperty);
            #endregion

            #region Appearance
            // Image references get an empty help text and a null default. ImageRestriction then
            // sets the image-only reference attribute, and ImageResolver is attached with a fixed
            // image name. The static CollapsibleOpenImage accessor reads this name.
            systemProperty = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            systemProperty.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(systemProperty);
            systemProperty.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            systemProperty.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(systemProperty);
            systemProperty.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(systemProperty);

            // The three class-name entries carry plain string defaults and back the static
            // ComponentIconClass, ComponentContainerClass and ComponentContainerCollapsedClass
            // accessors.
            systemProperty = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
            systemProperty.DisplayName = "Component Icon Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
            systemProperty.DisplayName = "Component Container Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            systemProperty.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(systemProperty);
            #endregion

            #region General Settings
            // The two date-filter switches default to true. The entries that follow hold the
            // labels and default dates of those filters.
            systemProperty = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
            systemProperty.DisplayName = "Generate Date Filters";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            systemProperty.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(systemProperty);

            // LanguageStringResolver receives three strings in the order the
            // DefaultSemanticDateRanges entry uses for its resources (Spanish, English,
            // Portuguese), so each call in this method keeps that argument order.
            systemProperty = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            systemProperty.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            systemProperty.DisplayName = "Label Date From";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            systemProperty.DisplayName = "Label Date To";
            systemProperty.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(systemProperty);

            // Default dates are stored as expression text, "ServerDate() - 30" and "ServerDate()",
            // not as date values; this class never evaluates them.
            systemProperty = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            systemProperty.DisplayName = "Default Date From";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            systemProperty.DisplayName = "Default Date To";
            propDefinition.Add(systemProperty);

            // Same string-with-choices pattern as the layout entries: the choices are "Right" and
            // "Bottom", and the constructor default "Right" is one of them.
            systemProperty = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            systemProperty.DisplayName = "Search Button Layout";
            systemProperty.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            systemProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(systemProperty);

            // The default is a template with the placeholders <attName> and <varName>.
            // GenericFilterStringSearchTemplate, near the end of this method, holds a second
            // template of the same form under another name.
            systemProperty = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            systemProperty.DisplayName = "String Search";
            propDefinition.Add(systemProperty);

            // Shares the choices and the three-value UX default resolver with
            // TransactionDescriptionsLayout. The static FilterDescriptionLayout accessor reads
            // this name.
            systemProperty = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            systemProperty.DisplayName = "Descriptions Layout";
            systemProperty.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            systemProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(systemProperty);

            // A reference limited to procedure objects, with DefaultSummaryGeneratorResolver
            // attached. AllowNone is true here, unlike the theme and image references in this
            // method, which set it to false.
            systemProperty = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            systemProperty.DisplayName = "Default Summary Generator";
            systemProperty.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            objectTypeReference = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            // DeclareReferences is given the raw value 0 cast to ReferenceType, as the Theme
            // attribute does. The image and data-selector attributes use 1.
            objectTypeReference.DeclareReferences = (ReferenceType)0;
            objectTypeReference.AllowNone = true;
            objectTypeReference.AllowMissingObject = false;
            systemProperty.Attributes = new Attribute[] { objectTypeReference };
            propDefinition.Add(systemProperty);

            // Enum default FilterSummaryRender_Enum.Tags. The entries up to the Theme region hold
            // text defaults prefixed K2BT_, plus the IncludeGenericFilter switch that the static
            // accessor reads.
            systemProperty = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            systemProperty.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            systemProperty.DisplayName = "Include Generic Filter";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            systemProperty.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            systemProperty.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(systemProperty);
            #endregion

            #region Theme
            // The theme default is an empty KBObjectReference rather than null, and
            // DefaultThemeResolver is attached. The reference attribute accepts the types in
            // StyleObject.Types and sets AllowNone to false.
            defaultTheme = new KBObjectReference();
            systemProperty = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
            systemProperty.Resolvers.Add(new DefaultThemeResolver());
            systemProperty.DisplayName = "WebTheme";
            stylesAttribute = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);
            stylesAttribute.DeclareReferences = (ReferenceType)0;
            stylesAttribute.AllowNone = false;
            stylesAttribute.AllowMissingObject = false;
            systemProperty.Attributes = new Attribute[] { stylesAttribute };
            propDefinition.Add(systemProperty);

            // Added straight from ResponsiveWebThemeProperty without local changes.
            // DefaultUxConfigurationProperty is added the same way two steps later, and the static
            // DefaultUXConfiguration accessor works through that property object.
            propDefinition.Add((PropDefinition)ResponsiveWebThemeProperty.PropertyDefinition);

            systemProperty = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            systemProperty.DisplayName = "Set Object Theme";
            propDefinition.Add(systemProperty);

            propDefinition.Add((PropDefinition)DefaultUxConfigurationProperty.PropertyDefinition);

            // Has no default argument and relies on DefaultWebUserExperienceResolver.
            // GetSmoothUXValue reads this name to choose between "SMOOTH" and "COMPATIBLE".
            systemProperty = new PropDefinition("WebUserExperience", typeof(WebUserExperience_Enum), @"\General\UX", "");
            systemProperty.DisplayName = "Web User Experience";
            systemProperty.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(systemProperty);
            #endregion

            #region Labels
            // InvisibleResolver is attached next to a default of true, the same resolver the last
            // lines of this method attach to the base Name and Description entries.
            systemProperty = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            systemProperty.Resolvers.Add(new InvisibleResolver());
            systemProperty.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            systemProperty.DisplayName = "OrderedBy";
            propDefinition.Add(systemProperty);

            // Both level-header tooltips get the same three language strings and a null default,
            // so the resolver is their only source of text.
            systemProperty = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            systemProperty.DisplayName = "GridLevelHeaderTitle";
            systemProperty.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            systemProperty.DisplayName = "FreeStyleLevelHeaderTitle";
            systemProperty.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(systemProperty);
            #endregion

            #region Actions
            // Built inline with the same five reference settings that ImageRestriction applies.
            // The AddFilterActionImage and RemoveFilterActionImage blocks repeat them too, so a
            // change made only in ImageRestriction leaves these three entries as they are.
            systemProperty = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
            systemProperty.DisplayName = "SelectActionInComboImage";
            imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageAttribute.DeclareReferences = (ReferenceType)1;
            imageAttribute.SelfExclude = true;
            imageAttribute.AllowNone = false;
            imageAttribute.AllowMissingObject = false;
            systemProperty.Attributes = new Attribute[] { imageAttribute };
            systemProperty.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            systemProperty.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            systemProperty.DisplayName = "Add Start/End Captions In Combo Actions";
            // UXConfigurationDefaultResolver also takes booleans. Here the values are false, false
            // and true, and the constructor default is false.
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(systemProperty);

            // Offers "OnlyVisibleRows" and "AllSelectedRows" through BasicValuesResolver, and
            // defaults to "AllSelectedRows", which is one of the offered values.
            systemProperty = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            systemProperty.DisplayName = "RowSelectionScope";
            systemProperty.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            systemProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            systemProperty.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            systemProperty.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            systemProperty.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            systemProperty.DisplayName = "ConfirmMessage";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            systemProperty.DisplayName = "ConfirmOK";
            propDefinition.Add(systemProperty);

            // The confirm-button classes have null defaults, so their values come from the three
            // class names given to UXConfigurationDefaultResolver.
            systemProperty = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            systemProperty.DisplayName = "ConfirmOKClass";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            systemProperty.DisplayName = "ConfirmCancel";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            systemProperty.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(systemProperty);

            // Popup size defaults are ints, 430 for height and 650 for width. PopUpAutoresize
            // above defaults to true and keeps its derived display name.
            systemProperty = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            systemProperty.DisplayName = "PopUpHeight";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            systemProperty.DisplayName = "PopUpWidth";
            propDefinition.Add(systemProperty);

            // Constructor default false, with a UX resolver over true, true and false. The
            // ExecuteComboActionOnClick entry just below uses the same resolver values.
            systemProperty = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            systemProperty.DisplayName = "Hide Search Button";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            systemProperty.DisplayName = "Execute Combo Action On Click";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(systemProperty);

            // Integer default of 20 for the image action column width.
            systemProperty = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            systemProperty.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(systemProperty);
            #endregion

            #region Report
            // Report fonts are Font objects built here with FontFamily.GenericMonospace and edited
            // with FontEditor and FontConverter. Sizes are 26 pt bold for the title, 20 pt bold
            // for the not-authorized text, and 8 pt for filter, column and row fonts, bold for
            // descriptions and columns. New Font objects are created on each run of this method.
            systemProperty = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            systemProperty.DisplayName = "Title Font";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            systemProperty.DisplayName = "NotAuthorized Font";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            systemProperty.DisplayName = "Filter Desc Font";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            systemProperty.DisplayName = "Filter Field Font";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            systemProperty.DisplayName = "Columns Font";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            systemProperty.DisplayName = "Row Field Font";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            systemProperty.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(systemProperty);

            // Integer default of 8, kept alongside the Report fonts.
            systemProperty = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
            systemProperty.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(systemProperty);
            #endregion

            #region Security
            // Both Security switches default to true and differ only in name and help text.
            systemProperty = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            systemProperty.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            systemProperty.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(systemProperty);
            #endregion

            #region Grid
            // Uses .Definition on the property's Instance, where earlier shared entries use a
            // static PropertyDefinition. Both forms add a definition object that this method does
            // not build.
            propDefinition.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            systemProperty = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            systemProperty.DisplayName = "UseBaseTrn";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            systemProperty.DisplayName = "NoResultsLabel";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            systemProperty.DisplayName = "RecordCountCaption";
            propDefinition.Add(systemProperty);

            // Kept as one comma-separated string of ten class names, not as a list type. Adding a
            // class means editing this single default text.
            systemProperty = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            systemProperty.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            systemProperty.DisplayName = "ShowActionsOnlyIfAvailable";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(systemProperty);

            // Default false, the only Grid switch in this region without a UX resolver besides
            // UseBaseTrn.
            systemProperty = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            systemProperty.DisplayName = "UseGenexusPaging";
            propDefinition.Add(systemProperty);
            #endregion

            // A data-selector-only reference with no default and no resolver. It uses the same
            // DeclareReferences, SelfExclude and AllowNone settings as the image references.
            systemProperty = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
            systemProperty.DisplayName = "UniversalDefaultDataSelector";
            dataselectorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            dataselectorAttribute.DeclareReferences = (ReferenceType)1;
            dataselectorAttribute.SelfExclude = true;
            dataselectorAttribute.AllowNone = false;
            dataselectorAttribute.AllowMissingObject = false;
            systemProperty.Attributes = new Attribute[] { dataselectorAttribute };
            propDefinition.Add(systemProperty);

            // Enum default ResetFilters. IncludeCleanFiltersAction below defaults to false.
            systemProperty = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            systemProperty.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            systemProperty.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(systemProperty);

            // Registered under "User Feedback" with default true and the true, true, false UX
            // resolver.
            systemProperty = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            systemProperty.DisplayName = "GenerateMessageQueueDisplayCode";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(systemProperty);

            #region Responsive Web Design

            // The definition name is UseNewPagination while the displayed label is
            // "UsePaginationBar". Code reading the value must use the definition name.
            systemProperty = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            systemProperty.DisplayName = "UsePaginationBar";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(systemProperty);

            // Settings are read by the definition name PageLastCaption, whatever the label says.
            // Both caption defaults are HTML entity text, and both carry
            // PaginationBarVisibleResolver.
            systemProperty = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            systemProperty.Resolvers.Add(new PaginationBarVisibleResolver());
            systemProperty.DisplayName = "Page Previous Caption";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            systemProperty.DisplayName = "Page Next Caption";
            systemProperty.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(systemProperty);
            #endregion

            // String default for the rows-per-page caption, placed back in the Grid category after
            // the Responsive Web Design block.
            systemProperty = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            systemProperty.DisplayName = "RowsPerPage";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            systemProperty.DisplayName = "Freeze Column Titles";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            systemProperty.DisplayName = "Horizontal Scroll";
            propDefinition.Add(systemProperty);

            // This call passes two text arguments before the default true. The Font entries above
            // also take longer argument lists, so these calls match a different constructor
            // signature from the five-argument form used elsewhere.
            systemProperty = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            systemProperty.DisplayName = "PersistSelectedRows";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            systemProperty.DisplayName = "CheckBox Column Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            systemProperty.DisplayName = "Check All Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            systemProperty.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(systemProperty);

            // Both Grid Settings entries sit one level deeper, under GridSettings. The switch uses
            // the true, true, false UX resolver, and the label relies on
            // GridSettingsLabelresolver.
            systemProperty = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            systemProperty.DisplayName = "GenerateGridSettings";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            systemProperty.DisplayName = "GridSettingsLabel";
            systemProperty.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(systemProperty);

            // Has no constructor default, so the value comes from UXConfigurationDefaultResolver.
            // Two of its three values are empty strings and one is the entity text &#x25BC;.
            systemProperty = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            systemProperty.DisplayName = "GridSettingsExpandSymbol";
            systemProperty.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(systemProperty);

            // The default is assigned through DefaultValue after construction rather than as a
            // constructor argument, the pattern that several Advanced Filters class entries below
            // follow too.
            systemProperty = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            systemProperty.DisplayName = "No Skip Responsive Sizes Default";
            systemProperty.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(systemProperty);

            #region Advanced Filters
            // The Advanced Filters entries use the "Grid\Advanced Filters" path, outside the
            // General tree. The start state below defaults to OpenIfInUse and has a visibility
            // resolver.
            systemProperty = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            systemProperty.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            systemProperty.DisplayName = "Collapsible Advanced Filters Start State";
            systemProperty.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(systemProperty);

            // Passes null as help text where most other blocks pass an empty string. The default
            // comes from the fifth argument.
            systemProperty = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            systemProperty.DisplayName = "Advanced Filters Title";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            systemProperty.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(systemProperty);

            // This image reference has no resolver, while RemoveFilterActionImage below adds
            // RemoveFilterActionImageDefaultResolver on top of the same five attribute settings.
            systemProperty = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageAttribute.DeclareReferences = (ReferenceType)1;
            imageAttribute.SelfExclude = true;
            imageAttribute.AllowNone = false;
            imageAttribute.AllowMissingObject = false;
            systemProperty.Attributes = new Attribute[] { imageAttribute };
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(systemProperty);

            // Alternate texts have no constructor default and take their value from dedicated
            // resolvers, one for add and one for remove.
            systemProperty = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            imageAttribute.DeclareReferences = (ReferenceType)1;
            imageAttribute.SelfExclude = true;
            imageAttribute.AllowNone = false;
            imageAttribute.AllowMissingObject = false;
            systemProperty.Attributes = new Attribute[] { imageAttribute };
            systemProperty.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.DefaultValue = "Image_Action";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            systemProperty.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(systemProperty);
            #endregion

            #region Multiple Filters Combo Properties
            // The definitions up to the Tags region share this category path. Reassigning
            // groupName later does not move them, because each PropDefinition received the string
            // when it was constructed.
            groupName = @"Grid\Filters\MultipleFilters\MultipleCombo";

            // Integer default of 3 visible summary items. The search switch that follows defaults
            // to true.
            systemProperty = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), groupName, "", 3);
            systemProperty.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), groupName, "", true);
            systemProperty.DisplayName = "Allow Search In List";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), groupName, "");
            systemProperty.DisplayName = "Search In List Invite Message";
            systemProperty.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), groupName, "", true);
            systemProperty.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), groupName, null, "K2BT_ClearMultipleFilterSelection");
            systemProperty.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(systemProperty);

            // The ObjectReferenceNotNullVisibleResolver on the alternate-text entry below refers
            // to this exact name, so the two strings must stay identical.
            systemProperty = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), groupName, "", null);
            systemProperty.DisplayName = "Clear Selection Action Image";
            ImageRestriction(systemProperty);
            propDefinition.Add(systemProperty);

            // These names use the singular "MultipleFilter" prefix, unlike the surrounding
            // "MultipleFilters" ones. Any code reading them must copy each name exactly.
            systemProperty = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(String), groupName, "", "LanviRaButton_FlatAction");
            systemProperty.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(String), groupName, null, "K2BT_ClearMultipleFilterSelection");
            systemProperty.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(systemProperty);

            // The resolver is tied by name to the clear-selection image entry above, so this entry
            // depends on that reference.
            systemProperty = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(String), groupName, null, "K2BT_ClearMultipleFilterSelection");
            systemProperty.DisplayName = "Clear Selection Action Alternate Text";
            systemProperty.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), groupName, "", "&#x25BC");
            systemProperty.DisplayName = "Expand Label Caption";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(String), groupName, "", "LanviRaTable_MultipleComboMainTable");
            systemProperty.DisplayName = "Main Table Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(String), groupName, "", "LanviRaTable_MultipleComboContainer");
            systemProperty.DisplayName = "Table Container Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(String), groupName, "", "K2BT_MultipleComboFilterContainer");
            systemProperty.DisplayName = "Table Filter Title Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboTitleClass", typeof(String), groupName, "", "LanviRaTextBlock_MultipleComboTitle");
            systemProperty.DisplayName = "Combo Title Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(String), groupName, "", "LanviRaMultipleFilterListContainer");
            systemProperty.DisplayName = "List Container Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(String), groupName, "", "LanviRa_FilterAttributeInCombo");
            systemProperty.DisplayName = "List Filter Variable Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboGridClass", typeof(String), groupName, "", "FreeStyleGrid_WPB");
            systemProperty.DisplayName = "Grid Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(String), groupName, "", null);
            systemProperty.DisplayName = "Table Items To Select Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(String), groupName, "", "AttributeInMultipleCombo_Filter");
            systemProperty.DisplayName = "Label Item To Select Class";
            propDefinition.Add(systemProperty);
            #endregion

            #region Multiple Filters Tags Properties
            // Reassigned for the Tags collection entries. The Combo entries above keep the path
            // they were built with.
            groupName = @"Grid\Filters\MultipleFilters\TagsCollection";

            systemProperty = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(String), groupName, null, "K2BT_MultipleFilterSelect");
            systemProperty.DisplayName = "Filter Invite Message";
            propDefinition.Add(systemProperty);

            // Integer default of 2 tag columns.
            systemProperty = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), groupName, "", 2);
            systemProperty.DisplayName = "Tags Columns";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(String), groupName, null, "K2BT_MultipleFilterAdd");
            systemProperty.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(systemProperty);

            // Restricted to images by ImageRestriction. The alternate-text entry below points its
            // ObjectReferenceNotNullVisibleResolver at this name.
            systemProperty = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), groupName, "", null);
            systemProperty.DisplayName = "Add Tag Action Image";
            ImageRestriction(systemProperty);
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(String), groupName, "", "LanviRaButton_FlatAction");
            systemProperty.DisplayName = "Add Tag Action Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(String), groupName, "K2BT_MultipleFilterAdd");
            systemProperty.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(String), groupName, "");
            systemProperty.DisplayName = "Add Tag Action AlternateText";
            systemProperty.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(String), groupName, "", "");
            systemProperty.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(systemProperty);

            // The default for this reference is an empty string rather than null, and
            // DefaultImageResolver is attached with a fixed image name. The remove alternate-text
            // entry names this definition in its resolver.
            systemProperty = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), groupName, "", "");
            systemProperty.DisplayName = "Remove Tag Action Image";
            ImageRestriction(systemProperty);
            systemProperty.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(String), groupName, "", "LanviRaTagAction_Remove");
            systemProperty.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(String), groupName, null, "K2BT_MultipleFilterRemove");
            systemProperty.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(String), groupName, null, "K2BT_MultipleFilterRemove");
            systemProperty.DisplayName = "Remove Tag Action AlternateText";
            systemProperty.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(systemProperty);

            // The default holds two class names in one string, separated by a space.
            systemProperty = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(String), groupName, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            systemProperty.DisplayName = "Table Container Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(String), groupName, "", null);
            systemProperty.DisplayName = "Table Grid Container Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsGridClass", typeof(String), groupName, "", "FreeStyleGrid");
            systemProperty.DisplayName = "Grid Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(String), groupName, "", "LanviRaTagsCollectionContainer");
            systemProperty.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(String), groupName, "", null);
            systemProperty.DisplayName = "Table All Items Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(String), groupName, "", "LanviRaTable_FilterTag");
            systemProperty.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(String), groupName, "", "LanviRaAttribute_TagDescription");
            systemProperty.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(String), groupName, "", "LanviRaAttribute_Invisible");
            systemProperty.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(String), groupName, "", "K2BT_TagsCollectionFilter_SelectContainer");
            systemProperty.DisplayName = "Items To Select Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(String), groupName, "", "LanviRaAttribute_BorderlessFilter");
            systemProperty.DisplayName = "Tags Variable Class";
            propDefinition.Add(systemProperty);
            #endregion

            #region Date Range Filters
            // Date range filter entries share the "Grid\Filters\DateRangeFilters" path. The first
            // one switches their use in grid generation and defaults to true.
            systemProperty = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            systemProperty.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(systemProperty);

            // Typed as DefaultSemanticDateRangeSetCollection, with its editor named by a type-name
            // string in EditorTypeName rather than by typeof. The language resolver takes its
            // three defaults from the Resources class.
            systemProperty = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            systemProperty.DisplayName = "Default Semantic Date Ranges";
            systemProperty.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            systemProperty.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            systemProperty.DisplayName = "Main Table Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            systemProperty.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            systemProperty.DisplayName = "Separator Class";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            systemProperty.DisplayName = "Separator Text";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
            systemProperty.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(systemProperty);

            // Defaults are again expression text, written here in lower case as serverdate() and
            // servernow() and kept verbatim.
            systemProperty = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            systemProperty.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            systemProperty.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(systemProperty);

            // Enum default OneField. The Description set below explains when the value is ignored.
            systemProperty = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            systemProperty.DisplayName = "Manual Input Type";
            systemProperty.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            propDefinition.Add(systemProperty);
            #endregion

            #region Orders
            // Order switches: server sorting defaults to true, and the two that follow default to
            // false.
            systemProperty = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            systemProperty.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            systemProperty.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(systemProperty);

            // The definition name keeps the spelling "ActivateSortablePropery", which code reading
            // the setting must use. The label shown differs, and
            // ActivateSortablePropertyVisibleResolver is attached.
            systemProperty = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            systemProperty.DisplayName = "Activate Sortable Grids (Client Sorting)";
            systemProperty.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(systemProperty);
            #endregion

            // Checkbox descriptions go under a top-level "Labels" path. The second name is spelled
            // "CheckBoxUnchedkedDescription", and readers must use it as written.
            systemProperty = new PropDefinition("CheckBoxCheckedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            propDefinition.Add(systemProperty);

            #region Order Labels
            systemProperty = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(systemProperty);

            // The two OtherType captions reuse the defaults of the numeric ascending and character
            // descending captions.
            systemProperty = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(systemProperty);

            systemProperty = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(systemProperty);
            #endregion

            // Empty category and help text and no default, so the value is left to
            // GenerateListProgramsResolver.
            systemProperty = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            systemProperty.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(systemProperty);

            // Search template default containing <attName> and <varName> placeholders and quoted %
            // wildcards around the variable.
            systemProperty = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(systemProperty);

            // Added from the same OverflowMenuPositionProperty object that backs the
            // OverflowMenuPosition instance property.
            propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

            // Hides the base Name and Description entries with InvisibleResolver.
            // GetPropDefinition finds them because base.ExtendObjectPropertyDefinition ran first,
            // so these lines must stay after that call.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        #endregion

        #region UX
        /// <summary>
        /// Maps the stored WebUserExperience setting to one of two strings.
        /// </summary>
        public string GetSmoothUXValue()
        {
            // The value is read typed as the WBP namespace's WebUserExperience_Enum and compared
            // with the literal 1 cast to that enum. The match depends on the enum's numbering, and
            // any other value yields "COMPATIBLE".
            if (base.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == (Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum)1)
                return "SMOOTH";

            return "COMPATIBLE";
        }

        /// <summary>
        /// True exactly when GetSmoothUXValue returns "SMOOTH". Because the check goes through the
        /// string, changes to the mapping affect both methods together.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }
        #endregion

        /// <summary>
        /// Assigns a new Attributes array holding one image-only reference attribute, replacing any
        /// attributes the definition already had. Resolvers are not touched, so callers may add
        /// them before or after this call.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            // DeclareReferences takes the raw value 1 cast to ReferenceType, matching the inline
            // image blocks. SelfExclude is set, and AllowNone and AllowMissingObject are false.
            imageAttribute.DeclareReferences = (ReferenceType)1;
            imageAttribute.SelfExclude = true;
            imageAttribute.AllowNone = false;
            imageAttribute.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { imageAttribute };
        }

        /// <summary>
        /// Resolves a model's settings object by the fixed GUID. The steps run on each call to Get,
        /// which may construct a new object or save an existing one.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Tries the stored object first, and the order of the checks matters. A missing or
            /// foreign-typed object yields a new instance. An object already carrying the GUID is
            /// returned untouched. Any other object is re-stamped and, if possible, saved.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings settingsObject = null;

                // When a key exists for the GUID, the object is fetched with that key. The as-cast
                // leaves settingsObject null when the object found is not a K2BGeneralSettings.
                if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
                    settingsObject = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;

                // No usable object: a new K2BGeneralSettings is built for the model and returned.
                // This method neither saves it nor sets its Guid.
                if (settingsObject == null)
                    return new K2BGeneralSettings(model);

                // Usual case: the object already has the fixed GUID and is returned as is, with no
                // save.
                if (settingsObject.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
                    return settingsObject;

                // The Guid is overwritten in memory before the save decision, so even when saving
                // is skipped the returned object reports the fixed GUID.
                settingsObject.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;

                // A null KBVersion counts as not frozen, so the object is saved. Only a KBVersion
                // whose IsFrozen is true skips the save.
                bool isFrozen = false;
                if (model.KB.DesignModel.KBVersion != null)
                    isFrozen = model.KB.DesignModel.KBVersion.IsFrozen;

                if (!isFrozen)
                {
                    // Fresh preferences with ForceSave set to true are used for this save. Save is
                    // called without a try block, so any exception it throws reaches the caller of
                    // Get.
                    KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                    savePreferences.ForceSave = true;
                    settingsObject.Save(savePreferences);
                }

                // The saved and the frozen, unsaved paths both return the same in-memory object,
                // carrying the fixed GUID.
                return settingsObject;
            }
        }
    }
}
