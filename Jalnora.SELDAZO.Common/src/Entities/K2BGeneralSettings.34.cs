/*
 * Defines a knowledge-base object that holds one model-wide set of pattern generation settings. It
 * declares every setting the object carries and offers static shortcuts for reading and writing
 * some of them. A nested single-instance helper finds the stored settings object through a fixed
 * GUID. When nothing is found it builds a new object on the model, and it re-saves a found object
 * whose Guid does not match. The static properties all go through Instance, while
 * GetK2BGeneralSettings sends other models straight to the helper's Get.
 * ExtendObjectPropertyDefinition adds each setting's name, type, category path, default and
 * resolvers on top of the base definitions, then hides Name and Description.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.DateTime;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Patterns;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common.Properties.MODEL;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.Common.Entities
{
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	public partial class K2BGeneralSettings : KBObject
	{
		/// <summary>
		/// Single-instance helper whose Get override locates, or falls back to creating, the
		/// settings object for a model; the static constructor creates the one helper the class
		/// uses.
		/// </summary>
		private class settings : SingleInstanceObject<K2BGeneralSettings>
		{
			/// <summary>
			/// Get has three outcomes. It returns a new object when the fixed-GUID lookup yields
			/// nothing of this type. It returns the found object unchanged when its Guid already
			/// matches. Otherwise it returns the found object after resetting its Guid, saved only
			/// when the version is not frozen.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override K2BGeneralSettings Get(KBModel model)
			{
				// Stays null unless the lookup below finds an object that is a K2BGeneralSettings;
				// that null is what selects the fallback branch.
				K2BGeneralSettings generalSettings = null;
				// GetKey is called twice, once here as a guard and again inside the lookup. A null
				// key means the model holds no object under the fixed GUID, and the method goes to
				// the fallback.
				if (KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID) != null)
				{
					// The as cast turns an object of any other type into null, so a wrong-typed
					// object under this key also ends in the fallback instead of an
					// InvalidCastException.
					generalSettings = KBObject.Get(model, KBObject.GetKey(model, K2BGeneralSettings._GeneralSettingsObjectGUID)) as K2BGeneralSettings;
				}
				// A model without a KBVersion counts as not frozen. The flag is computed before
				// the null check but only matters in the Guid repair branch, where it decides
				// whether the repaired object may be written back.
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;
				if (generalSettings == null)
				{
					// Fallback path: a new settings object is built on the model and returned as
					// is. This method neither saves nor registers it, so each call that reaches
					// here produces a separate object.
					return new K2BGeneralSettings(model);
				}
				// Keeps the rule that a found object is handed out carrying the fixed GUID.
				// Guid.Equals compares values, so only a different Guid value triggers the repair.
				if (!generalSettings.Guid.Equals(K2BGeneralSettings._GeneralSettingsObjectGUID))
				{
					// The Guid is reassigned in memory whether or not the save below runs, so the
					// caller receives an object with the fixed GUID even in a frozen version.
					generalSettings.Guid = K2BGeneralSettings._GeneralSettingsObjectGUID;
					// A fresh preferences object is created on each repair; it is used only when
					// the save actually happens.
					KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
					// In a frozen version the save is skipped. The corrected Guid then exists only
					// on this in-memory object, and the stored copy keeps its previous Guid.
					if (!isFrozen)
					{
						savePreferences.ForceSave = true;
						// Nothing here catches exceptions, so a failing Save propagates out of Get
						// and out of any static property that reached it.
						generalSettings.Save(savePreferences);
					}
				}
				return generalSettings;
			}
		}

		/// <summary>
		/// Exposes the helper object itself rather than a settings object. Callers can use its Get
		/// for a specific model or its Instance member. It is the same object the static
		/// constructor assigns to the instance field.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.instance;
			}
		}

		/// <summary>
		/// This is the settings object behind every static shortcut in this class. It comes from
		/// the helper's Instance member, not from a model argument, so those shortcuts act on
		/// whichever model that member resolves.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.instance.Instance;
			}
		}

		/// <summary>
		/// Picks the source by comparing the argument with Context.Model using ==. For the context
		/// model it returns the shared Instance. For any other model, each call runs the helper's
		/// Get again, repeating the lookup and, when needed, the Guid repair and save.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
		{
			K2BGeneralSettings result;
			if (model == Context.Model)
			{
				result = K2BGeneralSettings.Instance;
			}
			else
			{
				result = K2BGeneralSettings.instance.Get(model);
			}
			return result;
		}

		/// <summary>
		/// Goes through the DefaultUxConfigurationProperty helper instead of a string key. The same
		/// helper supplies the PropertyDefinition that ExtendObjectPropertyDefinition registers, so
		/// the read and the declaration come from one place.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Stored as a string. The setter writes value.ToString() under the plural key
		/// TransactionDescriptionsLayout, and the getter converts the stored text back with
		/// Property&lt;T&gt;.ConvertTo. The string-typed definition limits choices to Left and Top,
		/// so the enum names must round-trip as those texts.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same string round trip as TransactionDescriptionLayout, but under the
		/// FiltersDescriptionsLayout key. That definition is also string-typed, with Left and Top
		/// as its listed values.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Reads and writes the bool-typed IncludeGenericFilter setting, whose declared default is
		/// true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Unlike the layout properties, bool and enum values are handed to
				// SetPropertyValue unconverted. This matches definitions declared with the bool or
				// enum type itself rather than string.
				K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// The GridActionsVisibility definition has a null category, a null default and a
		/// GridActionsVisibilityResolver. The getter converts whatever value the property system
		/// returns for that key to the enum with ConvertTo.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Backed by the bool GenerateRecordCountTextblock definition, whose default is false.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Uses the GeneratePanelTitlesProperty helper for both directions. That helper's
		/// PropertyDefinition is the first one added in ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
			}
		}

		/// <summary>
		/// Typed read of a KBObjectReference. The definition restricts it to image objects and
		/// declares a null default, with an ImageResolver attached.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		/// <summary>
		/// Derived and read-only. It looks up the stored reference's EntityKey in the settings
		/// object's model and returns that object's Name. It requires CollapsibleOpenImage to be
		/// non-null and the lookup to find an object; otherwise the member access throws
		/// NullReferenceException.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;
			}
		}

		/// <summary>
		/// Plain string setting. Its declared default is the class name
		/// LanviRaTable_CollapsedComponentContainer.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
			}
		}

		/// <summary>
		/// Plain string setting whose declared default is LanviRaTable_ComponentContainer.
		/// </summary>
		public static string ComponentContainerClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
			}
		}

		/// <summary>
		/// Plain string setting whose declared default is LanviRaImage_ComponentIcon.
		/// </summary>
		public static string ComponentIconClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
			}
		}

		/// <summary>
		/// Image reference counterpart of CollapsibleOpenImage. It has the same image-only
		/// restriction and its own ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to the collapse image reference, with
		/// the same requirement that the reference and the looked-up object be non-null.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
			}
		}

		/// <summary>
		/// Takes this assembly's first AssemblyInformationalVersionAttribute and parses its text
		/// with the Version constructor. If the attribute is absent, the [0] index throws
		/// IndexOutOfRangeException. The constructor accepts only two to four dot-separated numeric
		/// parts, so text such as 1.2.3-beta throws instead of parsing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version(((System.Reflection.AssemblyInformationalVersionAttribute)(typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0]).InformationalVersion);
		}

		/// <summary>
		/// Builds the full list of settings this object exposes. Each entry follows one shape: a
		/// PropDefinition with a name, type, category path, description and optional default, then
		/// optional DisplayName, resolvers and attributes, and finally Add. Keys used by the static
		/// properties and by GetSmoothUXValue must match the names given here exactly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// The base definitions are added first. The Name and Description entries that the last
			// two lines of this method hide come from this call.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// The definition comes from the GeneratePanelTitlesProperty helper; only its
			// Description is replaced here, with text from the resource messages.
			PropDefinition prop = GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);

			// The third argument is null here, so this definition has no category path. The final
			// argument, false, is the default.
			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);

			// The category and default are both null here. The value offered for this setting
			// comes from GridActionsVisibilityResolver.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);

			// This is the first setting filed under a backslash-separated category path. Its
			// default is true and it has no DisplayName, so the designer falls back to whatever
			// the definition provides.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			prop.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(prop);

			// The four-argument form gives no default. BasicValuesResolver limits the choices to
			// Left and Top, and UXConfigurationDefaultResolver supplies one of its three listed
			// values. The same converter-plus-value-list pattern is repeated for
			// SearchButtonLayout, FiltersDescriptionsLayout and RowSelectionScope.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[]
			{
				"Left",
				"Top"
			}));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// The default is null and the description empty. ImageRestriction replaces
			// prop.Attributes with a single image-only attribute, so any attribute set before it
			// would be lost. ImageResolver is given the image name LanviRaComponentOpen.
			prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(prop);

			prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(prop);

			// The next three string settings hold the CSS class names read by the
			// ComponentIconClass, ComponentContainerClass and ComponentContainerCollapsedClass
			// static properties.
			prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(prop);

			// Both date filter switches default to true. The category paths from here on begin
			// with a leading backslash.
			prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(prop);

			// LabelDateFrom has no default of its own. LanguageStringResolver receives three
			// alternative strings and picks among them.
			prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(prop);

			// The defaults are expression text stored as plain strings. Nothing in this class
			// evaluates ServerDate() or the subtraction.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			prop.DisplayName = "Default Date To";
			propDefinition.Add(prop);

			// The default Right is one of the two values that BasicValuesResolver lists.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[]
			{
				"Right",
				"Bottom"
			}));
			propDefinition.Add(prop);

			// The default is a template containing the placeholders <attName> and &<varName>. This
			// class stores the text only and never substitutes anything into it.
			prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			propDefinition.Add(prop);

			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[]
			{
				"Left",
				"Top"
			}));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// DefaultSummaryGenerator has a null default and a DefaultSummaryGeneratorResolver.
			// Its reference attribute restricts the choice to Procedure objects.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute procedureSettings = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Procedure
			});
			procedureSettings.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)0;
			// AllowNone is true here, so the reference may be left empty, unlike the Theme and
			// image references below. AllowMissingObject is false, so a reference to a missing
			// object is not allowed.
			procedureSettings.AllowNone = true;
			procedureSettings.AllowMissingObject = false;
			// Assigning a one-element array replaces any attributes the definition had before.
			prop.Attributes = new Attribute[]
			{
				procedureSettings
			};
			propDefinition.Add(prop);

			// This setting is enum-typed, and its default is the enum member
			// FilterSummaryRender_Enum.Tags rather than a string.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(prop);

			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(prop);

			// IncludeGenericFilter defaults to true; the IncludeGenericFilter static property
			// reads and writes it.
			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(prop);

			// The default is a new, empty KBObjectReference instead of null, and
			// DefaultThemeResolver is attached. AllowNone is false, so an empty choice is not
			// offered, and the choice is restricted to Theme objects.
			KBObjectReference themeDefault = new KBObjectReference();
			prop = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", themeDefault);
			prop.Resolvers.Add(new DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeSettings = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Theme
			});
			themeSettings.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)0;
			themeSettings.AllowNone = false;
			themeSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[]
			{
				themeSettings
			};
			propDefinition.Add(prop);

			// Added from the ResponsiveWebThemeProperty helper unchanged, with no extra
			// description, display name or resolver set here.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			prop.DisplayName = "Set Object Theme";
			propDefinition.Add(prop);

			// This is the definition behind the DefaultUXConfiguration static property, supplied
			// by its helper.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// WebUserExperience has no default; its value comes from
			// DefaultWebUserExperienceResolver. GetSmoothUXValue reads this same key.
			prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			prop.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(prop);

			prop = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			propDefinition.Add(prop);

			// Both header tooltips have a null default and pick their text through
			// LanguageStringResolver, from identical three-string sets.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			// The attribute built inline here carries the same settings that ImageRestriction
			// applies. It is also paired with DefaultSelectActionInComboImageResolver.
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			KBObjectReferenceSettingsAttribute imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image
			});
			imageSettings.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[]
			{
				imageSettings
			};
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			// The constructor default is false, and the resolver's three values are false, false
			// and true, so a true value can only come from the resolver.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);

			// The default AllSelectedRows is one of the two values in the list. The key, not the
			// display name, is what reads must use.
			prop = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[]
			{
				"OnlyVisibleRows",
				"AllSelectedRows"
			}));
			propDefinition.Add(prop);

			prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			prop.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(prop);

			prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			prop.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(prop);

			prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			prop.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(prop);

			// The stored default keeps its surrounding double quotes as part of the string.
			prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			propDefinition.Add(prop);

			// The class name has no constructor default. It comes from
			// UXConfigurationDefaultResolver, whose first two values are the same class and whose
			// third is a different one.
			prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			propDefinition.Add(prop);

			// Same pattern as ConfirmOKClass: a null default with three resolver values, all of
			// them different.
			prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);

			// This setting has no DisplayName, unlike the popup size settings after it.
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(prop);

			// Popup size defaults are ints: height 430 and width 650.
			prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			propDefinition.Add(prop);

			prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			propDefinition.Add(prop);

			// HideSearchButton and ExecuteComboActionOnClick get resolver values of true, true and
			// false. For HideSearchButton the constructor default is false; for
			// ExecuteComboActionOnClick it is true.
			prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// The image action column width is an int with a default of 20.
			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(prop);

			// Each report font default is a new Font using the generic monospace family, sized in
			// points because the two-argument and three-argument constructors measure in points:
			// 26 bold here and 20 bold for NotAuthorized. The FontEditor and FontConverter types
			// are passed so the property grid can edit fonts.
			prop = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Title Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Desc Font";
			propDefinition.Add(prop);

			// The field fonts omit the style argument, so they are regular 8-point fonts, while
			// the description and column fonts are bold.
			prop = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Field Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Columns Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			prop.DisplayName = "Row Field Font";
			propDefinition.Add(prop);

			// This setting is filed one level deeper, under Report\Label.
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(prop);

			// Default spacing of 8, stored as an int.
			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(prop);

			// The two security switches both default to true and have no resolvers.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(prop);

			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(prop);

			// This setting's default is true.
			prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			propDefinition.Add(prop);

			prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			propDefinition.Add(prop);

			// The description comes from the resource messages, not a literal.
			prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			propDefinition.Add(prop);

			// The whole list is one comma-separated string holding ten class names. Nothing here
			// splits it, so any reader must split on commas itself.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(prop);

			// The constructor default is true, and the resolver's values are true, true and false.
			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			propDefinition.Add(prop);

			// Restricted to DataSelector objects. No default and no resolver, and AllowNone is
			// false.
			prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.DataSelector
			});
			// The settings are created inline rather than through ImageRestriction, because the
			// accepted object class here is DataSelector, not Image.
			dataSelectorSettings.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			dataSelectorSettings.SelfExclude = true;
			dataSelectorSettings.AllowNone = false;
			dataSelectorSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[]
			{
				dataSelectorSettings
			};
			propDefinition.Add(prop);

			// The behaviour setting is enum-typed with an enum default, while the accompanying
			// IncludeCleanFiltersAction switch defaults to false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			prop.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(prop);

			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(prop);

			// The constructor default is true, with resolver values of true, true and false.
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// The key is UseNewPagination while the shown name is UsePaginationBar; reads must use
			// the key.
			prop = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Both captions default to HTML entity text and carry PaginationBarVisibleResolver.
			prop = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(prop);

			// This setting's default is true and it has no display name or resolvers.
			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			propDefinition.Add(prop);

			prop = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			prop.DisplayName = "PersistSelectedRows";
			propDefinition.Add(prop);

			// The three grid class settings store the CSS class names used around the grid and its
			// check-all control.
			prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(prop);

			// The constructor default is true, with resolver values of true, true and false.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// This setting has no default; its value comes from GridSettingsLabelresolver.
			prop = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			prop.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
			prop.DisplayName = "GridSettingsSaveLabel";
			propDefinition.Add(prop);

			// This setting has no default. UXConfigurationDefaultResolver lists an empty string
			// for two of its three cases, so an empty symbol is a normal outcome.
			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
			prop.DisplayName = "GridSettingsContainerClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
			prop.DisplayName = "GridSettingsTitleClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
			prop.DisplayName = "GridSettingsSectionClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
			prop.DisplayName = "GridSettingsContentSectionClass";
			propDefinition.Add(prop);

			// The constructor default is LanviRaButton_MainAction. The resolver's second value is
			// the same, its first is LanviRaButton_MinimalAction, and its third is empty.
			prop = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
			prop.DisplayName = "GridSettingsSaveButtonClass";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
			propDefinition.Add(prop);

			// The default is assigned through the DefaultValue property after construction instead
			// of as a constructor argument; the same is done for several advanced filter class
			// settings below.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(prop);

			// From here the category paths start at Grid rather than under General.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(prop);

			// The start state defaults to OpenIfInUse, and
			// CollapsibleAdvancedFiltersStartStateVisibleResolver is attached.
			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			prop.DisplayName = "Advanced Filters Title";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(prop);

			// The next four class settings take their defaults through DefaultValue. Their
			// description argument is an empty string.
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

			// imageSettings is reassigned to a new attribute, so this definition does not share an
			// attribute object with SelectActionInComboImage.
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image
			});
			imageSettings.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[]
			{
				imageSettings
			};
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			// The alternate text has no default; AddFilterActionAlternateTextResolver supplies it.
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			// This uses the same inline image settings as the add action, plus
			// RemoveFilterActionImageDefaultResolver for its default image.
			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image
			});
			imageSettings.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[]
			{
				imageSettings
			};
			prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "Image_Action";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			// The alternate text has no default; RemoveFilterActionAlternateTextResolver supplies
			// it.
			prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			// str holds the category path shared by the multiple-combo filter settings that
			// follow. It is reassigned later for the tags group.
			string str = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// An int cap of 3 on the summary's visible items.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), str, "", 3);
			prop.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), str, "", true);
			prop.DisplayName = "Allow Search In List";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), str, "");
			prop.DisplayName = "Search In List Invite Message";
			// LanguageStringResolver is given three empty strings, so every choice it can make is
			// empty.
			prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), str, "", true);
			prop.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), str, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(prop);

			// This setting has an image-only restriction with no resolver, so the value stays null
			// unless set.
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), str, "", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), str, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), str, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), str, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// The resolver is given another setting's key as text. It has to match
			// MultipleFiltersGenerateClearSelectionActionImage exactly, singular Filter or plural
			// Filters included.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), str, "", "&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), str, "", "LanviRaTable_MultipleComboMainTable");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), str, "", "LanviRaTable_MultipleComboContainer");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), str, "", "K2BT_MultipleComboFilterContainer");
			prop.DisplayName = "Table Filter Title Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), str, "", "LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), str, "", "LanviRaMultipleFilterListContainer");
			prop.DisplayName = "List Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), str, "", "LanviRa_FilterAttributeInCombo");
			prop.DisplayName = "List Filter Variable Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), str, "", "FreeStyleGrid_WPB");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			// This class setting has a null default, unlike its neighbours.
			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), str, "", null);
			prop.DisplayName = "Table Items To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), str, "", "AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			propDefinition.Add(prop);

			// str switches to the tags-collection category for the remaining multiple-filter
			// settings.
			str = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), str, null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			propDefinition.Add(prop);

			// The tags layout uses 2 columns by default, stored as an int.
			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), str, "", 2);
			prop.DisplayName = "Tags Columns";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), str, null, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), str, "", null);
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), str, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Add Tag Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), str, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(prop);

			// ObjectReferenceNotNullVisibleResolver names the AddMultipleFilterTagsActionImage
			// key, ties this text to that image setting.
			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), str, "");
			prop.DisplayName = "Add Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), str, "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(prop);

			// An empty string is given as the default for a KBObjectReference.
			// DefaultImageResolver supplies the image named K2BActionTagRemove.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), str, "", "");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), str, "", "LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), str, null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), str, null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			// The default holds two class names separated by a space in a single string.
			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), str, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), str, "", null);
			prop.DisplayName = "Table Grid Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), str, "", "FreeStyleGrid");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), str, "", "LanviRaTagsCollectionContainer");
			prop.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), str, "", null);
			prop.DisplayName = "Table All Items Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), str, "", "LanviRaTable_FilterTag");
			prop.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), str, "", "LanviRaAttribute_TagDescription");
			prop.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), str, "", "LanviRaAttribute_Invisible");
			prop.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), str, "", "K2BT_TagsCollectionFilter_SelectContainer");
			prop.DisplayName = "Items To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), str, "", "LanviRaAttribute_BorderlessFilter");
			prop.DisplayName = "Tags Variable Class";
			propDefinition.Add(prop);

			// Date range filters are turned on by default for grid generation.
			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(prop);

			// The editor is named by a type-name string, not a compile-time type, so renaming that
			// editor breaks the link without a build error. The defaults come from three resource
			// strings through LanguageStringResolver.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			// An empty-string default, distinct from the null defaults used elsewhere.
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

			// Default date expressions are stored as text, in lowercase form here, and are not
			// evaluated in this class.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(prop);

			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(prop);

			// The key ActivateSortablePropery is used as written; any code reading this setting
			// must use exactly this string. ActivateSortablePropertyVisibleResolver is attached.
			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(prop);

			// Each order caption's description explains that <AttDescription> is replaced with the
			// attribute's description. Only the message key is stored here.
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

			// This setting has an empty category and description and no default;
			// GenerateListProgramsResolver alone supplies it.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(prop);

			// This template sits under the Filters category. It wraps the variable in percent
			// signs, unlike the plain like template in StringSearch.
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(prop);

			// GetPropDefinition looks up entries added by the base call at the top of this method,
			// so that call has to come first. InvisibleResolver is attached to hide Name and
			// Description.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Maps the WebUserExperience setting to a string. Only the Smooth enum value gives SMOOTH;
		/// every other value gives COMPATIBLE.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			string result;
			// The value is read from this instance through base.GetPropertyValue, not through the
			// static Instance, so the result reflects whichever settings object the method is
			// called on.
			if (base.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
			{
				result = "SMOOTH";
			}
			else
			{
				result = "COMPATIBLE";
			}
			return result;
		}

		/// <summary>
		/// Built on GetSmoothUXValue by comparing its text with SMOOTH, so the result is true only
		/// for the Smooth enum value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return this.GetSmoothUXValue() == "SMOOTH";
		}

		/// <summary>
		/// Limits a reference definition to Image objects. It replaces the definition's Attributes
		/// with a new one-element array, so callers should set any other attributes after this call
		/// or include them here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			// A new attribute is built on every call, so the definitions that use this method
			// never share one attribute object.
			KBObjectReferenceSettingsAttribute show = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image
			});
			show.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
			// SelfExclude, AllowNone set to false and AllowMissingObject set to false match the
			// settings written inline for the image references in ExtendObjectPropertyDefinition.
			show.SelfExclude = true;
			show.AllowNone = false;
			show.AllowMissingObject = false;
			
			definition.Attributes = new Attribute[]
			{
				show
			};
		}

		/// <summary>
		/// Runs once before any static member is used. It sets the GUID first and the helper
		/// second, so both are in place before Instance, InstanceCache or GetK2BGeneralSettings can
		/// reach them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static K2BGeneralSettings()
		{
			// This fixed GUID is the key that settings.Get uses both to look up the stored object
			// and to check and repair its Guid.
			K2BGeneralSettings._GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
			// This is the one helper object behind Instance, InstanceCache and
			// GetK2BGeneralSettings.
			K2BGeneralSettings.instance = new K2BGeneralSettings.settings();
		}

		/// <summary>
		/// Assigned only in the static constructor, and read by settings.Get on every call.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID;

		/// <summary>
		/// Shared by every static member. Its type's Instance and Get decide which settings object
		/// the static properties reach.
		/// </summary>
		private static SingleInstanceObject<K2BGeneralSettings> instance;
	}
}
