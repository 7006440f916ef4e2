/*
 * Defines a global settings object that a model stores once and that other code reads through
 * static properties. The nested settings cache finds the stored object by a fixed GUID key. It
 * creates a fresh object when none is found, and when a loaded object's Guid differs it rewrites
 * that Guid and saves it, unless the model's version is frozen. The static accessors read and
 * write named properties on Instance, the current model's object, either by literal key or through
 * shared definitions in LanviRa.Utils. ExtendObjectPropertyDefinition registers the keys, category
 * paths, defaults, resolvers and reference rules that those accessors and GetSmoothUXValue read,
 * so an accessor key and its registered name must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.MODEL;
using System.Runtime.InteropServices;
using System.Drawing;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;

namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.OptMultipleModel | ObjectTypeFlags.SyncWithServer | ObjectTypeFlags.Saveable | ObjectTypeFlags.Global)]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Fixed identity of the single stored settings object. Get asks the model for a key under
		/// this GUID, and a loaded object whose Guid differs is given this value. If the constant
		/// changed, GetKey would find no key for objects stored under the old value, and Get would
		/// build a new object instead.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// Cache that yields one SELDAZOGeneralSettings per model. Get runs when the cache has no
		/// instance for the asked model.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Finds or creates the settings object for one model. It looks up the key for the
			/// fixed GUID, loads that object if there is one, and reads whether the model's version
			/// is frozen. It then either builds a new unsaved object, or, for a loaded object whose
			/// Guid differs, rewrites that Guid and saves it when the version allows changes. The
			/// result is never null, because every path that leaves instance null ends in the
			/// constructor.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				SELDAZOGeneralSettings instance = null;
				bool isVersionFrozen = false;
				// A null key means nothing is stored under this GUID in the model, so the load is
				// skipped and an object is built below. GetKey is called again inside the branch
				// rather than kept in a local, so a found key costs two lookups.
				if (KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID) != null)
				{
					// The as cast turns a stored object of another type into null. That object
					// then takes the same path as a missing one and yields a new, unsaved
					// instance.
					instance = KBObject.Get(model, KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}
				// A model with no KBVersion is treated as not frozen: isVersionFrozen stays false
				// and a Guid correction below is saved.
				if (model.KBVersion != null)
				{
					isVersionFrozen = model.KBVersion.IsFrozen;
				}
				if (instance == null)
				{
					// The new object is not saved in this method; only the Guid-correction branch
					// calls Save.
					instance = new SELDAZOGeneralSettings(model);
				}
				else if (!instance.Guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
				{
					// The Guid is rewritten in memory before the frozen check. Even in a frozen
					// version the returned object therefore carries the fixed GUID, although
					// nothing is persisted for it.
					instance.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
					// The preferences are built whether or not the version is frozen, but they are
					// only passed to Save when it is not.
					Jalnora.Architecture.Common.Objects.KBObjectSavePreferences savePreferences = new Jalnora.Architecture.Common.Objects.KBObjectSavePreferences();
					if (!isVersionFrozen)
					{
						// With ForceSave set, the object is saved with its corrected Guid. In a
						// frozen version this block is skipped, so the stored object keeps its old
						// Guid, and a later Get for that model finds it again and repeats the
						// correction in memory.
						savePreferences.ForceSave = true;
						instance.Save(savePreferences);
					}
				}
				return instance;
			}
		}
		/// <summary>
		/// Exposes the same cache object held in the instance field, for callers that need the
		/// cache itself rather than the settings object it yields.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache { [MethodImpl(MethodImplOptions.NoInlining)] get { return instance; } }
		
		/// <summary>
		/// Single cache behind every static accessor in this class, created when the class is
		/// initialised. Its runtime type is the nested settings class, so each Get call on it runs
		/// the lookup-or-create logic above.
		/// </summary>
		private static SingleInstanceObject<SELDAZOGeneralSettings> instance = new SELDAZOGeneralSettings.settings();

		/// <summary>
		/// Settings object for the current model, taken from the cache. By the cache's contract,
		/// settings.Get runs only when the cache holds no object for the asked model. All the
		/// static properties below read and write through this one object, so they only ever act on
		/// the current model's settings.
		/// </summary>
		public static SELDAZOGeneralSettings Instance { [MethodImpl(MethodImplOptions.NoInlining)] get { return instance.Instance; } }

		/// <summary>
		/// For the current model this returns the cached Instance; the cast changes nothing, since
		/// Instance already has this type. For any other model it calls the overridden Get directly
		/// through the virtual call. Each such call repeats the key lookup and may build a new
		/// object or save a Guid correction again, instead of reusing an earlier result.
		/// </summary>
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model) { if (model == Context.Model) { return (SELDAZOGeneralSettings)Instance; } return instance.Get(model); }

		/// <summary>
		/// Reads and writes through the shared property definition in LanviRa.Utils, so the key
		/// and the default match those it registers in ExtendObjectPropertyDefinition.
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			// Both accessors cast the shared definition object to a Property of
			// DefaultUXConfiguration; if it is of another type, they throw InvalidCastException.
			// The value is read from and written to Instance, so only the current model's settings
			// change.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((Property<LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration>)LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance).GetValue(Instance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ((Property<LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration>)LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance).SetValue(Instance, value); }
		}

		/// <summary>
		/// Uses the key TransactionDescriptionsLayout, plural, which is the name registered in
		/// ExtendObjectPropertyDefinition, not this property's own name. That key is declared as a
		/// String limited to Left and Top. The getter therefore converts stored text into a
		/// DescriptionLayoutValue, and the setter stores value.ToString(). A round trip holds only
		/// while ToString of each DescriptionLayoutValue yields one of those two texts.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Writes text rather than the value itself, to match the String type under which
				// the key is registered.
				Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same text-based pattern as TransactionDescriptionLayout, but for the
		/// FiltersDescriptionsLayout key. That key has its own Left and Top list and its own
		/// default resolver, so the two layouts are stored separately and can differ.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Registered as a bool with a default of true under this same key name; unlike the layout
		/// properties, the setter passes the bool itself rather than text.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}
		
		/// <summary>
		/// The setter stores the enum value directly, not its text. The key is registered with a
		/// null default and carries GridActionsVisibilityResolver, so the getter converts whatever
		/// the framework yields for that definition.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Registered as a bool defaulting to false, with a null category path; this getter and
		/// setter use the same literal key.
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
				Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Goes through the shared definition from LanviRa.Utils, not a literal key, so a rename
		/// there carries over here.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// As with DefaultUXConfiguration, the cast requires the shared object to be a
				// Property of bool, and the value read or written always belongs to the current
				// model's Instance.
				return ((Property<bool>)LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance).GetValue(Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				((Property<bool>)LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance).SetValue(Instance, value);
			}
		}

		/// <summary>
		/// Reference to an image object. With no value set, the default comes from ImageResolver
		/// for "LanviRaComponentOpen".
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The reference is typed by the generic GetPropertyValue call.
				// CollapsibleOpenImageName dereferences what this returns, so a cleared reference
				// also affects that property.
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The reference is stored as given; ImageRestriction on its definition limits it
				// to image objects.
				Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}
		
		public static string CollapsibleOpenImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Resolves the stored reference in the current model and returns that object's
				// Name. Neither CollapsibleOpenImage nor the loaded object is checked, so a null
				// reference, or a null result from KBObject.Get, throws NullReferenceException
				// instead of yielding an empty name.
				return KBObject.Get(Instance.Model,CollapsibleOpenImage.EntityKey).Name;
			}
		}
		/// <summary>
		/// CSS-style class name stored as plain text. The default is
		/// "LanviRaTable_CollapsedComponentContainer".
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Read as a plain string with no conversion, trimming or checks here, so a value
				// holding several space-separated class names passes through unchanged.
				return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}
		/// <summary>
		/// The default is "LanviRaTable_ComponentContainer".
		/// </summary>
		public static string ComponentContainerClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Same plain-string read as the collapsed class, under the ComponentContainerClass
				// key.
				return Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}
		/// <summary>
		/// The default is "LanviRaImage_ComponentIcon".
		/// </summary>
		public static string ComponentIconClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Same plain-string read, under the ComponentIconClass key; the setter stores any
				// text, including an empty one.
				return Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}

		/// <summary>
		/// Reference to an image object. With no value set, the default comes from ImageResolver
		/// for "LanviRaComponentCollapse".
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		public static string CollapsibleCollapseImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Same unchecked dereference as CollapsibleOpenImageName: a null collapse-image
				// reference throws instead of returning a name.
				return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			// Reads the first informational-version attribute of this assembly and parses its text
			// with the Version constructor. Indexing [0] throws when the assembly carries no such
			// attribute. The constructor throws on text that is not two to four dot-separated
			// numbers: for example, 2.5.1 parses to a Version with major 2, minor 5 and build 1,
			// while 2.5.1-beta fails.
			return new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}
		/// <summary>
		/// Registers this object type's properties. Most blocks build one PropDefinition from a
		/// key, a value type, a category path, a description and a default. Some then set a display
		/// name, a converter, resolvers or reference attributes before calling Add. The literal
		/// keys here are the ones the static accessors and GetSmoothUXValue read, so renaming a key
		/// in only one place puts the two out of step.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
		{
			// A single local is reused for every definition. Reassigning it after an Add does not
			// change the object that was already added.
			PropDefinition propDefinitionProperty;
			KBObjectReferenceSettingsAttribute summaryGeneratorAttribute;
			KBObjectReference themeReference;
			KBObjectReferenceSettingsAttribute kbobjrefsetAtt_Theme;
			KBObjectReferenceSettingsAttribute imageAttribute;
			KBObjectReferenceSettingsAttribute dataSelectorAttribute;
			string propertySubcategory;

			// The base definitions are registered first. The Name and Description definitions
			// looked up at the end of this method are never added here, so they must already exist
			// when those lookups run.
			base.ExtendObjectPropertyDefinition(propDefinition);

			propDefinitionProperty = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
			// Description is set on the object that the shared PropertyDefinition returns, not on
			// a copy made here, before it is registered.
			propDefinitionProperty.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add( propDefinitionProperty);

			// A null category path and a default of false; the GenerateRecordCountTextblock
			// accessor reads this key.
			propDefinitionProperty = new PropDefinition("GenerateRecordCountTextblock", typeof(Boolean), (string)null, "GenerateRecordCountTextblock", false);
			propDefinitionProperty.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(propDefinitionProperty);

			// The default is null, and GridActionsVisibilityResolver is attached before the
			// definition is added.
			propDefinitionProperty = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), (string)null, "GridActionsVisibility", null); 
			propDefinitionProperty.Resolvers.Add(new GridActionsVisibilityResolver());
			propDefinitionProperty.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add( propDefinitionProperty);

			// The two transaction flags both default to true; only the autolinks flag is given a
			// display name that differs from its key.
			propDefinitionProperty = new PropDefinition ("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true); 
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ( "GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			propDefinitionProperty.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add( propDefinitionProperty);

			// No default argument is passed here. StandardValuesConverter together with
			// BasicValuesResolver offers only Left and Top. UXConfigurationDefaultResolver
			// receives Top, Left and Left, the same arguments the filters' layout gets below, so
			// both layouts resolve their defaults the same way.
			propDefinitionProperty = new PropDefinition("TransactionDescriptionsLayout", typeof(String), @"General\Transaction", "Descriptions Layout"); 
			propDefinitionProperty.DisplayName = "Descriptions Layout";
			propDefinitionProperty.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			propDefinitionProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add( propDefinitionProperty);

			// The default is null. ImageRestriction limits the reference to image objects, and
			// ImageResolver is given LanviRaComponentOpen. ImageRestriction replaces the whole
			// Attributes array, so no other attribute is set on this definition.
			propDefinitionProperty = new PropDefinition ("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null); 
			propDefinitionProperty.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(propDefinitionProperty);
			propDefinitionProperty.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add( propDefinitionProperty);

			// Same setup as the open image: a null default, ImageRestriction, and an ImageResolver
			// given LanviRaComponentCollapse.
			propDefinitionProperty = new PropDefinition ("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null); 
			propDefinitionProperty.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDefinitionProperty);
			propDefinitionProperty.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(propDefinitionProperty);

			// These three class keys are the ones read by ComponentIconClass,
			// ComponentContainerClass and ComponentContainerCollapsedClass; each default is a
			// literal class name.
			propDefinitionProperty = new PropDefinition("ComponentIconClass", typeof(String), @"General\Appearance", "", "LanviRaImage_ComponentIcon"); 
			propDefinitionProperty.DisplayName = "Component Icon Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("ComponentContainerClass", typeof(String), @"General\Appearance", "", "LanviRaTable_ComponentContainer"); 
			propDefinitionProperty.DisplayName = "Component Container Class";
			propDefinition.Add( propDefinitionProperty);
			
			propDefinitionProperty = new PropDefinition ("ComponentContainerCollapsedClass", typeof(String), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer"); 
			propDefinitionProperty.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add( propDefinitionProperty);

			// Both date filter flags default to true and each has a display name.
			propDefinitionProperty = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true); 
			propDefinitionProperty.DisplayName = "Generate Date Filters";
			propDefinition.Add(propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true); 
			propDefinitionProperty.DisplayName = "Generate DateTime Filters";
			propDefinition.Add( propDefinitionProperty);

			// The date labels pass no default. Their LanguageStringResolver takes three texts, in
			// the same argument order in which the DefaultSemanticDateRanges definition passes its
			// Spanish, English and Portuguese resources.
			propDefinitionProperty = new PropDefinition ("LabelDateFrom", typeof(String), @"\General\Filters", ""); 
			propDefinitionProperty.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			propDefinitionProperty.DisplayName = "Label Date From";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("LabelDateTo", typeof(String), @"\General\Filters", "Label Date To"); 
			propDefinitionProperty.DisplayName = "Label Date To";
			propDefinitionProperty.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até")); 
			propDefinition.Add( propDefinitionProperty);

			// These defaults are expression text, not dates: DefaultDateFrom holds the literal
			// string ServerDate() - 30, and nothing in this class evaluates it.
			propDefinitionProperty = new PropDefinition ("DefaultDateFrom", typeof(String), @"\General\Filters", "", "ServerDate() - 30"); 
			propDefinitionProperty.DisplayName = "Default Date From";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("DefaultDateTo", typeof(String), @"\General\Filters", "", "ServerDate()"); 
			propDefinitionProperty.DisplayName = "Default Date To";
			propDefinition.Add( propDefinitionProperty);

			// The converter and BasicValuesResolver limit the choice to Right or Bottom, and Right
			// is the registered default.
			propDefinitionProperty = new PropDefinition("SearchButtonLayout", typeof(String), @"\General\Filters", "Specifies search button layout", "Right"); 
			propDefinitionProperty.DisplayName = "Search Button Layout";
			propDefinitionProperty.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			propDefinitionProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add( propDefinitionProperty);

			// The default is a filter condition template kept as text, with its angle-bracket
			// tokens left literal in the stored value. GenericFilterStringSearchTemplate, near the
			// end of this method, holds a second template that wraps the variable in percent
			// signs.
			propDefinitionProperty = new PropDefinition("StringSearch", typeof(String), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>"); 
			propDefinitionProperty.DisplayName = "String Search";
			propDefinition.Add( propDefinitionProperty);

			// The key FiltersDescriptionsLayout is the one read by the FilterDescriptionLayout
			// accessor; the list and resolver arguments repeat those of the transaction layout.
			propDefinitionProperty = new PropDefinition("FiltersDescriptionsLayout", typeof(String), @"\General\Filters", "Filters description layout");
			propDefinitionProperty.DisplayName = "Descriptions Layout";
			propDefinitionProperty.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			propDefinitionProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add( propDefinitionProperty);

			// A procedure reference with Hard declared references. AllowNone is true, so the
			// reference may be left empty, and AllowMissingObject is false. The default is null,
			// with DefaultSummaryGeneratorResolver attached.
			propDefinitionProperty = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
			propDefinitionProperty.DisplayName = "Default Summary Generator";
			propDefinitionProperty.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			summaryGeneratorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			summaryGeneratorAttribute.DeclareReferences = ReferenceType.Hard;
			summaryGeneratorAttribute.AllowNone = true;
			summaryGeneratorAttribute.AllowMissingObject = false;
			propDefinitionProperty.Attributes = new Attribute[] { summaryGeneratorAttribute };
			propDefinition.Add( propDefinitionProperty);

			// An enum property defaulting to FilterSummaryRender_Enum.Tags, registered without a
			// display name.
			propDefinitionProperty = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add( propDefinitionProperty);

			// The message defaults in this group are identifier texts stored as plain strings;
			// this class does not look them up.
			propDefinitionProperty = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(String), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			propDefinitionProperty.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add( propDefinitionProperty);

			// IncludeGenericFilter defaults to true; the static accessor of the same name reads it
			// with Property<bool>.ConvertTo.
			propDefinitionProperty = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			propDefinitionProperty.DisplayName = "Include Generic Filter";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage"); 
			propDefinitionProperty.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("GenericFilterReportLabel", typeof(String), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel" ); 
			propDefinitionProperty.DisplayName = "Generic Filter Report Label";
			propDefinition.Add( propDefinitionProperty);

			// The default is an empty KBObjectReference created here rather than null, paired with
			// DefaultThemeResolver. The attribute restricts the reference to theme objects with
			// Hard references. Unlike the summary generator, AllowNone is false here. The display
			// name WebTheme differs from the key Theme.
			themeReference = new KBObjectReference();
			propDefinitionProperty = new PropDefinition ("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", themeReference); 
			propDefinitionProperty.Resolvers.Add(new DefaultThemeResolver());
			propDefinitionProperty.DisplayName = "WebTheme";
			kbobjrefsetAtt_Theme = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			kbobjrefsetAtt_Theme.DeclareReferences = ReferenceType.Hard;
			kbobjrefsetAtt_Theme.AllowNone = false;
			kbobjrefsetAtt_Theme.AllowMissingObject = false;
			propDefinitionProperty.Attributes = new Attribute[] { kbobjrefsetAtt_Theme };
			propDefinition.Add( propDefinitionProperty);

			// Shared definition registered as-is, with the same key and default as in
			// LanviRa.Utils.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

			// SetObjectTheme defaults to true and sits in the same Theme category as the two theme
			// references.
			propDefinitionProperty = new PropDefinition ("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
			propDefinitionProperty.DisplayName = "Set Object Theme";
			propDefinition.Add( propDefinitionProperty);

			// This is the shared UX configuration definition that the DefaultUXConfiguration
			// accessor reads through; it is added without changes.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

			// No default argument; DefaultWebUserExperienceResolver is attached instead.
			// GetSmoothUXValue reads this key and compares it with the Smooth member.
			propDefinitionProperty = new PropDefinition("WebUserExperience", typeof( WebUserExperience_Enum ), @"\General\UX", ""); 
			propDefinitionProperty.DisplayName = "Web User Experience";
			propDefinitionProperty.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add( propDefinitionProperty);

			// Defaults to true and carries InvisibleResolver, the same resolver that is attached
			// to Name and Description at the end of this method.
			propDefinitionProperty = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			propDefinitionProperty.Resolvers.Add(new InvisibleResolver());
			propDefinitionProperty.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add( propDefinitionProperty);

			// OrderedBy is given a display name identical to its key and an identifier text as its
			// default.
			propDefinitionProperty = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
			propDefinitionProperty.DisplayName = "OrderedBy";
			propDefinition.Add( propDefinitionProperty);

			// Both level-header tooltips have a null default and share the same three language
			// texts.
			propDefinitionProperty = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			propDefinitionProperty.DisplayName = "GridLevelHeaderTitle";
			propDefinitionProperty.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			propDefinitionProperty.DisplayName = "FreeStyleLevelHeaderTitle";
			propDefinitionProperty.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add( propDefinitionProperty);

			// The image reference rules are set inline with the same values ImageRestriction uses:
			// image objects only, WeakExternal references, SelfExclude, AllowNone false and
			// AllowMissingObject false. DefaultSelectActionInComboImageResolver is added after the
			// Attributes array is set.
			propDefinitionProperty = new PropDefinition ("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions"); 
			propDefinitionProperty.DisplayName = "SelectActionInComboImage";
			imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = ReferenceType.WeakExternal;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			propDefinitionProperty.Attributes = new Attribute[] { imageAttribute };
			propDefinitionProperty.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add( propDefinitionProperty);

			// The combo selector tooltip defaults to an identifier text and is filed under the
			// Actions tooltip subcategory.
			propDefinitionProperty = new PropDefinition ("SelectActionInComboTooltip", typeof(String), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip"); 
			propDefinitionProperty.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add( propDefinitionProperty);

			// The registered default is false. UXConfigurationDefaultResolver is given false,
			// false and true, so only its third argument differs from that registered default.
			propDefinitionProperty = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			propDefinitionProperty.DisplayName = "Add Start/End Captions In Combo Actions";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add( propDefinitionProperty);

			// Limited to OnlyVisibleRows or AllSelectedRows through the converter and
			// BasicValuesResolver, with AllSelectedRows as the default.
			propDefinitionProperty = new PropDefinition ("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows"); 
			propDefinitionProperty.DisplayName = "RowSelectionScope";
			propDefinitionProperty.ConverterTypeName = typeof(Jalnora.Common.Properties.StandardValuesConverter).AssemblyQualifiedName;
			propDefinitionProperty.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(propDefinitionProperty);

			// Both row-selection error messages default to identifier texts and take display names
			// equal to their keys.
			propDefinitionProperty = new PropDefinition ("ErrorMoreThanOneRowSelected", typeof(String), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError"); 
			propDefinitionProperty.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("ErrorNoneRowsSelected", typeof(String), @"\General\Actions", "", "K2BT_NoRowsSelectedError"); 
			propDefinitionProperty.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add( propDefinitionProperty);

			// DefaultActionRefreshInGridValue defaults to true.
			propDefinitionProperty = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true); 
			propDefinitionProperty.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add( propDefinitionProperty);

			// This default includes the double quotes inside the stored text, so the value begins
			// and ends with a quote character. ConfirmOK and ConfirmCancel below store their texts
			// without quotes.
			propDefinitionProperty = new PropDefinition ("ConfirmMessage", typeof(String), @"\General\Actions", "", "\"K2BT_AreYouSure\""); 
			propDefinitionProperty.DisplayName = "ConfirmMessage";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("ConfirmOK", typeof(String), @"\General\Actions", "", "K2BT_ConfirmOk"); 
			propDefinitionProperty.DisplayName = "ConfirmOK";
			propDefinition.Add( propDefinitionProperty);

			// Both confirm class properties pass a null default and get their values from
			// UXConfigurationDefaultResolver's three class names. ConfirmOKClass repeats
			// LanviRaButton_MainAction_Confirm in the first two positions, and ConfirmCancelClass
			// uses three different names.
			propDefinitionProperty = new PropDefinition ("ConfirmOKClass", typeof(String), @"\General\Actions", "", null); 
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			propDefinitionProperty.DisplayName = "ConfirmOKClass";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("ConfirmCancel", typeof(String), @"\General\Actions", "", "K2BT_ConfirmCancel"); 
			propDefinitionProperty.DisplayName = "ConfirmCancel";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("ConfirmCancelClass", typeof(String), @"\General\Actions", "", null); 
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			propDefinitionProperty.DisplayName = "ConfirmCancelClass";
			propDefinition.Add( propDefinitionProperty);

			// Pop-up defaults: autoresize is true, and height and width are the int values 430 and
			// 650. Only height and width get display names.
			propDefinitionProperty = new PropDefinition("PopUpAutoresize", typeof(bool),  @"\General\Actions", "", true); 
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("PopUpHeight", typeof(int),  @"\General\Actions", "", 430); 
			propDefinitionProperty.DisplayName = "PopUpHeight";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("PopUpWidth", typeof(int),  @"\General\Actions", "", 650); 
			propDefinitionProperty.DisplayName = "PopUpWidth";
			propDefinition.Add( propDefinitionProperty);

			// HideSearchButton and ExecuteComboActionOnClick both get
			// UXConfigurationDefaultResolver with true, true and false; their registered defaults
			// are false and true respectively.
			propDefinitionProperty = new PropDefinition("HideSearchButton", typeof(bool),  @"\General\Actions", "Hide Search Button", false);
			propDefinitionProperty.DisplayName = "Hide Search Button";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("ExecuteComboActionOnClick", typeof(bool),  @"\General\Actions", "Execute Combo Action On Click", true); 
			propDefinitionProperty.DisplayName = "Execute Combo Action On Click";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add( propDefinitionProperty);

			// ImageActionColumnWidth is an int defaulting to 20.
			propDefinitionProperty = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20 ); 
			propDefinitionProperty.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add( propDefinitionProperty);

			// The report fonts use the generic monospace family, and this Font constructor sizes
			// them in points: 26 bold for titles and 20 bold for the not-authorized text. The
			// filter, column and row fonts are 8, bold for filter descriptions and columns and
			// regular for filter and row fields. FontEditor and FontConverter are passed so the
			// value is edited and converted as a Font.
			propDefinitionProperty = new PropDefinition ("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", new System.Drawing.Font( System.Drawing.FontFamily.GenericMonospace, 26 , FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter)); 
			propDefinitionProperty.DisplayName = "Title Font";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font", new System.Drawing.Font( System.Drawing.FontFamily.GenericMonospace, 20, FontStyle.Bold ), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter)); 
			propDefinitionProperty.DisplayName = "NotAuthorized Font";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font( System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold ), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter)); 
			propDefinitionProperty.DisplayName = "Filter Desc Font";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font", new System.Drawing.Font( System.Drawing.FontFamily.GenericMonospace, 8 ), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter)); 
			propDefinitionProperty.DisplayName = "Filter Field Font";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font", new System.Drawing.Font( System.Drawing.FontFamily.GenericMonospace, 8 , FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter)); 
			propDefinitionProperty.DisplayName = "Columns Font";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font", new System.Drawing.Font( System.Drawing.FontFamily.GenericMonospace, 8 ), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter)); 
			propDefinitionProperty.DisplayName = "Row Field Font";
			propDefinition.Add( propDefinitionProperty);

			// The not-authorized report label sits in its own Report\Label subcategory, with an
			// identifier text as its default.
			propDefinitionProperty = new PropDefinition ("NotAuthorizedToViewReport", typeof(String), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport"); 
			propDefinitionProperty.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add( propDefinitionProperty);

			// SpaceBetweenColumns is an int defaulting to 8.
			propDefinitionProperty = new PropDefinition ("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8 ); 
			propDefinitionProperty.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add( propDefinitionProperty);

			// Both security flags default to true.
			propDefinitionProperty = new PropDefinition ("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true); 
			propDefinitionProperty.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add( propDefinitionProperty);              

			propDefinitionProperty = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			propDefinitionProperty.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(propDefinitionProperty);

			// UseBaseTrn defaults to true; the grid label defaults that follow are identifier
			// texts.
			propDefinitionProperty = new PropDefinition ("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true); 
			propDefinitionProperty.DisplayName = "UseBaseTrn";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound"); 
			propDefinitionProperty.DisplayName = "NoResultsLabel";
			propDefinition.Add( propDefinitionProperty);

			// The description comes from Messages.RecordCountCaptionHelper instead of a literal
			// string.
			propDefinitionProperty = new PropDefinition ("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption"); 
			propDefinitionProperty.DisplayName = "RecordCountCaption";
			propDefinition.Add( propDefinitionProperty);

			// A single comma-separated string naming ten classes; nothing in this class splits it
			// into a list.
			propDefinitionProperty = new PropDefinition("AvailableConditionalClasses", typeof(String), @"\General\Grid", "List of classes that can be used as conditional classes in grids","Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow"); 
			propDefinitionProperty.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add( propDefinitionProperty);

			// Defaults to true, with UXConfigurationDefaultResolver given true, true and false.
			propDefinitionProperty = new PropDefinition ("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true); 
			propDefinitionProperty.DisplayName = "ShowActionsOnlyIfAvailable";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add( propDefinitionProperty);

			// UseGenexusPaging defaults to false and has no resolver.
			propDefinitionProperty = new PropDefinition("UseGenexusPaging", typeof(bool),  @"\General\Grid", "Use GX Paging in grids with automatic refresh", false); 
			propDefinitionProperty.DisplayName = "UseGenexusPaging";
			propDefinition.Add( propDefinitionProperty);

			// A data selector reference with no description or default argument. Its attribute
			// uses the same flags as the image references (WeakExternal, SelfExclude, AllowNone
			// false, AllowMissingObject false) but admits data selector objects.
			propDefinitionProperty = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			propDefinitionProperty.DisplayName = "UniversalDefaultDataSelector";
			dataSelectorAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorAttribute.DeclareReferences = ReferenceType.WeakExternal;
			dataSelectorAttribute.SelfExclude = true;
			dataSelectorAttribute.AllowNone = false;
			dataSelectorAttribute.AllowMissingObject = false;
			propDefinitionProperty.Attributes = new Attribute[] { dataSelectorAttribute };
			propDefinition.Add( propDefinitionProperty);

			// The clean-filters behavior defaults to ResetFilters, and IncludeCleanFiltersAction
			// defaults to false.
			propDefinitionProperty = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			propDefinitionProperty.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add( propDefinitionProperty);
			
			propDefinitionProperty = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			propDefinitionProperty.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add( propDefinitionProperty);

			// Defaults to true, with UXConfigurationDefaultResolver given true, true and false.
			propDefinitionProperty = new PropDefinition ("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true); 
			propDefinitionProperty.DisplayName = "GenerateMessageQueueDisplayCode";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add( propDefinitionProperty);

			// The key is UseNewPagination, but its display name is UsePaginationBar; code that
			// reads it must use the key.
			propDefinitionProperty = new PropDefinition ("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true); 
			propDefinitionProperty.DisplayName = "UsePaginationBar";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add( propDefinitionProperty);

			// Both caption defaults are HTML named entities for double angle quotation marks, kept
			// as entity text; each definition gets PaginationBarVisibleResolver.
			propDefinitionProperty = new PropDefinition ("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;"); 
			propDefinitionProperty.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinitionProperty.DisplayName = "Page Previous Caption";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;"); 
			propDefinitionProperty.DisplayName = "Page Next Caption";
			propDefinitionProperty.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add( propDefinitionProperty);

			// HidePagingBarIfOnePage defaults to true and has no display name.
			propDefinitionProperty = new PropDefinition ("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true); 
			propDefinition.Add( propDefinitionProperty);

			// Grid caption and class defaults here are literal texts, each with a display name.
			propDefinitionProperty = new PropDefinition ("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage"); 
			propDefinitionProperty.DisplayName = "RowsPerPage";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true); 
			propDefinitionProperty.DisplayName = "PersistSelectedRows";
			propDefinition.Add( propDefinitionProperty);

            // The checkbox column, check-all and container class names default to fixed class
            // texts.
            propDefinitionProperty = new PropDefinition("CheckBoxColumnClass", typeof(String), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            propDefinitionProperty.DisplayName = "CheckBox Column Class";
         	propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("GridCheckAllClass", typeof(String), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			propDefinitionProperty.DisplayName = "Check All Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition("CheckAllAndGridContainerClass", typeof(string),  @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer"); 
			propDefinitionProperty.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add( propDefinitionProperty);

			// Defaults to true, with UXConfigurationDefaultResolver given true, true and false.
			propDefinitionProperty = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true); 
			propDefinitionProperty.DisplayName = "GenerateGridSettings";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add( propDefinitionProperty);

			// No default argument; the label comes through GridSettingsLabelresolver.
			propDefinitionProperty = new PropDefinition ("GridSettingsLabel", typeof(String), @"\General\Grid\GridSettings", "Title used in grid settings generation"); 
			propDefinitionProperty.DisplayName = "GridSettingsLabel";
			propDefinitionProperty.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add( propDefinitionProperty);

			// No default argument. The resolver returns an empty text in its first and third
			// positions and a numeric character reference in the second.
			propDefinitionProperty = new PropDefinition ("GridSettingsExpandSymbol", typeof(String), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding"); 
			propDefinitionProperty.DisplayName = "GridSettingsExpandSymbol";
			propDefinitionProperty.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add( propDefinitionProperty);

			// The default, NoSkipResponsiveSizesDefault_Enum.AlignFields, is set through
			// DefaultValue after construction. The category path here has no General prefix.
			propDefinitionProperty = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", ""); 
			propDefinitionProperty.DisplayName = "No Skip Responsive Sizes Default";
			propDefinitionProperty.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add( propDefinitionProperty);

			// The advanced filter group is filed under Grid\Advanced Filters, and the collapsible
			// flag defaults to false.
			propDefinitionProperty = new PropDefinition ("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			propDefinitionProperty.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add( propDefinitionProperty);

			// The start state defaults to OpenIfInUse and carries
			// CollapsibleAdvancedFiltersStartStateVisibleResolver.
			propDefinitionProperty = new PropDefinition ("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDefinitionProperty.DisplayName = "Collapsible Advanced Filters Start State";
			propDefinitionProperty.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add( propDefinitionProperty);

			// The title and empty-state text pass a null description and an identifier default.
			propDefinitionProperty = new PropDefinition ("AdvancedFiltersTitle", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle"); 
			propDefinitionProperty.DisplayName = "Advanced Filters Title";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AdvancedFiltersEmptyStateText", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState"); 
			propDefinitionProperty.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add( propDefinitionProperty);

			// These class defaults are assigned through DefaultValue after construction, with an
			// empty description.
			propDefinitionProperty = new PropDefinition ("AdvancedFilterGroupClass", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AdvancedFiltersEmptyStateClass", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AdvancedFilterRowClass", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AdvancedFilterComboClass", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add( propDefinitionProperty);

			// The combo empty item, the add caption and the add tooltip default to identifier
			// texts; the caption and the tooltip share the same text.
			propDefinitionProperty = new PropDefinition ("AdvancedFilterComboEmptyItemText", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect"); 
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddFilterActionCaption", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd"); 
			propDefinition.Add( propDefinitionProperty);

			// The add and remove filter images repeat ImageRestriction's settings inline. A new
			// attribute object is created for each, so no attribute instance is shared between
			// definitions.
			propDefinitionProperty = new PropDefinition ("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters"); 
			imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = ReferenceType.WeakExternal;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			propDefinitionProperty.Attributes = new Attribute[] { imageAttribute };
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddFilterActionClass", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddFilterActionTooltip", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd"); 
			propDefinition.Add( propDefinitionProperty);

			// The alternate texts have no default and use dedicated resolvers:
			// AddFilterActionAlternateTextResolver here, and
			// RemoveFilterActionAlternateTextResolver for the remove action.
			propDefinitionProperty = new PropDefinition ("AddFilterActionAlternateText", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveFilterActionCaption", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove"); 
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters"); 
			imageAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageAttribute.DeclareReferences = ReferenceType.WeakExternal;
			imageAttribute.SelfExclude = true;
			imageAttribute.AllowNone = false;
			imageAttribute.AllowMissingObject = false;
			propDefinitionProperty.Attributes = new Attribute[] { imageAttribute };
			// RemoveFilterActionImageDefaultResolver is added after the attributes;
			// AddFilterActionImage has no such resolver.
			propDefinitionProperty.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveFilterActionClass", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.DefaultValue = "Image_Action";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveFilterActionTooltip", typeof(String), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove"); 
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveFilterActionAlternateText", typeof(String), @"Grid\Advanced Filters", ""); 
			propDefinitionProperty.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add( propDefinitionProperty);

			//Grid\Filters\MultipleFilters
			propertySubcategory = @"Grid\Filters\MultipleFilters\MultipleCombo";

			// The summary shows at most 3 items by default, and searching in the list is allowed
			// by default.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), propertySubcategory, "", 3); 
			propDefinitionProperty.DisplayName = "Summary Max Visible Items";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboAllowSearchInList", typeof(bool), propertySubcategory, "", true); 
			propDefinitionProperty.DisplayName = "Allow Search In List";
			propDefinition.Add( propDefinitionProperty);

			// The invite message has no default argument and uses LanguageStringResolver with
			// three empty texts.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboSearchInListInviteMessage", typeof(String), propertySubcategory, ""); 
			propDefinitionProperty.DisplayName = "Search In List Invite Message";
			propDefinitionProperty.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add( propDefinitionProperty);

			// Clear selection action generation defaults to true; its caption defaults to an
			// identifier text.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), propertySubcategory, "", true); 
			propDefinitionProperty.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(String), propertySubcategory, null, "K2BT_ClearMultipleFilterSelection"); 
			propDefinitionProperty.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add( propDefinitionProperty);

			// The clear selection image has a null default and ImageRestriction, but no default
			// resolver. The alternate text below names this key in
			// ObjectReferenceNotNullVisibleResolver, so a rename here must also change that
			// string.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), propertySubcategory, "", null); 
			propDefinitionProperty.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDefinitionProperty);
			propDefinition.Add( propDefinitionProperty);

			// The clear selection class, tooltip and alternate text default to literal texts; the
			// tooltip and alternate text share the same identifier.
			propDefinitionProperty = new PropDefinition ("MultipleFilterGenerateClearSelectionActionClass", typeof(String), propertySubcategory, "", "LanviRaButton_FlatAction"); 
			propDefinitionProperty.DisplayName = "Clear Selection Action Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFilterGenerateClearSelectionActionTooltip", typeof(String), propertySubcategory, null, "K2BT_ClearMultipleFilterSelection"); 
			propDefinitionProperty.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(String), propertySubcategory, null, "K2BT_ClearMultipleFilterSelection"); 
			propDefinitionProperty.DisplayName = "Clear Selection Action Alternate Text";
			propDefinitionProperty.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboExpandLabelCaption", typeof(String), propertySubcategory, "", "&#x25BC"); 
			propDefinitionProperty.DisplayName = "Expand Label Caption";
			propDefinition.Add( propDefinitionProperty);

			// The combo class defaults are literal class names; the items-to-select container
			// passes null instead.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboMainTableClass", typeof(String), propertySubcategory, "", "LanviRaTable_MultipleComboMainTable"); 
			propDefinitionProperty.DisplayName = "Main Table Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboTableContainerClass", typeof(String), propertySubcategory, "", "LanviRaTable_MultipleComboContainer"); 
			propDefinitionProperty.DisplayName = "Table Container Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboTableFilterTitleClass", typeof(String), propertySubcategory, "", "K2BT_MultipleComboFilterContainer"); 
			propDefinitionProperty.DisplayName = "Table Filter Title Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboTitleClass", typeof(String), propertySubcategory, "", "LanviRaTextBlock_MultipleComboTitle"); 
			propDefinitionProperty.DisplayName = "Combo Title Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboListContainerClass", typeof(String), propertySubcategory, "", "LanviRaMultipleFilterListContainer"); 
			propDefinitionProperty.DisplayName = "List Container Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboListFilterVariableClass", typeof(String), propertySubcategory, "", "LanviRa_FilterAttributeInCombo"); 
			propDefinitionProperty.DisplayName = "List Filter Variable Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboGridClass", typeof(String), propertySubcategory, "", "FreeStyleGrid_WPB"); 
			propDefinitionProperty.DisplayName = "Grid Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(String), propertySubcategory, "", null); 
			propDefinitionProperty.DisplayName = "Table Items To Select Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersComboLabelItemToSelectClass", typeof(String), propertySubcategory, "", "AttributeInMultipleCombo_Filter"); 
			propDefinitionProperty.DisplayName = "Label Item To Select Class";
			propDefinition.Add( propDefinitionProperty);

			// The second group reuses propertySubcategory for the tags collection path.
			propertySubcategory = @"Grid\Filters\MultipleFilters\TagsCollection";

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsInviteMessage", typeof(String), propertySubcategory, null, "K2BT_MultipleFilterSelect"); 
			propDefinitionProperty.DisplayName = "Filter Invite Message";
			propDefinition.Add( propDefinitionProperty);

			// Tags are laid out in 2 columns by default.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsColumns", typeof(int), propertySubcategory, "", 2); 
			propDefinitionProperty.DisplayName = "Tags Columns";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddMultipleFilterTagsActionCaption", typeof(String), propertySubcategory, null, "K2BT_MultipleFilterAdd"); 
			propDefinitionProperty.DisplayName = "Add Tag Action Caption";
			propDefinition.Add( propDefinitionProperty);

			// The add-tag image has a null default and ImageRestriction but no resolver; its
			// alternate text's ObjectReferenceNotNullVisibleResolver names this key.
			propDefinitionProperty = new PropDefinition ("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), propertySubcategory, "", null); 
			propDefinitionProperty.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDefinitionProperty);
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddMultipleFilterTagsActionClass", typeof(String), propertySubcategory, "", "LanviRaButton_FlatAction"); 
			propDefinitionProperty.DisplayName = "Add Tag Action Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddMultipleFilterTagsActionTooltip", typeof(String), propertySubcategory, "K2BT_MultipleFilterAdd"); 
			propDefinitionProperty.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("AddMultipleFilterTagsActionAlternateText", typeof(String), propertySubcategory, ""); 
			propDefinitionProperty.DisplayName = "Add Tag Action AlternateText";
			propDefinitionProperty.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add( propDefinitionProperty);

			// The remove-tag caption defaults to an empty string rather than null.
			propDefinitionProperty = new PropDefinition ("RemoveMultipleFilterTagsActionCaption", typeof(String), propertySubcategory, "", ""); 
			propDefinitionProperty.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add( propDefinitionProperty);

			// With no image set, DefaultImageResolver supplies the "SELDAZOActionTagRemove"
			// image.
			propDefinitionProperty = new PropDefinition ("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), propertySubcategory, "", ""); 
			propDefinitionProperty.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDefinitionProperty);
			propDefinitionProperty.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add( propDefinitionProperty);

			// The remove-tag class defaults to LanviRaTagAction_Remove, and the tooltip and
			// alternate text share an identifier default.
			propDefinitionProperty = new PropDefinition ("RemoveMultipleFilterTagsActionClass", typeof(String), propertySubcategory, "", "LanviRaTagAction_Remove"); 
			propDefinitionProperty.DisplayName = "Remove Tag Action Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveMultipleFilterTagsActionTooltip", typeof(String), propertySubcategory, null, "K2BT_MultipleFilterRemove"); 
			propDefinitionProperty.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("RemoveMultipleFilterTagsActionAlternateText", typeof(String), propertySubcategory, null, "K2BT_MultipleFilterRemove"); 
			propDefinitionProperty.DisplayName = "Remove Tag Action AlternateText";
			// The resolver names RemoveMultipleFilterTagsActionImage, so this text is tied to that
			// image key's spelling.
			propDefinitionProperty.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add( propDefinitionProperty);

			// The default holds two class names separated by a space, stored as one string.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsTableContainerClass", typeof(String), propertySubcategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder"); 
			propDefinitionProperty.DisplayName = "Table Container Class";
			propDefinition.Add( propDefinitionProperty);

			// The grid container and all-items classes pass null; the other tag classes default to
			// literal names.
			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsGridContainerClass", typeof(String), propertySubcategory, "", null); 
			propDefinitionProperty.DisplayName = "Table Grid Container Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsGridClass", typeof(String), propertySubcategory, "", "FreeStyleGrid"); 
			propDefinitionProperty.DisplayName = "Grid Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(String), propertySubcategory, "", "LanviRaTagsCollectionContainer"); 
			propDefinitionProperty.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsTableAllItemsClass", typeof(String), propertySubcategory, "", null); 
			propDefinitionProperty.DisplayName = "Table All Items Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(String), propertySubcategory, "", "LanviRaTable_FilterTag"); 
			propDefinitionProperty.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(String), propertySubcategory, "", "LanviRaAttribute_TagDescription"); 
			propDefinitionProperty.DisplayName = "Selected Description Variable Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(String), propertySubcategory, "", "LanviRaAttribute_Invisible"); 
			propDefinitionProperty.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsItemsToSelectClass", typeof(String), propertySubcategory, "", "K2BT_TagsCollectionFilter_SelectContainer"); 
			propDefinitionProperty.DisplayName = "Items To Select Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("MultipleFiltersTagsVariableClass", typeof(String), propertySubcategory, "", "LanviRaAttribute_BorderlessFilter"); 
			propDefinitionProperty.DisplayName = "Tags Variable Class";
			propDefinition.Add( propDefinitionProperty);

			//Grid\Filters\DateRangeFilters
			propDefinitionProperty = new PropDefinition ("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true); 
			propDefinitionProperty.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add( propDefinitionProperty);

			// A collection-typed property whose editor is named by a type string. That editor type
			// is only found from the name at run time, so the compiler does not check a rename.
			// Its defaults come from three language resources through LanguageStringResolver.
			propDefinitionProperty = new PropDefinition ("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", ""); 
			propDefinitionProperty.DisplayName = "Default Semantic Date Ranges";
			propDefinitionProperty.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			propDefinitionProperty.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add( propDefinitionProperty);

			// The main table class defaults to a class name, and the manual definition table class
			// defaults to an empty string.
			propDefinitionProperty = new PropDefinition ("DateRangeFilterMainTableClass", typeof(String), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer"); 
			propDefinitionProperty.DisplayName = "Main Table Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("DateRangeFilterManualDefinitionTableClass", typeof(String), @"Grid\Filters\DateRangeFilters", "", ""); 
			propDefinitionProperty.DisplayName = "Manual Definition Table Class";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("DateRangeSeparatorClass", typeof(String), @"Grid\Filters\DateRangeFilters", "", "SideLabel"); 
			propDefinitionProperty.DisplayName = "Separator Class";
			propDefinition.Add( propDefinitionProperty);

			// The separator text defaults to a single hyphen, and the manual option text to an
			// identifier.
			propDefinitionProperty = new PropDefinition ("DateRangeSeparatorText", typeof(String), @"Grid\Filters\DateRangeFilters", "", "-"); 
			propDefinitionProperty.DisplayName = "Separator Text";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("DateRangeManualDefinitionOptionText", typeof(String), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther"); 
			propDefinitionProperty.DisplayName = "Manual Definition Option Text";
			propDefinition.Add( propDefinitionProperty);

			// The manual definition defaults are expression texts, serverdate() - 30 and
			// servernow(), kept as plain strings like DefaultDateFrom and DefaultDateTo.
			propDefinitionProperty = new PropDefinition ("DateRangeManualDefinitionDefaultDateFrom", typeof(String), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30"); 
			propDefinitionProperty.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("DateRangeManualDefinitionDefaultDateTo", typeof(String), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()"); 
			propDefinitionProperty.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add( propDefinitionProperty);

			// An enum default of OneField; the Description set here spells out where the value is
			// not applied.
			propDefinitionProperty = new PropDefinition ("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField); 
			propDefinitionProperty.DisplayName = "Manual Input Type";
			propDefinitionProperty.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add( propDefinitionProperty);            

			// Server-side column header sorting defaults to true.
			propDefinitionProperty = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			propDefinitionProperty.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add( propDefinitionProperty);
            
			// Showing the order combo for simple orders and sortable client grids both default to
			// false; only the latter carries ActivateSortablePropertyVisibleResolver.
			propDefinitionProperty = new PropDefinition ("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false); 
			propDefinitionProperty.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false); 
			propDefinitionProperty.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDefinitionProperty.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add( propDefinitionProperty);

			// The checkbox descriptions sit in the Labels category with the defaults GXM_Yes and
			// GXM_No.
			propDefinitionProperty = new PropDefinition ("CheckBoxCheckedDescription", typeof(String), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add( propDefinitionProperty);

			propDefinitionProperty = new PropDefinition ("CheckBoxUnchedkedDescription", typeof(String), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add( propDefinitionProperty);

			// The eight caption definitions are built inside Add with no display name, and each
			// default is an identifier text. The OtherType captions reuse the numeric ascending
			// and character descending texts.
			propDefinition.Add( new PropDefinition ("NumericAscendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc" )); 
			
			propDefinition.Add( new PropDefinition ("NumericDescendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc" )); 

			propDefinition.Add( new PropDefinition ("CharacterAscendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc" )); 
			
			propDefinition.Add( new PropDefinition ("CharacterDescendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc" )); 
			
			propDefinition.Add( new PropDefinition ("DateAscendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc" )); 
			
			propDefinition.Add( new PropDefinition ("DateDescendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc" )); 

			propDefinition.Add( new PropDefinition ( "OtherTypeAscendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc" )); 

			propDefinition.Add( new PropDefinition ( "OtherTypeDescendingOrderCaption", typeof(String), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc" )); 

			// Empty category and description with no default; GenerateListProgramsResolver is
			// attached.
			propDefinitionProperty = new PropDefinition ("GenerateListPrograms", typeof(bool), "", "");
			propDefinitionProperty.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add( propDefinitionProperty);

			// A second string-search template, filed under Filters with no display name.
			propDefinitionProperty = new PropDefinition ("GenericFilterStringSearchTemplate", typeof(String), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"" ); 
			propDefinition.Add( propDefinitionProperty);

			// Attaches InvisibleResolver to the Name and Description definitions, which are not
			// added in this method. These two lines must run after
			// base.ExtendObjectPropertyDefinition, or the lookups would look for definitions that
			// are not yet registered.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}
		/// <summary>
		/// Reads the WebUserExperience key of this object, not of Instance, and maps it to text:
		/// SMOOTH when the value equals the Smooth member, COMPATIBLE for every other value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// The comparison uses the Smooth member of the WBP enum type named here.
			return (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>(("WebUserExperience")) == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth) ? "SMOOTH" : "COMPATIBLE";
		}

		/// <summary>
		/// Returns true exactly when GetSmoothUXValue returns SMOOTH. The test compares text, so
		/// both methods must keep the same spelling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX() { return GetSmoothUXValue() == "SMOOTH"; }
		/// <summary>
		/// Restricts a reference definition to image objects with WeakExternal references,
		/// SelfExclude, AllowNone false and AllowMissingObject false. It assigns a new one-element
		/// Attributes array, replacing any attributes the definition already had. Resolvers are not
		/// touched, so they can be added before or after this call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
        {
			KBObjectReferenceSettingsAttribute att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			att.DeclareReferences = ReferenceType.WeakExternal;
			att.SelfExclude = true;
			att.AllowNone = false;
			att.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { att };
        }
	}
}
