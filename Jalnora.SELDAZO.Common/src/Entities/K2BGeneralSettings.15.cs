/*
 * Defines a knowledge-base object that holds model-wide settings for generated objects and exposes
 * many of them as typed properties. A nested SingleInstanceObject subclass finds the settings
 * object in a model by a fixed GUID. If nothing usable is found it returns a new, unsaved object;
 * if the object found has a different Guid, it stamps the fixed GUID on it and force-saves it
 * unless the KB version is frozen. Static accessors read and write through Instance, the context
 * model's object, using string keys, and ExtendObjectPropertyDefinition registers those keys with
 * types, categories, defaults, resolvers and reference restrictions, so the two must use identical
 * key strings. GetSmoothUXValue and HasSmoothUX derive a UX mode from the registered
 * WebUserExperience property.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Architecture.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.ConfigurableUX.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Resolvers;
using System.Collections.Generic;
using System.Reflection;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ConfigurableUX.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ConfigurableUX.Common.Resolvers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ConfigurableUX.Common.Entities;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyHelpers;
using Artech.Genexus.Common.Collections;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Fixed GUID used to look up the settings object in any model. settings.Get also writes it
		/// onto a found object whose own Guid differs. It is a separate value from the Guid
		/// attribute placed on the class itself.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID;

		/// <summary>
		/// Holds the private settings subclass defined at the bottom of this class. Its Instance
		/// property and Get(model) method are the only ways the accessors below reach a settings
		/// object, and every static accessor goes through Instance.
		/// </summary>
		private static readonly SingleInstanceObject<K2BGeneralSettings> instance;

        /// <summary>
        /// Assigns both static fields once, before any static member of the class is used.
        /// settings.Get reads _GeneralSettingsObjectGUID only when it is called, not when the
        /// holder is constructed, so the GUID is always set before any lookup runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		static K2BGeneralSettings()
		{
			_GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			instance = new settings();
		}

        /// <summary>
        /// Returns the same holder object that the static constructor created, on every call.
        /// Callers can use it to call Get for a specific model or to read Instance themselves.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Settings object for the current context model, taken from the holder's Instance
		/// property. All static properties in this class read or write this object, so they never
		/// touch the settings of another model; use GetK2BGeneralSettings(model) for that.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return instance.Instance;
			}
		}

        /// <summary>
        /// Returns the settings for any model. When model equals Context.Model (compared with ==),
        /// it reuses Instance. Otherwise it calls Get on the holder, which runs the lookup in
        /// settings.Get and can return a new, unsaved object when the model has no settings object.
        /// A null model takes the second branch unless Context.Model is also null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == Context.Model)
			{
				return Instance;
			}
			else
			{
				return instance.Get(model);
			}
		}

		/// <summary>
		/// Static wrapper over DefaultUxConfigurationProperty, whose shared definition is added
		/// next to the theme entries in ExtendObjectPropertyDefinition. Both get and set act on
		/// Instance, so the value always belongs to the context model.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return DefaultUxConfigurationProperty.Instance.GetValue(Instance);
			}
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
			}
		}

		/// <summary>
		/// Reads the key "TransactionDescriptionsLayout" (plural), the name registered with the
		/// Left/Top choices. This property's name is singular, so search by the key string when
		/// renaming either side. Property&lt;DescriptionLayoutValue&gt;.ConvertTo turns the raw
		/// stored value into the typed result.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			// Stores value.ToString() instead of the value because the key is registered with type
			// string. The stored text is whatever ToString returns (for an enum, the member name),
			// and it matches one of the offered choices only when that text is "Left" or "Top".
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}
		
		/// <summary>
		/// Same pattern as TransactionDescriptionLayout but on the key "FiltersDescriptionsLayout".
		/// That key is registered in the filters category with the same Left/Top values and the
		/// same three UX candidate defaults.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Backed by "IncludeGenericFilter", registered as a bool defaulting to true. Unlike the
		/// layout setters, this setter passes the bool through unchanged, which matches the
		/// registered type.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<Boolean>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Backed by "GridActionsVisibility", which is registered with a null default plus a
		/// GridActionsVisibilityResolver. While nothing is stored, the value read here depends on
		/// that resolver and on how ConvertTo handles what GetPropertyValue returns.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// An instance property, unlike the static accessors around it: it acts on this object.
		/// Called on an object obtained from GetK2BGeneralSettings(model), it therefore reads or
		/// writes that model's settings rather than the context model's. Its definition comes from
		/// OverflowMenuPositionProperty.Instance.Definition, added near the end of
		/// ExtendObjectPropertyDefinition.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return OverflowMenuPositionProperty.Instance.GetValue(this);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
			{
				OverflowMenuPositionProperty.Instance.SetValue(this, value);
			}
		}

		/// <summary>
		/// Backed by "GenerateRecordCountTextblock", registered as a bool defaulting to false, with
		/// a null category and a description taken from Messages.
		/// </summary>
		public static bool GenerateRecordCountTextblock
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<Boolean>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Delegates to GeneratePanelTitlesProperty. Its definition is the first one
		/// ExtendObjectPropertyDefinition adds, after a description from Messages is assigned to
		/// it.
		/// </summary>
		public static bool GeneratePanelTitles
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
        /// Open a Image Reference
        /// </summary>
		public static KBObjectReference CollapsibleOpenImage
        {
			// Reads the key with the typed GetPropertyValue<KBObjectReference>. The key is
			// registered with a null default, the image-only restriction from ImageRestriction,
			// and an ImageResolver that names a default image.
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			// Stores the reference object as given. Whether it points at an image is checked by
			// the editor restriction on the definition, not by this setter.
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
        /// Open a Image Reference Name
        /// </summary>
		public static string CollapsibleOpenImageName
		{
			// Has no setter; the name changes only when CollapsibleOpenImage changes.
			[MethodImpl(MethodImplOptions.NoInlining)]
            get 
            { 
                // Resolves the stored reference to a KB object in Instance's model and returns
                // that object's Name. If CollapsibleOpenImage is null, reading EntityKey throws
                // NullReferenceException. If KBObject.Get returns null because no object has that
                // key, reading Name throws the same exception.
                return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; 
            }
		}

		/// <summary>
        /// Container Collapsed Class
        /// </summary>
		public static string ComponentContainerCollapsedClass
        {
			// Read under "ComponentContainerCollapsedClass" as a string with no conversion. The
			// registered default is a single class name.
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
        /// Container Class
        /// </summary>
		public static string ComponentContainerClass
        {
			// Read and written under "ComponentContainerClass"; the registered default is a single
			// class name, and the setter stores the string unchanged.
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
        /// Icon Component Class
        /// </summary>
		public static string ComponentIconClass
        {
			// Read and written under "ComponentIconClass"; like the other two class accessors, it
			// does no conversion beyond GetPropertyValue<string>.
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
        /// Collapse Image Reference
        /// </summary>
		public static KBObjectReference CollapsibleCollapseImage
        {
			// Counterpart of CollapsibleOpenImage, with its own key and its own ImageResolver
			// default. Both keys get the same image-only restriction through ImageRestriction.
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
        /// Collapse Image Reference Name
        /// </summary>
		public static string CollapsibleCollapseImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                // Same lookup as CollapsibleOpenImageName, applied to CollapsibleCollapseImage; it
                // throws in the same two null cases.
                return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
            }
		}

        /// <summary>
        /// Reads the AssemblyInformationalVersionAttribute of the assembly that contains this class
        /// and parses its text with the Version constructor. Indexing [0] throws
        /// IndexOutOfRangeException when the attribute is absent. The constructor throws when the
        /// text is not two to four dot-separated numbers; for example "3.1.7" yields Version 3.1.7,
        /// while "3.1.7-beta" fails to parse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}

        /// <summary>
        /// Registers the properties this class adds to the object's property set. Each
        /// PropDefinition receives a key, a type, a category path and usually a default, and
        /// optionally a display name, description, resolvers and reference-restriction attributes,
        /// and is then added to propDefinition. The accessors above and any other code read these
        /// values by key string, so a key changed here must be changed in every place that reads
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs the base registration first. This method adds neither the "Name" nor the
			// "Description" entry that it adjusts at the end, so both must already be in
			// propDefinition when those last lines run.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// The shared definition receives its description before it is added, so the editor
			// shows the text from Messages for it.
			PropDefinition generatePanelTitles = GeneratePanelTitlesProperty.PropertyDefinition;
			generatePanelTitles.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(generatePanelTitles);

			// The constructor calls in this method pass, in order, the key, type, category, a
			// description text and the default value. Here the category is null, and the key is
			// repeated as the description argument before a separate Description is assigned from
			// Messages.
			PropDefinition generateRecordCountTextblock = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			generateRecordCountTextblock.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(generateRecordCountTextblock);

			// Passes no default value (null). The GridActionsVisibilityResolver added next
			// supplies the behavior for this enum property, and the static GridActionsVisibility
			// accessor reads this key.
			PropDefinition gridActionVisibility = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			gridActionVisibility.Resolvers.Add(new GridActionsVisibilityResolver());
			gridActionVisibility.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(gridActionVisibility);

			// A boolean defaulting to true, filed under the transaction category together with the
			// autolinks and descriptions-layout entries that follow. No DisplayName is set, so the
			// editor label is whatever the framework derives from the definition.
			PropDefinition generateGridRowSettingsSlot = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(generateGridRowSettingsSlot);

			PropDefinition generateAutoLinksInTransaction = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			// A DisplayName whose wording differs from the key. The key
			// "GenerateAutoLinksInTransaction" stays what code reads; only the editor label
			// changes.
			generateAutoLinksInTransaction.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(generateAutoLinksInTransaction);

            // This call passes no default. BasicValuesResolver offers the values Left and Top, and
            // UXConfigurationDefaultResolver receives three candidate defaults: Top, Left and
            // Left. The converter is named by its AssemblyQualifiedName string so the editor can
            // load it by type name.
            PropDefinition transactionDescriptionsLayout = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			transactionDescriptionsLayout.DisplayName = "Descriptions Layout";
			transactionDescriptionsLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			transactionDescriptionsLayout.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			transactionDescriptionsLayout.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(transactionDescriptionsLayout);

			// An image reference with a null default. ImageRestriction replaces this definition's
			// attribute array with an image-only restriction, and the ImageResolver added after it
			// supplies a default image by name. Resolvers and Attributes are separate lists, so
			// the restriction leaves the resolver untouched.
			PropDefinition collapsibleOpenImage = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			collapsibleOpenImage.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(collapsibleOpenImage);
			collapsibleOpenImage.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(collapsibleOpenImage);

			// Registered the same way as the open image but under its own key and default image
			// name. CollapsibleCollapseImage and CollapsibleCollapseImageName read it.
			PropDefinition collapsibleCollapseImage = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			collapsibleCollapseImage.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(collapsibleCollapseImage);
			collapsibleCollapseImage.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(collapsibleCollapseImage);

			// These three string entries hold the class names read through ComponentIconClass,
			// ComponentContainerClass and ComponentContainerCollapsedClass. Each default is a
			// single class name passed as the fifth constructor argument.
			PropDefinition componentIconClass = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			componentIconClass.DisplayName = "Component Icon Class";
			propDefinition.Add(componentIconClass);

			PropDefinition componentContainerClass = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			componentContainerClass.DisplayName = "Component Container Class";
			propDefinition.Add(componentContainerClass);

			PropDefinition collapsedClass = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			collapsedClass.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(collapsedClass);

			// Two booleans, both defaulting to true, that switch date and date-time filters
			// independently.
			PropDefinition dateFilters = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			dateFilters.DisplayName = "Generate Date Filters";
			propDefinition.Add(dateFilters);

			PropDefinition dateTimeFilters = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			dateTimeFilters.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(dateTimeFilters);

			// Neither date label has a fixed default. Each LanguageStringResolver receives one
			// string per language, in the order Spanish, English, Portuguese, the same order as
			// the Resources arguments used later for DefaultSemanticDateRanges.
			PropDefinition labelDateFrom = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			labelDateFrom.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			labelDateFrom.DisplayName = "Label Date From";
			propDefinition.Add(labelDateFrom);
			
			PropDefinition labelDateTo = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			labelDateTo.DisplayName = "Label Date To";
			labelDateTo.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(labelDateTo);

			// Both defaults are expression text, not dates: "ServerDate() - 30" and "ServerDate()"
			// are stored as plain strings, and nothing in this class evaluates them.
			PropDefinition defaultDateFrom = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			defaultDateFrom.DisplayName = "Default Date From";
			propDefinition.Add(defaultDateFrom);

			PropDefinition defaultDateTo = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			defaultDateTo.DisplayName = "Default Date To";
			propDefinition.Add(defaultDateTo);

			// Defaults to "Right", with the choices Right and Bottom. It has no UX resolver, so
			// its default is the same under every UX configuration.
			PropDefinition searchButtonLayoutProperty = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			searchButtonLayoutProperty.DisplayName = "Search Button Layout";
			searchButtonLayoutProperty.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			searchButtonLayoutProperty.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
			propDefinition.Add(searchButtonLayoutProperty);

			// The default is condition text containing the placeholders <attName> and <varName>.
			// Compare GenericFilterStringSearchTemplate near the end, whose default surrounds the
			// variable with "%" on both sides.
			PropDefinition stringSearch = new PropDefinition("StringSearch", typeof(String), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			stringSearch.DisplayName = "String Search";
			propDefinition.Add(stringSearch);

			PropDefinition filterDescriptionsLayout = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			filterDescriptionsLayout.DisplayName = "Descriptions Layout";
			filterDescriptionsLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			filterDescriptionsLayout.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			filterDescriptionsLayout.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(filterDescriptionsLayout);

			// A procedure reference with a null default, completed by
			// DefaultSummaryGeneratorResolver. Its restriction sets AllowNone to true, so leaving
			// it empty is accepted, unlike the theme and image references in this method, which
			// all set AllowNone to false. It is declared as a Hard reference.
			PropDefinition semanticDefaultSummaryGenerator = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			semanticDefaultSummaryGenerator.DisplayName = "Default Summary Generator";
			semanticDefaultSummaryGenerator.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute procedureRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			procedureRestriction.DeclareReferences = ReferenceType.Hard;
			procedureRestriction.AllowNone = true;
			procedureRestriction.AllowMissingObject = false;
			semanticDefaultSummaryGenerator.Attributes = new Attribute[] { procedureRestriction };
			propDefinition.Add(semanticDefaultSummaryGenerator);

			// An enum entry defaulting to FilterSummaryRender_Enum.Tags. No DisplayName is
			// assigned.
			PropDefinition filterSummaryRender = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(filterSummaryRender);

			// Like many string defaults in this method, this default is a message identifier
			// stored as plain text; this method does not look it up or translate it.
			PropDefinition filterSummaryEmptyStateMessage = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			filterSummaryEmptyStateMessage.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(filterSummaryEmptyStateMessage);

			// The description says this value is the default for the matching property in Filter
			// nodes. The static IncludeGenericFilter accessor reads this key.
			PropDefinition includeGenericFilter = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			includeGenericFilter.DisplayName = "Include Generic Filter";
			propDefinition.Add(includeGenericFilter);

			// Message-identifier default for the generic filter's invite text. The description
			// says Filter nodes take it as their default.
			PropDefinition defaultFilterInviteMessage = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			defaultFilterInviteMessage.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(defaultFilterInviteMessage);

			// Label used for the generic filter in Report and Export objects, according to its
			// description. The default is a message identifier.
			PropDefinition genericSempleFilterReportLabel = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			genericSempleFilterReportLabel.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(genericSempleFilterReportLabel);

			// The default is a new, empty KBObjectReference rather than null, and
			// DefaultThemeResolver is added as well. The restriction allows only
			// StyleObject.Types, rejects an empty choice (AllowNone false) and declares a Hard
			// reference.
			KBObjectReference defaultTheme = new KBObjectReference();
			PropDefinition theme = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
			theme.Resolvers.Add(new DefaultThemeResolver());
			theme.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeRestriction = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			themeRestriction.DeclareReferences = ReferenceType.Hard;
			themeRestriction.AllowNone = false;
			themeRestriction.AllowMissingObject = false;
			theme.Attributes = new Attribute[] { themeRestriction };
			propDefinition.Add(theme);

			// Adds the definition held by ResponsiveWebThemeProperty unchanged, between the theme
			// reference and SetObjectTheme.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			// A boolean defaulting to true, in the same theme category as the two theme
			// references.
			PropDefinition setObjectTheme = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			setObjectTheme.DisplayName = "Set Object Theme";
			propDefinition.Add(setObjectTheme);

			// Adds the definition behind the static DefaultUXConfiguration accessor. The
			// UXConfigurationDefaultResolver entries in this method are named after the UX
			// configuration it holds.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Has no default argument; DefaultWebUserExperienceResolver supplies the value.
			// GetSmoothUXValue reads this key and returns "SMOOTH" only for
			// WebUserExperience_Enum.Smooth.
			PropDefinition webUserExperience = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			webUserExperience.DisplayName = "Web User Experience";
			webUserExperience.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(webUserExperience);

			PropDefinition useContextualTitleForDescriptions = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			// InvisibleResolver is attached to this entry, whose default of true is still
			// registered for code that reads the key.
			useContextualTitleForDescriptions.Resolvers.Add(new InvisibleResolver());
			useContextualTitleForDescriptions.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(useContextualTitleForDescriptions);

			// Display name and key are identical. The default is a message identifier.
			PropDefinition orderedBy = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			orderedBy.DisplayName = "OrderedBy";
			propDefinition.Add(orderedBy);

			// The grid and freestyle-grid header tooltips use the same three language strings;
			// each has its own resolver instance and a null default.
			PropDefinition gridLevelHeaderTitle = new PropDefinition("GridLevelHeaderTitle", typeof(String), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			gridLevelHeaderTitle.DisplayName = "GridLevelHeaderTitle";
			gridLevelHeaderTitle.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(gridLevelHeaderTitle);

			PropDefinition freeStyleLevelHeaderTitle = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(String), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			freeStyleLevelHeaderTitle.DisplayName = "FreeStyleLevelHeaderTitle";
			freeStyleLevelHeaderTitle.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(freeStyleLevelHeaderTitle);

			// This image restriction is built inline with the same settings as ImageRestriction:
			// images only, WeakExternal, SelfExclude, AllowNone false and AllowMissingObject
			// false. The same is true for the add and remove advanced-filter images. Because these
			// copies do not call the helper, changing ImageRestriction does not change them.
			// DefaultSelectActionInComboImageResolver supplies the default image.
			PropDefinition selectActionInComboImage = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			selectActionInComboImage.DisplayName = "SelectActionInComboImage";
			KBObjectReferenceSettingsAttribute selectActionImageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			selectActionImageRestriction.DeclareReferences = ReferenceType.WeakExternal;
			selectActionImageRestriction.SelfExclude = true;
			selectActionImageRestriction.AllowNone = false;
			selectActionImageRestriction.AllowMissingObject = false;
			selectActionInComboImage.Attributes = new Attribute[] { selectActionImageRestriction };
			selectActionInComboImage.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(selectActionInComboImage);

			// Tooltip text for the combo action selector, defaulting to a message identifier.
			PropDefinition selectActionInComboTooltip = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			selectActionInComboTooltip.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(selectActionInComboTooltip);

			// The registered default is false, but the UX resolver receives the candidates false,
			// false and true, so the effective value can differ depending on that resolver.
			PropDefinition addStartEndCaptionInComboActions = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			addStartEndCaptionInComboActions.DisplayName = "Add Start/End Captions In Combo Actions";
			addStartEndCaptionInComboActions.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(addStartEndCaptionInComboActions);

			// Defaults to "AllSelectedRows". BasicValuesResolver offers "OnlyVisibleRows" and
			// "AllSelectedRows" as the choices, presented through StandardValuesConverter.
			PropDefinition rowSelectionScope = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			rowSelectionScope.DisplayName = "RowSelectionScope";
			rowSelectionScope.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			rowSelectionScope.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
			propDefinition.Add(rowSelectionScope);

			// Error messages for one-row actions that find more than one row or no row selected.
			// Both defaults are message identifiers.
			PropDefinition errorMoreThanOneRowSelected = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			errorMoreThanOneRowSelected.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(errorMoreThanOneRowSelected);

			PropDefinition errorNoneRowsSelected = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			errorNoneRowsSelected.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(errorNoneRowsSelected);

			// A boolean defaulting to true. Its display name adds the word "Value" that the key
			// spells as part of the name.
			PropDefinition defaultActionRefreshInGrid = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			defaultActionRefreshInGrid.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(defaultActionRefreshInGrid);

			// Unlike the neighbouring message defaults, this default is wrapped in literal
			// double-quote characters, so the stored text includes the quotes.
			PropDefinition confirmMessage = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			confirmMessage.DisplayName = "ConfirmMessage";
			propDefinition.Add(confirmMessage);

			PropDefinition confirmOK = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			confirmOK.DisplayName = "ConfirmOK";
			propDefinition.Add(confirmOK);

			// Has a null default. The class name comes from UXConfigurationDefaultResolver, which
			// receives three candidates, the last of which differs from the first two. The
			// cancel-button class below follows the same pattern with three different candidates.
			PropDefinition confirmOK_Class = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			confirmOK_Class.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			confirmOK_Class.DisplayName = "ConfirmOKClass";
			propDefinition.Add(confirmOK_Class);

			PropDefinition confirmCancel = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			confirmCancel.DisplayName = "ConfirmCancel";
			propDefinition.Add(confirmCancel);

			PropDefinition confirmCancel_Class = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			confirmCancel_Class.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			confirmCancel_Class.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(confirmCancel_Class);

			// Pop-up sizing: autoresize defaults to true, and height and width default to the
			// integers 430 and 650. These numbers are stored as they are; nothing here applies a
			// unit or scale to them.
			PropDefinition popUpAutoresize = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(popUpAutoresize);

			PropDefinition popUpHeight = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			popUpHeight.DisplayName = "PopUpHeight";
			propDefinition.Add(popUpHeight);

			PropDefinition popUpWidth = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			popUpWidth.DisplayName = "PopUpWidth";
			propDefinition.Add(popUpWidth);

			// Defaults to false, while its UX resolver receives the candidates true, true and
			// false. ExecuteComboActionOnClick below gets the same three candidates but a
			// registered default of true.
			PropDefinition hideSearchButton = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			hideSearchButton.DisplayName = "Hide Search Button";
			hideSearchButton.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(hideSearchButton);

			PropDefinition executeComboActionOnClick = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			executeComboActionOnClick.DisplayName = "Execute Combo Action On Click";
			executeComboActionOnClick.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(executeComboActionOnClick);

			// Integer default of 20, with no resolver or range check.
			PropDefinition imageActionColumnWidth = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			imageActionColumnWidth.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(imageActionColumnWidth);

			// The Font(FontFamily, float, FontStyle) constructor measures size in points. The six
			// report fonts all use the generic monospace family: Title is 26 bold, NotAuthorized
			// 20 bold, FilterDesc 8 bold, FilterField 8 regular, Columns 8 bold and RowField 8
			// regular. FontEditor and FontConverter let the editor pick a font and turn it to and
			// from text.
			PropDefinition titleFont = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			titleFont.DisplayName = "Title Font";
			propDefinition.Add(titleFont);

			PropDefinition notAuthorizedFont = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			notAuthorizedFont.DisplayName = "NotAuthorized Font";
			propDefinition.Add(notAuthorizedFont);

			PropDefinition filterDescFont = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			filterDescFont.DisplayName = "Filter Desc Font";
			propDefinition.Add(filterDescFont);

			PropDefinition filterFieldFont = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			filterFieldFont.DisplayName = "Filter Field Font";
			propDefinition.Add(filterFieldFont);

			PropDefinition columnHeaderTitleFont = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			columnHeaderTitleFont.DisplayName = "Columns Font";
			propDefinition.Add(columnHeaderTitleFont);

			PropDefinition rowFieldFont = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			rowFieldFont.DisplayName = "Row Field Font";
			propDefinition.Add(rowFieldFont);

			// Sits in a Label subcategory under Report; its default is a message identifier.
			PropDefinition notAuthorizedToViewReportProperty = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			notAuthorizedToViewReportProperty.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(notAuthorizedToViewReportProperty);

			// Integer default of 8, stored without unit conversion or range check.
			PropDefinition spaceBetweenColumnsProperty = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			spaceBetweenColumnsProperty.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(spaceBetweenColumnsProperty);

			// Two security booleans, both defaulting to true. Their descriptions concern
			// permission prefixes on generated objects.
			PropDefinition setPermissionPrefixInAllObjects = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			setPermissionPrefixInAllObjects.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(setPermissionPrefixInAllObjects);

			PropDefinition useEntitySecurityNameAsPemissionPrefix = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			useEntitySecurityNameAsPemissionPrefix.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(useEntitySecurityNameAsPemissionPrefix);

			// Adds the shared definition from AllowRuntimeColumnReorderSettingsProperty unchanged.
			// The property is not exposed by a typed accessor in this class.
			propDefinition.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

			// A boolean defaulting to true. Its description text contains a double space that is
			// kept as written.
			PropDefinition useBaseTrn = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			useBaseTrn.DisplayName = "UseBaseTrn";
			propDefinition.Add(useBaseTrn);

			PropDefinition noresultsLabel = new PropDefinition("NoResultsLabel", typeof(String), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			noresultsLabel.DisplayName = "NoResultsLabel";
			propDefinition.Add(noresultsLabel);

			// Takes its description from Messages.RecordCountCaptionHelper rather than a literal,
			// and its default is a message identifier.
			PropDefinition recordCountCaption = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			recordCountCaption.DisplayName = "RecordCountCaption";
			propDefinition.Add(recordCountCaption);

			// The default is one comma-separated string of ten class names, not a list type;
			// anything that reads the list has to split this text itself.
			PropDefinition availableConditionalClasses = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			availableConditionalClasses.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(availableConditionalClasses);

			// Defaults to true, with the UX candidates true, true and false. This is the same set
			// given to the other grid and action toggles in this method.
			PropDefinition showActionsOnlyIfAvailable = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			showActionsOnlyIfAvailable.DisplayName = "ShowActionsOnlyIfAvailable";
			showActionsOnlyIfAvailable.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(showActionsOnlyIfAvailable);

			// The only paging switch here that defaults to false; it has no resolver.
			PropDefinition useGXPaging = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			useGXPaging.DisplayName = "UseGenexusPaging";
			propDefinition.Add(useGXPaging);

			// A data-selector reference with no default and no resolver. Its restriction follows
			// the image pattern (WeakExternal, SelfExclude, no empty value) but allows only
			// ObjClass.DataSelector.
			PropDefinition universalDefaultDataSelector = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			universalDefaultDataSelector.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorRestriction.DeclareReferences = ReferenceType.WeakExternal;
			dataSelectorRestriction.SelfExclude = true;
			dataSelectorRestriction.AllowNone = false;
			dataSelectorRestriction.AllowMissingObject = false;
			universalDefaultDataSelector.Attributes = new Attribute[] { dataSelectorRestriction };
			propDefinition.Add(universalDefaultDataSelector);

			// An enum defaulting to ResetFilters. IncludeCleanFiltersAction, defaulting to false,
			// decides whether the action is generated at all.
			PropDefinition cleanFiltersActionBehavior = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			cleanFiltersActionBehavior.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(cleanFiltersActionBehavior);

			PropDefinition includeCleanFiltersAction = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			includeCleanFiltersAction.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(includeCleanFiltersAction);

			// Defaults to true, with the UX candidates true, true and false.
			PropDefinition generateMessageQueueDisplayCode = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			generateMessageQueueDisplayCode.DisplayName = "GenerateMessageQueueDisplayCode";
			generateMessageQueueDisplayCode.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(generateMessageQueueDisplayCode);

			// The key "UseNewPagination" is shown in the editor as "UsePaginationBar". Code must
			// read it by the key, not by the display name.
			PropDefinition useNewPagination = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			useNewPagination.DisplayName = "UsePaginationBar";
			useNewPagination.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(useNewPagination);

			// The caption defaults are HTML entity text, &laquo; and &raquo;, stored as strings.
			// Both captions carry their own PaginationBarVisibleResolver.
			PropDefinition responsivePageLast = new PropDefinition("PageLastCaption", typeof(String), "\\General\\Responsive Web Design", "", "&laquo;");
			responsivePageLast.Resolvers.Add(new PaginationBarVisibleResolver());
			responsivePageLast.DisplayName = "Page Previous Caption";
			propDefinition.Add(responsivePageLast);

			PropDefinition responsivePageNext = new PropDefinition("PageNextCaption", typeof(String), "\\General\\Responsive Web Design", "", "&raquo;");
			responsivePageNext.DisplayName = "Page Next Caption";
			responsivePageNext.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(responsivePageNext);

			// A boolean defaulting to true, with no DisplayName or resolver.
			PropDefinition responsiveHidePaginationBar = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(responsiveHidePaginationBar);

			// Caption for the rows-per-page variable, defaulting to a message identifier.
			PropDefinition rowsPerPage = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			rowsPerPage.DisplayName = "RowsPerPage";
			propDefinition.Add(rowsPerPage);

			// Defaults to Runtime. Its description says that Runtime falls back to Never when a
			// grid has Generate Grid Settings set to False; that rule is stated only in the text
			// and is not applied in this method.
			PropDefinition freezeColumnsTitle = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			freezeColumnsTitle.DisplayName = "Freeze Column Titles";
			propDefinition.Add(freezeColumnsTitle);

			// Defaults to HorizontalScrollEnum.Unset, with no resolver.
			PropDefinition horizontalScroll = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			horizontalScroll.DisplayName = "Horizontal Scroll";
			propDefinition.Add(horizontalScroll);

			// This call passes six arguments, so it uses a different constructor overload from its
			// neighbours, with the description text given twice before the default of true.
			PropDefinition persistSelectedRows = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			persistSelectedRows.DisplayName = "PersistSelectedRows";
			propDefinition.Add(persistSelectedRows);

			// Three class-name defaults for the checkbox column, the check-all control and their
			// shared container.
			PropDefinition checkBoxColumnClass = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			checkBoxColumnClass.DisplayName = "CheckBox Column Class";
			propDefinition.Add(checkBoxColumnClass);

			PropDefinition gridCheckAllClass = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			gridCheckAllClass.DisplayName = "Check All Class";
			propDefinition.Add(gridCheckAllClass);

			PropDefinition checkAllAndGridContainerClass = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			checkAllAndGridContainerClass.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(checkAllAndGridContainerClass);

			// Defaults to true, with the UX candidates true, true and false. The label and expand
			// symbol that follow are in the same GridSettings subcategory.
			PropDefinition generateSettings = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			generateSettings.DisplayName = "GenerateGridSettings";
			generateSettings.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(generateSettings);

			// No default is given; GridSettingsLabelresolver supplies the title.
			PropDefinition gridSettingsLabel = new PropDefinition("GridSettingsLabel", typeof(String), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			gridSettingsLabel.DisplayName = "GridSettingsLabel";
			gridSettingsLabel.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(gridSettingsLabel);

			PropDefinition gridSettingsExpandSymbol = new PropDefinition("GridSettingsExpandSymbol", typeof(String), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			gridSettingsExpandSymbol.DisplayName = "GridSettingsExpandSymbol";
			// The UX resolver receives "", the entity text "&#x25BC;" and "", so only the second
			// candidate yields a visible symbol.
			gridSettingsExpandSymbol.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(gridSettingsExpandSymbol);

			// The default is assigned through the DefaultValue property instead of the
			// constructor, with the same effect on the stored definition.
			PropDefinition noSkipResponsiveSizesDefault = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			noSkipResponsiveSizesDefault.DisplayName = "No Skip Responsive Sizes Default";
			noSkipResponsiveSizesDefault.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(noSkipResponsiveSizesDefault);

			// The advanced-filter entries from here on use categories that start at "Grid" rather
			// than "General".
			PropDefinition collapsibleAdvancedFiltersAutogenerate = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			collapsibleAdvancedFiltersAutogenerate.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(collapsibleAdvancedFiltersAutogenerate);

			// Defaults to OpenIfInUse. CollapsibleAdvancedFiltersStartStateVisibleResolver is
			// added to it.
			PropDefinition collapsibleFiltersStartState = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			collapsibleFiltersStartState.DisplayName = "Collapsible Advanced Filters Start State";
			collapsibleFiltersStartState.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(collapsibleFiltersStartState);

			// Passes null as the description and a message identifier as the default; several
			// advanced-filter captions below use the same form.
			PropDefinition advancedFiltersTitle = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			advancedFiltersTitle.DisplayName = "Advanced Filters Title";
			propDefinition.Add(advancedFiltersTitle);

			PropDefinition advancedFiltersEmptyText = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			advancedFiltersEmptyText.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(advancedFiltersEmptyText);

			// Class-name defaults for the advanced-filter group, empty state, row and combo are
			// set through DefaultValue after construction.
			PropDefinition advancedFiltersGroupClass = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFiltersGroupClass.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(advancedFiltersGroupClass);

			PropDefinition advancedFitlersEmptyStateClass = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFitlersEmptyStateClass.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(advancedFitlersEmptyStateClass);

			PropDefinition advancedFiltersRowClass = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFiltersRowClass.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(advancedFiltersRowClass);

			PropDefinition advancedFilterComboClass = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFilterComboClass.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(advancedFilterComboClass);

			// The variable name differs from the key; code reads this value as
			// "AdvancedFilterComboEmptyItemText".
			PropDefinition advancedFilterCollapsibleComboAllowAnyCriteria = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(advancedFilterCollapsibleComboAllowAnyCriteria);

			PropDefinition addFilterActionCaption = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(addFilterActionCaption);

			// An image reference with the inline image-only restriction and no resolver, so it
			// stays empty until set. The remove image below differs by adding
			// RemoveFilterActionImageDefaultResolver.
			PropDefinition addFilterActionImage = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			KBObjectReferenceSettingsAttribute addFilterImageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			addFilterImageRestriction.DeclareReferences = ReferenceType.WeakExternal;
			addFilterImageRestriction.SelfExclude = true;
			addFilterImageRestriction.AllowNone = false;
			addFilterImageRestriction.AllowMissingObject = false;
			addFilterActionImage.Attributes = new Attribute[] { addFilterImageRestriction };
			propDefinition.Add(addFilterActionImage);

			PropDefinition addFilterActionClass = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			addFilterActionClass.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(addFilterActionClass);

			PropDefinition addFilterActionTooltip = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(addFilterActionTooltip);

			// No default is given; AddFilterActionAlternateTextResolver supplies the value. The
			// remove action's alternate text below uses its own resolver in the same way.
			PropDefinition addFilterActionAlternateText = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			addFilterActionAlternateText.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(addFilterActionAlternateText);

			PropDefinition removeFilterActionCaption = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(removeFilterActionCaption);

			PropDefinition removeFilterActionImage = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			KBObjectReferenceSettingsAttribute removeFilterImageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			removeFilterImageRestriction.DeclareReferences = ReferenceType.WeakExternal;
			removeFilterImageRestriction.SelfExclude = true;
			removeFilterImageRestriction.AllowNone = false;
			removeFilterImageRestriction.AllowMissingObject = false;
			removeFilterActionImage.Attributes = new Attribute[] { removeFilterImageRestriction };
			removeFilterActionImage.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(removeFilterActionImage);

			PropDefinition removeFilterActionClass = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			removeFilterActionClass.DefaultValue = "Image_Action";
			propDefinition.Add(removeFilterActionClass);

			PropDefinition removeFilterActionTooltip = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(removeFilterActionTooltip);

			PropDefinition removeFilterActionAlternateText = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			removeFilterActionAlternateText.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(removeFilterActionAlternateText);

			// A shared category string used by every multiple-filter combo entry that follows, up
			// to the tags-collection category.
			String multipleFiltersComboCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";
			// Integer default of 3, with no range check.
			PropDefinition comboSumaryMaxVisibleItems = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersComboCategory, "", 3);
			comboSumaryMaxVisibleItems.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(comboSumaryMaxVisibleItems);

			PropDefinition comboAllowSearchInList = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersComboCategory, "", true);
			comboAllowSearchInList.DisplayName = "Allow Search In List";
			propDefinition.Add(comboAllowSearchInList);

			// The LanguageStringResolver receives three empty strings, so every language resolves
			// to empty text.
			PropDefinition comboSearchInListInviteMessage = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(String), multipleFiltersComboCategory, "");
			comboSearchInListInviteMessage.DisplayName = "Search In List Invite Message";
			comboSearchInListInviteMessage.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(comboSearchInListInviteMessage);

			PropDefinition comboGenerateClearSelectionAction = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersComboCategory, "", true);
			comboGenerateClearSelectionAction.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(comboGenerateClearSelectionAction);

			PropDefinition comboGenerateClearSelectionActionCaption = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(String), multipleFiltersComboCategory, null, "K2BT_ClearMultipleFilterSelection");
			comboGenerateClearSelectionActionCaption.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(comboGenerateClearSelectionActionCaption);

			// A null-default image with the helper restriction and no resolver, so it stays empty
			// until a user picks an image.
			PropDefinition multipleFiltersGenerateClearSelectionImage = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersComboCategory, "", null);
			multipleFiltersGenerateClearSelectionImage.DisplayName = "Clear Selection Action Image";
			ImageRestriction(multipleFiltersGenerateClearSelectionImage);
			propDefinition.Add(multipleFiltersGenerateClearSelectionImage);

			PropDefinition multipleFiltersGenerateClearSelectionActionClass = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(String), multipleFiltersComboCategory, "", "LanviRaButton_FlatAction");
			multipleFiltersGenerateClearSelectionActionClass.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(multipleFiltersGenerateClearSelectionActionClass);

			PropDefinition multipleFiltersGenerateClearSelectionActionTooltip = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(String), multipleFiltersComboCategory, null, "K2BT_ClearMultipleFilterSelection");
			multipleFiltersGenerateClearSelectionActionTooltip.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(multipleFiltersGenerateClearSelectionActionTooltip);

			PropDefinition multipleFiltersGenerateClearSelectionActionAlternateText = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(String), multipleFiltersComboCategory, null, "K2BT_ClearMultipleFilterSelection");
			multipleFiltersGenerateClearSelectionActionAlternateText.DisplayName = "Clear Selection Action Alternate Text";
			// ObjectReferenceNotNullVisibleResolver names the image key registered above as a
			// string. That string must match the key exactly, or the resolver looks at a different
			// or missing property.
			multipleFiltersGenerateClearSelectionActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(multipleFiltersGenerateClearSelectionActionAlternateText);

			PropDefinition comboLabelExpandCaption = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(String), multipleFiltersComboCategory, "", "&#x25BC");
			comboLabelExpandCaption.DisplayName = "Expand Label Caption";
			propDefinition.Add(comboLabelExpandCaption);

			PropDefinition comboTableClass = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(String), multipleFiltersComboCategory, "", "LanviRaTable_MultipleComboMainTable");
			comboTableClass.DisplayName = "Main Table Class";
			propDefinition.Add(comboTableClass);

			PropDefinition comboTableContainerClass = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(String), multipleFiltersComboCategory, "", "LanviRaTable_MultipleComboContainer");
			comboTableContainerClass.DisplayName = "Table Container Class";
			propDefinition.Add(comboTableContainerClass);

			PropDefinition comboTableFilterTitleClass = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(String), multipleFiltersComboCategory, "", "K2BT_MultipleComboFilterContainer");
			comboTableFilterTitleClass.DisplayName = "Table Filter Title Class";
			propDefinition.Add(comboTableFilterTitleClass);

			PropDefinition comboTitleClass = new PropDefinition("MultipleFiltersComboTitleClass", typeof(String), multipleFiltersComboCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			comboTitleClass.DisplayName = "Combo Title Class";
			propDefinition.Add(comboTitleClass);

			PropDefinition comboListContainerClass = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(String), multipleFiltersComboCategory, "", "LanviRaMultipleFilterListContainer");
			comboListContainerClass.DisplayName = "List Container Class";
			propDefinition.Add(comboListContainerClass);

			PropDefinition comboListFitlerVariableClass = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(String), multipleFiltersComboCategory, "", "LanviRa_FilterAttributeInCombo");
			comboListFitlerVariableClass.DisplayName = "List Filter Variable Class";
			propDefinition.Add(comboListFitlerVariableClass);

			PropDefinition comboGridClass = new PropDefinition("MultipleFiltersComboGridClass", typeof(String), multipleFiltersComboCategory, "", "FreeStyleGrid_WPB");
			comboGridClass.DisplayName = "Grid Class";
			propDefinition.Add(comboGridClass);

			// Passes null as the default class, as do several tags entries below; such properties
			// start empty.
			PropDefinition comboTableItemsToSelectContainerClass = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(String), multipleFiltersComboCategory, "", null);
			comboTableItemsToSelectContainerClass.DisplayName = "Table Items To Select Class";
			propDefinition.Add(comboTableItemsToSelectContainerClass);

			PropDefinition comboLabelItemToSelectClass = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(String), multipleFiltersComboCategory, "", "AttributeInMultipleCombo_Filter");
			comboLabelItemToSelectClass.DisplayName = "Label Item To Select Class";
			propDefinition.Add(comboLabelItemToSelectClass);

			// Second shared category string, used by all tags-collection entries that follow.
			String multipleFiltersTableCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";
			PropDefinition tagsDefaultInviteMessage = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(String), multipleFiltersTableCategory, null, "K2BT_MultipleFilterSelect");
			tagsDefaultInviteMessage.DisplayName = "Filter Invite Message";
			propDefinition.Add(tagsDefaultInviteMessage);

			// Integer default of 2, with no range check.
			PropDefinition tagsColumns = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersTableCategory, "", 2);
			tagsColumns.DisplayName = "Tags Columns";
			propDefinition.Add(tagsColumns);

			PropDefinition multipleFiltersAddTagActionCaption = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(String), multipleFiltersTableCategory, null, "K2BT_MultipleFilterAdd");
			multipleFiltersAddTagActionCaption.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(multipleFiltersAddTagActionCaption);

			PropDefinition multipleFiltersAddTagActionImage = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTableCategory, "", null);
			multipleFiltersAddTagActionImage.DisplayName = "Add Tag Action Image";
			ImageRestriction(multipleFiltersAddTagActionImage);
			propDefinition.Add(multipleFiltersAddTagActionImage);

			PropDefinition multipleFiltersAddTagActionClass = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaButton_FlatAction");
			multipleFiltersAddTagActionClass.DisplayName = "Add Tag Action Class";
			propDefinition.Add(multipleFiltersAddTagActionClass);

			// Passes only four arguments, so the message identifier lands in the description
			// position and no default is given.
			PropDefinition multipleFiltersAddTagActionTooltip = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(String), multipleFiltersTableCategory, "K2BT_MultipleFilterAdd");
			multipleFiltersAddTagActionTooltip.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(multipleFiltersAddTagActionTooltip);

			PropDefinition multipleFiltersAddTagActionAlternateText = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(String), multipleFiltersTableCategory, "");
			multipleFiltersAddTagActionAlternateText.DisplayName = "Add Tag Action AlternateText";
			// Tied by key string to "AddMultipleFilterTagsActionImage" registered above; renaming
			// that key requires changing this string too.
			multipleFiltersAddTagActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(multipleFiltersAddTagActionAlternateText);

			PropDefinition multipleFiltersRemoveTagActionCaption = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(String), multipleFiltersTableCategory, "", "");
			multipleFiltersRemoveTagActionCaption.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(multipleFiltersRemoveTagActionCaption);

			// Registered with an empty string as default even though its type is
			// KBObjectReference. DefaultImageResolver supplies a named image.
			PropDefinition multipleFiltersRemoveTagActionImage = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTableCategory, "", "");
			multipleFiltersRemoveTagActionImage.DisplayName = "Remove Tag Action Image";
			ImageRestriction(multipleFiltersRemoveTagActionImage);
			multipleFiltersRemoveTagActionImage.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(multipleFiltersRemoveTagActionImage);

			PropDefinition multipleFiltersRemovTagActionClass = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaTagAction_Remove");
			multipleFiltersRemovTagActionClass.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(multipleFiltersRemovTagActionClass);

			PropDefinition multipleFiltersRemoveTagActionTooltip = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(String), multipleFiltersTableCategory, null, "K2BT_MultipleFilterRemove");
			multipleFiltersRemoveTagActionTooltip.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(multipleFiltersRemoveTagActionTooltip);

			PropDefinition multipleFiltersRemoveTagActionAlternateText = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(String), multipleFiltersTableCategory, null, "K2BT_MultipleFilterRemove");
			multipleFiltersRemoveTagActionAlternateText.DisplayName = "Remove Tag Action AlternateText";
			// Tied by key string to "RemoveMultipleFilterTagsActionImage"; the same rule applies
			// as for the add-tag alternate text.
			multipleFiltersRemoveTagActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(multipleFiltersRemoveTagActionAlternateText);

			// The default holds two class names separated by a space, stored as one string.
			PropDefinition tagsTableClass = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			tagsTableClass.DisplayName = "Table Container Class";
			propDefinition.Add(tagsTableClass);

			PropDefinition tagsGridClass = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(String), multipleFiltersTableCategory, "", null);
			tagsGridClass.DisplayName = "Table Grid Container Class";
			propDefinition.Add(tagsGridClass);

			PropDefinition tagsGridToBeUsed = new PropDefinition("MultipleFiltersTagsGridClass", typeof(String), multipleFiltersTableCategory, "", "FreeStyleGrid");
			tagsGridToBeUsed.DisplayName = "Grid Class";
			propDefinition.Add(tagsGridToBeUsed);

			PropDefinition tagsResponsiveTableInsideGridClass = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaTagsCollectionContainer");
			tagsResponsiveTableInsideGridClass.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(tagsResponsiveTableInsideGridClass);

			PropDefinition itemTableClass = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(String), multipleFiltersTableCategory, "", null);
			itemTableClass.DisplayName = "Table All Items Class";
			propDefinition.Add(itemTableClass);

			PropDefinition tagsTableItemSelectedClass = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaTable_FilterTag");
			tagsTableItemSelectedClass.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(tagsTableItemSelectedClass);

			PropDefinition tagsSelectedValueClass = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaAttribute_TagDescription");
			tagsSelectedValueClass.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(tagsSelectedValueClass);

			PropDefinition tagsInvisibleSelectedValueClass = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaAttribute_Invisible");
			tagsInvisibleSelectedValueClass.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(tagsInvisibleSelectedValueClass);

			PropDefinition tagsItemsToSelectClass = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(String), multipleFiltersTableCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			tagsItemsToSelectClass.DisplayName = "Items To Select Class";
			propDefinition.Add(tagsItemsToSelectClass);

			PropDefinition tagsVariableClass = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(String), multipleFiltersTableCategory, "", "LanviRaAttribute_BorderlessFilter");
			tagsVariableClass.DisplayName = "Tags Variable Class";
			propDefinition.Add(tagsVariableClass);

			// A boolean defaulting to true, the first of the date-range filter entries.
			PropDefinition useFilterDateRangeFilters = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			useFilterDateRangeFilters.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(useFilterDateRangeFilters);

			// A collection-typed entry. Its editor is named by a type-name string that is resolved
			// only when the editor is loaded, so a wrong name is not caught when this code
			// compiles. Per-language defaults come from Resources, in the order Spanish, English,
			// Portuguese.
			PropDefinition defaultSemanticDateRanges = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			defaultSemanticDateRanges.DisplayName = "Default Semantic Date Ranges";
			defaultSemanticDateRanges.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			defaultSemanticDateRanges.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(defaultSemanticDateRanges);

			PropDefinition dateRangeMainTableClass = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			dateRangeMainTableClass.DisplayName = "Main Table Class";
			propDefinition.Add(dateRangeMainTableClass);

			PropDefinition dateRangeManualDefinitionTableClass = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			dateRangeManualDefinitionTableClass.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(dateRangeManualDefinitionTableClass);

			PropDefinition dateRangeSeparatorClass = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			dateRangeSeparatorClass.DisplayName = "Separator Class";
			propDefinition.Add(dateRangeSeparatorClass);

			// Defaults: separator class "SideLabel", separator text "-", and the manual-option
			// text as a message identifier.
			PropDefinition dateRangeSeparatorText = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			dateRangeSeparatorText.DisplayName = "Separator Text";
			propDefinition.Add(dateRangeSeparatorText);

			PropDefinition dateRangeDefineManualRange = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			dateRangeDefineManualRange.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(dateRangeDefineManualRange);

			// Lower-case expression text, "serverdate() - 30" and "servernow()", stored as strings
			// like the earlier DefaultDateFrom and DefaultDateTo.
			PropDefinition dateRangeManualDefinitionLabelDateFrom = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			dateRangeManualDefinitionLabelDateFrom.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(dateRangeManualDefinitionLabelDateFrom);

			PropDefinition dateRangeManualDefinitionLabelDateTo = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			dateRangeManualDefinitionLabelDateTo.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(dateRangeManualDefinitionLabelDateTo);

			// Defaults to OneField. The Description says the value is ignored for DateTime or list
			// filters, but nothing in this method enforces that.
			PropDefinition dateRangeManualInputType = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			dateRangeManualInputType.DisplayName = "Manual Input Type";
			dateRangeManualInputType.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(dateRangeManualInputType);

			// Two order settings: sorting in the server defaults to true, and showing the Order by
			// combobox for simple orders defaults to false.
			PropDefinition generateColumnHeaderInServer = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			generateColumnHeaderInServer.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(generateColumnHeaderInServer);

			PropDefinition showOrderBy = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			showOrderBy.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(showOrderBy);

			// The key is spelled "ActivateSortablePropery" and must be read with that exact
			// spelling. ActivateSortablePropertyVisibleResolver is added to it.
			PropDefinition activateSortable = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			activateSortable.DisplayName = "Activate Sortable Grids (Client Sorting)";
			activateSortable.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(activateSortable);

			// Both checkbox descriptions are in the top-level "Labels" category. The unchecked key
			// is spelled "CheckBoxUnchedkedDescription" and must be read with that spelling.
			PropDefinition checkBoxCheckedDescription = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(checkBoxCheckedDescription);

			PropDefinition checkBoxUncheckedDescription = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(checkBoxUncheckedDescription);

			// Each order caption defaults to a message identifier. The descriptions say
			// <AttDescription> is replaced by the attribute's description; that replacement is not
			// done in this method.
			PropDefinition numericAscendingOrder = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(numericAscendingOrder);

			PropDefinition numericDescendingOrder = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(numericDescendingOrder);

			PropDefinition characterAscendingOrder = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(characterAscendingOrder);

			PropDefinition characterDescendingOrder = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(characterDescendingOrder);

			PropDefinition dateAscendingOrder = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(dateAscendingOrder);

			PropDefinition dateDescendingOrder = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(dateDescendingOrder);

			// The other-type pair reuses existing identifiers: ascending uses the
			// numeric-ascending one and descending uses the character-descending one.
			PropDefinition otherTypeAscendingOrder = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(otherTypeAscendingOrder);

			PropDefinition otherTypeDescendingOrder = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(otherTypeDescendingOrder);

			// Has an empty category and description and no default; GenerateListProgramsResolver
			// alone supplies the value.
			PropDefinition generateListPrograms = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			generateListPrograms.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(generateListPrograms);

			// The default condition wraps &<varName> in "%" on both sides, with escaped quotes
			// kept as literal quote characters in the stored text.
			PropDefinition genericSempleFilterStringSearchTemplate = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(genericSempleFilterStringSearchTemplate);

			// Adds the definition behind the instance OverflowMenuPosition accessor.
			propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

			// Attaches InvisibleResolver to the existing Name and Description entries. The result
			// of GetPropDefinition is used directly, so if either entry were missing, the
			// Resolvers access would throw NullReferenceException.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Reads WebUserExperience from this object, not from the static Instance. Only
		/// WebUserExperience_Enum.Smooth yields "SMOOTH"; every other value, including whatever the
		/// resolver produces when nothing is stored, yields "COMPATIBLE".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum.Smooth)
			{
				return "SMOOTH";
			}
			return "COMPATIBLE";
		}

		/// <summary>
		/// Compares the string from GetSmoothUXValue with "SMOOTH"; for example, Smooth gives true
		/// and any other enum value gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Builds an image-only reference restriction (WeakExternal, SelfExclude, AllowNone false,
		/// AllowMissingObject false) and assigns it as a new single-element attribute array. Any
		/// attributes already on the definition are replaced, so call it before adding other
		/// attributes; resolvers are not affected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.WeakExternal;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRestriction };
		}

		/// <summary>
		/// The holder type stored in the static instance field. Its Get override is the lookup that
		/// Instance and GetK2BGeneralSettings use for a model.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Starts as null so that both a missing key and a found object of another type
				// lead to the new-object branch.
				K2BGeneralSettings settingsObject = null;
				// GetKey is called once here as a test and again on the next line to fetch the
				// object. A null key skips the fetch.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					// The as-cast yields null when the object found under the key is not a
					// K2BGeneralSettings.
					settingsObject = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
				}

				if (settingsObject == null)
				{
					// Returns a new object for the model without saving it here, so repeated calls
					// for a model with no stored settings each produce a separate unsaved object.
					return new K2BGeneralSettings(model);
				}

				// Handles an object found under the fixed key whose own Guid differs. It is given
				// the fixed GUID so that later lookups and this check agree.
				if (!settingsObject.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					settingsObject.Guid = _GeneralSettingsObjectGUID;

					KBVersion version = model.KB.DesignModel.KBVersion;
					// A null KBVersion counts as not frozen, so the save still runs. Only a
					// non-null frozen version skips it, and then the changed Guid stays only on
					// this in-memory object.
					bool isFrozen = version != null && version.IsFrozen;
					if (!isFrozen)
					{
						KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
						// ForceSave is set on the save preferences passed to Save, so the changed
						// Guid is saved through those preferences rather than the defaults.
						savePreferences.ForceSave = true;
						settingsObject.Save(savePreferences);
					}
				}
				// The found object is returned whether or not its Guid had to be changed or saved.
				return settingsObject;
			}
		}
	}
}
