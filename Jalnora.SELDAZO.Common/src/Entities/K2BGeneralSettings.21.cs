/*
 * Defines a knowledge-base object that holds one model-wide set of pattern generator settings,
 * reached through a single-instance cache keyed by a fixed GUID. The nested lookup class loads the
 * stored object for a model, or builds a new one when none is found. It also realigns and
 * force-saves a stored object whose Guid differs from the fixed one, unless the model's version is
 * frozen. Static properties read and write individual settings on the cached Instance, while
 * ExtendObjectPropertyDefinition registers the whole catalog of settings with their categories,
 * defaults, converters and resolvers. GetSmoothUXValue, HasSmoothUX and ImageRestriction are
 * instance helpers used by callers and by that registration.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Converters;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Partitions;
using Jayrock.Json.Conversion;
using Artech.GXplorer.Common.Services;
using Artech.Udm.Architecture.Common;
using Artech.Architecture.Common.Events;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.WBP;
using Artech.Architecture.Common;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties.MODEL;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor(SystemKBTypeDefinitions.GUID_KBObject, "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
    {
		/// <summary>
		/// Lookup policy plugged into SingleInstanceObject; its Get decides which
		/// K2BGeneralSettings object stands for a given model.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Builds the result in three stages: find the key registered for the fixed settings
			/// GUID, load the object under that key, then either construct a new object or realign
			/// the Guid of the one found. NoInlining, repeated on most members of this class, stops
			/// the JIT from inlining the call, so each member keeps its own stack frame.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Stays null unless a key exists and the loaded object really is a
				// K2BGeneralSettings.
				K2BGeneralSettings result = null;

				// GetKey is called twice, once as the guard and once for the load. When no key
				// exists, result stays null and the constructor branch below runs. The 'as' cast
				// also yields null if the key leads to an object of another type, and that case
				// takes the same branch.
				if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
					result = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;

				// A model with no KBVersion counts as not frozen, which leaves the save below
				// enabled.
				bool isFrozen = (model.KBVersion != null) && model.KBVersion.IsFrozen;

				// With nothing stored, a fresh object is built for the model; this method does not
				// save it, so it lives only in memory unless something else persists it.
				if (result == null)
				{
					// The model is passed so the new object belongs to the same model that was
					// asked for.
					result = new K2BGeneralSettings(model);
				}
				else if (!result.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					// The Guid is overwritten in memory on every pass through this branch, frozen
					// or not; only persisting the change depends on the frozen check below.
					result.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
					// The preferences object is created on this path whether or not the version is
					// frozen, but it is only used inside the check.
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						// ForceSave is switched on before Save, so the realigned object is written
						// with those preferences; in a frozen version nothing is written and the
						// next lookup takes this branch again.
						savePreferences.ForceSave = true;
						result.Save(savePreferences);
					}
				}

				// Either the loaded object, possibly with a corrected Guid, or the newly built
				// one; this method never returns null.
				return result;
			}
		}

        #region Constructor

		/// <summary>
		/// Exposes the cache object itself, letting callers use SingleInstanceObject members
		/// directly rather than only the resolved settings object.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.instance; }
		}

		/// <summary>
		/// Runs once, before the first use of any static member, and fills both statics that Get
		/// and Instance depend on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        static K2BGeneralSettings()
        {
            // Every lookup in settings.Get searches for this GUID, so changing it would stop
            // existing stored settings from being found and lead to new objects being built.
            _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
            // The cache is created after the GUID is set; both are ready before any static
            // property can reach Instance.
            instance = new K2BGeneralSettings.settings();
        }

		/// <summary>
		/// Every static setting property below goes through this, so they all read and write the
		/// one object held by the cache rather than one for a model chosen by the caller.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Delegates to the cache; the nested settings.Get supplies the object whenever the
				// cache has to look one up.
				return instance.Instance;
			}
		}

		/// <summary>
		/// Gives callers a settings object for any model, not only the current one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			// Reference comparison with the context model: when they match, the cached Instance is
			// returned instead of repeating the lookup.
			if (model == LanviRa.Utils.Context.Model)
			{
				return (K2BGeneralSettings)Instance;
			}

			// For any other model the lookup runs in full on every call, including the possible
			// Guid realignment and save in settings.Get.
			return instance.Get(model);
		}

        #endregion

		#region Properties

		/// <summary>
		/// Unlike most properties here, this goes through a dedicated property helper whose
		/// definition is added by ExtendObjectPropertyDefinition.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Reads from the shared Instance, so the value reflects whichever model the cache
				// resolved.
				return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}
		
		/// <summary>
		/// The stored key is the plural "TransactionDescriptionsLayout", which must match the name
		/// registered in ExtendObjectPropertyDefinition.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			// Writes value.ToString(), so the setter stores the textual form that the getter's
			// ConvertTo reads back; the registered definition is typed as string.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, but under the key
		/// "FiltersDescriptionsLayout" in the filters category.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

		/// <summary>
		/// The bool is stored as is rather than as text; the registered default is true.
		/// </summary>
		public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
			// Passes the bool straight to SetPropertyValue, unlike the layout setters, which call
			// ToString first.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

		/// <summary>
		/// Registered with a null default, so what a read returns before any value is set depends
		/// on the GridActionsVisibilityResolver attached in the definition.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			// ConvertTo maps the stored value back to the enum type on each read.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Registered with a default of false in ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Goes through GeneratePanelTitlesProperty, whose shared definition gets its Description
		/// assigned in ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set  { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Reference to an image object; its resolver fills it from the image named
		/// "LanviRaComponentOpen".
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			// Typed read; the stored value is a reference to an image object, not the image
			// itself.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Read-only convenience that turns the stored reference into the referenced object's name.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			// Looks the object up in the Instance's model by the reference's EntityKey; this needs
			// the reference to be set and the image to exist, because .Name is read straight from
			// the lookup result.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleOpenImage.EntityKey).Name; }
		}

		/// <summary>
		/// Class name text; registered default "LanviRaTable_CollapsedComponentContainer".
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			// Read as plain text; the registered default applies until a value is stored.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			// Stores whatever text is given; no check is made that the value names an existing
			// class.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Class name text; registered default "LanviRaTable_ComponentContainer".
		/// </summary>
		public static string ComponentContainerClass
		{
			// Same plain-text pattern as ComponentContainerCollapsedClass, under its own key in
			// the Appearance category.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			// The key string here must match the name registered in
			// ExtendObjectPropertyDefinition, or reads and writes would go to an unregistered
			// property.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Class name text; registered default "LanviRaImage_ComponentIcon".
		/// </summary>
		public static string ComponentIconClass
		{
			// Plain-text class name read from the Instance.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
			// The value is stored unchanged.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Reference to an image object; its resolver fills it from the image named
		/// "LanviRaComponentCollapse".
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			// Same typed reference read as CollapsibleOpenImage, but for the collapse image.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			// Assigning a reference replaces the one supplied by the resolver registered for this
			// key.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Read-only name lookup mirroring CollapsibleOpenImageName.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			// Needs the collapse image reference to be set and to point at an existing object,
			// since Name is read directly from the KBObject.Get result.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleCollapseImage.EntityKey).Name; }
		}

		#endregion

		/// <summary>
		/// Reads this assembly's informational version and parses it as a System.Version.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			// Takes the first AssemblyInformationalVersionAttribute, so the attribute must be
			// present; the Version constructor then needs text in major.minor[.build[.revision]]
			// form. For example, "2.5.1" parses to Major 2, Minor 5, Build 1, while text with a
			// suffix such as "-beta" throws FormatException.
			return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}

        /// <summary>
        /// Registers every setting this object exposes. Each entry gives a key, a value type and a
        /// category path, and often a description, a default, a display name, resolvers and
        /// reference restrictions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // The base definitions are added first; the Name and Description definitions adjusted
            // at the end of this method come from that call, so it has to stay first.
            base.ExtendObjectPropertyDefinition(propDefinition);         

            // One variable is reused for every entry. Each new PropDefinition is a separate
            // object, so reassigning the variable after Add does not change entries already added.
            PropDefinition propDef;

			// This definition comes from a shared helper rather than being constructed here, so
			// the Description assignment below changes that shared object every time this method
			// runs.
			propDef = GeneratePanelTitlesProperty.PropertyDefinition;
			propDef.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(propDef);

			// Argument order in this five-argument form, as used throughout: key, value type,
			// category path, description, default. Here the category is null and the default is
			// false.
			propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			propDef.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(propDef);

			// The default is null; the attached resolver is the only source of a value until one
			// is stored.
			propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			propDef.Resolvers.Add(new GridActionsVisibilityResolver());
			propDef.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(propDef);

			// No DisplayName is set, so the designer is left with whatever the definition shows by
			// default for this key.
			propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(propDef);

			// DisplayName replaces the raw key text with a spaced label; the key itself is
			// unchanged and is what code reads.
			propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			propDef.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(propDef);

            // Four-argument form with no default. Values are stored as text and read back through
            // TransactionDescriptionLayout.
            propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            propDef.DisplayName = "Descriptions Layout";
            // The standard-values converter is paired with the BasicValuesResolver, which is given
            // the two allowed texts, "Left" and "Top"; the same pairing appears for the filter
            // layout, SearchButtonLayout and RowSelectionScope.
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
            // A second resolver on the same definition, given three candidate texts; the same
            // three are used for the filter layout.
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(propDef);

			// Null default; the image must be supplied by the ImageResolver or by the user.
			propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Open Image";
			// ImageRestriction replaces the whole Attributes array, so any attribute set on this
			// definition before the call would be lost.
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(propDef);

			// Mirrors CollapsibleOpenImage: same category, same image restriction, with its own
			// resolver argument.
			propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(propDef);

			// The default class names in this group are what ComponentIconClass,
			// ComponentContainerClass and ComponentContainerCollapsedClass return until a value is
			// stored.
			propDef = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			propDef.DisplayName = "Component Icon Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			propDef.DisplayName = "Component Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			propDef.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(propDef);

			// This category is written without a leading backslash, while the filter entries that
			// follow use @"\General\Filters"; the paths are passed exactly as written.
			propDef = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			propDef.DisplayName = "Generate Date Filters";
			propDefinition.Add(propDef);

			// Separate from GenerateDateFilters, so date and datetime filter generation can be
			// switched independently; both default to true.
			propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			propDef.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(propDef);

			// No default is given; the LanguageStringResolver receives three texts. The resolver
			// for DefaultSemanticDateRanges receives resources named Spanish, English and
			// Portuguese in that order, and the same order applies here.
			propDef = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			propDef.DisplayName = "Label Date From";
			propDefinition.Add(propDef);

			// Same resolver pattern as LabelDateFrom; setting DisplayName before the resolver
			// makes no difference to the result.
			propDef = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			propDef.DisplayName = "Label Date To";
			propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(propDef);

			// The default is stored as expression text, not as a date, and nothing in this method
			// evaluates it; the text reads "ServerDate() - 30".
			propDef = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			propDef.DisplayName = "Default Date From";
			propDefinition.Add(propDef);

			// Paired with DefaultDateFrom; together the two defaults describe a span ending at
			// ServerDate().
			propDef = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			propDef.DisplayName = "Default Date To";
			propDefinition.Add(propDef);

			// The default "Right" is one of the two texts given to the BasicValuesResolver, so the
			// initial value is among the offered choices.
			propDef = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			propDef.DisplayName = "Search Button Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
			propDefinition.Add(propDef);

			// The default is a condition template kept as text, with <attName> and &<varName>
			// placeholders; nothing here substitutes them.
			propDef = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			propDef.DisplayName = "String Search";
			propDefinition.Add(propDef);

			// Read through FilterDescriptionLayout; it mirrors TransactionDescriptionsLayout, with
			// the same converter and the same two resolvers.
			propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// The reference is limited to Procedure objects.
			propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			propDef.DisplayName = "Default Summary Generator";
			propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// AllowNone is true here, so an empty selection is accepted. DeclareReferences uses
			// the enum's default value rather than Normal, which the image and data-selector
			// references use.
			propDef.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure }) { DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType), AllowNone = true, AllowMissingObject = false } };
			propDefinition.Add(propDef);

			// The enum-typed default, Tags, means no resolver is needed to give an initial value.
			propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(propDef);

			// Like most text defaults in this method, the value is an identifier-style string
			// stored as is.
			propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			propDef.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(propDef);

			// Backs the static IncludeGenericFilter property; the escaped quotes in the
			// description are part of the text shown to users.
			propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			propDef.DisplayName = "Include Generic Filter";
			propDefinition.Add(propDef);

			// Identifier-style default, stored verbatim.
			propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			propDef.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(propDef);

			// Identifier-style default, stored verbatim.
			propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			propDef.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(propDef);

			// The Theme default is an empty KBObjectReference instance rather than null.
			KBObjectReference defaultTheme = new KBObjectReference();
			propDef = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", defaultTheme);
			propDef.Resolvers.Add(new DefaultThemeResolver());
			propDef.DisplayName = "WebTheme";
			// AllowNone is false, so a theme has to be chosen; DefaultThemeResolver is attached
			// above to supply one.
			propDef.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme }) { DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType), AllowNone = false, AllowMissingObject = false } };
			propDefinition.Add(propDef);

			// Added as a pre-built definition from its helper class, with no changes made here.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			propDef = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			propDef.DisplayName = "Set Object Theme";
			propDefinition.Add(propDef);

            // This pre-built definition backs the static DefaultUXConfiguration property.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// No default is passed; DefaultWebUserExperienceResolver supplies the value that
			// GetSmoothUXValue later reads under the key "WebUserExperience".
			propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			propDef.DisplayName = "Web User Experience";
			propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(propDef);

			// The default is true and InvisibleResolver is attached, the same resolver later added
			// to the base Name and Description definitions.
			propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			propDef.Resolvers.Add(new InvisibleResolver());
			propDef.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(propDef);

			// DisplayName repeats the key unchanged.
			propDef = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
			propDef.DisplayName = "OrderedBy";
			propDefinition.Add(propDef);

			// The category path adds a third level, TooltipText, under Labels; the default is
			// null, so the LanguageStringResolver supplies the text.
			propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			propDef.DisplayName = "GridLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			// Same resolver texts as GridLevelHeaderTitle, for the FreeStyle grid header.
			propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			propDef.DisplayName = "FreeStyleLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			// Three-argument form with no description and no default.
			propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			propDef.DisplayName = "SelectActionInComboImage";
			// Same settings as ImageRestriction would produce (images only, Normal references,
			// SelfExclude, no empty value, no missing object), written out inline.
			propDef.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(propDef);

			// Lives under a TooltipText sub-category of Actions; identifier-style default.
			propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			propDef.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(propDef);

			// Although placed under TooltipText, this is a bool; the default is false, and the
			// resolver below is given three bool values.
			propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			propDef.DisplayName = "Add Start/End Captions In Combo Actions";
			// UXConfigurationDefaultResolver takes values of the property's own type, bools here,
			// where it took strings for the layouts.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(propDef);

			// The default "AllSelectedRows" is one of the two texts handed to the
			// BasicValuesResolver.
			propDef = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			propDef.DisplayName = "RowSelectionScope";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
			propDefinition.Add(propDef);

			// Identifier-style default text for the error shown when more than one row is
			// selected.
			propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			propDef.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(propDef);

			// Paired with ErrorMoreThanOneRowSelected for the case where no row is selected.
			propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
			propDef.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(propDef);

			// Bool default of true; the display name differs from the key.
			propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
			propDef.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(propDef);

			// The default contains literal double quotes around the identifier, unlike the other
			// identifier-style defaults, so the stored text includes the quotes.
			propDef = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
			propDef.DisplayName = "ConfirmMessage";
			propDefinition.Add(propDef);

			// Identifier-style default without quotes.
			propDef = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			propDef.DisplayName = "ConfirmOK";
			propDefinition.Add(propDef);

			// Null default; the class name comes from the three texts given to the UX
			// configuration resolver.
			propDef = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			propDef.DisplayName = "ConfirmOKClass";
			propDefinition.Add(propDef);

			// Identifier-style default for the cancel caption.
			propDef = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
			propDef.DisplayName = "ConfirmCancel";
			propDefinition.Add(propDef);

			// Null default with three resolver texts, like ConfirmOKClass.
			propDef = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			propDef.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(propDef);

			// Bool default of true; no DisplayName is set.
			propDef = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			propDefinition.Add(propDef);

			// Integer default of 430, paired with PopUpWidth's 650.
			propDef = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
			propDef.DisplayName = "PopUpHeight";
			propDefinition.Add(propDef);

			// Integer default of 650.
			propDef = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
			propDef.DisplayName = "PopUpWidth";
			propDefinition.Add(propDef);

			// The default is false, while the resolver below is given true, true, false.
			propDef = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			propDef.DisplayName = "Hide Search Button";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Default true, with resolver values true, true, false.
			propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			propDef.DisplayName = "Execute Combo Action On Click";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Integer default of 20.
			propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			propDef.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(propDef);

			// Seven-argument form that adds an editor type and a converter type after the default.
			// Each run of this method creates a new System.Drawing.Font, here generic monospace,
			// 26 point, bold.
			propDef = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Title Font";
			propDefinition.Add(propDef);
			
			// Generic monospace, 20 point, bold.
			propDef = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "NotAuthorized Font";
			propDefinition.Add(propDef);

			// Generic monospace, 8 point, bold.
			propDef = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Desc Font";
			propDefinition.Add(propDef);

			// Generic monospace, 8 point, with no style argument, so regular.
			propDef = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Field Font";
			propDefinition.Add(propDef);
			
			// Generic monospace, 8 point, bold, matching FontFilterDesc.
			propDef = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Columns Font";
			propDefinition.Add(propDef);

			// Generic monospace, 8 point, regular, matching FontFilterField.
			propDef = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Row Field Font";
			propDefinition.Add(propDef);

			// A deeper Report\Label category with an identifier-style default.
			propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			propDef.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(propDef);

			// Integer default of 8.
			propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			propDef.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(propDef);

			// Bool default of true.
			propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			propDef.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(propDef);

			// Bool default of true.
			propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(propDef);

			// The category is written with doubled backslashes in a regular string, which produces
			// the same text as the verbatim @"\General\Grid" used nearby.
			propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			propDef.DisplayName = "UseBaseTrn";
			propDefinition.Add(propDef);

			// Identifier-style default.
			propDef = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			propDef.DisplayName = "NoResultsLabel";
			propDefinition.Add(propDef);

			// The description comes from a resource string rather than a literal.
			propDef = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			propDef.DisplayName = "RecordCountCaption";
			propDefinition.Add(propDef);

			// A single comma-separated string holding ten class names; it is stored as one value,
			// not as a list.
			propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			propDef.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(propDef);

			// Default true, with resolver values true, true, false.
			propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			propDef.DisplayName = "ShowActionsOnlyIfAvailable";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Bool default of false.
			propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			propDef.DisplayName = "UseGenexusPaging";
			propDefinition.Add(propDef);

			// No default; the reference is limited to DataSelector objects, with the same flags as
			// the image references.
			propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			propDef.DisplayName = "UniversalDefaultDataSelector";
			propDef.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			propDefinition.Add(propDef);

			// The enum default is ResetFilters.
			propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			propDef.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(propDef);

			// Defaults to false.
			propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			propDef.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(propDef);

			// Default true, with resolver values true, true, false.
			propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			propDef.DisplayName = "GenerateMessageQueueDisplayCode";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// The stored key is "UseNewPagination" while the display name reads
			// "UsePaginationBar"; code must use the key.
			propDef = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDef.DisplayName = "UsePaginationBar";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// The default is an HTML entity, stored as text; PaginationBarVisibleResolver is
			// attached to this caption and to the next one.
			propDef = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDef.DisplayName = "Page Previous Caption";
			propDefinition.Add(propDef);

			// Same resolver as PageLastCaption, with its own HTML entity default.
			propDef = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			propDef.DisplayName = "Page Next Caption";
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(propDef);

			// Bool default of true; no DisplayName is set.
			propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDefinition.Add(propDef);

			// Identifier-style default for the rows-per-page caption.
			propDef = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			propDef.DisplayName = "RowsPerPage";
			propDefinition.Add(propDef);

			// Enum default Runtime; the description text itself explains the fallback when grid
			// settings are off.
			propDef = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			propDef.DisplayName = "Freeze Column Titles";
			propDefinition.Add(propDef);

			// Enum default Unset.
			propDef = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			propDef.DisplayName = "Horizontal Scroll";
			propDefinition.Add(propDef);

			// Six-argument form with the text "Persist Selected Rows" passed twice before the bool
			// default.
			propDef = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			propDef.DisplayName = "PersistSelectedRows";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			propDef.DisplayName = "CheckBox Column Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			propDef.DisplayName = "Check All Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			propDef.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(propDef);

			// Default true, with resolver values true, true, false.
			propDef = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			propDef.DisplayName = "GenerateGridSettings";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Four-argument form with no default; GridSettingsLabelresolver supplies the title.
			propDef = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			propDef.DisplayName = "GridSettingsLabel";
			propDef.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(propDef);

			// No default; the three resolver texts are an empty string, an HTML character
			// reference and another empty string.
			propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			propDef.DisplayName = "GridSettingsExpandSymbol";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(propDef);

			// The default is set through DefaultValue after construction rather than as a
			// constructor argument; both ways give the definition a default.
			propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			propDef.DisplayName = "No Skip Responsive Sizes Default";
			propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(propDef);

			//Advanced Filters
			propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			propDef.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(propDef);

			// Enum default OpenIfInUse; a visibility resolver is attached.
			propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDef.DisplayName = "Collapsible Advanced Filters Start State";
			propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(propDef);

			// Null description and identifier-style default.
			propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			propDef.DisplayName = "Advanced Filters Title";
			propDefinition.Add(propDef);

			// Null description and identifier-style default.
			propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			propDef.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(propDef);

			// Default assigned through DefaultValue, like the next three class-name entries.
			propDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(propDef);

			// Class-name default assigned after construction.
			propDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(propDef);

			// Class-name default assigned after construction.
			propDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(propDef);

			// Class-name default assigned after construction.
			propDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(propDef);

			// No DisplayName is set for this or the next few entries, so they keep the key as
			// shown text.
			propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(propDef);

			// Identifier-style default; the same identifier is the default of
			// AddFilterActionTooltip.
			propDef = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// Image-restricted reference with no default and no resolver, unlike
			// RemoveFilterActionImage.
			propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			propDef.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			propDefinition.Add(propDef);

			// Class-name default assigned after construction.
			propDef = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(propDef);

			// Same identifier as AddFilterActionCaption.
			propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// Empty description; the value comes from AddFilterActionAlternateTextResolver.
			propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			// Identifier-style default shared with RemoveFilterActionTooltip.
			propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// Same image restriction as AddFilterActionImage, plus a default resolver.
			propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			propDef.Attributes = new Attribute[] { new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image }) { DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal, SelfExclude = true, AllowNone = false, AllowMissingObject = false } };
			propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(propDef);

			// Class-name default assigned after construction.
			propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			propDef.DefaultValue = "Image_Action";
			propDefinition.Add(propDef);

			// Same identifier as RemoveFilterActionCaption.
			propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// Empty description; the value comes from RemoveFilterActionAlternateTextResolver.
			propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			// Integer default of 3 for the combo summary.
			propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), @"Grid\Filters\MultipleFilters\MultipleCombo", "", 3);
			propDef.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(propDef);

			// Bool default of true.
			propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), @"Grid\Filters\MultipleFilters\MultipleCombo", "", true);
			propDef.DisplayName = "Allow Search In List";
			propDefinition.Add(propDef);

			// No default; the LanguageStringResolver below is given three empty texts.
			propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "");
			propDef.DisplayName = "Search In List Invite Message";
			propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(propDef);

			// Bool default of true.
			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), @"Grid\Filters\MultipleFilters\MultipleCombo", "", true);
			propDef.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(propDef);

			// Identifier-style default for the clear-selection caption.
			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(propDef);

			// Image-restricted reference with a null default; its key is referenced by name from
			// MultipleFilterGenerateClearSelectionActionAlternateText.
			propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\MultipleCombo", "", null);
			propDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(propDef);

			// Identifier-style default shared with the caption and the alternate text.
			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(propDef);

			// Identifier-style default for the alternate text.
			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Alternate Text";
			// The resolver receives the image property's key as text, so that string must stay
			// identical to the key registered above; renaming one without the other breaks the
			// link.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(propDef);

			// HTML character reference stored as text.
			propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "&#x25BC");
			propDef.DisplayName = "Expand Label Caption";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);
			
			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);
			
			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
			propDef.DisplayName = "Table Filter Title Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
			propDef.DisplayName = "Combo Title Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
			propDef.DisplayName = "List Container Class";
			propDefinition.Add(propDef);
			
			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
			propDef.DisplayName = "List Filter Variable Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "FreeStyleGrid_WPB");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			// Null default with no resolver.
			propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", null);
			propDef.DisplayName = "Table Items To Select Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), @"Grid\Filters\MultipleFilters\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
			propDef.DisplayName = "Label Item To Select Class";
			propDefinition.Add(propDef);

			// Null description, identifier-style default.
			propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, "K2BT_MultipleFilterSelect");
			propDef.DisplayName = "Filter Invite Message";
			propDefinition.Add(propDef);

			// Integer default of 2 tag columns.
			propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), @"Grid\Filters\MultipleFilters\TagsCollection", "", 2);
			propDef.DisplayName = "Tags Columns";
			propDefinition.Add(propDef);

			// Identifier-style default.
			propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(propDef);

			// Image-restricted reference with a null default; its key is referenced by name from
			// AddMultipleFilterTagsActionAlternateText.
			propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\TagsCollection", "", null);
			propDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Add Tag Action Class";
			propDefinition.Add(propDef);

			// Four-argument form.
			propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(propDef);

			// Empty description and no default.
			propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "");
			propDef.DisplayName = "Add Tag Action AlternateText";
			// The image property key is passed as text and must match the registration above.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// Empty-string default.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "");
			propDef.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(propDef);

			// Image-restricted reference; DefaultImageResolver is given the name of an image.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), @"Grid\Filters\MultipleFilters\TagsCollection", "", "");
			propDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDef);
			// The resolver is added after ImageRestriction, so replacing Attributes does not
			// affect it; Resolvers and Attributes are separate collections.
			propDef.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaTagAction_Remove");
			propDef.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(propDef);

			// Identifier-style default, shared with the alternate text.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(propDef);

			// Identifier-style default for the remove tag alternate text.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action AlternateText";
			// The key text must match RemoveMultipleFilterTagsActionImage exactly.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// Two class names separated by a space, stored as one value.
			propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			// Null default with no resolver.
			propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", null);
			propDef.DisplayName = "Table Grid Container Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "FreeStyleGrid");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaTagsCollectionContainer");
			propDef.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(propDef);            

			// Null default with no resolver.
			propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", null);
			propDef.DisplayName = "Table All Items Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaTable_FilterTag");
			propDef.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaAttribute_TagDescription");
			propDef.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaAttribute_Invisible");
			propDef.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
			propDef.DisplayName = "Items To Select Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), @"Grid\Filters\MultipleFilters\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
			propDef.DisplayName = "Tags Variable Class";
			propDefinition.Add(propDef);

            #region Date Range

			// Bool default of true; switches the date range filters below on.
			propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
			propDef.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(propDef);

			// Collection-typed setting with no default; the language resolver supplies one set of
			// ranges per language.
			propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			propDef.DisplayName = "Default Semantic Date Ranges";
			// The editor is named by a type-name string rather than a typeof expression.
			propDef.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			// The three resources are passed Spanish, English, Portuguese, the order used by every
			// LanguageStringResolver in this method.
			propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);
			
			// Empty-string default.
			propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			propDef.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(propDef);

			// Class-name default.
			propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			propDef.DisplayName = "Separator Class";
			propDefinition.Add(propDef);			
			
			// A single hyphen is the default separator text.
			propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			propDef.DisplayName = "Separator Text";
			propDefinition.Add(propDef);

			// Null description, identifier-style default.
			propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			propDef.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(propDef);

			// Lowercase expression text, stored without evaluation; it reads "serverdate() - 30".
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			propDef.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(propDef);

			// Expression text "servernow()", kept as written.
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			propDef.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(propDef);

            // Enum default OneField; the Description set below replaces the short description
            // passed to the constructor.
            propDef = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			propDef.DisplayName = "Manual Input Type";
			propDef.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(propDef);

            #endregion

			// Bool default of true.
			propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(propDef);

			// Bool default of false.
			propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(propDef);

			// Default false, with a visibility resolver; the display name spells out what the key
			// abbreviates.
			propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
			propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(propDef);

			// A top-level Labels category; the default is a message identifier.
			propDef = new PropDefinition("CheckBoxCheckedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(propDef);

			// Counterpart of CheckBoxCheckedDescription; the key is used exactly as spelled here.
			propDef = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(propDef);

			// This group of eight order captions share the <AttDescription> placeholder explained
			// in their descriptions; the defaults are identifiers.
			propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			// Numeric descending caption.
			propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(propDef);

			// Character ascending caption.
			propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(propDef);

			// Character descending caption.
			propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			// Date ascending caption.
			propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(propDef);

			// Date descending caption.
			propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(propDef);

			// The default reuses the numeric ascending identifier.
			propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			// The default reuses the character descending identifier.
			propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			// An empty category and an empty description with no default;
			// GenerateListProgramsResolver supplies the value.
			propDef = new PropDefinition("GenerateListPrograms", typeof(bool), @"", "");
			propDef.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(propDef);

			// Template text with quotes and percent signs embedded through escaped quotes; the
			// stored text reads <attName> like "%" + &<varName> + "%".
			propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(propDef);

			// Relies on the base call at the start of this method having registered "Name" and
			// "Description"; both get an InvisibleResolver added each time this method runs.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }
        
        /// <summary>
        /// Maps the stored "WebUserExperience" value to one of two fixed texts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Only the Smooth enum value gives "SMOOTH"; any other value, including whatever the
			// resolver supplies when nothing is stored, gives "COMPATIBLE".
			if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
			{
				return "SMOOTH";
			}

			return "COMPATIBLE";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
			// An ordinal string comparison against the text produced above, so both methods must
			// keep the same literal.
			return this.GetSmoothUXValue() == "SMOOTH";
		}
        
        /// <summary>
        /// Limits a reference-typed definition to Image objects, with Normal references,
        /// self-exclusion on, and no empty or missing object allowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			// A new attribute is built on each call, so definitions never share one attribute
			// instance.
			KBObjectReferenceSettingsAttribute attribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Normal;
			attribute.SelfExclude = true;
			attribute.AllowNone = false;
			attribute.AllowMissingObject = false;

			// Replaces the definition's whole Attributes array, dropping any attributes assigned
			// earlier.
			definition.Attributes = new Attribute[] { attribute };
		}
    }
}
