/*
 * Defines the knowledge-base object that stores one model's general generation settings and
 * exposes them through accessors. A nested SingleInstanceObject subclass finds the stored object
 * through a fixed GUID key. When it finds none, it creates an unsaved object; when the found
 * object's Guid differs from the key, it resets the Guid and saves the object. Every static
 * property reads and writes through the shared Instance, while OverflowMenuPosition,
 * GetSmoothUXValue and HasSmoothUX work on whichever object they are called on.
 * ExtendObjectPropertyDefinition registers each setting's name, type, category, default and
 * resolvers, and every string key used by an accessor must match a name registered there.
 */
using System;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.PropertiesDefinition;
using System.Drawing;

using StandardValuesConverter = Artech.Common.Properties.StandardValuesConverter;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Entities
{
    /// <summary>
    /// The interop Guid attribute fixes Type.GUID for this class. It is a different value from
    /// _GeneralSettingsObjectGUID, which keys the single stored settings object of a model rather
    /// than the type itself.
    /// </summary>
    [System.Runtime.InteropServices.Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", ObjectName, DisplayName, ObjectTypeFlags.Exportable)]
    public class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Key of the single stored settings object in each model. settings.Get looks the object up
        /// by this key and forces a found object's Guid back to it. A different value here would
        /// make Get find nothing for an existing model and build a new object instead.
        /// </summary>
        private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// One static cache shared by every caller and every model. It is an instance of the nested
        /// settings class, so any lookup the base class routes through Get uses the override below.
        /// </summary>
        private static readonly SingleInstanceObject<K2BGeneralSettings> instance = new settings();

        /// <summary>
        /// Exposes the cache object itself, so callers can ask it for a specific model through Get
        /// instead of taking the current instance.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get { return instance; }
        }
        /// <summary>
        /// Returns the cache's current instance. GetK2BGeneralSettings treats this as the object
        /// for Context.Model, and every static setting accessor below reads and writes through it.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            get
            {
                return instance.Instance;
            }
        }
        #region Constants
        /// <summary>
        /// ObjectName and DisplayName are consumed by the KBObjectDescriptor attribute on the
        /// class, and attribute arguments must be compile-time constants, so these have to stay
        /// const.
        /// </summary>
        internal const string ObjectName = "K2BGeneralSettings";
        internal const string DisplayName = "K2BGeneralSettings";

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an in-memory object bound to the model. settings.Get uses it when the model has
        /// no stored settings object under the fixed key, and nothing in this constructor saves it.
        /// </summary>
        public K2BGeneralSettings(KBModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Chooses where the object comes from. For Context.Model it returns the cached Instance;
        /// for any other model it calls instance.Get, which repeats the key lookup on each call.
        /// Example: passing a second, non-current model returns that model's stored object, or a
        /// fresh unsaved one if it has none. The static accessors still go to Instance, so read
        /// such an object's values through its own GetPropertyValue or its instance members.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == Context.Model)
                return K2BGeneralSettings.Instance;
            return instance.Get(model);
        }
        #endregion

        #region Settings API
        /// <summary>
        /// Cache subclass that supplies the per-model lookup. It is private and is reached only
        /// through the static instance field.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Returns the model's settings object in one of three ways. It returns a new unsaved
            /// object when nothing usable is found under the fixed key. It returns the found object
            /// unchanged when its Guid already matches. Otherwise it returns the found object with
            /// its Guid reset and, where the version allows, saved.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings generalSettingsObject = null;
                // GetKey is asked first, so KBObject.Get runs only when a key exists. The as-cast
                // leaves the variable null when the stored object is not a K2BGeneralSettings,
                // which sends that case into the creation branch as well.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                    generalSettingsObject = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;

                if (generalSettingsObject == null)
                {
                    // The new object's Guid is not set to _GeneralSettingsObjectGUID and it is not
                    // saved here. Unless it is stored under the key in between, a later call to
                    // this method for the same model finds nothing again and builds another new
                    // object.
                    generalSettingsObject = new K2BGeneralSettings(model);
                    return generalSettingsObject;
                }

                // Handles the case where the object found under the fixed key reports a different
                // Guid. The Guid is forced back so that the object and its key agree.
                if (!generalSettingsObject.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    generalSettingsObject.Guid = _GeneralSettingsObjectGUID;
                    // A save is attempted only when the design model's version is null or not
                    // frozen. On a frozen version the Guid change stays in memory only, and the
                    // object is still returned.
                    KBVersion version = model.KB.DesignModel.KBVersion;
                    if (version == null || !version.IsFrozen)
                    {
                        KBObjectSavePreferences pref = new KBObjectSavePreferences();
                        pref.ForceSave = true;
                        generalSettingsObject.Save(pref);
                    }
                }
                // Reached when the found object already had the right Guid, or after it was reset.
                // The same object is returned whether or not the save ran.
                return generalSettingsObject;
            }
        }
        #endregion

        #region  Properties
        /// <summary>
        /// Typed accessor through DefaultUxConfigurationProperty, whose definition is registered in
        /// the UX region of ExtendObjectPropertyDefinition. The key name and the conversion live in
        /// that helper rather than in a string here.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }

        /// <summary>
        /// Reads the string stored under TransactionDescriptionsLayout (plural, as registered) and
        /// converts it with Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The setter stores
        /// value.ToString(), so the enum is kept as its member name. Example: a member named Top
        /// would be stored as the text Top, one of the two strings the registered
        /// BasicValuesResolver is given.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Uses the same scheme as TransactionDescriptionLayout but under the
        /// FiltersDescriptionsLayout key. That key is registered in the Filters region with the
        /// same two values and the same three-value UX resolver.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Unlike the layout accessors, this setter and those of GridActionsVisibility and
        /// GenerateRecordCountTextblock pass the value itself rather than its string form. Reads
        /// convert back with Property&lt;T&gt;.ConvertTo.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// The only instance property among the setting accessors. It reads and writes this object
        /// through OverflowMenuPositionProperty, so on an object obtained for another model it
        /// reflects that model rather than Instance.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
            set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
        }

        public static bool GenerateRecordCountTextblock
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Goes through GeneratePanelTitlesProperty, the same helper whose PropertyDefinition is
        /// registered first in the General region.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value);}
        }
        
		/// <summary>
		/// Holds a reference to an image object. Its registered definition is restricted with
		/// ImageRestriction and has an ImageResolver attached.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage {
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}
		/// <summary>
		/// Resolves the stored reference's EntityKey against Instance.Model and returns that
		/// object's Name. It reads EntityKey directly, so it expects CollapsibleOpenImage to hold a
		/// reference.
		/// </summary>
		public static string CollapsibleOpenImageName {
			get { return KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}
		/// <summary>
		/// Plain string settings read with GetPropertyValue&lt;string&gt;. Their registered
		/// defaults are the class names given in the Responsive Web Properties region.
		/// </summary>
		public static string ComponentContainerCollapsedClass {
			get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
		public static string ComponentContainerClass {
			get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
		public static string ComponentIconClass {
			get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { Instance.SetPropertyValue("ComponentIconClass", value); }
		}
		public static KBObjectReference CollapsibleCollapseImage {
			get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}
		/// <summary>
		/// Same lookup as CollapsibleOpenImageName, applied to CollapsibleCollapseImage, with the
		/// same expectation that a reference is set.
		/// </summary>
		public static string CollapsibleCollapseImageName {
			get { return KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}

		#endregion
		
        #region GET VERSION
        private Version GetLanviRaVersion()
        {
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
        }
        #endregion

        #region ExtendObjectPropertyDefinition
        /// <summary>
        /// Builds the object's full property set by adding each setting's PropDefinition to props
        /// in order. Most entries pass name, type, category path, description and default to the
        /// constructor, then set DisplayName, resolvers or reference attributes before the Add
        /// call. Any key read elsewhere by string must match the name given here exactly, including
        /// its spelling.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            // The base definitions go in first. The Name and Description definitions hidden at the
            // end of this method are not added anywhere in this method, so they have to come from
            // this call or already be in props.
            base.ExtendObjectPropertyDefinition(props);

            // propDef and meta are reused for every setting. Each setting gets a freshly
            // constructed PropDefinition, and each reference setting a fresh
            // KBObjectReferenceSettingsAttribute, so no two definitions share attribute state.
            PropDefinition propDef;
            KBObjectReferenceSettingsAttribute meta;
            string category;

            #region General
            // The helper supplies the definition. Only its Description is filled from the Messages
            // resources before it is added.
            propDef = GeneratePanelTitlesProperty.PropertyDefinition;
            propDef.Description = Messages.GeneratePanelTitlesPropertyDescription;
            props.Add(propDef);

            // The constructor arguments here are name, type, category, description and default. In
            // this call the category is null and the default is false.
            propDef = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            propDef.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            props.Add(propDef);

            // Null default with a GridActionsVisibilityResolver attached. The static
            // GridActionsVisibility accessor converts the stored value back to the enum.
            propDef = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            propDef.Resolvers.Add(new GridActionsVisibilityResolver());
            propDef.Description = Messages.GridActionsVisibilityPropertyDescription;
            props.Add(propDef);
            #endregion

            #region Transaction
            // Transaction settings. Both flags default to true, and GenerateAutoLinksInTransaction
            // gets a display name that differs from its key.
            propDef = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(propDef);

            propDef = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            propDef.DisplayName = "Generate Autolinks In Transactions";
            props.Add(propDef);

            // Four-argument form: the fourth argument is the description, and no default is
            // passed. The two resolvers added below are attached instead.
            propDef = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            propDef.DisplayName = "Descriptions Layout";
            // Pairs the StandardValuesConverter with a BasicValuesResolver given exactly "Left"
            // and "Top". The same pairing is used for SearchButtonLayout,
            // FiltersDescriptionsLayout and RowSelectionScope.
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
            // UXConfigurationDefaultResolver receives three candidate values. Which one applies is
            // decided inside that resolver, not here.
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(propDef);
            #endregion

            #region Responsive Web Properties
            // Image reference with a null default. ImageRestriction limits it to image objects,
            // and then an ImageResolver is attached. ImageRestriction replaces propDef.Attributes,
            // so any attribute assigned to the same definition before that call would be lost.
            propDef = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            propDef.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            props.Add(propDef);

            propDef = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            propDef.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            props.Add(propDef);

            // Default class names for the collapsible component. The static accessors
            // ComponentIconClass, ComponentContainerClass and ComponentContainerCollapsedClass
            // read these keys.
            propDef = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
            propDef.DisplayName = "Component Icon Class";
            props.Add(propDef);

            propDef = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
            propDef.DisplayName = "Component Container Class";
            props.Add(propDef);

            propDef = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            propDef.DisplayName = "Component Container Collapsed Class";
            props.Add(propDef);
            #endregion

            #region Filters
            propDef = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
            propDef.DisplayName = "Generate Date Filters";
            props.Add(propDef);

            propDef = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            propDef.DisplayName = "Generate DateTime Filters";
            props.Add(propDef);

            // No default is passed for the two date labels. Each has a LanguageStringResolver
            // attached with three variant texts.
            propDef = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            propDef.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            propDef.DisplayName = "Label Date From";
            props.Add(propDef);

            propDef = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            propDef.DisplayName = "Label Date To";
            propDef.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(propDef);

            // Default date bounds are stored as expression text, for example "ServerDate() - 30".
            // Nothing in this class evaluates them.
            propDef = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            propDef.DisplayName = "Default Date From";
            props.Add(propDef);

            propDef = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            propDef.DisplayName = "Default Date To";
            props.Add(propDef);

            propDef = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            propDef.DisplayName = "Search Button Layout";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
            props.Add(propDef);

            // The default is a template string with <attName> and &<varName> placeholders. Nothing
            // in this class substitutes them.
            propDef = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            propDef.DisplayName = "String Search";
            props.Add(propDef);

            propDef = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            propDef.DisplayName = "Descriptions Layout";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(propDef);

            // Procedure reference with a Hard reference declaration. AllowNone is true, so it may
            // be left empty, while AllowMissingObject is false. A DefaultSummaryGeneratorResolver
            // is attached.
            propDef = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            propDef.DisplayName = "Default Summary Generator";
            propDef.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            meta = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            meta.DeclareReferences = ReferenceType.Hard;
            meta.AllowNone = true;
            meta.AllowMissingObject = false;
            // Assigning a new one-element array replaces any attributes the definition had, so the
            // reference settings end up as its only attribute.
            propDef.Attributes = new System.Attribute[] { meta };
            props.Add(propDef);

            // Enum-typed setting whose default is FilterSummaryRender_Enum.Tags. No DisplayName is
            // set, so the key is the only name this method gives it.
            propDef = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(propDef);

            propDef = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            propDef.DisplayName = "Filter Summary Empty State Message";
            props.Add(propDef);

            // The description contains escaped quotes, so the quoted property name is part of the
            // description text.
            propDef = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            propDef.DisplayName = "Include Generic Filter";
            props.Add(propDef);

            propDef = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            propDef.DisplayName = "Generic Filter Invite Message";
            props.Add(propDef);

            propDef = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            propDef.DisplayName = "Generic Filter Report Label";
            props.Add(propDef);
            #endregion

            #region Theme
            // Theme reference restricted to StyleObject.Types, with a Hard reference declaration
            // and AllowNone false. Its default is an empty KBObjectReference rather than null, and
            // a DefaultThemeResolver is attached.
            propDef = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", new KBObjectReference());
            propDef.Resolvers.Add(new DefaultThemeResolver());
            propDef.DisplayName = "WebTheme";
            meta = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
            meta.DeclareReferences = ReferenceType.Hard;
            meta.AllowNone = false;
            meta.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { meta };
            props.Add(propDef);

            // Added exactly as supplied by the helper, with no changes here.
            props.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            propDef = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            propDef.DisplayName = "Set Object Theme";
            props.Add(propDef);
            #endregion

            #region UX
            // Definition behind the static DefaultUXConfiguration accessor.
            props.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default; a DefaultWebUserExperienceResolver is attached. GetSmoothUXValue reads
            // this key and maps its value to "SMOOTH" or "COMPATIBLE".
            propDef = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            propDef.DisplayName = "Web User Experience";
            propDef.Resolvers.Add(new DefaultWebUserExperienceResolver());
            props.Add(propDef);
            #endregion

            #region Labels
            // Kept in the set but given an InvisibleResolver, as Name and Description are at the
            // end of this method.
            propDef = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            propDef.Resolvers.Add(new InvisibleResolver());
            propDef.DisplayName = "Use contextual title for descriptions";
            props.Add(propDef);

            propDef = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            propDef.DisplayName = "OrderedBy";
            props.Add(propDef);

            // Tooltip texts sit in a nested category path. Each gets a LanguageStringResolver with
            // three variants, and the default is null.
            propDef = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            propDef.DisplayName = "GridLevelHeaderTitle";
            propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(propDef);

            propDef = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            propDef.DisplayName = "FreeStyleLevelHeaderTitle";
            propDef.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(propDef);
            #endregion

            #region Actions
            // Image reference declared Weak, with SelfExclude set and AllowNone and
            // AllowMissingObject both false. These are the same settings ImageRestriction applies;
            // they are written out inline here and for the advanced filter images.
            propDef = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
            propDef.DisplayName = "SelectActionInComboImage";
            meta = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            meta.DeclareReferences = ReferenceType.Weak;
            meta.SelfExclude = true;
            meta.AllowNone = false;
            meta.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { meta };
            propDef.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            props.Add(propDef);

            propDef = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            propDef.DisplayName = "SelectActionInComboTooltip";
            props.Add(propDef);

            propDef = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            propDef.DisplayName = "Add Start/End Captions In Combo Actions";
            // Boolean form of UXConfigurationDefaultResolver: it gets three candidate bools, while
            // false is passed as the plain default.
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            props.Add(propDef);

            // Two allowed strings are set through the converter and BasicValuesResolver pairing.
            // The default "AllSelectedRows" is one of them.
            propDef = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            propDef.DisplayName = "RowSelectionScope";
            propDef.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            propDef.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
            props.Add(propDef);

            propDef = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            propDef.DisplayName = "ErrorMoreThanOneRowSelected";
            props.Add(propDef);

            propDef = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            propDef.DisplayName = "ErrorNoneRowsSelected";
            props.Add(propDef);

            propDef = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            propDef.DisplayName = "Default Action Refresh Grid Value";
            props.Add(propDef);

            // This default includes the double quotes as part of the string, unlike the
            // neighbouring message keys, so any consumer receives the quoted text.
            propDef = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            propDef.DisplayName = "ConfirmMessage";
            props.Add(propDef);

            propDef = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            propDef.DisplayName = "ConfirmOK";
            props.Add(propDef);

            // Null default; the resolver is given three class names as candidates.
            // ConfirmCancelClass below follows the same pattern.
            propDef = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            propDef.DisplayName = "ConfirmOKClass";
            props.Add(propDef);

            propDef = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            propDef.DisplayName = "ConfirmCancel";
            props.Add(propDef);

            propDef = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            propDef.DisplayName = "ConfirmCancelClass";
            props.Add(propDef);

            // No DisplayName is set for PopUpAutoresize. The popup height and width defaults that
            // follow are 430 and 650.
            propDef = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            props.Add(propDef);

            propDef = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            propDef.DisplayName = "PopUpHeight";
            props.Add(propDef);

            propDef = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            propDef.DisplayName = "PopUpWidth";
            props.Add(propDef);

            // The declared default is false, while the UX resolver is given true, true and false
            // as candidates.
            propDef = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            propDef.DisplayName = "Hide Search Button";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(propDef);

            propDef = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            propDef.DisplayName = "Execute Combo Action On Click";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(propDef);

            propDef = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            propDef.DisplayName = "ImageActionColumnWidth";
            props.Add(propDef);
            #endregion

            #region Fonts
            // Report fonts are System.Drawing.Font objects created with the generic monospace
            // family on each call of this method. FontEditor and FontConverter are passed as the
            // editor and converter types. Sizes are 26 for titles, 20 for not-authorized text, and
            // 8 for the filter, column and row fonts.
            propDef = new PropDefinition("FontTitle", typeof(System.Drawing.Font), @"\General\Report", "Title Font", new System.Drawing.Font(FontFamily.GenericMonospace, 26, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Title Font";
            props.Add(propDef);

            propDef = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), @"\General\Report", "NotAuthorized Font", new System.Drawing.Font(FontFamily.GenericMonospace, 20, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "NotAuthorized Font";
            props.Add(propDef);

            propDef = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), @"\General\Report", "Filter Desc Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Filter Desc Font";
            props.Add(propDef);

            propDef = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), @"\General\Report", "Filter Field Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Filter Field Font";
            props.Add(propDef);

            propDef = new PropDefinition("FontColumns", typeof(System.Drawing.Font), @"\General\Report", "Columns Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8, System.Drawing.FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Columns Font";
            props.Add(propDef);

            propDef = new PropDefinition("FontRowField", typeof(System.Drawing.Font), @"\General\Report", "Row Field Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
            propDef.DisplayName = "Row Field Font";
            props.Add(propDef);

            propDef = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            propDef.DisplayName = "NotAuthorizedToViewReport";
            props.Add(propDef);

            propDef = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
            propDef.DisplayName = "SpaceBetweenColumns";
            props.Add(propDef);
            #endregion

            #region Security
            propDef = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            propDef.DisplayName = "SetPermissionPrefixInAllObjects";
            props.Add(propDef);

            propDef = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            propDef.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            props.Add(propDef);
            #endregion

            #region Grid
            // This helper exposes its definition as Definition rather than PropertyDefinition. It
            // is added unchanged.
            props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            propDef = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            propDef.DisplayName = "UseBaseTrn";
            props.Add(propDef);

            propDef = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            propDef.DisplayName = "NoResultsLabel";
            props.Add(propDef);

            propDef = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            propDef.DisplayName = "RecordCountCaption";
            props.Add(propDef);

            // The default is a single comma-separated string of class names, and this class does
            // not split it.
            propDef = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            propDef.DisplayName = "AvailableConditionalClasses";
            props.Add(propDef);

            propDef = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            propDef.DisplayName = "ShowActionsOnlyIfAvailable";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(propDef);

            propDef = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            propDef.DisplayName = "UseGenexusPaging";
            props.Add(propDef);

            // Registered under the Filters category although it sits in the Grid region. It is a
            // DataSelector reference, declared Weak, with SelfExclude set and AllowNone false.
            propDef = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
            propDef.DisplayName = "UniversalDefaultDataSelector";
            meta = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            meta.DeclareReferences = ReferenceType.Weak;
            meta.SelfExclude = true;
            meta.AllowNone = false;
            meta.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { meta };
            props.Add(propDef);

            // The default is ResetFilters. IncludeCleanFiltersAction below defaults to false.
            propDef = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            propDef.DisplayName = "CleanFiltersActionBehavior";
            props.Add(propDef);

            propDef = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            propDef.DisplayName = "IncludeCleanFiltersAction";
            props.Add(propDef);

            propDef = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            propDef.DisplayName = "GenerateMessageQueueDisplayCode";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(propDef);

            // The key is UseNewPagination while the display name is UsePaginationBar, so code that
            // reads it must use the key.
            propDef = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDef.DisplayName = "UsePaginationBar";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(propDef);

            // PaginationBarVisibleResolver is attached to both caption settings. The key
            // PageLastCaption is shown as Page Previous Caption, and both defaults are HTML entity
            // texts.
            propDef = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            propDef.Resolvers.Add(new PaginationBarVisibleResolver());
            propDef.DisplayName = "Page Previous Caption";
            props.Add(propDef);

            propDef = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            propDef.DisplayName = "Page Next Caption";
            propDef.Resolvers.Add(new PaginationBarVisibleResolver());
            props.Add(propDef);

            propDef = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            props.Add(propDef);

            propDef = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            propDef.DisplayName = "RowsPerPage";
            props.Add(propDef);

            // The description records a rule applied outside this class: Runtime is replaced by
            // Never when a grid has Generate Grid Settings set to false. This class only stores
            // the default Runtime.
            propDef = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            propDef.DisplayName = "Freeze Column Titles";
            props.Add(propDef);

            propDef = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            propDef.DisplayName = "Horizontal Scroll";
            props.Add(propDef);

            propDef = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            propDef.DisplayName = "PersistSelectedRows";
            props.Add(propDef);

            propDef = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            propDef.DisplayName = "CheckBox Column Class";
            props.Add(propDef);

            propDef = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            propDef.DisplayName = "Check All Class";
            props.Add(propDef);

            propDef = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            propDef.DisplayName = "Check All And Grid Container Class";
            props.Add(propDef);

            // GridSettings sub-category. The label that follows has no default and has
            // GridSettingsLabelresolver attached.
            propDef = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            propDef.DisplayName = "GenerateGridSettings";
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(propDef);

            propDef = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            propDef.DisplayName = "GridSettingsLabel";
            propDef.Resolvers.Add(new GridSettingsLabelresolver());
            props.Add(propDef);

            propDef = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            propDef.DisplayName = "GridSettingsExpandSymbol";
            // The expand-symbol resolver gets three candidates, one of them an HTML character
            // reference. The definition passes no default.
            propDef.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            props.Add(propDef);

            // Four-argument constructor, so the default is assigned afterwards through
            // DefaultValue. The advanced filter class names below use the same pattern.
            propDef = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            propDef.DisplayName = "No Skip Responsive Sizes Default";
            propDef.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            props.Add(propDef);
            #endregion

            #region Advanced Filters
            // Collapsible advanced filters are off by default. The start state defaults to
            // OpenIfInUse, and its definition carries a
            // CollapsibleAdvancedFiltersStartStateVisibleResolver.
            propDef = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            propDef.DisplayName = "Generate Collapsible Advanced Filters";
            props.Add(propDef);

            propDef = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            propDef.DisplayName = "Collapsible Advanced Filters Start State";
            propDef.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            propDef.DisplayName = "Advanced Filters Title";
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            propDef.DisplayName = "Advanced Filters Empty State Text";
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            propDef.DefaultValue = "Group_AdvancedFilters";
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            propDef.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            propDef.DefaultValue = "LanviRa_AdvancedFilterRow";
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            propDef.DefaultValue = "LanviRa_FilterOptionCombo";
            props.Add(propDef);

            propDef = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(propDef);

            propDef = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(propDef);

            // No default and no DisplayName. The reference settings are written inline rather than
            // through ImageRestriction, but they match it.
            propDef = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            meta = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            meta.DeclareReferences = ReferenceType.Weak;
            meta.SelfExclude = true;
            meta.AllowNone = false;
            meta.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { meta };
            props.Add(propDef);

            propDef = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            propDef.DefaultValue = "LanviRaButton_FlatAction";
            props.Add(propDef);

            propDef = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(propDef);

            propDef = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            // Only a resolver is attached here; no default value is passed.
            propDef.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            props.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            meta = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            meta.DeclareReferences = ReferenceType.Weak;
            meta.SelfExclude = true;
            meta.AllowNone = false;
            meta.AllowMissingObject = false;
            propDef.Attributes = new System.Attribute[] { meta };
            // Unlike AddFilterActionImage, this image has a RemoveFilterActionImageDefaultResolver
            // attached.
            propDef.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            props.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            propDef.DefaultValue = "Image_Action";
            props.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(propDef);

            propDef = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            propDef.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            props.Add(propDef);
            #endregion

            #region Multiple filters (MultipleCombo)
            // category is reassigned per region. Reassigning the local later does not affect
            // definitions already constructed with its earlier value.
            category = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            propDef = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            propDef.DisplayName = "Summary Max Visible Items";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            propDef.DisplayName = "Allow Search In List";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            propDef.DisplayName = "Search In List Invite Message";
            propDef.Resolvers.Add(new LanguageStringResolver("", "", ""));
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            propDef.DisplayName = "Generate Clear Selection Action";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Caption";
            props.Add(propDef);

            // Optional images here get ImageRestriction and a null default. The alternate-text
            // setting below is tied to this key by name through
            // ObjectReferenceNotNullVisibleResolver.
            propDef = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
            propDef.DisplayName = "Clear Selection Action Image";
            ImageRestriction(propDef);
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            propDef.DisplayName = "Clear Selection Action Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Tooltip";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            propDef.DisplayName = "Clear Selection Action Alternate Text";
            // The resolver is given the image setting's key as a string, so renaming that key
            // requires changing this argument too.
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            propDef.DisplayName = "Expand Label Caption";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            propDef.DisplayName = "Main Table Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            propDef.DisplayName = "Table Container Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
            propDef.DisplayName = "Table Filter Title Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            propDef.DisplayName = "Combo Title Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            propDef.DisplayName = "List Container Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            propDef.DisplayName = "List Filter Variable Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            propDef.DisplayName = "Grid Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
            propDef.DisplayName = "Table Items To Select Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            propDef.DisplayName = "Label Item To Select Class";
            props.Add(propDef);
            #endregion

            #region Multiple filters (TagsCollection)
            // Second group of multiple-filter settings, under the TagsCollection category path.
            category = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            propDef = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            propDef.DisplayName = "Filter Invite Message";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            propDef.DisplayName = "Tags Columns";
            props.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            propDef.DisplayName = "Add Tag Action Caption";
            props.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
            propDef.DisplayName = "Add Tag Action Image";
            ImageRestriction(propDef);
            props.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            propDef.DisplayName = "Add Tag Action Class";
            props.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
            propDef.DisplayName = "Add Tag Action Tooltip";
            props.Add(propDef);

            propDef = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            propDef.DisplayName = "Add Tag Action AlternateText";
            // Tied by key name to the matching image setting above, in the same way as the
            // MultipleCombo alternate text.
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            propDef.DisplayName = "Remove Tag Action Caption";
            props.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
            propDef.DisplayName = "Remove Tag Action Image";
            ImageRestriction(propDef);
            propDef.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            props.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            propDef.DisplayName = "Remove Tag Action Class";
            props.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            propDef.DisplayName = "Remove Tag Action Tooltip";
            props.Add(propDef);

            propDef = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            propDef.DisplayName = "Remove Tag Action AlternateText";
            propDef.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(propDef);

            // The default holds two class names separated by a space in one string.
            propDef = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            propDef.DisplayName = "Table Container Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
            propDef.DisplayName = "Table Grid Container Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            propDef.DisplayName = "Grid Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            propDef.DisplayName = "Responsive Table Inside Grid Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
            propDef.DisplayName = "Table All Items Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            propDef.DisplayName = "Table Selected Items Container Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            propDef.DisplayName = "Selected Description Variable Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            propDef.DisplayName = "Invisible Selected Value Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
            propDef.DisplayName = "Items To Select Class";
            props.Add(propDef);

            propDef = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            propDef.DisplayName = "Tags Variable Class";
            props.Add(propDef);
            #endregion

            #region Date range filters
            // Date range generation is on by default. The settings below give class names, the
            // separator text "-" and the manual-definition defaults.
            propDef = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            propDef.DisplayName = "Use Date Range Filters In Grid Generation";
            props.Add(propDef);

            // Collection-typed setting with a custom editor, whose texts come from three resource
            // strings through LanguageStringResolver. No default is passed.
            propDef = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            propDef.DisplayName = "Default Semantic Date Ranges";
            // The editor is named by a plain string rather than with typeof, so the compiler does
            // not check it. The text must match the editor type's full name.
            propDef.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            propDef.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            props.Add(propDef);

            propDef = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            propDef.DisplayName = "Main Table Class";
            props.Add(propDef);

            propDef = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            propDef.DisplayName = "Manual Definition Table Class";
            props.Add(propDef);

            propDef = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            propDef.DisplayName = "Separator Class";
            props.Add(propDef);

            propDef = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            propDef.DisplayName = "Separator Text";
            props.Add(propDef);

            propDef = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
            propDef.DisplayName = "Manual Definition Option Text";
            props.Add(propDef);

            // These defaults are lower-case expression texts, "serverdate() - 30" and
            // "servernow()", and they are stored as given.
            propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            propDef.DisplayName = "Manual Definition Default Date From";
            props.Add(propDef);

            propDef = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            propDef.DisplayName = "Manual Definition Default Date To";
            props.Add(propDef);

            // The description passed to the constructor is replaced below by the longer text
            // assigned to Description.
            propDef = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            propDef.DisplayName = "Manual Input Type";
            // The description is built by concatenation, and the first two pieces end with a space
            // so that the sentences join.
            string DateRangeManualInputTypeHelper = "This property provides the default value for the \"Manual Input Type\" property in date range filters. ";
            DateRangeManualInputTypeHelper += "This value will be ignored in instances that where the \"OneField\" option is not recommended: ";
            DateRangeManualInputTypeHelper += "DateTime filters or list filters.";
            propDef.Description = DateRangeManualInputTypeHelper;
            props.Add(propDef);
            #endregion

            #region Ordering
            // Ordering flags: server-side header sorting defaults to true, and showing the
            // order-by combobox for simple orders defaults to false.
            propDef = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            propDef.DisplayName = "GenerateColumnHeaderSortingInServer";
            props.Add(propDef);

            propDef = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            propDef.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            props.Add(propDef);

            // The display name differs from the key, and the key is ActivateSortablePropery
            // exactly as written. An ActivateSortablePropertyVisibleResolver is attached.
            propDef = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            propDef.DisplayName = "Activate Sortable Grids (Client Sorting)";
            propDef.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            props.Add(propDef);

            // The checkbox descriptions sit in a top-level Labels category. The keys
            // CheckBoxCheckedDescription and CheckBoxUnchedkedDescription must be used exactly as
            // spelled here.
            propDef = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(propDef);

            propDef = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(propDef);

            // Each order caption default is a message key. The description states that
            // <AttDescription> in the value is replaced with the attribute's description outside
            // this class.
            propDef = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(propDef);

            propDef = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            props.Add(propDef);

            propDef = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            props.Add(propDef);

            propDef = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(propDef);

            propDef = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            props.Add(propDef);

            propDef = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            props.Add(propDef);

            // The other-type captions reuse the numeric ascending key and the character descending
            // key as defaults rather than keys of their own.
            propDef = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(propDef);

            propDef = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(propDef);
            #endregion

            // Only a GenerateListProgramsResolver is attached; no default value is passed.
            propDef = new PropDefinition("GenerateListPrograms", typeof(bool), @"", "");
            propDef.Resolvers.Add(new GenerateListProgramsResolver());
            props.Add(propDef);

            // The default template wraps the variable in "%" concatenations inside a like
            // condition.
            propDef = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), @"Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            props.Add(propDef);

            // Definition behind the instance property OverflowMenuPosition, added near the end.
            props.Add(OverflowMenuPositionProperty.Instance.Definition);

            // Hides the Name and Description definitions from the property set. GetPropDefinition
            // must find both names, and this method does not add either of them itself.
            props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }
        #endregion

        #region Aux functions

        /// <summary>
        /// Maps this object's WebUserExperience setting to a string. Smooth gives "SMOOTH"; every
        /// other value, including whatever an unset setting reads as, gives "COMPATIBLE". It reads
        /// this instance, not the static Instance.
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum.Smooth)
                return "SMOOTH";
            else
                return "COMPATIBLE";
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns "SMOOTH", so it applies the same single-value
        /// test.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Restricts a reference definition to image objects: Weak reference declaration,
        /// SelfExclude set, and AllowNone and AllowMissingObject both false. It replaces
        /// definition.Attributes with a one-element array, so call it before anything else is
        /// assigned through Attributes. Resolvers live in a separate list and are not affected.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            var meta = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            meta.DeclareReferences = ReferenceType.Weak;
            meta.SelfExclude = true;
            meta.AllowNone = false;
            meta.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { meta };
        }
        #endregion
    }
}
