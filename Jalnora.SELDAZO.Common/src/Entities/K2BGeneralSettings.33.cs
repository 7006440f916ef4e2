/*
 * Keeps the knowledge-base-wide K2B general settings as one KBObject per model. The nested
 * settings class finds that object by a fixed GUID. It builds a new object when none is found, and
 * it restamps the GUID on a found object and saves it when the GUIDs differ.
 * ExtendObjectPropertyDefinition declares every setting as a PropDefinition with a category path,
 * a default and optional resolvers or reference restrictions. The static typed properties read and
 * write some of those settings by name against the current model's instance, so each of those
 * names must match a definition declared in that method.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Design;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings",
                        ObjectTypeFlags.ExcludeAPI |
                        ObjectTypeFlags.ExcludeFindOperation |
                        ObjectTypeFlags.ExcludeFromPatternSite |
                        ObjectTypeFlags.ExcludeSearch)]

	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Fixed identifier for the settings object. settings.Get uses it both to look up the
		/// object's key in a model and to overwrite the Guid of a found object whose Guid differs,
		/// so changing it stops every existing model's settings from being found by that lookup.
		/// </summary>
		static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Exposes the shared SingleInstanceObject helper itself, for callers that need more than
		/// the Instance or Get members used in this class.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return instance; }
		}
		/// <summary>
		/// Settings object for the current model, as returned by the helper's Instance member. All
		/// static setting properties below read and write through this property, so they never
		/// touch another model's settings.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The helper's Instance member is not overridden in this class, so how it picks
				// and holds the object is outside this code. Only Get, below, is defined here.
				return instance.Instance;
			}
		}

		/// <summary>
		/// Returns the settings for any model. The current model goes through Instance, and any
		/// other model goes through settings.Get, which looks the object up again on each call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			// Equality with the context's model chooses the shared Instance path. If the models
			// differ, even for the same knowledge base, the lookup path below is taken instead.
			if (model == Context.Model)
				return K2BGeneralSettings.Instance;
			// For a model with no stored settings this returns a new, unsaved object built by Get,
			// not null.
			return instance.Get(model); 
		}
		/// <summary>
		/// Static helper created at type initialization. Get reads the GUID field only when it is
		/// called, so the order of these two static initializers does not matter.
		/// </summary>
		static settings instance = new K2BGeneralSettings.settings();


		#region Public Properties
		/// <summary>
		/// Default user experience configuration.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			// Reads through the DefaultUxConfigurationProperty helper, which also supplies the
			// definition registered in ExtendObjectPropertyDefinition. Accessor and declaration
			// therefore share one name. The cast throws if the stored value is not a
			// DefaultUXConfiguration.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (DefaultUXConfiguration)DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			// Writes into the current model's instance only. Nothing in this class saves the
			// object as part of the write.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Indicates the layout for the transaction descriptions.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			// The stored key is "TransactionDescriptionsLayout", with a plural word, which differs
			// from this property's name. The value is kept as a string and converted back to the
			// enum on read.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			// Stores the enum member's name as text, because the definition declares a string type
			// limited to Left and Top. The enum's member names must stay spelled like those listed
			// values for the round trip to work.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Indicates the layout for the filters descriptions.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			// Same string-to-enum round trip as the transaction layout, but under the
			// "FiltersDescriptionsLayout" key declared in the filters category.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			// Writes the enum name as text, as the transaction layout setter does. A member name
			// outside Left and Top would be stored as is by this setter.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Indicates if the generic filter should be included by default.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			// Converts the stored object with Property<bool>.ConvertTo instead of a cast, so the
			// conversion rules for stored values belong to that helper.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
			// Unlike the layout setters, the boolean is stored as a value, not as text.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Indicates if the grid must contain scopable actions at each row, or general actions.
		/// <see cref="GridActionsVisibility"/>
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			// The key and the enum type share the name GridActionsVisibility. The declared
			// definition has a null default, and its value is left to
			// GridActionsVisibilityResolver.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
			// Stores the enum value directly, matching the definition's declared type
			// GridActionsVisibility.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}
		
		/// <summary>
		/// Indicates if it is necessary to generate a textblock with the record count.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			// Declared with a default of false and no resolver, so the definition's default is
			// that false.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			// Writes the boolean into the current model's settings instance.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Indicates if K2B Tools must generate collapsible panels with title.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			// Read through the GeneratePanelTitlesProperty helper, whose PropertyDefinition is the
			// one registered first in ExtendObjectPropertyDefinition. The cast to bool throws if
			// the stored value is not a boolean.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (bool)GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			// The setter goes through the same helper as the getter, so both sides use one
			// property name.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Reference of the image that must be used in collapsible components as the "Open" image.
		/// </summary>
        public static KBObjectReference CollapsibleOpenImage
		{
			// Uses the typed GetPropertyValue overload rather than Property<T>.ConvertTo. The
			// definition's default is null, with ImageResolver("LanviRaComponentOpen") attached.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			// Stores the reference as given. A null reference is accepted here, but it makes
			// CollapsibleOpenImageName throw.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Name of the image that must be used in collapsible components as the "Open" image.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			// Resolves the stored reference to an object in the current model and returns its
			// name. If the reference itself is null, reading EntityKey throws.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}

        /// <summary>
        /// Class that must be assigned or inherited by components when toggled to the collapsed state.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            // Plain string setting whose declared default is
            // "LanviRaTable_CollapsedComponentContainer".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            // Writes the class string as given. This setter does not check whether the class
            // exists in any theme.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        /// <summary>
        /// Class that must be assigned or inherited by components.
        /// </summary>
        public static string ComponentContainerClass
        {
            // Plain string setting whose declared default is "LanviRaTable_ComponentContainer".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
            // Writes the container class into the current model's instance.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        /// <summary>
        /// Class that must be assigned or inherited by component icons.
        /// </summary>
        public static string ComponentIconClass
        {
            // Plain string setting whose declared default is "LanviRaImage_ComponentIcon".
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
            // Writes the icon class into the current model's instance.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Reference of the image that must be used in collapsible components as the "Collapse" image.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
		{
			// Same access pattern as CollapsibleOpenImage, with the default coming from
			// ImageResolver("LanviRaComponentCollapse").
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			// Stores the collapse image reference. It is limited to image objects by
			// ImageRestriction in the definition.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Name of the image that must be used in collapsible components as the "Collapse" image.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			// Same lookup as CollapsibleOpenImageName, so a null CollapsibleCollapseImage
			// reference throws on the EntityKey access.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Builds a Version from the assembly's informational version attribute. It indexes element
		/// 0, so an assembly without that attribute raises IndexOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			// Version parsing accepts only numeric components. For example "4.2.1" parses, while
			// "4.2.1-beta" throws FormatException, and a null result of the "as" cast throws
			// NullReferenceException.
			return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as
			AssemblyInformationalVersionAttribute).InformationalVersion);
		}
		#endregion

		/// <summary>
		/// Declares every setting this object exposes. Blocks run top to bottom and each adds one
		/// or more definitions. The final block hides Name and Description, which this method never
		/// adds, so it depends on the base call having run first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Must stay first. It fills propDefinition with the inherited definitions, which the
			// last block of this method looks up by name.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// A single local reused for every definition. Each block assigns a new PropDefinition
			// to it and must finish configuring it before the next assignment, or the change lands
			// on the wrong definition.
			PropDefinition p;

			#region Generate Panel Titles
			{
				// Taken from the same helper that the static GeneratePanelTitles property reads
				// and writes, so accessor and definition cannot drift apart.
				p = GeneratePanelTitlesProperty.PropertyDefinition;
				// The description comes from the Messages resources, not a literal as most later
				// definitions use.
				p.Description = Messages.GeneratePanelTitlesPropertyDescription;
				propDefinition.Add(p);
			}
			#endregion

			#region Generate Record Count Textblock
			{
				// Declared without a category path (null), with a default of false.
				p = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
				p.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
				propDefinition.Add(p);
			}
			#endregion

			#region Grid Actions Visibility
			{
				// A null default, so GridActionsVisibilityResolver, added next, supplies the value
				// shown for this setting.
				p = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
				p.Resolvers.Add(new GridActionsVisibilityResolver());
				p.Description = Messages.GridActionsVisibilityPropertyDescription;
				propDefinition.Add(p);
			}
			#endregion

			// GenerateGridRowSettingsSlot
			{
				// First use of the "General\\Transaction" path. Later blocks use both forms of
				// category path, with and without a leading backslash.
				p = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
				propDefinition.Add(p);
			}

			// GenerateAutoLinksInTransaction
			{
				// Defaults to true. The display name on the next line differs from the internal
				// name, so code must look it up by "GenerateAutoLinksInTransaction".
				p = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
				p.DisplayName = "Generate Autolinks In Transactions";
				propDefinition.Add(p);
			}

			// TransactionDescriptionsLayout
			{
				// String-typed layout setting with no default argument. Its starting value depends
				// on the resolvers added below.
				p = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
				p.DisplayName = "Descriptions Layout";
				// The converter is named by its assembly-qualified type name string, so a rename
				// of StandardValuesConverter is not caught by the compiler at this call.
				p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
				// Lists Left and Top as the values for this string property, the same pair used
				// for the filters layout.
				p.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
				// Given three candidate defaults, "Top", "Left" and "Left". Which one applies is
				// decided inside UXConfigurationDefaultResolver.
				p.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
				propDefinition.Add(p);
			}

			#region Collapsible Component's class and icons
			{
				// Reference to an image, with an empty description and a null default.
				// ImageRestriction and ImageResolver follow, in that order.
				p = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
				p.DisplayName = "Collapsible Component Open Image";
				// Replaces the definition's whole Attributes array with the image-only
				// restriction, so any attribute set earlier would be lost.
				ImageRestriction(p);
				// Supplies a default image by name for the reference, since the definition's own
				// default is null.
				p.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
				propDefinition.Add(p);

				// Mirrors the open-image definition with its own resolver name. Both are read by
				// the static Collapsible*Image properties.
				p = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
				p.DisplayName = "Collapsible Component Collapse Image";
				ImageRestriction(p);
				p.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
				propDefinition.Add(p);

				// The three class settings below have literal defaults and no resolvers, matching
				// the static string properties declared above.
				p = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
				p.DisplayName = "Component Icon Class";
				propDefinition.Add(p);

				p = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
				p.DisplayName = "Component Container Class";
				propDefinition.Add(p);

				p = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
				p.DisplayName = "Component Container Collapsed Class";
				propDefinition.Add(p);
			}
			#endregion

			#region Generate Date Filters
			{
				// Uses the "General\\Filters" path without a leading backslash, while the next
				// filter settings use "\\General\\Filters".
				p = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
				p.DisplayName = "Generate Date Filters";
				propDefinition.Add(p);
			}
			#endregion

			#region Generate DateTime Filters
			{
				// Boolean default true, declared next to the date filter switch with the same
				// pattern.
				p = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
				p.DisplayName = "Generate DateTime Filters";
				propDefinition.Add(p);
			}
			#endregion

			// Add Date From and Date To labels
			{
				// No literal default. The label text comes from the LanguageStringResolver on the
				// next line.
				p = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
				// The three strings are given in the same order as the Spanish, English and
				// Portuguese resources passed at the Default Semantic Date Ranges block.
				p.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
				p.DisplayName = "Label Date From";
				propDefinition.Add(p);

				// Same shape as LabelDateFrom, but here the resolver is added after the display
				// name. The order of these two assignments has no effect on the result.
				p = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
				p.DisplayName = "Label Date To";
				p.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
				propDefinition.Add(p);
			}

			#region Default Date From
			{
				// The default is expression text stored in a string property. This method does not
				// evaluate it.
				p = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
				p.DisplayName = "Default Date From";
				propDefinition.Add(p);
			}
			#endregion Default Date From

			#region Default Date To
			{
				// Companion expression text for the upper end of the default date range, also
				// stored without evaluation.
				p = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
				p.DisplayName = "Default Date To";
				propDefinition.Add(p);
			}
			#endregion Default Date To

			#region Search Layout
			{
				// Limited to "Right" and "Bottom" by the resolver below, with "Right" as the
				// literal default.
				p = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
				p.DisplayName = "Search Button Layout";
				p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
				p.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
				propDefinition.Add(p);
			}
			#endregion

			#region StringSearch
			{
				// The default filter template holds <attName> and <varName> placeholders. Unlike
				// GenericFilterStringSearchTemplate near the end, it has no "%" wrapping.
				p = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
				p.DisplayName = "String Search";
				propDefinition.Add(p);
			}
			#endregion

			//Descriptions Layout
			{
				// Declared in the filters category and read by the static FilterDescriptionLayout
				// property under this exact key.
				p = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
				p.DisplayName = "Descriptions Layout";
				p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
				p.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
				// Same three candidate defaults as the transaction layout, so both layouts start
				// out alike.
				p.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
				propDefinition.Add(p);
			}

			// Summary Generator
			{
				// Reference to a procedure, with a null default. DefaultSummaryGeneratorResolver
				// supplies the starting value.
				p = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
				p.DisplayName = "Default Summary Generator";
				p.Resolvers.Add(new DefaultSummaryGeneratorResolver());
				// Restricts the selectable objects to procedures through the ObjClass.Procedure
				// class identifier.
				KBObjectReferenceSettingsAttribute summaryGeneratorAtt = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
				// A hard reference, unlike the weak references used for images below. The theme
				// reference uses the hard kind as well.
				summaryGeneratorAtt.DeclareReferences = ReferenceType.Hard;
				// AllowNone is true only for this summary generator reference, so it is the one
				// reference in this method that may be left empty. The theme and image references
				// set it to false.
				summaryGeneratorAtt.AllowNone = true;
				summaryGeneratorAtt.AllowMissingObject = false;
				// Assigned as a fresh one-element array, replacing any earlier attributes on this
				// definition.
				p.Attributes = new System.Attribute[] { summaryGeneratorAtt };
				propDefinition.Add(p);
			}

			// Filter Summary
			{
				// Enum-typed setting whose default is the Tags member.
				p = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
				propDefinition.Add(p);

                // Defaults to a message key string, not literal display text, like most message
                // settings in this method.
                p = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
                p.DisplayName = "Filter Summary Empty State Message";
                propDefinition.Add(p);
            }

			#region Include Generic Filter
			{
				// The description states this value is used as the default for the same property
				// on Filter nodes. The static IncludeGenericFilter property reads it.
				p = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
				p.DisplayName = "Include Generic Filter";
				propDefinition.Add(p);
			}
			#endregion

			#region Generic Filter Invite Message
			{
				// Default for filter nodes' invite message, given as a key.
				p = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
				p.DisplayName = "Generic Filter Invite Message";
				propDefinition.Add(p);
			}
			#endregion

			#region Generic Filter Report Label
			{
				// Label used by Report and Export objects for the generic filter, defaulting to a
				// key string.
				p = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
				p.DisplayName = "Generic Filter Report Label";
				propDefinition.Add(p);
			}
			#endregion

            // Theme
            {
				// An empty reference object is the literal default. The DefaultThemeResolver added
				// below is what supplies a theme.
				KBObjectReference defaultTheme = new KBObjectReference();
				p = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
				// Resolver for the theme reference's value. The display name set next is
				// "WebTheme", not "Theme".
				p.Resolvers.Add(new DefaultThemeResolver());
				p.DisplayName = "WebTheme";
				// Limits the reference to Theme objects and declares it hard. AllowNone false
				// means an empty selection is not offered.
				KBObjectReferenceSettingsAttribute att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
				att.DeclareReferences = ReferenceType.Hard;
				att.AllowNone = false;
				att.AllowMissingObject = false;
				p.Attributes = new System.Attribute[] { att };
				propDefinition.Add(p);

				// The responsive theme definition comes prebuilt from its helper, the same way as
				// the UX configuration definition.
				propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);
			}

			// SetObjectTheme
			{
				// Boolean with default true, grouped under the theme category.
				p = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
				p.DisplayName = "Set Object Theme";
				propDefinition.Add(p);
			}

			#region Default UX Configuration
			{
				// Registers the definition that the static DefaultUXConfiguration property reads
				// through the same helper.
				propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);
			}
			#endregion

			// User Experience
			{
				// Declared with the MODEL WebUserExperience_Enum type. GetSmoothUXValue reads this
				// key with the WBP enum type.
				p = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
				p.DisplayName = "Web User Experience";
				// No literal default. DefaultWebUserExperienceResolver provides the value.
				p.Resolvers.Add(new DefaultWebUserExperienceResolver());
				propDefinition.Add(p);
			}

			//Descriptions Textfield
			{
				// Boolean defaulting to true, in the labels category.
				p = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
				p.DisplayName = "Use contextual title for descriptions";
				propDefinition.Add(p);
			}

			// Ordered By label
			{
				// Label key for the ordered-by caption, stored as a string default.
				p = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
				p.DisplayName = "OrderedBy";
				propDefinition.Add(p);
			}

			// Level header tooltips
			{
				// Null default, with the tooltip text supplied by the language resolver. The
				// FreeStyle variant below uses identical texts.
				p = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
				p.DisplayName = "GridLevelHeaderTitle";
				p.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
				propDefinition.Add(p);

				p = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
				p.DisplayName = "FreeStyleLevelHeaderTitle";
				p.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
				propDefinition.Add(p);
			}

			// General Actions
			{
				// Combo actions
				{
					// Image reference with no default argument.
					// DefaultSelectActionInComboImageResolver supplies the value.
					p = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
					p.DisplayName = "SelectActionInComboImage";
					KBObjectReferenceSettingsAttribute comboImageAtt = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
					// Weak reference with SelfExclude, the same settings ImageRestriction applies,
					// written out inline here.
					comboImageAtt.DeclareReferences = ReferenceType.Weak;
					comboImageAtt.SelfExclude = true;
					comboImageAtt.AllowNone = false;
					comboImageAtt.AllowMissingObject = false;
					p.Attributes = new System.Attribute[] { comboImageAtt };
					p.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
					propDefinition.Add(p);

					// Tooltip for the combo action selector, given as a key.
					p = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
					p.DisplayName = "SelectActionInComboTooltip";
					propDefinition.Add(p);

					// Literal default false, plus three candidate defaults from the resolver
					// below, where only the last is true.
					p = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
					p.DisplayName = "Add Start/End Captions In Combo Actions";
					p.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
					propDefinition.Add(p);
				}

				// Row selection scope
				{
					// Limited to the two values listed below, with "AllSelectedRows" as the
					// literal default.
					p = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
					p.DisplayName = "RowSelectionScope";
					p.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
					p.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
					propDefinition.Add(p);
				}

				//Error Messages
				{
					// Error message keys for zero or several selected rows. The next definition
					// covers the no-rows case.
					p = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
					p.DisplayName = "ErrorMoreThanOneRowSelected";
					propDefinition.Add(p);

					p = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
					p.DisplayName = "ErrorNoneRowsSelected";
					propDefinition.Add(p);
				}

				// Default action refresh value
				{
					// Boolean default true for whether actions refresh the grid by default.
					p = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
					p.DisplayName = "Default Action Refresh Grid Value";
					propDefinition.Add(p);
				}

				// Main ConfirmMessage
				{
					// Unlike ConfirmOK and ConfirmCancel, this default carries its own
					// double-quote characters, so the stored text is the quoted key.
					p = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
					p.DisplayName = "ConfirmMessage";
					propDefinition.Add(p);
				}

				// Confirm OK
				{
					// Caption key for the confirm button. Its class follows with a null default
					// and a UX-dependent resolver.
					p = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
					p.DisplayName = "ConfirmOK";
					propDefinition.Add(p);
					p = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
					// Three candidate class names. The first two are the same, and the third
					// differs.
					p.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
					p.DisplayName = "ConfirmOKClass";
					propDefinition.Add(p);
				}

				// Confirm Cancel
				{
					// Same pattern as ConfirmOK: a caption key, then a class setting supplied by
					// the resolver.
					p = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
					p.DisplayName = "ConfirmCancel";
					propDefinition.Add(p);
					p = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
					// Three candidate classes for the cancel button. The third is
					// "Button_Confirm", the same class as the confirm button's third candidate.
					p.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
					p.DisplayName = "ConfirmCancelClass";
					propDefinition.Add(p);
				}

				// Pop up
				{
					// Three independent pop-up settings. Nothing here ties the integer sizes to
					// the Autoresize flag.
					p = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
					propDefinition.Add(p);
					// Integer sizes stored as int values, 430 for height and 650 for width.
					p = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
					p.DisplayName = "PopUpHeight";
					propDefinition.Add(p);
					p = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
					p.DisplayName = "PopUpWidth";
					propDefinition.Add(p);
				}

				// Hide Search Button
				{
					// Literal default false, but the resolver's first two candidates are true, so
					// the value shown can differ from false.
					p = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
					p.DisplayName = "Hide Search Button";
					p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
					propDefinition.Add(p);
				}

				// Execute combo action on click
				{
					// Literal default true, with the same three resolver candidates as
					// HideSearchButton.
					p = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
					p.DisplayName = "Execute Combo Action On Click";
					p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
					propDefinition.Add(p);
				}

				// Image Column
				{
					// Integer default 20 for the image action column width.
					p = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
					p.DisplayName = "ImageActionColumnWidth";
					propDefinition.Add(p);
				}
			}

			// Report
			{
				// Each call builds new Font objects as defaults. They use the generic monospace
				// family with bold or regular styles, and the size argument to the Font
				// constructor is in points.
				p = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
				p.DisplayName = "Title Font";
				propDefinition.Add(p);

				// Same editor and converter types as the title font. Only the size differs.
				p = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
				p.DisplayName = "NotAuthorized Font";
				propDefinition.Add(p);

				// Filter description font at 8 points, bold. The filter field font below is the
				// same size without bold.
				p = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
				p.DisplayName = "Filter Desc Font";
				propDefinition.Add(p);

				// Regular style, built with the two-argument Font constructor.
				p = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
				p.DisplayName = "Filter Field Font";
				propDefinition.Add(p);

				// Column headers use the bold 8-point font. Row fields below use the regular one.
				p = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
				p.DisplayName = "Columns Font";
				propDefinition.Add(p);

				// Last of the six report fonts, all sharing FontEditor and FontConverter.
				p = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
				p.DisplayName = "Row Field Font";
				propDefinition.Add(p);

				// Message key for a report the user is not authorized to view, under the report
				// label subcategory.
				p = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
				p.DisplayName = "NotAuthorizedToViewReport";
				propDefinition.Add(p);

				// Integer spacing between report columns, defaulting to 8.
				p = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
				p.DisplayName = "SpaceBetweenColumns";
				propDefinition.Add(p);
			}

			// SetPermissionPrefixInAllObjects
			{
				// The two security switches both default to true and are declared independently.
				p = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
				p.DisplayName = "SetPermissionPrefixInAllObjects";
				propDefinition.Add(p);
			}

			// EntitySecurityNameAsPermissionPrefix
			{
				// Boolean default true, in the same security category.
				p = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
				p.DisplayName = "EntitySecurityNameAsPermissionPrefix";
				propDefinition.Add(p);
			}

			//General Grid
			{
				// Boolean default true for using the base transaction when generating grid
				// objects.
				p = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
				p.DisplayName = "UseBaseTrn";
				propDefinition.Add(p);

				//General Headers Label
				{
					// Label key shown when a grid has no results.
					p = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
					p.DisplayName = "NoResultsLabel";
					propDefinition.Add(p);
				}

				// The description comes from Messages, not a literal.
				p = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
				p.DisplayName = "RecordCountCaption";
				propDefinition.Add(p);

                // One comma-separated string with ten class names and no spaces, not a collection
                // type, so any reader has to split it.
                p = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
                p.DisplayName = "AvailableConditionalClasses";
                propDefinition.Add(p);

				// Literal default true. The resolver offers true, true, false as candidates.
				p = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
				p.DisplayName = "ShowActionsOnlyIfAvailable";
				p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
				propDefinition.Add(p);

				// Boolean default false for GeneXus paging in grids with automatic refresh.
				p = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
				p.DisplayName = "UseGenexusPaging";
				propDefinition.Add(p);
			}

			#region UniversalDefaultDataSelector
			{
				// Data selector reference with no default argument and no resolver, so it starts
				// with whatever the definition holds by default.
				p = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
				p.DisplayName = "UniversalDefaultDataSelector";
				KBObjectReferenceSettingsAttribute objExRefAttUniversalDS = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
				// Same weak, self-excluding, non-empty settings as the image restrictions, applied
				// to DataSelector objects.
				objExRefAttUniversalDS.DeclareReferences = ReferenceType.Weak;
				objExRefAttUniversalDS.SelfExclude = true;
				objExRefAttUniversalDS.AllowNone = false;
				objExRefAttUniversalDS.AllowMissingObject = false;
				p.Attributes = new System.Attribute[] { objExRefAttUniversalDS };
				propDefinition.Add(p);
			}
			#endregion

			#region Clean Filters
			{
                #region Clean Filters Action Behavior
				{
					// Enum default ResetFilters. IncludeCleanFiltersAction, next, is a separate
					// switch defaulting to false.
					p = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
					p.DisplayName = "CleanFiltersActionBehavior";
					propDefinition.Add(p);
				}
				#endregion

                #region Include Clean Filters Action
                {
					// Boolean default false, declared inside the same clean-filters region.
					p = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
					p.DisplayName = "IncludeCleanFiltersAction";
					propDefinition.Add(p);
                }
                #endregion
			}
			#endregion

			// Generate message queue script in grid-based prompts
			{
				// Literal default true, with the same true, true, false resolver candidates used
				// by several UX-dependent switches.
				p = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
				p.DisplayName = "GenerateMessageQueueDisplayCode";
				p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
				propDefinition.Add(p);
			}

			// Pagination
			{
				// The internal name is UseNewPagination, while the display name is
				// UsePaginationBar, so lookups must use the internal name.
				p = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
				p.DisplayName = "UsePaginationBar";
				p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
				propDefinition.Add(p);

				// Caption default is an HTML character reference string.
				// PaginationBarVisibleResolver is attached to it and to the next caption.
				p = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
				p.Resolvers.Add(new PaginationBarVisibleResolver());
				p.DisplayName = "Page Previous Caption";
				propDefinition.Add(p);

				// Same resolver as the previous caption, added after the display name is set.
				p = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
				p.DisplayName = "Page Next Caption";
				p.Resolvers.Add(new PaginationBarVisibleResolver());
				propDefinition.Add(p);

				// Boolean default true, with no resolver.
				p = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
				propDefinition.Add(p);
			}

			// Grid rows and selection
			{
				//Rows per page caption
				p = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
				p.DisplayName = "RowsPerPage";
				propDefinition.Add(p);

				// Called with six arguments, one more than the other boolean definitions. The
				// description text is repeated before the true value.
				p = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
				p.DisplayName = "PersistSelectedRows";
				propDefinition.Add(p);

				// CheckBox Column class
				p = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
				p.DisplayName = "CheckBox Column Class";
				propDefinition.Add(p);

				//Columns Class
				p = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
				p.DisplayName = "Check All Class";
				propDefinition.Add(p);

				// Class default for the table that holds the check-all control and the grid.
				p = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
				p.DisplayName = "Check All And Grid Container Class";
				propDefinition.Add(p);
			}

			// Grid settings
			{
				// General properties
				{
					//Generate
					{
						// Literal default true, with the true, true, false resolver candidates.
						p = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
						p.DisplayName = "GenerateGridSettings";
						p.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
						propDefinition.Add(p);
					}

					// No literal default. GridSettingsLabelresolver, added below, supplies the
					// label.
					p = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
					p.DisplayName = "GridSettingsLabel";
					p.Resolvers.Add(new GridSettingsLabelresolver());
					propDefinition.Add(p);
				}

				// Save Label
				{
					// Save caption key for the grid settings button.
					p = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
					p.DisplayName = "GridSettingsSaveLabel";
					propDefinition.Add(p);
				}

				// Expand symbol
				{
					// No literal default. The resolver's candidates are an empty string, a
					// character reference, and an empty string.
					p = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
					p.DisplayName = "GridSettingsExpandSymbol";
					p.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
					propDefinition.Add(p);
				}

				// Theme
				{
					// Four theme class settings with literal defaults and no resolvers. The save
					// button class is the only one with a resolver.
					p = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
					p.DisplayName = "GridSettingsContainerClass";
					propDefinition.Add(p);

					p = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
					p.DisplayName = "GridSettingsTitleClass";
					propDefinition.Add(p);

					p = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
					p.DisplayName = "GridSettingsSectionClass";
					propDefinition.Add(p);

					p = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
					p.DisplayName = "GridSettingsContentSectionClass";
					propDefinition.Add(p);

					p = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
					p.DisplayName = "GridSettingsSaveButtonClass";
					// Literal default "LanviRaButton_MainAction", while the resolver's candidates
					// differ per position and end with an empty string.
					p.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
					propDefinition.Add(p);
				}
			}

			// Responsive sizes
			{
				// Enum-typed, with the default assigned through the DefaultValue property instead
				// of a constructor argument.
				p = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
				p.DisplayName = "No Skip Responsive Sizes Default";
				p.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
				propDefinition.Add(p);
			}

            #region Advanced Filter
            {
                #region Advanced Filters Collapsible
                {
                    #region "Generate Collapsible Advanced Filters"
                    {
                        // The advanced filter settings use "Grid\\Advanced Filters", a path
                        // without the "General" prefix.
                        p = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
                        p.DisplayName = "Generate Collapsible Advanced Filters";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Collapsible Advanced Filters Start State
                    {
                        // Enum default OpenIfInUse. A visibility resolver controls when this
                        // start-state setting is shown.
                        p = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
                        p.DisplayName = "Collapsible Advanced Filters Start State";
                        p.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
                        propDefinition.Add(p);
                    }
                    #endregion
                }
                #endregion
            }
            #endregion

            #region Advanced Filter Array
            {
                // A null description and a key default. The empty-state text below follows the
                // same shape.
                p = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
                p.DisplayName = "Advanced Filters Title";
                propDefinition.Add(p);

                p = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
                p.DisplayName = "Advanced Filters Empty State Text";
                propDefinition.Add(p);
            }
            #endregion

            #region Classes
            {
                // Class defaults set through DefaultValue after construction, unlike the
                // constructor defaults used elsewhere.
                p = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
                p.DefaultValue = "Group_AdvancedFilters";
                propDefinition.Add(p);
                p = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
                p.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
                propDefinition.Add(p);
                p = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
                p.DefaultValue = "LanviRa_AdvancedFilterRow";
                propDefinition.Add(p);
                p = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
                p.DefaultValue = "LanviRa_FilterOptionCombo";
                propDefinition.Add(p);
                // Defaults to a key for the combo's empty item.
                p = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
                propDefinition.Add(p);
            }
            #endregion

            #region Add Filter Array
            {
                // Caption and tooltip for adding a filter share the same key default.
                p = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
                propDefinition.Add(p);

                // The weak image restriction is built inline here instead of through
                // ImageRestriction, with the same settings.
                p = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
                KBObjectReferenceSettingsAttribute objExRefAttAddFilter = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
                objExRefAttAddFilter.DeclareReferences = ReferenceType.Weak;
                objExRefAttAddFilter.SelfExclude = true;
                objExRefAttAddFilter.AllowNone = false;
                objExRefAttAddFilter.AllowMissingObject = false;
                p.Attributes = new System.Attribute[] { objExRefAttAddFilter };
                propDefinition.Add(p);

                // Class default for the add-filter action button.
                p = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
                p.DefaultValue = "LanviRaButton_FlatAction";
                propDefinition.Add(p);

                p = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
                propDefinition.Add(p);

                p = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
                // No default is given for the alternate text. AddFilterActionAlternateTextResolver
                // is its only source.
                p.Resolvers.Add(new AddFilterActionAlternateTextResolver());
                propDefinition.Add(p);
            }
            #endregion

            #region Remove Filter Array
            {
                // The remove-filter settings mirror the add-filter group one for one.
                p = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
                propDefinition.Add(p);

                p = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
                KBObjectReferenceSettingsAttribute objExRefAttRemoveFilter = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
                objExRefAttRemoveFilter.DeclareReferences = ReferenceType.Weak;
                objExRefAttRemoveFilter.SelfExclude = true;
                objExRefAttRemoveFilter.AllowNone = false;
                objExRefAttRemoveFilter.AllowMissingObject = false;
                p.Attributes = new System.Attribute[] { objExRefAttRemoveFilter };
                // Unlike AddFilterActionImage, this image gets a default resolver, added after its
                // attributes are set.
                p.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
                propDefinition.Add(p);

                p = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
                p.DefaultValue = "Image_Action";
                propDefinition.Add(p);

                p = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
                propDefinition.Add(p);

                // Alternate text supplied only by RemoveFilterActionAlternateTextResolver.
                p = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
                p.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
                propDefinition.Add(p);
            }
            #endregion

            // Multiple combo and tag collection filters
            {
                // The multiple-combo and tags subcategory paths are kept in locals so that the
                // many definitions below share one spelling.
                string multipleFiltersComboSubcategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";
                string multipleFiltersTagsSubcategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

                #region Combo
                {
                    #region Multiple Filters Combo Summary Max Visible Items
                    {
                        // Integer default 3, under the multiple-combo subcategory held in the
                        // local above.
                        p = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersComboSubcategory, string.Empty, 3);
                        p.DisplayName = "Summary Max Visible Items";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Allow Search In List Filter
                    {
                        // Boolean default true for allowing search inside the list.
                        p = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersComboSubcategory, string.Empty, true);
                        p.DisplayName = "Allow Search In List";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Search In List Invite Message
                    {
                        // The resolver is given three empty strings, so whatever it yields has no
                        // text from this call.
                        p = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersComboSubcategory, string.Empty);
                        p.DisplayName = "Search In List Invite Message";
                        p.Resolvers.Add(new LanguageStringResolver("", "", ""));
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Generate Clear Selection Action
                    {
                        // Boolean default true, with the clear-selection action's caption, image,
                        // class, tooltip and alternate text below.
                        p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersComboSubcategory, string.Empty, true);
                        p.DisplayName = "Generate Clear Selection Action";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Clear Selection Action
                    {
                        #region Generate Clear Selection Action Caption
                        {
                            // A null description and a key default, shared with the tooltip and
                            // alternate text below.
                            p = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersComboSubcategory, null, "K2BT_ClearMultipleFilterSelection");
                            p.DisplayName = "Clear Selection Action Caption";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Generate Clear Selection Action Image
                        {
                            // Image reference that starts as null. Its exact name is passed as a
                            // string to the resolver on the alternate-text definition below, so
                            // renaming it breaks that link.
                            p = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersComboSubcategory, string.Empty, null);
                            p.DisplayName = "Clear Selection Action Image";
                            // ImageRestriction replaces the attributes with the image-only
                            // reference rule.
                            ImageRestriction(p);
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Generate Clear Selection Action Class
                        {
                            // The internal name starts with "MultipleFilter", singular, while the
                            // image above starts with "MultipleFilters".
                            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "LanviRaButton_FlatAction");
                            p.DisplayName = "Clear Selection Action Class";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Generate Clear Selection Action Tooltip
                        {
                            // Tooltip key, the same key as the caption above.
                            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersComboSubcategory, null, "K2BT_ClearMultipleFilterSelection");
                            p.DisplayName = "Clear Selection Action Tooltip";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Generate Clear Selection Action Alternate Text
                        {
                            p = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersComboSubcategory, null, "K2BT_ClearMultipleFilterSelection");
                            p.DisplayName = "Clear Selection Action Alternate Text";
                            // Receives the image property's name. Judging by its name, this
                            // resolver ties the alternate text to whether that image reference is
                            // set.
                            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
                            propDefinition.Add(p);
                        }
                        #endregion
                    }
                    #endregion

                    #region "Expand" label
                    {
                        // String default for the expand label, stored as given.
                        p = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersComboSubcategory, string.Empty, "&#x25BC");
                        p.DisplayName = "Expand Label Caption";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Main Table Class
                    {
                        // Theme class defaults for the multiple-combo container, title and list
                        // follow, all with literal defaults.
                        p = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "LanviRaTable_MultipleComboMainTable");
                        p.DisplayName = "Main Table Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Table Container Class
                    {
                        p = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "LanviRaTable_MultipleComboContainer");
                        p.DisplayName = "Table Container Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Table Filter Title Class
                    {
                        p = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "K2BT_MultipleComboFilterContainer");
                        p.DisplayName = "Table Filter Title Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Title Class
                    {
                        p = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "LanviRaTextBlock_MultipleComboTitle");
                        p.DisplayName = "Combo Title Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo List Container Class
                    {
                        p = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "LanviRaMultipleFilterListContainer");
                        p.DisplayName = "List Container Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Filter Combo List Filter Variable Class
                    {
                        p = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "LanviRa_FilterAttributeInCombo");
                        p.DisplayName = "List Filter Variable Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Grid Class
                    {
                        p = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "FreeStyleGrid_WPB");
                        p.DisplayName = "Grid Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Table Items To Select Container Class
                    {
                        // A null default and no resolver, so this class starts empty.
                        p = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, null);
                        p.DisplayName = "Table Items To Select Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Combo Label Item To Select Class
                    {
                        p = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersComboSubcategory, string.Empty, "AttributeInMultipleCombo_Filter");
                        p.DisplayName = "Label Item To Select Class";
                        propDefinition.Add(p);
                    }
                    #endregion
                }
                #endregion

                #region Tags
                {
                    #region Multiple Filters Tags Invite Message
                    {
                        // First of the tags settings, under the tags subcategory local.
                        p = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersTagsSubcategory, null, "K2BT_MultipleFilterSelect");
                        p.DisplayName = "Filter Invite Message";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Columns
                    {
                        // Integer default 2 for the number of tag columns.
                        p = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersTagsSubcategory, string.Empty, 2);
                        p.DisplayName = "Tags Columns";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Add Multiple Filter Tags Action
                    {
                        #region Add Multiple Filter Tags Action Caption
                        {
                            // Caption key for adding a tag.
                            p = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersTagsSubcategory, null, "K2BT_MultipleFilterAdd");
                            p.DisplayName = "Add Tag Action Caption";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Add Multiple Filter Tags Action Image
                        {
                            // Null image reference with the image restriction. Its name is passed
                            // to the alternate-text resolver below.
                            p = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTagsSubcategory, string.Empty, null);
                            p.DisplayName = "Add Tag Action Image";
                            ImageRestriction(p);
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Add Multiple Filter Tags Action Class
                        {
                            p = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaButton_FlatAction");
                            p.DisplayName = "Add Tag Action Class";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Add Multiple Filter Tags Action Tooltip
                        {
                            // Only four arguments, so "K2BT_MultipleFilterAdd" is passed in the
                            // description position here, not as a default.
                            p = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersTagsSubcategory, "K2BT_MultipleFilterAdd");
                            p.DisplayName = "Add Tag Action Tooltip";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Add Multiple Filter Tags Action Alternate Text
                        {
                            p = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersTagsSubcategory, string.Empty);
                            p.DisplayName = "Add Tag Action AlternateText";
                            // Linked by name to AddMultipleFilterTagsActionImage. Renaming either
                            // one requires changing the other.
                            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
                            propDefinition.Add(p);
                        }
                        #endregion
                    }
                    #endregion

                    #region Remove Multiple Filter Tags Action
                    {
                        #region Remove Multiple Filter Tags Action Caption
                        {
                            // Caption default is the empty string, passed explicitly.
                            p = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "");
                            p.DisplayName = "Remove Tag Action Caption";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Remove Multiple Filter Tags Action Image
                        {
                            // The literal default is an empty string for a reference-typed
                            // property. DefaultImageResolver supplies the image by name.
                            p = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTagsSubcategory, string.Empty, "");
                            p.DisplayName = "Remove Tag Action Image";
                            ImageRestriction(p);
                            // Added after ImageRestriction, so it is not affected by the attribute
                            // array being replaced.
                            p.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Remove Multiple Filter Tags Action Class
                        {
                            // Class default for the remove-tag action.
                            p = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaTagAction_Remove");
                            p.DisplayName = "Remove Tag Action Class";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Remove Multiple Filter Tags Action Tooltip
                        {
                            // Tooltip and alternate text share the same key default.
                            p = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersTagsSubcategory, null, "K2BT_MultipleFilterRemove");
                            p.DisplayName = "Remove Tag Action Tooltip";
                            propDefinition.Add(p);
                        }
                        #endregion

                        #region Remove Multiple Filter Tags Action Alternate Text
                        {
                            p = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersTagsSubcategory, null, "K2BT_MultipleFilterRemove");
                            p.DisplayName = "Remove Tag Action AlternateText";
                            // Linked by name to RemoveMultipleFilterTagsActionImage, like the
                            // add-tag alternate text.
                            p.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
                            propDefinition.Add(p);
                        }
                        #endregion
                    }
                    #endregion

                    #region Multiple Filters Tags Table Container Class
                    {
                        // The default holds two class names separated by a space in one string.
                        p = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
                        p.DisplayName = "Table Container Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Grid Container Class
                    {
                        // Null default, with no resolver.
                        p = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, null);
                        p.DisplayName = "Table Grid Container Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Grid Class
                    {
                        // Grid class default "FreeStyleGrid", while the combo grid default above
                        // is "FreeStyleGrid_WPB".
                        p = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "FreeStyleGrid");
                        p.DisplayName = "Grid Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Responsive Table inside Grid Class
                    {
                        p = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaTagsCollectionContainer");
                        p.DisplayName = "Responsive Table Inside Grid Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Table All Items Class
                    {
                        // Null default, with no resolver.
                        p = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, null);
                        p.DisplayName = "Table All Items Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Table Selected Items Container Class
                    {
                        // Class default for the container of the selected tags.
                        p = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaTable_FilterTag");
                        p.DisplayName = "Table Selected Items Container Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Selected Description Variable Class
                    {
                        p = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaAttribute_TagDescription");
                        p.DisplayName = "Selected Description Variable Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Invisible Selected Value Class
                    {
                        p = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaAttribute_Invisible");
                        p.DisplayName = "Invisible Selected Value Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Items To Select Class
                    {
                        // Class default for the container of the items to select.
                        p = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "K2BT_TagsCollectionFilter_SelectContainer");
                        p.DisplayName = "Items To Select Class";
                        propDefinition.Add(p);
                    }
                    #endregion

                    #region Multiple Filters Tags Variable Class
                    {
                        // Last tags setting, the class for the tags variable.
                        p = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersTagsSubcategory, string.Empty, "LanviRaAttribute_BorderlessFilter");
                        p.DisplayName = "Tags Variable Class";
                        propDefinition.Add(p);
                    }
                    #endregion
                }
                #endregion
            }

			// Filter Date Range
			{
				// Boolean default true, under the date range filters path.
				p = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
				p.DisplayName = "Use Date Range Filters In Grid Generation";
				propDefinition.Add(p);
			}

			#region Default Semantic Date Ranges
			{
				// Collection-typed setting with no literal default. Its value comes from the
				// language resolver below.
				p = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
				p.DisplayName = "Default Semantic Date Ranges";
				// The editor is named by a type name string, so the compiler does not check that
				// the type exists.
				p.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
				// The three resource strings are passed in Spanish, English, Portuguese order,
				// matching the language string resolvers above.
				p.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
				propDefinition.Add(p);
			}
			#endregion

			#region Date Range Filter Main Table Class
			{
				// Class defaults for the date range layout follow. The manual definition table
				// class defaults to an empty string.
				p = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
				p.DisplayName = "Main Table Class";
				propDefinition.Add(p);
			}
			#endregion

			#region Date Range Filter Manual Definition Table Class
			{
				// Empty-string default, passed explicitly.
				p = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
				p.DisplayName = "Manual Definition Table Class";
				propDefinition.Add(p);
			}
			#endregion

			#region Date Range Separator Class
			{
				p = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
				p.DisplayName = "Separator Class";
				propDefinition.Add(p);
			}
			#endregion

			#region Date Range Separator Text
			{
				// Separator text between the two dates, "-" by default.
				p = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
				p.DisplayName = "Separator Text";
				propDefinition.Add(p);
			}
			#endregion

			// Manual definition
			{
				// Caption key for the manual definition option.
				p = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
				p.DisplayName = "Manual Definition Option Text";
				propDefinition.Add(p);
			}

			#region Date Range Manual Definition Default Date From
			{
				// The expression text is stored as a string and not evaluated here. It uses
				// lowercase function names, unlike DefaultDateFrom.
				p = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
				p.DisplayName = "Manual Definition Default Date From";
				propDefinition.Add(p);
			}
			#endregion

			#region Date Range Manual Definition Default Date To
			{
				// Upper bound default is the expression text "servernow()", stored as a string.
				p = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
				p.DisplayName = "Manual Definition Default Date To";
				propDefinition.Add(p);
			}
			#endregion

			//Orders
			{
				// Three order switches. Only the last one has a visibility resolver.
				p = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
				p.DisplayName = "GenerateColumnHeaderSortingInServer";
				propDefinition.Add(p);

				// Boolean default false for showing the order-by combo box when there are only
				// simple orders.
				p = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
				p.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
				propDefinition.Add(p);

				// The internal name is spelled "ActivateSortablePropery", so lookups must use that
				// exact spelling.
				p = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
				p.DisplayName = "Activate Sortable Grids (Client Sorting)";
				p.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
				propDefinition.Add(p);
			}

			//Compound Orders
			{
				// Each caption description says <AttDescription> will be replaced. Numeric,
				// character and date orders each get their own key pair.
				p = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
				propDefinition.Add(p);
				p = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
				propDefinition.Add(p);

				p = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
				propDefinition.Add(p);
				p = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
				propDefinition.Add(p);

				p = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
				propDefinition.Add(p);
				p = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
				propDefinition.Add(p);

				// The other-type pair reuses the numeric ascending key and the character
				// descending key instead of keys of its own.
				p = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
				propDefinition.Add(p);
				p = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
				propDefinition.Add(p);
			}

            #region GenerateListPrograms
            {
				// Empty category and description and no default. The value comes from
				// GenerateListProgramsResolver alone.
				p = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
                p.Resolvers.Add(new GenerateListProgramsResolver());
                propDefinition.Add(p);
            }
            #endregion

			#region GenericFilterStringSearchTemplate
			{
				// Template with "%" on both sides of the variable, unlike the StringSearch
				// default, under the plain "Filters" category.
				p = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
				propDefinition.Add(p);
			}
			#endregion

			// Hide standard properties
			{
				// Runs last. It attaches InvisibleResolver to the inherited Name and Description
				// definitions, which the base call added.
				propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
				propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
			}
		}

        #region GUI Harmonization
        /// <summary>
        /// Maps this instance's WebUserExperience value to one of two strings. Only the Smooth
        /// member yields "SMOOTH"; every other value, including the default, yields "COMPATIBLE".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            // Reads the value with the WBP enum type, whereas the definition is declared with the
            // MODEL enum.
            if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
                return "SMOOTH";

            return "COMPATIBLE";
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns "SMOOTH". Because these are instance methods,
        /// they work on any model's settings, not just the current one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return (this.GetSmoothUXValue() == "SMOOTH");
        }

        #endregion

        #region ImageRestriction
		/// <summary>
		/// Limits a reference definition to Image objects as a weak, self-excluding reference with
		/// no empty choice. Call it before adding anything that relies on other attributes, because
		/// it replaces the whole Attributes array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			// Object selection validation
			KBObjectReferenceSettingsAttribute objExRefAtt = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			// Weak reference, unlike the hard references used for the theme and the summary
			// generator.
			objExRefAtt.DeclareReferences = ReferenceType.Weak;
			objExRefAtt.SelfExclude = true;
			objExRefAtt.AllowNone = false;
			objExRefAtt.AllowMissingObject = false;
			// Overwrites any attributes already on the definition, so call order matters at each
			// call site.
			definition.Attributes = new System.Attribute[] { objExRefAtt };
		}
		#endregion

		/// <summary>
		/// Lookup helper behind Instance and GetK2BGeneralSettings. Get returns the stored settings
		/// object, a new one, or one whose Guid has just been restamped.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Stays null when the key is missing or the stored object is not a
				// K2BGeneralSettings.
				K2BGeneralSettings result = null;
				// Finds the key by the fixed GUID. A null key skips the fetch and leads to a new
				// object.
				EntityKey key = KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID);
				if (key != null)
					result = KBObject.Get(model, key) as K2BGeneralSettings;

				// Computed before the null check but used only in the Guid restamp branch. A null
				// KBVersion counts as not frozen.
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

				// A new object for this model, built without a Save call in this method.
				if (result == null)
					return new K2BGeneralSettings(model);

				// Only when the found object's Guid differs is it restamped. A matching Guid
				// returns the object unchanged.
				if (!result.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					// Assigned in memory first. It is only persisted when the branch below saves.
					result.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
					// Created even in the frozen case, but only used for saving when the version
					// is not frozen.
					KBObjectSavePreferences preferences = new KBObjectSavePreferences();
					// When the version is frozen, the restamped Guid stays in memory only and the
					// object is returned without saving.
					if (!isFrozen)
					{
						preferences.ForceSave = true;
						// Saved with ForceSave set, so the corrected Guid is persisted in this
						// model.
						result.Save(preferences);
					}
				}
				// Returns the found object, restamped when its Guid differed.
				return result;
			}
		}
    }
}
