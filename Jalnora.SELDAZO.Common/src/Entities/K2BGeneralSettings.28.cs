/*
 * Holds the generator settings for each model as a single knowledge-base object and exposes them
 * to the rest of the program. A private nested cache subclass finds the object in a model by a
 * fixed GUID. When none is found it builds a new one, and when a found object has a different Guid
 * it realigns and force-saves it, unless the model's KB version is frozen. Static accessors read
 * and write named properties on the cache's current instance, so their string keys must match the
 * names registered in ExtendObjectPropertyDefinition. That method defines each setting with its
 * path, default, display name, resolvers and reference rules.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.MODEL;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings",
			ObjectTypeFlags.DoNotPurge | ObjectTypeFlags.NoSecurity
											  |  ObjectTypeFlags.NoLocation
											  | ObjectTypeFlags.NoDependFiles
		)]
    [Guid("75A2B955-749A-3F29-99E0-AEC666F802A2")]
	public partial class K2BGeneralSettings : Jalnora.Architecture.Common.Objects.KBObject
	{
		/// <summary>
		/// Fixed identity of the settings object. The nested cache looks up the model's key with
		/// this GUID, and when a found object carries a different Guid it assigns this value to it
		/// before saving. The field is public, static and writable, so a change to it changes which
		/// object every later lookup finds.
		/// </summary>
		public static Guid _GeneralSettingsObjectGUID = new Guid("BC393282-EDD3-4C6D-AF0B-AB8F4D28BE42");

		/// <summary>
		/// Shared cache behind all static accessors. It is built as the nested settings type, so
		/// calls to Get(model) through it run the override below, which finds, creates or realigns
		/// the object for a model.
		/// </summary>
		private static SingleInstanceObject<K2BGeneralSettings> instance = new settings();

		/// <summary>
		/// Exposes the same cache object, so callers can request settings for a model other than
		/// the current one through its Get method.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache { [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return instance; } }

        /// <summary>
        /// Every static setting accessor in this class goes through this property. They always act
        /// on the cache's current instance and never on another model's settings; code working with
        /// another model must call GetK2BGeneralSettings and use the returned object's property
        /// methods.
        /// </summary>
        public static K2BGeneralSettings Instance { [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return instance.Instance; } }

        /// <summary>
        /// Compares the model with Context.Model using == to choose between the cached current
        /// instance and a lookup for this call. For example, with two models open, passing the
        /// active one returns Instance, while passing the other runs the nested Get, which repeats
        /// the key lookup on every call and may save the object.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == Context.Model)
                return Instance;
			return instance.Get(model);
		}

		/// <summary>
		/// Reads and writes through the typed DefaultUxConfigurationProperty wrapper. Its
		/// definition is registered unchanged in ExtendObjectPropertyDefinition, so this accessor
		/// and the property definitions share one source.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration 
		{	
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Stored under the key TransactionDescriptionsLayout, which differs from this property's
		/// name and must match the definition in ExtendObjectPropertyDefinition. That definition is
		/// string-typed, so the setter writes value.ToString() and the getter converts the stored
		/// text back with Property&lt;DescriptionLayoutValue&gt;.ConvertTo. A value whose ToString
		/// gives Left is stored as the text Left, one of the two choices the definition offers.
		/// </summary>
		public static  DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Same string round trip as TransactionDescriptionLayout, under the key
		/// FiltersDescriptionsLayout. Its definition offers the same Left and Top choices and the
		/// same UX default triple.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Unlike the layout accessors, the setter stores the bool itself, which matches the
		/// bool-typed definition whose default is true. The getter still passes the stored object
		/// through Property&lt;bool&gt;.ConvertTo.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set	{ Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The definition is typed as GridActionsVisibility, so the enum value is stored directly
		/// rather than as text. That definition declares a null default and has a
		/// GridActionsVisibilityResolver attached.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Backed by a bool definition whose declared default is false.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Uses the typed GeneratePanelTitlesProperty wrapper. Its definition is the first one
		/// registered in ExtendObjectPropertyDefinition, with only its description replaced.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Holds a weak, image-only reference, as ImageRestriction sets on its definition. The
		/// referenced image's name is read through CollapsibleOpenImageName.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Resolves the stored reference's EntityKey in the instance's model and returns that
		/// object's Name. Nothing here checks for an empty reference or a missing object, so the
		/// property must point at an image that exists in the model.
		/// </summary>
		public static string CollapsibleOpenImageName { [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; } }

		/// <summary>
		/// Theme class names are stored as plain strings, and the setters store whatever text is
		/// given. Their defaults are declared in ExtendObjectPropertyDefinition under
		/// General\Appearance.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Default LanviRaTable_ComponentContainer. The collapsed variant above has its own key, so
		/// the two class names are set independently.
		/// </summary>
		public static string ComponentContainerClass
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Default LanviRaImage_ComponentIcon, declared next to the container classes.
		/// </summary>
		public static string ComponentIconClass
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage with the same image restriction. Its default comes
		/// from an ImageResolver given a different image name.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			[MethodImplAttribute(MethodImplOptions.NoInlining)]set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to the collapse image reference, so it
		/// likewise needs the referenced object to exist.
		/// </summary>
		public static string  CollapsibleCollapseImageName { [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; } }

		/// <summary>
		/// Builds a Version from this assembly's informational version attribute. It takes element
		/// [0] of the attribute array, so it throws when the assembly has no such attribute, and
		/// new Version throws FormatException for text with a suffix. For example, 3.4.1 gives
		/// Major 3, Minor 4, Build 1 and Revision -1, while 3.4.1-beta fails to parse.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]private Version GetLanviRaVersion()
		{
			var info = typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute;
            return new Version(info.InformationalVersion);
		}

		/// <summary>
		/// Registers every setting this object adds to the base definitions. Each block builds a
		/// PropDefinition from a key, a type, a backslash-separated path, a text argument and an
		/// optional default. It may then set a display name, converter, editor, resolvers or
		/// reference attributes before adding it. The key is the string GetPropertyValue and
		/// SetPropertyValue use, so renaming a key here without changing the accessors leaves them
		/// reading a name with no definition.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs first so the inherited definitions, including Name and Description hidden at
			// the end, are in the collection before this method adds to it and looks them up.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// Reused for the three non-image object-reference settings. Each of those blocks
			// assigns a fresh attribute before configuring it, so no flags carry over between
			// properties.
			KBObjectReferenceSettingsAttribute attr;

			// The wrapper supplies the definition, and only its description is replaced with a
			// text from Messages.
			PropDefinition definition = GeneratePanelTitlesProperty.PropertyDefinition;
			definition.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(definition);

			// Bool with default false, read by the static GenerateRecordCountTextblock accessor.
			// The null third argument leaves it without the path most other settings get.
			definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", defaultValue: false);
			definition.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(definition);

			// No default is given. A GridActionsVisibilityResolver is attached, and the static
			// accessor stores enum values under this key.
			definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			definition.Resolvers.Add(new GridActionsVisibilityResolver());
			definition.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(definition);

			// On by default; unlike its neighbours, it gets no DisplayName assignment.
			definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", defaultValue: true);
			propDefinition.Add(definition);

			// Shown as Generate Autolinks In Transactions, although the key is
			// GenerateAutoLinksInTransaction.
			definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", defaultValue: true);
			definition.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(definition);

			// StandardValuesConverter and BasicValuesResolver limit this string setting to Left or
			// Top, which the static TransactionDescriptionLayout accessor converts to and from
			// DescriptionLayoutValue. UXConfigurationDefaultResolver receives the three defaults
			// Top, Left and Left, the same triple FiltersDescriptionsLayout gets later. Changing
			// one triple without the other makes the two layouts diverge.
			definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			// ImageRestriction replaces the attributes with weak, image-only reference settings.
			// The ImageResolver added afterwards goes into the separate Resolvers collection, so
			// ImageRestriction does not remove it.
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

			// Default class names for the component icon, container and collapsed container; the
			// static accessors of the same names read these keys.
			definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", defaultValue: "LanviRaImage_ComponentIcon");
			definition.DisplayName = "Component Icon Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", defaultValue: "LanviRaTable_ComponentContainer");
			definition.DisplayName = "Component Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", defaultValue: "LanviRaTable_CollapsedComponentContainer");
			definition.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(definition);

			// Date and date-time filters are two separate bool switches, both on by default.
			definition = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", defaultValue: true);
			definition.DisplayName = "Generate Date Filters";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", defaultValue: true);
			definition.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(definition);

			// LanguageStringResolver takes Spanish, English and Portuguese text in that order, as
			// the Resources arguments used for DefaultSemanticDateRanges show. Here the third text
			// repeats the first.
			definition = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			definition.DisplayName = "Label Date From";
			propDefinition.Add(definition);

			// Same three-language pattern, with a text for each language.
			definition = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			definition.DisplayName = "Label Date To";
			definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(definition);

			// Stores the expression text ServerDate() - 30 as a string; nothing here evaluates it.
			definition = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", defaultValue: "ServerDate() - 30");
			definition.DisplayName = "Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", defaultValue: "ServerDate()");
			definition.DisplayName = "Default Date To";
			propDefinition.Add(definition);

			// Choices are limited to Right and Bottom, and the default is Right.
			definition = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", defaultValue: "Right");
			definition.DisplayName = "Search Button Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(definition);

			// Filter condition template, kept verbatim with <attName> and &<varName> placeholders.
			// For attribute CustomerName and variable Search, plain substitution gives
			// CustomerName like &Search. GenericFilterStringSearchTemplate near the end instead
			// wraps the variable in % signs.
			definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", defaultValue: "<attName> like &<varName>");
			definition.DisplayName = "String Search";
			propDefinition.Add(definition);

			// Mirror of TransactionDescriptionsLayout for filters, read by the static
			// FilterDescriptionLayout accessor.
			definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			// Optional procedure reference. The attribute allows only procedures, declares a hard
			// reference, lets the value be none and rejects missing objects. The default is null,
			// and DefaultSummaryGeneratorResolver is attached.
			definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", defaultValue: null);
			definition.DisplayName = "Default Summary Generator";
			definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			attr.DeclareReferences = ReferenceType.Hard;
			attr.AllowNone = true;
			attr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { attr };
			propDefinition.Add(definition);

			// Enum-typed with default Tags and no display name of its own.
			definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", defaultValue: FilterSummaryRender_Enum.Tags);
			propDefinition.Add(definition);

			// Default is the literal text K2BT_FilterSummaryEmptyState, stored as given, like the
			// other K2BT_ defaults in this method.
			definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", defaultValue: "K2BT_FilterSummaryEmptyState");
			definition.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(definition);

			// Key read and written by the static IncludeGenericFilter accessor; default true.
			definition = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", defaultValue: true);
			definition.DisplayName = "Include Generic Filter";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", defaultValue: "K2BT_GenericFilterInviteMessage");
			definition.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", defaultValue: "K2BT_GenericFilterReportLabel");
			definition.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(definition);

			// Theme reference whose default is an empty KBObjectReference, with AllowNone false.
			// Only Theme objects are allowed, the reference is hard, DefaultThemeResolver is
			// attached, and the display name is WebTheme.
			definition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultValue: new KBObjectReference());
			definition.Resolvers.Add(new DefaultThemeResolver());
			definition.DisplayName = "WebTheme";
			attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			attr.DeclareReferences = ReferenceType.Hard;
			attr.AllowNone = false;
			attr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { attr };
			propDefinition.Add(definition);

			// The wrapper definition is added as is, unlike GeneratePanelTitles, whose description
			// is replaced.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			definition = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", defaultValue: true);
			definition.DisplayName = "Set Object Theme";
			propDefinition.Add(definition);

			// Backs the static DefaultUXConfiguration accessor through its wrapper.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// No default; DefaultWebUserExperienceResolver is attached. GetSmoothUXValue reads
			// this key to choose between SMOOTH and COMPATIBLE.
			definition = new PropDefinition("WebUserExperience", typeof(WebUserExperience_Enum), @"\General\UX", "");
			definition.DisplayName = "Web User Experience";
			definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(definition);

			// On by default; the display name repeats the text argument.
			definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", defaultValue: true);
			definition.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(definition);

			definition = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", defaultValue: "K2BT_OrderedBy");
			definition.DisplayName = "OrderedBy";
			propDefinition.Add(definition);

			// Tooltip texts in Spanish, English and Portuguese. The FreeStyle variant below uses
			// the same texts under its own key.
			definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			definition.DisplayName = "GridLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			definition.DisplayName = "FreeStyleLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			// Image-restricted like the other image settings, with
			// DefaultSelectActionInComboImageResolver attached and no default.
			definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			definition.DisplayName = "SelectActionInComboImage";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", defaultValue: "K2BT_ComboActionSelectorTooltip");
			definition.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(definition);

			// Default false, while the UX resolver gets false, false and true, so only the third
			// candidate differs from the declared default.
			definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", defaultValue: false);
			definition.DisplayName = "Add Start/End Captions In Combo Actions";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(definition);

			// Choices are OnlyVisibleRows and AllSelectedRows, and the default is AllSelectedRows.
			definition = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", defaultValue: "AllSelectedRows");
			definition.DisplayName = "RowSelectionScope";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", defaultValue: "K2BT_MoreThanOneRowSelectedError");
			definition.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", defaultValue: "K2BT_NoRowsSelectedError");
			definition.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", defaultValue: true);
			definition.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(definition);

			// Unlike ConfirmOK and ConfirmCancel, this default includes double-quote characters
			// around K2BT_AreYouSure, so the stored text is a quoted literal.
			definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", defaultValue: "\"K2BT_AreYouSure\"");
			definition.DisplayName = "ConfirmMessage";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", defaultValue: "K2BT_ConfirmOk");
			definition.DisplayName = "ConfirmOK";
			propDefinition.Add(definition);

			// Default null, with a resolver given three class names. ConfirmCancelClass below
			// follows the same pattern with its own triple.
			definition = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", defaultValue: null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			definition.DisplayName = "ConfirmOKClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", defaultValue: "K2BT_ConfirmCancel");
			definition.DisplayName = "ConfirmCancel";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", defaultValue: null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			definition.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(definition);

			// Pop-up sizing: autoresize is on by default, and the int defaults are height 430 and
			// width 650.
			definition = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", defaultValue: true);
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", defaultValue: 430);
			definition.DisplayName = "PopUpHeight";
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", defaultValue: 650);
			definition.DisplayName = "PopUpWidth";
			propDefinition.Add(definition);

			// Default false, but the resolver triple true, true, false differs from it in the
			// first two candidates. ExecuteComboActionOnClick below uses the same triple with
			// default true.
			definition = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", defaultValue: false);
			definition.DisplayName = "Hide Search Button";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", defaultValue: true);
			definition.DisplayName = "Execute Combo Action On Click";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Int column width, default 20.
			definition = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", defaultValue: 20);
			definition.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(definition);

			// Each report font definition builds its default Font from the generic monospace
			// family: 26 pt bold for the title, 20 pt bold for not-authorized, and 8 pt for the
			// rest, bold for filter descriptions and columns. Each names FontEditor and
			// FontConverter as its editor and converter types. New Font objects are created on
			// every call of this method.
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

			// Message default under the Report\Label path.
			definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", defaultValue: "K2BT_NotAuthorizedToViewReport");
			definition.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(definition);

			// Int spacing between report columns, default 8.
			definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", defaultValue: 8);
			definition.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(definition);

			// Two security switches stored as bools, both on by default.
			definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", defaultValue: true);
			definition.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(definition);

			definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", defaultValue: true);
			definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(definition);

			definition = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", defaultValue: true);
			definition.DisplayName = "UseBaseTrn";
			propDefinition.Add(definition);

			definition = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", defaultValue: "K2BT_NoResultsFound");
			definition.DisplayName = "NoResultsLabel";
			propDefinition.Add(definition);

			// Its text argument comes from Messages.RecordCountCaptionHelper rather than a
			// literal.
			definition = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, defaultValue: "K2BT_RecordCountCaption");
			definition.DisplayName = "RecordCountCaption";
			propDefinition.Add(definition);

			// One comma-separated string of ten class names. A consumer splitting on commas gets
			// Column_OK through Column_Yellow, and adding a class means extending this single
			// text.
			definition = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", defaultValue: "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			definition.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(definition);

			// On by default, with the true, true, false resolver triple used by several
			// UX-dependent switches.
			definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", defaultValue: true);
			definition.DisplayName = "ShowActionsOnlyIfAvailable";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", defaultValue: false);
			definition.DisplayName = "UseGenexusPaging";
			propDefinition.Add(definition);

			// Data selector reference: weak, self-excluding, none not allowed, missing objects
			// rejected, and no default.
			definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			definition.DisplayName = "UniversalDefaultDataSelector";
			attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			attr.DeclareReferences = ReferenceType.Weak;
			attr.SelfExclude = true;
			attr.AllowNone = false;
			attr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { attr };
			propDefinition.Add(definition);

			// Enum default ResetFilters. IncludeCleanFiltersAction below controls whether the
			// action is generated at all and is off by default.
			definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", defaultValue: CleanFiltersActionBehavior_Enum.ResetFilters);
			definition.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(definition);

			definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", defaultValue: false);
			definition.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(definition);

			// Uses the true, true, false resolver triple.
			definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", defaultValue: true);
			definition.DisplayName = "GenerateMessageQueueDisplayCode";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Key UseNewPagination is shown as UsePaginationBar. The two caption settings below
			// attach PaginationBarVisibleResolver.
			definition = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", defaultValue: true);
			definition.DisplayName = "UsePaginationBar";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Key PageLastCaption is shown as Page Previous Caption. Its default is the HTML
			// entity &laquo;, a left double angle quote, and the next caption uses &raquo;.
			definition = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", defaultValue: "&laquo;");
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			definition.DisplayName = "Page Previous Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", defaultValue: "&raquo;");
			definition.DisplayName = "Page Next Caption";
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(definition);

			// Bool, default true, with no display name.
			definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", defaultValue: true);
			propDefinition.Add(definition);

			definition = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", defaultValue: "K2BT_RowsPerPage");
			definition.DisplayName = "RowsPerPage";
			propDefinition.Add(definition);

			// Uses a constructor overload that takes one more text argument before the default.
			definition = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", defaultValue: true);
			definition.DisplayName = "PersistSelectedRows";
			propDefinition.Add(definition);

			// Default theme class names for the checkbox column, the check-all control and their
			// container.
			definition = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", defaultValue: "LanviRaCheckBoxColumn");
			definition.DisplayName = "CheckBox Column Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", defaultValue: "LanviRa_CheckAllGrid");
			definition.DisplayName = "Check All Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", defaultValue: "LanviRaTable_GridContainer");
			definition.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(definition);

			// Grid settings switch, on by default, with the true, true, false UX triple.
			definition = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", defaultValue: true);
			definition.DisplayName = "GenerateGridSettings";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// No default; GridSettingsLabelresolver is attached.
			definition = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			definition.DisplayName = "GridSettingsLabel";
			definition.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", defaultValue: "K2BT_GridSettingsSaveLabel");
			definition.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			definition.DisplayName = "GridSettingsExpandSymbol";
			// The resolver gets an empty text, the HTML entity &#x25BC; (a down-pointing triangle)
			// and another empty text. No default is declared.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(definition);

			// Theme class defaults for the parts of the grid settings menu, each stored as a plain
			// string.
			definition = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", defaultValue: "LanviRaTable_GridSettingsContainer");
			definition.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", defaultValue: "LanviRaTextBlock_GridSettingsTitle");
			definition.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", defaultValue: "LanviRaTable_GridSettings");
			definition.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", defaultValue: "LanviRaTable_GridSettingsContent");
			definition.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", defaultValue: "LanviRaButton_MainAction");
			definition.DisplayName = "GridSettingsSaveButtonClass";
			// The declared default LanviRaButton_MainAction equals the resolver's second
			// candidate; the first candidate is LanviRaButton_MinimalAction.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(definition);

			// The default is assigned through the DefaultValue property after construction, not
			// through a constructor argument. The path starts with \Responsive Web Design rather
			// than \General.
			definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			definition.DisplayName = "No Skip Responsive Sizes Default";
			definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(definition);

			// Off by default. The start-state setting below defaults to OpenIfInUse and has
			// CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
			definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", defaultValue: false);
			definition.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(definition);

			definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", defaultValue: CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			definition.DisplayName = "Collapsible Advanced Filters Start State";
			definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(definition);

			// Null text argument; the default message text is the only content given.
			definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersTitle");
			definition.DisplayName = "Advanced Filters Title";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersEmptyState");
			definition.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(definition);

			// Class defaults are set through the DefaultValue property after construction, as with
			// NoSkipResponsiveSizesDefault.
			definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			definition.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(definition);

			// The empty-item text and the add caption and tooltip default to message texts; the
			// tooltip reuses the caption's text.
			definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// Image-restricted, with no resolver and no default, unlike RemoveFilterActionImage,
			// which gets RemoveFilterActionImageDefaultResolver.
			definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// Alternate text has no default; AddFilterActionAlternateTextResolver is attached.
			definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(definition);
			definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(definition);

			// Default class Image_Action, set through DefaultValue after construction.
			definition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Image_Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, defaultValue: "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			// Int, default 3 summary items.
			definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: 3);
			definition.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(definition);

			// Search in the list is on by default.
			definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: true);
			definition.DisplayName = "Allow Search In List";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
			definition.DisplayName = "Search In List Invite Message";
			definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: true);
			definition.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, defaultValue: "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(definition);

			// Clear-selection image for the multiple combo, image-restricted with a null default.
			// Its key starts with MultipleFilters, while the class, tooltip and alternate-text
			// keys below start with MultipleFilter.
			definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: null);
			definition.DisplayName = "Clear Selection Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: "LanviRaButton_FlatAction");
			definition.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, defaultValue: "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(definition);

			// ObjectReferenceNotNullVisibleResolver gets the image key as a string, which must
			// match the image definition's key exactly.
			// MultipleFiltersGenerateClearSelectionActionImage refers to the image defined above.
			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, defaultValue: "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Alternate Text";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(definition);

			// Default is HTML entity text for a down-pointing triangle, stored as written.
			definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "&#x25BC");
			definition.DisplayName = "Expand Label Caption";
			propDefinition.Add(definition);

			// Theme class defaults for the parts of the multiple combo filter; those with a null
			// default carry no class.
			definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "LanviRaTable_MultipleComboMainTable");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: "LanviRaTable_MultipleComboContainer");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "K2BT_MultipleComboFilterContainer");
			definition.DisplayName = "Table Filter Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "LanviRaTextBlock_MultipleComboTitle");
			definition.DisplayName = "Combo Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "LanviRaMultipleFilterListContainer");
			definition.DisplayName = "List Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", defaultValue: "LanviRa_FilterAttributeInCombo");
			definition.DisplayName = "List Filter Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "FreeStyleGrid_WPB");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: null);
			definition.DisplayName = "Table Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", defaultValue: "AttributeInMultipleCombo_Filter");
			definition.DisplayName = "Label Item To Select Class";
			propDefinition.Add(definition);

			// Settings for the tags-collection filter follow, starting with the invite message
			// default.
			definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, defaultValue: "K2BT_MultipleFilterSelect");
			definition.DisplayName = "Filter Invite Message";
			propDefinition.Add(definition);

			// Int, default 2 tag columns.
			definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: 2);
			definition.DisplayName = "Tags Columns";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, defaultValue: "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(definition);

			// Add-tag image, image-restricted with a null default. The alternate text in this
			// group is tied to it by key.
			definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: null);
			definition.DisplayName = "Add Tag Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaButton_FlatAction");
			definition.DisplayName = "Add Tag Action Class";
			propDefinition.Add(definition);

			// The text K2BT_MultipleFilterAdd is passed as the fourth positional argument, and no
			// default is named.
			definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(definition);

			// The resolver is bound to AddMultipleFilterTagsActionImage by that exact key.
			definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "");
			definition.DisplayName = "Add Tag Action AlternateText";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "");
			definition.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(definition);

			// Image-restricted, with DefaultImageResolver given the image name K2BActionTagRemove.
			definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "");
			definition.DisplayName = "Remove Tag Action Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaTagAction_Remove");
			definition.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, defaultValue: "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(definition);

			// Bound by key to RemoveMultipleFilterTagsActionImage.
			definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, defaultValue: "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action AlternateText";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			// Default holds two class names separated by a space.
			definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: null);
			definition.DisplayName = "Table Grid Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "FreeStyleGrid");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaTagsCollectionContainer");
			definition.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: null);
			definition.DisplayName = "Table All Items Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaTable_FilterTag");
			definition.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaAttribute_TagDescription");
			definition.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaAttribute_Invisible");
			definition.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "K2BT_TagsCollectionFilter_SelectContainer");
			definition.DisplayName = "Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", defaultValue: "LanviRaAttribute_BorderlessFilter");
			definition.DisplayName = "Tags Variable Class";
			propDefinition.Add(definition);

			// Date range filters in grid generation are on by default.
			definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", defaultValue: true);
			definition.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(definition);

			// Collection-typed setting whose editor is named by a full type-name string, so the
			// editor is located by exactly this name. The per-language default texts come from
			// Resources in Spanish, English, Portuguese order.
			definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			definition.DisplayName = "Default Semantic Date Ranges";
			definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", defaultValue: "LanviRaTable_SideTextContainer");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", defaultValue: "");
			definition.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(definition);

			// Separator class SideLabel; the separator text below defaults to a hyphen.
			definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", defaultValue: "SideLabel");
			definition.DisplayName = "Separator Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", defaultValue: "-");
			definition.DisplayName = "Separator Text";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, defaultValue: "K2BT_DateFilterOther");
			definition.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(definition);

			// The lower-case expressions serverdate() - 30 and servernow() are stored verbatim,
			// unlike the General\Filters defaults ServerDate() - 30 and ServerDate().
			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", defaultValue: "serverdate() - 30");
			definition.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", defaultValue: "servernow()");
			definition.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(definition);

			// Server-side sorting from column headers is on by default; the simple-orders switch
			// below is off.
			definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", defaultValue: true);
			definition.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(definition);

			definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", defaultValue: false);
			definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(definition);

			// The key keeps the spelling ActivateSortablePropery, which every reader of this
			// setting must use. ActivateSortablePropertyVisibleResolver is attached, and the
			// default is false.
			definition = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", defaultValue: false);
			definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
			definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(definition);

			// Ascending and descending caption defaults for each attribute kind. Their text says
			// <AttDescription> in the caption is replaced with the attribute description. No
			// display names are set.
			definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", defaultValue: "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);
			definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", defaultValue: "K2BT_NumericOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", defaultValue: "K2BT_CharacterOrderAsc");
			propDefinition.Add(definition);
			definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", defaultValue: "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.",defaultValue: "K2BT_DateOrderAsc");
			propDefinition.Add(definition);
			definition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.",  defaultValue: "K2BT_DateOrderDesc");
			propDefinition.Add(definition);

			// Other types reuse existing texts: ascending takes K2BT_NumericOrderAsc and
			// descending takes K2BT_CharacterOrderDesc.
			definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", defaultValue: "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);
			definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", defaultValue: "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			// Empty path and text with no default; GenerateListProgramsResolver is attached.
			definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			definition.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(definition);

			// Template with escaped quotes under the Filters path, outside General. For attribute
			// CustomerName and variable Search, plain substitution gives CustomerName like "%" +
			// &Search + "%".
			definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", defaultValue: "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(definition);

			// Hides the inherited Name and Description entries by attaching InvisibleResolver.
			// GetPropDefinition's result is used directly, so the base call at the top must have
			// defined both.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Reads WebUserExperience from this object, not from the static Instance. It maps Smooth
		/// to SMOOTH and any other value to COMPATIBLE, comparing against the fully qualified WBP
		/// enum type.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
				return "SMOOTH";
			return "COMPATIBLE";
		}

		/// <summary>
		/// True only when GetSmoothUXValue returns SMOOTH.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Assigns a new one-element Attributes array, replacing any attributes already on the
		/// definition, so later attribute assignments would replace it in turn; resolvers are
		/// untouched. The settings allow only Image objects, declare a weak reference, exclude this
		/// object, disallow none and reject missing objects.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attr.DeclareReferences = ReferenceType.Weak;
			attr.SelfExclude = true;
			attr.AllowNone = false;
			attr.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { attr };
		}

		/// <summary>
		/// Cache subclass whose Get finds or creates the settings object for a given model.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Looks up the model key for the fixed GUID and loads it. A missing key, or an object
			/// of another type, leaves null; a newly constructed settings object for the model is
			/// then returned without being saved here. A found object whose Guid differs gets the
			/// fixed GUID and, unless the KB version is frozen, is saved with ForceSave.
			/// </summary>
			[MethodImplAttribute(MethodImplOptions.NoInlining)]public override K2BGeneralSettings Get(KBModel model)
			{
				K2BGeneralSettings result = null;
				// GetKey is called twice with the same arguments: once to test for null and once
				// to load.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
					result = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;

				// A model with no KBVersion counts as not frozen, so saving is allowed.
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

				// Returns before the Guid check, so this method never saves a newly constructed
				// object.
				if (result == null)
					return new K2BGeneralSettings(model);

				if (!result.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					// The Guid is assigned in memory whether or not the version is frozen; with a
					// frozen version the change is not saved.
					result.Guid = _GeneralSettingsObjectGUID;
					var preferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						// ForceSave is set on the preferences passed to Save for the Guid change.
						preferences.ForceSave = true;
						result.Save(preferences);
					}
				}
				// Returns the loaded object, with its Guid realigned if it differed.
				return result;
			}
		}
	}
}
