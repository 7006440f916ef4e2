/*
 * Represents one settings object per knowledge base model and gives the rest of the tool a single
 * place to read and change general generation options. Callers use either the static property
 * accessors, which always work on the cache's current `Instance`, or `GetSELDAZOGeneralSettings`,
 * which can resolve the settings of any given model. Resolution goes through the nested `settings`
 * cache class. Its `Get` looks up the stored object by a fixed GUID, builds a new one when none is
 * found, and re-stamps and saves an object whose GUID differs, unless the version is frozen.
 * `ExtendObjectPropertyDefinition` declares every property the object carries, with its category
 * path, default value, value converter, resolvers and reference restrictions. The accessors read
 * these properties back by the names registered there.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.WBP;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]  
	public partial class SELDAZOGeneralSettings : KBObject
	{ 
		/// <summary>
		/// Fixed identity of the settings object within a model. `settings.Get` uses it both to
		/// look up the stored key and to overwrite the `Guid` of a loaded object that does not
		/// match. Changing this value changes which stored object `Get` finds.
		/// </summary>
		static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// The cache is typed as the generic base but built from the nested `settings` class. Every
		/// `Get(model)` lookup through the cache therefore runs the override below, which does the
		/// creation and repair.
		/// </summary>
		static readonly SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

		/// <summary>
		/// Exposes the shared cache object itself, so callers can ask for the settings of any model
		/// through `Get(model)`, not only the current one.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			// `NoInlining` keeps the JIT from inlining this accessor. The same attribute sits on
			// every accessor and method in the class.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return instance; }
		}

		/// <summary>
		/// Current settings object as reported by the cache. Every static property accessor below
		/// reads and writes through this instance. They always act on that object, never on a model
		/// chosen by the caller.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The base cache class decides which object counts as current. This getter adds no
				// lookup or null handling of its own.
				return InstanceCache.Instance;
			}
		}

		/// <summary>
		/// Returns the settings for `model`. A model equal to `Context.Model` is served from
		/// `Instance`. Any other model goes through `InstanceCache.Get`, which for this cache is
		/// `settings.Get`. Example: with model A as context, passing B runs the GUID lookup inside
		/// B and may create or re-save B's settings object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// This shortcut avoids a repository lookup for the common case of the current model.
			// It relies on `Instance` representing that same model.
			if (model == Context.Model)
			{
				return Instance;
			}

			// For a non-context model the result may be a freshly constructed object that `Get`
			// has not saved.
			return InstanceCache.Get(model);
		}

		/// <summary>
		/// Cache subclass that supplies the lookup-or-create behaviour. It holds no state of its
		/// own and reads only the outer class's fixed GUID.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Produces a settings object for `model` in one of three ways. It loads the stored
			/// one, constructs a new one when the key is missing or the stored object is of another
			/// type, or loads one and replaces a mismatching GUID. Only the last path can write to
			/// the model.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
                // Starting from null lets a missing key and a failed type cast both fall through
                // to the creation branch below.
                SELDAZOGeneralSettings Obj = null;

                // The key is looked up twice, once for this test and once for the load. A null key
                // means the model holds no object under the fixed GUID.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
                    // The `as` cast yields null when the stored object is not a
                    // `SELDAZOGeneralSettings`. That case is then treated exactly like a missing
                    // object.
                    Obj = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}

                // The frozen flag is read once up front. It only matters in the GUID repair
                // branch, where it blocks the save.
                bool isFrozen = model.KBVersion.IsFrozen;

                // The creation path only constructs the object. This method neither assigns the
                // fixed GUID nor saves it, so persisting it is left to the caller or the
                // constructor.
                if (Obj == null)
                {
                    Obj = new SELDAZOGeneralSettings(model);
                }
                else if (!Obj.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // The object is re-stamped with the fixed GUID in memory. This happens whether
                    // or not the later save runs.
                    Obj.Guid = _GeneralSettingsObjectGUID;

                    // The preferences object is built on both paths, but it is only passed to
                    // `Save` when the version is not frozen.
                    KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();

                    // On a frozen version the corrected GUID stays in memory only, so the same
                    // mismatch is found and corrected again on the next lookup.
                    if (!isFrozen)
                    {
                        // `ForceSave` is set before saving, so the save is requested even if the
                        // object is not otherwise considered changed.
                        savePreferences.ForceSave = true;

                        Obj.Save(savePreferences);
                    }
                }
                // All three paths end here: loaded unchanged, newly constructed, or loaded with
                // its GUID corrected.
                return Obj;
			}
		}

		/// <summary>
		/// Unlike the accessors below, this one does not use a property name string. It goes
		/// through the shared `DefaultUxConfigurationProperty` object, whose definition is added in
		/// `ExtendObjectPropertyDefinition`. Reads and writes both target `Instance`.
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			// `GetValue` is given the current settings object and returns the typed configuration
			// value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(Instance)); }
			// `SetValue` writes into the current settings object. Whether the change is persisted
			// depends on later saving of that object.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Typed view of the string property registered as "TransactionDescriptionsLayout". Note
		/// the plural "Descriptions" in the stored name, while the accessor name uses the singular.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{ 
				// The stored value is text, because the definition is string-typed, and
				// `Property<DescriptionLayoutValue>.ConvertTo` turns it into the enum type.
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); 
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				// Stored as the enum's `ToString()` text rather than the enum itself, matching the
				// string-typed definition and its "Left"/"Top" value list.
				Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); 
			}
		}

		/// <summary>
		/// Same pattern as the transaction layout, but backed by the "FiltersDescriptionsLayout"
		/// property in the filters category.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{ 
				// Converts the stored text back into the enum. The definition itself gives no
				// default, leaving any default to its resolvers.
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); 
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				// Writes the enum's name text, as the transaction layout setter does.
				Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); 
			}
		}

		/// <summary>
		/// Backed by a bool-typed property whose registered default is true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{ 
				// `ConvertTo` maps whatever the property holds onto a bool.
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); 
			}

			// Stores the bool as is. Unlike the layout setters, there is no conversion to text.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Backed by an enum-typed property whose registered default is null. The value presumably
		/// comes from its `GridActionsVisibilityResolver` when nothing is set, so the getter
		/// depends on `ConvertTo` handling that result.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The raw property value is converted to the enum type on every read. Nothing is
				// cached here.
				return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Backed by a bool property whose registered default is false, unlike most bool settings
		/// in this class.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{ 
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); 
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				// Stores the bool value directly under the same name the getter reads.
				Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Builds a `System.Version` from this assembly's informational version attribute. Indexing
		/// `[0]` throws when the attribute is absent. The `Version` constructor throws when the
		/// text is not two to four dot-separated numbers: "1.2.3" parses, while "1.2.3-beta" or "1"
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		/// <summary>
		/// Declares every property of the settings object. Each block builds a `PropDefinition`
		/// (name, type, category path, description, optionally a default), adjusts display name,
		/// converter, resolvers or reference attributes, and then adds it. The name given first is
		/// the key the accessors and resolvers use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// The base definitions are added first. The final lines look up the inherited "Name"
			// and "Description" definitions and would not find them otherwise.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// One variable is reused for every definition. Each block assigns a fresh object
			// before changing it, so no settings leak from one block to the next.
			PropDefinition propDef = null;
			// Category path shared by the multiple-filter blocks further down. It is assigned once
			// per group, and every definition after the assignment takes that path until the next
			// assignment.
			string category = null;

			// These first definitions pass a null category, unlike the grouped ones that follow.
			propDef = new PropDefinition("GeneratePanelTitles", typeof(bool), null, "GeneratePanelTitles", true);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			propDefinition.Add(propDef);

			// The default is explicitly null. The `GridActionsVisibilityResolver` is attached
			// right after, and the static `GridActionsVisibility` accessor reads whatever this
			// definition yields.
			propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", (object)null);
			propDef.Resolvers.Add(new GridActionsVisibilityResolver());
			propDefinition.Add(propDef);

			// Category paths use backslash-separated segments to nest the property under groups
			// such as General and then Transaction.
			propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", (object)true);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", (object)true);
			// `DisplayName` overrides the label shown for the property. The stored name
			// "GenerateAutoLinksInTransaction" stays the lookup key.
			propDef.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(propDef);

			// No default argument is passed. The `StandardValuesConverter`, together with the
			// `BasicValuesResolver` below, limits the text to "Left" or "Top", and the
			// `UXConfigurationDefaultResolver` is given three candidate values.
			propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			propDef.DisplayName = "Descriptions Layout";
			// The converter is recorded by assembly-qualified type name, so it is resolved from
			// that name string rather than through a direct type reference.
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// Image reference with a null default. `ImageRestriction` limits it to Image objects,
			// and an `ImageResolver` is added with an image name.
			propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", (object)null);
			propDef.DisplayName = "Collapsible Component Open Image";
			// `ImageRestriction` replaces the whole `Attributes` array. It has to run before
			// anything else that sets attributes on the same definition, or those attributes are
			// lost.
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", (object)null);
			propDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(propDef);

			// Default CSS class text. It is stored as given and not checked against any theme
			// here.
			propDef = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", (object)"LanviRaImage_ComponentIcon");
			propDef.DisplayName = "Component Icon Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", (object)"LanviRaTable_ComponentContainer");
			propDef.DisplayName = "Component Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", (object)"LanviRaTable_CollapsedComponentContainer");
			propDef.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(propDef);

			// Bool switch with default true. Its description and display name carry the same text.
			propDef = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", (object)true);
			propDef.DisplayName = "Generate Date Filters";
			propDefinition.Add(propDef);

			// From here on the category paths start with a leading backslash, as in
			// "\\General\\Filters".
			propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", (object)true);
			propDef.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			// The `LanguageStringResolver` receives three strings in a fixed order. No constructor
			// default is set for this label.
			propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			propDef.DisplayName = "Label Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			propDef.DisplayName = "Label Date To";
			propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(propDef);

			// The default is expression text, "ServerDate() - 30", stored as a string and not
			// evaluated by this class.
			propDef = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", (object)"ServerDate() - 30");
			propDef.DisplayName = "Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", (object)"ServerDate()");
			propDef.DisplayName = "Default Date To";
			propDefinition.Add(propDef);

			// Default "Right" is one of the two values "Right" and "Bottom" that the resolver
			// offers.
			propDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", (object)"Right");
			propDef.DisplayName = "Search Button Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(propDef);

			// The default is a condition template with `<attName>` and `&<varName>` placeholders.
			// This class stores it as plain text and does no substitution.
			propDef = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", (object)"<attName> like &<varName>");
			propDef.DisplayName = "String Search";
			propDefinition.Add(propDef);

			// Backing property of the static `FilterDescriptionLayout` accessor. It uses the same
			// converter and resolver setup as the transaction layout, but a different stored name.
			propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// Procedure reference with a null default. The restriction below admits only Procedure
			// objects and allows no selection (`AllowNone` true), but rejects references to
			// missing objects.
			propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", (object)null);
			propDef.DisplayName = "Default Summary Generator";
			propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute procedureReference = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
			// `default(ReferenceType)` is the enum's zero value. The other reference settings here
			// choose `ReferenceType.OneWay` explicitly.
			procedureReference.DeclareReferences = default(ReferenceType);
			procedureReference.AllowNone = true;
			procedureReference.AllowMissingObject = false;
			// Assigning `Attributes` directly replaces any attributes the definition had, just as
			// `ImageRestriction` does.
			propDef.Attributes = new System.Attribute[] { procedureReference };
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", (object)"K2BT_FilterSummaryEmptyState");
			propDef.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(propDef);

			// Backing property of the static `IncludeGenericFilter` accessor, with default true.
			propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", (object)true);
			propDef.DisplayName = "Include Generic Filter";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", (object)"K2BT_GenericFilterInviteMessage");
			propDef.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", (object)"K2BT_GenericFilterReportLabel");
			propDef.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(propDef);

			// The default is a new empty `KBObjectReference` rather than null. Unlike the summary
			// generator, `AllowNone` is false, so a theme must be chosen. The
			// `DefaultThemeResolver` is attached for the default case.
			propDef = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", (object)(new KBObjectReference()));
			propDef.Resolvers.Add(new DefaultThemeResolver());
			propDef.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeReference = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
			themeReference.DeclareReferences = default(ReferenceType);
			themeReference.AllowNone = false;
			themeReference.AllowMissingObject = false;
			propDef.Attributes = new System.Attribute[] { themeReference };
			propDefinition.Add(propDef);

			// This definition is built elsewhere and added as is, so its name, type and category
			// come from `ResponsiveWebThemeProperty`.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			propDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", (object)true);
			propDef.DisplayName = "Set Object Theme";
			propDefinition.Add(propDef);

			// The same property object whose `GetValue`/`SetValue` back the static
			// `DefaultUXConfiguration` accessor.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// The enum-typed setting read by `GetSmoothUXValue`. No default is passed, and the
			// `DefaultWebUserExperienceResolver` is attached.
			propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			propDef.DisplayName = "Web User Experience";
			propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", (object)true);
			propDef.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", (object)"K2BT_OrderedBy");
			propDef.DisplayName = "OrderedBy";
			propDefinition.Add(propDef);

			// A null default with a `LanguageStringResolver` supplying three texts. The free-style
			// grid tooltip below gets the same three.
			propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", (object)null);
			propDef.DisplayName = "GridLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", (object)null);
			propDef.DisplayName = "FreeStyleLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			// Image reference built with only three arguments, so no description or default.
			// `ImageRestriction` and the `DefaultSelectActionInComboImageResolver` are applied.
			propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			propDef.DisplayName = "SelectActionInComboImage";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", (object)"K2BT_ComboActionSelectorTooltip");
			propDef.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", (object)false);
			propDef.DisplayName = "Add Start/End Captions In Combo Actions";
			// The constructor default is false. The UX configuration resolver is given false,
			// false and true as its three candidates.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)false, (object)false, (object)true));
			propDefinition.Add(propDef);

			// Default "AllSelectedRows" is one of the two values the resolver lists, the other
			// being "OnlyVisibleRows".
			propDef = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", (object)"AllSelectedRows");
			propDef.DisplayName = "RowSelectionScope";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", (object)"K2BT_MoreThanOneRowSelectedError");
			propDef.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", (object)"K2BT_NoRowsSelectedError");
			propDef.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", (object)true);
			propDef.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(propDef);

			// The default text includes literal double-quote characters around the key, so the
			// quotes are part of the stored value.
			propDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", (object)"\"K2BT_AreYouSure\"");
			propDef.DisplayName = "ConfirmMessage";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", (object)"K2BT_ConfirmOk");
			propDef.DisplayName = "ConfirmOK";
			propDefinition.Add(propDef);

			// Default null. The three class names passed to the resolver are the only source of a
			// value in this definition.
			propDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", (object)null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			propDef.DisplayName = "ConfirmOKClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", (object)"K2BT_ConfirmCancel");
			propDef.DisplayName = "ConfirmCancel";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", (object)null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			propDef.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(propDef);

			// No display name is set, so the property shows under whatever label the base class
			// derives.
			propDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", (object)true);
			propDefinition.Add(propDef);

			// Integer pop-up size defaults: 430 for height here and 650 for width below.
			propDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", (object)430);
			propDef.DisplayName = "PopUpHeight";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", (object)650);
			propDef.DisplayName = "PopUpWidth";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", (object)false);
			propDef.DisplayName = "Hide Search Button";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", (object)true);
			propDef.DisplayName = "Execute Combo Action On Click";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
			propDefinition.Add(propDef);

			// Integer default of 20 for the image action column width.
			propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", (object)20);
			propDef.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(propDef);

			// Font-typed property with a `FontEditor` for editing and a `FontConverter` for text
			// conversion. A new `Font` object (generic monospace, 26, bold) is created as the
			// default every time this method runs.
			propDef = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", (object)new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Title Font";
			propDefinition.Add(propDef);

			// Same pattern with size 20 bold. The filter, column and row fonts below use size 8,
			// and only some of them are bold.
			propDef = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", (object)new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "NotAuthorized Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", (object)new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Desc Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", (object)new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Field Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", (object)new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Columns Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", (object)new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Row Field Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", (object)"K2BT_NotAuthorizedToViewReport");
			propDef.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(propDef);

			// Integer default of 2 for the spacing between report columns.
			propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 2);
			propDef.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(propDef);

			// Security settings in "\\General\\Security". Both default to true.
			propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", (object)true);
			propDef.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", (object)true);
			propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			propDef.DisplayName = "UseBaseTrn";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", (object)"K2BT_NoResultsFound");
			propDef.DisplayName = "NoResultsLabel";
			propDefinition.Add(propDef);

			// The description text comes from a resource entry rather than a literal.
			propDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, (object)"K2BT_RecordCountCaption");
			propDef.DisplayName = "RecordCountCaption";
			propDefinition.Add(propDef);

			// The default is one comma-separated string holding ten class names. This class stores
			// it whole, and splitting it is left to the code that reads it.
			propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", (object)"Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			propDef.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			propDef.DisplayName = "ShowActionsOnlyIfAvailable";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			propDef.DisplayName = "UseGenexusPaging";
			propDefinition.Add(propDef);

			// Data selector reference with no default. It declares one-way references, excludes
			// the settings object itself (`SelfExclude`), and requires a value that exists.
			propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			propDef.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorReference = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
			dataSelectorReference.DeclareReferences = ReferenceType.OneWay;
			dataSelectorReference.SelfExclude = true;
			dataSelectorReference.AllowNone = false;
			dataSelectorReference.AllowMissingObject = false;
			propDef.Attributes = new System.Attribute[] { dataSelectorReference };
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", (object)true);
			propDef.DisplayName = "GenerateMessageQueueDisplayCode";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
			propDefinition.Add(propDef);

			// The lookup name is "UseNewPagination", while users see "UsePaginationBar". Code must
			// use the stored name.
			propDef = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", (object)true);
			propDef.DisplayName = "UsePaginationBar";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
			propDefinition.Add(propDef);

			// The lookup name is "PageLastCaption", while it is displayed as "Page Previous
			// Caption". The default is the HTML entity text "&laquo;". The
			// `PaginationBarVisibleResolver` is attached here and to the next caption.
			propDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", (object)"&laquo;");
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDef.DisplayName = "Page Previous Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", (object)"&raquo;");
			propDef.DisplayName = "Page Next Caption";
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", (object)true);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", (object)"K2BT_RowsPerPage");
			propDef.DisplayName = "RowsPerPage";
			propDefinition.Add(propDef);

			// This call passes two descriptive strings before the default, using a different
			// constructor overload from the other blocks.
			propDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", (object)true);
			propDef.DisplayName = "PersistSelectedRows";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", (object)"LanviRaCheckBoxColumn");
			propDef.DisplayName = "CheckBox Column Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", (object)"LanviRa_CheckAllGrid");
			propDef.DisplayName = "Check All Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", (object)"LanviRaTable_GridContainer");
			propDef.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(propDef);

			// Subgroup "\\General\\Grid\\GridSettings". The constructor default is true, with a UX
			// configuration resolver giving true, true and false.
			propDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			propDef.DisplayName = "GenerateGridSettings";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver((object)true, (object)true, (object)false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			propDef.DisplayName = "GridSettingsLabel";
			// The `GridSettingsLabelresolver` is the only source of a value here, because no
			// default is passed.
			propDef.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", (object)"K2BT_GridSettingsSaveLabel");
			propDef.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			propDef.DisplayName = "GridSettingsExpandSymbol";
			// No default. The resolver's three candidates are an empty string, an HTML numeric
			// entity and an empty string.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", (object)"LanviRaTable_GridSettingsContainer");
			propDef.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", (object)"LanviRaTextBlock_GridSettingsTitle");
			propDef.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", (object)"LanviRaTable_GridSettings");
			propDef.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", (object)"LanviRaTable_GridSettingsContent");
			propDef.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", (object)"LanviRaButton_MainAction");
			propDef.DisplayName = "GridSettingsSaveButtonClass";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(propDef);

			// The default is assigned through `DefaultValue` after construction instead of as a
			// constructor argument. Both forms end up as the definition's default.
			propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			propDef.DisplayName = "No Skip Responsive Sizes Default";
			propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(propDef);

			// These categories start with "Grid" rather than "General", so they form a separate
			// top-level group.
			propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", (object)false);
			propDef.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(propDef);

			// The enum default is `OpenIfInUse`. The
			// `CollapsibleAdvancedFiltersStartStateVisibleResolver` is attached.
			propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", (object)CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDef.DisplayName = "Collapsible Advanced Filters Start State";
			propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersTitle");
			propDef.DisplayName = "Advanced Filters Title";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersEmptyState");
			propDef.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(propDef);

			// Empty description, with the class name default set through `DefaultValue`. The next
			// three blocks follow the same form.
			propDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersSelect");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// Image reference with only the image restriction. No default or resolver is given.
			propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// The `AddFilterActionAlternateTextResolver` is the only value source, since no
			// default is passed.
			propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// Image reference with the `RemoveFilterActionImageDefaultResolver` attached after the
			// restriction.
			propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "Image_Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, (object)"K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			// Every definition from here until the next assignment of `category` goes under this
			// multiple-combo path.
			category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Integer default of 3 for the number of items visible in the summary.
			propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
			propDef.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", (object)true);
			propDef.DisplayName = "Allow Search In List";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
			propDef.DisplayName = "Search In List Invite Message";
			// The `LanguageStringResolver` is given three empty strings, and no default is set.
			propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", (object)true);
			propDef.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, (object)"K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(propDef);

			// Image reference with a null default. The alternate-text property below refers to it
			// by this exact name.
			propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", (object)null);
			propDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", (object)"LanviRaButton_FlatAction");
			propDef.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, (object)"K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, (object)"K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Alternate Text";
			// The `ObjectReferenceNotNullVisibleResolver` is given the image property's name as
			// text. That string must match the registered name exactly, so renaming either
			// property needs both changed.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(propDef);

			// Default HTML numeric entity text, stored verbatim.
			propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", (object)"&#x25BC");
			propDef.DisplayName = "Expand Label Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", (object)"LanviRaTable_MultipleComboMainTable");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", (object)"LanviRaTable_MultipleComboContainer");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", (object)"Table");
			propDef.DisplayName = "Table Filter Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", (object)"LanviRaTextBlock_MultipleComboTitle");
			propDef.DisplayName = "Combo Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", (object)"LanviRaMultipleFilterListContainer");
			propDef.DisplayName = "List Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", (object)"LanviRa_FilterAttributeInCombo");
			propDef.DisplayName = "List Filter Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", (object)"FreeStyleGrid_WPB");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", (object)"Table");
			propDef.DisplayName = "Table Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", (object)"AttributeInMultipleCombo_Filter");
			propDef.DisplayName = "Label Item To Select Class";
			propDefinition.Add(propDef);

			// Switches the shared category. Every definition below goes under the tags-collection
			// path until the date-range blocks, which pass their category literally.
			category = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, (object)"K2BT_MultipleFilterSelect");
			propDef.DisplayName = "Filter Invite Message";
			propDefinition.Add(propDef);

			// Integer default of 2 for the number of tag columns.
			propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
			propDef.DisplayName = "Tags Columns";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, (object)"K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(propDef);

			// Image reference with a null default, tied by name to the alternate-text property
			// below.
			propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", (object)null);
			propDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", (object)"LanviRaButton_FlatAction");
			propDef.DisplayName = "Add Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
			propDef.DisplayName = "Add Tag Action AlternateText";
			// The name passed here must match the "AddMultipleFilterTagsActionImage" definition
			// above.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", (object)"");
			propDef.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", (object)"");
			propDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDef);
			// The `DefaultImageResolver` is given an image name for the remove-tag image.
			propDef.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", (object)"LanviRaTagAction_Remove");
			propDef.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, (object)"K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, (object)"K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action AlternateText";
			// Refers to the remove-tag image definition by its exact name.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// The default holds two space-separated class names in one string.
			propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", (object)"LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", (object)"Table");
			propDef.DisplayName = "Table Grid Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", (object)"FreeStyleGrid");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", (object)"LanviRaTagsCollectionContainer");
			propDef.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", (object)"Table");
			propDef.DisplayName = "Table All Items Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", (object)"LanviRaTable_FilterTag");
			propDef.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", (object)"LanviRaAttribute_TagDescription");
			propDef.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", (object)"LanviRaAttribute_Invisible");
			propDef.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", (object)"Table");
			propDef.DisplayName = "Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", (object)"LanviRaAttribute_BorderlessFilter");
			propDef.DisplayName = "Tags Variable Class";
			propDefinition.Add(propDef);

			// Date-range settings pass "Grid\\Filters\\DateRangeFilters" literally rather than
			// through `category`.
			propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", (object)true);
			propDef.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(propDef);

			// Collection-typed property edited through an editor that is named by a string, so the
			// editor type is resolved from that text. Its language-based defaults come from three
			// resource strings.
			propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			propDef.DisplayName = "Default Semantic Date Ranges";
			propDef.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", (object)"LanviRaTable_SideTextContainer");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			// The default is an empty string, so no class is applied unless one is set.
			propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", (object)"");
			propDef.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", (object)"SideLabel");
			propDef.DisplayName = "Separator Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", (object)"-");
			propDef.DisplayName = "Separator Text";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, (object)"K2BT_DateFilterOther");
			propDef.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(propDef);

			// Expression text in lower case ("serverdate() - 30", "servernow()"), stored as
			// strings and not evaluated here.
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", (object)"serverdate() - 30");
			propDef.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", (object)"servernow()");
			propDef.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(propDef);

			// Sorting settings in "Grid\\Orders". Only the server-side header sorting defaults to
			// true.
			propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", (object)true);
			propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", (object)false);
			propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(propDef);

			// The lookup name is "ActivateSortablePropery", spelled as written here. It must be
			// used exactly that way. The `ActivateSortablePropertyVisibleResolver` is attached.
			propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", (object)false);
			propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(propDef);

			// Per the description, the caption text may contain `<AttDescription>`, which is
			// replaced elsewhere with the attribute's description. This class stores only the
			// default key.
			propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_NumericOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_CharacterOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_DateOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_DateOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", (object)"K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			// Empty category and description, and no default. The `GenerateListProgramsResolver`
			// is the only thing attached.
			propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			propDef.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(propDef);

			// Hides the inherited "Name" and "Description" definitions with an
			// `InvisibleResolver`. This works only because the base call at the top added them.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Maps the "WebUserExperience" property of this object to a text code. `SmoothUX` gives
		/// "SMOOTH", and any other value gives "COMPATIBLE". This is an instance method, so it
		/// reads the object it is called on, not the static `Instance`.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Typed read of the enum value. It is compared against a single enum member only.
			if (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.SmoothUX)
				return "SMOOTH";
			return "COMPATIBLE";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			// Decides by comparing the text code, so changing the "SMOOTH" literal above would
			// also change this result.
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Restricts a reference property to Image objects. Selection is required (`AllowNone`
		/// false), references are declared one-way, the settings object itself is excluded, and
		/// missing objects are rejected. Callers in `ExtendObjectPropertyDefinition` call it before
		/// adding resolvers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute kBObjectReferenceSettingsAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			kBObjectReferenceSettingsAttribute.AllowNone = false;
			kBObjectReferenceSettingsAttribute.DeclareReferences = ReferenceType.OneWay;
			kBObjectReferenceSettingsAttribute.SelfExclude = true;
			kBObjectReferenceSettingsAttribute.AllowMissingObject = false;
			// The attribute array is replaced rather than appended to, so any attributes set on
			// `definition` earlier are dropped.
			definition.Attributes = new System.Attribute[]{kBObjectReferenceSettingsAttribute};
		}
    }
}
