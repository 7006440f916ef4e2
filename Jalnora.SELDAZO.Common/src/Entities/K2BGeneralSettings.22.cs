/*
 * Stores pattern-wide settings as named properties on one knowledge-base object and gives static
 * access to that object. The nested settings loader finds the stored object in a model by a fixed
 * GUID. When none is found, it builds an unsaved one. A found object whose Guid differs is
 * restamped and, unless the model's version is frozen, force-saved. Every static accessor reads
 * and writes through Instance, so it acts on that one object whatever model the caller holds.
 * ExtendObjectPropertyDefinition registers each setting's name, type, category, default, resolvers
 * and reference rules, and those names must match the string keys the accessors pass to
 * GetPropertyValue and SetPropertyValue.
 */
using System;
using Jalnora.SELDAZO.Common.Resolvers;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;


namespace Jalnora.SELDAZO.Common.Entities
{
	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", Jalnora.Architecture.Common.ObjectTypeFlags.RequireCheckoutVersionForModification | Jalnora.Architecture.Common.ObjectTypeFlags.AllowInRevisionControl)]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Identity of the settings object. Get looks the object up by this GUID and stamps it onto
		/// any loaded object whose Guid differs, so after a successful restamp the object carries
		/// this value. Changing it would make Get search for a different key than the one stored
		/// objects carry.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// Loader plugged into the SingleInstanceObject base class. The base exposes Instance.
		/// Calling Get directly, as GetK2BGeneralSettings does for other models, runs the lookup
		/// below against whichever model is passed.
		/// </summary>
		private class settings : LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Resolves the settings object for a model in three cases. No stored object (null key
			/// or failed cast) gives a fresh instance that is not saved here. A stored object
			/// already carrying the fixed GUID is returned untouched. A stored object with another
			/// Guid is restamped in memory and, only when the model's version is not frozen, saved
			/// with ForceSave. Each path returns a non-null object.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(Jalnora.Architecture.Common.Objects.KBModel model)
			{
				// Stays null unless both the key lookup and the typed cast succeed, and null is
				// what selects the create branch.
				K2BGeneralSettings gs = null;
				// The key is found by the fixed GUID rather than by name, so renaming the object
				// does not affect the lookup.
				Jalnora.Udm.Framework.EntityKey key = KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID);
				if (key != null)
				{
					// The as-cast yields null when the stored object is not a K2BGeneralSettings,
					// which sends control to the create branch just like a missing key.
					gs = KBObject.Get(model, key) as K2BGeneralSettings;
				}

				// A model with no KBVersion counts as not frozen, so a restamp in such a model is
				// saved. Only the restamp branch further down reads this flag.
				bool modelIsFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;
				if (gs == null)
				{
					// Not available in this version, create a new one
					gs = new K2BGeneralSettings(model);
					// The new object is handed back without being saved in this method, so a model
					// without a stored settings object gets an in-memory one on this call.
					return gs;
				}

				Guid guid = gs.Guid;
				// Matching Guid is the plain case: nothing is changed and nothing is saved.
				if (guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					return gs;
				}

				// The Guid is set before the frozen check. Even in a frozen version the returned
				// object carries the fixed GUID, though the change is then only in memory.
				gs.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
				// Preferences are created on every restamp, but ForceSave is only switched on, and
				// Save only called, when the version is not frozen.
				KBObjectSavePreferences save = new KBObjectSavePreferences();
				if (!modelIsFrozen)
				{
					save.ForceSave = true;
					// Persists the new Guid, so a later Get on the same model finds an object that
					// already matches and takes the early return.
					gs.Save(save);
				}

				// Reached both after a save and after a skipped save in a frozen version. The
				// caller cannot tell the two apart from the result.
				return gs;

			}
		}

		/// <summary>
		/// The single loader object, created by the static initializer and shared by InstanceCache
		/// and Instance. It holds no state of its own beyond what its base class keeps.
		/// </summary>
		private static settings instance = new settings();
		/// <summary>
		/// Exposes the loader through its base type so a caller can call Get for any model.
		/// GetK2BGeneralSettings uses it that way for models other than the current one.
		/// </summary>
		public static LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.instance;
			}
		}
		/// <summary>
		/// The settings object supplied by the base class's Instance property. Every static setting
		/// accessor in this class reads and writes through it, never through a model argument.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.instance.Instance;
			}

		}

		/// <summary>
		/// Returns Instance when the model compares equal to Context.Model. Any other model goes
		/// straight to the overridden Get, which repeats the key lookup, and may create or restamp,
		/// on every call. A null model that does not match Context.Model ends in an exception,
		/// because Get reads model.KBVersion.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			// Only the current context model takes the Instance path. A caller holding another
			// model gets that model's own object here, while the static accessors below still use
			// Instance.
			if (model == LanviRa.Utils.Context.Model)
			{
				return K2BGeneralSettings.Instance;
			}
			return InstanceCache.Get(model);
		}


		/// <summary>
		/// Delegates to the shared DefaultUxConfigurationProperty helper in both directions. The
		/// same helper's PropertyDefinition is registered in ExtendObjectPropertyDefinition, so
		/// name, type and default come from the helper rather than from a string key here.
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}
		/// <summary>
		/// Stored under the key TransactionDescriptionsLayout, which ExtendObjectPropertyDefinition
		/// declares with the string type. The getter converts the stored text to
		/// DescriptionLayoutValue through Property.ConvertTo, and the setter writes
		/// value.ToString(), so the stored form is always text. The key has Descriptions in the
		/// plural; keep it in step with the definition, not with this property's name.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}
		/// <summary>
		/// Same text-backed pattern as TransactionDescriptionLayout, but under the key
		/// FiltersDescriptionsLayout. Its definition offers the same Left and Top values and the
		/// same three resolver values.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}
		/// <summary>
		/// Written as a bool, matching the bool type it is declared with, whose registered default
		/// is true. ConvertTo turns whatever object the property returns back into a bool on read.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// Stored as the enum value itself, not as text, because the definition declares the
		/// property with the GridActionsVisibility type. That definition has a null default and
		/// attaches a GridActionsVisibilityResolver.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Backed by the bool definition registered with a false default and a null category at the
		/// top of ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Goes through the GeneratePanelTitlesProperty helper rather than a string key. The
		/// helper's definition is added first in ExtendObjectPropertyDefinition, with its
		/// description replaced there.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Typed read of a KBObjectReference. The definition limits it to Image objects through
		/// ImageRestriction and attaches an ImageResolver given LanviRaComponentOpen.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		/// <summary>
		/// Loads the referenced object from Instance's model and returns its Name. The stored
		/// reference is dereferenced directly, so when no reference is stored this getter throws
		/// instead of returning null or an empty string. It is read-only; change the image through
		/// CollapsibleOpenImage.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;
			}
		}


		/// <summary>
		/// Plain string with the registered default LanviRaTable_CollapsedComponentContainer. The
		/// value is stored and returned as given, with no check of its content.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}

		/// <summary>
		/// Plain string whose registered default is LanviRaTable_ComponentContainer.
		/// </summary>
		public static string ComponentContainerClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}

		/// <summary>
		/// Plain string whose registered default is LanviRaImage_ComponentIcon.
		/// </summary>
		public static string ComponentIconClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage, restricted to Image objects and given an
		/// ImageResolver with LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to CollapsibleCollapseImage. It throws
		/// when that reference is not set.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0]
			as
			System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		/// <summary>
		/// Adds every setting's definition after the base ones. Each block builds a PropDefinition
		/// from name, type, category path, description and default, then may set a display name,
		/// attach resolvers or reference attributes, and adds it. A setting can only be read
		/// through GetPropertyValue by the exact name used here. The local prop is reused, so each
		/// block must reach propDefinition.Add before the next constructor call overwrites it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
		{
			// Runs first. The last two lines look up Name and Description, which this method never
			// adds, so they have to be in propDefinition already when those lookups run.
			base.ExtendObjectPropertyDefinition(propDefinition);

			Jalnora.Common.Properties.PropDefinition prop;
			string category;

			#region General
			// Three definitions come from shared helpers (panel titles here, the responsive web
			// theme and the default UX configuration later) and are added as the helper builds
			// them. Here the description is overwritten on the object the helper returns before
			// adding it.
			prop = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);

			// The category argument is null and the default is false. The
			// GenerateRecordCountTextblock accessor reads this key.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);

			// Grid actions visibility
			prop = new Jalnora.Common.Properties.PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			// The enum-typed definition has a null default, so the value shown when nothing is
			// stored comes from GridActionsVisibilityResolver.
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);
			#endregion

			#region Transaction
			// Both transaction flags default to true. These two get no resolvers, so the stored
			// value or that default is what readers see.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			prop.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(prop);

			// Declared as string although TransactionDescriptionLayout exposes it as
			// DescriptionLayoutValue, so values are kept as text and converted on read. The
			// StandardValuesConverter and BasicValuesResolver pair is given exactly Left and Top.
			// UXConfigurationDefaultResolver receives three values, Top, Left and Left. This
			// four-argument constructor passes no default of its own.
			prop = new Jalnora.Common.Properties.PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);
			#endregion

			#region Appearance
			// ImageRestriction runs before the resolver is added. It assigns prop.Attributes
			// outright, so any attribute set earlier on the same definition would be lost, while
			// resolvers are kept.
			prop = new Jalnora.Common.Properties.PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(prop);

			// The three component class settings below are plain strings with fixed defaults and
			// no resolvers.
			prop = new Jalnora.Common.Properties.PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(prop);
			#endregion

			#region Filters
			// Both date filter switches default to true. Their category paths are passed exactly
			// as written.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(prop);

			// LanguageStringResolver takes three strings in the order Spanish, English,
			// Portuguese, the order the Resources.DefaultDateRangeSet arguments follow further
			// down. Here the third value repeats the first.
			prop = new Jalnora.Common.Properties.PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(prop);

			// The default bounds are stored as expression text, ServerDate() - 30 and
			// ServerDate(); nothing here evaluates them.
			prop = new Jalnora.Common.Properties.PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			prop.DisplayName = "Default Date To";
			propDefinition.Add(prop);

			// The default Right is one of the two values handed to BasicValuesResolver, Right and
			// Bottom.
			prop = new Jalnora.Common.Properties.PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(prop);

			// The default is a template with <attName> and <varName> placeholders that this method
			// only stores. GenericFilterStringSearchTemplate at the end holds a variant that wraps
			// the variable in percent wildcards.
			prop = new Jalnora.Common.Properties.PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			propDefinition.Add(prop);

			// Text-backed like the transaction layout and read through FilterDescriptionLayout,
			// with the same value list and resolver values.
			prop = new Jalnora.Common.Properties.PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// Reference limited to Procedure objects and declared as a hard reference. AllowNone
			// is true, so it may stay empty, unlike the Theme reference below. Assigning
			// prop.Attributes replaces any attributes already on the definition.
			prop = new Jalnora.Common.Properties.PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSummaryGeneratorResolver());
			Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute procedureReference = new Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
			procedureReference.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard;
			procedureReference.AllowNone = true;
			procedureReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { procedureReference };
			propDefinition.Add(prop);

			// Enum-typed with Tags as its default and no display name, so it is shown under its
			// key.
			prop = new Jalnora.Common.Properties.PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(prop);

			// The K2BT_ prefixed defaults here and throughout are stored as plain strings; nothing
			// in this class translates or looks them up.
			prop = new Jalnora.Common.Properties.PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(prop);

			// Backs the IncludeGenericFilter accessor. The description states it provides the
			// default for the matching property on filter nodes.
			prop = new Jalnora.Common.Properties.PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(prop);
			#endregion

			#region Theme
			// The default is a new empty KBObjectReference rather than null. The reference
			// attribute accepts only Theme objects, declares a hard reference, and sets both
			// AllowNone and AllowMissingObject to false. DefaultThemeResolver is attached as well.
			prop = new Jalnora.Common.Properties.PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Theme", "Theme", new Jalnora.Architecture.Common.Objects.KBObjectReference());
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute themeReference = new Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
			themeReference.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard;
			themeReference.AllowNone = false;
			themeReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { themeReference };
			propDefinition.Add(prop);

			// The responsive web theme definition is added as the helper provides it, unchanged.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

			// Defaults to true, with no resolver.
			prop = new Jalnora.Common.Properties.PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			prop.DisplayName = "Set Object Theme";
			propDefinition.Add(prop);
			#endregion

			#region UX configuration
			// Registers the definition the DefaultUXConfiguration accessor reads and writes
			// through the same helper.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

			// No default is passed; DefaultWebUserExperienceResolver is attached. GetSmoothUXValue
			// reads this key.
			prop = new Jalnora.Common.Properties.PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
			propDefinition.Add(prop);
			#endregion

			#region Labels
			// Defaults to true and carries InvisibleResolver, the same resolver applied to Name
			// and Description at the end.
			prop = new Jalnora.Common.Properties.PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			prop.Resolvers.Add(new InvisibleResolver());
			prop.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			propDefinition.Add(prop);

			// Both level-header tooltips have a null default and get their text from
			// LanguageStringResolver, in Spanish, English, Portuguese order.
			prop = new Jalnora.Common.Properties.PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);
			#endregion

			#region Actions
			// No description or default is passed. The image restriction is applied before the
			// resolver, as in the other image settings.
			prop = new Jalnora.Common.Properties.PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			ImageRestriction(prop);
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(prop);

			// UXConfigurationDefaultResolver receives bools here (false, false, true). The
			// constructor default false matches its first two values.
			prop = new Jalnora.Common.Properties.PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);

			// The default AllSelectedRows is one of the two listed values, OnlyVisibleRows and
			// AllSelectedRows.
			prop = new Jalnora.Common.Properties.PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			prop.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
			prop.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
			prop.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(prop);

			// This default keeps embedded double quotes around K2BT_AreYouSure, unlike the other
			// message defaults, and is stored exactly as written.
			prop = new Jalnora.Common.Properties.PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			propDefinition.Add(prop);

			// The null default leaves the class to the resolver, whose three values are
			// LanviRaButton_MainAction_Confirm twice and Button_Confirm.
			prop = new Jalnora.Common.Properties.PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			propDefinition.Add(prop);

			// Same null-default pattern as ConfirmOKClass, with resolver values Button_Standard,
			// LanviRaButton_GreyAction and Button_Confirm.
			prop = new Jalnora.Common.Properties.PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			propDefinition.Add(prop);

			// Integer defaults 430 for height and 650 for width. No range is enforced in this
			// definition.
			prop = new Jalnora.Common.Properties.PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			propDefinition.Add(prop);

			// The constructor default is false while the resolver values are true, true and false.
			prop = new Jalnora.Common.Properties.PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Same resolver values as HideSearchButton, with a constructor default of true.
			prop = new Jalnora.Common.Properties.PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Integer default 20 with no range check in this definition.
			prop = new Jalnora.Common.Properties.PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(prop);
			#endregion

			#region Report
			// Each report font default is a new System.Drawing.Font in the generic monospace
			// family: 26-point bold for the title, 20-point bold for the not-authorized text, and
			// 8-point for the filter, column and row fonts. FontEditor and FontConverter types are
			// passed for editing and text conversion, and new Font objects are built every time
			// this method runs.
			prop = new Jalnora.Common.Properties.PropDefinition("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Title Font";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Desc Font";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Field Font";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Columns Font";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Row Field Font";
			propDefinition.Add(prop);

			// Sits under the Report\Label category path, one level below the font settings.
			prop = new Jalnora.Common.Properties.PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(prop);

			// Integer default 8.
			prop = new Jalnora.Common.Properties.PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(prop);
			#endregion

			#region Security
			// Both security flags default to true and have no resolvers.
			prop = new Jalnora.Common.Properties.PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(prop);
			#endregion

			#region Grid
			prop = new Jalnora.Common.Properties.PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			propDefinition.Add(prop);

			// The description text comes from the resources class, not a literal.
			prop = new Jalnora.Common.Properties.PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			propDefinition.Add(prop);

			// Held as one comma-separated string of ten class names, not as a collection.
			prop = new Jalnora.Common.Properties.PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(prop);

			// Defaults to true, with resolver values true, true and false, the same set used by
			// several switches in this method.
			prop = new Jalnora.Common.Properties.PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			propDefinition.Add(prop);
			#endregion

			#region Filters
			// WeakExternal reference limited to DataSelector objects, with SelfExclude set and
			// AllowNone false. No default is passed to the constructor.
			prop = new Jalnora.Common.Properties.PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute dataSelectorReference = new Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
			dataSelectorReference.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.WeakExternal;
			dataSelectorReference.SelfExclude = true;
			dataSelectorReference.AllowNone = false;
			dataSelectorReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { dataSelectorReference };
			propDefinition.Add(prop);

			// Enum default ResetFilters. The next setting, which controls whether the action is
			// generated at all, defaults to false.
			prop = new Jalnora.Common.Properties.PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			prop.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(prop);
			#endregion

			#region User feedback
			// Defaults to true, with resolver values true, true and false.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			#endregion

			#region ResponsiveWebDesign
			// The key is UseNewPagination while the display name is UsePaginationBar. Readers must
			// use the key.
			prop = new Jalnora.Common.Properties.PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Both page captions carry PaginationBarVisibleResolver and keep HTML entity text as
			// their defaults.
			prop = new Jalnora.Common.Properties.PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
			propDefinition.Add(prop);

			// Defaults to true, with no resolver.
			prop = new Jalnora.Common.Properties.PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
			propDefinition.Add(prop);
			#endregion

			#region Grid
			// Defaults to K2BT_RowsPerPage, stored as a plain string like the other message
			// defaults.
			prop = new Jalnora.Common.Properties.PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", @"Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			prop.DisplayName = "PersistSelectedRows";
			propDefinition.Add(prop);

			// The grid class settings in this block are plain strings with fixed defaults.
			prop = new Jalnora.Common.Properties.PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(prop);
			#endregion

			#region Grid General Settings Properties
			// Defaults to true, with resolver values true, true and false.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// No default is passed; GridSettingsLabelresolver supplies it.
			prop = new Jalnora.Common.Properties.PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
			propDefinition.Add(prop);

			// No constructor default. The resolver values are empty, an HTML entity, and empty
			// again.
			prop = new Jalnora.Common.Properties.PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);
			#endregion

			#region Responsive web design settings
			// The constructor passes no default, so AlignFields is set through DefaultValue
			// afterwards. Several advanced-filter class names below use the same two-step form.
			prop = new Jalnora.Common.Properties.PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(prop);
			#endregion

			#region Grid\Advanced Filters
			// The collapsible advanced filters default to off. The start-state setting below
			// carries a resolver whose name ties it to this switch.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(prop);

			// The description is null for this and several defaults below, unlike the empty string
			// used elsewhere.
			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			prop.DisplayName = "Advanced Filters Title";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			// Image restriction only: this definition has no default and no resolver, unlike
			// RemoveFilterActionImage.
			prop = new Jalnora.Common.Properties.PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			// No default; AddFilterActionAlternateTextResolver is attached.
			prop = new Jalnora.Common.Properties.PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			// Restricted to Image objects, with RemoveFilterActionImageDefaultResolver attached
			// after the restriction.
			prop = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			ImageRestriction(prop);
			prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "Image_Action";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			// No default; RemoveFilterActionAlternateTextResolver is attached, mirroring the add
			// action.
			prop = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(prop);
			#endregion

			#region Grid\Filters\MultipleFilters\MultipleCombo
			// The category is assigned once and reused by every definition in this section. A
			// definition placed after the next assignment lands in the TagsCollection path
			// instead.
			category = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// Integer default 3 with no range check here.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
			prop.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
			prop.DisplayName = "Allow Search In List";
			propDefinition.Add(prop);

			// LanguageStringResolver receives three empty strings.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
			prop.DisplayName = "Search In List Invite Message";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("", "", ""));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
			prop.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(prop);

			// Restricted to Image objects with a null default. Its key is named by the visibility
			// resolver on the alternate-text setting below.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// ObjectReferenceNotNullVisibleResolver names the image property by its exact key,
			// MultipleFiltersGenerateClearSelectionActionImage. Renaming either definition without
			// the other breaks that link.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(prop);

			// The default is stored as HTML entity text, exactly as written.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
			prop.DisplayName = "Table Filter Title Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
			prop.DisplayName = "List Container Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
			prop.DisplayName = "List Filter Variable Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			// Null default, like MultipleFiltersTagsGridContainerClass and
			// MultipleFiltersTagsTableAllItemsClass later.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
			prop.DisplayName = "Table Items To Select Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			propDefinition.Add(prop);
			#endregion

			#region Grid\Filters\MultipleFilters\TagsCollection
			// Reassigns the shared category for the tags section. Every definition until the date
			// range block uses this path.
			category = @"Grid\Filters\MultipleFilters\TagsCollection";

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			propDefinition.Add(prop);

			// Integer default 2 with no range check here.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
			prop.DisplayName = "Tags Columns";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(prop);

			// Restricted to Image objects with a null default. The alternate-text visibility
			// resolver below names this exact key.
			prop = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Add Tag Action Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
			prop.DisplayName = "Add Tag Action AlternateText";
			// Linked to AddMultipleFilterTagsActionImage by its exact key through
			// ObjectReferenceNotNullVisibleResolver.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(prop);

			// The image restriction is applied first, then DefaultImageResolver given
			// K2BActionTagRemove.
			prop = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", @"");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			// Linked to RemoveMultipleFilterTagsActionImage by its exact key, like the other
			// alternate-text settings.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			// The default holds two class names separated by a space in one string.
			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
			prop.DisplayName = "Table Grid Container Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
			prop.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
			prop.DisplayName = "Table All Items Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
			prop.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
			prop.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
			prop.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
			prop.DisplayName = "Items To Select Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
			prop.DisplayName = "Tags Variable Class";
			propDefinition.Add(prop);
			#endregion

			#region Grid\Filters\DateRangeFilters
			// Defaults to true. The date range definitions below pass their category as a literal
			// each time instead of using the category local.
			prop = new Jalnora.Common.Properties.PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(prop);

			// Typed as DefaultSemanticDateRangeSetCollection. The editor is named by a type-name
			// string. LanguageStringResolver receives the Spanish, English and Portuguese resource
			// texts in that order, which is how the argument order of that resolver is read
			// elsewhere in this method.
			prop = new Jalnora.Common.Properties.PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			// The default is an empty string rather than null.
			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			prop.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			prop.DisplayName = "Separator Class";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			prop.DisplayName = "Separator Text";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			prop.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(prop);

			// Both manual bounds are stored as expression text, serverdate() - 30 and servernow(),
			// and are not evaluated here.
			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(prop);

			// Enum default OneField. Its description states that other property values ignore this
			// default for DateTime and list filters.
			prop = new Jalnora.Common.Properties.PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(prop);
			#endregion

			#region Grid\Orders
			// Defaults to true; the next two order switches default to false.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(prop);

			prop = new Jalnora.Common.Properties.PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(prop);

			// The key is spelled ActivateSortablePropery, and readers must use that exact string.
			// ActivateSortablePropertyVisibleResolver is attached.
			prop = new Jalnora.Common.Properties.PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(prop);
			#endregion

			#region Labels
			// Both checkbox descriptions are added inline, without a display name, under the
			// Labels category. The unchecked key is spelled CheckBoxUnchedkedDescription and must
			// be used exactly so.
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No"));
			#endregion

			#region Grid\Orders\Labels
			// Each order caption description says <AttDescription> is replaced by the attribute's
			// description. This method stores only the text with that placeholder.
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc"));
			// The other-type captions reuse existing defaults: ascending takes
			// K2BT_NumericOrderAsc and descending takes K2BT_CharacterOrderDesc.
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc"));
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc"));
			#endregion

			#region GetSyncMessages
			// Empty category and description and no default. The value comes from
			// GenerateListProgramsResolver.
			prop = new Jalnora.Common.Properties.PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(prop);
			#endregion

			// The template wraps the variable in percent signs, with <attName> and <varName> as
			// placeholders, unlike the StringSearch default.
			propDefinition.Add(new Jalnora.Common.Properties.PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\""));

			// GetPropDefinition results are used without a null check, so Name and Description
			// must already be defined. Both get InvisibleResolver.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Reads WebUserExperience from this instance, not from the static Instance, and maps it to
		/// one of two strings. Smooth gives SMOOTH; every other value gives COMPATIBLE.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
			{
				return "SMOOTH";
			}
			return "COMPATIBLE";
		}

		/// <summary>
		/// True exactly when GetSmoothUXValue returns SMOOTH. The string == compares ordinally and
		/// case-sensitively, which matches the literal returned above.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return this.GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Gives a definition a single KBObjectReferenceSettingsAttribute that accepts only Image
		/// objects, declares weak external references, sets SelfExclude, and turns off both
		/// AllowNone and AllowMissingObject. The assignment replaces the whole Attributes array, so
		/// any attribute set earlier is dropped, while resolvers added before or after stay.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ImageRestriction(Jalnora.Common.Properties.PropDefinition definition)
		{
			// A new attribute is built per call, so each image definition gets its own instance
			// rather than a shared one.
			Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute image = new Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			{
				image.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.WeakExternal;
				image.SelfExclude = true;
				image.AllowNone = false;
				image.AllowMissingObject = false;

				// The surrounding braces are only a block; assigning a one-element array here is
				// what discards any earlier attributes on the definition.
				definition.Attributes = new Attribute[] { image };
			}
		}
	}
}
