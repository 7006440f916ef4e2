/*
 * Stores the pattern's general settings as one knowledge-base object per model, with typed static
 * accessors over its named property values. A caller gets the object from GetK2BGeneralSettings.
 * For the context model that is the cached Instance. For any other model the nested settings class
 * finds the object by a fixed GUID, or builds a new one when none is found. Every static property
 * below reads and writes through Instance, never through a model-specific object.
 * ExtendObjectPropertyDefinition registers the names, categories, defaults, resolvers and
 * reference restrictions that those accessors and other readers look up by string, so the string
 * keys in both places have to stay identical.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;


namespace Jalnora.SELDAZO.Common.Entities
{
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor(
        "", 
        "K2BGeneralSettings", 
        "K2BGeneralSettings",
        (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings: KBObject
    {
        /// <summary>
        /// Lookup strategy handed to the shared SingleInstanceObject field below; its Get decides
        /// how the single settings object of a given model is found, created or normalized.
        /// </summary>
        private class settings: SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Resolves the key that the model keeps for the fixed settings GUID and loads the
            /// object behind it. When there is no key, or the loaded object is not a
            /// K2BGeneralSettings (the as-cast gives null), it returns a fresh object for the
            /// model. When it finds one, it makes the object's Guid equal the fixed GUID before
            /// returning it.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings instance = null;
                // GetKey is called once here as a presence test and again on the next line to
                // load. A null key skips loading and leaves instance null.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    instance = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }

                // The new object built here is returned without a Save call in this method.
                // Callers get a working object even for a model that has never stored its
                // settings.
                if (instance == null)
                {
                    return new K2BGeneralSettings(model);
                }

                // The key was found by the fixed GUID, but the loaded object can still carry a
                // different Guid. It is overwritten so the object's own identity matches the GUID
                // used for lookup.
                if (!instance.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    instance.Guid = _GeneralSettingsObjectGUID;

                    KBVersion version = model.KB.DesignModel.KBVersion;
                    // Persisting only happens when the KB has no version object or the version is
                    // not frozen. On a frozen version the Guid change stays in memory and is not
                    // saved.
                    if (version == null || !version.IsFrozen)
                    {
                        KBObjectSavePreferences prefs = new KBObjectSavePreferences();
                        // ForceSave makes the save go through even though the only change is the
                        // Guid.
                        prefs.ForceSave = true;
                        instance.Save(prefs);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Identity of the single settings object. Both the key lookup and the Guid normalization
        /// in settings.Get use it, so changing it makes existing models look as if they had no
        /// settings object.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// One strategy object shared by every caller in the process. InstanceCache and Instance
        /// both expose it.
        /// </summary>
        private static readonly SingleInstanceObject<K2BGeneralSettings> instance = new settings();

		/// <summary>
		/// Turns the WebUserExperience property into one of two strings. Only the Smooth enum value
		/// gives "SMOOTH"; any other value, including the enum's default, gives "COMPATIBLE".
		/// </summary>
		public string GetSmoothUXValue(){
			// This local shadows the static field of the same name. It refers to the current
			// object, so the value comes from this particular settings object, not from the shared
			// Instance.
			var instance = this;

			// The value is read as the WBP-namespace enum, while the definition registered further
			// down names the type from the MODEL namespace. The comparison below uses the WBP
			// enum's Smooth member.
			var webUserExperience = instance.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience");
			
			if(webUserExperience == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth){
				return "SMOOTH";
			}else{
				return "COMPATIBLE";
			}
		}

		/// <summary>
		/// True only when GetSmoothUXValue returned exactly "SMOOTH". It depends on that method's
		/// literal, so the two strings must change together.
		/// </summary>
		public bool HasSmoothUX(){
			return (GetSmoothUXValue() == "SMOOTH");
		}

		/// <summary>
		/// Limits a reference-typed definition to Image objects. It uses a weak reference, excludes
		/// the object itself, and allows neither an empty value nor a missing target. It assigns a
		/// new Attributes array, so any attribute set earlier on the definition is replaced.
		/// Several definitions below build the same restriction inline instead of calling this.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			var imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;

			definition.Attributes = new Attribute[] { imageRestriction };
		}
        
		#region InstanceCache

		/// <summary>
		/// Exposes the shared lookup strategy so callers can resolve settings for a model other
		/// than the context one through its Get.
		/// </summary>
		public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
		{
			get { return instance; }
		}

		/// <summary>
		/// Every static typed property in the Properties region goes through this getter. Values
		/// therefore come from whatever object the shared strategy's Instance resolves to, not from
		/// a model passed in by the caller.
		/// </summary>
		public static K2BGeneralSettings Instance
		{
			get { return InstanceCache.Instance; }
		}


        /// <summary>
        /// Chooses between the cached instance and a fresh lookup. The model held in
        /// LanviRa.Utils.Context.Model gets Instance. Any other model goes to settings.Get, which
        /// may hand back a newly built object or save a Guid correction.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model)
            {
                return Instance;
            }
            else
            {
                return InstanceCache.Get(model);
            }
        }

        /// <summary>
        /// Reads the informational version attribute of the assembly that contains this class and
        /// parses it as a System.Version. Index zero assumes the attribute is present, because an
        /// absent attribute leaves an empty array. The text must be plain dotted numbers: "1.2.3"
        /// parses, while a suffix such as "1.2.3-beta" makes the Version constructor throw.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            string lanviRaVersion = (Assembly.GetAssembly(typeof(K2BGeneralSettings)).GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion;
            return new System.Version(lanviRaVersion);
        }
        #endregion InstanceCache

		#region Properties

		/// <summary>
		/// Delegates storage and conversion to the DefaultUxConfigurationProperty helper, whose
		/// definition is added in ExtendObjectPropertyDefinition.
		/// </summary>
		public static DefaultUXConfiguration DefaultUXConfiguration
		{
			get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
			set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// The property is stored as a string (Left or Top), so the getter converts the raw value
		/// to DescriptionLayoutValue and the setter writes value.ToString(). The key
		/// "TransactionDescriptionsLayout" (plural) must match the definition, not this property's
		/// name.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Same string-backed scheme as TransactionDescriptionLayout, over the
		/// "FiltersDescriptionsLayout" key. The property name and the key differ in pluralization.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Converted from the raw stored value. The definition's default of true applies when
		/// nothing has been set.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
			set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Unlike the layout properties, the enum is stored as the value itself, not as its string.
		/// The definition has a null default and a resolver attached.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
			set { Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Backed by a boolean definition whose default is false.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Like DefaultUXConfiguration, access goes through a property helper; that helper's
		/// definition is the first one added in ExtendObjectPropertyDefinition.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
			set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
		}

		/// <summary>
		/// Reference to an Image object; the definition applies ImageRestriction and an
		/// ImageResolver to it.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

        #region CollapsibleOpenImageName
        /// <summary>
        /// Turns the stored reference into the target object's name by loading it from Instance's
        /// model. There is no null check: a null reference, or a key that loads no object, throws
        /// instead of giving an empty name.
        /// </summary>
        public static string CollapsibleOpenImageName
		{
			get
			{
				return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name;
			}
		}
		#endregion CollapsibleOpenImageName

		/// <summary>
		/// CSS class names are plain strings whose defaults are set in the Appearance block of the
		/// definitions.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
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

		/// <summary>
		/// Second image reference in the collapsible pair; its definition carries its own
		/// ImageResolver name.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

        #region CollapsibleCollapseImageName
        /// <summary>
        /// Same lookup as CollapsibleOpenImageName. It needs a non-null reference that resolves to
        /// an existing object.
        /// </summary>
        public static string CollapsibleCollapseImageName
		{
			get
			{
				return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
			}
		}
		#endregion CollapsibleCollapseImageName

		#endregion Properties

		#region PropertyDefinitions

		/// <summary>
		/// Calls the base definition first, then appends every pattern-specific property. Each name
		/// given here is the key used by the accessors above and by GetPropertyValue elsewhere. The
		/// final two statements change definitions this method does not add, so they rely on the
		/// base call having registered them.
		/// </summary>
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			base.ExtendObjectPropertyDefinition(propDefinition);

			// The helper supplies a ready definition; only its description is replaced from the
			// resource strings before it is added.
			PropDefinition definition = GeneratePanelTitlesProperty.PropertyDefinition;
			definition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(definition);

			// Constructor arguments are name, type, category, description text, then default. A
			// null category leaves this property outside the named groups used below.
			definition = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			definition.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(definition);

			// The default is explicitly null, so the shown value comes from the attached
			// GridActionsVisibilityResolver.
			definition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", (object)null);
			definition.Resolvers.Add(new GridActionsVisibilityResolver());
			definition.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(definition);

			#region Transaction
			definition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(definition);

			definition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			definition.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(definition);

			// No default is passed. The values are limited to Left and Top through the converter
			// and BasicValuesResolver, and a UXConfigurationDefaultResolver with three candidates
			// is also attached. The typed TransactionDescriptionLayout accessor reads this key.
			definition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			definition.DisplayName = "Descriptions Layout";
			// StandardValuesConverter together with BasicValuesResolver turns this string property
			// into a pick list of the given values, rather than free text.
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);
			#endregion Transaction

			#region Appearance
			// Reference property with a null default. ImageRestriction limits it to Image objects,
			// and the ImageResolver is given the image name "LanviRaComponentOpen".
			definition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", (object)null);
			definition.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(definition);

			// Counterpart of CollapsibleOpenImage, with its own image name passed to the resolver.
			definition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", (object)null);
			definition.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(definition);

			// These three class-name defaults are what the ComponentIconClass,
			// ComponentContainerClass and ComponentContainerCollapsedClass accessors return until
			// changed.
			definition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			definition.DisplayName = "Component Icon Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			definition.DisplayName = "Component Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			definition.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(definition);
			#endregion Appearance

			#region Filters
			definition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			definition.DisplayName = "Generate Date Filters";
			propDefinition.Add(definition);

			// From here on, categories start with a leading backslash ("\\General\\..."), while
			// the earlier ones do not.
			definition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			definition.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(definition);

			// The label text comes from a LanguageStringResolver. Judging by the resource-based
			// call in the date-range block, its three arguments are in Spanish, English,
			// Portuguese order.
			definition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			definition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			definition.DisplayName = "Label Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			definition.DisplayName = "Label Date To";
			definition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(definition);

			// The default is an expression kept as text. Nothing here evaluates "ServerDate() -
			// 30"; it is stored and returned as a string.
			definition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			definition.DisplayName = "Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			definition.DisplayName = "Default Date To";
			propDefinition.Add(definition);

			// Pick list of Right or Bottom with Right as default; the converter and
			// BasicValuesResolver restrict input to those two.
			definition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			definition.DisplayName = "Search Button Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(definition);

			// Template text with <attName> and <varName> placeholders. This default has no
			// wildcard characters, unlike GenericFilterStringSearchTemplate at the end of the
			// method.
			definition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			definition.DisplayName = "String Search";
			propDefinition.Add(definition);

			definition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			definition.DisplayName = "Descriptions Layout";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(definition);

			// Unlike the image references, this one is restricted to Procedure objects, declared
			// as a hard reference and may be left empty (AllowNone is true). The
			// DefaultSummaryGeneratorResolver is attached as well.
			definition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", (object)null);
			definition.DisplayName = "Default Summary Generator";
			definition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			var procedureRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			procedureRestriction.DeclareReferences = ReferenceType.Hard;
			procedureRestriction.AllowNone = true;
			procedureRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { procedureRestriction };
			propDefinition.Add(definition);

			// Enum-typed property whose default, Tags, is passed straight to the constructor.
			definition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(definition);

			definition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			definition.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(definition);

			// Its default of true is what the static IncludeGenericFilter accessor returns when
			// unset.
			definition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			definition.DisplayName = "Include Generic Filter";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			definition.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(definition);

			definition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			definition.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(definition);
			#endregion Filters

			#region Themes
			// The default is an empty KBObjectReference instance rather than null. The restriction
			// that follows limits targets to StyleObject.Types with a hard reference and does not
			// allow an empty value; DefaultThemeResolver is attached too.
			KBObjectReference defaultTheme = new KBObjectReference();
			definition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
			definition.Resolvers.Add(new DefaultThemeResolver());
			definition.DisplayName = "WebTheme";
			var styleRestriction = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
			styleRestriction.DeclareReferences = ReferenceType.Hard;
			styleRestriction.AllowNone = false;
			styleRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { styleRestriction };
			propDefinition.Add(definition);

			// The responsive theme definition comes ready-made from its helper and is added as is.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			definition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			definition.DisplayName = "Set Object Theme";
			propDefinition.Add(definition);

			// Registers the definition that the static DefaultUXConfiguration accessor reads and
			// writes through its helper.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// This is the key GetSmoothUXValue reads. No default is given here, so the value shown
			// comes through DefaultWebUserExperienceResolver.
			definition = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			definition.DisplayName = "Web User Experience";
			definition.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(definition);
			#endregion Themes

			#region Labels
			// Registered with a default of true, but the InvisibleResolver is attached to it.
			definition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			definition.Resolvers.Add(new InvisibleResolver());
			definition.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(definition);

			definition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			definition.DisplayName = "OrderedBy";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", (object)null);
			definition.DisplayName = "GridLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);

			definition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", (object)null);
			definition.DisplayName = "FreeStyleLevelHeaderTitle";
			definition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(definition);
			#endregion Labels

			#region Actions
			// Same image restriction as ImageRestriction, built inline. The imageRestriction local
			// declared here is later reassigned for the add- and remove-filter images.
			definition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			definition.DisplayName = "SelectActionInComboImage";
			var imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRestriction };
			definition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			definition.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			definition.DisplayName = "Add Start/End Captions In Combo Actions";
			// The UX-dependent resolver works with boolean candidates too. Here two candidates are
			// false and one is true, next to a constructor default of false.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(definition);

			definition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			definition.DisplayName = "RowSelectionScope";
			definition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			definition.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			definition.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			definition.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(definition);

			definition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			definition.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(definition);

			// The default includes the surrounding double quotes as part of the text, unlike the
			// neighboring message defaults.
			definition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			definition.DisplayName = "ConfirmMessage";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			definition.DisplayName = "ConfirmOK";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", (object)null);
			// The default is null; the class name comes from the three candidates given to
			// UXConfigurationDefaultResolver.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			definition.DisplayName = "ConfirmOKClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			definition.DisplayName = "ConfirmCancel";
			propDefinition.Add(definition);

			definition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", (object)null);
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			definition.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(definition);

			// Integer defaults: a height of 430 here and a width of 650 below. Both sit next to
			// PopUpAutoresize, whose default is true.
			definition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			definition.DisplayName = "PopUpHeight";
			propDefinition.Add(definition);

			definition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			definition.DisplayName = "PopUpWidth";
			propDefinition.Add(definition);

			definition = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			definition.DisplayName = "Hide Search Button";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			definition.DisplayName = "Execute Combo Action On Click";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			definition.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(definition);
			#endregion Actions

			#region Report
			// Font properties pass a default Font plus FontEditor and FontConverter, so the
			// designer edits them with the standard font dialog. Each default is a new monospace
			// Font, here 26 points bold.
			definition = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Title Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "NotAuthorized Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Desc Font";
			propDefinition.Add(definition);

			// The field fonts use the same 8-point monospace family as their description fonts,
			// but without the bold style.
			definition = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Filter Field Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Columns Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			definition.DisplayName = "Row Field Font";
			propDefinition.Add(definition);

			definition = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			definition.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(definition);

			// Integer spacing with a default of 8.
			definition = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			definition.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(definition);
			#endregion Report

			#region Security
			// Both security flags default to true.
			definition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
			definition.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(definition);

			definition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			definition.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(definition);
			#endregion Security

			#region Grid
			definition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			definition.DisplayName = "UseBaseTrn";
			propDefinition.Add(definition);

			definition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			definition.DisplayName = "NoResultsLabel";
			propDefinition.Add(definition);

			// The description text comes from the resource strings instead of a literal.
			definition = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			definition.DisplayName = "RecordCountCaption";
			propDefinition.Add(definition);

			// One comma-separated string holding ten class names. Consumers have to split it;
			// adding a class means appending to this text.
			definition = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			definition.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(definition);

			definition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			definition.DisplayName = "ShowActionsOnlyIfAvailable";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Defaults to false, unlike most of the surrounding boolean grid options.
			definition = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			definition.DisplayName = "UseGenexusPaging";
			propDefinition.Add(definition);
			#endregion Grid

			#region Filters
			// Restricted to DataSelector objects with a weak reference, self-exclusion and no
			// empty value allowed. It has no default or resolver.
			definition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			definition.DisplayName = "UniversalDefaultDataSelector";
			var dataSelectorRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorRestriction.DeclareReferences = ReferenceType.Weak;
			dataSelectorRestriction.SelfExclude = true;
			dataSelectorRestriction.AllowNone = false;
			dataSelectorRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { dataSelectorRestriction };
			propDefinition.Add(definition);

			// The enum default is ResetFilters, while the flag below that controls generating the
			// action defaults to false.
			definition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			definition.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(definition);

			definition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			definition.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(definition);
			#endregion Filters

			definition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			definition.DisplayName = "GenerateMessageQueueDisplayCode";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			#region Responsive Web Design
			// The stored key is UseNewPagination, while the designer shows UsePaginationBar. Code
			// has to read it by the key.
			definition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			definition.DisplayName = "UsePaginationBar";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			// Both pagination captions get a PaginationBarVisibleResolver and HTML entity
			// defaults. This key is shown as "Page Previous Caption".
			definition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			definition.DisplayName = "Page Previous Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			definition.DisplayName = "Page Next Caption";
			definition.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(definition);
			#endregion Responsive Web Design

			#region Grid
			definition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			definition.DisplayName = "RowsPerPage";
			propDefinition.Add(definition);

			definition = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
			definition.DisplayName = "Freeze Column Titles";
			propDefinition.Add(definition);

			definition = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
			definition.DisplayName = "Horizontal Scroll";
			propDefinition.Add(definition);

			// This call uses a six-argument overload; the boolean true in the last position is its
			// default.
			definition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			definition.DisplayName = "PersistSelectedRows";
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			definition.DisplayName = "CheckBox Column Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			definition.DisplayName = "Check All Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			definition.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(definition);

			// Grid-settings options sit in a deeper "\\General\\Grid\\GridSettings" category. The
			// label below has no default and relies on GridSettingsLabelresolver.
			definition = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
			definition.DisplayName = "GenerateGridSettings";
			definition.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			definition.DisplayName = "GridSettingsLabel";
			definition.Resolvers.Add(new GridSettingsLabelresolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			definition.DisplayName = "GridSettingsExpandSymbol";
			// Among the three candidates, only one is a non-empty entity; the other two are empty
			// strings.
			definition.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(definition);
			#endregion Grid

			// This definition and several in the advanced-filters block set DefaultValue after
			// construction instead of passing it to the constructor.
			definition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			definition.DisplayName = "No Skip Responsive Sizes Default";
			definition.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(definition);

			#region AdvancedFilters
			// Advanced-filter properties use "Grid\\Advanced Filters", outside the "General" tree
			// used above.
			definition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			definition.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(definition);

			// Besides its OpenIfInUse default, the start-state property carries a visibility
			// resolver.
			definition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			definition.DisplayName = "Collapsible Advanced Filters Start State";
			definition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			definition.DisplayName = "Advanced Filters Title";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			definition.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(definition);

			definition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// The add-filter image has the image restriction but no default resolver, while the
			// remove-filter image below adds RemoveFilterActionImageDefaultResolver.
			definition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRestriction };
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(definition);

			// No default is given; the alternate-text value is handled by
			// AddFilterActionAlternateTextResolver.
			definition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			definition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageRestriction.DeclareReferences = ReferenceType.Weak;
			imageRestriction.SelfExclude = true;
			imageRestriction.AllowNone = false;
			imageRestriction.AllowMissingObject = false;
			definition.Attributes = new Attribute[] { imageRestriction };
			definition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			definition.DefaultValue = "Image_Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			definition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(definition);
			#endregion AdvancedFilters

			#region MultipleFiltersCombo
			// One category string is shared by the following multiple-combo definitions and is
			// reassigned for the tags-collection block. Moving a definition across that
			// reassignment changes its category.
			string category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Integer default 3 for how many selected items the summary shows.
			definition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
			definition.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
			definition.DisplayName = "Allow Search In List";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
			definition.DisplayName = "Search In List Invite Message";
			definition.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
			definition.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(definition);

			// Image reference limited by ImageRestriction. Its exact name is passed to the
			// visibility resolver of the alternate-text property below, so renaming it breaks that
			// link.
			definition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", (object)null);
			definition.DisplayName = "Clear Selection Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(definition);

			// ObjectReferenceNotNullVisibleResolver is tied by name to the image property above.
			// The string must match that definition's name exactly, including its
			// "MultipleFilters" prefix.
			definition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
			definition.DisplayName = "Clear Selection Action Alternate Text";
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(definition);

			// The default is an HTML numeric character reference written without its closing
			// semicolon, which the grid-settings expand symbol above has.
			definition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
			definition.DisplayName = "Expand Label Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
			definition.DisplayName = "Table Filter Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
			definition.DisplayName = "Combo Title Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
			definition.DisplayName = "List Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
			definition.DisplayName = "List Filter Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", (object)null);
			definition.DisplayName = "Table Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
			definition.DisplayName = "Label Item To Select Class";
			propDefinition.Add(definition);
			#endregion MultipleFiltersCombo

			#region TagsCollection
			// Reassigns the shared category, so every definition from here to the date-range block
			// lands under TagsCollection.
			category = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			definition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
			definition.DisplayName = "Filter Invite Message";
			propDefinition.Add(definition);

			// Integer default 2 for the number of tag columns.
			definition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
			definition.DisplayName = "Tags Columns";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", (object)null);
			definition.DisplayName = "Add Tag Action Image";
			ImageRestriction(definition);
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
			definition.DisplayName = "Add Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
			definition.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
			definition.DisplayName = "Add Tag Action AlternateText";
			// This alternate-text property's visibility depends on the image property named in the
			// resolver argument.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
			definition.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(definition);

			// A reference-typed property with an empty-string default. The restriction is applied,
			// and DefaultImageResolver is given the image name "K2BActionTagRemove".
			definition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
			definition.DisplayName = "Remove Tag Action Image";
			ImageRestriction(definition);
			definition.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
			definition.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(definition);

			definition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
			definition.DisplayName = "Remove Tag Action AlternateText";
			// Same name-based link as above, here to RemoveMultipleFilterTagsActionImage.
			definition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(definition);

			// The default holds two space-separated class names, applied together.
			definition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			definition.DisplayName = "Table Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", (object)null);
			definition.DisplayName = "Table Grid Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
			definition.DisplayName = "Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
			definition.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", (object)null);
			definition.DisplayName = "Table All Items Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
			definition.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
			definition.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
			definition.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
			definition.DisplayName = "Items To Select Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
			definition.DisplayName = "Tags Variable Class";
			propDefinition.Add(definition);
			#endregion TagsCollection

			#region DateRangeFilters
			definition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			definition.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(definition);

			// Collection-typed property. The designer editor is named by a type-name string, so
			// the editor type is resolved by name. Its language defaults come from three resource
			// strings in Spanish, English, Portuguese order.
			definition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			definition.DisplayName = "Default Semantic Date Ranges";
			definition.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			definition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			definition.DisplayName = "Main Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			definition.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			definition.DisplayName = "Separator Class";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			definition.DisplayName = "Separator Text";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			definition.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(definition);

			// Date defaults are expression text, as with DefaultDateFrom. The "to" default here
			// uses servernow() rather than ServerDate().
			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			definition.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(definition);

			definition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			definition.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(definition);

			// Its long Description, set below, replaces the short text passed to the constructor.
			definition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			definition.DisplayName = "Manual Input Type";
			definition.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(definition);
			#endregion DateRangeFilters

			#region Orders
			definition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			definition.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(definition);

			definition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			definition.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(definition);

			// The key is spelled "ActivateSortablePropery" and must be read with exactly that
			// spelling; only the display name reads differently.
			definition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			definition.DisplayName = "Activate Sortable Grids (Client Sorting)";
			definition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(definition);
			#endregion Orders

			// The check-box description keys have no display name set.
			// "CheckBoxUnchedkedDescription" is the exact key to use.
			definition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(definition);

			definition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(definition);

			#region OrdersDescendingAscending
			// Caption defaults are message keys. Their description says <AttDescription> is
			// replaced with the order attribute's description.
			definition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(definition);

			// For other attribute types, the ascending caption reuses the numeric ascending key
			// and the descending caption reuses the character descending key.
			definition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(definition);

			definition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(definition);
			#endregion OrdersDescendingAscending

			// Empty category and description with no default. The value comes from
			// GenerateListProgramsResolver.
			definition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			definition.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(definition);

			// Unlike StringSearch, this template wraps the variable in wildcards. With <attName>
			// as Name and <varName> as Filter, it reads Name like "%" + &Filter + "%".
			definition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(definition);

			// Hides the inherited Name and Description properties by attaching InvisibleResolver.
			// Both must already exist, so this has to run after the base call at the top of the
			// method.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

		#endregion PropertyDefinitions
	}
}
