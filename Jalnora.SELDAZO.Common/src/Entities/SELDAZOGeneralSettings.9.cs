/*
 * Holds the one settings object of a knowledge base model: a KBObject whose named properties carry
 * generation defaults such as layouts, filter and action labels, class names, report fonts, paging
 * captions and image references. The nested settings class looks the object up by a fixed GUID in
 * a model. If the lookup finds nothing, it creates the object, gives it that GUID and saves it
 * unless the design model's version is frozen. The static accessors read and write through the
 * cached Instance, while GetSELDAZOGeneralSettings chooses between that cache and a per-model
 * lookup. ExtendObjectPropertyDefinition registers each property's type, category, default,
 * converter, reference attributes and resolvers after the base definitions, then attaches
 * InvisibleResolver to Name and Description.
 */
using System;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structures;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.Drawing;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{
	/// <summary>
	/// The Guid attribute below identifies the class type. The stored settings object is found by a
	/// different value, _GeneralSettingsObjectGUID, which the nested settings class forces onto
	/// newly created instances.
	/// </summary>
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Supplies the lookup-or-create step for SingleInstanceObject. The single static settings
		/// field holds one of these, and both Instance and GetSELDAZOGeneralSettings reach the
		/// object through it.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Works in two stages: a lookup by the fixed object GUID, then creation when that
			/// lookup gives nothing of this type. The creation branch always assigns a constructed
			/// object, so the method returns null only if construction throws.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Stays null when the key is absent or when the stored object is not a
				// SELDAZOGeneralSettings. Both cases fall through to creation below.
				SELDAZOGeneralSettings instance = null;

				//first try the standard way: check if it exists in model
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					//exists in model, retrieve it
					instance = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}

				// Example: in a fresh model no key exists for the GUID, so instance stays null and
				// a new object is built here. In a model that already holds the saved object, the
				// lookup returns it and this block is skipped.
				if (instance == null)
				{
					//it does not exist in model. Create it
					instance = new SELDAZOGeneralSettings(model);
					// Reads the GUID the new object carries after construction. When it already
					// equals the fixed GUID, neither the reassignment nor the save below runs, so
					// the object is returned without this method saving it.
					Guid objectGuid = instance.Guid;
					if (!objectGuid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
					{
						// Forcing the fixed GUID is what lets the GetKey lookup at the top of Get
						// find this object on later calls, once it has been saved.
						instance.Guid = _GeneralSettingsObjectGUID;
						// The save runs when the design model has no KBVersion or its version is
						// not frozen. With a frozen version the object is returned in memory only
						// and nothing is written to the model here.
						if (model.KB.DesignModel.KBVersion == null || !model.KB.DesignModel.KBVersion.IsFrozen)
						{
							KBObjectSavePreferences objectSavePreferences = new KBObjectSavePreferences();
							// ForceSave is switched on in the preferences handed to Save. The
							// object was created a moment ago, so this save is the step that
							// stores it in the model.
							objectSavePreferences.ForceSave = true;
							instance.Save(objectSavePreferences);
						}
					}
				}
				return instance;
			}
		}

		//Static references for the current instance
		private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// One cache object for the whole class, created with the type. InstanceCache hands it out
		/// typed as the base SingleInstanceObject, so callers can use its members without seeing
		/// the nested private class.
		/// </summary>
		private static settings instance = new settings();
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache { get { return instance; } }

		/// <summary>
		/// Every static setting accessor below goes through this property, so they all act on the
		/// cached object rather than on a model chosen by the caller. Use GetSELDAZOGeneralSettings
		/// to reach another model's settings.
		/// </summary>
		public static SELDAZOGeneralSettings Instance { get { return instance.Instance; } }

		/// <summary>
		/// Only passes the model on to KBObject. The nested settings class calls it when no stored
		/// object is found.
		/// </summary>
		public SELDAZOGeneralSettings(KBModel model) : base(model)
		{
		}

		/// <summary>
		/// Example: passing the context model returns the cached Instance, while any other model
		/// goes through settings.Get, which looks up or creates that model's object and may save
		/// it.
		/// </summary>
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// The == comparison against LanviRa.Utils.Context.Model is the only test deciding
			// whether the cache can serve the request.
			if (model == LanviRa.Utils.Context.Model)
				return (SELDAZOGeneralSettings)SELDAZOGeneralSettings.Instance;

			return instance.Get(model);
		}
		/// <summary>
		/// Conversion in both directions is done by DefaultUxConfigurationProperty's typed helpers.
		/// The same class supplies the definition registered in ExtendObjectPropertyDefinition, so
		/// the name and the type are kept in one place.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{ 
			get { return DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
			set { DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
		}		
		/// <summary>
		/// The stored key is TransactionDescriptionsLayout, with an extra s, and it is defined as a
		/// string offering Left and Top. The getter converts that text to DescriptionLayoutValue.
		/// The setter stores value.ToString(), so the text it produces must match one of those
		/// words to round-trip.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get { return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}
		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, but on the
		/// FiltersDescriptionsLayout key, whose allowed values and per-configuration defaults are
		/// set up identically.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get { return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}
		/// <summary>
		/// The setter passes the bool itself rather than text, which matches the bool definition of
		/// IncludeGenericFilter. That definition defaults to true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get { return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}
		/// <summary>
		/// The definition has its own GridActionsVisibility type, no default value and an attached
		/// GridActionsVisibilityResolver. The getter converts whatever GetPropertyValue returns
		/// through Property&lt;GridActionsVisibility&gt;.ConvertTo.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get { return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}
		/// <summary>
		/// Unlike the static accessors, this one works on the object it is called on. It therefore
		/// also serves settings objects obtained for other models through
		/// GetSELDAZOGeneralSettings.
		/// </summary>
		public OverflowMenuPositionEnum OverflowMenuPosition
		{
			get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
			set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
		}
		/// <summary>
		/// Bool key GenerateRecordCountTextblock. Its definition has no category and defaults to
		/// false.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get { return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}
		/// <summary>
		/// Both directions go through GeneratePanelTitlesProperty. Its PropertyDefinition is the
		/// first entry that ExtendObjectPropertyDefinition adds after the base call.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get { return GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
			set { GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
		}
		/// <summary>
		/// Holds a reference to an image object. The definition limits it to images through
		/// ImageRestriction and attaches an ImageResolver naming LanviRaComponentOpen.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}
		/// <summary>
		/// Turns the stored reference into the image's name by loading the object from the cached
		/// instance's model by its EntityKey. If CollapsibleOpenImage yields null, reading
		/// EntityKey throws NullReferenceException.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
			get { return (string)KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleOpenImage.EntityKey).Name; }
		}
		/// <summary>
		/// This and the two string accessors after it read class names from the Appearance
		/// category. Their defaults are given directly in the definitions, for example
		/// LanviRaTable_CollapsedComponentContainer for this key.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
		public static string ComponentContainerClass
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
		public static string ComponentIconClass
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}
		/// <summary>
		/// Counterpart of CollapsibleOpenImage for the collapse image, defined with the same image
		/// restriction and an ImageResolver naming LanviRaComponentCollapse.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}
		/// <summary>
		/// Same loading step as CollapsibleOpenImageName, including the NullReferenceException when
		/// the reference is null.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
			get { return (string)KBObject.Get(SELDAZOGeneralSettings.Instance.Model, SELDAZOGeneralSettings.CollapsibleCollapseImage.EntityKey).Name; }
		}
		//----------------------------------------------------------------------------------
		private Version GetLanviRaVersion()
		{
			// Reads the assembly's AssemblyInformationalVersionAttribute and parses its text with
			// Version. Indexing [0] throws if the attribute is absent. The Version constructor
			// throws if the text is not two to four dot-separated numbers. For example, 3.5.1
			// gives Major 3, Minor 5 and Build 1.
			return new Version((((System.Reflection.AssemblyInformationalVersionAttribute)typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion));
		}
		/// <summary>
		/// Builds the settings object's property set. Each region creates or fetches a
		/// PropDefinition, sets display text, converter, reference attributes or resolvers, and
		/// adds it. A region's setup must be finished before the next region reassigns prop, since
		/// later changes would land on the next definition.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			#region ExtendObjectPropertyDefinition
			// Working variables reused across the regions. kbObjectReferenceSettingsAttributeImage
			// gets a new attribute object each time it is assigned, so no two properties share
			// one.
			PropDefinition prop;
			KBObjectReferenceSettingsAttribute kbObjectReferenceSettingsAttributeProcedure;
			KBObjectReferenceSettingsAttribute kbObjectReferenceSettingsAttributeStyle;
			KBObjectReferenceSettingsAttribute kbObjectReferenceSettingsAttributeImage;
			KBObjectReferenceSettingsAttribute kbObjectReferenceSettingsAttributeDataSelector;
			KBObjectReference theme;
			string category;

			// Runs first so the base definitions exist. The last step of this method fetches Name
			// and Description from them by name and relies on that.
			base.ExtendObjectPropertyDefinition(propDefinition);

			#region GeneratePanelTitles
			// The definition comes prebuilt from GeneratePanelTitlesProperty. Only its description
			// text is set here, taken from Messages.
			prop = GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);
			#endregion

			#region GenerateRecordCountTextblock
			// No category is passed, so this bool sits outside the General groups that most
			// entries use. Its default is false and its description comes from Messages.
			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false); 
			prop.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);
			#endregion

			#region GridActionsVisibility
			// No default value is passed. GridActionsVisibilityResolver and the Messages
			// description are the only additions to this entry.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver()); 
			prop.Description = Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);
			#endregion

			#region GenerateGridRowSettingsSlot
			// The description repeats the key, no display name is set, and the default is true.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);
			#endregion

			#region GenerateAutoLinksInTransaction
			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
			// The display text reads Generate Autolinks In Transactions, but code must still read
			// the value by the key GenerateAutoLinksInTransaction.
			prop.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(prop);
			#endregion

			#region TransactionDescriptionLayout
			// Stored as text rather than as DescriptionLayoutValue. StandardValuesConverter with
			// BasicValuesResolver offers only Left and Top. UXConfigurationDefaultResolver
			// supplies one default per UX configuration: Top for the first and Left for the second
			// and third.
			prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left")); 
			propDefinition.Add(prop);
			#endregion

			#region Collapsible Component Open Image
			// Image reference with a null default. ImageRestriction limits it to Image objects
			// before ImageResolver, naming LanviRaComponentOpen, is added.
			prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(prop);
			#endregion

			#region Collapsible Component Collapse Image
			prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			prop.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(prop);
			#endregion

			#region Component Icon Class
			// This entry and the two class-name entries after it pass their defaults directly,
			// such as LanviRaImage_ComponentIcon here, and attach no resolver.
			prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			propDefinition.Add(prop);
			#endregion

			#region Component Container Class
			prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			propDefinition.Add(prop);
			#endregion

			#region Component Container Collapsed Class
			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(prop);
			#endregion

			#region GenerateDateFilters
			prop = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			propDefinition.Add(prop);
			#endregion

			#region GenerateDateTimeFilters
			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(prop);
			#endregion

			#region LabelDateFrom
			prop = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
			// LanguageStringResolver takes texts in Spanish, English, Portuguese order, as the
			// DefaultSemanticDateRanges entry shows with its Resources arguments. Here the
			// Portuguese text is also Desde. No default value is passed.
			prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			propDefinition.Add(prop);
			#endregion

			#region LabelDateTo
			// Here the fourth argument repeats the display text. The resolver's three texts are
			// Hasta, To and Até.
			prop = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(prop);
			#endregion

			#region DefaultDateFrom
			// The default is expression text, ServerDate() - 30, stored as a plain string. Nothing
			// in this class evaluates it. DefaultDateTo below uses ServerDate() the same way.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			propDefinition.Add(prop);
			#endregion

			#region DefaultDateTo
			prop = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
			prop.DisplayName = "Default Date To";
			propDefinition.Add(prop);
			#endregion

			#region SearchButtonLayout
			// Offers Right and Bottom through the same converter and values-resolver pair used for
			// the description layouts, with Right passed as the default.
			prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(prop);
			#endregion

			#region StringSearch
			// The default is a template holding <attName> and &<varName> placeholders. Compare
			// GenericFilterStringSearchTemplate near the end, whose default wraps the variable in
			// percent signs.
			prop = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			propDefinition.Add(prop);
			#endregion

			#region FilterDescriptionLayout
			// Mirror of TransactionDescriptionsLayout for filters: the same two values and the
			// same per-configuration defaults. The static FilterDescriptionLayout accessor reads
			// it.
			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left")); 
			propDefinition.Add(prop);
			#endregion

			#region DefaultSummaryGenerator
			// Restricted to Procedure objects through KBObjectReferenceSettingsAttribute, with
			// Hard reference declaration and AllowNone true. That is the reverse of the Theme
			// entry below, which sets AllowNone false. DefaultSummaryGeneratorResolver is attached
			// and the default is null.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null); 
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver()); 
			kbObjectReferenceSettingsAttributeProcedure = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Procedure });
			kbObjectReferenceSettingsAttributeProcedure.DeclareReferences = ReferenceType.Hard;
			kbObjectReferenceSettingsAttributeProcedure.AllowNone = true;
			kbObjectReferenceSettingsAttributeProcedure.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeProcedure };
			propDefinition.Add(prop);
			#endregion

			#region FilterSummaryRender
			// Enum property whose default is FilterSummaryRender_Enum.Tags. It gets no display
			// name and no resolver.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(prop);
			#endregion

			#region FilterSummaryEmptyStateMessage
			// Message defaults such as K2BT_FilterSummaryEmptyState are stored as plain text keys.
			// This class only stores them and does not look them up.
			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(prop);
			#endregion

			#region IncludeGenericFilter
			// The static IncludeGenericFilter accessor reads this bool. Its description says it
			// seeds the same-named property on Filter nodes.
			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			propDefinition.Add(prop);
			#endregion

			#region GenericFilterInviteMessage
			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(prop);
			#endregion

			#region GenericFilterReportLabel
			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(prop);
			#endregion

			#region Theme
			// The default is a new empty KBObjectReference, built each time this method runs, and
			// DefaultThemeResolver is attached. The attribute limits choices to the types listed
			// in StyleObject.Types, with AllowNone and AllowMissingObject both false.
			theme = new KBObjectReference();
			prop = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", theme); 
			prop.Resolvers.Add(new DefaultThemeResolver()); 
			prop.DisplayName = "WebTheme";
			kbObjectReferenceSettingsAttributeStyle = new KBObjectReferenceSettingsAttribute(LanviRa.Utils.StyleObject.Types);
			kbObjectReferenceSettingsAttributeStyle.DeclareReferences = ReferenceType.Hard;
			kbObjectReferenceSettingsAttributeStyle.AllowNone = false;
			kbObjectReferenceSettingsAttributeStyle.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeStyle };
			propDefinition.Add(prop);
			#endregion

			#region ResponsiveWebThemeProperty
			// ResponsiveWebThemeProperty brings a complete definition, and nothing about it is
			// changed here.
			propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);
			#endregion

			#region SetObjectTheme
			prop = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true); 
			prop.DisplayName = "Set Object Theme";
			propDefinition.Add(prop);
			#endregion

			#region DefaultUXConfiguration
			// Registers the definition behind the static DefaultUXConfiguration accessor.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);
			#endregion

			#region WebUserExperience
			// Typed with the MODEL WebUserExperience_Enum and given no default value, only
			// DefaultWebUserExperienceResolver. GetSmoothUXValue reads this key.
			prop = new PropDefinition("WebUserExperience", typeof(Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver()); 
			propDefinition.Add(prop);	
			#endregion

			#region UseContextualTitleForDescriptions
			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
			// InvisibleResolver is attached while the default stays true, so the value still has a
			// default even though the entry carries the invisible resolver.
			prop.Resolvers.Add(new InvisibleResolver());
			prop.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(prop);
			#endregion

			#region OrderedBy
			prop = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
			prop.DisplayName = "OrderedBy";
			propDefinition.Add(prop);
			#endregion

			#region GridLevelHeaderTitle
			// The default is null, so the per-language texts come only from
			// LanguageStringResolver. FreeStyleLevelHeaderTitle below uses the same three strings.
			prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
			prop.DisplayName = "GridLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);
			#endregion

			#region FreeStyleLevelHeaderTitle
			prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			prop.DisplayName = "FreeStyleLevelHeaderTitle";
			prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(prop);
			#endregion

			#region SelectActionInComboImage
			// The image restriction is built inline with the same settings ImageRestriction
			// applies. DefaultSelectActionInComboImageResolver is added after the attribute is
			// assigned.
			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			kbObjectReferenceSettingsAttributeImage = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
			kbObjectReferenceSettingsAttributeImage.DeclareReferences = ReferenceType.WeakExternal;
			kbObjectReferenceSettingsAttributeImage.SelfExclude = true;
			kbObjectReferenceSettingsAttributeImage.AllowNone = false;
			kbObjectReferenceSettingsAttributeImage.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeImage };
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);
			#endregion

			#region SelectActionInComboTooltip
			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip"); 
			prop.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(prop);
			#endregion

			#region AddStartEndCaptionInComboActions
			// Only the third UX configuration turns these captions on: the resolver values are
			// false, false, true, and the plain default false matches the first two.
			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);
			#endregion

			#region RowSelectionScope
			// StandardValuesConverter with BasicValuesResolver offers OnlyVisibleRows and
			// AllSelectedRows. The default is AllSelectedRows.
			prop = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" })); 
			propDefinition.Add(prop);
			#endregion

			#region ErrorMoreThanOneRowSelected
			prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			prop.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(prop);
			#endregion

			#region ErrorNoneRowsSelected
			prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
			prop.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(prop);
			#endregion

			#region DefaultActionRefreshInGridValue
			prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
			prop.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(prop);
			#endregion

			#region ConfirmMessage
			// Unlike the other message defaults, this one includes literal double quotes around
			// K2BT_AreYouSure.
			prop = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			propDefinition.Add(prop);
			#endregion

			#region ConfirmOK
			prop = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			propDefinition.Add(prop);
			#endregion

			#region ConfirmOKClass
			prop = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
			// No default value is passed. The first two UX configurations get
			// LanviRaButton_MainAction_Confirm and the third gets Button_Confirm.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);
			#endregion

			#region ConfirmCancel
			prop = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			propDefinition.Add(prop);
			#endregion

			#region ConfirmCancelClass
			prop = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
			// Each configuration gets its own class: Button_Standard, LanviRaButton_GreyAction,
			// then Button_Confirm, which the third configuration shares with ConfirmOKClass.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);
			#endregion

			#region PopUpAutoresize
			prop = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
			propDefinition.Add(prop);
			#endregion

			#region PopUpHeight
			// The popup size defaults are ints, 430 for height and 650 for width. They sit beside
			// PopUpAutoresize, which defaults to true and has no display name.
			prop = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			propDefinition.Add(prop);
			#endregion

			#region PopUpWidth
			prop = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			propDefinition.Add(prop);
			#endregion

			#region Hide Search Button
			prop = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			// Resolver values true, true, false: the first two UX configurations get true. The
			// plain default false matches the third.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);			
			#endregion

			#region ExecuteComboActionOnClick
			// Same true, true, false split as HideSearchButton, though here the plain default is
			// true.
			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			#endregion

			#region ImageActionColumnWidth
			// Int default 20 for the image action column width.
			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(prop);
			#endregion

			#region FontTitle
			// Each report font is a System.Drawing Font in the generic monospace family, created
			// anew whenever this method runs and edited through FontEditor and FontConverter.
			// Sizes are 26 bold for the title, 20 bold for not-authorized text, and 8 for the
			// filter, column and row fonts, where only the description and column fonts are bold.
			prop = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Title Font";
			propDefinition.Add(prop);
			#endregion

			#region FontNotAuthorized
			prop = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			propDefinition.Add(prop);
			#endregion

			#region FontFilterDesc
			prop = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Desc Font";
			propDefinition.Add(prop);
			#endregion

			#region FontFilterField
			prop = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Filter Field Font";
			propDefinition.Add(prop);
			#endregion

			#region FontColumns
			prop = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Columns Font";
			propDefinition.Add(prop);
			#endregion

			#region FontRowField
			prop = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
			prop.DisplayName = "Row Field Font";
			propDefinition.Add(prop);
			#endregion

			#region NotAuthorizedToViewReport
			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(prop);
			#endregion

			#region SpaceBetweenColumns
			// Int default 8 for report column spacing.
			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(prop);
			#endregion

			#region SetPermissionPrefixInAllObjects
			// Both security prefix switches default to true and live under General\Security.
			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(prop);
			#endregion

			#region EntitySecurityNameAsPermissionPrefix
			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(prop);
			#endregion

			#region Allow Runtime Column Reorder
			// Definition taken from AllowRuntimeColumnReorderSettingsProperty.Instance.
			propDefinition.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.AllowRuntimeColumnReorderSettingsProperty.Instance.Definition); 
			#endregion

			#region UseBaseTrn
			prop = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			propDefinition.Add(prop);
			#endregion

			#region NoResultsLabel
			prop = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			propDefinition.Add(prop);
			#endregion

			#region RecordCountCaption
			// The help text is the value of Messages.RecordCountCaptionHelper rather than a
			// literal.
			prop = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			propDefinition.Add(prop);
			#endregion 

			#region AvailableConditionalClasses
			// A single comma-separated string holding ten class names with no spaces between them.
			prop = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			prop.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(prop);
			#endregion

			#region ShowActionsOnlyIfAvailable
			// Resolver values true, true, false, with a plain default of true.
			prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
			prop.DisplayName = "ShowActionsOnlyIfAvailable";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			#endregion

			#region UseGenexusPaging
			prop = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
			prop.DisplayName = "UseGenexusPaging";
			propDefinition.Add(prop);
			#endregion

			#region UniversalDefaultDataSelector
			// Data selector reference, restricted the way the image references are but to
			// DataSelector objects. There is no default and no resolver.
			prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
			prop.DisplayName = "UniversalDefaultDataSelector";
			kbObjectReferenceSettingsAttributeDataSelector = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.DataSelector });
			kbObjectReferenceSettingsAttributeDataSelector.DeclareReferences = ReferenceType.WeakExternal;
			kbObjectReferenceSettingsAttributeDataSelector.SelfExclude = true;
			kbObjectReferenceSettingsAttributeDataSelector.AllowNone = false;
			kbObjectReferenceSettingsAttributeDataSelector.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeDataSelector }; 
			propDefinition.Add(prop);
			#endregion

			#region CleanFiltersActionBehavior
			// CleanFiltersActionBehavior defaults to ResetFilters, while IncludeCleanFiltersAction
			// below defaults to false.
			prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			prop.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(prop);
			#endregion

			#region IncludeCleanFiltersAction
			prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			prop.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(prop);
			#endregion

			#region GenerateMessageQueueDisplayCode
			prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
			prop.DisplayName = "GenerateMessageQueueDisplayCode";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			#endregion

			#region UseNewPagination
			// Stored under UseNewPagination but displayed as UsePaginationBar, so code must read
			// it by the stored key. Its resolver follows the true, true, false split.
			prop = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			#endregion

			#region PageLastCaption
			// The key is PageLastCaption while the display name is Page Previous Caption, so
			// readers must use the key.
			prop = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
			// PaginationBarVisibleResolver ties this caption's visibility to the pagination bar
			// setting. The default is the HTML entity text "&laquo;".
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);
			#endregion

			#region PageNextCaption
			prop = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(prop);
			#endregion

			#region HidePagingBarIfOnePage
			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true); 
			propDefinition.Add(prop);
			#endregion

			#region RowsPerPage
			// RowsPerPage is a caption text key, K2BT_RowsPerPage, even though it is typed as
			// string under General\Grid.
			prop = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			propDefinition.Add(prop);
			#endregion

			#region FreezeColumnTitles
			prop = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			prop.DisplayName = "Freeze Column Titles";
			propDefinition.Add(prop);
			#endregion

			#region HorizontalScroll
			prop = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			prop.DisplayName = "Horizontal Scroll";
			propDefinition.Add(prop);			
			#endregion

			#region LocalStorage
			// The key PersistSelectedRows sits in the LocalStorage region. This call passes six
			// arguments: the text Persist Selected Rows twice, then the value true.
			prop = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			prop.DisplayName = "PersistSelectedRows";
			propDefinition.Add(prop);
			#endregion

			#region CheckBox Column Class
			prop = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			prop.DisplayName = "CheckBox Column Class";
			propDefinition.Add(prop);
			#endregion

			#region GridCheckAllClass
			prop = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", @"LanviRa_CheckAllGrid");
			prop.DisplayName = "Check All Class";
			propDefinition.Add(prop);
			#endregion

			#region CheckAllAndGridContainerClass
			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			prop.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(prop);
			#endregion

			#region GenerateGridSettings
			// Default true with resolver values true, true, false. GridSettingsLabel and
			// GridSettingsExpandSymbol below share its GridSettings category.
			prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true); 
			prop.DisplayName = "GenerateGridSettings";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);
			#endregion

			#region GridSettingsLabel
			// No default value is passed. GridSettingsLabelresolver is attached.
			prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
			prop.DisplayName = "GridSettingsLabel";
			prop.Resolvers.Add(new GridSettingsLabelresolver()); 
			propDefinition.Add(prop);
			#endregion

			#region GridSettingsExpandSymbol
			prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
			prop.DisplayName = "GridSettingsExpandSymbol";
			// Only the second UX configuration gets a symbol, the HTML entity "&#x25BC;". The
			// others get an empty string.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);
			#endregion

			#region Responsive Design
			// The enum default AlignFields is set through DefaultValue after construction instead
			// of as a constructor argument. The category starts at Responsive Web Design, with no
			// General prefix.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(prop);
			#endregion

			#region Generate Collapsible Advanced Filters
			// From here on the categories start with Grid rather than General.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(prop);
			#endregion

			#region Collapsible Advanced Filters Start State
			// Defaults to OpenIfInUse and attaches
			// CollapsibleAdvancedFiltersStartStateVisibleResolver.
			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFiltersTitle
			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle"); 
			prop.DisplayName = "Advanced Filters Title";
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFiltersEmptyStateText
			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFilterGroupClass
			// Four-argument construction followed by DefaultValue. The same pattern sets the other
			// class names in this group.
			prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFiltersEmptyStateClass
			prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFilterRowClass
			prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFilterComboClass
			prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(prop);
			#endregion

			#region AdvancedFilterComboEmptyItemText
			prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(prop);
			#endregion

			#region AddFilterActionCaption
			prop = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);
			#endregion

			#region AddFilterActionImage
			// Inline copy of the ImageRestriction settings, with no default and no resolver.
			// RemoveFilterActionImage below repeats the settings and adds
			// RemoveFilterActionImageDefaultResolver.
			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			kbObjectReferenceSettingsAttributeImage = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
			kbObjectReferenceSettingsAttributeImage.DeclareReferences = ReferenceType.WeakExternal;
			kbObjectReferenceSettingsAttributeImage.SelfExclude = true;
			kbObjectReferenceSettingsAttributeImage.AllowNone = false;
			kbObjectReferenceSettingsAttributeImage.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeImage };
			propDefinition.Add(prop);
			#endregion

			#region AddFilterActionClass
			prop = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(prop);
			#endregion

			#region AddFilterActionTooltip
			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);
			#endregion

			#region AddFilterActionAlternateText
			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", ""); 
			// The alternate text has an empty description and takes
			// AddFilterActionAlternateTextResolver. The remove counterpart below uses
			// RemoveFilterActionAlternateTextResolver.
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver()); 
			propDefinition.Add(prop);
			#endregion

			#region RemoveFilterActionCaption
			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);
			#endregion

			#region RemoveFilterActionImage
			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
			kbObjectReferenceSettingsAttributeImage = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
			kbObjectReferenceSettingsAttributeImage.DeclareReferences = ReferenceType.WeakExternal;
			kbObjectReferenceSettingsAttributeImage.SelfExclude = true;
			kbObjectReferenceSettingsAttributeImage.AllowNone = false;
			kbObjectReferenceSettingsAttributeImage.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeImage };
			prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver()); 
			propDefinition.Add(prop);
			#endregion

			#region RemoveFilterActionClass
			prop = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
			prop.DefaultValue = "Image_Action";
			propDefinition.Add(prop);
			#endregion

			#region RemoveFilterActionTooltip
			prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);
			#endregion

			#region RemoveFilterActionAlternateText
			prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
			prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver()); 
			propDefinition.Add(prop);
			#endregion

			#region MultipleFilterCombo
			// category holds the shared group path for every entry up to the TagsCollection
			// region, where it is reassigned. An entry inserted between them gets this path.
			category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			#region MultipleFiltersComboSummaryMaxVisibleItems
			// Int default 3. Search in list and the clear selection action both default to true.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
			prop.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboAllowSearchInList
			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true); 
			prop.DisplayName = "Allow Search In List";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboSearchInListInviteMessage
			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, ""); 
			prop.DisplayName = "Search In List Invite Message";
			prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboGenerateClearSelectionAction
			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
			prop.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboGenerateClearSelectionActionCaption
			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersGenerateClearSelectionActionImage
			// Image reference with a null default. Its key is repeated as a string in the
			// ObjectReferenceNotNullVisibleResolver on the alternate text entry below, so renaming
			// it means changing that string too.
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);
			#endregion

			#region MultipleFilterGenerateClearSelectionActionClass
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFilterGenerateClearSelectionActionTooltip
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFilterGenerateClearSelectionActionAlternateText
			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// Passes the key of the clear selection image as a string, tying this alternate text
			// entry to that reference.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage")); 
			propDefinition.Add(prop);
			#endregion

			#region MultipleFilterComboExpandLabelCaption
			// Default "&#x25BC" has no trailing semicolon, unlike GridSettingsExpandSymbol.
			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC"); 
			prop.DisplayName = "Expand Label Caption";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboMainTableClass
			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable"); 
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboTableContainerClass
			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer"); 
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboTableFilterTitleClass
			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer"); 
			prop.DisplayName = "Table Filter Title Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboTitleClass
			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboListContainerClass
			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer"); 
			prop.DisplayName = "List Container Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboListFilterVariableClass
			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo"); 
			prop.DisplayName = "List Filter Variable Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboGridClass
			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB"); 
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboTableItemsToSelectContainerClass
			// Null default and no resolver. MultipleFiltersTagsGridContainerClass and
			// MultipleFiltersTagsTableAllItemsClass also have null defaults.
			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null); 
			prop.DisplayName = "Table Items To Select Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersComboItemToSelectClass
			// The stored key is MultipleFiltersComboLabelItemToSelectClass, longer than the region
			// name.
			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter"); 
			prop.DisplayName = "Label Item To Select Class";
			propDefinition.Add(prop);
			#endregion
			#endregion

			#region TagsCollection
			// Reassigns the shared category for the tags collection entries that follow.
			category = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			#region MultipleFiltersTagsInviteMessage
			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsColumns
			// Int default 2 for tag columns.
			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2); 
			prop.DisplayName = "Tags Columns";
			propDefinition.Add(prop);
			#endregion

			#region AddMultipleFilterTagsActionCaption
			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd"); 
			prop.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(prop);
			#endregion

			#region AddMultipleFilterTagsActionImage
			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null); 
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);
			#endregion

			#region AddMultipleFilterTagsActionClass
			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction"); 
			prop.DisplayName = "Add Tag Action Class";
			propDefinition.Add(prop);
			#endregion

			#region AddMultipleFilterTagsActionTooltip
			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(prop);
			#endregion

			#region AddMultipleFilterTagsActionAlternateText
			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, ""); 
			prop.DisplayName = "Add Tag Action AlternateText";
			// Names AddMultipleFilterTagsActionImage as a string. That key is defined above with a
			// null default and no resolver.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);
			#endregion

			#region RemoveMultipleFilterTagsActionCaption
			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(prop);
			#endregion

			#region RemoveMultipleFilterTagsActionImage
			// DefaultImageResolver names SELDAZOActionTagRemove for this image, while
			// AddMultipleFilterTagsActionImage has no resolver.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove")); 
			propDefinition.Add(prop);
			#endregion

			#region RemoveMultipleFilterTagsActionClass
			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove"); 
			prop.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(prop);
			#endregion

			#region RemoveMultipleFilterTagsActionTooltip
			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove"); 
			prop.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(prop);
			#endregion

			#region RemoveMultipleFilterTagsActionAlternateText
			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove"); 
			prop.DisplayName = "Remove Tag Action AlternateText";
			// Ties this alternate text to the RemoveMultipleFilterTagsActionImage key by string,
			// matching the pattern used for the add action.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsTableContainerClass
			// The default holds two class names separated by a space.
			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder"); 
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsGridContainerClass
			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null); 
			prop.DisplayName = "Table Grid Container Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsGridClass
			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid"); 
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsResponsiveTableInsideGridClass
			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer"); 
			prop.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsTableAllItemsClass
			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null); 
			prop.DisplayName = "Table All Items Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsTableSelectedItemsContainerClass
			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag"); 
			prop.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsSelectedDescriptionVariableClass
			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription"); 
			prop.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsInvisibleSelectedValueClass
			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible"); 
			prop.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsItemsToSelectClass
			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer"); 
			prop.DisplayName = "Items To Select Class";
			propDefinition.Add(prop);
			#endregion

			#region MultipleFiltersTagsVariableClass
			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter"); 
			prop.DisplayName = "Tags Variable Class";
			propDefinition.Add(prop);
			#endregion
			#endregion

			#region Date Ranges

			#region UseDateRangeFiltersInGridGeneration
			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(prop);
			#endregion

			#region DefaultSemanticDateRanges
			// Typed as DefaultSemanticDateRangeSetCollection. The editor is named as a string in
			// EditorTypeName, so renaming or moving that editor class is not caught by the
			// compiler. The per-language defaults come from Resources in Spanish, English,
			// Portuguese order.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese)); 
			propDefinition.Add(prop);
			#endregion

			#region DateRangeFilterMainTableClass
			prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeFilterManualDefinitionTableClass
			prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
			prop.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeSeparatorClass
			prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
			prop.DisplayName = "Separator Class";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeSeparatorText
			prop = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
			prop.DisplayName = "Separator Text";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeManualDefinitionOptionText
			prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
			prop.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeManualDefinitionDefaultDateFrom
			// These defaults are lowercase serverdate() - 30 and servernow(). DefaultDateFrom and
			// DefaultDateTo use ServerDate(). They are separate keys with separate defaults.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeManualDefinitionDefaultDateTo
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(prop);
			#endregion

			#region DateRangeManualInputType
			// Defaults to DateRangeManualInputType_Enum.OneField. The description notes where that
			// value is ignored.
			prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(prop);
			#endregion
			#endregion

			#region Orders

			#region GenerateColumnHeaderSortingInServer
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(prop);
			#endregion

			#region ShowOrderByWhenOnlySimpleOrders
			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(prop);
			#endregion

			#region ActivateSortablePropery
			// The key is spelled ActivateSortablePropery, and reads must use that exact spelling.
			// ActivateSortablePropertyVisibleResolver is attached.
			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(prop);
			#endregion

			#region CheckBoxCheckedDescription
			prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(prop);
			#endregion

			#region CheckBoxUncheckedDescription
			// The stored key is CheckBoxUnchedkedDescription, which differs from the region name,
			// so lookups must use the stored spelling.
			prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), @"Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(prop);
			#endregion

			#region NumericAscendingOrderCaption
			prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);
			#endregion

			#region NumericDescendingOrderCaption
			prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(prop);
			#endregion

			#region CharacterAscendingOrderCaption
			prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(prop);
			#endregion

			#region CharacterDescendingOrderCaption
			prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);
			#endregion

			#region DateAscendingOrderCaption
			prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(prop);
			#endregion

			#region DateDescendingOrderCaption
			prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(prop);
			#endregion

			#region OtherTypeAscendingOrderCaption
			// Other types reuse K2BT_NumericOrderAsc for ascending and K2BT_CharacterOrderDesc for
			// descending rather than having keys of their own.
			prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);
			#endregion

			#region OtherTypeDescendingOrderCaption
			prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);
			#endregion
			#endregion

			#region GenerateListPrograms
			// Empty category and description and no default. GenerateListProgramsResolver is the
			// only addition.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GenerateListProgramsResolver()); 
			propDefinition.Add(prop);
			#endregion

			#region GenericFilterStringSearchTemplate
			// With the escapes removed, the stored default reads <attName> like "%" + &<varName> +
			// "%".
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(prop);
			#endregion

			#region OverflowMenuPosition
			// Registers the definition behind the instance OverflowMenuPosition accessor.
			propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);
			#endregion

			#region Name and Description
			// Fetches two base definitions by name and attaches InvisibleResolver to each. This
			// depends on the base call at the top having run.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
			#endregion

			#endregion
		}

		/// <summary>
		/// Reads WebUserExperience as the WBP WebUserExperience_Enum and maps it to a mode word:
		/// AdoptionComfortable gives SMOOTH, and every other value gives COMPATIBLE.
		/// </summary>
		public string GetSmoothUXValue()
		{
			if (GetPropertyValue<Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Genexus.Common.Properties.WBP.WebUserExperience_Enum.AdoptionComfortable)
			{
				return "SMOOTH";
			}
			else
			{
				return "COMPATIBLE";
			}
		}

		public bool HasSmoothUX()
		{
			// True only when GetSmoothUXValue returns SMOOTH, which happens only when
			// WebUserExperience is AdoptionComfortable.
			return GetSmoothUXValue().Equals("SMOOTH");
		}

		/// <summary>
		/// Restricts the property to image objects
		/// </summary>
		/// <param name="definition"></param>
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute kbObjectReferenceSettingsAttributeImage;
			// A new attribute is created on each call, so the definitions passed in never share
			// one.
			kbObjectReferenceSettingsAttributeImage = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
			kbObjectReferenceSettingsAttributeImage.DeclareReferences = ReferenceType.WeakExternal;
			kbObjectReferenceSettingsAttributeImage.SelfExclude = true;
			kbObjectReferenceSettingsAttributeImage.AllowNone = false;
			kbObjectReferenceSettingsAttributeImage.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { kbObjectReferenceSettingsAttributeImage };
		}
	}
}
