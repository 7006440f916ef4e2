/*
 * Defines the per-model general settings object as a knowledge-base object with strongly typed
 * settings, plus static accessors that other code uses to read and write them. A private holder
 * class finds the model's settings object by a fixed GUID, or builds a new one when none is found,
 * and every static setting accessor acts on the object that holder returns as Instance.
 * ExtendObjectPropertyDefinition registers each setting with its key, type, category, default and
 * resolvers after the base definitions, then hides Name and Description. Most accessors read
 * settings by the same string keys the definitions use, so both literals must stay identical.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	using Artech.Architecture.Common;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Objects.EntityResolvers;
	using Artech.Architecture.Common.Properties;
    using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Events;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.References;
    using Artech.Genexus.Common.Properties.WBP;
    using Artech.Genexus.Common.Properties.MODEL;

    using LanviRa.Utils;
    using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;
    using Common.Resolvers;
	using Common.Types;

    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.HasPatternSettings | ObjectTypeFlags.IsExternalSettingsObject |
                                                                                   ObjectTypeFlags.IsDocumentedSettingsObject | ObjectTypeFlags.IsStronglyTypedSettings)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class SELDAZOGeneralSettings : KBObject
    {
        //Singleton Pattern: Only 1 SELDAZOGeneralSettings per model 
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// The one cached holder behind Instance, InstanceCache and GetSELDAZOGeneralSettings; its
        /// Get override below decides how a model's settings object is found or created.
        /// </summary>
        private static settings instance = new settings();

        /// <summary>
        /// Hands out the same private holder that backs Instance, typed as the base
        /// SingleInstanceObject. The private settings class cannot appear in a public signature, so
        /// the base type lets callers outside this class reach its members.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return instance; }
		}

		//Singleton Pattern
		public static SELDAZOGeneralSettings Instance
		{
			// Delegates to the holder's Instance member. Every static setting accessor below reads
			// and writes through the object returned here, so they all act on that one object and
			// not on any other model's settings.
			get { return instance.Instance; }
		}

        //Singleton Pattern: Only 1 SELDAZOGeneralSettings per model 
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// When the requested model equals the context's current model, the cached Instance is
			// returned and no key lookup is done. For example, a call passing Context.Model itself
			// never reaches Get.
			if (Context.Model == model)
				return (SELDAZOGeneralSettings)Instance;
            
            // Any other model goes straight to the holder's Get override. That override looks the
            // object up by the fixed GUID on each call and may return a newly constructed object,
            // which Get itself does not save.
            return instance.Get(model);
		}

		/// <summary>
		/// Reads and writes through the shared typed property from PropertiesDefinition.
		/// ExtendObjectPropertyDefinition registers that same property's PropertyDefinition, so the
		/// key and type come from one place instead of a string literal.
		/// </summary>
		public static PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			get{ return ((Property<PropertiesDefinition.DefaultUXConfiguration>)PropertiesDefinition.DefaultUxConfigurationProperty.Instance).GetValue(Instance); }
			set{ ((Property<PropertiesDefinition.DefaultUXConfiguration>)PropertiesDefinition.DefaultUxConfigurationProperty.Instance).SetValue(Instance, value); }
		}
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			// The setting is registered as a string limited to Left and Top. The getter therefore
			// converts the stored text with ConvertTo, and the setter stores value.ToString(). The
			// key is the plural TransactionDescriptionsLayout used in the definition, not this
			// property's name. Any value added to the allowed list must also convert back to
			// DescriptionLayoutValue.
			get{ return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			set{ Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());}
		}

		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			// Uses the same string round trip as TransactionDescriptionLayout, against the key
			// FiltersDescriptionsLayout. Both keys get the same allowed list and the same three
			// UXConfigurationDefaultResolver values in their definitions.
			get{return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set{ Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}
        public static bool IncludeGenericFilter
        {
            // Unlike the layout accessors, the setter stores the bool itself rather than its text,
            // while the getter still converts the stored value with ConvertTo. The key must match
            // the IncludeGenericFilter definition, which defaults to true.
            get {return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            set {Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }
        public static GridActionsVisibility GridActionsVisibility
        {
            // Stored as the enum value itself. Its definition passes null as the constructor
            // default and attaches GridActionsVisibilityResolver.
            get {return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            set {Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        public static bool GenerateRecordCountTextblock
        {
			// Keyed by the literal GenerateRecordCountTextblock. The definition in
			// ExtendObjectPropertyDefinition is created with the same literal and a default of
			// false, so the two strings must stay identical.
			get{return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set{ Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}
		public static bool GeneratePanelTitles
		{
			// Like DefaultUXConfiguration, this goes through the typed
			// GeneratePanelTitlesProperty. ExtendObjectPropertyDefinition registers that
			// property's definition after replacing only its Description.
			get{ return ((Property<bool>)PropertiesDefinition.GeneratePanelTitlesProperty.Instance).GetValue(Instance); }
			set{ ((Property<bool>)PropertiesDefinition.GeneratePanelTitlesProperty.Instance).SetValue(Instance, value); }
		}
        public static KBObjectReference CollapsibleOpenImage
		{
			// Returns the stored reference. Its definition limits choices to Image objects through
			// ImageRestriction and passes null as the constructor default.
			get{ return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set{ Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}
        public static string CollapsibleOpenImageName
        {
			// Resolves the reference's EntityKey against the Instance's model and returns that
			// object's Name. Precondition: CollapsibleOpenImage must be set and must point to an
			// existing KBObject in that model, because the result of the as cast is used directly.
			get{ return (KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey) as KBObject).Name; }
		}

        public static string ComponentContainerCollapsedClass
		{
			// A plain class-name string, read and written by key. Its definition passes
			// LanviRaTable_CollapsedComponentContainer as the default.
			get{ return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set{ Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
        public static string ComponentContainerClass
        {
			// Read and written by key. The definition's default is
			// LanviRaTable_ComponentContainer.
			get{ return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set{ Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
        public static string ComponentIconClass
		{
			// Read and written by key. The definition's default is LanviRaImage_ComponentIcon.
			get{ return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set{ Instance.SetPropertyValue("ComponentIconClass", value); }
		}
        public static KBObjectReference CollapsibleCollapseImage
		{
			// Counterpart of CollapsibleOpenImage for the collapse image, with the same image-only
			// restriction applied to its definition.
			get{ return Instance.GetPropertyValue <KBObjectReference> ("CollapsibleCollapseImage"); }
			set{ Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

        public static string CollapsibleCollapseImageName
        {
			// Uses the same lookup as CollapsibleOpenImageName and has the same precondition:
			// CollapsibleCollapseImage must be set and must resolve to a KBObject in the
			// Instance's model.
			get{ return (KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey) as KBObject).Name; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            // Takes the first AssemblyInformationalVersionAttribute on this assembly and parses
            // its text as a Version. For example, "2.5.1" gives Major 2, Minor 5 and Build 1. If
            // the attribute is absent, the [0] index throws. If the text is not plain dotted
            // numbers, such as one with a dash suffix, the Version constructor throws.
            return new Version(((AssemblyInformationalVersionAttribute)typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
        {
            // The base definitions must be added first. Name and Description, hidden at the end of
            // this method, are not added here, so they must already be in propDefinition when
            // those lookups run.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One scratch variable is reassigned for each setting. Each block creates or fetches a
            // definition, configures it and adds it, and nothing is kept after Add. A block can
            // therefore be moved freely, except in the MultipleFilters section, where the shared
            // category variable decides where it lands.
            PropDefinition tmpPropDef;

			// Reuses the shared definition object behind GeneratePanelTitles and sets its
			// Description directly. The localized text is written onto that shared PropDefinition
			// on each run of this method.
			tmpPropDef = PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
			tmpPropDef.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(tmpPropDef);

			// The constructor argument order used throughout is key, value type, category path,
			// description, then default value. Here the category is null and the default is false.
			tmpPropDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			tmpPropDef.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(tmpPropDef);

            // No constructor default (null). GridActionsVisibilityResolver is the resolver
            // attached, and the static GridActionsVisibility accessor reads this key.
            tmpPropDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            tmpPropDef.Resolvers.Add(new GridActionsVisibilityResolver());
            tmpPropDef.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(tmpPropDef);

			// Category paths are backslash-separated, and each escaped pair in the literal is one
			// backslash. This block and the next sit under General\Transaction and default to
			// true.
			tmpPropDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(tmpPropDef);

			// The only change after construction is a readable DisplayName. The stored key stays
			// GenerateAutoLinksInTransaction, which is what code reading the setting must use.
			tmpPropDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			tmpPropDef.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(tmpPropDef);

			// A string setting with a fixed value list. BasicValuesResolver is given Left and Top,
			// the converter is set by assembly-qualified type name, and
			// UXConfigurationDefaultResolver receives three candidate defaults. The
			// TransactionDescriptionLayout accessor converts this text to DescriptionLayoutValue.
			tmpPropDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			tmpPropDef.DisplayName = "Descriptions Layout";
			tmpPropDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			tmpPropDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(tmpPropDef);

            // An image reference with a null default. ImageRestriction replaces its Attributes
            // with an image-only reference setting, and ImageResolver is given a fixed image name.
            // The CollapsibleOpenImage accessor reads this key.
            tmpPropDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			tmpPropDef.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(tmpPropDef);
			tmpPropDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(tmpPropDef);

            // Mirrors the open-image block. The CollapsibleCollapseImage and
            // CollapsibleCollapseImageName accessors read this key.
            tmpPropDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			tmpPropDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(tmpPropDef);
			tmpPropDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(tmpPropDef);

			// The three component class settings are plain strings whose defaults are theme class
			// names. They are read back by the ComponentIconClass, ComponentContainerClass and
			// ComponentContainerCollapsedClass accessors.
			tmpPropDef = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			tmpPropDef.DisplayName = "Component Icon Class";
            propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			tmpPropDef.DisplayName = "Component Container Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			tmpPropDef.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(tmpPropDef);

			// Filter settings start here. GenerateDateFilters and GenerateDateTimeFilters are
			// independent booleans, both defaulting to true.
			tmpPropDef = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			tmpPropDef.DisplayName = "Generate Date Filters";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			tmpPropDef.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(tmpPropDef);

			// No constructor default. Per-language texts are given through LanguageStringResolver,
			// whose arguments are ordered Spanish, English, Portuguese, as the resource names
			// passed for DefaultSemanticDateRanges show.
			tmpPropDef = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			tmpPropDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			tmpPropDef.DisplayName = "Label Date From";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			tmpPropDef.DisplayName = "Label Date To";
			tmpPropDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(tmpPropDef);

			// The default-date settings hold expression text, not dates. The string is stored
			// exactly as written and is not evaluated by this class.
			tmpPropDef = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			tmpPropDef.DisplayName = "Default Date From";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			tmpPropDef.DisplayName = "Default Date To";
			propDefinition.Add(tmpPropDef);

			// Same fixed-list pattern as the descriptions layout, with Right and Bottom offered.
			// Right is passed as the default, so the default is one of the listed values.
			tmpPropDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			tmpPropDef.DisplayName = "Search Button Layout";
			tmpPropDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			tmpPropDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(tmpPropDef);

			// Stored as template text with the <attName> and <varName> placeholders. The generic
			// filter has its own template, GenericFilterStringSearchTemplate, registered near the
			// end of this method.
			tmpPropDef = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			tmpPropDef.DisplayName = "String Search";
			propDefinition.Add(tmpPropDef);

            // Backs the FilterDescriptionLayout accessor. It uses the same Left/Top list and the
            // same three resolver values as TransactionDescriptionsLayout, so the two blocks can
            // be kept in step by comparing them.
            tmpPropDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			tmpPropDef.DisplayName = "Descriptions Layout";
			tmpPropDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			tmpPropDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(tmpPropDef);

			// A reference limited by its settings attribute to the Procedure class. The reference
			// is declared hard, None is allowed, a missing object is not, and
			// DefaultSummaryGeneratorResolver is attached.
			tmpPropDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			tmpPropDef.DisplayName = "Default Summary Generator";
			tmpPropDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute summaryGeneratorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			summaryGeneratorAttribute.DeclareReferences = ReferenceType.Hard;
			summaryGeneratorAttribute.AllowNone = true;
			summaryGeneratorAttribute.AllowMissingObject = false;
			tmpPropDef.Attributes = new Attribute[] { summaryGeneratorAttribute };
			propDefinition.Add(tmpPropDef);

			// An enum setting whose default, FilterSummaryRender_Enum.Tags, is passed directly to
			// the constructor. No DisplayName is assigned here.
			tmpPropDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			tmpPropDef.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(tmpPropDef);

			// Its description says it supplies the default for the matching property on Filter
			// nodes. The static IncludeGenericFilter accessor reads this key.
			tmpPropDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			tmpPropDef.DisplayName = "Include Generic Filter";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			tmpPropDef.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			tmpPropDef.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(tmpPropDef);

			// A fresh empty KBObjectReference is created on each run of this method and passed as
			// the Theme default. DefaultThemeResolver is attached. The attribute limits the
			// reference to Theme objects, declared hard, with None and missing objects both
			// rejected.
			KBObjectReference theme = new KBObjectReference();
			tmpPropDef = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", theme);
			tmpPropDef.Resolvers.Add(new DefaultThemeResolver());
			tmpPropDef.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			themeAttribute.DeclareReferences = ReferenceType.Hard;
			themeAttribute.AllowNone = false;
			themeAttribute.AllowMissingObject = false;
			tmpPropDef.Attributes = new Attribute[] { themeAttribute };
			propDefinition.Add(tmpPropDef);

			// Reuses the shared ResponsiveWebTheme definition unchanged.
			tmpPropDef = PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition;
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			tmpPropDef.DisplayName = "Set Object Theme";
			propDefinition.Add(tmpPropDef);

			// Registers, unchanged, the shared definition behind the static DefaultUXConfiguration
			// accessor.
			tmpPropDef = PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition;
			propDefinition.Add(tmpPropDef);

			// No constructor default, with DefaultWebUserExperienceResolver attached.
			// GetSmoothUXValue reads this key to decide between SMOOTH and COMPATIBLE.
			tmpPropDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			tmpPropDef.DisplayName = "Web User Experience";
			tmpPropDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(tmpPropDef);

			// Label settings follow. This boolean defaults to true, and OrderedBy below holds a
			// message key as its default.
			tmpPropDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			tmpPropDef.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            tmpPropDef.DisplayName = "OrderedBy";
            propDefinition.Add(tmpPropDef);

			// Tooltip text with a null constructor default and three per-language texts from
			// LanguageStringResolver. FreeStyleLevelHeaderTitle below is given the same three
			// texts.
			tmpPropDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			tmpPropDef.DisplayName = "GridLevelHeaderTitle";
			tmpPropDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			tmpPropDef.DisplayName = "FreeStyleLevelHeaderTitle";
			tmpPropDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(tmpPropDef);

			// An image reference for the combo action selector. It is weakly declared, excludes
			// the settings object itself, and rejects None and missing objects.
			// DefaultSelectActionInComboImageResolver is attached. The attribute values match what
			// ImageRestriction builds.
			tmpPropDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			tmpPropDef.DisplayName = "SelectActionInComboImage";
			KBObjectReferenceSettingsAttribute selectImageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			selectImageAttribute.DeclareReferences = ReferenceType.Weak;
			selectImageAttribute.SelfExclude = true;
			selectImageAttribute.AllowNone = false;
			selectImageAttribute.AllowMissingObject = false;
			tmpPropDef.Attributes = new Attribute[] { selectImageAttribute };
			tmpPropDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(tmpPropDef);

			// A message key default for the combo selector tooltip, placed in the
			// Actions\TooltipText subcategory.
			tmpPropDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			tmpPropDef.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(tmpPropDef);

			// Defaults to false in the constructor. UXConfigurationDefaultResolver is given false,
			// false and true, so only the last of its three values is true.
			tmpPropDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			tmpPropDef.DisplayName = "Add Start/End Captions In Combo Actions";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(tmpPropDef);

			// A fixed choice list of OnlyVisibleRows and AllSelectedRows, with AllSelectedRows
			// passed as the default.
			tmpPropDef = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			tmpPropDef.DisplayName = "RowSelectionScope";
			tmpPropDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			tmpPropDef.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(tmpPropDef);

			// The two selection-error settings hold message keys as their defaults, one for more
			// than one selected row and one for no rows.
			tmpPropDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			tmpPropDef.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			tmpPropDef.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			tmpPropDef.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(tmpPropDef);

			// This default includes literal double quotes around the message key, unlike the other
			// message keys in this group, so the stored text keeps the quotes.
			tmpPropDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			tmpPropDef.DisplayName = "ConfirmMessage";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			tmpPropDef.DisplayName = "ConfirmOK";
			propDefinition.Add(tmpPropDef);

			// No constructor default. The button class is one of the three values handed to
			// UXConfigurationDefaultResolver. ConfirmCancelClass below follows the same pattern
			// with different values.
			tmpPropDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			tmpPropDef.DisplayName = "ConfirmOKClass";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			tmpPropDef.DisplayName = "ConfirmCancel";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			tmpPropDef.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(tmpPropDef);

			// Popup sizing: PopUpAutoresize defaults to true, and PopUpHeight and PopUpWidth hold
			// integer defaults. No resolver is attached to any of the three.
			tmpPropDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			tmpPropDef.DisplayName = "PopUpHeight";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			tmpPropDef.DisplayName = "PopUpWidth";
			propDefinition.Add(tmpPropDef);

			// Constructor default is false, while the resolver is given true, true and false.
			// ExecuteComboActionOnClick below has the same resolver values but a true constructor
			// default.
			tmpPropDef = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			tmpPropDef.DisplayName = "Hide Search Button";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			tmpPropDef.DisplayName = "Execute Combo Action On Click";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(tmpPropDef);

			// An integer default for the image action column, with no resolver.
			tmpPropDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			tmpPropDef.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(tmpPropDef);

            // Report fonts are Font defaults edited with FontEditor and converted with
            // FontConverter, the System.Drawing editor and converter types. Each run of this
            // method creates new Font objects for all six font defaults.
            tmpPropDef = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            tmpPropDef.DisplayName = "Title Font";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            tmpPropDef.DisplayName = "NotAuthorized Font";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            tmpPropDef.DisplayName = "Filter Desc Font";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            tmpPropDef.DisplayName = "Filter Field Font";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            tmpPropDef.DisplayName = "Columns Font";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            tmpPropDef.DisplayName = "Row Field Font";
            propDefinition.Add(tmpPropDef);

            // The report label sits in its own Report\Label subcategory, with a message key as its
            // default.
            tmpPropDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            tmpPropDef.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            tmpPropDef.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(tmpPropDef);

			// Two security booleans, both defaulting to true. Both sit in the Security category.
			tmpPropDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			tmpPropDef.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			tmpPropDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			tmpPropDef.DisplayName = "UseBaseTrn";
			propDefinition.Add(tmpPropDef);

			// A message key shown when a grid has no results, stored under the Grid category.
			tmpPropDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			tmpPropDef.DisplayName = "NoResultsLabel";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			tmpPropDef.DisplayName = "RecordCountCaption";
            propDefinition.Add(tmpPropDef);

			// The ten allowed class names are kept as one comma-separated string default. This
			// class does not split the string.
			tmpPropDef = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			tmpPropDef.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(tmpPropDef);

            // Defaults to true and is also given true, true and false through
            // UXConfigurationDefaultResolver.
            tmpPropDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            tmpPropDef.DisplayName = "ShowActionsOnlyIfAvailable";
            tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(tmpPropDef);

			// Defaults to false and has no resolver, unlike ShowActionsOnlyIfAvailable just above.
			tmpPropDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			tmpPropDef.DisplayName = "UseGenexusPaging";
			propDefinition.Add(tmpPropDef);

			// A data selector reference with the same weak, self-excluding, no-None, no-missing
			// settings as the image references, but limited to DataSelector objects. It has no
			// default and no resolver.
			tmpPropDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			tmpPropDef.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute universalDataSelectorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			universalDataSelectorAttribute.DeclareReferences = ReferenceType.Weak;
			universalDataSelectorAttribute.SelfExclude = true;
			universalDataSelectorAttribute.AllowNone = false;
			universalDataSelectorAttribute.AllowMissingObject = false;
			tmpPropDef.Attributes = new Attribute[] { universalDataSelectorAttribute };
			propDefinition.Add(tmpPropDef);

			// An enum default of ResetFilters. IncludeCleanFiltersAction below defaults to false.
			tmpPropDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			tmpPropDef.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			tmpPropDef.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(tmpPropDef);

			// Defaults to true, with true, true and false given to UXConfigurationDefaultResolver,
			// the same pattern as the pagination flag below.
			tmpPropDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			tmpPropDef.DisplayName = "GenerateMessageQueueDisplayCode";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(tmpPropDef);

			// The stored key is UseNewPagination while the DisplayName is UsePaginationBar. Code
			// reading this setting must use the key, not the display text.
			tmpPropDef = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			tmpPropDef.DisplayName = "UsePaginationBar";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(tmpPropDef);

			// PageLastCaption and PageNextCaption hold HTML entity text as defaults, and both
			// attach PaginationBarVisibleResolver.
			tmpPropDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			tmpPropDef.Resolvers.Add(new PaginationBarVisibleResolver());
			tmpPropDef.DisplayName = "Page Previous Caption";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			tmpPropDef.DisplayName = "Page Next Caption";
			tmpPropDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			tmpPropDef.DisplayName = "RowsPerPage";
			propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            tmpPropDef.DisplayName = "PersistSelectedRows";
            propDefinition.Add(tmpPropDef);

			// Grid selection classes: the checkbox column, the check-all control and the container
			// holding both, each with a theme class default.
			tmpPropDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			tmpPropDef.DisplayName = "CheckBox Column Class";
			propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			tmpPropDef.DisplayName = "Check All Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			tmpPropDef.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(tmpPropDef);

			// Starts the GridSettings subcategory. GenerateGridSettings defaults to true and is
			// also given true, true and false through UXConfigurationDefaultResolver.
			tmpPropDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			tmpPropDef.DisplayName = "GenerateGridSettings";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(tmpPropDef);

			// No constructor default. GridSettingsLabelresolver is attached.
			tmpPropDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			tmpPropDef.DisplayName = "GridSettingsLabel";
			tmpPropDef.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
			tmpPropDef.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			tmpPropDef.DisplayName = "GridSettingsExpandSymbol";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
			tmpPropDef.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
			tmpPropDef.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
			tmpPropDef.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
			tmpPropDef.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(tmpPropDef);

			// The constructor default is LanviRaButton_MainAction, which is also the second of the
			// three values given to the resolver.
			tmpPropDef = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
			tmpPropDef.DisplayName = "GridSettingsSaveButtonClass";
			tmpPropDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(tmpPropDef);

			// The default is set through the DefaultValue property rather than the constructor.
			// This block sits under a top-level Responsive Web Design category, not under General.
			tmpPropDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			tmpPropDef.DisplayName = "No Skip Responsive Sizes Default";
			tmpPropDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(tmpPropDef);

			// Advanced filter settings use the Grid\Advanced Filters category, without the General
			// prefix used earlier. This flag defaults to false.
			tmpPropDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			tmpPropDef.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(tmpPropDef);

			// The start state defaults to OpenIfInUse, and
			// CollapsibleAdvancedFiltersStartStateVisibleResolver is attached.
			tmpPropDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			tmpPropDef.DisplayName = "Collapsible Advanced Filters Start State";
			tmpPropDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(tmpPropDef);

			// Passes null as the description and a message key as the default. The same pattern is
			// used for the empty-state text below.
			tmpPropDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			tmpPropDef.DisplayName = "Advanced Filters Title";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			tmpPropDef.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(tmpPropDef);

			// The class settings from here down to AdvancedFilterComboClass get their defaults
			// through DefaultValue instead of the constructor.
			tmpPropDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(tmpPropDef);

			// An image reference built with inline attribute settings identical to
			// ImageRestriction's, but with no resolver. RemoveFilterActionImage below adds
			// RemoveFilterActionImageDefaultResolver.
			tmpPropDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			KBObjectReferenceSettingsAttribute addFilterImageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			addFilterImageAttribute.DeclareReferences = ReferenceType.Weak;
			addFilterImageAttribute.SelfExclude = true;
			addFilterImageAttribute.AllowNone = false;
			addFilterImageAttribute.AllowMissingObject = false;
			tmpPropDef.Attributes = new Attribute[] { addFilterImageAttribute };
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(tmpPropDef);

			// The alternate texts for the add and remove actions have no default of their own, and
			// each is given its own resolver.
			tmpPropDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			KBObjectReferenceSettingsAttribute removeFilterImageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			removeFilterImageAttribute.DeclareReferences = ReferenceType.Weak;
			removeFilterImageAttribute.SelfExclude = true;
			removeFilterImageAttribute.AllowNone = false;
			removeFilterImageAttribute.AllowMissingObject = false;
			tmpPropDef.Attributes = new Attribute[] { removeFilterImageAttribute };
			tmpPropDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.DefaultValue = "Image_Action";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			tmpPropDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(tmpPropDef);

			// The category string is kept in a variable and reassigned at the TagsCollection
			// block. Each definition's category therefore depends on which side of that
			// reassignment it sits.
			string multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Integer setting with default 3, under the MultipleCombo category.
			tmpPropDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
			tmpPropDef.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
			tmpPropDef.DisplayName = "Allow Search In List";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
			tmpPropDef.DisplayName = "Search In List Invite Message";
			tmpPropDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
			tmpPropDef.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			tmpPropDef.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(tmpPropDef);

			// A clear-selection image reference with a null default and ImageRestriction applied.
			// Its key is the string named in ObjectReferenceNotNullVisibleResolver for the
			// alternate text below, so renaming it means changing both literals.
			tmpPropDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			tmpPropDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(tmpPropDef);
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			tmpPropDef.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			tmpPropDef.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			tmpPropDef.DisplayName = "Clear Selection Action Alternate Text";
			// The resolver is given the image setting's key as a string. It must match
			// MultipleFiltersGenerateClearSelectionActionImage exactly, and the compiler cannot
			// check that.
			tmpPropDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
			tmpPropDef.DisplayName = "Expand Label Caption";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
			tmpPropDef.DisplayName = "Main Table Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
			tmpPropDef.DisplayName = "Table Container Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
			tmpPropDef.DisplayName = "Table Filter Title Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			tmpPropDef.DisplayName = "Combo Title Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
			tmpPropDef.DisplayName = "List Container Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
			tmpPropDef.DisplayName = "List Filter Variable Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
			tmpPropDef.DisplayName = "Grid Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", null);
			tmpPropDef.DisplayName = "Table Items To Select Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
			tmpPropDef.DisplayName = "Label Item To Select Class";
			propDefinition.Add(tmpPropDef);

			// From here on, the same variable holds the TagsCollection category, so the
			// definitions below land there.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			tmpPropDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
			tmpPropDef.DisplayName = "Filter Invite Message";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
			tmpPropDef.DisplayName = "Tags Columns";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
			tmpPropDef.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(tmpPropDef);

			// An image reference with ImageRestriction and a null default.
			// AddMultipleFilterTagsActionAlternateText names this key in its resolver.
			tmpPropDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			tmpPropDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(tmpPropDef);
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			tmpPropDef.DisplayName = "Add Tag Action Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
			tmpPropDef.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
			tmpPropDef.DisplayName = "Add Tag Action AlternateText";
			// Same string link as the clear-selection pair: the resolver names
			// AddMultipleFilterTagsActionImage, which must match the key above.
			tmpPropDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
			tmpPropDef.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(tmpPropDef);

			// ImageRestriction plus a DefaultImageResolver given a fixed image name. The alternate
			// text below names this key.
			tmpPropDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
			tmpPropDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(tmpPropDef);
			tmpPropDef.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
			tmpPropDef.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			tmpPropDef.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			tmpPropDef.DisplayName = "Remove Tag Action AlternateText";
			// The resolver names RemoveMultipleFilterTagsActionImage by string, so the key above
			// must keep that exact spelling.
			tmpPropDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(tmpPropDef);

			// The default holds two class names separated by a space in one string.
			tmpPropDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			tmpPropDef.DisplayName = "Table Container Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", null);
			tmpPropDef.DisplayName = "Table Grid Container Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
			tmpPropDef.DisplayName = "Grid Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
			tmpPropDef.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", null);
			tmpPropDef.DisplayName = "Table All Items Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
			tmpPropDef.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
			tmpPropDef.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
			tmpPropDef.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			tmpPropDef.DisplayName = "Items To Select Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
			tmpPropDef.DisplayName = "Tags Variable Class";
			propDefinition.Add(tmpPropDef);

			#region DateRangeFilters

			// Date range filter settings. UseDateRangeFiltersInGridGeneration defaults to true.
			tmpPropDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			tmpPropDef.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(tmpPropDef);

			// The value is a DefaultSemanticDateRangeSetCollection, edited by a designer editor
			// named only by a string type name, so renaming that editor type is not caught at
			// compile time. Its per-language defaults come from resources in Spanish, English,
			// Portuguese order.
			tmpPropDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			tmpPropDef.DisplayName = "Default Semantic Date Ranges";
			tmpPropDef.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			tmpPropDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			tmpPropDef.DisplayName = "Main Table Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			tmpPropDef.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			tmpPropDef.DisplayName = "Separator Class";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			tmpPropDef.DisplayName = "Separator Text";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			tmpPropDef.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(tmpPropDef);

			// The manual range defaults are expression text stored as written. They are separate
			// keys from DefaultDateFrom and DefaultDateTo in the Filters group.
			tmpPropDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			tmpPropDef.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			tmpPropDef.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(tmpPropDef);

			#endregion

			// Order settings. Server-side header sorting defaults to true, and showing the Order
			// by combobox for simple orders defaults to false.
			tmpPropDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			tmpPropDef.DisplayName = "GenerateColumnHeaderSortingInServer";
 			propDefinition.Add(tmpPropDef);

			tmpPropDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			tmpPropDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(tmpPropDef);

            // The key string is ActivateSortablePropery exactly as spelled here, and readers must
            // use that spelling. The DisplayName shows different text, and
            // ActivateSortablePropertyVisibleResolver is attached.
            tmpPropDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			tmpPropDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			tmpPropDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(tmpPropDef);

            #region Orders Attributes
            // Default caption keys, one ascending/descending pair per attribute type. The
            // descriptions state that <AttDescription> is replaced with the order attribute's
            // description; this method only stores the text.
            tmpPropDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(tmpPropDef);

            tmpPropDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(tmpPropDef);
            #endregion

			// Empty category and description and no default. GenerateListProgramsResolver is
			// attached.
			tmpPropDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			tmpPropDef.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(tmpPropDef);

			// The generic filter template, with <attName> and <varName> placeholders. Unlike
			// StringSearch, its expression text wraps the variable in percent signs.
			tmpPropDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(tmpPropDef);

			// Hides the inherited Name and Description entries with InvisibleResolver.
			// GetPropDefinition must find both, which holds only because the base call runs at the
			// top of this method.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Maps WebUserExperience to a text flag. Smooth gives SMOOTH, and any other value read
			// for that key gives COMPATIBLE.
			return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth
				? "SMOOTH"
				: "COMPATIBLE";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			// True only when GetSmoothUXValue returns SMOOTH, which happens exactly when
			// WebUserExperience reads as Smooth. For example, any other enum value yields
			// COMPATIBLE and so false.
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Gives a definition an image-only reference setting: references are weakly declared, the
		/// settings object itself is excluded, and None and missing objects are rejected. It
		/// replaces definition.Attributes with a one-element array, so any attributes set earlier
		/// on that definition are dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = ReferenceType.Weak;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;

			definition.Attributes = new Attribute[] { imageAttribute };
		}

		/// <summary>
		/// The holder type behind the static instance field. Its Get override decides how a model's
		/// settings object is found, normalized or created.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				SELDAZOGeneralSettings settingsObject = null;

				// A null key skips the load. The as cast also yields null when the stored object
				// is not a SELDAZOGeneralSettings, so both cases reach the creation branch.
				EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
				if (key != null)
					settingsObject = KBObject.Get(model, key) as SELDAZOGeneralSettings;

				// Computed before the null check. A model with no KBVersion is treated as not
				// frozen.
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

				// Both a missing key and a failed cast end here with a new object for the model.
				// Get does not save that object.
				if (settingsObject == null)
					return new SELDAZOGeneralSettings(model);

				// Normalizes the loaded object's Guid to the fixed one. When the version is not
				// frozen, it saves with ForceSave. When the version is frozen, the Guid is changed
				// in memory only.
				if (!settingsObject.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					settingsObject.Guid = _GeneralSettingsObjectGUID;
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						savePreferences.ForceSave = true;
						settingsObject.Save(savePreferences);
					}
				}

				// Returns the loaded object, whose Guid now equals the fixed value whether or not
				// it was saved.
				return settingsObject;
			}
		}
	}
}
