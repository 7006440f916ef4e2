/*
 * Defines the knowledge-base object that holds the pattern's general settings: one object per
 * knowledge base, kept in its design model and found by a fixed object GUID. The nested settings
 * lookup creates that object on first use. It seeds the design-system family from the model's web
 * form defaults and the themes already present, rewrites the object's Guid when it differs, and
 * raises the static GeneralSettingsVersionChanged event when the stored version is older than the
 * running assembly's version. The handler wired in the type initializer migrates the design-system
 * family at that point, and saving stamps the current version, which stops further upgrade events
 * from Get. Static accessors read and write single settings on the current context's instance, and
 * ExtendObjectPropertyDefinition declares the properties this type adds, many with defaults that
 * vary by design-system family.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		public partial class GeneralSettingsVersionChangedEventArgs : EventArgs
		{
			/// <summary>
			/// Carries the settings object being upgraded, the version it had stored (fromVersion)
			/// and the running assembly version it is moving to (toVersion). Get builds it only
			/// when fromVersion is strictly lower than toVersion.
			/// </summary>
			public GeneralSettingsVersionChangedEventArgs(SELDAZOGeneralSettings generalSettings, Version fromVersion, Version toVersion)
			{
				// The settings object is passed through so that handlers can change it in place.
				// Handlers receive the same instance that Get then returns.
				GeneralSettings = generalSettings;
				FromVersion = fromVersion;
				ToVersion = toVersion;
			}
		}

		/// <summary>
		/// Static, so one subscriber list serves every knowledge base. Handlers run in subscription
		/// order, so the migration handler attached by the type initializer runs before any handler
		/// other code attaches later. It is raised synchronously from Get before the object is
		/// returned.
		/// </summary>
		public static event EventHandler<GeneralSettingsVersionChangedEventArgs>  GeneralSettingsVersionChanged;

		/// <summary>
		/// Runs as part of the framework's save of this object. Stamping the version here is what
		/// ends the upgrade cycle: once the object is saved with CurrentVersion, Get finds the
		/// versions equal and stops raising GeneralSettingsVersionChanged.
		/// </summary>
		protected override void OnBeforeSaveKBObject(KBObjectEventArgs args)
		{
			// Base handling runs first, and the version stamp is applied after it.
			base.OnBeforeSaveKBObject(args);

			// Only raise the stored version, never lower it.
			if (ObjectVersionProperty.Instance.GetValue(args.KBObject) < CurrentVersion)
			{
				ObjectVersionProperty.Instance.SetValue(args.KBObject, CurrentVersion);
			}
		}
			
		/// <summary>
		/// Runs once, before the type is first used. It initialises every static that Get and the
		/// migration handler read, and it subscribes the handler exactly once, because a type
		/// initializer does not run again.
		/// </summary>
		static SELDAZOGeneralSettings()
		{
			// This is the assembly version, not the informational version read by
			// GetLanviRaVersion, so the two can differ.
			CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;

			// The fixed identity of the single settings object, separate from the type GUID in the
			// class attribute. Get looks the object up by this GUID and rewrites an object's Guid
			// to it when the two differ.
			_GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

			// The one lookup object shared by InstanceCache, Instance and
			// GetSELDAZOGeneralSettings.
			instance = new settings();

			Version14_2 = new Version("14.2");

			// Attaching the handler here, and not per lookup, means each raised event runs the
			// migration once.
			GeneralSettingsVersionChanged += GeneralSettingsVersionChangedHandler;

		}

		/// <summary>
		/// Receives the event args typed as Object and casts them back on every use, so it expects
		/// a GeneralSettingsVersionChangedEventArgs. It changes the family only when the object
		/// came from a version below 14.2 and DesignSystemFamily still holds its default. A family
		/// the user has already chosen is therefore never overwritten, and a second raise after the
		/// change does nothing.
		/// </summary>
		static void GeneralSettingsVersionChangedHandler(object sender, Object e)
		{
			// If we are upgrading from a version previous to 14.2 and the design system family was never set,
			// responsive models get the version 13 family to preserve the application styles.

			if ((e as GeneralSettingsVersionChangedEventArgs).FromVersion < Version14_2
				&& DesignSystemFamilyProperty.Instance.IsDefault((e as GeneralSettingsVersionChangedEventArgs).GeneralSettings))
			{
				DesignSystemFamilyProperty.Instance.SetValue(
						(e as GeneralSettingsVersionChangedEventArgs).GeneralSettings,
						WebFormDefaultsProperty.IsResponsive(
							(e as GeneralSettingsVersionChangedEventArgs)
								.GeneralSettings.Model) ? DesignSystemFamily.DesignSystemVersion13 : DesignSystemFamily.DesignSystemVersion14);

				(e as GeneralSettingsVersionChangedEventArgs).GeneralSettings.Dirty = true;
			}
		}
			
		/// <summary>
		/// Single-instance lookup. It creates the object on first use, repairs its GUID and
		/// announces version upgrades; callers go through InstanceCache, Instance or
		/// GetSELDAZOGeneralSettings.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Always works on the design model of the knowledge base, whatever model is passed. If
			/// no object is found, it creates one, seeds the family, saves it when writable, and
			/// returns with no version event. If the object is read-only, it returns it untouched.
			/// Otherwise it rewrites the Guid if needed and raises GeneralSettingsVersionChanged
			/// when the stored version is older. Until a save stamps CurrentVersion, every such
			/// call raises the event again.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Settings live only in the design model, so lookups from any model of the same
				// knowledge base resolve to the same object.
				KBModel dsgnModel = model.KB.DesignModel;

				// The as-cast yields null both when nothing has this GUID and when the object
				// found is of another type, and both cases lead to creation below.
				SELDAZOGeneralSettings result = KBObjectUtils.GetKBObjectFromGUID(dsgnModel, _GeneralSettingsObjectGUID) as SELDAZOGeneralSettings;

				if (result == null)
				{
					// About to create a new object, then start values for DesignSystemFamily change according to existing themes.
					result = new SELDAZOGeneralSettings(dsgnModel);

					// Seeds the family from the model's WebFormDefaults value. Value 0 with at
					// least one of the flat default themes present gives DesignSystemVersion13,
					// and Any stops at the first theme found. Value 1 gives DesignSystemVersion14.
					// Any other case, including value 0 with no flat theme, keeps the property's
					// own default.
					if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == (Jalnora.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum)0
						&& Constants.DefaultThemes.FlatThemes.Any(tn => Theme.Get(dsgnModel, tn) != null))
					{
						DesignSystemFamilyProperty.Instance.SetValue(result, DesignSystemFamily.DesignSystemVersion13);
					}
					else if (WebFormDefaultsProperty.Instance.GetValue(dsgnModel) == (Jalnora.Genexus.Common.Properties.MODEL.WebFormDefaults_Enum)1)
					{
						DesignSystemFamilyProperty.Instance.SetValue(result, DesignSystemFamily.DesignSystemVersion14);
					}

					// A read-only new object is returned without saving, so nothing is persisted
					// and OnBeforeSaveKBObject never stamps its version.
					if (!result.IsReadOnly)
					{
						result.Save();
					}
					// A newly created object returns here, before the version check, so its first
					// lookup never raises the upgrade event.
					return result;
				}

				// Read-only objects skip both the Guid rewrite, which saves, and the version
				// event, whose handler changes properties.
				if (result.IsReadOnly)
				{
					return result;
				}

				// Makes sure the object carries the fixed GUID used for lookups. When its Guid
				// differs, the Guid is overwritten and saved at once with ForceSave set.
				if (!result.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					result.Guid = _GeneralSettingsObjectGUID;
					KBObjectSavePreferences preferences = new KBObjectSavePreferences();
					preferences.ForceSave = true;
					result.Save(preferences);
				}

				// Read after any Guid rewrite above, so it reflects the object as it now stands.
				Version resultVersion = ObjectVersionProperty.Instance.GetValue(result);

				if (resultVersion < CurrentVersion)
				{
					GeneralSettingsVersionChangedEventArgs args = new GeneralSettingsVersionChangedEventArgs(result, resultVersion, CurrentVersion);
					// The sender is the lookup object, not the settings, so handlers must take the
					// settings from args.GeneralSettings. The null-conditional call skips raising
					// when no handler is attached; the type initializer attaches one.
					GeneralSettingsVersionChanged?.Invoke(this, args);
				}

				return result;
			}
		}

		/// <summary>
		/// Exposes the shared lookup object itself, so callers can call Get for a chosen model or
		/// read its Instance.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			get { return instance; }
		}
		/// <summary>
		/// Resolves through the shared lookup object's Instance property instead of calling Get
		/// directly. Every static setting accessor below reads or writes through this property.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
			get { return instance.Instance; }
		}
		/// <summary>
		/// Chooses between the shared Instance and a direct Get. When the given model's design
		/// model is Context.Model it returns Instance. Otherwise it calls Get on that model, which
		/// may create and save a settings object in that knowledge base and raise the version
		/// event.
		/// </summary>
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			if (model.KB.DesignModel == Context.Model)
			{
				return Instance;
			}
			// This path runs the full lookup on each call, including any Guid rewrite and version
			// event.
			return instance.Get(model);
		}
		/// <summary>
		/// The static accessors below all read and write the current context's Instance, never an
		/// arbitrary model's object; use GetSELDAZOGeneralSettings for another knowledge base.
		/// </summary>
		public static DesignSystemFamily DesignSystemFamily
		{
			// Uses the typed DesignSystemFamilyProperty, the same property that Get and the
			// migration handler write. Reads here therefore see their changes once they have run
			// on Instance.
			get { return DesignSystemFamilyProperty.Instance.GetValue(Instance); }
			set { DesignSystemFamilyProperty.Instance.SetValue(Instance, value); }
		}
		public static Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue TransactionDescriptionLayout
		{
			// Stored as text under the key TransactionDescriptionsLayout, which is plural unlike
			// the accessor name. The getter converts it back with Property<T>.ConvertTo. The
			// definition declares the property as a string listing Left and Top, and the setter
			// stores value.ToString() into it.
			get { return LanviRa.Utils.Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}
		public static Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue FilterDescriptionLayout
		{
			// The same text round trip as TransactionDescriptionLayout, under the key
			// FiltersDescriptionsLayout.
			get { return LanviRa.Utils.Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}		
		public static bool IncludeGenericFilter
		{
			// Converted through Property<bool>.ConvertTo; the definition's default is true.
			get { return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
             set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}
		public static GridActionsVisibility GridActionsVisibility
		{
			get
			{
                // Its definition gives a null default and attaches GridActionsVisibilityResolver;
                // the setter stores the enum value as is, not as text.
                return  LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			}
			set
			{
				Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			// An instance member that reads this object rather than the shared Instance, unlike
			// the static accessors.
			get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
			set { OverflowMenuPositionProperty.Instance.SetValue(this,  value); }
		}
		public bool GenerateGridSettings
		{
			// An instance member that nonetheless reads and writes the shared Instance, not this
			// object. Its definition attaches a family resolver with Version13 true and Version14
			// false.
			get { return Instance.GetPropertyValue<bool>("GenerateGridSettings"); }
			set { Instance.SetPropertyValue("GenerateGridSettings", value); }
		}
		public static bool GenerateRecordCountTextblock
		{
			// The definition's default is false; the value is converted through
			// Property<bool>.ConvertTo like the other flag accessors.
			get { return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}
		public static bool GeneratePanelTitles
		{
			// Goes through the typed GeneratePanelTitlesProperty. Its definition is the first one
			// registered in ExtendObjectPropertyDefinition, with a description taken from
			// resources.
			get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}
		public static KBObjectReference CollapsibleOpenImage
		{
			// The reference has a null default, is limited to images by ImageRestriction, and has
			// ImageResolver attached with LanviRaComponentOpen.
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}
		public static string CollapsibleOpenImageName
		{
			// Looks the referenced object up in Instance's model by the reference's EntityKey and
			// returns its Name. CollapsibleOpenImage must therefore hold a reference when this is
			// read.
			get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}
		public static string ComponentContainerCollapsedClass
		{
			// This string and the next two class-name settings are read with
			// GetPropertyValue<string>. Their defaults are declared under General\Appearance in
			// ExtendObjectPropertyDefinition.
			get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
		public static string ComponentContainerClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
		public static string ComponentIconClass
		{
			get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}
		public static KBObjectReference CollapsibleCollapseImage
		{
			// Counterpart of CollapsibleOpenImage, with ImageResolver given
			// LanviRaComponentCollapse.
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}
		public Jalnora.Architecture.Common.Objects.KBObjectReference ComponentUserControl
		{
			// Reads this object, not Instance, through
			// GeneralSettingsComponentUserControlProperty. The reference type comes from a
			// different namespace than the KBObjectReference used by the image settings.
			get { return GeneralSettingsComponentUserControlProperty.Instance.GetValue(this); }
			set { GeneralSettingsComponentUserControlProperty.Instance.SetValue(this, value); }
		}
		public string GetComponentUserControlName()
		{
			// Resolves the reference's fully qualified name against this object's own model.
			return ComponentUserControl.GetFullQualifiedName(this.Model);
		}
		public static string CollapsibleCollapseImageName
		{
			// The same lookup as CollapsibleOpenImageName, applied to the collapse image.
			get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}
		private Version GetLanviRaVersion()
		{
			return new Version((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}
		/// <summary>
		/// Builds the property list in one pass: the base definitions first, then each setting as a
		/// PropDefinition with its category, description, default and any resolvers, attributes or
		/// converter, added to props. Some definitions come prebuilt from property classes, such as
		/// panel titles, design-system family, object version and component user control. The
		/// locals prop and imageSettings are reused and reassigned before each new definition.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
		{
			// Must run first. Name and Description, which are hidden at the end of this method,
			// are not added here, so they come from the base definitions.
			base.ExtendObjectPropertyDefinition(props);

			PropDefinition prop;
			KBObjectReferenceSettingsAttribute summaryGeneratorSettings;
			KBObjectReference defaultTheme;
			KBObjectReferenceSettingsAttribute themeSettings;
			KBObjectReferenceSettingsAttribute imageSettings;
			KBObjectReferenceSettingsAttribute dataSelectorSettings;
			string multipleFiltersCategory;

			// A prebuilt definition; only its Description is set here, from a resource string.
			prop = GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			props.Add(prop);
			// The static GenerateRecordCountTextblock accessor reads this key back, so the name
			// string must stay in step with it.
			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, @"GenerateRecordCountTextblock", false);
			prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			props.Add(prop);
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, @"GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			props.Add(prop);
			// The next two flags share the General\Transaction category and both default to true;
			// only the second sets a display name.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", @"GenerateGridRowSettingsSlot", true);
			props.Add(prop);
			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", @"GenerateAutoLinksInTransaction", true);
			prop.DisplayName = "Generate Autolinks In Transactions";
			props.Add(prop);
			// Stored as a string although it is accessed as DescriptionLayoutValue.
			// StandardValuesConverter with BasicValuesResolver lists Left and Top. The family
			// resolver maps Version15 to Top and Version14 to Left and has no Version13 entry.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", @"Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string>() { { DesignSystemFamily.DesignSystemVersion15, "Top" }, { DesignSystemFamily.DesignSystemVersion14, "Left" } }));
			props.Add(prop);
			prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", @"", null);
			prop.DisplayName = "Collapsible Component Open Image";
			// ImageRestriction assigns a new Attributes array, so it must run before any other
			// attribute is set on this definition or it will replace that attribute.
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			props.Add(prop);
			prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", @"", null);
			prop.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			props.Add(prop);
			// The three Appearance class strings default to fixed class names and have no
			// resolvers, so their stored text is used as is.
			prop = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", @"", @"LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			props.Add(prop);
			prop = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", @"", @"LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			props.Add(prop);
			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", @"", @"LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			props.Add(prop);
			prop = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", @"Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			props.Add(prop);
			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", @"Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			props.Add(prop);
			// LanguageStringResolver takes three strings in Spanish, English, Portuguese order,
			// the same order the date-range resource strings use further down.
			prop = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", @"");
			prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			props.Add(prop);
			prop = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", @"Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			props.Add(prop);
			// The defaults are expression text, ServerDate() - 30 and ServerDate(), stored as
			// strings rather than computed dates.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", @"", @"ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			props.Add(prop);
			prop = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", @"", @"ServerDate()");
			prop.DisplayName = "Default Date To";
			props.Add(prop);
			// Offers Right and Bottom through the same converter and value-list pairing used by
			// the description layouts.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", @"Specifies search button layout", @"Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			props.Add(prop);
			// The default keeps the <attName> and <varName> placeholders as literal text inside
			// the string.
			prop = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", @"Default filter condition allows to search all string, you can change default search string", @"<attName> like &<varName>");
			prop.DisplayName = "String Search";
			props.Add(prop);
			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", @"Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string>() { { DesignSystemFamily.DesignSystemVersion15, "Top" }, { DesignSystemFamily.DesignSystemVersion14, "Left" } }));
			props.Add(prop);
			// Restricted to procedures. AllowNone true lets this reference stay empty, unlike the
			// theme and image references below, which set AllowNone false.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", @"Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			summaryGeneratorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			summaryGeneratorSettings.DeclareReferences = (ReferenceType)0;
			summaryGeneratorSettings.AllowNone = true;
			summaryGeneratorSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { summaryGeneratorSettings };
			props.Add(prop);
			// Enum-typed, with Tags as its default, and no display name set.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", @"Filter Summary Render", FilterSummaryRender_Enum.Tags);
			props.Add(prop);
			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", @"Message to show when the filter summary is empty", @"K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			props.Add(prop);
			// Inside verbatim strings a doubled quote yields a single quote, so the description
			// shows the property name in quotes.
			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", @"Determines the default value for the ""Include Generic Filter"" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			props.Add(prop);
			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", @"Determines the default value for the ""Generic Filter Invite Message"" property in Filter nodes.", @"K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			props.Add(prop);
			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", @"Contains the text used as the generic filter's label in Report and Export objects.", @"K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			props.Add(prop);
			// A new KBObjectReference serves as the Theme default. DefaultThemeResolver is
			// attached, and the settings attribute admits only StyleObject.Types with AllowNone
			// false.
			defaultTheme = new KBObjectReference();
			prop = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", @"Theme", defaultTheme);
			prop.Resolvers.Add(new DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			themeSettings = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			themeSettings.DeclareReferences = (ReferenceType)0;
			themeSettings.AllowNone = false;
			themeSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { themeSettings };
			props.Add(prop);
			// ResponsiveWebThemeProperty supplies its own definition, as does
			// DesignSystemFamilyProperty two entries below, which is the property Get, the
			// migration handler and the DesignSystemFamily accessor use.
			props.Add(ResponsiveWebThemeProperty.PropertyDefinition);
			// Sits in the same Theme category as the theme reference and defaults to true.
			prop = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", @"", true);
			prop.DisplayName = "Set Object Theme";
			props.Add(prop);
			props.Add(DesignSystemFamilyProperty.PropertyDefinition);
			// No default is passed, and DefaultWebUserExperienceResolver is attached.
			// GetSmoothUXValue reads this key back, but through a different enum type.
			prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", @"");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
			props.Add(prop);
			// Declared with default true, with InvisibleResolver attached.
			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", @"Use contextual title for descriptions", true);
			prop.Resolvers.Add(new InvisibleResolver());
			prop.DisplayName = "Use contextual title for descriptions";
			props.Add(prop);
			prop = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", @"", @"K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			props.Add(prop);
			// Both level header tooltips take the same three language strings through
			// LanguageStringResolver.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", @"Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			props.Add(prop);
			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", @"Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			props.Add(prop);
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			// The same five reference settings that ImageRestriction builds, written inline;
			// DefaultSelectActionInComboImageResolver is attached afterwards.
			imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageSettings.DeclareReferences = (ReferenceType)1;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { imageSettings };
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			props.Add(prop);
			// A plain string default with no resolver, placed under the Actions tooltip category.
			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", @"", @"K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			props.Add(prop);
			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", @"", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			// This resolver and the other boolean family resolvers in this method map only
			// Version13 and Version14. The layout and cancel-class resolvers also map Version15.
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, false }, { DesignSystemFamily.DesignSystemVersion14, true } }));
			props.Add(prop);
			// Lists OnlyVisibleRows and AllSelectedRows, and defaults to AllSelectedRows.
			prop = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", @"Row Selection Scope", @"AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			props.Add(prop);
			prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", @"", @"K2BT_MoreThanOneRowSelectedError");
			prop.DisplayName = "ErrorMoreThanOneRowSelected";
			props.Add(prop);
			prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", @"", @"K2BT_NoRowsSelectedError");
			prop.DisplayName = "ErrorNoneRowsSelected";
			props.Add(prop);
			// A boolean default of true under Actions, with a display name that differs from the
			// key.
			prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", @"", true);
			prop.DisplayName = "Default Action Refresh Grid Value";
			props.Add(prop);
			// The doubled quotes in this verbatim string make the default the text K2BT_AreYouSure
			// with its surrounding quotes included, unlike the unquoted ConfirmOK default.
			prop = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", @"", @"""K2BT_AreYouSure""");
			prop.DisplayName = "ConfirmMessage";
			props.Add(prop);
			prop = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", @"", @"K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			props.Add(prop);
			// A null constructor default. The class comes from the family resolver: Version13
			// gives LanviRaButton_MainAction_Confirm and Version14 gives Button_Confirm.
			prop = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", @"", null);
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string>() { { DesignSystemFamily.DesignSystemVersion13, "LanviRaButton_MainAction_Confirm" }, { DesignSystemFamily.DesignSystemVersion14, "Button_Confirm" } }));
			prop.DisplayName = "ConfirmOKClass";
			props.Add(prop);
			prop = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", @"", @"K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			props.Add(prop);
			prop = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", @"", null);
			// Three families are mapped: Version15 to Button_Standard, Version13 to
			// LanviRaButton_GreyAction and Version14 to Button_Confirm.
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string>() { { DesignSystemFamily.DesignSystemVersion15, "Button_Standard" }, { DesignSystemFamily.DesignSystemVersion13, "LanviRaButton_GreyAction" }, { DesignSystemFamily.DesignSystemVersion14, "Button_Confirm" } }));
			prop.DisplayName = "ConfirmCancelClass";
			props.Add(prop);
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", @"", true);
			props.Add(prop);
			// Default popup size is 650 wide by 430 high, both as int, next to PopUpAutoresize,
			// which defaults to true.
			prop = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", @"", 430);
			prop.DisplayName = "PopUpHeight";
			props.Add(prop);
			prop = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", @"", 650);
			prop.DisplayName = "PopUpWidth";
			props.Add(prop);
			// The constructor default is false, while the family resolver maps Version13 to true
			// and Version14 to false.
			prop = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", @"Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, true }, { DesignSystemFamily.DesignSystemVersion14, false } }));
			props.Add(prop);
			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", @"Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, true }, { DesignSystemFamily.DesignSystemVersion14, false } }));
			props.Add(prop);
			// Integer default of 20 for the image action column width.
			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", @"", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			props.Add(prop);
			// Each report font default is a new Font on the generic monospace family, with
			// FontEditor and FontConverter for editing and text conversion. Sizes are: title 26
			// bold, not-authorized 20 bold, filter description 8 bold, filter field 8 regular,
			// columns 8 bold, row field 8 regular.
			prop = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", @"Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Title Font";
			props.Add(prop);
			prop = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", @"NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			props.Add(prop);
			prop = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", @"Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Desc Font";
			props.Add(prop);
			prop = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", @"Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Field Font";
			props.Add(prop);
			prop = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", @"Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Columns Font";
			props.Add(prop);
			prop = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", @"Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Row Field Font";
			props.Add(prop);
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", @"NotAuthorizedToViewReport", @"K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			props.Add(prop);
			// Integer default of 8 for report column spacing.
			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", @"SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			props.Add(prop);
			// Both security flags default to true.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", @"Set the security prefix for all objects generated by SELDAZO Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			props.Add(prop);
			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", @"Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			props.Add(prop);
			// A prebuilt definition taken from AllowRuntimeColumnReorderSettingsProperty.
			props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);
			prop = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", @"Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			props.Add(prop);
			prop = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", @"Label shown when no results are available", @"K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			props.Add(prop);
			// The description comes from a resource string rather than a literal.
			prop = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, @"K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			props.Add(prop);
			// The default is one comma-separated string of ten class names, not a list-typed
			// value.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", @"Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			props.Add(prop);
			// The constructor default is true, and the family resolver gives Version13 true and
			// Version14 false.
			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", @"Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, true }, { DesignSystemFamily.DesignSystemVersion14, false } }));
			props.Add(prop);
			// Defaults to false, with no resolver.
			prop = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", @"Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			props.Add(prop);
			// Restricted to data selectors with the same settings pattern as the inline image
			// references.
			prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorSettings.DeclareReferences = (ReferenceType)1;
			dataSelectorSettings.SelfExclude = true;
			dataSelectorSettings.AllowNone = false;
			dataSelectorSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { dataSelectorSettings };
			props.Add(prop);
			// The enum default is ResetFilters. IncludeCleanFiltersAction, defined next, defaults
			// to false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", @"Determines how the ""Clean filters"" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			prop.DisplayName = "CleanFiltersActionBehavior";
			props.Add(prop);
			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", @"Determines if the ""Clean filters"" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			props.Add(prop);
			// The constructor default is true, and the family resolver gives Version13 true and
			// Version14 false.
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", @"", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, true }, { DesignSystemFamily.DesignSystemVersion14, false } }));
			props.Add(prop);
			// The key is UseNewPagination but the shown name is UsePaginationBar; code must read
			// it by the key.
			prop = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", @"", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, true }, { DesignSystemFamily.DesignSystemVersion14, false } }));
			props.Add(prop);
			// PaginationBarVisibleResolver is attached to both page captions, whose defaults are
			// HTML entity text. The key is PageLastCaption although its display name says
			// Previous.
			prop = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", @"", @"&laquo;");
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			props.Add(prop);
			prop = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", @"", @"&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			props.Add(prop);
			// Defaults to true, with no display name or resolver.
			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", @"", true);
			props.Add(prop);
			prop = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", @"Rows Per Page Variable Caption", @"K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			props.Add(prop);
			prop = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", @"Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			prop.DisplayName = "Freeze Column Titles";
			props.Add(prop);
			prop = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", @"Horizontal Scroll", HorizontalScrollEnum.Unset);
			prop.DisplayName = "Horizontal Scroll";
			props.Add(prop);
			prop = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", @"Persist Selected Rows", @"Persist Selected Rows", true);
			prop.DisplayName = "PersistSelectedRows";
			props.Add(prop);
			// These three grid class strings default to fixed class names with no resolvers.
			prop = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", @"CheckBox Column Class", @"LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			props.Add(prop);
			prop = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", @"Check All Class", @"LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			props.Add(prop);
			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", @"Check All And Grid Container Class", @"LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			props.Add(prop);
			// The constructor default is true, and the family resolver gives Version13 true and
			// Version14 false. The instance GenerateGridSettings accessor reads this key.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", @"Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>() { { DesignSystemFamily.DesignSystemVersion13, true }, { DesignSystemFamily.DesignSystemVersion14, false } }));
			props.Add(prop);
			// No default is passed; GridSettingsLabelresolver is attached.
			prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", @"Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			prop.Resolvers.Add(new GridSettingsLabelresolver());
			props.Add(prop);
			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", @"Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			// Version15 and Version14 map to empty strings, and Version13 maps to an HTML
			// character reference.
			prop.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string>() { { DesignSystemFamily.DesignSystemVersion15, "" }, { DesignSystemFamily.DesignSystemVersion13, "&#x25BC;" }, { DesignSystemFamily.DesignSystemVersion14, "" } }));
			props.Add(prop);
			// The default is assigned through DefaultValue after construction rather than through
			// the constructor, as with several Advanced Filters class strings below.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", @"");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			props.Add(prop);
			// Categories from here on carry no General prefix.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", @"Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			props.Add(prop);
			// Enum default OpenIfInUse, with CollapsibleAdvancedFiltersStartStateVisibleResolver
			// attached.
			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", @"Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			props.Add(prop);
			// A null description and a message-key default.
			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersTitle");
			prop.DisplayName = "Advanced Filters Title";
			props.Add(prop);
			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			props.Add(prop);
			// The next four class strings each get their default from DefaultValue.
			prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", @"");
			prop.DefaultValue = "Group_AdvancedFilters";
			props.Add(prop);
			prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", @"");
			prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			props.Add(prop);
			prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", @"");
			prop.DefaultValue = "LanviRa_AdvancedFilterRow";
			props.Add(prop);
			prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", @"");
			prop.DefaultValue = "LanviRa_FilterOptionCombo";
			props.Add(prop);
			prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersSelect");
			props.Add(prop);
			prop = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersAdd");
			props.Add(prop);
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			// imageSettings is reassigned to a fresh attribute for each image property, so no two
			// definitions share one instance.
			imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageSettings.DeclareReferences = (ReferenceType)1;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { imageSettings };
			props.Add(prop);
			prop = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", @"");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			props.Add(prop);
			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersAdd");
			props.Add(prop);
			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", @"");
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			props.Add(prop);
			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersRemove");
			props.Add(prop);
			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			imageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageSettings.DeclareReferences = (ReferenceType)1;
			imageSettings.SelfExclude = true;
			imageSettings.AllowNone = false;
			imageSettings.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { imageSettings };
			prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			props.Add(prop);
			prop = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", @"");
			prop.DefaultValue = "Image_Action";
			props.Add(prop);
			prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, @"K2BT_AdvancedFiltersRemove");
			props.Add(prop);
			prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", @"");
			prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			props.Add(prop);
			// Set once per group and reassigned for the tags collection group further down.
			// Definitions between the two assignments fall into the MultipleCombo category.
			multipleFiltersCategory = @"Grid\Filters\MultipleFilters\MultipleCombo";
			// Integer default of 3 for the summary's visible items.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, @"", 3);
			prop.DisplayName = "Summary Max Visible Items";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, @"", true);
			prop.DisplayName = "Allow Search In List";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, @"");
			prop.DisplayName = "Search In List Invite Message";
			// The resolver is given three empty language strings.
			prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, @"", true);
			prop.DisplayName = "Generate Clear Selection Action";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, @"K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, @"", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			props.Add(prop);
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, @"K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			props.Add(prop);
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, @"K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// ObjectReferenceNotNullVisibleResolver is keyed by the name of the image property
			// defined just above. Renaming that property means changing this string too.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, @"", @"&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTable_MultipleComboMainTable");
			prop.DisplayName = "Main Table Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTable_MultipleComboContainer");
			prop.DisplayName = "Table Container Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, @"", @"K2BT_MultipleComboFilterContainer");
			prop.DisplayName = "Table Filter Title Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaMultipleFilterListContainer");
			prop.DisplayName = "List Container Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, @"", @"LanviRa_FilterAttributeInCombo");
			prop.DisplayName = "List Filter Variable Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, @"", @"FreeStyleGrid_WPB");
			prop.DisplayName = "Grid Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, @"", null);
			prop.DisplayName = "Table Items To Select Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, @"", @"AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			props.Add(prop);
			// From here on, definitions fall under the TagsCollection category.
			multipleFiltersCategory = @"Grid\Filters\MultipleFilters\TagsCollection";
			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, @"K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			props.Add(prop);
			// Integer default of 2 tag columns.
			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, @"", 2);
			prop.DisplayName = "Tags Columns";
			props.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, @"K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			props.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, @"", null);
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			props.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaButton_FlatAction");
			prop.DisplayName = "Add Tag Action Class";
			props.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, @"K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			props.Add(prop);
			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, @"");
			prop.DisplayName = "Add Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			props.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, @"", @"");
			prop.DisplayName = "Remove Tag Action Caption";
			props.Add(prop);
			// ImageRestriction runs before DefaultImageResolver with SELDAZOActionTagRemove is
			// attached.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, @"", @"");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			props.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			props.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, @"K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			props.Add(prop);
			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, @"K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			props.Add(prop);
			// The default holds two class names separated by a space in one string.
			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			prop.DisplayName = "Table Container Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, @"", null);
			prop.DisplayName = "Table Grid Container Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, @"", @"FreeStyleGrid");
			prop.DisplayName = "Grid Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTagsCollectionContainer");
			prop.DisplayName = "Responsive Table Inside Grid Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, @"", null);
			prop.DisplayName = "Table All Items Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaTable_FilterTag");
			prop.DisplayName = "Table Selected Items Container Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaAttribute_TagDescription");
			prop.DisplayName = "Selected Description Variable Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaAttribute_Invisible");
			prop.DisplayName = "Invisible Selected Value Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, @"", @"K2BT_TagsCollectionFilter_SelectContainer");
			prop.DisplayName = "Items To Select Class";
			props.Add(prop);
			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, @"", @"LanviRaAttribute_BorderlessFilter");
			prop.DisplayName = "Tags Variable Class";
			props.Add(prop);
			// Defaults to true for date range filters in grids.
			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", @"", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			props.Add(prop);
			// The editor is named only by a type-name string, so a renamed editor class is not
			// caught at compile time. The default comes from three resource strings in Spanish,
			// English, Portuguese order.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", @"");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			props.Add(prop);
			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", @"", @"LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			props.Add(prop);
			// The default is an empty string rather than null.
			prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", @"", @"");
			prop.DisplayName = "Manual Definition Table Class";
			props.Add(prop);
			prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", @"", @"SideLabel");
			prop.DisplayName = "Separator Class";
			props.Add(prop);
			// The separator text default is a single hyphen.
			prop = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", @"", @"-");
			prop.DisplayName = "Separator Text";
			props.Add(prop);
			prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, @"K2BT_DateFilterOther");
			prop.DisplayName = "Manual Definition Option Text";
			props.Add(prop);
			// The defaults are lowercase expression text: serverdate() - 30 and servernow().
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", @"Manual Definition Default Date From", @"serverdate() - 30"); 
			prop.DisplayName = "Manual Definition Default Date From";
			props.Add(prop);
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", @"Manual Definition Default Date To", @"servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			props.Add(prop);
			// Enum default OneField; the description is set explicitly after construction.
			prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", @"Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			props.Add(prop);
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", @"Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			props.Add(prop);
			// Defaults to false, so the order combo shows only when compound orders exist.
			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", @"Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			props.Add(prop);
			// Defaults to false, with ActivateSortablePropertyVisibleResolver attached; the key
			// keeps the spelling ActivateSortablePropery.
			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", @"Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			props.Add(prop);
			prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), @"Labels", @"Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", @"GXM_Yes");
			props.Add(prop);
			prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), @"Labels", @"Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", @"GXM_No");
			props.Add(prop);
			// Each order caption defaults to a message key. The OtherType captions reuse the
			// numeric ascending and character descending keys.
			prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Ascending Caption"" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_NumericOrderAsc");
			props.Add(prop);
			prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Descending Caption"" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_NumericOrderDesc");
			props.Add(prop);
			prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Ascending Caption"" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_CharacterOrderAsc");
			props.Add(prop);
			prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Descending Caption"" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_CharacterOrderDesc");
			props.Add(prop);
			prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Ascending Caption"" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_DateOrderAsc");
			props.Add(prop);
			prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Descending Caption"" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_DateOrderDesc");
			props.Add(prop);
			prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Ascending Caption"" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_NumericOrderAsc");
			props.Add(prop);
			prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", @"Default ""Descending Caption"" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", @"K2BT_CharacterOrderDesc");
			props.Add(prop);
			// Empty category and description; GenerateListProgramsResolver is attached.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new GenerateListProgramsResolver());
			props.Add(prop);
			// The default wraps the variable in % on both sides of a like condition, unlike
			// StringSearch's plain like.
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", @"", @"<attName> like ""%"" + &<varName> + ""%""");
			props.Add(prop);
			// The remaining prebuilt definitions follow. ObjectVersionProperty's definition is the
			// one OnBeforeSaveKBObject stamps and Get compares.
			props.Add(OverflowMenuPositionProperty.Instance.Definition);
			props.Add(ObjectVersionProperty.Instance.Definition);
			props.Add(GeneralSettingsComponentUserControlProperty.Instance.Definition);
			// Hides the inherited Name and Description entries. GetPropDefinition finds them only
			// because the base call ran at the top.
			props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}
		public string GetSmoothUXValue()
		{
			// Reads WebUserExperience and maps only Smooth to SMOOTH; any other value gives
			// COMPATIBLE.
			return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
		}
		public bool HasSmoothUX()
		{
			// Compares against the exact text that GetSmoothUXValue returns, so the two must
			// change together.
			return GetSmoothUXValue() == "SMOOTH";
		}
		/// <summary>
		/// Builds a new attribute on each call, so definitions never share one. It assigns
		/// Attributes outright, replacing any array that was set before.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute attrs = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			attrs.DeclareReferences = (ReferenceType)1;
			attrs.SelfExclude = true;
			attrs.AllowNone = false;
			attrs.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { attrs };
		}
	}
	
}
