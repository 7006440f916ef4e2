/*
 * Defines a knowledge-base object that holds one model-wide set of pattern settings, and registers
 * the definitions that make up that set: names, value types, categories, defaults, value resolvers
 * and reference constraints. A nested SingleInstanceObject subclass finds the object in a model by
 * a fixed GUID, or builds a new one when none is found. The static Instance member and
 * GetK2BGeneralSettings hand that object out. The static setting properties all act on the object
 * for the current context model, either by a string key or through a shared property helper, so
 * each key they use has to match a name registered in ExtendObjectPropertyDefinition. A few
 * helpers derive values from stored settings, such as the SMOOTH/COMPATIBLE text and the names of
 * referenced images.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagram;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Common.AttributeCode;
using Artech.Architecture.BL.Framework.Services;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Common.Helpers.Dependencies;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.GXL;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Udm.Architecture.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Properties.WBP;
using Artech.Genexus.Common.Properties.MODEL;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.ThemeEditor;
using Artech.Architecture.Common.Events;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Common.Helpers.IO;
using System.ComponentModel.Design;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Resources = LanviRa.Resources.Properties.Resources;
using Artech.Udm.Architecture.Common.Services;
using System.Drawing;
using System.Drawing.Design;
using Artech.Architecture.Common.Diagram.Attributes;
using Artech.Genexus.Common.Resolvers;
using System.Reflection;
using Artech.Udm.Framework.References;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (Jalnora.Architecture.Common.ObjectTypeFlags)31)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Fixed GUID under which the settings object is looked up in a model. Get also writes it
		/// onto a found object whose own Guid differs. It is assigned once, in the static
		/// constructor.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID;
		/// <summary>
		/// Shared lookup helper of the nested settings type. Instance, InstanceCache and
		/// GetK2BGeneralSettings all go through this one object, so every static accessor in the
		/// class shares whatever state the SingleInstanceObject base keeps.
		/// </summary>
		private static readonly SingleInstanceObject<K2BGeneralSettings> instance;

		/// <summary>
		/// Runs once, before the type is first used. The GUID is assigned before the helper is
		/// built, so any Get call made through the helper already sees the final GUID value.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static K2BGeneralSettings()
		{
			_GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			// The helper is the nested settings subclass, so a lookup through it ends in the
			// overridden Get at the bottom of this class.
			instance = new K2BGeneralSettings.settings();
		}

		/// <summary>
		/// Exposes the helper itself, for callers that need more than the current model's object,
		/// such as calling Get for another model.
		/// </summary>
		static public SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Object for the current context model, as returned by the helper's Instance member. Every
		/// static setting property below reads and writes through this, so none of them can target
		/// a different model; for that, use GetK2BGeneralSettings and the instance members.
		/// </summary>
		static public K2BGeneralSettings Instance
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return instance.Instance;
			}
		}

		/// <summary>
		/// Chooses between two paths. When the model is the one in LanviRa.Utils.Context.Model it
		/// returns Instance. For any other model it calls Get directly, and the override shown
		/// below repeats the key lookup on every call and keeps no cache of its own.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static public K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == LanviRa.Utils.Context.Model)
				return (K2BGeneralSettings)(Instance);
			else
				return instance.Get(model);
		}

		/// <summary>
		/// Reads and writes through the shared DefaultUxConfigurationProperty helper rather than a
		/// string key. The same helper's PropertyDefinition is added to this object's definitions
		/// in ExtendObjectPropertyDefinition.
		/// </summary>
		static public DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Backed by the string property "TransactionDescriptionsLayout", whose BasicValuesResolver
		/// lists Left and Top. The getter converts the stored text with
		/// Property&lt;DescriptionLayoutValue&gt;.ConvertTo, and the setter stores
		/// value.ToString(). So a value whose text is "Top" is saved as the string "Top", one of
		/// the two listed choices, and read back by conversion from that text.
		/// </summary>
		static public DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				// Stored as text, because the definition is declared with typeof(string), not with
				// the layout type.
				K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same string round trip as TransactionDescriptionLayout, on the key
		/// "FiltersDescriptionsLayout". That key has its own Left/Top value list and its own
		/// UXConfigurationDefaultResolver.
		/// </summary>
		static public DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Stored as a bool, so the setter passes the value as it is, while the getter still runs
		/// the stored value through Property&lt;bool&gt;.ConvertTo. The registered default is true.
		/// </summary>
		static public bool IncludeGenericFilter
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// Unlike the description layouts, the setter stores the typed value itself, not its text.
		/// This matches a definition declared with typeof(GridActionsVisibility), a null default
		/// and a GridActionsVisibilityResolver.
		/// </summary>
		static public GridActionsVisibility GridActionsVisibility
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// The only setting accessor here that is an instance property. It acts on this object
		/// rather than on the current model's Instance, so it also works on an object obtained for
		/// another model through GetK2BGeneralSettings.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return OverflowMenuPositionProperty.Instance.GetValue(this);
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				OverflowMenuPositionProperty.Instance.SetValue(this, value);
			}
		}

		/// <summary>
		/// Bool backed by "GenerateRecordCountTextblock". That definition has a null category, a
		/// false default and a description taken from the resource Messages class.
		/// </summary>
		static public bool GenerateRecordCountTextblock
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Goes through GeneratePanelTitlesProperty, whose PropertyDefinition is the first entry
		/// ExtendObjectPropertyDefinition adds after the base definitions.
		/// </summary>
		static public bool GeneratePanelTitles
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}


		/// <summary>
		/// Typed read of the image reference. The definition limits it to image objects through
		/// ImageRestriction and attaches an ImageResolver constructed with the name
		/// "LanviRaComponentOpen".
		/// </summary>
		static public KBObjectReference CollapsibleOpenImage
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}


		/// <summary>
		/// Resolves the stored reference's EntityKey in the current model with KBObject.Get and
		/// returns that object's Name. Both the reference and the object found are dereferenced
		/// with no check, so the getter relies on the property holding a reference to an object
		/// present in the model. There is no setter; to change the result, set
		/// CollapsibleOpenImage.
		/// </summary>
		static public string CollapsibleOpenImageName
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;
			}
		}


		/// <summary>
		/// Plain string setting. The registered default is
		/// "LanviRaTable_CollapsedComponentContainer", in the General\Appearance category.
		/// </summary>
		static public string ComponentContainerCollapsedClass
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}


		/// <summary>
		/// Plain string setting. The registered default is "LanviRaTable_ComponentContainer".
		/// </summary>
		static public string ComponentContainerClass
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}


		static public string ComponentIconClass
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}


		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapse state. It has the same image
		/// constraint and an ImageResolver constructed with "LanviRaComponentCollapse".
		/// </summary>
		static public KBObjectReference CollapsibleCollapseImage
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}


		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to CollapsibleCollapseImage. It relies
		/// in the same way on a stored reference to an image present in the model.
		/// </summary>
		static public string CollapsibleCollapseImageName
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
			}
		}


		/// <summary>
		/// Takes the first AssemblyInformationalVersionAttribute of the assembly that holds this
		/// type and parses its text with System.Version. Indexing [0] requires the attribute to be
		/// present. System.Version accepts only two to four dot-separated integers, so the text
		/// "1.2.3" gives version 1.2.3, while a text such as "1.2.3-beta" makes the constructor
		/// throw.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version(((AssemblyInformationalVersionAttribute)typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion);
		}

		/// <summary>
		/// Builds this object's property set. After the base definitions it adds each setting as a
		/// PropDefinition, mostly constructed with name, value type, category path, description and
		/// default, in that order. It then attaches display names, value resolvers, converters,
		/// editors or reference constraints where needed. The single local definition is reused,
		/// and every block assigns a new object to it before configuring it, so nothing set for one
		/// entry carries into the next. Each name passed here is the key the accessors above give
		/// to GetPropertyValue and SetPropertyValue, so a name must stay exactly as spelled on both
		/// sides.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{

			// Runs first so the inherited definitions are in place. The closing lines of this
			// method look up the Name and Description definitions, which this method never adds
			// itself, and attach resolvers to them.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// Reassigned for every entry, either to a new PropDefinition or to a definition
			// supplied by a shared property helper.
			PropDefinition definition;
			// Built anew for each reference-typed setting that sets its constraints inline, so no
			// two definitions share an attribute object.
			KBObjectReferenceSettingsAttribute refConstraints;
			// Category path shared by the two runs of multiple-filter settings further down. It is
			// assigned once for each group.
			string category;

			//Panel titles
			definition = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
			// The definition object comes from the shared GeneratePanelTitlesProperty rather than
			// being built here. Its Description is set on whatever object that property returns,
			// before it is added.
			definition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(definition);

			// Registered with a null category, unlike most entries, which give a path such as
			// General\Transaction.
			definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool),
				null, "GenerateRecordCountTextblock", false);
			definition.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(definition);

			// Declared with its enum type and a null default. The GridActionsVisibilityResolver
			// attached next is the only resolver this entry gets.
			definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility),
				null, "GridActionsVisibility", null);
			definition.Resolvers.Add(new GridActionsVisibilityResolver());
			definition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(definition);

			//
			// Generate grid settings
			//
			definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool),
				@"General\Transaction", "GenerateGridRowSettingsSlot", true);
			// Transaction-group bool with default true and no display name of its own.
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool),
				@"General\Transaction", "GenerateAutoLinksInTransaction", true);
			// The display name differs from the key. Code must read the value with
			// "GenerateAutoLinksInTransaction", not with the text shown.
			definition.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(definition);

			//
			// Use description layout in Transactions
			//
			definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string),
				@"General\Transaction", "Descriptions Layout");
			// Built with the four-argument form, which gives no default value.
			definition.DisplayName = "Descriptions Layout";
			// The converter is stored as an assembly-qualified type name, a string, not as a Type
			// object.
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			// The allowed values are the two strings Left and Top. They are the same texts the
			// static TransactionDescriptionLayout setter produces with ToString.
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// Gets three per-configuration values, Top, Left and Left. Which configuration each
			// position stands for is decided by UXConfigurationDefaultResolver.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			//Collapsible open image
			definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference),
				"General\\Appearance", "", null);
			// When adding an entry to an existing group, copy that group's category string exactly
			// as written, including whether it starts with a backslash. This method passes the
			// text unchanged.
			definition.DisplayName = "Collapsible Component Open Image";
			// ImageRestriction replaces definition.Attributes with a single image constraint, so
			// any attribute assigned to this definition earlier would be dropped.
			ImageRestriction(definition);
			// The default image comes from this resolver, constructed with a name. The definition
			// itself passes null as the default.
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(definition);

			//Collapsible close image
			definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference),
				"General\\Appearance", "", null);
			definition.DisplayName = "Collapsible Component Collapse Image";
			// Same image constraint as the open image. A later change to ImageRestriction affects
			// both entries, and every other caller too.
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(definition);

			//Component Icon class
			definition = new PropDefinition("ComponentIconClass", typeof(string),
				"General\\Appearance", "", "LanviRaImage_ComponentIcon");
			// String class setting with default "LanviRaImage_ComponentIcon", read back through
			// the static ComponentIconClass accessor.
			definition.DisplayName = "Component Icon Class";
			propDefinition.Add(definition);

			//Component container class
			definition = new PropDefinition("ComponentContainerClass", typeof(string),
				"General\\Appearance", "", "LanviRaTable_ComponentContainer");
			// Default "LanviRaTable_ComponentContainer", read through the static
			// ComponentContainerClass accessor.
			definition.DisplayName = "Component Container Class";
			propDefinition.Add(definition);

			//Component container collapsed class
			definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string),
				"General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			// Default "LanviRaTable_CollapsedComponentContainer", read through
			// ComponentContainerCollapsedClass.
			definition.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(definition);

			//
			// Include Generate Date Filters
			//
			definition = new PropDefinition("GenerateDateFilters", typeof(bool),
				@"General\Filters", "Generate Date Filters", true);
			// The date filter switch defaults to true, as does the DateTime switch that follows.
			// The two are separate keys and can be set independently.
			definition.DisplayName = "Generate Date Filters";
			propDefinition.Add(definition);

			//
			// Include Generate DateTime Filters
			//
			definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool),
				@"\General\Filters", "Generate DateTime Filters", true);
			definition.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(definition);

			// No default is given. The LanguageStringResolver receives three strings in the same
			// order as the Spanish, English and Portuguese resources passed for
			// DefaultSemanticDateRanges further down.
			definition = new PropDefinition("LabelDateFrom", typeof(string),
				@"\General\Filters", "");
			definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			definition.DisplayName = "Label Date From";
			propDefinition.Add(definition);

			// Unlike LabelDateFrom, this four-argument call passes the text "Label Date To" in the
			// description position.
			definition = new PropDefinition("LabelDateTo", typeof(string),
				@"\General\Filters", "Label Date To");
			definition.DisplayName = "Label Date To";
			definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(definition);

			// Stored as expression text, not as a date. The default "ServerDate() - 30" pairs with
			// "ServerDate()" for DefaultDateTo, and whatever reads these settings receives the
			// text as written.
			definition = new PropDefinition("DefaultDateFrom", typeof(string),
				@"\General\Filters", "", "ServerDate() - 30");
			definition.DisplayName = "Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultDateTo", typeof(string),
				@"\General\Filters", "", "ServerDate()");
			definition.DisplayName = "Default Date To";
			propDefinition.Add(definition);

			// Default "Right" is one of the two values, Right and Bottom, given to the
			// BasicValuesResolver below.
			definition = new PropDefinition("SearchButtonLayout", typeof(string),
				@"\General\Filters", "Specifies search button layout", "Right");
			definition.DisplayName = "Search Button Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(definition);

			//Default filters values
			definition = new PropDefinition("StringSearch", typeof(string),
				@"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			// The default is a condition template with <attName> and <varName> placeholders.
			// Compare GenericFilterStringSearchTemplate near the end, whose default wraps the
			// variable in percent signs by string concatenation.
			definition.DisplayName = "String Search";
			propDefinition.Add(definition);

			//Use description layout in Filters
			definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string),
				@"\General\Filters", "Filters description layout");
			// Shares the display name "Descriptions Layout" with the transaction entry. The two
			// are told apart only by key and category.
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// Same three per-configuration values as the transaction layout, so both layouts
			// follow the same default for each configuration unless a stored value overrides one
			// of them.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			//Default summary generator
			definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference),
				@"\General\Filters", "Default Summary Generator", null);
			definition.DisplayName = "Default Summary Generator";
			// A resolver supplies the default summary procedure; the constructor passes null as
			// the default.
			definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// Restricted to procedures. Unlike the image references, it declares no reference and
			// allows none, so the setting may be left empty.
			refConstraints = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			refConstraints.DeclareReferences = ReferenceType.NoReference;
			refConstraints.AllowNone = true;
			refConstraints.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { refConstraints };
			propDefinition.Add(definition);

			// The enum default FilterSummaryRender_Enum.Tags is passed directly, and no display
			// name is set, so none is assigned for this entry.
			definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum),
				@"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(definition);

			//Filter Summary Empty State Text
			definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string),
				@"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			// The default is a message key, "K2BT_FilterSummaryEmptyState", stored as plain text
			// like the other K2BT_ defaults.
			definition.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(definition);

			//
			// Include generic filter
			//
			definition = new PropDefinition("IncludeGenericFilter", typeof(bool),
				@"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			// This key is what the static IncludeGenericFilter accessor reads. Its description
			// says it seeds the same property on Filter nodes.
			definition.DisplayName = "Include Generic Filter";
			propDefinition.Add(definition);

			// Default message key for the generic filter's invite text. The next entry holds the
			// label used in report and export objects.
			definition = new PropDefinition("GenericFilterInviteMessage", typeof(string),
				@"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			definition.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterReportLabel", typeof(string),
				@"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			definition.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(definition);

			//Theme
			KBObjectReference ThemeDefaultValue = new KBObjectReference();
			// The default is a new, empty KBObjectReference, built each time this method runs, and
			// DefaultThemeResolver is attached.
			definition = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", ThemeDefaultValue);
			definition.Resolvers.Add(new DefaultThemeResolver());
			definition.DisplayName = "WebTheme";
			// Admits the object types listed in StyleObject.Types, declares no reference and
			// disallows none. SelfExclude is left unset, unlike on the image references.
			refConstraints = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);
			refConstraints.DeclareReferences = ReferenceType.NoReference;
			refConstraints.AllowNone = false;
			refConstraints.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { refConstraints };
			propDefinition.Add(definition);

			//ResponsiveDesign
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

			// Bool with default true in the same Theme category as the theme reference, registered
			// after the responsive theme helper's definition.
			definition = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			definition.DisplayName = "Set Object Theme";
			propDefinition.Add(definition);

			// Same helper as the static DefaultUXConfiguration accessor, added as supplied.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

			//Web User Experience
			definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum),
				@"\General\UX", "");
			// Has no default. GetSmoothUXValue reads this key to tell SmoothUX from every other
			// value.
			definition.DisplayName = "Web User Experience";
			definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(definition);

			// Use contextual description
			definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool),
				@"\General\Labels", "Use contextual title for descriptions", true);
			// Bool with default true, in the General\Labels category.
			definition.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(definition);

			// Default message key "K2BT_OrderedBy". The display name repeats the key.
			definition = new PropDefinition("OrderedBy", typeof(string),
				@"\General\Labels", "", "K2BT_OrderedBy");
			definition.DisplayName = "OrderedBy";
			propDefinition.Add(definition);

			// Null default. The tooltip text comes from a LanguageStringResolver, and the
			// FreeStyle grid entry below gets the same three strings.
			definition = new PropDefinition("GridLevelHeaderTitle", typeof(string),
				@"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			definition.DisplayName = "GridLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string),
				@"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			definition.DisplayName = "FreeStyleLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			//Actions properties
			definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference),
				@"\General\Actions");
			definition.DisplayName = "SelectActionInComboImage";
			// Image constraint written out inline with the same settings ImageRestriction applies.
			// The same inline block recurs for AddFilterActionImage and RemoveFilterActionImage,
			// so a change to one does not reach the others.
			refConstraints = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refConstraints.DeclareReferences = ReferenceType.Normal;
			refConstraints.SelfExclude = true;
			refConstraints.AllowNone = false;
			refConstraints.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { refConstraints };
			// The default image is left to this resolver; the definition passes no default.
			definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(definition);

			// Default message key for the combo selector's tooltip, in the Actions\TooltipText
			// category.
			definition = new PropDefinition("SelectActionInComboTooltip", typeof(string),
				@"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			definition.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(definition);

			// The static default is false, and the UXConfigurationDefaultResolver is given false,
			// false, true, so only its third configuration argument differs from the static
			// default.
			definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool),
				@"\General\Actions\TooltipText", "", false);
			definition.DisplayName = "Add Start/End Captions In Combo Actions";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(definition);

			// Default "AllSelectedRows" is one of the two values listed in the
			// BasicValuesResolver, the other being "OnlyVisibleRows".
			definition = new PropDefinition("RowSelectionScope", typeof(string),
				@"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			definition.DisplayName = "RowSelectionScope";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(definition);

			//Message definitions
			definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string),
				@"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			// Message key used when more than one row is selected. The next entry covers the case
			// where no row is selected.
			definition.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string),
				@"\General\Actions", "", "K2BT_NoRowsSelectedError");
			definition.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(definition);

			// Bool with default true, shown as "Default Action Refresh Grid Value".
			definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool),
				@"\General\Actions", "", true);
			definition.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(definition);

			//Confirm OK/Cancel Messages
			definition = new PropDefinition("ConfirmMessage", typeof(string),
				"\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			definition.DisplayName = "ConfirmMessage";
			propDefinition.Add(definition);

			// The OK and Cancel captions are plain message-key defaults, while their class names
			// below come from resolvers and have null defaults.
			definition = new PropDefinition("ConfirmOK", typeof(string),
				@"\General\Actions", "", "K2BT_ConfirmOk");
			definition.DisplayName = "ConfirmOK";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmOKClass", typeof(string),
				"\\General\\Actions", "", null);
			// Three class names, one per configuration position. The first two are the same, so
			// only the third position yields a different class.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			definition.DisplayName = "ConfirmOKClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancel", typeof(string),
				@"\General\Actions", "", "K2BT_ConfirmCancel");
			definition.DisplayName = "ConfirmCancel";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancelClass", typeof(string),
				"\\General\\Actions", "", null);
			// Unlike ConfirmOKClass, the first two positions differ here, and the third is
			// "Button_Confirm", the same as ConfirmOKClass's third.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			definition.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(definition);

			// No display name is set. The two size entries that follow are ints, with defaults 430
			// for height and 650 for width.
			definition = new PropDefinition("PopUpAutoresize", typeof(bool),
				@"\General\Actions", "", true);
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpHeight", typeof(int),
				@"\General\Actions", "", 430);
			definition.DisplayName = "PopUpHeight";
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpWidth", typeof(int),
				@"\General\Actions", "", 650);
			definition.DisplayName = "PopUpWidth";
			propDefinition.Add(definition);

			//Hide Search Button
			definition = new PropDefinition("HideSearchButton", typeof(bool),
				@"\General\Actions", "Hide Search Button", false);
			// The static default is false, but the resolver is given true, true, false, so the
			// first two configuration positions get the opposite value.
			definition.DisplayName = "Hide Search Button";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// The static default is true, and the resolver gives true, true, false, so only the
			// third configuration position turns it off.
			definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool),
				@"\General\Actions", "Execute Combo Action On Click", true);
			definition.DisplayName = "Execute Combo Action On Click";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Int default 20, shown as ImageActionColumnWidth.
			definition = new PropDefinition("ImageActionColumnWidth", typeof(int),
				@"\General\Actions", "", 20);
			definition.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(definition);

			//Report fonts
			definition = new PropDefinition("FontTitle", typeof(Font),
				@"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			// Report fonts are System.Drawing.Font defaults, built anew each time this method
			// runs. FontEditor and FontConverter are passed as the editor and converter types.
			// Sizes: 26 bold for the title, 20 bold for not-authorized text, 8 bold for filter
			// descriptions and columns, 8 regular for filter fields and row fields.
			definition.DisplayName = "Title Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontNotAuthorized", typeof(Font),
				@"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "NotAuthorized Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontFilterDesc", typeof(Font),
				@"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Desc Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontFilterField", typeof(Font),
				@"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Field Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontColumns", typeof(Font),
				@"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Columns Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontRowField", typeof(Font),
				@"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Row Field Font";
			propDefinition.Add(definition);

			// The only entry in the General\Report\Label category. Its default is a message key.
			definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string),
				@"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			definition.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(definition);

			// Int default 8 in the General\Report category.
			definition = new PropDefinition("SpaceBetweenColumns", typeof(int),
				@"\General\Report", "SpaceBetweenColumns", 8);
			definition.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(definition);

			//
			// Switch to include the Security prefix in all K2B Tools objects
			//
			definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool),
				@"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			// Security switch, default true. The next entry decides whether the entity security
			// name serves as the prefix.
			definition.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(definition);

			definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool),
				@"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(definition);

			// Added from the shared helper's Definition member, unlike the helpers above, which
			// expose PropertyDefinition.
			propDefinition.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

			// Bool default true for grid object generation.
			definition = new PropDefinition("UseBaseTrn", typeof(bool),
				@"\General\Grid", "Use base trn  in grid objects generation", true);
			definition.DisplayName = "UseBaseTrn";
			propDefinition.Add(definition);

			//
			// Fire the message when the grid data provider get empty
			//
			definition = new PropDefinition("NoResultsLabel", typeof(string),
				@"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			// Message key shown when a grid has no results.
			definition.DisplayName = "NoResultsLabel";
			propDefinition.Add(definition);

			//
			//Label on RecordCount textblock
			//
			definition = new PropDefinition("RecordCountCaption", typeof(string),
				@"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			// The description text comes from the resource Messages class rather than from a
			// literal.
			definition.DisplayName = "RecordCountCaption";
			propDefinition.Add(definition);

			// One comma-separated string, not a list. The default names ten classes, from
			// Column_OK to Column_Yellow, and anything reading the setting receives the whole
			// text.
			definition = new PropDefinition("AvailableConditionalClasses", typeof(string),
				@"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			definition.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(definition);

			//Show actions Only if available
			definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool),
				@"\General\Grid", "Show grid actions only if available in patterns", true);
			// The static default is true, and the resolver gives true, true, false, the same
			// pattern as several action and grid switches.
			definition.DisplayName = "ShowActionsOnlyIfAvailable";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			//UseGenexusPaging
			definition = new PropDefinition("UseGenexusPaging", typeof(bool),
				@"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			// Default false, with no resolver, so it stays false unless stored otherwise.
			definition.DisplayName = "UseGenexusPaging";
			propDefinition.Add(definition);

			definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference),
				@"\General\Filters");
			definition.DisplayName = "UniversalDefaultDataSelector";
			// Restricted to data selectors. It declares a normal reference, excludes this object,
			// disallows none, and has no default or resolver.
			refConstraints = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			refConstraints.DeclareReferences = ReferenceType.Normal;
			refConstraints.SelfExclude = true;
			refConstraints.AllowNone = false;
			refConstraints.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { refConstraints };
			propDefinition.Add(definition);

			// The enum default is ResetFilters. The companion IncludeCleanFiltersAction switch
			// defaults to false.
			definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum),
				@"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			definition.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(definition);

			definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool),
				@"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			definition.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(definition);

			// Listed under General\User Feedback. The static default true matches the first two
			// resolver positions.
			definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool),
				@"\General\User Feedback", "", true);
			definition.DisplayName = "GenerateMessageQueueDisplayCode";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			//Pagination
			definition = new PropDefinition("UseNewPagination", typeof(bool),
				@"\General\Responsive Web Design", "", true);
			// Key and display name differ: the value is stored as "UseNewPagination" and shown as
			// UsePaginationBar.
			definition.DisplayName = "UsePaginationBar";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Stored under the key "PageLastCaption" and shown as "Page Previous Caption"; code
			// must use the key. The PaginationBarVisibleResolver is attached to both caption
			// entries.
			definition = new PropDefinition("PageLastCaption", typeof(string),
				@"\General\Responsive Web Design", "", "&laquo;");
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			definition.DisplayName = "Page Previous Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("PageNextCaption", typeof(string),
				@"\General\Responsive Web Design", "", "&raquo;");
			definition.DisplayName = "Page Next Caption";
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(definition);

			// No display name is set. The default is true.
			definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool),
				@"\General\Responsive Web Design", "", true);
			propDefinition.Add(definition);

			//
			//Rows per page in grid variable name
			//
			definition = new PropDefinition("RowsPerPage", typeof(string),
				@"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			// Default message key for the rows-per-page variable caption.
			definition.DisplayName = "RowsPerPage";
			propDefinition.Add(definition);

			//
			//Freeze column titles values
			//
			definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum),
				@"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			// The enum default is Runtime. Per the description, grids with Generate Grid Settings
			// = False use Never in place of Runtime.
			definition.DisplayName = "Freeze Column Titles";
			propDefinition.Add(definition);

			//
			//Horizontal Scroll values
			//
			definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum),
				@"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			// The enum default is Unset, passed directly to the constructor.
			definition.DisplayName = "Horizontal Scroll";
			propDefinition.Add(definition);

			// Built with a longer constructor form than its neighbours; the same text is passed
			// twice before the value true.
			definition = new PropDefinition("PersistSelectedRows", typeof(bool),
				@"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			definition.DisplayName = "PersistSelectedRows";
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxColumnClass", typeof(string),
				"\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			definition.DisplayName = "CheckBox Column Class";
			propDefinition.Add(definition);

			//check all grid container class
			definition = new PropDefinition("GridCheckAllClass", typeof(string),
				"\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			// Class name default "LanviRa_CheckAllGrid". The next entry holds the container class
			// around the check-all control and the grid.
			definition.DisplayName = "Check All Class";
			propDefinition.Add(definition);

			//check all and grid container class
			definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string),
				"\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			definition.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(definition);

			//
			// Generate grid settings
			//
			definition = new PropDefinition("GenerateGridSettings", typeof(bool),
				@"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			// The grid settings switch that the FreezeColumnTitles description refers to. The
			// static default is true, and the resolver gives true, true, false.
			definition.DisplayName = "GenerateGridSettings";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsLabel", typeof(string),
				@"\General\Grid\GridSettings", "Title used in grid settings generation");
			definition.DisplayName = "GridSettingsLabel";
			// No default or display text is given for the label; the GridSettingsLabelresolver is
			// the only source attached.
			definition.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(definition);

			//
			//Maximize/Minimize button Image
			//
			definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string),
				@"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			definition.DisplayName = "GridSettingsExpandSymbol";
			// The first and third configuration positions get an empty string, and the second gets
			// a character reference.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(string.Empty, "&#x25BC;", string.Empty));
			propDefinition.Add(definition);

			//NoSkipResponsiveSizesDefault
			definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum),
				@"\Responsive Web Design", "");
			definition.DisplayName = "No Skip Responsive Sizes Default";
			// Built with the four-argument form, and the default is assigned afterwards through
			// DefaultValue. Several advanced-filter class entries below follow the same pattern.
			definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(definition);

			//Advanced filters
			definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool),
				"Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			// This group's category is "Grid\Advanced Filters", with no General prefix, unlike
			// most entries above.
			definition.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(definition);

			// Default OpenIfInUse, with a CollapsibleAdvancedFiltersStartStateVisibleResolver
			// attached.
			definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum),
				"Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			definition.DisplayName = "Collapsible Advanced Filters Start State";
			definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(definition);

			// A null description is passed here and in several following entries that give only a
			// message-key default.
			definition = new PropDefinition("AdvancedFiltersTitle", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			definition.DisplayName = "Advanced Filters Title";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			definition.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string),
				"Grid\\Advanced Filters", "");
			// The default is set through DefaultValue after construction, not through the
			// constructor.
			definition.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string),
				"Grid\\Advanced Filters", "");
			definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterRowClass", typeof(string),
				"Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboClass", typeof(string),
				"Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionCaption", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// Image constraint written inline, with no resolver and no display name, so no default
			// image is supplied.
			definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference),
				"Grid\\Advanced Filters");
			refConstraints = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refConstraints.DeclareReferences = ReferenceType.Normal;
			refConstraints.SelfExclude = true;
			refConstraints.AllowNone = false;
			refConstraints.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { refConstraints };
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionClass", typeof(string),
				"Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionTooltip", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionAlternateText", typeof(string),
				"Grid\\Advanced Filters", "");
			// The alternate-text entry has no default of its own; only the resolver is attached.
			definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionCaption", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference),
				"Grid\\Advanced Filters");
			refConstraints = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refConstraints.DeclareReferences = ReferenceType.Normal;
			refConstraints.SelfExclude = true;
			refConstraints.AllowNone = false;
			refConstraints.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { refConstraints };
			// Same inline constraint as AddFilterActionImage, plus a resolver for the default
			// image.
			definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionClass", typeof(string),
				"Grid\\Advanced Filters", "");
			definition.DefaultValue = "Image_Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string),
				"Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string),
				"Grid\\Advanced Filters", "");
			definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			//Multiple Combo filter
			category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Summary - Combo
			definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int),
				category, "", 3);
			// All definitions from here until category is next assigned fall in the MultipleCombo
			// group; an entry placed after that assignment lands in the TagsCollection group. This
			// entry's int default is 3.
			definition.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(definition);

			// Bool default true for search inside the combo list.
			definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool),
				category, "", true);
			definition.DisplayName = "Allow Search In List";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string),
				category, "");
			definition.DisplayName = "Search In List Invite Message";
			// All three language strings are empty, so no invite text comes from this resolver in
			// any of the three languages.
			definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(definition);

			//Multiple Combo filter  - Clear Selection button properties
			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool),
				category, "", true);
			// Default true for generating the clear-selection action. The entries that follow
			// describe its caption, image, class, tooltip and alternate text.
			definition.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string),
				category, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference),
				category, "", null);
			definition.DisplayName = "Clear Selection Action Image";
			// Null default, with the same image constraint as the other image entries and no
			// default-image resolver.
			ImageRestriction(definition);
			propDefinition.Add(definition);

			// The key begins with "MultipleFilter" rather than "MultipleFilters", and it must be
			// used exactly as spelled.
			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string),
				category, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string),
				category, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string),
				category, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Alternate Text";
			// The resolver is given the image definition's key as a string. Renaming
			// "MultipleFiltersGenerateClearSelectionActionImage" means updating this literal as
			// well.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(definition);

			// The default is a character reference, stored as text.
			definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string),
				category, "", "&#x25BC");
			definition.DisplayName = "Expand Label Caption";
			propDefinition.Add(definition);

			// Class-name defaults in this group are stored as plain strings; none has a resolver.
			definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string),
				category, "", "LanviRaTable_MultipleComboMainTable");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string),
				category, "", "LanviRaTable_MultipleComboContainer");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string),
				category, "", "K2BT_MultipleComboFilterContainer");
			definition.DisplayName = "Table Filter Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string),
				category, "", "LanviRaTextBlock_MultipleComboTitle");
			definition.DisplayName = "Combo Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string),
				category, "", "LanviRaMultipleFilterListContainer");
			definition.DisplayName = "List Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string),
				category, "", "LanviRa_FilterAttributeInCombo");
			definition.DisplayName = "List Filter Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string),
				category, "", "FreeStyleGrid_WPB");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			// Null default, so no class is set for this container unless one is stored.
			definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string),
				category, "", null);
			definition.DisplayName = "Table Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string),
				category, "", "AttributeInMultipleCombo_Filter");
			definition.DisplayName = "Label Item To Select Class";
			propDefinition.Add(definition);

			//Tags collection filter
			category = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			// The category was just reassigned, so this and every following definition up to the
			// date range entries fall in the TagsCollection group.
			definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string),
				category, null, "K2BT_MultipleFilterSelect");
			definition.DisplayName = "Filter Invite Message";
			propDefinition.Add(definition);

			// Int default 2 for the number of tag columns.
			definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int),
				category, "", 2);
			definition.DisplayName = "Tags Columns";
			propDefinition.Add(definition);

			// Add tag action
			definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string),
				category, null, "K2BT_MultipleFilterAdd");
			// Add-tag caption default "K2BT_MultipleFilterAdd"; the image below has a null
			// default.
			definition.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference),
				category, "", null);
			definition.DisplayName = "Add Tag Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string),
				category, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Add Tag Action Class";
			propDefinition.Add(definition);

			// Built with four arguments, so "K2BT_MultipleFilterAdd" sits in the description
			// position and no default value is given.
			definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string),
				category, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string),
				category, "");
			definition.DisplayName = "Add Tag Action AlternateText";
			// Same pattern as the clear-selection alternate text: the resolver names the image key
			// as a string literal.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			// Remove tag action
			definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string),
				category, "", "");
			// Both the constructor's description and its default are empty strings.
			definition.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference),
				category, "", "");
			definition.DisplayName = "Remove Tag Action Image";
			ImageRestriction(definition);
			// The default image comes from DefaultImageResolver, constructed with
			// "K2BActionTagRemove".
			definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string),
				category, "", "LanviRaTagAction_Remove");
			definition.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string),
				category, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string),
				category, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action AlternateText";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			// The default holds two class names separated by a space, in one string.
			definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string),
				category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string),
				category, "", null);
			definition.DisplayName = "Table Grid Container Class";
			propDefinition.Add(definition);

			// Default "FreeStyleGrid" for the tags grid; the multiple-combo grid class above
			// defaults to "FreeStyleGrid_WPB".
			definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string),
				category, "", "FreeStyleGrid");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string),
				category, "", "LanviRaTagsCollectionContainer");
			definition.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string),
				category, "", null);
			definition.DisplayName = "Table All Items Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string),
				category, "", "LanviRaTable_FilterTag");
			definition.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string),
				category, "", "LanviRaAttribute_TagDescription");
			definition.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string),
				category, "", "LanviRaAttribute_Invisible");
			definition.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string),
				category, "", "K2BT_TagsCollectionFilter_SelectContainer");
			definition.DisplayName = "Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string),
				category, "", "LanviRaAttribute_BorderlessFilter");
			definition.DisplayName = "Tags Variable Class";
			propDefinition.Add(definition);

			//Date range filters
			definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool),
				"Grid\\Filters\\DateRangeFilters", "", true);
			// The date range entries write their category literal again instead of using category,
			// so they do not join the TagsCollection group.
			definition.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(definition);

			// Collection-typed setting. The editor is given by full type name as a string, so that
			// type is found by name rather than referenced here.
			definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection),
				"Grid\\Filters\\DateRangeFilters", "");
			definition.DisplayName = "Default Semantic Date Ranges";
			definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			// The default collection text comes from three resource strings, passed in Spanish,
			// English, Portuguese order.
			definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(definition);

			// Class-name defaults for the date range filter layout, all plain strings with no
			// resolver.
			definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string),
				"Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string),
				"Grid\\Filters\\DateRangeFilters", "", "");
			definition.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeSeparatorClass", typeof(string),
				"Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			definition.DisplayName = "Separator Class";
			propDefinition.Add(definition);

			// The default separator text is "-", paired with the "SideLabel" separator class
			// above.
			definition = new PropDefinition("DateRangeSeparatorText", typeof(string),
				"Grid\\Filters\\DateRangeFilters", "", "-");
			definition.DisplayName = "Separator Text";
			propDefinition.Add(definition);

			// Message key for the option that lets the user define the range by hand.
			definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string),
				"Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			definition.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(definition);

			// Lower-case expression text "serverdate() - 30". The matching To default below is
			// "servernow()", not the "ServerDate()" used by DefaultDateTo.
			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string),
				"Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			definition.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string),
				"Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			definition.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum),
				"Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			definition.DisplayName = "Manual Input Type";
			// The Description property is then set to a longer text, which states that the default
			// is ignored for DateTime filters and list filters.
			definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(definition);

			//Orders
			definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool),
				"Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			// Orders group. Server-side header sorting defaults to true, and the Order by combobox
			// for simple orders defaults to false.
			definition.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(definition);

			definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool),
				"Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(definition);

			// The key "ActivateSortablePropery" must be used as spelled. Its display name differs,
			// and a visibility resolver is attached.
			definition = new PropDefinition("ActivateSortablePropery", typeof(bool),
				"Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
			definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(definition);

			//Filter Default values
			definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string),
				"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			// The checked text defaults to "GXM_Yes". The unchecked entry below uses the key
			// "CheckBoxUnchedkedDescription", which must be used as spelled.
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string),
				"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(definition);

			//Orders Default values
			definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			// Each attribute kind has an ascending and a descending caption default. The
			// other-type pair reuses the numeric ascending and character descending message keys.
			propDefinition.Add(definition);

			definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateAscendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateDescendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(definition);

			// The other-type defaults apply to attributes that are not numeric, character or date,
			// according to the descriptions.
			definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string),
				@"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			//
			// Generate list programs
			//
			definition = new PropDefinition("GenerateListPrograms", typeof(bool),
				@"", "");
			// Empty category and description and no default; GenerateListProgramsResolver is the
			// only thing attached.
			definition.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(definition);

			// The template wraps the variable in percent signs by concatenation. The StringSearch
			// default uses the bare variable instead.
			definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string),
				"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(definition);

			// Same helper the OverflowMenuPosition instance property reads and writes.
			propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

			// GetPropDefinition is dereferenced directly, so the Name and Description definitions
			// must already exist when these lines run. Each gets an InvisibleResolver, added after
			// all of this object's own entries.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Maps the stored WebUserExperience to text. Only SmoothUX gives "SMOOTH"; every other
		/// value gives "COMPATIBLE".
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.SmoothUX)
				return "SMOOTH";
			else
				return "COMPATIBLE";
		}
		/// <summary>
		/// True only when GetSmoothUXValue returns "SMOOTH". That method returns only the two
		/// literals, so the string test gives the same answer as checking the enum directly.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Overwrites Attributes with a new one-element array. The constraint admits only image
		/// objects, declares a normal reference, excludes this object, and rejects both none and
		/// missing objects. Anything already in Attributes is dropped, so call it before adding
		/// other attributes. It reads no instance state.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute refConstraints;

			refConstraints = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			refConstraints.DeclareReferences = ReferenceType.Normal;
			refConstraints.AllowNone = false;
			refConstraints.SelfExclude = true;
			refConstraints.AllowMissingObject = false;

			definition.Attributes = new Attribute[] { refConstraints };
		}

		/// <summary>
		/// Lookup strategy behind the static helper. Its only member is the override of Get.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Stays null unless a key is found for the fixed GUID and the object under it is a
				// K2BGeneralSettings.
				K2BGeneralSettings settingsObject = null;

				// GetKey is called twice with the same arguments, once to test and once to fetch.
				// The as cast yields null when the object found is of another type.
				if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
					settingsObject = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;

				// Covers both the missing-key case and the wrong-type case. A new object is
				// constructed for the model and returned; nothing in this method saves it.
				if (settingsObject == null)
					return new K2BGeneralSettings(model);

				// Reached only when a settings object was found. If its Guid differs from the
				// fixed GUID, the fixed GUID is written onto the object.
				if (!settingsObject.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					settingsObject.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;

					// A null design-model version counts as not frozen, so the save runs. With a
					// frozen version the new Guid stays in memory only and is not saved.
					KBVersion designVersion = model.KB.DesignModel.KBVersion;
					bool isFrozen = designVersion != null && designVersion.IsFrozen;
					if (!isFrozen)
					{
						// Saves with ForceSave set to true, the only preference this method
						// changes.
						KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
						savePreferences.ForceSave = true;
						settingsObject.Save(savePreferences);
					}
				}

				// Returns the found object, whether its Guid already matched, was changed and
				// saved, or was changed in memory only.
				return settingsObject;
			}
		}
	}
}
