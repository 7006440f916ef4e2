/*
 * Keeps one stored settings object per model, found through a fixed GUID, and declares every
 * property that object exposes. The nested settings class looks the object up by that GUID's key.
 * If nothing is found, it builds a new instance from the model. If the object is found, its Guid
 * is realigned and saved when the model's version is not frozen. Static accessors read and write
 * single values on Instance, either through typed property helpers or through string keys that
 * must match the names registered in ExtendObjectPropertyDefinition. That override builds each
 * definition with a type, a category path, a description, a default and resolvers, and it hides
 * the inherited Name and Description.
 */
namespace Jalnora.SELDAZO.Common.Entities
{
	// ReSharper disable RedundantNameQualifier
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using Artech.Architecture.Common;
	using Artech.Architecture.Common.Attachments;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Events;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Objects.Attributes;
	using Artech.Architecture.Common.Objects.Tagging;
	using Artech.Architecture.Common.Properties;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Versioning;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Udm.Framework;
	using Artech.Udm.Framework.Common;
	using Artech.Udm.Framework.Common.Collections;
	using Artech.Udm.Framework.References;
	using LanviRa.Utils;
	using LanviRa.Utils.PropertiesDefinition;
	using Jalnora.SELDAZO.Common.Resolvers;
	using Jalnora.SELDAZO.Common.Types;
	using Resources = LanviRa.Resources.Resources;
	using Messages = LanviRa.Resources.Messages;
    // ReSharper restore RedundantNameQualifier

	// ReSharper disable PartialTypeWithSinglePart
	[System.Runtime.InteropServices.GuidAttribute("75a2b955-749a-3f29-99e0-aec666f802a2")]
	// ReSharper restore PartialTypeWithSinglePart
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.SingleClick | ObjectTypeFlags.SearchDisplayable | ObjectTypeFlags.Incomplete)]
	public partial class K2BGeneralSettings : KBObject
	{
        /// <summary>
        /// Lookup strategy behind the single-instance cache. It turns a model into its settings
        /// object, using the fixed GUID as the only search key.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Resolves the settings object for the given model. No object under the GUID, or an
            /// object of another type, gives a new instance built from the model. A found object
            /// whose Guid differs is realigned and may be saved. No caching happens inside this
            /// method, so each direct call repeats the lookup.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
	            // Starts as null so that a missing key and a failed cast both fall through to the
	            // creation branch below.
	            K2BGeneralSettings instance = null;
	            // A null key means the model holds no entity under the fixed GUID, and the object
	            // fetch is skipped.
	            EntityKey key = KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID);
	            if (key != null)
	            {
		            // The as-cast turns an entity of any other class into null, which is then
		            // handled like a missing object.
		            instance = KBObject.Get(model, key) as K2BGeneralSettings;
	            }

	            // The null check on KBVersion treats a model without version information as not
	            // frozen, so saving stays allowed there.
	            bool versionFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

	            if (instance == null)
                {
                    // A brand-new instance skips the Guid realignment and the save below; nothing
                    // in this method persists it.
                    return new K2BGeneralSettings(model);
                }

	            // The key was found by the fixed GUID, but the loaded object may carry a different
	            // Guid. Overwriting it makes the object's Guid equal the value GetKey was queried
	            // with.
	            if (!instance.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
	            {
		            instance.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;

		            // The preferences are built even for a frozen version, but they are used only
		            // when a save actually happens.
		            var savePref =
			            new KBObjectSavePreferences();

		            // In a frozen version the Guid change stays on the in-memory object only and
		            // is not written back.
		            if (!versionFrozen)
		            {
			            // ForceSave is switched on before Save is called with these preferences.
			            savePref.ForceSave = true;
			            instance.Save(savePref);
		            }
	            }

	            // The same object is returned whether it was saved, left unchanged or only
	            // realigned in memory.
	            return instance;
            }
        }

		/// <summary>
		/// The GUID that identifies the one settings object in a model. Both the key lookup and the
		/// Guid realignment in Get depend on it, so changing it makes existing stored objects
		/// unreachable through this lookup.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// The one cache object shared by InstanceCache, Instance and GetK2BGeneralSettings; its
		/// concrete type supplies the Get override above.
		/// </summary>
		private static readonly SingleInstanceObject<K2BGeneralSettings> instance = new K2BGeneralSettings.settings();

        /// <summary>
        /// Singleton instance.
        /// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			// NoInlining forces this getter, like the other accessors marked the same way, to run
			// as a separate method call instead of being inlined into callers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return instance; }
		}

        /// <summary>
        /// Get the current instance of K2B General Settings
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            // Resolution goes through the cache's Instance property. Every static setting accessor
            // below reads and writes through this object.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return instance.Instance; }
        }

        /// <summary>
        /// Get the instance of K2B General Settings for the specified KBModel
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // For the context's current model, the cached Instance is returned. Any other model
            // goes straight to the Get override, which repeats the key lookup and may save on
            // every call.
            if (model == Context.Model)
            {
                return K2BGeneralSettings.Instance;
            }

            return instance.Get(model);
        }

		#region DefaultUxConfiguration

		/// <summary>
		/// Reads and writes through the DefaultUxConfigurationProperty helper against Instance. The
		/// value always belongs to the current context's object, never to another model passed to
		/// GetK2BGeneralSettings.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

		#endregion
		#region DescriptionsLayout

		/// <summary>
		/// Backed by the string key TransactionDescriptionsLayout, which differs from the
		/// accessor's name. The getter converts the raw stored value into the enum-like type. The
		/// setter stores value.ToString(), so the definition holds text such as "Left" or "Top",
		/// matching its string type and value list.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}
		/// <summary>
		/// Same pattern as the transaction layout, but keyed by FiltersDescriptionsLayout. Renaming
		/// either the key here or the definition's name breaks the link between them silently,
		/// because both are plain strings.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		#endregion
		#region Generator options

		/// <summary>
		/// Unlike the layout setters, the bool is stored as is and not as text. The getter converts
		/// whatever raw value the property holds back to bool.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		#endregion
		#region Grid options

		/// <summary>
		/// The enum value is stored directly. Its definition has a null static default, so a value
		/// that was never set depends on GridActionsVisibilityResolver and on how ConvertTo treats
		/// that raw value.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Key registered with a static default of false, so an unset value reads back as false
		/// unless overridden.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Uses the GeneratePanelTitlesProperty helper, the same helper whose definition is
		/// registered first in ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Returns the stored reference as held by the property; its definition has a null static
		/// default and an ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Looks up the referenced object in Instance's model and returns its Name. Neither the
		/// reference nor the lookup result is null-checked, so the property must point at an object
		/// that exists in that model.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}

		/// <summary>
		/// Theme class name; its registered default is LanviRaTable_CollapsedComponentContainer.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Theme class name; its registered default is LanviRaTable_ComponentContainer.
		/// </summary>
		public static string ComponentContainerClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Theme class name; its registered default is LanviRaImage_ComponentIcon.
		/// </summary>
		public static string ComponentIconClass
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapse image, with its own ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Same precondition as CollapsibleOpenImageName: the collapse image reference must be set
		/// and must resolve to an existing object, because no null check guards either step.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}

		#endregion

        /// <summary>
        /// Parses the informational version attribute of the assembly that defines this class.
        /// Index zero requires the attribute to be present, and the Version constructor throws
        /// unless the text has a dotted numeric form such as "1.2.3".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

		/// <summary>
		/// Registers this object's properties after the base definitions. Properties are grouped by
		/// category paths, and each definition is added in full before the next one is built, so
		/// reusing the single prop variable is enough.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
		{
			// Category prefix for the multiple-filter settings. For example, PrefixPattern +
			// "MultipleCombo" yields Grid\Filters\MultipleFilters\MultipleCombo, and PrefixPattern
			// + "TagsCollection" yields Grid\Filters\MultipleFilters\TagsCollection.
			const string PrefixPattern = @"Grid\Filters\MultipleFilters\";

			// Must run first. The Name and Description definitions fetched at the end of this
			// method are not added here, so they have to be present already.
			base.ExtendObjectPropertyDefinition(propDefinition);

			#region Grid appearance

			// The definition comes from the same helper the static GeneratePanelTitles accessor
			// uses; only its description is assigned here, before it is added.
			PropDefinition prop = GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);

			// Across this method the constructor takes a name, a type, a category path, a
			// description and a default. Here the category is null, the description repeats the
			// name, and the default is false.
			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool),
						  default(string),
						  "GenerateRecordCountTextblock",
						  false);
			prop.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);

			// No static default (null); the resolver is added before the definition is registered.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), default(string), "GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);

			#endregion
			#region Management property tab

			// No DisplayName is set, unlike most neighbours, and the default is true.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true)
					 {
						 DisplayName = "Generate Autolinks In Transactions"
					 };
			propDefinition.Add(prop);

			// No default argument is passed. The value is text, and StandardValuesConverter is
			// stored by assembly-qualified name. It pairs with the Left/Top list supplied by
			// BasicValuesResolver.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout")
					 {
						 DisplayName = "Descriptions Layout",
						 ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName
					 };
			prop.Resolvers.Add(new BasicValuesResolver(new[] { "Left", "Top" }));
			// A second resolver is given three candidate defaults, "Top", "Left" and "Left". The
			// same pair of resolvers is used again for FiltersDescriptionsLayout.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			#endregion
			#region Images

			// Null default. The image restriction and resolver added below refine the reference.
			prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null)
					 {
						 DisplayName = "Collapsible Component Open Image"
					 };
			// ImageRestriction replaces the definition's Attributes array outright, so it has to
			// run before anything else that sets Attributes, or that setting would be lost.
			ImageRestriction(prop);
			// Resolver built from a fixed image name; CollapsibleCollapseImage gets the same setup
			// with a different name.
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(prop);

			prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null)
					 {
						 DisplayName = "Collapsible Component Collapse Image"
					 };
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(prop);

			#endregion
			#region Component icon and container

			// The string defaults in this group are theme class names read back by the static
			// Component* accessors.
			prop = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon")
			{
				DisplayName = "Component Icon Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer")
			{
				DisplayName = "Component Container Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer")
			{
				DisplayName = "Component Container Collapsed Class"
			};
			propDefinition.Add(prop);

			#endregion
			#region Filters

			// Date and DateTime filter generation both default to true. Note the category text
			// here has no leading backslash, while the following filter entries do.
			prop = new PropDefinition("GenerateDateFilters",
								  typeof(bool),
								  @"General\Filters",
								  "Generate Date Filters",
								  true)
							 {
								 DisplayName = "Generate Date Filters"
							 };
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateDateTimeFilters",
						  typeof(bool),
						  @"\General\Filters",
						  "Generate DateTime Filters",
						  true)
					   {
						   DisplayName = "Generate DateTime Filters"
					   };
			propDefinition.Add(prop);

			// Empty description and no static default. The LanguageStringResolver carries the
			// three text variants, in the language order spelled out for DefaultSemanticDateRanges
			// below.
			prop = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters",
										""
							  )
					 {
						 Resolvers = { new LanguageStringResolver("Desde", "From", "Desde") },
						 DisplayName = "Label Date From"
					 };
			propDefinition.Add(prop);

			// Description and display name are both "Label Date To"; the resolver supplies the
			// three text variants.
			prop = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To")
					 {
						 DisplayName = "Label Date To",
						 Resolvers = { new LanguageStringResolver("Hasta", "To", "Até") }
					 };
			propDefinition.Add(prop);

			// The default is expression text kept as a plain string; nothing in this method parses
			// or evaluates it.
			prop = new PropDefinition("DefaultDateFrom",
						  typeof(string),
						  @"\General\Filters",
						  "",
						  "ServerDate() - 30")
					   {
						   DisplayName = "Default Date From"
					   };
			propDefinition.Add(prop);

			// Pairs with DefaultDateFrom; its default expression text is ServerDate() with no
			// offset.
			prop = new PropDefinition("DefaultDateTo",
						  typeof(string),
						  @"\General\Filters",
						  "",
						  "ServerDate()")
					   {
						   DisplayName = "Default Date To"
					   };
			propDefinition.Add(prop);

			// Default "Right", with the allowed values limited to Right and Bottom by the
			// BasicValuesResolver below.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right")
					 {
						 DisplayName = "Search Button Layout",
						 ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName
					 };
			prop.Resolvers.Add(new BasicValuesResolver(new[] { "Right", "Bottom" }));
			propDefinition.Add(prop);

			// The default template holds the placeholders <attName> and &<varName>, which nothing
			// in this method substitutes. Compare GenericFilterStringSearchTemplate, whose
			// template wraps the variable with percent signs.
			prop = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>")
					 {
						 DisplayName = "String Search"
					 };
			propDefinition.Add(prop);

			// Key read by the static FilterDescriptionLayout accessor. It carries the same two
			// resolvers as TransactionDescriptionsLayout.
			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout")
					 {
						 DisplayName = "Descriptions Layout",
						 ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName
					 };
			prop.Resolvers.Add(new BasicValuesResolver(new[] { "Left", "Top" }));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// A reference to a procedure. It starts null, and DefaultSummaryGeneratorResolver is
			// attached right after.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null)
					 {
						 DisplayName = "Default Summary Generator"
					 };
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			// The reference settings accept only procedures and declare a hard reference.
			// AllowNone is true, so an empty choice is accepted, and AllowMissingObject is false.
			var procedureReference =
					new KBObjectReferenceSettingsAttribute(
						new[] { ObjClass.Procedure })
					{
						DeclareReferences = ReferenceType.Hard
					};
			procedureReference.AllowNone = true;
			procedureReference.AllowMissingObject = false;
			// A fresh one-element array replaces any attributes the definition had before.
			prop.Attributes = new Attribute[] { procedureReference };
			propDefinition.Add(prop);

			// Enum default Tags.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(prop);

			// The default is a name string, just like the other K2BT_-prefixed defaults in this
			// method.
			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState")
			{
				DisplayName = "Filter Summary Empty State Message"
			};
			propDefinition.Add(prop);

			#endregion
			#region Generic Filter settings

			// Backs the static IncludeGenericFilter accessor, with a static default of true.
			prop = new PropDefinition("IncludeGenericFilter",
										typeof(bool),
										@"\General\Filters",
										"Determines the default value for the \"Include Generic Filter\" property in Filter nodes.",
										true)
					 {
						 DisplayName = "Include Generic Filter"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage")
			{
				DisplayName = "Generic Filter Invite Message"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterReportLabel",
										 typeof(string),
										 @"\General\Filters",
										 "Contains the text used as the generic filter's label in Report and Export objects.",
										"K2BT_GenericFilterReportLabel")
					 {
						 DisplayName = "Generic Filter Report Label"
					 };
			propDefinition.Add(prop);

			#endregion
			#region Theme

			// The default is a reference built by the parameterless constructor rather than null,
			// and DefaultThemeResolver is attached.
			prop = new PropDefinition("Theme",
													 typeof(KBObjectReference),
													 @"\General\Theme",
													 "Theme",
													 new KBObjectReference());
			prop.Resolvers.Add(new DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			// A theme reference must be hard and may not be empty: AllowNone is false, unlike
			// DefaultSummaryGenerator.
			var themeReference =
					new KBObjectReferenceSettingsAttribute(
						new[] { ObjClass.Theme })
					{
						DeclareReferences = ReferenceType.Hard
					};
			themeReference.AllowNone = false;
			themeReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { themeReference };
			propDefinition.Add(prop);

			// Registered from the ResponsiveWebThemeProperty helper, as defined there.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			prop = new PropDefinition("SetObjectTheme",
													 typeof(bool),
													 @"\General\Theme",
													 "",
													 true)
					 {
						 DisplayName = "Set Object Theme"
					 };
			propDefinition.Add(prop);

			#endregion
			#region Web experience

			// Registered from the helper that the static DefaultUXConfiguration accessor also
			// uses.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// No static default; DefaultWebUserExperienceResolver is attached. GetSmoothUXValue
			// reads this key as its enum type.
			prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "")
			{
				DisplayName = "Web User Experience"
			};
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(prop);

			#endregion
			#region Labels

			// Boolean label option, default true.
			prop = new PropDefinition("UseContextualTitleForDescriptions",
										typeof(bool),
										@"\General\Labels",
										@"Use contextual title for descriptions",
										true)
					 {
						 DisplayName = "Use contextual title for descriptions"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("OrderedBy",
						   typeof(string),
						   @"\General\Labels",
						   "",
						   "K2BT_OrderedBy")
			{
				DisplayName = "OrderedBy"
			};
			propDefinition.Add(prop);

			// Null static default. The tooltip text comes from three language variants, and
			// FreeStyleLevelHeaderTitle repeats the same setup.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null)
			{
				DisplayName = "GridLevelHeaderTitle"
			};
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null)
					 {
						 DisplayName = "FreeStyleLevelHeaderTitle"
					 };
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			#endregion
			#region Actions

			// No description and no default. The reference settings built inline match what
			// ImageRestriction creates: image only, weak, self-excluded, no empty value, no
			// missing object.
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions")
					 {
						 DisplayName = "SelectActionInComboImage"
					 };
			var selectActionImageReference =
					new KBObjectReferenceSettingsAttribute(
						new[] { ObjClass.Image })
					{
						DeclareReferences = ReferenceType.Weak
					};
			selectActionImageReference.SelfExclude = true;
			selectActionImageReference.AllowNone = false;
			selectActionImageReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { selectActionImageReference };
			// The default image is supplied by this resolver, since the definition has none.
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip")
			{
				DisplayName = "SelectActionInComboTooltip"
			};
			propDefinition.Add(prop);

			// Filed under the TooltipText sub-category even though it is a bool. Its static
			// default is false, and the resolver receives false, false, true.
			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false)
			{
				DisplayName = "Add Start/End Captions In Combo Actions"
			};
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);

			// Default AllSelectedRows, with the allowed values OnlyVisibleRows and
			// AllSelectedRows. Another default must be one of these two texts, because
			// BasicValuesResolver lists only them.
			prop = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions",
										"Row Selection Scope",
										"AllSelectedRows")
			{
				DisplayName = "RowSelectionScope",
				ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName
			};
			prop.Resolvers.Add(new BasicValuesResolver(new[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(prop);

			prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError")
			{
				DisplayName = "ErrorMoreThanOneRowSelected"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError")
			{
				DisplayName = "ErrorNoneRowsSelected"
			};
			propDefinition.Add(prop);

			// Boolean, default true.
			prop = new PropDefinition("DefaultActionRefreshInGridValue",
										typeof(bool),
										@"\General\Actions",
										@"",
										true)
					 {
						 DisplayName = "Default Action Refresh Grid Value"
					 };
			propDefinition.Add(prop);

			// The verbatim string with doubled quotes stores the text K2BT_AreYouSure with literal
			// quote characters around it. ConfirmOK, ConfirmCancel and the other message defaults
			// carry no quotes.
			prop = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", @"""K2BT_AreYouSure""")
			{
				DisplayName = "ConfirmMessage"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk")
			{
				DisplayName = "ConfirmOK"
			};
			propDefinition.Add(prop);

			// Null static default; the three class names are given only to the resolver.
			// ConfirmCancelClass follows the same pattern.
			prop = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel")
			{
				DisplayName = "ConfirmCancel"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);

			// Boolean, default true, with no display name set.
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			propDefinition.Add(prop);

			// Integer default 430; PopUpWidth below defaults to 650.
			prop = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430)
			{
				DisplayName = "PopUpHeight"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650)
			{
				DisplayName = "PopUpWidth"
			};
			propDefinition.Add(prop);

			// The static default is false, while the resolver receives true, true, false. Which of
			// the two applies is decided by the resolver.
			prop = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", @"Hide Search Button", false)
					 {
						 DisplayName = "Hide Search Button"
					 };
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// The static default is true, and the resolver receives the same true, true, false
			// triple as HideSearchButton.
			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", @"Execute Combo Action On Click", true)
			{
				DisplayName = "Execute Combo Action On Click"
			};
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Integer default 20.
			prop = new PropDefinition("ImageActionColumnWidth",
					  typeof(int),
					  @"\General\Actions",
					  @"",
					  20)
			{
				DisplayName = "ImageActionColumnWidth"
			};
			propDefinition.Add(prop);

			#endregion
			#region Report

			// Each font default is a new System.Drawing.Font object created every time this method
			// runs, using the generic monospace family. The extra arguments name FontEditor and
			// FontConverter for editing and converting the value. Here the size is 26 points,
			// bold.
			prop = new PropDefinition("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter))
					   {
						   DisplayName = "Title Font"
					   };
			propDefinition.Add(prop);

			// Size 20, bold. The filter description font below is 8 bold, the filter field font is
			// 8 regular, the columns font is 8 bold, and the row field font is 8 regular.
			prop = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter))
			{
				DisplayName = "NotAuthorized Font"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter))
			{
				DisplayName = "Filter Desc Font"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter))
			{
				DisplayName = "Filter Field Font"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter))
			{
				DisplayName = "Columns Font"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter))
					   {
						   DisplayName = "Row Field Font"
					   };
			propDefinition.Add(prop);

			// Filed under a Label sub-category of the report settings.
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport")
			{
				DisplayName = "NotAuthorizedToViewReport"
			};
			propDefinition.Add(prop);

			// Integer default 8.
			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8)
					   {
						   DisplayName = "SpaceBetweenColumns"
					   };
			propDefinition.Add(prop);

			#endregion
			#region Security

			// Both security options default to true.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool),
									  @"\General\Security",
									  "Set the security prefix for all objects generated by K2B Tools",
									  true)
			{
				DisplayName = "SetPermissionPrefixInAllObjects"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool),
						  @"\General\Security",
						  "Use Entity Security Name as Permission Prefix",
						  true)
			{
				DisplayName = "EntitySecurityNameAsPermissionPrefix"
			};
			propDefinition.Add(prop);

			#endregion
			#region Grid

			// Boolean, default true.
			prop = new PropDefinition("UseBaseTrn",
						  typeof(bool),
						  @"\General\Grid",
						  "Use base trn  in grid objects generation",
						  true)
							 {
								 DisplayName = "UseBaseTrn"
							 };
			propDefinition.Add(prop);

			prop = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", @"Label shown when no results are available", "K2BT_NoResultsFound")
			{
				DisplayName = "NoResultsLabel"
			};
			propDefinition.Add(prop);

			// The description comes from the Messages resources instead of a literal.
			prop = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption")
			{
				DisplayName = "RecordCountCaption"
			};
			propDefinition.Add(prop);

			// The default is one comma-separated string listing ten class names; nothing in this
			// method splits it.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow")
			{
				DisplayName = "AvailableConditionalClasses"
			};
			propDefinition.Add(prop);

			// The static default is true, and the resolver receives true, true, false.
			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true)
			{
				DisplayName = "ShowActionsOnlyIfAvailable"
			};
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Boolean, default false.
			prop = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false)
			{
				DisplayName = "UseGenexusPaging"
			};
			propDefinition.Add(prop);

			#endregion
			#region Data selector and clean filters

			// No description and no default. The reference settings built below accept only a data
			// selector, as a weak, self-excluded reference that may not be empty.
			prop = new PropDefinition("UniversalDefaultDataSelector",
						  typeof(KBObjectReference),
						  @"\General\Filters")
					   {
						   DisplayName = "UniversalDefaultDataSelector"
					   };
			var dataSelectorReference =
					new KBObjectReferenceSettingsAttribute(
						new[] { ObjClass.DataSelector })
					{
						DeclareReferences = ReferenceType.Weak
					};
			dataSelectorReference.SelfExclude = true;
			dataSelectorReference.AllowNone = false;
			dataSelectorReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { dataSelectorReference };
			propDefinition.Add(prop);

			// Enum default ResetFilters, paired with IncludeCleanFiltersAction below, which
			// defaults to false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters)
					 {
						 DisplayName = "CleanFiltersActionBehavior"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false)
			{
				DisplayName = "IncludeCleanFiltersAction"
			};
			propDefinition.Add(prop);

			#endregion
			#region Labels and Messages

			// Filed under User Feedback. The static default is true, and the resolver receives
			// true, true, false.
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true)
					 {
						 DisplayName = "GenerateMessageQueueDisplayCode"
					 };
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			#endregion
			#region Responsive Web Design

			// Registered as UseNewPagination but displayed as UsePaginationBar; code that reads
			// the value must use the key.
			prop = new PropDefinition("UseNewPagination",
													 typeof(bool),
													 @"\General\Responsive Web Design",
													 "",
													 true)
					 {
						 DisplayName = "UsePaginationBar"
					 };
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Registered under the key PageLastCaption with the display name "Page Previous
			// Caption". The default is an HTML character entity kept as text.
			prop = new PropDefinition("PageLastCaption",
													 typeof(string),
													 @"\General\Responsive Web Design",
													 "",
													 "&laquo;");
			// Both pagination captions carry PaginationBarVisibleResolver.
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("PageNextCaption",
													 typeof(string),
													 @"\General\Responsive Web Design",
													 "",
													 @"&raquo;")
					 {
						 DisplayName = "Page Next Caption"
					 };
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(prop);

			// Boolean, default true, with no display name set.
			prop = new PropDefinition("HidePagingBarIfOnePage",
													 typeof(bool),
													 @"\General\Responsive Web Design",
													 "",
													 true);
			propDefinition.Add(prop);

			#endregion
			#region Grid selection

			prop = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage")
			{
				DisplayName = "RowsPerPage"
			};
			propDefinition.Add(prop);

			// This constructor call passes an extra string between the description and the default
			// true.
			prop = new PropDefinition("PersistSelectedRows",
									   typeof(bool),
									   @"\General\Grid",
									   @"Persist Selected Rows",
									   "Persist Selected Rows",
									   true) { DisplayName = "PersistSelectedRows" };
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckBoxColumnClass", typeof(string),
					  @"\General\Grid",
					  @"CheckBox Column Class",
					  @"LanviRaCheckBoxColumn")
			{
				DisplayName = "CheckBox Column Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("GridCheckAllClass", typeof(string),
					  @"\General\Grid",
					  @"Check All Class",
					  @"LanviRa_CheckAllGrid")
			{
				DisplayName = "Check All Class"
			};
			propDefinition.Add(prop);

			// The default class for the container that holds the check-all control and the grid.
			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer")
			{
				DisplayName = "Check All And Grid Container Class"
			};
			propDefinition.Add(prop);

			#endregion
			#region Grid settings

			// The static default is true, and the resolver receives true, true, false.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt",
									  true)
							 {
								 DisplayName = "GenerateGridSettings"
							 };
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// No static default; GridSettingsLabelresolver supplies the label.
			prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation")
					 {
						 DisplayName = "GridSettingsLabel"
					 };
			prop.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel")
			{
				DisplayName = "GridSettingsSaveLabel"
			};
			propDefinition.Add(prop);

			// No static default. The resolver gets a character reference only as its middle
			// candidate; the other two candidates are empty strings.
			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding")
					 {
						 DisplayName = "GridSettingsExpandSymbol"
					 };
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer")
					 {
						 DisplayName = "GridSettingsContainerClass"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)",
									  "LanviRaTextBlock_GridSettingsTitle")
			{
				DisplayName = "GridSettingsTitleClass"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown",
									  "LanviRaTable_GridSettings")
					 {
						 DisplayName = "GridSettingsSectionClass"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent")
					 {
						 DisplayName = "GridSettingsContentSectionClass"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction")
					 {
						 DisplayName = "GridSettingsSaveButtonClass"
					 };
			// The static default is LanviRaButton_MainAction, and the resolver's third candidate
			// is an empty string.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(prop);

			#endregion
			#region Responsive sizes

			// The default is assigned through the DefaultValue initializer rather than a
			// constructor argument. The category is \Responsive Web Design, outside the General
			// tree.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "")
			{
				DisplayName = "No Skip Responsive Sizes Default",
				DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields
			};
			propDefinition.Add(prop);

			#endregion
			#region Collapsible Advance filters

			// Collapsible advanced filters are off by default. The start state below defaults to
			// OpenIfInUse.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters",
									  typeof(bool),
									  @"Grid\Advanced Filters",
									  "Generate Collapsible Advanced Filters",
									  false)
							 {
								 DisplayName = "Generate Collapsible Advanced Filters"
							 };
			propDefinition.Add(prop);

			// CollapsibleAdvancedFiltersStartStateVisibleResolver is attached through the
			// collection initializer rather than Resolvers.Add.
			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState",
									  typeof(CollapsibleAdvancedFiltersStartState_Enum),
									  @"Grid\Advanced Filters",
									  "Collapsible Advanced Filters Start State",
									  CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse)
							 {
								 DisplayName = "Collapsible Advanced Filters Start State",
								 Resolvers =
								{
									new CollapsibleAdvancedFiltersStartStateVisibleResolver()
								}
							 };
			propDefinition.Add(prop);

			#endregion
			#region Advanced filters

			// Null description with a name-string default; the empty-state text below is set up
			// the same way.
			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle")
			{
				DisplayName = "Advanced Filters Title"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState")
			{
				DisplayName = "Advanced Filters Empty State Text"
			};
			propDefinition.Add(prop);

			// The class defaults in this group are assigned through the DefaultValue initializer
			// with an empty description.
			prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "")
			{
				DefaultValue = "Group_AdvancedFilters"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "")
			{
				DefaultValue = "Textblock_AdvancedFiltersEmptyState"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "")
			{
				DefaultValue = "LanviRa_AdvancedFilterRow"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "")
			{
				DefaultValue = "LanviRa_FilterOptionCombo"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			// No description and no default. The weak, self-excluded image reference settings are
			// built inline, with the same values ImageRestriction would set.
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			var addFilterImageReference =
					new KBObjectReferenceSettingsAttribute(
						new[] { ObjClass.Image })
					{
						DeclareReferences = ReferenceType.Weak
					};
			addFilterImageReference.SelfExclude = true;
			addFilterImageReference.AllowNone = false;
			addFilterImageReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { addFilterImageReference };
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "")
			{
				DefaultValue = "LanviRaButton_FlatAction"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

            // Empty description; the resolver is the only source of its value.
            prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

            // Same inline image restriction as AddFilterActionImage, but with
            // RemoveFilterActionImageDefaultResolver attached.
            prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			var removeFilterImageReference =
					new KBObjectReferenceSettingsAttribute(
						new[] { ObjClass.Image })
					{
						DeclareReferences = ReferenceType.Weak
					};
			removeFilterImageReference.SelfExclude = true;
			removeFilterImageReference.AllowNone = false;
			removeFilterImageReference.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { removeFilterImageReference };
			prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "")
            {
	            DefaultValue = "Image_Action"
            };
            propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

            // Same pattern as AddFilterActionAlternateText, with its own resolver.
            prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(prop);

			#endregion
			#region Combo filter list look

			// Integer default 3. Its category resolves to
			// Grid\Filters\MultipleFilters\MultipleCombo through PrefixPattern.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), PrefixPattern + @"MultipleCombo", "", 3)
			{
				DisplayName = "Summary Max Visible Items"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), PrefixPattern + @"MultipleCombo", "", true)
			{
				DisplayName = "Allow Search In List"
			};
			propDefinition.Add(prop);

			// LanguageStringResolver is given three empty strings, so no language yields a
			// non-empty text from it.
			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), PrefixPattern + @"MultipleCombo", "")
			{
				DisplayName = "Search In List Invite Message",
				Resolvers =
								 {
									 new LanguageStringResolver("", "", "")
								 }
			};
			propDefinition.Add(prop);

			// Boolean, default true.
			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), PrefixPattern + @"MultipleCombo", "", true)
					 {
						 DisplayName = "Generate Clear Selection Action"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), PrefixPattern + @"MultipleCombo", null, "K2BT_ClearMultipleFilterSelection")
			{
				DisplayName = "Clear Selection Action Caption"
			};
			propDefinition.Add(prop);

			// Null default. ImageRestriction replaces its attributes with the image-only weak
			// reference settings.
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), PrefixPattern + @"MultipleCombo", "", null)
					 {
						 DisplayName = "Clear Selection Action Image"
					 };
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), PrefixPattern + @"MultipleCombo", "", @"LanviRaButton_FlatAction")
					 {
						 DisplayName = "Clear Selection Action Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), PrefixPattern + @"MultipleCombo", null, "K2BT_ClearMultipleFilterSelection")
					 {
						 DisplayName = "Clear Selection Action Tooltip"
					 };
			propDefinition.Add(prop);

			// The resolver names the image property by its string key. Renaming
			// MultipleFiltersGenerateClearSelectionActionImage requires updating this string too,
			// or the link breaks without a compile error.
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), PrefixPattern + @"MultipleCombo", null, "K2BT_ClearMultipleFilterSelection")
					 {
						 DisplayName = "Clear Selection Action Alternate Text",
						 Resolvers =
						 {
							 new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage")
						 }
					 };
			propDefinition.Add(prop);

			#endregion
			#region Combo filter dropdown look

			// The default is a character reference kept as text.
			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), PrefixPattern + @"MultipleCombo", "", "&#x25BC")
			{
				DisplayName = "Expand Label Caption"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "LanviRaTable_MultipleComboMainTable")
					 {
						 DisplayName = "Main Table Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "LanviRaTable_MultipleComboContainer")
					 {
						 DisplayName = "Table Container Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "K2BT_MultipleComboFilterContainer")
					 {
						 DisplayName = "Table Filter Title Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle")
					 {
						 DisplayName = "Combo Title Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "LanviRaMultipleFilterListContainer")
			{
				DisplayName = "List Container Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "LanviRa_FilterAttributeInCombo")
					 {
						 DisplayName = "List Filter Variable Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "FreeStyleGrid_WPB")
					 {
						 DisplayName = "Grid Class"
					 };
			propDefinition.Add(prop);

			// Null default, unlike the neighbouring class properties.
			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), PrefixPattern + @"MultipleCombo", "", null)
					 {
						 DisplayName = "Table Items To Select Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), PrefixPattern + @"MultipleCombo", "", "AttributeInMultipleCombo_Filter")
					 {
						 DisplayName = "Label Item To Select Class"
					 };
			propDefinition.Add(prop);

			#endregion
			#region Tags collection look

			// The tags-collection group starts here; its category resolves to
			// Grid\Filters\MultipleFilters\TagsCollection.
			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), PrefixPattern + @"TagsCollection", null, "K2BT_MultipleFilterSelect")
					 {
						 DisplayName = "Filter Invite Message"
					 };
			propDefinition.Add(prop);

			// Integer default 2.
			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), PrefixPattern + @"TagsCollection", "", 2)
			{
				DisplayName = "Tags Columns"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), PrefixPattern + @"TagsCollection", null, "K2BT_MultipleFilterAdd")
			{
				DisplayName = "Add Tag Action Caption"
			};
			propDefinition.Add(prop);

			// Null default, restricted to images by ImageRestriction.
			// AddMultipleFilterTagsActionAlternateText refers back to this key.
			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), PrefixPattern + @"TagsCollection", "", null)
					 {
						 DisplayName = "Add Tag Action Image"
					 };
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), PrefixPattern + @"TagsCollection", "", @"LanviRaButton_FlatAction")
					 {
						 DisplayName = "Add Tag Action Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), PrefixPattern + @"TagsCollection", "K2BT_MultipleFilterAdd")
			{
				DisplayName = "Add Tag Action Tooltip"
			};
			propDefinition.Add(prop);

			// The resolver names AddMultipleFilterTagsActionImage as a string key, which must stay
			// in step with that property's name.
			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), PrefixPattern + @"TagsCollection", "")
			{
				DisplayName = "Add Tag Action AlternateText",
				Resolvers =
				{
					new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage")
				}
			};
			propDefinition.Add(prop);

			// Empty-string default caption.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), PrefixPattern + @"TagsCollection", "", "")
					 {
						 DisplayName = "Remove Tag Action Caption"
					 };
			propDefinition.Add(prop);

			// ImageRestriction runs first. DefaultImageResolver is then added to Resolvers, which
			// ImageRestriction leaves untouched.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), PrefixPattern + @"TagsCollection", "", @"")
			{
				DisplayName = "Remove Tag Action Image"
			};
			ImageRestriction(prop);
			prop.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), PrefixPattern + @"TagsCollection", "", "LanviRaTagAction_Remove")
					 {
						 DisplayName = "Remove Tag Action Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), PrefixPattern + @"TagsCollection", null, "K2BT_MultipleFilterRemove")
					 {
						 DisplayName = "Remove Tag Action Tooltip"
					 };
			propDefinition.Add(prop);

			// The resolver names RemoveMultipleFilterTagsActionImage by key, tying this text to
			// that image property.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), PrefixPattern + @"TagsCollection", null, "K2BT_MultipleFilterRemove")
					 {
						 DisplayName = "Remove Tag Action AlternateText",
						 Resolvers =
						 {
							 new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage")
						 }
					 };
			propDefinition.Add(prop);

			// The default holds two class names separated by a space in one string.
			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), PrefixPattern + @"TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder")
					 {
						 DisplayName = "Table Container Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), PrefixPattern + @"TagsCollection", "", null)
					 {
						 DisplayName = "Table Grid Container Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), PrefixPattern + @"TagsCollection", "", @"FreeStyleGrid")
					 {
						 DisplayName = "Grid Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), PrefixPattern + @"TagsCollection", "", "LanviRaTagsCollectionContainer")
			{
				DisplayName = "Responsive Table Inside Grid Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), PrefixPattern + @"TagsCollection", "", null)
					   {
						   DisplayName = "Table All Items Class"
					   };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), PrefixPattern + @"TagsCollection", "", @"LanviRaTable_FilterTag")
					 {
						 DisplayName = "Table Selected Items Container Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), PrefixPattern + @"TagsCollection", "", "LanviRaAttribute_TagDescription")
					 {
						 DisplayName = "Selected Description Variable Class"
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), PrefixPattern + @"TagsCollection", "", "LanviRaAttribute_Invisible")
			{
				DisplayName = "Invisible Selected Value Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), PrefixPattern + @"TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer")
			{
				DisplayName = "Items To Select Class"
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), PrefixPattern + @"TagsCollection", "", @"LanviRaAttribute_BorderlessFilter")
					 {
						 DisplayName = "Tags Variable Class"
					 };
			propDefinition.Add(prop);

			#endregion
			#region Date Range Filters

            // Boolean, default true, filed under the DateRangeFilters category.
            prop = new PropDefinition("UseDateRangeFiltersInGridGeneration",
                                  typeof(bool),
                                  @"Grid\Filters\DateRangeFilters",
                                  "",
                                  true)
                             {
                                 DisplayName = "Use Date Range Filters In Grid Generation"
                             };
            propDefinition.Add(prop);

			// A collection type edited through an editor named by string. That editor type is not
			// referenced at compile time here, so renaming it will not be caught by this code.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "")
					 {
						 DisplayName = "Default Semantic Date Ranges",
						 EditorTypeName = @"Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor"
					 };
			// The three resource strings are passed in Spanish, English, Portuguese order, which
			// is the argument order LanguageStringResolver receives throughout this method.
			prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer")
					 {
						 DisplayName = "Main Table Class"
					 };
			propDefinition.Add(prop);

			// Empty-string default.
			prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass",
						  typeof(string),
						  @"Grid\Filters\DateRangeFilters",
						  "",
						  "")
					   {
						   DisplayName = "Manual Definition Table Class"
					   };
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", @"SideLabel")
					 {
						 DisplayName = "Separator Class",
					 };
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-")
					 {
						 DisplayName = "Separator Text"
					 };
			propDefinition.Add(prop);

			#region Manual definition
			prop = new PropDefinition("DateRangeManualDefinitionOptionText",
						  typeof(string),
						  @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther")
					   {
						   DisplayName = "Manual Definition Option Text"
					   };
			propDefinition.Add(prop);

			// The defaults are lowercase expression text, serverdate() - 30 and servernow(), kept
			// as plain strings and not evaluated here.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom",
						  typeof(string),
						  @"Grid\Filters\DateRangeFilters",
						  "Manual Definition Default Date From",
						  "serverdate() - 30")
					   {
						   DisplayName = "Manual Definition Default Date From"
					   };
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo",
						  typeof(string),
						  @"Grid\Filters\DateRangeFilters",
						  "Manual Definition Default Date To",
						  "servernow()")
					   {
						   DisplayName = "Manual Definition Default Date To"
					   };
			propDefinition.Add(prop);
			#endregion

			#endregion
			#region Orders

			// Boolean, default true.
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool),
									  @"Grid\Orders",
									  @"Generate sorting associated with column headers in the server.",
									  true)
					{
						DisplayName = "GenerateColumnHeaderSortingInServer"
					};
			propDefinition.Add(prop);

			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders",
				typeof(bool),
				@"Grid\Orders",
				@"Show the Order by combobox even when the grid has no compound orders.",
				false)
			{
				DisplayName = "ShowOrderByWhenOnlySimpleOrders"
			};
			propDefinition.Add(prop);

			// Registered under the key ActivateSortablePropery, which code reading the value must
			// use exactly as spelled. ActivateSortablePropertyVisibleResolver is attached through
			// the initializer.
			prop = new PropDefinition("ActivateSortablePropery", typeof(bool),
					  @"Grid\Orders",
					  "Activate the sortable property in grids generated using the pattern",
					  false)
			{
				DisplayName = "Activate Sortable Grids (Client Sorting)",
				Resolvers =
				{
					new ActivateSortablePropertyVisibleResolver()
				}
			};
			propDefinition.Add(prop);

			#region Labels

			// Each caption description says that <AttDescription> is replaced with the order
			// attribute's description; this method only stores the template key.
			prop = new PropDefinition("NumericAscendingOrderCaption",
						   typeof(string),
						   @"Grid\Orders\Labels",
						   "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.",
						   "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("NumericDescendingOrderCaption",
						   typeof(string),
						   @"Grid\Orders\Labels",
						   "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.",
						   "K2BT_NumericOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("CharacterAscendingOrderCaption",
						   typeof(string),
						   @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.",
						   "K2BT_CharacterOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("CharacterDescendingOrderCaption",
						   typeof(string),
						   @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.",
						   "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("DateAscendingOrderCaption",
						   typeof(string),
						   @"Grid\Orders\Labels",
						   "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.",
						   "K2BT_DateOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("DateDescendingOrderCaption",
						   typeof(string),
						   @"Grid\Orders\Labels",
						   "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.",
						   "K2BT_DateOrderDesc");
			propDefinition.Add(prop);

			// The other-type captions reuse the keys registered as the numeric ascending and
			// character descending defaults.
			prop = new PropDefinition("OtherTypeAscendingOrderCaption",
										 typeof(string),
										 @"Grid\Orders\Labels",
										 "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.",
										 "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("OtherTypeDescendingOrderCaption",
										 typeof(string),
										 @"Grid\Orders\Labels",
										 "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.",
										 "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);

			#endregion
			#endregion
			#region ListProgram
			// Empty category and description with no default; GenerateListProgramsResolver is its
			// only source of value.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "")
			{
				Resolvers =
								 {
									 new GenerateListProgramsResolver()
								 }
			};
			propDefinition.Add(prop);
			#endregion

			// The escaped quotes make the stored template read: <attName> like "%" + &<varName> +
			// "%". It is filed under the top-level Filters category.
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(prop);

			// GetPropDefinition's result is used without a null check, so the Name and Description
			// definitions must come from the base call. Both are hidden by adding
			// InvisibleResolver.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}


        /// <summary>
        /// Reads WebUserExperience on this instance, not on the static Instance. Smooth maps to
        /// "SMOOTH", and any other value, including an unset enum default, maps to "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum.Smooth)
                return "SMOOTH";
            else
                return "COMPATIBLE";

        }
        
        /// <summary>
        /// True exactly when GetSmoothUXValue yields "SMOOTH", that is, when WebUserExperience
        /// equals Smooth.
        /// </summary>
        public bool HasSmoothUX()
        {
            return this.GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Limits a reference property to images: a weak reference that excludes the owning object,
        /// may not be empty and may not point to a missing object.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute extPrefix =
                new KBObjectReferenceSettingsAttribute(
                    new[] { ObjClass.Image })
                {
                    DeclareReferences = ReferenceType.Weak
                };
            extPrefix.SelfExclude = true;
            extPrefix.AllowNone = false;
            extPrefix.AllowMissingObject = false;

            // Overwrites the whole Attributes array with this single setting, so any attribute
            // assigned earlier to the definition is dropped.
            definition.Attributes = new Attribute[] { extPrefix };
        }
	} //Class
} //Namespace
