/*
 * Defines a per-model settings object, registered under one fixed GUID, that holds general options
 * as named, typed properties with categories, defaults and resolvers. The static constructor sets
 * that GUID and creates the nested settings lookup. Instance and GetSELDAZOGeneralSettings hand
 * out the object through it: the lookup finds the stored object by the GUID's key, creates a new
 * one when none exists, or resets its Guid and force-saves it unless the model's KB version is
 * frozen. ExtendObjectPropertyDefinition registers every property after the base definitions. The
 * static accessors read and write through Instance by property name, so their names must match
 * those registrations.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Genexus.Common.Properties.WBP;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Properties.WBP;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;


namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
	public partial class SELDAZOGeneralSettings : KBObject

	{
		/// <summary>
		/// Supplies the lookup that SingleInstanceObject runs for a model: Instance, InstanceCache
		/// and GetSELDAZOGeneralSettings all reach this Get override through the static instance
		/// field.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// NoInlining stops the JIT from inlining this method, so it always runs as its own
			/// call frame; every accessor and method in this class carries the same attribute.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Starts as null so that a missing key and a stored object of another type both
				// take the creation branch below.
				SELDAZOGeneralSettings obj = null;
				// GetKey is called once for the test and again for the fetch; when it returns
				// null, no stored object exists for the fixed GUID in this model.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					// The as cast gives null when the object stored under that key is not a
					// SELDAZOGeneralSettings, which also leads to a new object being built.
					obj = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}
				// Read before branching but used only when an existing object must be corrected; a
				// frozen KB version means that object is not saved here.
				bool isFrozen = model.KBVersion.IsFrozen;
				if (obj == null)
				{
					// No save is made on this branch; the new object is only constructed for the
					// model and returned.
					obj = new SELDAZOGeneralSettings(model);
				}
				else if (!obj.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					// The Guid is reset even when the version is frozen, so in that case the
					// corrected value exists only on the in-memory object and is not written back.
					obj.Guid = _GeneralSettingsObjectGUID;
					// Created on every correction, but only passed to Save when the version is not
					// frozen.
					KBObjectSavePreferences saveOptions = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						// ForceSave is set so the save goes through even though only the Guid
						// changed.
						saveOptions.ForceSave = true;
						obj.Save(saveOptions);
					}
				}
				// Never null: the null case is replaced with a new object, so callers of Instance
				// and GetSELDAZOGeneralSettings can use the result without a null check.
				return obj;
			}
		}

		#region Singleton implementation
		/// <summary>
		/// The one lookup shared by every model; it is readonly and assigned once in the static
		/// constructor, so all static accessors go through the same object.
		/// </summary>
		private static readonly SingleInstanceObject<SELDAZOGeneralSettings> instance;
		/// <summary>
		/// The fixed identity of the settings object in every model; settings.Get looks the object
		/// up by this GUID's key and resets a stored object's Guid to it.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SELDAZOGeneralSettings()
		{
			// Assigned before the lookup is created; settings.Get reads this field whenever a
			// model is resolved.
			_GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			// The nested settings type is the only SingleInstanceObject implementation this class
			// creates, so every lookup follows the find, create or correct logic above.
			instance = new settings();
		}

		/// <summary>
		/// Exposes the same lookup object as the private field, so outside code can call Get for a
		/// model of its choice instead of going through Instance.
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
		///  Creates and retrieves an instance of the single instance object that is unique in any Model
		///  Useful when there is only one instance of that object connected to each Knowledge base 
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				// Resolution is delegated to SingleInstanceObject.Instance; whatever model it
				// targets, the object still comes from the Get override in the nested settings
				// class.
				return instance.Instance;
			}
		}

		/// <summary>
		///  Retrieves an instance of the SELDAZOGeneralSettings object for a specified <see cref="KBModel"/>.
		/// </summary>
    	[MethodImpl(MethodImplOptions.NoInlining)]
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// A reference comparison with the current context model: that model is served through
			// Instance, any other model goes straight to Get, which looks the object up again on
			// each call and may save it.
			if (model == LanviRa.Utils.Context.Model)
			{
				return Instance;
			}

			// For a model other than the context one this runs the full lookup, so a stored object
			// with a different Guid is corrected and, when the version is not frozen, saved during
			// this call.
			return instance.Get(model);
		}
		#endregion
		#region Statics

		#region Convenient accessors for properties.
		/// <summary>
		/// Get or set the value of the property
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Goes through the shared DefaultUxConfigurationProperty rather than a name
				// lookup; its definition is added to the property list in
				// ExtendObjectPropertyDefinition, and the value always belongs to the context
				// model's object.
				return DefaultUxConfigurationProperty.Instance.GetValue(Instance);
			}
    		[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(Instance, value);
			}
		}

		/// <summary>
		/// Get or set the value of the property
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The stored name is TransactionDescriptionsLayout, plural, as registered in
				// ExtendObjectPropertyDefinition; the stored text is converted back to
				// DescriptionLayoutValue by Property.ConvertTo.
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
    		[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Written as ToString text because TransactionDescriptionsLayout is registered
				// with type string; the getter converts that text back, so the two directions stay
				// symmetric only while ToString and ConvertTo agree.
				Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Get or set the value of the property
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Reads FiltersDescriptionsLayout, the plural name registered in the Filters
				// category, which also holds the layout as text.
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
    		[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Stores the ToString text, since FiltersDescriptionsLayout is registered as a
				// string property with a fixed list of allowed values.
				Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Get or set the value of the property
		/// </summary>
		public static bool IncludeGenericFilter
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// IncludeGenericFilter is registered as a bool with default true, so until it is
				// set this returns true.
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
			}
    		[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The bool is stored as is, with no text conversion, because the registered type
				// is bool.
				Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// Get or set the value of the property
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// GridActionsVisibility is registered with its own enum type and a null default,
				// so the value returned before any write is whatever ConvertTo gives for the
				// resolved value.
				return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			}
    		[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Stored as the typed value rather than its text, matching the enum type used in
				// the registration.
				Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Get or set the value of the property
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
    		[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Registered as a bool with default false, so this reads false until it is set.
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
    		[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Writes through the context model's object only; to change another model's value,
				// fetch its object with GetSELDAZOGeneralSettings and set the property on it.
				Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}
		#endregion
		#endregion
    		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			// Takes the first AssemblyInformationalVersionAttribute of this assembly and parses
			// its text with Version: with no such attribute, the index 0 access throws
			// IndexOutOfRangeException, and text that is not a plain dotted number, such as
			// 1.2.3-beta, makes the Version constructor throw FormatException, while 1.2.3 parses.
			return new Version(((AssemblyInformationalVersionAttribute)typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion);
		}
    		/// <summary>
    		/// Every property added below becomes a named property of this object, readable with
    		/// GetPropertyValue by the same name, so renaming a definition breaks each string
    		/// lookup of it, including the static accessors above.
    		/// </summary>
    		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs first so the base definitions exist; the last two lines of this method look up
			// Name and Description among them.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// One variable is reused for each new definition; each instance is added before the
			// variable is reassigned, so an Add must never be dropped between two assignments.
			PropDefinition newProp;
			// Judging by the values passed throughout, the arguments are name, value type,
			// category path, description and default value; here the category is null and the
			// default is true.
			newProp = new PropDefinition("GeneratePanelTitles", typeof(bool), null, "GeneratePanelTitles", true);
			propDefinition.Add(newProp);

			// Backs the GenerateRecordCountTextblock static accessor; default false.
			newProp = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			propDefinition.Add(newProp);

			// The default is null, so GridActionsVisibilityResolver is the only other source of
			// behavior this definition is given here.
			newProp = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			newProp.Resolvers.Add(new GridActionsVisibilityResolver());
			propDefinition.Add(newProp);

			// From here the category is a path whose segments are split by backslashes, General
			// then Transaction, which groups related options under one node.
			newProp = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(newProp);

			// DisplayName overrides the text shown for the property; the name
			// GenerateAutoLinksInTransaction stays the key used in lookups.
			newProp = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			newProp.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(newProp);

			// No default argument: StandardValuesConverter together with BasicValuesResolver
			// limits the text to the two listed values, and UXConfigurationDefaultResolver takes
			// three candidate defaults, choosing among them inside that resolver.
			newProp = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			newProp.DisplayName = "Descriptions Layout";
			newProp.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			newProp.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(newProp);

			// Holds a KBObjectReference with a null default; ImageRestriction restricts it to
			// image objects and ImageResolver is given an image name to resolve.
			newProp = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			newProp.DisplayName = "Collapsible Component Open Image";
			// Must come before any other assignment to Attributes, because ImageRestriction
			// replaces the whole Attributes array.
			ImageRestriction(newProp);
			newProp.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			newProp.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(newProp);
			newProp.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(newProp);

			// A plain string property with a literal class-name default and no resolver, so its
			// value is exactly that text until changed.
			newProp = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			newProp.DisplayName = "Component Icon Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			newProp.DisplayName = "Component Container Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			newProp.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(newProp);

			// A bool filter option with default true; it is read only by name, since no static
			// accessor wraps it.
			newProp = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			newProp.DisplayName = "Generate Date Filters";
			propDefinition.Add(newProp);

			// Same pattern as the date filter option above, in the Filters category.
			newProp = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			newProp.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("LabelDateFrom", typeof (string), "\\General\\Filters", "");
			// LanguageStringResolver is given three texts; as in DefaultSemanticDateRanges further
			// down, the order is Spanish, English, Portuguese, and no default argument is passed.
			newProp.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			newProp.DisplayName = "Label Date From";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			newProp.DisplayName = "Label Date To";
			newProp.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(newProp);

			// The default is expression text, ServerDate() - 30, kept as a string; nothing in this
			// class evaluates it.
			newProp = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			newProp.DisplayName = "Default Date From";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			newProp.DisplayName = "Default Date To";
			propDefinition.Add(newProp);

			// The default Right is one of the two values BasicValuesResolver lists, so the default
			// already falls inside the allowed set.
			newProp = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			newProp.DisplayName = "Search Button Layout";
			newProp.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			newProp.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
			propDefinition.Add(newProp);

			// The default is a text template with placeholders in angle brackets, stored verbatim;
			// this class performs no substitution on it.
			newProp = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			newProp.DisplayName = "String Search";
			propDefinition.Add(newProp);

			// Backs the FilterDescriptionLayout accessor; built the same way as
			// TransactionDescriptionsLayout, with the same allowed values and the same three UX
			// candidates.
			newProp = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			newProp.DisplayName = "Descriptions Layout";
			newProp.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			newProp.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(newProp);

			// A reference to a procedure object with a null default;
			// DefaultSummaryGeneratorResolver is added before the reference attribute is built.
			newProp = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			newProp.DisplayName = "Default Summary Generator";
			newProp.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// The reference attribute restricts choices to procedure objects; DeclareReferences is
			// set to the raw value 0, unlike the image properties, which use 1.
			var defaultSummaryGeneratorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			defaultSummaryGeneratorAttribute.DeclareReferences = (ReferenceType)0;
			// AllowNone true lets the reference be left empty, while AllowMissingObject false
			// rejects a reference to an object that does not exist.
			defaultSummaryGeneratorAttribute.AllowNone = true;
			defaultSummaryGeneratorAttribute.AllowMissingObject = false;
			// A new single-element Attributes array, so this is the only attribute on the
			// definition.
			newProp.Attributes = new Attribute[] { defaultSummaryGeneratorAttribute };
			propDefinition.Add(newProp);

			newProp = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			newProp.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(newProp);

			// Backs the IncludeGenericFilter static accessor; the description escapes its inner
			// quotes with backslash-quote in the C# literal.
			newProp = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			newProp.DisplayName = "Include Generic Filter";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			newProp.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			newProp.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(newProp);

			// Unlike most reference properties, the default here is a new empty KBObjectReference
			// rather than null, and DefaultThemeResolver is added to it.
			newProp = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
			newProp.Resolvers.Add(new DefaultThemeResolver());
			newProp.DisplayName = "WebTheme";
			var themeAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			themeAttribute.DeclareReferences = (ReferenceType)0;
			// AllowNone false, so a theme must be chosen, in contrast to the summary generator
			// above.
			themeAttribute.AllowNone = false;
			themeAttribute.AllowMissingObject = false;
			newProp.Attributes = new Attribute[] { themeAttribute };
			propDefinition.Add(newProp);

			// The definition comes prebuilt from ResponsiveWebThemeProperty instead of being built
			// inline.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			newProp = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			newProp.DisplayName = "Set Object Theme";
			propDefinition.Add(newProp);

			// Prebuilt as well; the static DefaultUXConfiguration accessor reads and writes
			// through the same DefaultUxConfigurationProperty class.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Typed with the fully qualified WebUserExperience_Enum from the MODEL properties
			// namespace and resolved by DefaultWebUserExperienceResolver; GetSmoothUXValue reads
			// this property by name.
			newProp = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			newProp.DisplayName = "Web User Experience";
			newProp.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(newProp);

			// A bool label option, default true, shown under the Labels category.
			newProp = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			newProp.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			newProp.DisplayName = "OrderedBy";
			propDefinition.Add(newProp);

			// Default null, so the value comes from LanguageStringResolver, given its three texts
			// in Spanish, English, Portuguese order.
			newProp = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			newProp.DisplayName = "GridLevelHeaderTitle";
			newProp.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(newProp);

			// Same three texts as GridLevelHeaderTitle, for freestyle grids.
			newProp = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			newProp.DisplayName = "FreeStyleLevelHeaderTitle";
			newProp.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(newProp);

			// No default argument; the reference attribute restricts choices to image objects, and
			// DefaultSelectActionInComboImageResolver is added after the attribute.
			newProp = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			newProp.DisplayName = "SelectActionInComboImage";
			var selectActionInComboImageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			// SelfExclude true and DeclareReferences 1 match the settings ImageRestriction
			// applies, but this block writes them out inline.
			selectActionInComboImageAttribute.DeclareReferences = (ReferenceType)1;
			selectActionInComboImageAttribute.SelfExclude = true;
			selectActionInComboImageAttribute.AllowNone = false;
			selectActionInComboImageAttribute.AllowMissingObject = false;
			newProp.Attributes = new Attribute[] { selectActionInComboImageAttribute };
			newProp.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(newProp);

			newProp = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			newProp.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(newProp);

			// Default false, plus UXConfigurationDefaultResolver given false, false, true as its
			// three candidates.
			newProp = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			newProp.DisplayName = "Add Start/End Captions In Combo Actions";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(newProp);

			// The default AllSelectedRows is one of the two listed values, and
			// StandardValuesConverter offers only those two.
			newProp = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			newProp.DisplayName = "RowSelectionScope";
			newProp.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			newProp.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			newProp.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			newProp.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(newProp);

			// A bool with default true; read only by name.
			newProp = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			newProp.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(newProp);

			// The default keeps literal double quotes inside the stored text, unlike ConfirmOK
			// just below, whose default has none.
			newProp = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			newProp.DisplayName = "ConfirmMessage";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			newProp.DisplayName = "ConfirmOK";
			propDefinition.Add(newProp);

			// Default null, so the class name comes from UXConfigurationDefaultResolver and its
			// three candidates.
			newProp = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			newProp.DisplayName = "ConfirmOKClass";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			newProp.DisplayName = "ConfirmCancel";
			propDefinition.Add(newProp);

			// Same pattern as ConfirmOKClass, with three different candidate class names.
			newProp = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			newProp.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(newProp);

			// No DisplayName is set, so the property keeps its own name for display.
			newProp = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(newProp);

			// An int with default 430; PopUpWidth below uses 650. No unit is stated here.
			newProp = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			newProp.DisplayName = "PopUpHeight";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			newProp.DisplayName = "PopUpWidth";
			propDefinition.Add(newProp);

			// Default false, while UXConfigurationDefaultResolver gets true, true, false as its
			// candidates.
			newProp = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			newProp.DisplayName = "Hide Search Button";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			newProp.DisplayName = "Execute Combo Action On Click";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(newProp);

			// An int with default 20, read only by name.
			newProp = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			newProp.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(newProp);

			// Each run of this method builds a new Font from the generic monospace family;
			// FontEditor and FontConverter are given as the editor and converter types, added as
			// two more arguments after the default.
			newProp = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			newProp.DisplayName = "Title Font";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			newProp.DisplayName = "NotAuthorized Font";
			propDefinition.Add(newProp);

			// Size 8 bold; the field fonts below use size 8 without a style.
			newProp = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			newProp.DisplayName = "Filter Desc Font";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			newProp.DisplayName = "Filter Field Font";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			newProp.DisplayName = "Columns Font";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			newProp.DisplayName = "Row Field Font";
			propDefinition.Add(newProp);

			// The category path adds a Label node under Report.
			newProp = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			newProp.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(newProp);

			// An int with default 2.
			newProp = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 2);
			newProp.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(newProp);

			// A bool under Security with default true; the description is passed as literal text.
			newProp = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			newProp.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			newProp.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(newProp);

			// The description holds a double space, kept as is.
			newProp = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			newProp.DisplayName = "UseBaseTrn";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			newProp.DisplayName = "NoResultsLabel";
			propDefinition.Add(newProp);

			// The description comes from the Messages resource rather than a literal.
			newProp = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			newProp.DisplayName = "RecordCountCaption";
			propDefinition.Add(newProp);

			// The default holds many class names joined by commas in one string; this class keeps
			// it as a single value.
			newProp = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			newProp.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(newProp);

			// Default true, with UXConfigurationDefaultResolver getting true, true, false, the
			// same candidates as several other UX-dependent bools here.
			newProp = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			newProp.DisplayName = "ShowActionsOnlyIfAvailable";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			newProp.DisplayName = "UseGenexusPaging";
			propDefinition.Add(newProp);

			// No default argument; the reference is limited to data selector objects, with
			// AllowNone false.
			newProp = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			newProp.DisplayName = "UniversalDefaultDataSelector";
			var universalDefaultDataSelectorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			universalDefaultDataSelectorAttribute.DeclareReferences = (ReferenceType)1;
			universalDefaultDataSelectorAttribute.SelfExclude = true;
			universalDefaultDataSelectorAttribute.AllowNone = false;
			universalDefaultDataSelectorAttribute.AllowMissingObject = false;
			newProp.Attributes = new Attribute[] { universalDefaultDataSelectorAttribute };
			propDefinition.Add(newProp);

			// A bool under User Feedback; default true with the UX resolver set to true, true,
			// false.
			newProp = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			newProp.DisplayName = "GenerateMessageQueueDisplayCode";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(newProp);

			// Registered as UseNewPagination but displayed as UsePaginationBar; lookups must use
			// the registered name.
			newProp = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			newProp.DisplayName = "UsePaginationBar";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(newProp);

			// The default is an HTML entity kept as text; PaginationBarVisibleResolver is added to
			// it and to PageNextCaption.
			newProp = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			newProp.Resolvers.Add(new PaginationBarVisibleResolver());
			newProp.DisplayName = "Page Previous Caption";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			newProp.DisplayName = "Page Next Caption";
			newProp.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(newProp);

			// No DisplayName and no resolver; a plain bool with default true.
			newProp = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(newProp);

			// The category returns to General then Grid after the pagination entries.
			newProp = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			newProp.DisplayName = "RowsPerPage";
			propDefinition.Add(newProp);

			// Six arguments are passed here, with the same text given as both the fourth and fifth
			// and true last.
			newProp = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			newProp.DisplayName = "PersistSelectedRows";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			newProp.DisplayName = "CheckBox Column Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			newProp.DisplayName = "Check All Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			newProp.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(newProp);

			// The category goes one level deeper, General then Grid then GridSettings.
			newProp = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			newProp.DisplayName = "GenerateGridSettings";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(newProp);

			// No default argument; GridSettingsLabelresolver is added to this definition.
			newProp = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			newProp.DisplayName = "GridSettingsLabel";
			newProp.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
			newProp.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(newProp);

			// No default argument; the UX resolver is given an empty string, an HTML entity and an
			// empty string as its three candidates.
			newProp = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			newProp.DisplayName = "GridSettingsExpandSymbol";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
			newProp.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
			newProp.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
			newProp.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
			newProp.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(newProp);

			// The default is a literal class name and a UX resolver is also added.
			newProp = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
			newProp.DisplayName = "GridSettingsSaveButtonClass";
			newProp.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(newProp);

			// The default is set through the DefaultValue property after construction instead of
			// as a constructor argument; the effect on the stored definition is the same
			// assignment.
			newProp = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			newProp.DisplayName = "No Skip Responsive Sizes Default";
			newProp.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(newProp);

			// Categories from here on start at Grid with no General prefix.
			newProp = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			newProp.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(newProp);

			// The default is an enum member, and
			// CollapsibleAdvancedFiltersStartStateVisibleResolver is added to this definition.
			newProp = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			newProp.DisplayName = "Collapsible Advanced Filters Start State";
			newProp.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(newProp);

			// The description is null here, while many other definitions pass an empty string.
			newProp = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			newProp.DisplayName = "Advanced Filters Title";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			newProp.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(newProp);

			// Default set through DefaultValue; the same style is used for the other
			// advanced-filter class names below.
			newProp = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			newProp.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			newProp.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			newProp.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			newProp.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(newProp);

			// Built like SelectActionInComboImage, with the image restriction written inline, but
			// no resolver is added.
			newProp = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			var addFilterImageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			addFilterImageAttribute.DeclareReferences = (ReferenceType)1;
			addFilterImageAttribute.SelfExclude = true;
			addFilterImageAttribute.AllowNone = false;
			addFilterImageAttribute.AllowMissingObject = false;
			newProp.Attributes = new Attribute[] { addFilterImageAttribute };
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			newProp.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(newProp);

			// No default; AddFilterActionAlternateTextResolver is added to this definition.
			newProp = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			newProp.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(newProp);

			// Image reference with the inline restriction, plus
			// RemoveFilterActionImageDefaultResolver added after the attribute.
			newProp = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			var removeAdvancedFilterImageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			removeAdvancedFilterImageAttribute.DeclareReferences = (ReferenceType)1;
			removeAdvancedFilterImageAttribute.SelfExclude = true;
			removeAdvancedFilterImageAttribute.AllowNone = false;
			removeAdvancedFilterImageAttribute.AllowMissingObject = false;
			newProp.Attributes = new Attribute[] { removeAdvancedFilterImageAttribute };
			newProp.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			newProp.DefaultValue = "Image_Action";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(newProp);

			// Mirrors AddFilterActionAlternateText with its own resolver.
			newProp = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			newProp.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(newProp);

			// One local category string is reused for a run of definitions and reassigned later,
			// so moving a definition across that reassignment changes its category.
			string multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// An int with default 3, in the MultipleCombo category held by the local string.
			newProp = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
			newProp.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
			newProp.DisplayName = "Allow Search In List";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
			newProp.DisplayName = "Search In List Invite Message";
			// LanguageStringResolver is given three empty texts here.
			newProp.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
			newProp.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			newProp.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(newProp);

			// Image reference with a null default; ImageRestriction is applied, but no resolver is
			// added.
			newProp = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			newProp.DisplayName = "Clear Selection Action Image";
			ImageRestriction(newProp);
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			newProp.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			newProp.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(newProp);

			// ObjectReferenceNotNullVisibleResolver is given the image property's name as text,
			// which must match MultipleFiltersGenerateClearSelectionActionImage exactly; renaming
			// that property requires changing this string too.
			newProp = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			newProp.DisplayName = "Clear Selection Action Alternate Text";
			newProp.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(newProp);

			// The default is an HTML entity kept as text.
			newProp = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
			newProp.DisplayName = "Expand Label Caption";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
			newProp.DisplayName = "Main Table Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
			newProp.DisplayName = "Table Container Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "Table");
			newProp.DisplayName = "Table Filter Title Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			newProp.DisplayName = "Combo Title Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
			newProp.DisplayName = "List Container Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
			newProp.DisplayName = "List Filter Variable Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
			newProp.DisplayName = "Grid Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", "Table");
			newProp.DisplayName = "Table Items To Select Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
			newProp.DisplayName = "Label Item To Select Class";
			propDefinition.Add(newProp);

			// From here until the date range definitions, every entry falls under TagsCollection
			// instead of MultipleCombo.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			newProp = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
			newProp.DisplayName = "Filter Invite Message";
			propDefinition.Add(newProp);

			// An int with default 2.
			newProp = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
			newProp.DisplayName = "Tags Columns";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
			newProp.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(newProp);

			// Image reference with null default; ImageRestriction replaces the attributes.
			newProp = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			newProp.DisplayName = "Add Tag Action Image";
			ImageRestriction(newProp);
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			newProp.DisplayName = "Add Tag Action Class";
			propDefinition.Add(newProp);

			// Only four arguments, so the last text is passed in the description position and no
			// default is given.
			newProp = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
			newProp.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
			newProp.DisplayName = "Add Tag Action AlternateText";
			// Tied by name to AddMultipleFilterTagsActionImage; both strings must change together.
			newProp.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
			newProp.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(newProp);

			// The default here is an empty string even though the type is KBObjectReference, and
			// DefaultImageResolver is given an image name.
			newProp = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
			newProp.DisplayName = "Remove Tag Action Image";
			ImageRestriction(newProp);
			newProp.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
			newProp.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			newProp.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			newProp.DisplayName = "Remove Tag Action AlternateText";
			// Tied by name to RemoveMultipleFilterTagsActionImage, the same way as the add action.
			newProp.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(newProp);

			// The default holds two class names separated by a space in one string.
			newProp = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			newProp.DisplayName = "Table Container Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", "Table");
			newProp.DisplayName = "Table Grid Container Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
			newProp.DisplayName = "Grid Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
			newProp.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", "Table");
			newProp.DisplayName = "Table All Items Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
			newProp.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
			newProp.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
			newProp.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "Table");
			newProp.DisplayName = "Items To Select Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
			newProp.DisplayName = "Tags Variable Class";
			propDefinition.Add(newProp);

			// The date range definitions use an explicit category literal again rather than the
			// local string.
			newProp = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			newProp.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(newProp);

			// Kept in its own variable; its type is a collection of semantic date range sets.
			var semanticDateRangeSetCollection = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			semanticDateRangeSetCollection.DisplayName = "Default Semantic Date Ranges";
			// The editor is given as a type name string, so it is found by name at run time;
			// renaming or moving that editor type is not caught by the compiler.
			semanticDateRangeSetCollection.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			// The three resource texts are passed in Spanish, English, Portuguese order, the order
			// every LanguageStringResolver call in this method uses.
			semanticDateRangeSetCollection.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(semanticDateRangeSetCollection);

			newProp = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			newProp.DisplayName = "Main Table Class";
			propDefinition.Add(newProp);

			// The default is an empty string.
			newProp = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			newProp.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DateRangeSeparatorClass", typeof (string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			newProp.DisplayName = "Separator Class";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DateRangeSeparatorText", typeof (string), "Grid\\Filters\\DateRangeFilters", "", "-");
			newProp.DisplayName = "Separator Text";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			newProp.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(newProp);

			// The default is expression text in lower case, kept verbatim and not evaluated here.
			newProp = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			newProp.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			newProp.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(newProp);

			// Category Grid then Orders; a bool with default true.
			newProp = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			newProp.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(newProp);

			newProp = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			newProp.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(newProp);

			// Registered as ActivateSortablePropery, spelled that way, with a different display
			// text; lookups must use the registered spelling.
			newProp = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			newProp.DisplayName = "Activate Sortable Grids (Client Sorting)";
			newProp.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(newProp);

			// The description says AttDescription in angle brackets is replaced with the
			// attribute's description; this class only stores the default text.
			newProp = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(newProp);

			newProp = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(newProp);

			// Empty category and description and no default; GenerateListProgramsResolver is added
			// to this definition.
			newProp = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			newProp.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(newProp);

			// Adds an InvisibleResolver to the base Name definition; the base call at the top of
			// this method must have registered Name first.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			// Same for the base Description definition.
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Gets the string to use when filtering by smooth UX
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Reads WebUserExperience by name and compares it with the enum value 1; only that
			// value yields SMOOTH.
			if (this.GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == (WebUserExperience_Enum)1)
			{
				return "SMOOTH";
			}

			// Every other value, including whatever the property resolves to by default, yields
			// COMPATIBLE.
			return "COMPATIBLE";
		}

		/// <summary>
		/// Checks if the current Web User Experience supports Smooth UX
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			// A string comparison with the result of GetSmoothUXValue, so this is true exactly
			// when WebUserExperience equals value 1.
			return GetSmoothUXValue() == "SMOOTH";
		}

    	[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute attr;
			// Limits references to image objects, with the same settings the image properties
			// above write inline.
			attr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attr.DeclareReferences = (ReferenceType)1;
			// SelfExclude true and AllowNone false, so a choice is required; AllowMissingObject
			// false rejects references to objects that do not exist.
			attr.SelfExclude = true;
			attr.AllowNone = false;
			attr.AllowMissingObject = false;
			
			// Replaces the whole Attributes array with this one attribute, discarding any set
			// before; resolvers are a separate list and are not touched.
			definition.Attributes = new Attribute[]{attr};
		}
	}
}
