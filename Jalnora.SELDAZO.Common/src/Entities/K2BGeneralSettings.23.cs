/*
 * Holds the single settings object that a knowledge-base model keeps for pattern generation. A
 * fixed GUID identifies that object, a nested cache class finds or creates it for each model, and
 * static properties read and write its values through the shared Instance.
 * ExtendObjectPropertyDefinition registers every property the object exposes, with its category
 * path, default value, display name, resolvers and reference restrictions. The static accessors
 * and the name-based resolvers depend on the exact key strings registered there. A few instance
 * helpers derive the web user experience mode and apply a shared image-reference restriction to
 * property definitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Services;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework;
using System.Reflection;
using Artech.Genexus.Common.Properties.MODEL;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.Common.Entities
{
	/// <summary>
	/// Registers the class as a knowledge-base object type, passing the descriptor arguments,
	/// including the numeric flags value, as given. The class keeps no fields of its own per
	/// instance. Every setting lives in the property bag inherited from KBObject and is described
	/// by the definitions added in ExtendObjectPropertyDefinition.
	/// </summary>
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	public class K2BGeneralSettings : KBObject
	{
		#region Fields

		/// <summary>
		/// Get looks up a model's settings object by this key and re-stamps a loaded object with
		/// it. If the value changed, existing models would no longer match the lookup, and Get
		/// would fall into its creation branch and return a fresh object carrying only defaults.
		/// </summary>
		private static System.Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// A single cache object, created when the type is initialized and shared by every caller.
		/// It serves both the Instance shortcut and the per-model lookup in Get.
		/// </summary>
		private static settings instance = new settings();
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			// NoInlining tells the JIT to keep this accessor as a separate call. The same
			// attribute is repeated on every member of the class.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return instance;
			}
		}
		/// <summary>
		/// Every static property accessor below goes through this getter. They therefore act on the
		/// object returned here, the one GetK2BGeneralSettings uses for the context model, and
		/// never on a model a caller holds separately.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Delegates to the Instance member that the nested settings class inherits from
				// SingleInstanceObject.
				return instance.Instance;
			}
		}

		/// <summary>
		/// Creates an in-memory object bound to the model; nothing is saved here. Get uses it when
		/// the model has no stored settings object. Until such an object is saved, its values come
		/// only from the defaults and resolvers registered in ExtendObjectPropertyDefinition.
		/// </summary>
		public K2BGeneralSettings(KBModel model)
			: base(model)
		{
		}

		/// <summary>
		/// Cache implementation for one model at a time. It finds the stored settings object by the
		/// fixed GUID, creates a new one when none exists, and re-stamps a loaded object whose Guid
		/// differs from the fixed one.
		/// </summary>
		class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(KBModel model)
			{
				K2BGeneralSettings instance = null;
				// GetKey yields null when the model holds no object for the fixed GUID. Only in
				// that case is the load skipped, so instance stays null and the creation branch
				// runs.
				EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
				if (key != null)
				{
					// The as-cast leaves instance null when the loaded object is not a
					// K2BGeneralSettings. That also sends control to the creation branch below
					// instead of failing.
					instance = KBObject.Get(model, key) as K2BGeneralSettings;
				}

				// A model without a version record counts as not frozen, so the save further down
				// stays allowed for it. Only a version that reports IsFrozen blocks that save.
				bool isFrozen = false;
				if (model.KBVersion != null)
				{
					isFrozen = model.KBVersion.IsFrozen;
				}

				// Reached when there is no stored object or it has the wrong type. The new object
				// is returned unsaved, so reading it gives registered defaults, and writing to it
				// does not by itself persist anything.
				if (instance == null)
				{
					instance = new K2BGeneralSettings(model);
				}
				else if (!instance.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					// A loaded object whose Guid differs is given the fixed one so that later
					// lookups match it. When the version is frozen, the new Guid stays in memory
					// only: the preferences object is built, but Save is not called.
					instance.Guid = _GeneralSettingsObjectGUID;
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						// The forced save runs only for unfrozen versions, and only in this
						// re-stamping branch. Ordinary lookups of an object whose Guid already
						// matches never write anything.
						savePreferences.ForceSave = true;
						instance.Save(savePreferences);
					}
				}
				// The result is never null: each path either keeps a cast-checked loaded object or
				// creates a new one.
				return instance;
			}
		}
		#endregion
		#region Properties

		/// <summary>
		/// Chooses the source by model. The context model reuses the cached Instance, while any
		/// other model runs the full lookup in Get on every call, including a possible forced save
		/// when the stored Guid differs. Code that works on a model other than the context model
		/// needs this method, because the static accessors read only Instance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			if (model == Context.Model)
				return K2BGeneralSettings.Instance;

			// Calls Get on the shared cache object directly. The result is not stored, so repeated
			// calls for the same non-context model repeat the key lookup and load.
			return K2BGeneralSettings.instance.Get(model);
		}

		#endregion//Properties
		#region Default Grids UX Configuration

		/// <summary>
		/// Uses the DefaultUxConfigurationProperty helper in both directions. Its definition is
		/// added unchanged in ExtendObjectPropertyDefinition, so the key and default come from the
		/// helper rather than from this class.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}

		#endregion
		#region Patterns Settings
		/// <summary>
		/// The value is kept as text. TransactionDescriptionsLayout is registered as a string
		/// limited to Left and Top, so the setter writes value.ToString(), and the getter turns the
		/// stored text back into DescriptionLayoutValue with
		/// Property&lt;DescriptionLayoutValue&gt;.ConvertTo. For the round trip to work, the
		/// ToString text of each value must match one of the registered choices.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, on the key
		/// FiltersDescriptionsLayout. The stored keys are plural while these accessor names are
		/// singular, so searching by key must use the strings.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// The bool is stored as it is, under a definition whose registered default is true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// The value is passed through to SetPropertyValue without a string conversion. Its
		/// definition is typed as GridActionsVisibility, has a null fixed default and has a
		/// GridActionsVisibilityResolver attached.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Registered as a bool with a fixed default of false, and read back through
		/// Property&lt;bool&gt;.ConvertTo.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Goes through the GeneratePanelTitlesProperty helper. That helper's definition is the
		/// first one added in ExtendObjectPropertyDefinition, where its description is replaced
		/// with the resource text.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Returns the stored image reference. Its definition has a null fixed default, the
		/// image-only restriction from ImageRestriction, and an ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// There is no setter: the name always follows the stored reference.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Resolves the reference's EntityKey in the context model's settings object to the
				// referenced object. Both the reference and the object are dereferenced without a
				// check, so both must exist for this getter to return.
				var ioSource = KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleOpenImage.EntityKey);
				// Returns the referenced object's Name, not the reference's own text, so renaming
				// the image changes this result without any settings write.
				return ioSource.Name;
			}
		}
		/// <summary>
		/// The three class-name accessors in this group pass plain strings unconverted. Their
		/// defaults are registered in the collapsible-component block of
		/// ExtendObjectPropertyDefinition, and a key renamed there must be renamed in the matching
		/// accessor.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
		public static string ComponentContainerClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
		public static string ComponentIconClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapsed state. Its definition has the same
		/// image restriction but its own ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Same two-step lookup as CollapsibleOpenImageName, applied to CollapsibleCollapseImage.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Carries the same requirement as the open-image getter: the reference must be set
				// and must point to an existing object in the context model.
				var ioSource = KBObject.Get(K2BGeneralSettings.Instance.Model, K2BGeneralSettings.CollapsibleCollapseImage.EntityKey);
				return ioSource.Name;
			}
		}

		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			// Reads the attribute from the assembly that declares this class, not from the calling
			// assembly.
			var assembly = typeof(K2BGeneralSettings).Assembly;
			// Takes element zero of the attribute array, so the assembly must carry an
			// AssemblyInformationalVersionAttribute; with none, indexing the empty array throws.
			var att = assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute;
			// Version accepts only dotted numeric text of two to four parts. For example, 2.5.1
			// parses to major 2, minor 5, build 1, while a value carrying a text suffix makes the
			// constructor throw.
			return new Version(att.InformationalVersion);

		}

		/// <summary>
		/// Adds this object's property definitions after those from the base class. The string
		/// passed first to each PropDefinition is the key that GetPropertyValue and
		/// SetPropertyValue use, and resolvers that receive another property's name depend on it
		/// too. Each block builds one definition, sets its display name, description, resolvers or
		/// reference attributes, and then adds it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Must stay first. The Name and Description definitions looked up at the end of this
			// method are not added by it, so they have to be present before those lookups run.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// Reference-restriction attributes assigned inline to several properties. Each
			// variable receives a new instance before it is used, including attr5, which is
			// rebuilt three times, so no two definitions share an attribute object.
			KBObjectReferenceSettingsAttribute attr1, attr4, attr5, attr6;

			#region Generic General Settings

			// Takes the definition object held by the GeneratePanelTitlesProperty helper instead
			// of creating one. Setting Description therefore changes that shared definition before
			// it is added here.
			PropDefinition prop = (PropDefinition)GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);

			// Typed as GridActionsVisibility itself, so, unlike the description layouts, the value
			// is not stored as text. Its default comes only from the attached resolver.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);

			// The string after the type groups the property under a category path. This definition
			// and the next two share General\Transaction.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			prop.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(prop);

			// A string limited to a fixed set of choices, built from three parts: a converter
			// named by its assembly-qualified type name, a BasicValuesResolver given the accepted
			// values, and a UXConfigurationDefaultResolver given three candidate defaults.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			// The converter is referenced by its AssemblyQualifiedName string rather than by a
			// Type, so it has to be loadable by that name wherever the definition is used.
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			// The three-value resolver appears throughout this method, with strings for class
			// names and with booleans for toggles. Each use always passes three values of the
			// property's own type.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			#region CollapsibleComponent
			// Two image references and three class names. Both images get the image-only
			// restriction before their resolvers are added. ImageRestriction replaces the
			// definition's Attributes array, so any other attribute assigned earlier to the same
			// definition would be lost.
			prop = new PropDefinition("CollapsibleOpenImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(prop);
			prop = new PropDefinition("CollapsibleCollapseImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(prop);
			// These three class names are read by ComponentIconClass, ComponentContainerClass and
			// ComponentContainerCollapsedClass, which look them up by these exact keys.
			prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(prop);
			#endregion//Collapsible components

			// Filter date settings: two booleans enabling date and date-time filters, two labels
			// resolved by language, and two default bounds kept as text.
			prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			// LanguageStringResolver receives three texts in the order Spanish, English,
			// Portuguese, the same order the date-range resources are passed in further down. The
			// definition itself has no fixed default.
			prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(prop);

			// The default bounds are stored as expression text, not as dates. Nothing in this
			// class evaluates them.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			prop.DisplayName = "Default Date To";
			propDefinition.Add(prop);

			// Placement limited to Right or Bottom, with Right as the fixed default and no UX
			// resolver.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(prop);

			// The search template is kept verbatim, placeholders included.
			// GenericFilterStringSearchTemplate near the end holds a second template that wraps
			// the variable in % wildcards.
			prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			propDefinition.Add(prop);

			// Uses the same converter, choices and three-value default resolver as
			// TransactionDescriptionsLayout, and is read through the FilterDescriptionLayout
			// accessor.
			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// A procedure reference whose default comes from DefaultSummaryGeneratorResolver.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// Only procedure objects are accepted. The reference is declared hard, choosing none
			// is allowed, and a reference to a missing object is not.
			attr1 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			attr1.DeclareReferences = ReferenceType.Hard;
			attr1.AllowNone = true;
			attr1.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { attr1 };
			propDefinition.Add(prop);

			// Enum-typed, with Tags as its fixed default.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(prop);

			// Empty-state text for the filter summary, with a string default.
			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(prop);

			// Read by the IncludeGenericFilter accessor, with true as its registered default.
			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(prop);

			// The default is a new empty KBObjectReference rather than null, and
			// DefaultThemeResolver supplies the working value. The display name WebTheme differs
			// from the key Theme, which is the name lookups must use.
			prop = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Theme", "Theme", new Jalnora.Architecture.Common.Objects.KBObjectReference());
			prop.Resolvers.Add(new DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			// Only theme objects are accepted. Unlike the summary generator, choosing none is not
			// allowed.
			attr4 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			attr4.DeclareReferences = ReferenceType.Hard;
			attr4.AllowNone = false;
			attr4.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { attr4 };
			propDefinition.Add(prop);

			// The responsive theme definition and, below, the default UX configuration definition
			// come from their helpers' static definitions. They are added as they are, without
			// local changes.
			propDefinition.Add((PropDefinition)ResponsiveWebThemeProperty.PropertyDefinition);

			prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			prop.DisplayName = "Set Object Theme";
			propDefinition.Add(prop);

			propDefinition.Add((PropDefinition)DefaultUxConfigurationProperty.PropertyDefinition);

			// An enum property with no fixed default, supplied by
			// DefaultWebUserExperienceResolver. GetSmoothUXValue reads this key.
			prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			// Gets the same InvisibleResolver that is later attached to Name and Description,
			// while keeping true as its fixed default.
			prop.Resolvers.Add(new InvisibleResolver());
			prop.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(prop);

			prop = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			propDefinition.Add(prop);

			// Tooltip texts for the grid and free-style level headers. Each has a null fixed
			// default and three language texts in the resolver.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);
			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			// An image reference built inline with the same settings that ImageRestriction
			// applies, plus its own default resolver.
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			// Restricted to image objects with a weak external reference. Self-exclusion is on,
			// and neither none nor a missing object is accepted.
			attr5 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attr5.DeclareReferences = ReferenceType.WeakExternal;
			attr5.SelfExclude = true;
			attr5.AllowNone = false;
			attr5.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { attr5 };
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);

			// Tooltip and caption settings for combo actions.
			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(prop);
			// The fixed default is false, and the three-value resolver receives false, false,
			// true.
			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);

			// Limited to OnlyVisibleRows or AllSelectedRows, with AllSelectedRows as the fixed
			// default.
			prop = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(prop);

			// Error texts for row-count checks on actions, plus the default refresh-after-action
			// toggle.
			prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			prop.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(prop);
			prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			prop.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(prop);
			prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			prop.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(prop);

			// Confirmation dialog texts and button classes.
			prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			propDefinition.Add(prop);
			prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			propDefinition.Add(prop);
			prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			// The OK class has a null fixed default. The resolver receives
			// LanviRaButton_MainAction_Confirm twice and Button_Confirm once.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);
			prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			propDefinition.Add(prop);
			prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			// The cancel class uses three different resolver values, so each UX configuration the
			// resolver distinguishes can get a different class.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);

			// Pop-up sizing: autoresize is on by default, with fixed integer fallbacks of 430 for
			// height and 650 for width.
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(prop);
			prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			propDefinition.Add(prop);
			prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			propDefinition.Add(prop);

			// HideSearchButton and ExecuteComboActionOnClick both pass true, true, false to the
			// resolver, but their fixed defaults differ: false here, true below.
			prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Integer width for image action columns, with a default of 20.
			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(prop);

			#endregion//Generic General Settings
			#region Report Settings
			// Each report font default is a new Font in the generic monospace family, sized in
			// points, the unit the Font(FontFamily, float) constructor uses. For example, titles
			// are 26-point bold and row fields are 8-point regular. FontEditor and FontConverter
			// provide editing in the designer and conversion to and from text.
			prop = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Title Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Desc Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Field Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Columns Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Row Field Font";
			propDefinition.Add(prop);

			// The not-authorized label key and an integer column spacing with a default of 8.
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(prop);

			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(prop);
			#endregion//Report Settings
			#region Security and Grid Settings

			// Two permission-prefix toggles, both on by default.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(prop);
			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(prop);

			// Grid generation toggles and labels. RecordCountCaption takes its description from
			// the resource messages instead of a literal.
			prop = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			propDefinition.Add(prop);

			prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			propDefinition.Add(prop);

			prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			propDefinition.Add(prop);

			// A single comma-separated string of ten class names. It is stored whole, and nothing
			// here splits it into a list.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(prop);

			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			// The fixed default is true, and the resolver values are true, true, false.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Off by default.
			prop = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			propDefinition.Add(prop);

			// A data-selector reference with no fixed default, restricted the same way as the
			// image references but to data-selector objects.
			prop = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			attr6 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			attr6.DeclareReferences = ReferenceType.WeakExternal;
			attr6.SelfExclude = true;
			attr6.AllowNone = false;
			attr6.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { attr6 };
			propDefinition.Add(prop);

			// The clean-filters behavior defaults to ResetFilters, while generating the action
			// itself defaults to false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			prop.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(prop);

			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(prop);

			// The user-feedback toggle and the pagination bar toggle below both take true, true,
			// false from the resolver.
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			// The pagination captions default to the HTML entities &laquo; and &raquo;, which
			// render as « and ». Both captions get PaginationBarVisibleResolver.
			prop = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);
			prop = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(prop);

			// Grid captions and class names for rows per page, row selection and check-all
			// handling.
			prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			propDefinition.Add(prop);

			// This definition passes a fifth text argument before the default true, unlike its
			// neighbours.
			prop = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			prop.DisplayName = "PersistSelectedRows";
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(prop);

			// Grid settings: a generation toggle, a label supplied by GridSettingsLabelresolver,
			// and an expand symbol whose resolver values include an HTML entity.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			prop.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);

			// The default AlignFields is assigned through DefaultValue after construction rather
			// than as a constructor argument. This is the same pattern as the advanced-filter
			// class names below.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(prop);

			#endregion
			#region Advanced Filters Settings

			// Advanced-filter settings are grouped under Grid\Advanced Filters. Collapsing is off
			// by default, and the start state defaults to OpenIfInUse and has its own visibility
			// resolver.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(prop);

			// Title and empty-state texts use constructor defaults, while the class names that
			// follow set theirs through DefaultValue.
			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			prop.DisplayName = "Advanced Filters Title";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			// The add and remove images each get a new attr5 built with the ImageRestriction
			// settings. Only the remove image also gets a default resolver.
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			attr5 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attr5.DeclareReferences = ReferenceType.WeakExternal;
			attr5.SelfExclude = true;
			attr5.AllowNone = false;
			attr5.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { attr5 };
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			// The alternate texts have no fixed default and take their values from their
			// resolvers.
			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			attr5 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attr5.DeclareReferences = ReferenceType.WeakExternal;
			attr5.SelfExclude = true;
			attr5.AllowNone = false;
			attr5.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { attr5 };
			prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Image_Action";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			#endregion Advanced Filters Settings
			#region Item To Select in Combos

			// Multiple-combo filter settings: at most 3 summary items shown by default, search in
			// the list enabled, and a clear-selection action with caption, image, class, tooltip
			// and alternate text.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
			prop.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
			prop.DisplayName = "Allow Search In List";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
			prop.DisplayName = "Search In List Invite Message";
			prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
			prop.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(prop);

			// Restricted to images by ImageRestriction, with a null fixed default.
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// Ties the alternate text to the clear-selection image by that property's exact key,
			// MultipleFiltersGenerateClearSelectionActionImage. Renaming the image key requires
			// the same change in this string.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(prop);

			// The expand caption default is entity text, stored as a plain string.
			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			propDefinition.Add(prop);

			// Class names for the parts of the multiple combo, each a string default. Two of them,
			// the table items container and others in this group, may be null.
			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
			prop.DisplayName = "Table Filter Title Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
			prop.DisplayName = "List Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
			prop.DisplayName = "List Filter Variable Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			prop.DisplayName = "Table Items To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			propDefinition.Add(prop);

			#endregion
			#region Tags Collection

			// Tags-collection settings: an invite message, a default of 2 tag columns, and add and
			// remove tag actions.
			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
			prop.DisplayName = "Tags Columns";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(prop);
			// The add and remove tag images use ImageRestriction. Their alternate texts pass these
			// exact keys to ObjectReferenceNotNullVisibleResolver.
			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Add Tag Action Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
			prop.DisplayName = "Add Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			// DefaultImageResolver is added after ImageRestriction. Resolvers are a separate
			// collection from Attributes, so the replaced Attributes array does not affect it.
			prop.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			// Class defaults for the tags collection. The table container default holds two
			// space-separated class names.
			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			prop.DisplayName = "Table Grid Container Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
			prop.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			prop.DisplayName = "Table All Items Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
			prop.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
			prop.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
			prop.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
			prop.DisplayName = "Items To Select Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
			prop.DisplayName = "Tags Variable Class";
			propDefinition.Add(prop);

			#endregion
			#region Date Range Filters

			// Date-range filters are used in grid generation by default.
			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(prop);

			// Semantic date range sets are edited through an editor named by its type-name string.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			// The per-language defaults come from resources in the order Spanish, English,
			// Portuguese.
			prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(prop);

			// Layout strings for the date-range filter; the separator text defaults to a hyphen.
			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			prop.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			prop.DisplayName = "Separator Class";
			propDefinition.Add(prop);
			prop = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			prop.DisplayName = "Separator Text";
			propDefinition.Add(prop);
			prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			prop.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(prop);
			// The manual-definition bounds are expression text, like the general filter date
			// defaults.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(prop);
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(prop);
			// The fixed default is OneField. The description, set separately from the
			// constructor's text, explains where this default is ignored.
			prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(prop);

			#endregion
			#region Orders Generation Settings
			// Order settings: server-side header sorting is on, and the order combo is shown only
			// when compound orders exist unless this setting is enabled.
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(prop);

			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(prop);

			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			// Client sorting defaults to false and has its own visibility resolver.
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(prop);

			// The key is spelled CheckBoxUnchedkedDescription, and lookups must use that exact
			// text.
			prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(prop);

			// Eight caption defaults, an ascending and a descending one for each of the numeric,
			// character, date and other types. The other-type pair reuses the numeric ascending
			// and character descending defaults.
			prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);

			#endregion

			// No category, description or fixed default; GenerateListProgramsResolver alone
			// supplies the value.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(prop);

			// Unlike the StringSearch default, which compares the variable directly, this template
			// joins % wildcards around the variable with +.
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(prop);

			// Attaches InvisibleResolver to the Name and Description definitions. These lookups
			// rely on the base call at the top having already run.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}
		/// <summary>
		/// Maps the WebUserExperience value to a text token. It reads this instance's property bag
		/// rather than the static Instance, so it reflects whichever model the object belongs to.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Only Smooth yields SMOOTH; every other value of the enum yields COMPATIBLE.
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
				return "SMOOTH";
			return "COMPATIBLE";
		}
		/// <summary>
		/// True exactly when GetSmoothUXValue returns SMOOTH, so it follows the same one-value
		/// rule.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}
		/// <summary>
		/// Restricts a reference definition to image objects: the reference is weak external,
		/// self-exclusion is on, and neither none nor a missing object is accepted. Each call
		/// creates its own attribute, so definitions never share one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute attr3 = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attr3.DeclareReferences = ReferenceType.WeakExternal;
			// A new one-element array replaces any attributes the definition had. It must
			// therefore run before other attributes are added to the same definition, not after.
			definition.Attributes = new Attribute[] { attr3 };
			// These fields are set after the array assignment and still apply, because the array
			// holds a reference to the same attribute object.
			attr3.AllowMissingObject = false;
			attr3.SelfExclude = true;
			attr3.AllowNone = false;
		}
	}
}
