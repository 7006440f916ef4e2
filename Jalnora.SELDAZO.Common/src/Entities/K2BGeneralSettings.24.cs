/*
 * Keeps one settings object per knowledge-base model and exposes its values. The nested holder
 * finds the object by a fixed GUID. If it is missing, the holder returns a new object without
 * saving it. If the stored object's Guid differs from the fixed GUID, the holder rewrites it and
 * saves it, except in a frozen version. The static accessors read and write string-keyed or
 * helper-backed properties on the holder's Instance. ExtendObjectPropertyDefinition registers the
 * name, type, path, default and resolvers of every key those accessors use. The static constructor
 * must set the GUID and holder before any of this runs.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities.EnumValues;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Holder that the static members reach through the instance field; its Get override is the
        /// only lookup logic shown. Inside Get, the local named settings is the loaded settings
        /// object, not this nested class.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Always returns a non-null object, with three outcomes. If there is no key, or the
            /// loaded object is not of this type, a new object is built for the model. If the
            /// object loads and its Guid matches, it is returned unchanged. If the Guid differs, it
            /// is rewritten and the object is saved unless the version is frozen. For example, a
            /// model with no stored object and an unfrozen version returns a new object and saves
            /// nothing.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings settings = null;
                // A null key means the model holds nothing under the fixed GUID, so the load is
                // skipped and settings stays null.
                EntityKey settingsKey = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
                if (settingsKey != null)
                    settings = KBObject.Get(model, settingsKey) as K2BGeneralSettings;
                // Computed before the null check but read only in the mismatch branch. A null
                // KBVersion counts as not frozen, so saving is allowed.
                bool frozenVersion = model.KBVersion != null && model.KBVersion.IsFrozen;
                // Get itself does not save this new object. Every call on a model that lacks the
                // stored object builds another distinct instance.
                if (settings == null)
                    return new K2BGeneralSettings(model);
                // Guid.Equals compares values, so only an object whose Guid differs from the fixed
                // one enters this branch.
                if (!settings.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    // The Guid is reassigned before the frozen check. In a frozen version the
                    // returned object therefore carries the fixed GUID, even though Get does not
                    // save it.
                    settings.Guid = _GeneralSettingsObjectGUID;

                    // The preferences are created on both branches but passed to Save only when
                    // the version is not frozen.
                    KBObjectSavePreferences persistencePreferences = new KBObjectSavePreferences();
                    if (!frozenVersion)
                    {
                        // ForceSave is set on this path alone, just before Save receives the
                        // preferences.
                        persistencePreferences.ForceSave = true;
                        settings.Save(persistencePreferences);
                    }
                }
                // Reached both when the Guid already matched and after the rewrite; the same
                // loaded object is returned in both cases.
                return settings;
            }
        }
        
        /// <summary>
        /// Picks the path by comparing the model with Context.Model using ==. For that model it
        /// goes through the holder's Instance property. For any other model it calls Get directly,
        /// so each call repeats the key lookup and load. If the object is missing, two calls for a
        /// second model return two separate unsaved objects.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // This is the only place the context model is singled out; the static accessors skip
            // this check and use Instance directly.
            if (model == LanviRa.Utils.Context.Model)
                return Instance;
            return instance.Get(model);
        }

		/// <summary>
		/// Exposes the holder itself rather than a settings object, so callers can reach the
		/// holder's own members, including Get for a chosen model.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get
            {
                return K2BGeneralSettings.instance;
            }
        }

		/// <summary>
		/// Runs once, before the first use of any static member. The GUID and holder are therefore
		/// set before GetK2BGeneralSettings, Instance or any accessor can reach Get.
		/// </summary>
		static K2BGeneralSettings()
		{
			// Set before the holder is created, because Get reads this field to build the key;
			// this value is separate from the type-level Guid attribute.
			_GeneralSettingsObjectGUID = new System.Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			K2BGeneralSettings.instance = new K2BGeneralSettings.settings();
		}

		/// <summary>
		/// Every static accessor below goes through this property. They always act on the holder's
		/// instance, never on a model the caller names. Reading another model's settings needs
		/// GetK2BGeneralSettings and the instance methods GetPropertyValue and SetPropertyValue.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get
			{
				return K2BGeneralSettings.instance.Instance;
			}
		}

		/// <summary>
		/// Reads and writes through the DefaultUxConfigurationProperty helper instead of a string
		/// key. ExtendObjectPropertyDefinition adds that helper's PropertyDefinition, which gives
		/// this accessor its definition.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get
			{
				return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// The key is TransactionDescriptionsLayout, plural, unlike the accessor's name; it must
		/// match the definition exactly. The definition is typed string with the standard values
		/// Left and Top. So the setter stores value.ToString(), and the getter converts the string
		/// back with Property&lt;DescriptionLayoutValue&gt;.ConvertTo.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get
			{
				return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same string round trip as the transaction layout, but under the key
		/// FiltersDescriptionsLayout. That definition also has a Left/Top list and a
		/// per-UX-configuration default.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// The definition is typed bool with default true, so the setter passes the bool as is,
		/// with no ToString as in the layout setters. The getter still runs the stored value
		/// through ConvertTo.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get
			{
				return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// The definition is typed with this enum, so the value is stored directly. The
		/// definition's default is null, and GridActionsVisibilityResolver is attached to it.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get
			{
				return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Bool key whose definition defaults to false; the getter converts through
		/// Property&lt;bool&gt;.ConvertTo like IncludeGenericFilter.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get
			{
				return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Goes through the GeneratePanelTitlesProperty helper. ExtendObjectPropertyDefinition adds
		/// that helper's definition, after giving it a resource description.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get
			{
				return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			set
			{
				GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Uses the generic GetPropertyValue&lt;KBObjectReference&gt; rather than ConvertTo. The
		/// definition's default is null, so the getter can return null before the ImageResolver
		/// fills a value.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		/// <summary>
		/// Looks up the referenced object in the Instance's model by its EntityKey and returns that
		/// object's Name. It has two preconditions: CollapsibleOpenImage must hold a reference,
		/// because .EntityKey is read without a null check, and the object must load, because .Name
		/// is read straight from the result.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;
			}
		}

		/// <summary>
		/// Plain string key; the definition's default is LanviRaTable_CollapsedComponentContainer.
		/// ComponentContainerClass and ComponentIconClass below follow the same pattern with their
		/// own defaults.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}

		/// <summary>
		/// Default LanviRaTable_ComponentContainer, registered under General\Appearance alongside
		/// the collapsed variant.
		/// </summary>
		public static string ComponentContainerClass
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}

		/// <summary>
		/// Default LanviRaImage_ComponentIcon; same getter and setter shape as the two container
		/// class accessors.
		/// </summary>
		public static string ComponentIconClass
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage. Its definition also starts null and is restricted
		/// by ImageRestriction, and its resolver is given LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		/// <summary>
		/// Same two preconditions as CollapsibleOpenImageName: CollapsibleCollapseImage must be
		/// non-null, and the referenced object must load from the Instance's model.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Version GetLanviRaVersion()
		{
			// Reads the first AssemblyInformationalVersionAttribute on this type's assembly and
			// parses its text with the Version constructor. Indexing [0] throws when the assembly
			// has no such attribute. The Version constructor accepts only two to four
			// dot-separated numbers, so text such as 1.2.3-beta throws a FormatException.
			Version version = new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
			return version;
		}

		/// <summary>
		/// Builds the property list for this object type. Each block creates a PropDefinition, sets
		/// display text, attributes and resolvers, and then adds it; every later Add appends to
		/// propDefinition. Most calls follow the pattern name, type, backslash path, description,
		/// default; some omit the default or pass null as the path. Renaming a key here means
		/// renaming every string that reads it, including the static accessors and the resolvers
		/// that name another property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			PropDefinition propDef;
			KBObjectReferenceSettingsAttribute procedureReference;
			KBObjectReferenceSettingsAttribute themeReference;
			KBObjectReferenceSettingsAttribute imageReference;
			KBObjectReferenceSettingsAttribute dataSelectorReference;
			KBObjectReference defaultTheme;
			string multipleFiltersCategory;

			// Must stay first: the base call registers the inherited definitions, including Name
			// and Description, which the last two lines of this method look up.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// The helper's PropertyDefinition is given a resource description before being added,
			// unlike DefaultUx and ResponsiveWebTheme, which are added unchanged.
			propDef = GeneratePanelTitlesProperty.PropertyDefinition;
			propDef.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(propDef);

			// Uses the five-argument form with a null path; the fourth argument repeats the key as
			// text and the default is false. The Description assignment then supplies the shown
			// text from resources.
			propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			propDef.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(propDef);

			// The default is null, so the enum value comes from GridActionsVisibilityResolver when
			// nothing is stored.
			propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			propDef.Resolvers.Add(new GridActionsVisibilityResolver());
			propDef.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(propDef);

			// The DisplayName differs from the key, so code must use
			// GenerateAutoLinksInTransaction while the user sees Generate Autolinks In
			// Transactions.
			propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			propDef.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(propDef);

			// This four-argument form gives no default. BasicValuesResolver offers the Left and
			// Top list. UXConfigurationDefaultResolver takes one value per UX configuration, here
			// Top in one and Left in the other two. The FiltersDescriptionsLayout block repeats
			// this exact setup.
			propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// A null default means no image until ImageResolver supplies "LanviRaComponentOpen".
			// ImageRestriction replaces the whole Attributes array, so any attribute set before it
			// is lost.
			propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(propDef);

			// Same setup as CollapsibleOpenImage: a null default, ImageRestriction before the
			// resolver, and ImageResolver, here named LanviRaComponentCollapse.
			propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			propDef.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(propDef);

			// The three appearance class names are plain string defaults with no resolver, so they
			// stay fixed regardless of UX configuration.
			propDef = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			propDef.DisplayName = "Component Icon Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			propDef.DisplayName = "Component Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			propDef.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(propDef);

			// Unlike the later Filters entries, this path has no leading backslash; the path text
			// is passed through unchanged.
			propDef = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			propDef.DisplayName = "Generate Date Filters";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			propDef.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(propDef);

			// The default is left out and the label comes from LanguageStringResolver. Its three
			// arguments follow the Spanish, English, Portuguese order shown by the date range
			// resources near the end of this method.
			propDef = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			propDef.DisplayName = "Label Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			propDef.DisplayName = "Label Date To";
			propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(propDef);

			// The default is expression text, ServerDate() - 30, stored as a string; nothing in
			// this method evaluates it. DefaultDateTo below stores ServerDate() the same way.
			propDef = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			propDef.DisplayName = "Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			propDef.DisplayName = "Default Date To";
			propDefinition.Add(propDef);

			// The default Right is one of the two listed values, Right and Bottom, so a fresh
			// object already holds an allowed value.
			propDef = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			propDef.DisplayName = "Search Button Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(propDef);

			// A template with two placeholders. If <attName> becomes CustomerName and <varName>
			// becomes Search, the text reads CustomerName like &Search. The description calls it
			// the default filter condition.
			propDef = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			propDef.DisplayName = "String Search";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			propDef.DisplayName = "Descriptions Layout";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(propDef);

			// Only Procedure objects can be chosen. Unlike the image references, this one declares
			// no references and allows None, while a missing object is still refused. The default
			// is null and DefaultSummaryGeneratorResolver is attached.
			propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			propDef.DisplayName = "Default Summary Generator";
			propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			procedureReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			procedureReference.DeclareReferences = ReferenceType.None;
			procedureReference.AllowNone = true;
			procedureReference.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { procedureReference };
			propDefinition.Add(propDef);

			// Typed with the enum and defaulting to its Tags member; no resolver or DisplayName is
			// set.
			propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(propDef);

			// The default is a name, K2BT_FilterSummaryEmptyState, stored as a plain string like
			// the other K2BT_ message defaults in this method.
			propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			propDef.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(propDef);

			// This is the key read by the static IncludeGenericFilter accessor; its default is
			// true.
			propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			propDef.DisplayName = "Include Generic Filter";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			propDef.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			propDef.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(propDef);

			// The default is a new, empty KBObjectReference rather than null. The attribute
			// refuses None and missing objects, allows only Theme objects and declares no
			// references, and DefaultThemeResolver is attached.
			defaultTheme = new KBObjectReference();
			propDef = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
			propDef.Resolvers.Add(new DefaultThemeResolver());
			propDef.DisplayName = "WebTheme";
			themeReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			themeReference.DeclareReferences = ReferenceType.None;
			themeReference.AllowNone = false;
			themeReference.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { themeReference };
			propDefinition.Add(propDef);

			// Added exactly as the helper supplies it, with no local changes to description,
			// resolvers or attributes.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			propDef = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			propDef.DisplayName = "Set Object Theme";
			propDefinition.Add(propDef);

			// The helper definition read and written by the static DefaultUXConfiguration
			// accessor.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Typed with the WebUserExperience_Enum from the MODEL namespace and given no default;
			// DefaultWebUserExperienceResolver is attached. GetSmoothUXValue reads this same key.
			propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			propDef.DisplayName = "Web User Experience";
			propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(propDef);

			// Gets an InvisibleResolver, the same resolver used to hide Name and Description,
			// while keeping its default of true.
			propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			propDef.Resolvers.Add(new InvisibleResolver());
			propDef.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			propDef.DisplayName = "OrderedBy";
			propDefinition.Add(propDef);

			// The default is null, so the tooltip text comes from LanguageStringResolver.
			// FreeStyleLevelHeaderTitle below uses identical texts.
			propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			propDef.DisplayName = "GridLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			propDef.DisplayName = "FreeStyleLevelHeaderTitle";
			propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(propDef);

			// Uses the three-argument form without a default. The image attribute matches
			// ImageRestriction setting for setting but is written inline, so a change to
			// ImageRestriction does not reach it. DefaultSelectActionInComboImageResolver is
			// attached.
			propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			propDef.DisplayName = "SelectActionInComboImage";
			imageReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReference.DeclareReferences = ReferenceType.Hard;
			imageReference.SelfExclude = true;
			imageReference.AllowNone = false;
			imageReference.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { imageReference };
			propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			propDef.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(propDef);

			// The definition's default is false, and the resolver gives false, false, true per UX
			// configuration, so exactly one configuration turns it on.
			propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			propDef.DisplayName = "Add Start/End Captions In Combo Actions";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(propDef);

			// The default AllSelectedRows is one of the two listed values, OnlyVisibleRows and
			// AllSelectedRows.
			propDef = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			propDef.DisplayName = "RowSelectionScope";
			propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			propDef.Resolvers.Add(new BasicValuesResolver(new string[]
			{
				"OnlyVisibleRows",
				"AllSelectedRows"
			}));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			propDef.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			propDef.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			propDef.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			propDef.DisplayName = "ConfirmMessage";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			propDef.DisplayName = "ConfirmOK";
			propDefinition.Add(propDef);

			// The default is null, and the resolver holds one class per UX configuration: the
			// first two share LanviRaButton_MainAction_Confirm, the third gets Button_Confirm.
			propDef = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			propDef.DisplayName = "ConfirmOKClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			propDef.DisplayName = "ConfirmCancel";
			propDefinition.Add(propDef);

			// Three per-configuration values again. This time the first two differ,
			// Button_Standard and LanviRaButton_GreyAction, and the third matches ConfirmOKClass's
			// third value.
			propDef = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			propDef.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(propDef);

			// PopUpHeight and PopUpWidth below are plain int defaults, 430 and 650, with no
			// resolver or list of allowed values.
			propDef = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			propDef.DisplayName = "PopUpHeight";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			propDef.DisplayName = "PopUpWidth";
			propDefinition.Add(propDef);

			// The definition's default is false while the resolver gives true, true, false.
			// ExecuteComboActionOnClick below has the same resolver values but a definition
			// default of true.
			propDef = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			propDef.DisplayName = "Hide Search Button";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			propDef.DisplayName = "Execute Combo Action On Click";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			propDef.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(propDef);

			// Each run of this method builds a new Font in the generic monospace family. Sizes are
			// in points because no unit is given: 26 bold here, 20 bold for NotAuthorized, and 8,
			// bold or regular, for the other four. FontEditor and FontConverter let the value be
			// edited as a font and turned into text.
			propDef = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Title Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "NotAuthorized Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Desc Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Filter Field Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Columns Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			propDef.DisplayName = "Row Field Font";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			propDef.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			propDef.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			propDef.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			propDef.DisplayName = "UseBaseTrn";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			propDef.DisplayName = "NoResultsLabel";
			propDefinition.Add(propDef);

			// The description is taken from a resource string, while the default is the name
			// K2BT_RecordCountCaption.
			propDef = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			propDef.DisplayName = "RecordCountCaption";
			propDefinition.Add(propDef);

			// One comma-separated string with no spaces, holding ten class names; it is stored as
			// text, not as a list.
			propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			propDef.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			propDef.DisplayName = "ShowActionsOnlyIfAvailable";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			propDef.DisplayName = "UseGenexusPaging";
			propDefinition.Add(propDef);

			// Only DataSelector objects are allowed. It declares hard references, excludes itself,
			// and refuses None and missing objects; no default or resolver is given.
			propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			propDef.DisplayName = "UniversalDefaultDataSelector";
			dataSelectorReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorReference.DeclareReferences = ReferenceType.Hard;
			dataSelectorReference.SelfExclude = true;
			dataSelectorReference.AllowNone = false;
			dataSelectorReference.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { dataSelectorReference };
			propDefinition.Add(propDef);

			// The enum default is ResetFilters. IncludeCleanFiltersAction below decides, with
			// default false, whether the action is generated at all.
			propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			propDef.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			propDef.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			propDef.DisplayName = "GenerateMessageQueueDisplayCode";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Key UseNewPagination, display name UsePaginationBar; code must use the key. The
			// resolver gives true, true, false per UX configuration.
			propDef = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDef.DisplayName = "UsePaginationBar";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			// PaginationBarVisibleResolver ties whether this caption shows to the pagination bar.
			// The default is the HTML entity "&laquo;".
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDef.DisplayName = "Page Previous Caption";
			propDefinition.Add(propDef);

			// Shares PaginationBarVisibleResolver with PageLastCaption above; its default is the
			// HTML entity &raquo;.
			propDef = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			propDef.DisplayName = "Page Next Caption";
			propDef.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(propDef);

			// This Grid entry sits among Responsive Web Design entries; the path argument alone
			// decides its group, not where the block sits in the method.
			propDef = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			propDef.DisplayName = "RowsPerPage";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			propDef.DisplayName = "PersistSelectedRows";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			propDef.DisplayName = "CheckBox Column Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			propDef.DisplayName = "Check All Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			propDef.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(propDef);

			// The resolver gives true, true, false, matching the definition's true default in two
			// of the three UX configurations.
			propDef = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			propDef.DisplayName = "GenerateGridSettings";
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(propDef);

			// Four-argument form with no default; the label value comes from
			// GridSettingsLabelresolver, whose name is used as it stands.
			propDef = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			propDef.DisplayName = "GridSettingsLabel";
			propDef.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			propDef.DisplayName = "GridSettingsExpandSymbol";
			// The expand symbol is an HTML entity, "&#x25BC;", in one UX configuration and empty
			// in the other two.
			propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(propDef);

			// The default is set through DefaultValue after a four-argument construction instead
			// of as a constructor argument. Several Advanced Filters class names below get their
			// defaults the same way.
			propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			propDef.DisplayName = "No Skip Responsive Sizes Default";
			propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(propDef);

			// Grid\Advanced Filters and the later Grid, Labels and Filters paths do not begin with
			// General, unlike most earlier entries.
			propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			propDef.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(propDef);

			// Default OpenIfInUse, with CollapsibleAdvancedFiltersStartStateVisibleResolver
			// attached; the resolver takes no constructor arguments here.
			propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			propDef.DisplayName = "Collapsible Advanced Filters Start State";
			propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(propDef);

			// A null fourth argument, so no description text, with the default name
			// K2BT_AdvancedFiltersTitle.
			propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			propDef.DisplayName = "Advanced Filters Title";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			propDef.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(propDef);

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

			propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// No default and no resolver. A fresh attribute is built into the reused
			// imageReference variable, so this definition does not share an attribute object with
			// SelectActionInComboImage or RemoveFilterActionImage.
			propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReference.DeclareReferences = ReferenceType.Hard;
			imageReference.SelfExclude = true;
			imageReference.AllowNone = false;
			imageReference.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { imageReference };
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(propDef);

			// Only a resolver is given, AddFilterActionAlternateTextResolver, with no default.
			propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			// Same inline image settings as AddFilterActionImage, plus
			// RemoveFilterActionImageDefaultResolver to supply a value.
			propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageReference = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReference.DeclareReferences = ReferenceType.Hard;
			imageReference.SelfExclude = true;
			imageReference.AllowNone = false;
			imageReference.AllowMissingObject = false;
			propDef.Attributes = new Attribute[] { imageReference };
			propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			propDef.DefaultValue = "Image_Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(propDef);

			// Reused as the path for every block until its reassignment to TagsCollection. Moving
			// a block across that reassignment moves the property to the other group.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// An int default of 3, with the display name Summary Max Visible Items.
			propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
			propDef.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
			propDef.DisplayName = "Allow Search In List";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
			propDef.DisplayName = "Search In List Invite Message";
			propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
			propDef.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(propDef);

			// Restricted with ImageRestriction and given no resolver. Its key is named by string
			// in the resolver on MultipleFilterGenerateClearSelectionActionAlternateText, so the
			// two spellings must stay identical.
			propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			propDef.DisplayName = "Clear Selection Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			propDef.DisplayName = "Clear Selection Action Alternate Text";
			// ObjectReferenceNotNullVisibleResolver names the clear-selection image property by
			// its exact key. Renaming that property without changing this string breaks the link.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
			propDef.DisplayName = "Expand Label Caption";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
			propDef.DisplayName = "Table Filter Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			propDef.DisplayName = "Combo Title Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
			propDef.DisplayName = "List Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
			propDef.DisplayName = "List Filter Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			// A null default; no class is supplied for this container unless a value is stored.
			propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", null);
			propDef.DisplayName = "Table Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
			propDef.DisplayName = "Label Item To Select Class";
			propDefinition.Add(propDef);

			// Every definition added after this line falls under the TagsCollection path instead
			// of MultipleCombo.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
			propDef.DisplayName = "Filter Invite Message";
			propDefinition.Add(propDef);

			// An int default of 2, displayed as Tags Columns.
			propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
			propDef.DisplayName = "Tags Columns";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(propDef);

			// A null default restricted by ImageRestriction.
			// AddMultipleFilterTagsActionAlternateText names this key in its resolver.
			propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			propDef.DisplayName = "Add Tag Action Image";
			ImageRestriction(propDef);
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			propDef.DisplayName = "Add Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
			propDef.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
			propDef.DisplayName = "Add Tag Action AlternateText";
			// Names AddMultipleFilterTagsActionImage, the key registered a few blocks above.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
			propDef.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(propDef);

			// Uses DefaultImageResolver with K2BActionTagRemove. This is a different resolver type
			// from the ImageResolver used for the two collapsible images.
			propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
			propDef.DisplayName = "Remove Tag Action Image";
			ImageRestriction(propDef);
			propDef.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
			propDef.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			propDef.DisplayName = "Remove Tag Action AlternateText";
			// Names RemoveMultipleFilterTagsActionImage, the remove-tag image key registered
			// above.
			propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(propDef);

			// The default holds two space-separated class names in one string.
			propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			propDef.DisplayName = "Table Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", null);
			propDef.DisplayName = "Table Grid Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
			propDef.DisplayName = "Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
			propDef.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", null);
			propDef.DisplayName = "Table All Items Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
			propDef.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
			propDef.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
			propDef.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			propDef.DisplayName = "Items To Select Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
			propDef.DisplayName = "Tags Variable Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			propDef.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(propDef);

			// The editor is named by a full type-name string, so the compiler does not check it;
			// renaming that editor type means updating this text. The language resolver takes the
			// Spanish, English and Portuguese resource sets in that order.
			propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			propDef.DisplayName = "Default Semantic Date Ranges";
			propDef.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			propDef.DisplayName = "Main Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			propDef.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			propDef.DisplayName = "Separator Class";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			propDef.DisplayName = "Separator Text";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			propDef.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(propDef);

			// Expression text again, serverdate() - 30 here and servernow() for the To date below,
			// kept as strings.
			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			propDef.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			propDef.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(propDef);

			// The Description assigned next replaces whatever the constructor's fourth argument
			// set. The default is OneField.
			propDef = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			propDef.DisplayName = "Manual Input Type";
			propDef.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(propDef);

			propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(propDef);

			// The key is ActivateSortablePropery; any reader must use this exact spelling.
			// ActivateSortablePropertyVisibleResolver is attached.
			propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
			propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(propDef);

			// The Labels path stands alone, outside both General and Grid. The default is the name
			// GXM_Yes.
			propDef = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(propDef);

			// The key is CheckBoxUnchedkedDescription; readers must match this spelling. The
			// default is GXM_No.
			propDef = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(propDef);

			// Per its own description, <AttDescription> is replaced with the attribute's
			// description, so an attribute described as Price fills the caption in place of that
			// placeholder. The five caption pairs below follow the same form.
			propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(propDef);

			propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(propDef);

			// The path, description and default are all empty or absent; the value comes only from
			// GenerateListProgramsResolver.
			propDef = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			propDef.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(propDef);

			// If <attName> becomes Name and <varName> becomes Search, this reads Name like "%" +
			// &Search + "%". That puts % on both sides of the variable, where StringSearch
			// compares with the bare variable.
			propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(propDef);

			// Name and Description come from the base definitions. These two lines rely on the
			// base call at the top, and they attach an InvisibleResolver to each.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Reads WebUserExperience as the WebUserExperience_Enum from the WBP namespace. It returns
		/// SMOOTH only for Smooth and COMPATIBLE for every other value, including the default when
		/// nothing is stored.
		/// </summary>
		public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
				return "SMOOTH";
			return "COMPATIBLE";
		}

		/// <summary>
		/// True exactly when GetSmoothUXValue returns SMOOTH, so both methods share one rule.
		/// </summary>
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Replaces the definition's whole Attributes array with one image attribute: hard
		/// references, self-excluded, no None, no missing object. Each call creates its own
		/// attribute, so no two definitions share one. A resolver added afterwards is unaffected,
		/// because resolvers are a separate collection.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute referenceAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			referenceAttribute.DeclareReferences = ReferenceType.Hard;
			referenceAttribute.SelfExclude = true;
			referenceAttribute.AllowNone = false;
			referenceAttribute.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { referenceAttribute };
		}

		/// <summary>
		/// Assigned only in the static constructor; GetK2BGeneralSettings, InstanceCache and
		/// Instance all read it.
		/// </summary>
		static private K2BGeneralSettings.settings instance;
		/// <summary>
		/// Identifies the stored settings object for KBObject.GetKey and the Guid comparison in
		/// Get. It is set in the static constructor and is a different value from the type-level
		/// Guid attribute.
		/// </summary>
		static private Guid _GeneralSettingsObjectGUID;
	}
}
