/*
 * Defines the knowledge-base object that holds the pattern's general settings for a model,
 * together with the catalogue of properties it carries. A private nested loader finds the stored
 * object by a fixed GUID, rewrites a mismatched Guid, or builds a new instance. A static field
 * holds that loader, and Instance, InstanceCache and GetSELDAZOGeneralSettings hand out its
 * result. The static typed properties read and write through Instance by property name, so each
 * name they pass has to match an entry that ExtendObjectPropertyDefinition registers. That method
 * calls the base definition first, then adds the settings with their types, categories, defaults,
 * attributes and resolvers, and at the end hides the Name and Description entries.
 */
using System;
using System.Drawing;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework.References;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Resolvers;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.WBP;
using System.Reflection;
using System.ComponentModel;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	[System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", Jalnora.Architecture.Common.ObjectTypeFlags.ThemeEnabled | Jalnora.Architecture.Common.ObjectTypeFlags.TransactionEnabled | Jalnora.Architecture.Common.ObjectTypeFlags.CanHaveFilters)]    
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Loader behind the singleton cache. Its Get override returns the settings object for a
		/// given model: the stored one when it can be found, otherwise a newly constructed one.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Finds the object by the fixed _GeneralSettingsObjectGUID, not by name. Trace: GetKey
			/// returns a key, the object loads, and if its Guid differs from the fixed value the
			/// fixed value is written back and, unless the version is frozen, saved with ForceSave.
			/// If no key comes back, or the loaded object is not of this type, a new instance for
			/// the model is returned, so Get always returns an object unless a call throws.
			/// </summary>
			public override SELDAZOGeneralSettings Get(Jalnora.Architecture.Common.Objects.KBModel model)
			{
				SELDAZOGeneralSettings objToSave = null;
				// A null key means no settings object could be found under the fixed GUID in this
				// model.
				EntityKey gk = KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID);
			
				// The as cast leaves objToSave null when the stored object is some other type, and
				// that also sends control to the else branch below.
				if (gk != null)
					objToSave = KBObject.Get(model, gk) as SELDAZOGeneralSettings;

				// Computed once and only consulted when the Guid has to be rewritten. A null
				// KBVersion counts as not frozen.
				bool isFrozen = (model.KBVersion != null && model.KBVersion.IsFrozen) ? true : false;
				if (objToSave != null)
				{
					// The rewrite below runs only when the loaded object's Guid differs from the
					// fixed identity.
					Guid foundGuid = objToSave.Guid;
					if (!foundGuid.Equals (SELDAZOGeneralSettings._GeneralSettingsObjectGUID)) 
					{
						// The Guid is changed in memory before the frozen check. In a frozen
						// version the returned object therefore carries the fixed Guid without
						// that change being saved.
						objToSave.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
						KBObjectSavePreferences preferences = new KBObjectSavePreferences ();
						// When frozen, nothing is written; the preferences object is built either
						// way but is only used inside this branch.
						if (!isFrozen)
						{
							// ForceSave is requested for this single write; every other preference
							// keeps its default.
							preferences.ForceSave = true;
							objToSave.Save(preferences);
						}
					}
				}
				else
				{
					// Nothing in this method saves the new instance, so it lives only in memory
					// until some other code persists it.
					objToSave = new SELDAZOGeneralSettings(model);
				}

				return objToSave;
			}
		}

		/// <summary>
		/// The single shared loader for the process. Instance and InstanceCache both read it, and
		/// GetSELDAZOGeneralSettings calls its Get directly for any model other than the context
		/// model.
		/// </summary>
		private static SELDAZOGeneralSettings.settings instance = new SELDAZOGeneralSettings.settings();

		/// <summary>
		/// Exposes the loader typed as its SingleInstanceObject base, for callers that need the
		/// cache object itself rather than only its current value.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			get { return instance; }
		}

		/// <summary>
		/// Returns the object held by the cache. Every static setting property below goes through
		/// it, so those properties act on this one object no matter which model a caller is working
		/// with.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
			get { return instance.Instance; }
		}

		/// <summary>
		/// Fixed identity of the settings object in every model. settings.Get looks the object up
		/// by this value and writes it back onto a loaded object whose Guid differs.
		/// </summary>
		private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// For the model held in Context.Model the cached Instance is returned. Any other model
		/// goes through instance.Get on every call, so its object is looked up again each time and
		/// is not cached by this method.
		/// </summary>
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			if (model == LanviRa.Utils.Context.Model)
				return SELDAZOGeneralSettings.Instance;
			
			return instance.Get(model);			
		}

		/// <summary>
		/// Reads the version text from the AssemblyInformationalVersionAttribute of the assembly
		/// that contains this class. Indexing [0] throws when that attribute is absent. The Version
		/// constructor throws unless the text has two to four dot-separated numeric parts: 3.4.1
		/// parses, 3.4.1-beta does not.
		/// </summary>
		private Version GetLanviRaVersion()
		{
			System.Reflection.Assembly seldazoCommonAssembly = typeof(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings).Assembly;
			//Get the version from the AssemblyInformationalVersionAttribute:            
			AssemblyInformationalVersionAttribute attribute = seldazoCommonAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute;
			return new Version(attribute.InformationalVersion);
		}

		/// <summary>
		/// Delegates to the DefaultUxConfigurationProperty helper, whose PropDefinition
		/// ExtendObjectPropertyDefinition adds. Reads and writes always target Instance.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
			set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}		
	
		/// <summary>
		/// Bound to the key TransactionDescriptionsLayout (note the plural) and converted with
		/// Property&lt;T&gt;.ConvertTo. The setter stores value.ToString() because the entry is
		/// registered as a string, with Left and Top as the listed values.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get 
			{ 				
				return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); 
			}
			set
			{
				SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same pattern as TransactionDescriptionLayout, but bound to FiltersDescriptionsLayout.
		/// Renaming the key on either side breaks the lookup.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			set
			{
				SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Bound to IncludeGenericFilter, which is registered as a bool with default true. The
		/// setter stores the bool itself, not text.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get
			{
				return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			set
			{
				SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

		/// <summary>
		/// Bound to the enum-typed GridActionsVisibility entry, which carries a
		/// GridActionsVisibilityResolver and a null default. The setter stores the enum value
		/// directly.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get
			{
				return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
			}
			set
			{
				SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
			}
		}

		/// <summary>
		/// Bound to GenerateRecordCountTextblock, registered as a bool with default false and no
		/// category.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get
			{
				return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
			set
			{
				SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
			}
		}

		/// <summary>
		/// Goes through the GeneratePanelTitlesProperty helper instead of a name string. That
		/// helper's PropDefinition is the first entry ExtendObjectPropertyDefinition adds.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Reference to an image object, registered with a null default, the weak image restriction
		/// from ImageRestriction, and an ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);}
		}

		/// <summary>
		/// Resolves the reference in Instance's model and returns that object's Name.
		/// CollapsibleOpenImage is dereferenced with no check, so the setting must hold a reference
		/// when this is read.
		/// </summary>
		public static String CollapsibleOpenImageName
		{
			get { return (String)KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}

		/// <summary>
		/// Plain string style class, registered with default
		/// LanviRaTable_CollapsedComponentContainer and returned as stored.
		/// </summary>
		public static String ComponentContainerCollapsedClass
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerCollapsedClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Plain string style class, registered with default LanviRaTable_ComponentContainer.
		/// </summary>
		public static String ComponentContainerClass
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<String>("ComponentContainerClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Plain string style class, registered with default LanviRaImage_ComponentIcon.
		/// </summary>
		public static String ComponentIconClass
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<String>("ComponentIconClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Counterpart of CollapsibleOpenImage, bound to CollapsibleCollapseImage, which has its
		/// own ImageResolver name.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, so it likewise needs CollapsibleCollapseImage
		/// to hold a reference.
		/// </summary>
		public static String CollapsibleCollapseImageName
		{
			get { return (String)KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}
		
		/// <summary>
		/// Builds the property catalogue of this object. Each entry is created, given a display
		/// name, attributes or resolvers, and then added. Where five arguments are passed, they
		/// read as name, type, category path, description and default value. The static properties
		/// and the ObjectReferenceNotNullVisibleResolver arguments refer to entries by these name
		/// strings, so the names are part of the contract with other code.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition) 
		{
			base.ExtendObjectPropertyDefinition(propDefinition);

			// The helper supplies the whole PropDefinition; only its Description is set here, from
			// the resource messages.
			PropDefinition prop = GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);

			// Registered with a null category and default false. The static
			// GenerateRecordCountTextblock property reads it by this exact name.
			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);

			// Null default with a GridActionsVisibilityResolver attached. The static
			// GridActionsVisibility property converts whatever is stored to the enum.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);

			// Transaction group: the grid-row settings slot and autolink flags both default to
			// true.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			prop.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(prop);

			// Four-argument form, so no default value is passed. BasicValuesResolver lists Left
			// and Top, StandardValuesConverter is named by its assembly-qualified type name, and a
			// UXConfigurationDefaultResolver receives Top, Left and Left.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// The reference starts null. ImageRestriction then sets the attribute array, and
			// ImageResolver is given LanviRaComponentOpen.
			prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(prop);

			// Mirrors CollapsibleOpenImage, with ImageResolver given LanviRaComponentCollapse.
			prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(prop);

			// The three style-class entries for the collapsible component container each have a
			// fixed text default. The static ComponentIconClass, ComponentContainerClass and
			// ComponentContainerCollapsedClass properties read them by these names.
			prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(String), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(prop);

			// Date and DateTime filter generation both default to true.
			prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(prop);

			// No default is passed. The text comes from a LanguageStringResolver whose three
			// arguments follow the Spanish, English, Portuguese order shown by the
			// DefaultSemanticDateRanges entry further down.
			prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			propDefinition.Add(prop);

			// Same resolver scheme as LabelDateFrom, here with its own three strings.
			prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(prop);

			// Default dates are stored as expression text, ServerDate() - 30 and ServerDate(), and
			// nothing in this class evaluates them.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			prop.DisplayName = "Default Date To";
			propDefinition.Add(prop);

			// Limited to Right or Bottom through the same converter and BasicValuesResolver
			// pairing used by the layout entries, with Right as the default.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
			propDefinition.Add(prop);

			// Condition template with <attName> and <varName> placeholders. Filled with Price and
			// Search, it would read Price like &Search.
			prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			propDefinition.Add(prop);

			// This is the key that the static FilterDescriptionLayout property reads. It mirrors
			// TransactionDescriptionsLayout, down to the same listed values and the same three
			// UXConfigurationDefaultResolver arguments.
			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// Restricted to Procedure objects with a hard declared reference. AllowNone is true,
			// so an empty value is accepted here, unlike Theme. DefaultSummaryGeneratorResolver is
			// attached.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute summaryGeneratorRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			summaryGeneratorRestriction.DeclareReferences = ReferenceType.Hard;
			summaryGeneratorRestriction.AllowNone = true;
			summaryGeneratorRestriction.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { summaryGeneratorRestriction };
			propDefinition.Add(prop);

			// Enum-typed entry with default Tags and no display name, so it shows under its own
			// name.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(prop);

			// Message-code defaults such as this one are stored as plain strings; this class only
			// holds them.
			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(prop);

			// The description strings embed escaped double quotes around the node property names
			// they refer to.
			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(prop);

			// The default is an empty KBObjectReference object rather than null, while the
			// restriction sets AllowNone to false. The reference is declared hard and
			// DefaultThemeResolver is attached.
			KBObjectReference theme = new KBObjectReference();
			prop = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", theme);
			prop.Resolvers.Add(new DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			themeRestriction.DeclareReferences = ReferenceType.Hard;
			themeRestriction.AllowNone = false;
			themeRestriction.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { themeRestriction };
			propDefinition.Add(prop);

			// Comes from the ResponsiveWebThemeProperty helper and is added without local changes.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			prop.DisplayName = "Set Object Theme";
			propDefinition.Add(prop);

			// The entry that the static DefaultUXConfiguration property reads and writes through
			// the same helper.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// No default is passed, and DefaultWebUserExperienceResolver is attached.
			// GetSmoothUXValue reads this entry by the name WebUserExperience.
			prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(prop);

			// Registered with default true but carrying InvisibleResolver, like Name and
			// Description at the end of this method.
			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			prop.Resolvers.Add(new InvisibleResolver());
			prop.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(prop);

			prop = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			propDefinition.Add(prop);

			// Both header tooltips default to null and take their text from
			// LanguageStringResolver, using the same three strings.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);

			// Image reference for the combo action selector: weak reference, SelfExclude on,
			// AllowNone and AllowMissingObject off. The attribute is built inline with the same
			// settings ImageRestriction applies, and DefaultSelectActionInComboImageResolver is
			// added.
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			KBObjectReferenceSettingsAttribute imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { imageRestriction };
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(prop);

			// Default false, with UXConfigurationDefaultResolver receiving false, false, true.
			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);

			// Limited to OnlyVisibleRows or AllSelectedRows, with AllSelectedRows as the default.
			prop = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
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

			// This default keeps literal double quotes around K2BT_AreYouSure inside the stored
			// text, whereas ConfirmOK and ConfirmCancel are stored bare.
			prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			propDefinition.Add(prop);	
			
			prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			propDefinition.Add(prop);

			// Null default, so the class name comes from the three values given to
			// UXConfigurationDefaultResolver; ConfirmCancelClass below follows the same scheme.
			prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);

			// Popup sizing: autoresize defaults to true, with int defaults of 430 for height and
			// 650 for width.
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			propDefinition.Add(prop);

			prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			propDefinition.Add(prop);

			// Default false, while UXConfigurationDefaultResolver receives true, true, false;
			// ExecuteComboActionOnClick below has the same resolver values but default true.
			prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Int default of 20.
			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(prop);

			// Report fonts: each default is a new monospace System.Drawing.Font. Title is 26 bold
			// and NotAuthorized is 20 bold; the other four are size 8, with bold on filter
			// descriptions and columns. FontEditor and FontConverter are passed so the value is
			// edited and converted as a Font.
			prop = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 26, FontStyle.Bold),
																		typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Title Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 20, FontStyle.Bold),
																		typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold),
																		typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Desc Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8),
																		typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Field Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold),
																		typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Columns Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 8), 
																		typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Row Field Font";
			propDefinition.Add(prop);

			// Label entry under its own Report\Label sub-category.
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(prop);

			// Int default of 8.
			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(prop);

			// Both security prefix flags default to true.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);						
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(prop);

			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);						
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(prop);

			// Grid group: UseBaseTrn defaults to true.
			prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			propDefinition.Add(prop);

			prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			propDefinition.Add(prop);

			// The description here comes from the resource RecordCountCaptionHelper rather than a
			// literal.
			prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			propDefinition.Add(prop);

			// One comma-separated string naming ten classes, stored as a single value rather than
			// a collection.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids",
				"Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(prop);

			// Default true, with UXConfigurationDefaultResolver receiving true, true, false.
			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Default false.
			prop = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			propDefinition.Add(prop);

			// DataSelector reference with a weak declared reference, SelfExclude on, and AllowNone
			// and AllowMissingObject off. No default and no resolver are given.
			prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			KBObjectReferenceSettingsAttribute dataSelectorRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorRestriction.DeclareReferences = ReferenceType.Weak;
			dataSelectorRestriction.SelfExclude = true;
			dataSelectorRestriction.AllowNone = false;
			dataSelectorRestriction.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { dataSelectorRestriction };
			propDefinition.Add(prop);

			// Enum default ResetFilters; the IncludeCleanFiltersAction flag below defaults to
			// false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);			
			prop.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(prop);

			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(prop);

			// Default true, with UXConfigurationDefaultResolver receiving true, true, false.
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Registered as UseNewPagination but shown as UsePaginationBar. Code reading it must
			// use the registered name.
			prop = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Both this entry and PageNextCaption carry PaginationBarVisibleResolver; their text
			// defaults are stored exactly as written.
			prop = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(prop);

			// Default true, with no display name or resolver.
			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			propDefinition.Add(prop);

			// Uses a six-argument overload that passes the description text twice before the
			// default true.
			prop = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);			
			prop.DisplayName = "PersistSelectedRows";
			propDefinition.Add(prop);

			// Checkbox column and check-all classes, each with a fixed text default.
			prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(prop);

			// Default true, with UXConfigurationDefaultResolver receiving true, true, false.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			// Registered without a default value, with GridSettingsLabelresolver attached.
			prop = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			prop.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(prop);

			// UXConfigurationDefaultResolver receives an empty first and third value and a symbol
			// string as the second.
			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);

			// DefaultValue is assigned after construction rather than through the constructor; it
			// is set before Add either way.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(prop);

			// Category paths from here on start with Grid rather than General.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(prop);

			// Enum default OpenIfInUse, with CollapsibleAdvancedFiltersStartStateVisibleResolver
			// attached.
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

			// The class entries in this group set DefaultValue after construction:
			// Group_AdvancedFilters, Textblock_AdvancedFiltersEmptyState,
			// LanviRa_AdvancedFilterRow and LanviRa_FilterOptionCombo.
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

			// imageRestriction is reassigned to a new attribute object, so this entry does not
			// share the attribute made for SelectActionInComboImage, and RemoveFilterActionImage
			// gets yet another one.
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { imageRestriction };
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			// No default is passed; AddFilterActionAlternateTextResolver is attached.
			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			// Same inline image restriction as AddFilterActionImage, plus
			// RemoveFilterActionImageDefaultResolver.
			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { imageRestriction };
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

			// MultipleCombo group: the summary shows at most 3 items by default, and search in
			// list defaults to enabled.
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

			// Image reference with the ImageRestriction attribute and no resolver. The
			// alternate-text entry below names it in ObjectReferenceNotNullVisibleResolver.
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

			// The resolver argument has to equal the image entry's name,
			// MultipleFiltersGenerateClearSelectionActionImage, whose prefix differs from this
			// entry's MultipleFilterGenerate prefix.
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(prop);

			// This lacks the trailing semicolon used by GridSettingsExpandSymbol ("&#x25BC;").
			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			propDefinition.Add(prop);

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

			// Null default, so no class is preset for the items-to-select table.
			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			prop.DisplayName = "Table Items To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			propDefinition.Add(prop);

			// TagsCollection group starts here.
			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			propDefinition.Add(prop);

			// Int default of 2 columns.
			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
			prop.DisplayName = "Tags Columns";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(prop);

			// Image reference with ImageRestriction and no resolver.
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

			// Visibility is tied to AddMultipleFilterTagsActionImage through
			// ObjectReferenceNotNullVisibleResolver, so the argument must match that entry's name.
			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
			prop.DisplayName = "Add Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(prop);

			// The only image entry in the TagsCollection group with a resolver:
			// DefaultImageResolver, given SELDAZOActionTagRemove.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(prop);

			// Visibility is tied to RemoveMultipleFilterTagsActionImage by name.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			// The default holds two class names separated by a space, in one string.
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

			// Date range filters are used in grid generation by default.
			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);			
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(prop);

			// Collection-typed setting whose editor is named by a type-name string, so this class
			// holds no compile-time reference to it. The resolver takes the three Resources date
			// range sets in Spanish, English, Portuguese order.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			prop.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(prop);

			// Separator class SideLabel and separator text "-" are fixed string defaults.
			prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			prop.DisplayName = "Separator Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			prop.DisplayName = "Separator Text";
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			prop.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(prop);

			// serverdate() - 30 and servernow() are stored as text, like the other date defaults.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(prop);			

			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(prop);			

			// Enum default OneField. The Description explains when generation ignores that value.
			prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(prop);

			// Server-side header sorting defaults to true; the order-by combo for simple orders
			// defaults to false.
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(prop);

			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(prop);

			// Default false, with ActivateSortablePropertyVisibleResolver attached.
			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(prop);

			// Checked and unchecked checkbox descriptions default to GXM_Yes and GXM_No, under a
			// top-level Labels category.
			prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(prop);

			// Order caption defaults by attribute type. The OtherType pair reuses the numeric
			// ascending code and the character descending code.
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

			// Registered with an empty category and description and no default value;
			// GenerateListProgramsResolver is attached.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(prop);

			// Generic filter template. Filled with Name and Search, it reads Name like "%" +
			// &Search + "%".
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(prop);

			// Attaches InvisibleResolver to Name and Description. This method does not add those
			// entries, so they must already be registered when these lines run.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		/// <summary>
		/// Maps this object's WebUserExperience value to text: Smooth gives SMOOTH, and any other
		/// value gives COMPATIBLE. Unlike the static properties, it reads this instance, so it
		/// reflects whichever model's object it is called on.
		/// </summary>
		public String GetSmoothUXValue()
		{
			return GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
		}

		/// <summary>
		/// True only when WebUserExperience is Smooth, since that is the only case in which
		/// GetSmoothUXValue returns SMOOTH.
		/// </summary>
		public bool HasSmoothUX()
		{
			return (GetSmoothUXValue() == "SMOOTH");
		}

		/// <summary>
		/// Gives definition the image restriction: Image objects only, weak declared reference,
		/// SelfExclude on, AllowNone and AllowMissingObject off. It replaces the whole Attributes
		/// array, so any attribute set on the definition before the call is dropped. Each call
		/// builds a new attribute object, so entries never share one.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRestriction };
		}
	}
}
