/*
 * Holds the web panel designer's per-model settings as named properties, each stored and read
 * under a string key that matches its property name, with attributes that set its category,
 * declared default and allowed values. Callers get an instance through Get, which reads a
 * per-model cache. On first use the cache builds the instance from the web panel designer
 * generator's stored attributes, and ResetCache drops it. Defaults that depend on the model are
 * computed in GetDefaultValue: the design system family, which named objects exist, or the
 * knowledge base language. Conditional visibility is decided in IsVisibleProperty. Both methods
 * switch on the property name and throw for a name they do not handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CollectionView;
using Messages = LanviRa.Resources.Messages;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings
{
    /// <summary>
    /// Designer settings for web panels, stored per model. Properties marked
    /// BaseDesignerNodeDefaultValueResolver get their defaults from GetDefaultValue, and properties
    /// marked BaseDesignerNodeVisibleResolver get their visibility from IsVisibleProperty. Each
    /// such property name needs a case in the matching switch, because a name with no case throws.
    /// </summary>
    public class WebPanelDesignerSettings
                : BaseDesignerNodeSettings, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        /// <summary>
        /// A single static cache is shared by all models. The cache key plus the model passed to
        /// GetValue or Reset pick out the entry, so each model gets its own settings instance.
        /// </summary>
        private static readonly WebDesignerSettingsCache SettingsCache = new WebDesignerSettingsCache();

        /// <summary>
        /// Read on every access from WebPanelDesignerEntryPoint._Id rather than stored on the
        /// instance, so these settings and that entry point carry the same Guid.
        /// </summary>
        public override Guid Id
        {
            get { return WebPanelDesignerEntryPoint._Id; }
        }

        /// <summary>
        /// Returns the cached settings for the model and creates them on first use through
        /// WebDesignerSettingsCache.Create.
        /// </summary>
        public static WebPanelDesignerSettings Get(KBModel model)
        {
            // Callers asking for the same model share the instance the cache holds, so a setter
            // called through one caller's reference is seen by every other caller that holds it.
            return SettingsCache.GetValue(model);
        }

        /// <summary>
        /// Drops the cached instance for this model, so the next Get builds it again from the
        /// stored attributes.
        /// </summary>
        public static void ResetCache(KBModel model)
        {
            // Callers that kept a reference from an earlier Get still hold the old instance after
            // this call. Only the next Get returns a rebuilt one.
            SettingsCache.Reset(model);
        }

        /// <summary>
        /// Private and nested, so the cache can only be reached through Get and ResetCache. The
        /// base class supplies GetValue and Reset, and this subclass adds the key, the
        /// reset-on-save rule and the factory that builds a fresh instance.
        /// </summary>
        private class WebDesignerSettingsCache : CacheInModelProperty<WebPanelDesignerSettings>
        {
            /// <summary>
            /// Key under which the instance is kept in the model's properties. Changing it orphans
            /// entries cached under the old key.
            /// </summary>
            public override string CacheKey => "WebPanelDesignerSettings";
            /// <summary>
            /// The cached settings are discarded whenever an object is saved, so an edit to a
            /// layout or theme object is picked up on the next Get.
            /// </summary>
            public override bool ResetWhenObjectSaved => true;

            /// <summary>
            /// Builds the settings from the stored attributes of the web panel designer generator.
            /// SetAttributes has to run before GetSettingsProperties, so the returned properties
            /// read from this model's attributes.
            /// </summary>
            public override WebPanelDesignerSettings Create(KBModel model)
            {
                // The generator GUID selects which stored attribute set is loaded, and the model
                // argument scopes it to the model being cached. That model is the one the cache
                // entry is kept under.
                BaseDesignerNodeSettingsAttributes attributesWith = BaseDesignerNodeSettingsAttributes.GetInstance(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, model);

                attributesWith.GeneratorManager.SetAttributes(attributesWith);
                // The generic argument fixes the type the manager builds. The result is the
                // WebPanelDesignerSettings instance that the cache then stores for this model.
                return attributesWith.GeneratorManager.GetSettingsProperties<WebPanelDesignerSettings>();
            }
        }

        /// <summary>
        /// Dirty is set before Save so the attributes are written even when no property change
        /// marked them. Dependent parts are refreshed only after the save, so they derive from the
        /// persisted values.
        /// </summary>
        public void Save()
        {
            SettingsAttributes.Dirty = true;
            SettingsAttributes.Save();
            SettingsAttributes.RefreshDefaultDependentParts();
        }

        /// <summary>
        /// The default comes from GetResponsiveThemeDefaultValue, which chooses by design system
        /// family. The reference settings accept both Theme and DesignSystem objects, unlike the
        /// legacy Theme property below, which accepts only Theme.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver]
        [Category("Responsive Web Form")]
        [KBObjectReferenceSettings(typeof(Theme), typeof(DesignSystem))]
        [NodePropertyDefinition()]
        public KBObjectReference ResponsiveTheme
        {
            // The key string must stay equal to the property name. GetDefaultValue matches on
            // nameof(ResponsiveTheme), so renaming the property without changing this literal
            // would move the case label but keep reading the old stored entry. The same holds for
            // every property in this class.
            get { return GetPropertyValue<KBObjectReference>("ResponsiveTheme"); }
            set { SetPropertyValue("ResponsiveTheme", value); }
        }

        /// <summary>
        /// Default chosen per family in GetDefaultValue. Aries, Orion and Flat each look up their
        /// own layout web panel by name, and Classic maps to a factory that returns null, so
        /// Classic models get no layout reference as their default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver]
        [Category("Responsive Web Form")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition()]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        /// <summary>
        /// Read and written through a shared property definition instead of the named property bag,
        /// so its storage and default come from SettingsCollectionViewLayoutReferenceProperty.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(SettingsCollectionViewLayoutReferenceProperty))]
        public KBObjectReference CollectionViewLayoutObject
        {
            // This property carries no Category attribute and no resolver attribute. It has no
            // case in GetDefaultValue or IsVisibleProperty, so neither method is involved in its
            // default or visibility.
            get { return SettingsCollectionViewLayoutReferenceProperty.Instance.GetValue(_Attributes); }
            set { SettingsCollectionViewLayoutReferenceProperty.Instance.SetValue(_Attributes, value); }
        }

        /// <summary>
        /// Resolved like ResponsiveLayoutObject but with the wizard layout panels. Classic maps to
        /// null. The case returns true whatever the lookup yields, so a null reference is still
        /// reported as the default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [Category("Responsive Web Form")]
        [NodePropertyDefinition()]
        public KBObjectReference WizardMainLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("WizardMainLayoutObject"); }
            set { SetPropertyValue("WizardMainLayoutObject", value); }
        }
        /// <summary>
        /// Not marked NodePropertyDefinition, so it is not a separate stored setting. It is a typed
        /// view over WizardMainLayoutObject, and both accessors go through that property's key.
        /// </summary>
        public WebPanel WizardMainLayoutWebPanel
        {
            // Null when no reference is set, or when the reference does not resolve to a WebPanel
            // in the current model.
            get { return WizardMainLayoutObject?.GetKBObject(Context.Model) as WebPanel; }
            // Always stores a new reference, built from the given panel.
            set { WizardMainLayoutObject = new KBObjectReference(value); }
        }

        /// <summary>
        /// Default is the K2BWizardIcon image reference from GetDefaultValue. It does not depend on
        /// the design system family, unlike the wizard layout above.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver]
        [KBObjectReferenceSettings(typeof(Image))]
        [Category("Responsive Web Form")]
        [NodePropertyDefinition]
        public KBObjectReference WizardIcon
        {
            get { return GetPropertyValue<KBObjectReference>("WizardIcon"); }
            set { SetPropertyValue("WizardIcon", value); }
        }

        /// <summary>
        /// Its default comes from the DefaultValue attribute, not from the resolver.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool SetObjectTheme
        {
            get { return GetPropertyValue<bool>("SetObjectTheme"); }
            set { SetPropertyValue("SetObjectTheme", value); }
        }

        /// <summary>
        /// Carries neither DefaultValue nor a resolver attribute, so this class declares no default
        /// for it. SetMasterPage below is a separate bool stored under its own key.
        /// </summary>
        [Category("Appearance")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference MasterPage
        {
            get { return GetPropertyValue<KBObjectReference>("MasterPage"); }
            set { SetPropertyValue("MasterPage", value); }
        }

        /// <summary>
        /// The attributes say the value is a reference to a WebPanel, but the property is a bool.
        /// GetPropertyValue&lt;bool&gt; decides the type actually read.
        /// </summary>
        [Category("Appearance")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public bool SetMasterPage
        {
            get { return GetPropertyValue<bool>("SetMasterPage"); }
            set { SetPropertyValue("SetMasterPage", value); }
        }

        /// <summary>
        /// Browsable(false) hides it from the property grid. It is still a NodePropertyDefinition,
        /// so it is stored and read by key like the others and can only be changed from code.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(false)]
        [NodePropertyDefinition]
        public bool AutoLinkAttributes
        {
            get { return GetPropertyValue<bool>("AutoLinkAttributes"); }
            set { SetPropertyValue("AutoLinkAttributes", value); }
        }

        #region UI
        /// <summary>
        /// The visible resolver is given an empty argument. IsVisibleProperty returns false for
        /// this name, so the designer never shows it, and its declared default of true holds unless
        /// code sets it.
        /// </summary>
        [Category("Labels")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolverAttribute("")]
        [DefaultValue(true)]
        public bool UseContextualTitleForDescriptions
        {
            get { return GetPropertyValue<bool>("UseContextualTitleForDescriptions"); }
            set { SetPropertyValue("UseContextualTitleForDescriptions", value); }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Default is a per-family selection-tab layout panel. Aries, Orion and Flat each name one,
        /// and Classic maps to null. The related case in GetDefaultValue ends in break rather than
        /// return.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [Category("Grid")]
        [NodePropertyDefinition]
        public KBObjectReference GridWithSelectionSummaryDefaultLayout
        {
            get { return GetPropertyValue<KBObjectReference>("GridWithSelectionSummaryDefaultLayout"); }
            set { SetPropertyValue("GridWithSelectionSummaryDefaultLayout", value); }
        }

        /// <summary>
        /// Default number of rows per page for generated grids.
        /// </summary>
        [Category("Grid")]
        [DefaultValue(20)]
        [NodePropertyDefinition]
        public int Page
        {
            // Stored as a plain int with no range check here. Nothing in this class ties it to
            // PageDefaultOptions, so a Page value that is not in that list is accepted as set.
            get { return GetPropertyValue<int>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        [Category("Grid")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool DisplayPageCount
        {
            get { return GetPropertyValue<bool>("DisplayPageCount"); }
            set { SetPropertyValue("DisplayPageCount", value); }
        }

        /// <summary>
        /// A comma-separated list of page sizes offered at runtime. The default list includes the
        /// default Page value of 20.
        /// </summary>
        [Category("Grid")]
        [DefaultValue("10,20,50,100,200")]
        [NodePropertyDefinition]
        public string PageDefaultOptions
        {
            // Kept as one string. No splitting or number parsing happens in this class, so an
            // entry such as "abc" or a stray comma is stored exactly as typed.
            get { return GetPropertyValue<string>("PageDefaultOptions"); }
            set { SetPropertyValue("PageDefaultOptions", value); }
        }

        /// <summary>
        /// The default depends on the design system family: true for Flat and false for Classic, as
        /// set in GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver]
        [Category("Grid")]
        [NodePropertyDefinition]
        public bool ShowActionsOnlyIfAvailable
        {
            // The case in GetDefaultValue lists only Flat and Classic. What Orion and Aries models
            // receive is left to ValueForDesignSystemFamilyResolverHelper.GetValueForModel.
            get { return GetPropertyValue<bool>("ShowActionsOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionsOnlyIfAvailable", value); }
        }

        [Category("Grid")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool PersistSelectedRows
        {
            get { return GetPropertyValue<bool>("PersistSelectedRows"); }
            set { SetPropertyValue("PersistSelectedRows", value); }
        }

        /// <summary>
        /// This and the neighboring grid class settings are plain strings. SearchButtonClass, by
        /// contrast, is a ClassType built with a model in GetDefaultValue.
        /// </summary>
        [Category("Grid")]
        [DefaultValue("LanviRaCheckBoxColumn")]
        [NodePropertyDefinition]
        public string CheckBoxColumnClass
        {
            get { return GetPropertyValue<string>("CheckBoxColumnClass"); }
            set { SetPropertyValue("CheckBoxColumnClass", value); }
        }

        [Category("Grid")]
        [DefaultValue("LanviRaCell_CheckboxFreeStyle")]
        [NodePropertyDefinition]
        public string CheckBoxCellFreeStyleClass
        {
            get { return GetPropertyValue<string>("CheckBoxCellFreeStyleClass"); }
            set { SetPropertyValue("CheckBoxCellFreeStyleClass", value); }
        }

        [Category("Grid")]
        [DefaultValue("LanviRa_CheckAllGrid")]
        [NodePropertyDefinition]
        public string CheckAllClass
        {
            get { return GetPropertyValue<string>("CheckAllClass"); }
            set { SetPropertyValue("CheckAllClass", value); }
        }

        [Category("Grid")]
        [DefaultValue("LanviRaTable_GridContainer")]
        [NodePropertyDefinition]
        public string CheckAllAndGridContainerClass
        {
            get { return GetPropertyValue<string>("CheckAllAndGridContainerClass"); }
            set { SetPropertyValue("CheckAllAndGridContainerClass", value); }
        }

        /// <summary>
        /// A comma-separated list of class names offered for conditional column formatting.
        /// </summary>
        [Category("Grid")]
        [DefaultValue("Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow")]
        [NodePropertyDefinition]
        public string AvailableConditionalClasses
        {
            get { return GetPropertyValue<string>("AvailableConditionalClasses"); }
            set { SetPropertyValue("AvailableConditionalClasses", value); }
        }
        [Category("Grid")]
        [DefaultValue("Section_Grid")]
        [NodePropertyDefinition]
        public string GridSection
        {
            get { return GetPropertyValue<string>("GridSection"); }
            set { SetPropertyValue("GridSection", value); }
        }

        [Category("Grid\\Orders")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool ShowOrderByWhenOnlySimpleOrders
        {
            get { return GetPropertyValue<bool>("ShowOrderByWhenOnlySimpleOrders"); }
            set { SetPropertyValue("ShowOrderByWhenOnlySimpleOrders", value); }
        }

        /// <summary>
        /// Resolved per design system family: Flat gets "K2BT_NoResultsFound" and Classic gets an
        /// empty string.
        /// </summary>
        [Category("Grid\\Responsive web design")]
        [BaseDesignerNodeDefaultValueResolver]
        [NodePropertyDefinition]
        public string NoResultsLabel
        {
            get { return GetPropertyValue<string>("NoResultsLabel"); }
            set { SetPropertyValue("NoResultsLabel", value); }
        }

        /// <summary>
        /// Many string defaults with the K2BT_ prefix are message or caption identifiers, not
        /// literal text.
        /// </summary>
        [Category("Grid\\Responsive web design")]
        [DefaultValue("K2BT_RecordCountCaption")]
        [DescriptionHelper(typeof(Messages), "RecordCountCaptionHelper")]
        [NodePropertyDefinition]
        public string RecordCountCaption
        {
            // Messages here is the alias for LanviRa.Resources.Messages declared in the usings.
            // The helper text is looked up there under the name RecordCountCaptionHelper.
            get { return GetPropertyValue<string>("RecordCountCaption"); }
            set { SetPropertyValue("RecordCountCaption", value); }
        }

        [Category("Grid\\Responsive web design")]
        [DefaultValue("K2BT_NoItemsSelectedCaption")]
        [NodePropertyDefinition]
        public string NoItemsSelectedCaption
        {
            get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
            set { SetPropertyValue("NoItemsSelectedCaption", value); }
        }
        
        [Category("Grid\\Responsive web design")]
        [DefaultValue("K2BT_AllItems")]
        [NodePropertyDefinition]
        public string AllItemsCaption
        {
            get { return GetPropertyValue<string>("AllItemsCaption"); }
            set { SetPropertyValue("AllItemsCaption", value); }
        }

        [Category("Grid\\Responsive web design")]
        [DefaultValue("K2BT_SelectedItems")]
        [NodePropertyDefinition()]
        public string SelectedItemsCaption
        {
            get { return GetPropertyValue<string>("SelectedItemsCaption"); }
            set { SetPropertyValue("SelectedItemsCaption", value); }
        }
        
        [BaseDesignerNodeDefaultValueResolver]
        [Category("Grid\\Responsive web design")]
        [NodePropertyDefinition]
        public bool UsePaginationBar
        {
            // The resolver uses the same table as ShowActionsOnlyIfAvailable: true for Flat and
            // false for Classic. The two are kept in separate dictionaries, so either can change
            // without touching the other.
            get { return GetPropertyValue<bool>("UsePaginationBar"); }
            set { SetPropertyValue("UsePaginationBar", value); }
        }

        /// <summary>
        /// HTML entities: the default previous caption renders as «, and the next caption renders
        /// as ».
        /// </summary>
        [Category("Grid\\Responsive web design")]
        [NodePropertyDefinition]
        [DefaultValue("&laquo;")]
        public string PagePreviousCaption
        {
            get { return GetPropertyValue<string>("PagePreviousCaption"); }
            set { SetPropertyValue("PagePreviousCaption", value); }
        }

        [Category("Grid\\Responsive web design")]
        [DefaultValue("&raquo;")]
        [NodePropertyDefinition]
        public string PageNextCaption
        {
            get { return GetPropertyValue<string>("PageNextCaption"); }
            set { SetPropertyValue("PageNextCaption", value); }
        }

        [Category("Grid\\Responsive web design")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool HidePagingBarIfOnePage
        {
            get { return GetPropertyValue<bool>("HidePagingBarIfOnePage"); }
            set { SetPropertyValue("HidePagingBarIfOnePage", value); }
        }

        /// <summary>
        /// The default is computed in GetDefaultValue per family: Flat gets the "&amp;#x25BC"
        /// entity, while Orion and Classic get an empty string.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DesignSystemFamily))]
        [Category("Grid\\GridSettings")]
        public string GridSettingsExpandSymbol
        {
            // The resolver attribute receives nameof(DesignSystemFamily) as its argument, but
            // GetDefaultValue never sees that argument. It switches only on the property name, so
            // the argument does not steer which case runs.
            get { return GetPropertyValue<string>("GridSettingsExpandSymbol"); }
            set { SetPropertyValue("GridSettingsExpandSymbol", value); }
        }

        /// <summary>
        /// Only Flat gets a caption identifier, K2BT_GridSettingsLabel. Orion and Classic map to
        /// the empty string, which is not null, so GetDefaultValue still reports a default for
        /// them.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(DesignSystemFamily))]
        [Category("Grid\\GridSettings")]
        public string GridSettingsLabel
        {
            get { return GetPropertyValue<string>("GridSettingsLabel"); }
            set { SetPropertyValue("GridSettingsLabel", value); }
        }

        [Category("Variables\\Required variables")]
        [DefaultValue("Textblock_RequiredSymbol")]
        [NodePropertyDefinition]
        public string RequiredSymbolTheme
        {
            get { return GetPropertyValue<string>("RequiredSymbolTheme"); }
            set { SetPropertyValue("RequiredSymbolTheme", value); }
        }

        [Category("Variables\\Required variables")]
        [DefaultValue("*")]
        [NodePropertyDefinition]
        public string RequiredSymbol
        {
            get { return GetPropertyValue<string>("RequiredSymbol"); }
            set { SetPropertyValue("RequiredSymbol", value); }
        }

        #endregion

        #region GridSettings

        [Category("Grid")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool AllowRuntimeColumnSelection
        {
            get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
            set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
        }

        [Category("Grid")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool AddUserSubroutinesToPagingEvents
        {
            get { return GetPropertyValue<bool>("AddUserSubroutinesToPagingEvents"); }
            set { SetPropertyValue("AddUserSubroutinesToPagingEvents", value); }
        }

        [Category("Grid")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool SaveGridState
        {
            get { return GetPropertyValue<bool>("SaveGridState"); }
            set { SetPropertyValue("SaveGridState", value); }
        }

        /// <summary>
        /// Values are limited to the two listed options. The default keeps the current page when
        /// the order changes.
        /// </summary>
        [Category("Grid")]
        [DefaultValue("StayOnCurrentPage")]
        [NodePropertyDefinition(Values = "{GoToFirstPage;StayOnCurrentPage}")]
        public string OnChangeOrder
        {
            // The Values string lists the options between braces, separated by semicolons. The
            // stored value is a plain string, so code comparing it must use the exact spellings
            // GoToFirstPage or StayOnCurrentPage.
            get { return GetPropertyValue<string>("OnChangeOrder"); }
            set { SetPropertyValue("OnChangeOrder", value); }
        }

        //Grid Caption
        [DefaultValue("K2BT_OrderedBy")]
        [Category("Grid\\Caption")]
        [NodePropertyDefinition]
        public string OrderedBy
        {
            get { return GetPropertyValue<string>("OrderedBy"); }
            set { SetPropertyValue("OrderedBy", value); }
        }

        [DefaultValue("K2BT_RowsPerPage")]
        [Category("Grid\\Caption")]
        [NodePropertyDefinition]
        public string RowsPerPage
        {
            get { return GetPropertyValue<string>("RowsPerPage"); }
            set { SetPropertyValue("RowsPerPage", value); }
        }

        [DefaultValue("K2BT_Search")]
        [Category("Grid\\Caption")]
        [NodePropertyDefinition]
        public string Search
        {
            get { return GetPropertyValue<string>("Search"); }
            set { SetPropertyValue("Search", value); }
        }

        [DefaultValue("K2BT_Page")]
        [Category("Grid\\Caption")]
        [NodePropertyDefinition]
        public String PageCaption
        {
            // Declared with System.String rather than the string keyword. Both name the same type,
            // so GetPropertyValue<String> reads the same entry as GetPropertyValue<string> would.
            get { return GetPropertyValue<String>("PageCaption"); }
            set { SetPropertyValue("PageCaption", value); }
        }

        [DefaultValue("K2BT_Of")]
        [Category("Grid\\Caption")]
        [NodePropertyDefinition]
        public String PageOfCaption
        {
            get { return GetPropertyValue<String>("PageOfCaption"); }
            set { SetPropertyValue("PageOfCaption", value); }
        }

        /// <summary>
        /// An empty default, so no filters caption is set unless the user enters one.
        /// </summary>
        [DefaultValue(@"")]
        [Category("Grid\\Caption")]
        [NodePropertyDefinition]
        public string Filters
        {
            get { return GetPropertyValue<string>("Filters"); }
            set { SetPropertyValue("Filters", value); }
        }

        [Category("Grid\\Filters")]
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        public bool GenerateDateFilters
        {
            get { return GetPropertyValue<bool>("GenerateDateFilters"); }
            set { SetPropertyValue("GenerateDateFilters", value); }
        }


        [Category("Grid\\Filters")]
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        public bool GenerateDateTimeFilters
        {
            get { return GetPropertyValue<bool>("GenerateDateTimeFilters"); }
            set { SetPropertyValue("GenerateDateTimeFilters", value); }
        }


        /// <summary>
        /// Default labels per language, in the order given to the attribute.
        /// </summary>
        [BaseDesignerNodeDefaultLanguageValueResolver("Desde", "Desde", "From")]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition()]
        public String LabelDateFrom
        {
            // Not marked with BaseDesignerNodeDefaultValueResolver, and GetDefaultValue has no
            // case for it. Its per-language default comes only from the language resolver
            // attribute above.
            get { return GetPropertyValue<String>("LabelDateFrom"); }
            set { SetPropertyValue("LabelDateFrom", value); }
        }

        [BaseDesignerNodeDefaultLanguageValueResolver("Hasta", "Até", "To")]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition()]
        public String LabelDateTo
        {
            // The three language arguments follow the same order as those on LabelDateFrom.
            // Reordering them on only one of the two properties would pair a From label and a To
            // label from different languages.
            get { return GetPropertyValue<String>("LabelDateTo"); }
            set { SetPropertyValue("LabelDateTo", value); }
        }

        /// <summary>
        /// Values are limited to Right or Bottom.
        /// </summary>
        [DefaultValue("Right")]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition(Values = "{Right;Bottom}")]
        public string SearchButtonLayout
        {
            get { return GetPropertyValue<string>("SearchButtonLayout"); }
            set { SetPropertyValue("SearchButtonLayout", value); }
        }

        /// <summary>
        /// Resolved per family: the button is hidden by default for Flat and shown for Classic.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition]
        public bool HideSearchButton
        {
            get { return GetPropertyValue<bool>("HideSearchButton"); }
            set { SetPropertyValue("HideSearchButton", value); }
        }

        /// <summary>
        /// Default parsed from a JSON literal in GetDefaultValue: on the "sm" scale, one row with
        /// an empty cell followed by a cell of width 8.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition]
        public ResponsiveSizes SearchButtonResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("SearchButtonResponsiveSizes"); }
            set { SetPropertyValue("SearchButtonResponsiveSizes", value); }
        }


        /// <summary>
        /// A template in which &lt;attName&gt; and &lt;varName&gt; are replaced per filter. For
        /// example, with attribute CustomerName and variable CustomerName it becomes "CustomerName
        /// like  &amp;CustomerName". The double space in the template is kept as written.
        /// </summary>
        [DefaultValue("<attName> like  &<varName>")]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition]
        public string StringSearch
        {
            get { return GetPropertyValue<string>("StringSearch"); }
            set { SetPropertyValue("StringSearch", value); }
        }

        /// <summary>
        /// Shares its resolver branch with DescriptionsLayout: Orion gets "Top" and Classic gets
        /// "Left".
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(DesignSystemFamily))]
        [Category("Grid\\Filters")]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string FilterDescriptionLayout
        {
            // Flat and Aries have no entry in the shared mapping, which lists only Orion and
            // Classic. What those families receive is left to GetValueForModel.
            get { return GetPropertyValue<string>("FilterDescriptionLayout"); }
            set { SetPropertyValue("FilterDescriptionLayout", value); }
        }

        [Category("Grid\\Filters")]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference SearchButtonImage
        {
            // Has no default attribute of either kind, so this class declares no image for the
            // search button. HideSearchButton and SearchButtonClass are resolved separately.
            get { return GetPropertyValue<KBObjectReference>("SearchButtonImage"); }
            set { SetPropertyValue("SearchButtonImage", value); }
        }


        //Nuevas propiedades para Summary y GenericFilter
        [Category("Grid\\Filters")]
        [KBObjectReferenceSettings(typeof(Procedure), AllowNone = true, AllowMissingObject = false)]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        public KBObjectReference DefaultSummaryGenerator
        {
            // GetDefaultValue reports the K2BGetFiltersSummary procedure only when the lookup
            // finds it. The resolver attribute's empty argument is not read there.
            get { return GetPropertyValue<KBObjectReference>("DefaultSummaryGenerator"); }
            set { SetPropertyValue("DefaultSummaryGenerator", value); }
        }

        [Category("Grid\\Filters")]
        [DefaultValue("K2BT_FilterSummaryEmptyState")]
        [NodePropertyDefinition]
        public string SummaryEmptyStateMessage
        {
            get { return GetPropertyValue<string>("SummaryEmptyStateMessage"); }
            set { SetPropertyValue("SummaryEmptyStateMessage", value); }
        }

        [Category("Grid\\Filters")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool IncludeGenericFilter
        {
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
            set { SetPropertyValue("IncludeGenericFilter", value); }
        }

        [Category("Grid\\Filters")]
        [DefaultValue("K2BT_GenericFilterInviteMessage")]
        [NodePropertyDefinition]
        public string GenericFilterInviteMessage
        {
            get { return GetPropertyValue<string>("GenericFilterInviteMessage"); }
            set { SetPropertyValue("GenericFilterInviteMessage", value); }
        }

        /// <summary>
        /// Maximum number of selected items listed in the combo summary. The default is 3.
        /// </summary>
        [Description("Summary Max Visible Items")]
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [NodePropertyDefinition]
        [DefaultValue(3)]
        public int MultipleFiltersComboSummaryMaxVisibleItems
        {
            get { return GetPropertyValue<int>("MultipleFiltersComboSummaryMaxVisibleItems"); }
            set { SetPropertyValue("MultipleFiltersComboSummaryMaxVisibleItems", value); }
        }

        [Description("Allow Search In List")]
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool MultipleFiltersComboAllowSearchInList
        {
            get { return GetPropertyValue<bool>("MultipleFiltersComboAllowSearchInList"); }
            set { SetPropertyValue("MultipleFiltersComboAllowSearchInList", value); }
        }

        [Description("Search In List Invite Message")]
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public string MultipleFiltersComboSearchInListInviteMessage
        {
            // Empty by default even though MultipleFiltersComboAllowSearchInList defaults to true.
            // Search in list is therefore on by default with no invite message set.
            get { return GetPropertyValue<string>("MultipleFiltersComboSearchInListInviteMessage"); }
            set { SetPropertyValue("MultipleFiltersComboSearchInListInviteMessage", value); }
        }

        [Description("Generate Clear Selection Action")]
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool MultipleFiltersComboGenerateClearSelectionAction
        {
            get { return GetPropertyValue<bool>("MultipleFiltersComboGenerateClearSelectionAction"); }
            set { SetPropertyValue("MultipleFiltersComboGenerateClearSelectionAction", value); }
        }

        [Description("Clear Selection Action Caption")]
        [NodePropertyDefinition]
        [DefaultValue("K2BT_ClearMultipleFilterSelection")]
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        public string MultipleFiltersComboGenerateClearSelectionActionCaption
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboGenerateClearSelectionActionCaption"); }
            set { SetPropertyValue("MultipleFiltersComboGenerateClearSelectionActionCaption", value); }
        }

        /// <summary>
        /// No default image. The tooltip and alternate text below are shown only once an image is
        /// set.
        /// </summary>
        [DefaultValue(null)]
        [Description("Clear Selection Action Image")]
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference MultipleFiltersGenerateClearSelectionActionImage
        {
            get { return GetPropertyValue<KBObjectReference>("MultipleFiltersGenerateClearSelectionActionImage"); }
            set { SetPropertyValue("MultipleFiltersGenerateClearSelectionActionImage", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Expand Label Caption")]
        [DefaultValue("&#x25BC")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboExpandLabelCaption
        {
            // Its fixed default is the same string as the Flat value of GridSettingsExpandSymbol.
            // Unlike that setting, it does not vary by design system family.
            get { return GetPropertyValue<string>("MultipleFiltersComboExpandLabelCaption"); }
            set { SetPropertyValue("MultipleFiltersComboExpandLabelCaption", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Clear Selection Action Class")]
        [DefaultValue("LanviRaButton_FlatAction")]
        [NodePropertyDefinition]
        public string MultipleFilterGenerateClearSelectionActionClass
        {
            // The name starts with MultipleFilter, without the s used by most neighbors. The key
            // string follows that spelling, so code reading the stored value by key must use it
            // exactly.
            get { return GetPropertyValue<string>("MultipleFilterGenerateClearSelectionActionClass"); }
            set { SetPropertyValue("MultipleFilterGenerateClearSelectionActionClass", value); }
        }

        /// <summary>
        /// Visible only while MultipleFiltersGenerateClearSelectionActionImage is set, as checked
        /// in IsVisibleProperty.
        /// </summary>
        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Clear Selection Action Tooltip")]
        [DefaultValue("K2BT_ClearMultipleFilterSelection")]
        [BaseDesignerNodeVisibleResolver(nameof(MultipleFiltersGenerateClearSelectionActionImage))]
        [NodePropertyDefinition]
        public string MultipleFilterGenerateClearSelectionActionTooltip
        {
            get { return GetPropertyValue<string>("MultipleFilterGenerateClearSelectionActionTooltip"); }
            set { SetPropertyValue("MultipleFilterGenerateClearSelectionActionTooltip", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Clear Selection Action Alternate Text")]
        [DefaultValue("K2BT_ClearMultipleFilterSelection")]
        [BaseDesignerNodeVisibleResolver(nameof(MultipleFiltersGenerateClearSelectionActionImage))]
        [NodePropertyDefinition]
        public string MultipleFilterGenerateClearSelectionActionAlternateText
        {
            // Shares its visibility rule with the clear-selection tooltip through one pair of
            // stacked case labels in IsVisibleProperty. That check reads the image by its key
            // string, MultipleFiltersGenerateClearSelectionActionImage.
            get { return GetPropertyValue<string>("MultipleFilterGenerateClearSelectionActionAlternateText"); }
            set { SetPropertyValue("MultipleFilterGenerateClearSelectionActionAlternateText", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Main Table Class")]
        [DefaultValue("LanviRaTable_MultipleComboMainTable")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboMainTableClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboMainTableClass"); }
            set { SetPropertyValue("MultipleFiltersComboMainTableClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Table Container Class")]
        [DefaultValue("LanviRaTable_MultipleComboContainer")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboTableContainerClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboTableContainerClass"); }
            set { SetPropertyValue("MultipleFiltersComboTableContainerClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Table Filter Title Class")]
        [DefaultValue("K2BT_MultipleComboFilterContainer")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboTableFilterTitleClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboTableFilterTitleClass"); }
            set { SetPropertyValue("MultipleFiltersComboTableFilterTitleClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Combo Title Class")]
        [DefaultValue("LanviRaTextBlock_MultipleComboTitle")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboTitleClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboTitleClass"); }
            set { SetPropertyValue("MultipleFiltersComboTitleClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("List Container Class")]
        [DefaultValue("LanviRaMultipleFilterListContainer")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboListContainerClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboListContainerClass"); }
            set { SetPropertyValue("MultipleFiltersComboListContainerClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("List Filter Variable Class")]
        [DefaultValue("LanviRa_FilterAttributeInCombo")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboListFilterVariableClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboListFilterVariableClass"); }
            set { SetPropertyValue("MultipleFiltersComboListFilterVariableClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Grid Class")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboGridClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboGridClass"); }
            set { SetPropertyValue("MultipleFiltersComboGridClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Table Items To Select Class")]
        [DefaultValue(null)]
        [NodePropertyDefinition]
        public string MultipleFiltersComboTableItemsToSelectContainerClass
        {
            // Declared with DefaultValue(null) rather than an empty string, unlike several string
            // classes nearby. Code reading it should handle null as well as empty.
            get { return GetPropertyValue<string>("MultipleFiltersComboTableItemsToSelectContainerClass"); }
            set { SetPropertyValue("MultipleFiltersComboTableItemsToSelectContainerClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\MultipleCombo")]
        [Description("Label Item To Select Class")]
        [DefaultValue("AttributeInMultipleCombo_Filter")]
        [NodePropertyDefinition]
        public string MultipleFiltersComboLabelItemToSelectClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersComboLabelItemToSelectClass"); }
            set { SetPropertyValue("MultipleFiltersComboLabelItemToSelectClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [NodePropertyDefinition]
        [Description("Filter Invite Message")]
        [DefaultValue("K2BT_MultipleFilterSelect")]
        public string MultipleFiltersTagsInviteMessage
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsInviteMessage"); }
            set { SetPropertyValue("MultipleFiltersTagsInviteMessage", value); }
        }

        /// <summary>
        /// Number of columns used to lay out the tags. The default is 2.
        /// </summary>
        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [NodePropertyDefinition]
        [Description("Tags Columns")]
        [DefaultValue(2)]
        public int MultipleFiltersTagsColumns
        {
            get { return GetPropertyValue<int>("MultipleFiltersTagsColumns"); }
            set { SetPropertyValue("MultipleFiltersTagsColumns", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Add Tag Action Caption")]
        [DefaultValue("K2BT_MultipleFilterAdd")]
        [NodePropertyDefinition]
        public string AddMultipleFilterTagsActionCaption
        {
            get { return GetPropertyValue<string>("AddMultipleFilterTagsActionCaption"); }
            set { SetPropertyValue("AddMultipleFilterTagsActionCaption", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Add Tag Action Image")]
        [DefaultValue(null)]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference AddMultipleFilterTagsActionImage
        {
            // Null by default. While it stays null, IsVisibleProperty hides
            // AddMultipleFilterTagsActionTooltip and AddMultipleFilterTagsActionAlternateText,
            // because both check this reference against null.
            get { return GetPropertyValue<KBObjectReference>("AddMultipleFilterTagsActionImage"); }
            set { SetPropertyValue("AddMultipleFilterTagsActionImage", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Add Tag Action Class")]
        [DefaultValue("LanviRaButton_FlatAction")]
        [NodePropertyDefinition]
        public string AddMultipleFilterTagsActionClass
        {
            get { return GetPropertyValue<string>("AddMultipleFilterTagsActionClass"); }
            set { SetPropertyValue("AddMultipleFilterTagsActionClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Add Tag Action Tooltip")]
        [DefaultValue("K2BT_MultipleFilterAdd")]
        [BaseDesignerNodeVisibleResolver(nameof(AddMultipleFilterTagsActionImage))]
        [NodePropertyDefinition]
        public string AddMultipleFilterTagsActionTooltip
        {
            // Its stored value is also the default of AddMultipleFilterTagsActionAlternateText,
            // read by key when that default is resolved. Changing this key string without the
            // matching literal in GetDefaultValue would make that lookup read a different entry.
            get { return GetPropertyValue<string>("AddMultipleFilterTagsActionTooltip"); }
            set { SetPropertyValue("AddMultipleFilterTagsActionTooltip", value); }
        }

        /// <summary>
        /// Defaults to the current value of AddMultipleFilterTagsActionTooltip, read from the
        /// property bag. Its visibility follows the add image, like the tooltip.
        /// </summary>
        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Add Tag Action AlternateText")]
        [BaseDesignerNodeVisibleResolver(nameof(AddMultipleFilterTagsActionImage))]
        [BaseDesignerNodeDefaultValueResolver(nameof(AddMultipleFilterTagsActionTooltip))]
        [NodePropertyDefinition]
        public string AddMultipleFilterTagsActionAlternateText
        {
            get { return GetPropertyValue<string>("AddMultipleFilterTagsActionAlternateText"); }
            set { SetPropertyValue("AddMultipleFilterTagsActionAlternateText", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Remove Tag Action Caption")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string RemoveMultipleFilterTagsActionCaption
        {
            get { return GetPropertyValue<string>("RemoveMultipleFilterTagsActionCaption"); }
            set { SetPropertyValue("RemoveMultipleFilterTagsActionCaption", value); }
        }

        /// <summary>
        /// Defaults to the K2BActionTagRemove image. When that image is missing the resolver
        /// reports no default.
        /// </summary>
        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Remove Tag Action Image")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference RemoveMultipleFilterTagsActionImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveMultipleFilterTagsActionImage"); }
            set { SetPropertyValue("RemoveMultipleFilterTagsActionImage", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Remove Tag Action Class")]
        [DefaultValue("LanviRaTagAction_Remove")]
        [NodePropertyDefinition]
        public string RemoveMultipleFilterTagsActionClass
        {
            get { return GetPropertyValue<string>("RemoveMultipleFilterTagsActionClass"); }
            set { SetPropertyValue("RemoveMultipleFilterTagsActionClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Remove Tag Action Tooltip")]
        [DefaultValue("K2BT_MultipleFilterRemove")]
        [BaseDesignerNodeVisibleResolver(nameof(RemoveMultipleFilterTagsActionImage))]
        [NodePropertyDefinition]
        public string RemoveMultipleFilterTagsActionTooltip
        {
            // Unlike the add pair, the remove tooltip and the remove alternate text each declare
            // their own fixed default. The alternate text is not derived from this tooltip.
            get { return GetPropertyValue<string>("RemoveMultipleFilterTagsActionTooltip"); }
            set { SetPropertyValue("RemoveMultipleFilterTagsActionTooltip", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Remove Tag Action AlternateText")]
        [DefaultValue("K2BT_MultipleFilterRemove")]
        [BaseDesignerNodeVisibleResolver(nameof(RemoveMultipleFilterTagsActionImage))]
        [NodePropertyDefinition]
        public string RemoveMultipleFilterTagsActionAlternateText
        {
            get { return GetPropertyValue<string>("RemoveMultipleFilterTagsActionAlternateText"); }
            set { SetPropertyValue("RemoveMultipleFilterTagsActionAlternateText", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Table Container Class")]
        [DefaultValue("LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsTableContainerClass
        {
            // The default holds two class names separated by a space, so the value is a
            // space-separated class list rather than a single class name.
            get { return GetPropertyValue<string>("MultipleFiltersTagsTableContainerClass"); }
            set { SetPropertyValue("MultipleFiltersTagsTableContainerClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Table Grid Container Class")]
        [DefaultValue(null)]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsGridContainerClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsGridContainerClass"); }
            set { SetPropertyValue("MultipleFiltersTagsGridContainerClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Grid Class")]
        [DefaultValue("FreeStyleGrid")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsGridClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsGridClass"); }
            set { SetPropertyValue("MultipleFiltersTagsGridClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Responsive Table Inside Grid Class")]
        [DefaultValue(null)]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsResponsiveTableInsideGridClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsResponsiveTableInsideGridClass"); }
            set { SetPropertyValue("MultipleFiltersTagsResponsiveTableInsideGridClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Table All Items Class")]
        [DefaultValue(null)]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsTableAllItemsClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsTableAllItemsClass"); }
            set { SetPropertyValue("MultipleFiltersTagsTableAllItemsClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Table Selected Items Container Class")]
        [DefaultValue("LanviRaTable_FilterTag")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsTableSelectedItemsContainerClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsTableSelectedItemsContainerClass"); }
            set { SetPropertyValue("MultipleFiltersTagsTableSelectedItemsContainerClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Selected Description Variable Class")]
        [DefaultValue("LanviRaAttribute_TagDescription")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsSelectedDescriptionVariableClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsSelectedDescriptionVariableClass"); }
            set { SetPropertyValue("MultipleFiltersTagsSelectedDescriptionVariableClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Invisible Selected Value Class")]
        [DefaultValue("LanviRaAttribute_Invisible")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsInvisibleSelectedValueClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsInvisibleSelectedValueClass"); }
            set { SetPropertyValue("MultipleFiltersTagsInvisibleSelectedValueClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Items To Select Class")]
        [DefaultValue("K2BT_TagsCollectionFilter_SelectContainer")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsItemsToSelectClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsItemsToSelectClass"); }
            set { SetPropertyValue("MultipleFiltersTagsItemsToSelectClass", value); }
        }

        [Category("Grid\\Filters\\MultipleFilters\\TagsCollection")]
        [Description("Tags Variable Class")]
        [DefaultValue("LanviRaAttribute_BorderlessFilter")]
        [NodePropertyDefinition]
        public string MultipleFiltersTagsVariableClass
        {
            get { return GetPropertyValue<string>("MultipleFiltersTagsVariableClass"); }
            set { SetPropertyValue("MultipleFiltersTagsVariableClass", value); }
        }
         
        [Category("Grid\\Filters\\DateRangeFilters")]
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        public bool UseDateRangeFiltersInGridGeneration
        {
            get { return GetPropertyValue<bool>("UseDateRangeFiltersInGridGeneration"); }
            set { SetPropertyValue("UseDateRangeFiltersInGridGeneration", value); }
        }

        /// <summary>
        /// The default set depends on the knowledge base's translate-to language, as described in
        /// GetSemanticDateRangesDefaultValue.
        /// </summary>
        [Category("Grid\\Filters\\DateRangeFilters")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition()]
        public DefaultSemanticDateRangeSetCollection DefaultSemanticDateRanges
        {
            get { return GetPropertyValue<DefaultSemanticDateRangeSetCollection>("DefaultSemanticDateRanges"); }
            set { SetPropertyValue("DefaultSemanticDateRanges", value); }
        }

        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Main Table Class")]
        [DefaultValue("LanviRaTable_SideTextContainer")]
        [NodePropertyDefinition]
        public string DateRangeFilterMainTableClass
        {
            get { return GetPropertyValue<string>("DateRangeFilterMainTableClass"); }
            set { SetPropertyValue("DateRangeFilterMainTableClass", value); }
        }

        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Manual Definition Table Class")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string DateRangeFilterManualDefinitionTableClass
        {
            get { return GetPropertyValue<string>("DateRangeFilterManualDefinitionTableClass"); }
            set { SetPropertyValue("DateRangeFilterManualDefinitionTableClass", value); }
        }

        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Separator Class")]
        [DefaultValue("SideLabel")]
        [NodePropertyDefinition]
        public string DateRangeSeparatorClass
        {
            get { return GetPropertyValue<string>("DateRangeSeparatorClass"); }
            set { SetPropertyValue("DateRangeSeparatorClass", value); }
        }

        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Separator Text")]
        [DefaultValue("-")]
        [NodePropertyDefinition]
        public string DateRangeSeparatorText
        {
            get { return GetPropertyValue<string>("DateRangeSeparatorText"); }
            set { SetPropertyValue("DateRangeSeparatorText", value); }
        }


        /// <summary>
        /// The description duplicates the one on DateRangeSeparatorText. This property holds the
        /// caption for the manual-definition option.
        /// </summary>
        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Separator Text")]
        [DefaultValue("K2BT_DateFilterOther")]
        [NodePropertyDefinition]
        public string DateRangeManualDefinitionOptionText
        {
            get { return GetPropertyValue<string>("DateRangeManualDefinitionOptionText"); }
            set { SetPropertyValue("DateRangeManualDefinitionOptionText", value); }
        }

        /// <summary>
        /// A date expression, not a literal value. The default starts the range 30 days before the
        /// server date.
        /// </summary>
        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Manual Definition Default Date From")]
        [DefaultValue("serverdate() - 30")]
        [NodePropertyDefinition]
        public string DateRangeManualDefinitionDefaultDateFrom
        {
            get { return GetPropertyValue<string>("DateRangeManualDefinitionDefaultDateFrom"); }
            set { SetPropertyValue("DateRangeManualDefinitionDefaultDateFrom", value); }
        }

        [Category("Grid\\Filters\\DateRangeFilters")]
        [Description("Manual Definition Default Date To")]
        [DefaultValue("servernow()")]
        [NodePropertyDefinition]
        public string DateRangeManualDefinitionDefaultDateTo
        {
            get { return GetPropertyValue<string>("DateRangeManualDefinitionDefaultDateTo"); }
            set { SetPropertyValue("DateRangeManualDefinitionDefaultDateTo", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue(false)]
        [NodePropertyDefinition()]
        public bool GenerateCollapsibleAdvancedFilters
        {
            // Turning this on makes CollapsibleAdvancedFiltersStartState visible.
            // IsVisibleProperty reads it from the property bag by its key, not through this
            // getter.
            get { return GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters"); }
            set { SetPropertyValue("GenerateCollapsibleAdvancedFilters", value); }
        }


        /// <summary>
        /// Visible only while GenerateCollapsibleAdvancedFilters is true.
        /// </summary>
        [Category("Grid\\Filters\\AdvancedFilters")]
        [BaseDesignerNodeVisibleResolver(nameof(GenerateCollapsibleAdvancedFilters))]
        [DefaultValue(CollapsibleAdvancedFiltersStartState_Enum.Closed)]
        [NodePropertyDefinition()]
        public CollapsibleAdvancedFiltersStartState_Enum CollapsibleAdvancedFiltersStartState
        {
            get { return GetPropertyValue<CollapsibleAdvancedFiltersStartState_Enum>("CollapsibleAdvancedFiltersStartState"); }
            set { SetPropertyValue("CollapsibleAdvancedFiltersStartState", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersTitle")]
        [NodePropertyDefinition]
        public string AdvancedFiltersTitle
        {
            get { return GetPropertyValue<string>("AdvancedFiltersTitle"); }
            set { SetPropertyValue("AdvancedFiltersTitle", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersEmptyState")]
        [NodePropertyDefinition()]
        public string AdvancedFiltersEmptyStateText
        {
            get { return GetPropertyValue<string>("AdvancedFiltersEmptyStateText"); }
            set { SetPropertyValue("AdvancedFiltersEmptyStateText", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("Group_AdvancedFilters")]
        [NodePropertyDefinition]
        public string AdvancedFilterGroupClass
        {
            get { return GetPropertyValue<string>("AdvancedFilterGroupClass"); }
            set { SetPropertyValue("AdvancedFilterGroupClass", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("Textblock_AdvancedFiltersEmptyState")]
        [NodePropertyDefinition]
        public string AdvancedFiltersEmptyStateClass
        {
            get { return GetPropertyValue<string>("AdvancedFiltersEmptyStateClass"); }
            set { SetPropertyValue("AdvancedFiltersEmptyStateClass", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("LanviRa_AdvancedFilterRow")]
        [NodePropertyDefinition()]
        public string AdvancedFilterRowClass
        {
            get { return GetPropertyValue<string>("AdvancedFilterRowClass"); }
            set { SetPropertyValue("AdvancedFilterRowClass", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("LanviRa_FilterOptionCombo")]
        [NodePropertyDefinition()]
        public string AdvancedFilterComboClass
        {
            get { return GetPropertyValue<string>("AdvancedFilterComboClass"); }
            set { SetPropertyValue("AdvancedFilterComboClass", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersSelect")]
        [NodePropertyDefinition]
        public string AdvancedFilterComboEmptyItemText
        {
            get { return GetPropertyValue<string>("AdvancedFilterComboEmptyItemText"); }
            set { SetPropertyValue("AdvancedFilterComboEmptyItemText", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersAdd")]
        [NodePropertyDefinition()]
        public string AddFilterActionCaption
        {
            get { return GetPropertyValue<string>("AddFilterActionCaption"); }
            set { SetPropertyValue("AddFilterActionCaption", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue(null)]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference AddFilterActionImage
        {
            // Null by default and has no resolver, unlike RemoveFilterActionImage.
            // AddFilterActionTooltip and AddFilterActionAlternateText therefore stay hidden until
            // an image is chosen.
            get { return GetPropertyValue<KBObjectReference>("AddFilterActionImage"); }
            set { SetPropertyValue("AddFilterActionImage", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("LanviRaButton_FlatAction")]
        [NodePropertyDefinition()]
        public string AddFilterActionClass
        {
            get { return GetPropertyValue<string>("AddFilterActionClass"); }
            set { SetPropertyValue("AddFilterActionClass", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersAdd")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(AddFilterActionImage))]
        public string AddFilterActionTooltip
        {
            // Declares K2BT_AdvancedFiltersAdd, the same identifier as AddFilterActionCaption. Its
            // stored value also feeds the default of AddFilterActionAlternateText.
            get { return GetPropertyValue<string>("AddFilterActionTooltip"); }
            set { SetPropertyValue("AddFilterActionTooltip", value); }
        }

        /// <summary>
        /// Defaults to the current value of AddFilterActionTooltip. It is visible only while
        /// AddFilterActionImage is set.
        /// </summary>
        [Category("Grid\\Filters\\AdvancedFilters")]
        [BaseDesignerNodeVisibleResolver(nameof(AddFilterActionImage))]
        [BaseDesignerNodeDefaultValueResolver(nameof(AddFilterActionTooltip))]
        [NodePropertyDefinition()]
        public string AddFilterActionAlternateText
        {
            get { return GetPropertyValue<string>("AddFilterActionAlternateText"); }
            set { SetPropertyValue("AddFilterActionAlternateText", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersRemove")]
        [NodePropertyDefinition()]
        public string RemoveFilterActionCaption
        {
            get { return GetPropertyValue<string>("RemoveFilterActionCaption"); }
            set { SetPropertyValue("RemoveFilterActionCaption", value); }
        }

        /// <summary>
        /// Defaults to the K2BActionDelete image when it exists in the model.
        /// </summary>
        [Category("Grid\\Filters\\AdvancedFilters")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference RemoveFilterActionImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveFilterActionImage"); }
            set { SetPropertyValue("RemoveFilterActionImage", value); }
        }
        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("Image_Action")]
        [NodePropertyDefinition()]
        public string RemoveFilterActionClass
        {
            get { return GetPropertyValue<string>("RemoveFilterActionClass"); }
            set { SetPropertyValue("RemoveFilterActionClass", value); }
        }

        [Category("Grid\\Filters\\AdvancedFilters")]
        [DefaultValue("K2BT_AdvancedFiltersRemove")]
        [BaseDesignerNodeVisibleResolver(nameof(RemoveFilterActionImage))]
        [NodePropertyDefinition]
        public string RemoveFilterActionTooltip
        {
            // Shown only while RemoveFilterActionImage is non-null. Unlike AddFilterActionImage,
            // that image has a resolver default, K2BActionDelete.
            get { return GetPropertyValue<string>("RemoveFilterActionTooltip"); }
            set { SetPropertyValue("RemoveFilterActionTooltip", value); }
        }

        /// <summary>
        /// Defaults to the current value of RemoveFilterActionTooltip. It is visible only while
        /// RemoveFilterActionImage is set.
        /// </summary>
        [Category("Grid\\Filters\\AdvancedFilters")]
        [BaseDesignerNodeVisibleResolver(nameof(RemoveFilterActionImage))]
        [BaseDesignerNodeDefaultValueResolver(nameof(RemoveFilterActionTooltip))]
        [NodePropertyDefinition()]
        public string RemoveFilterActionAlternateText
        {
            get { return GetPropertyValue<string>("RemoveFilterActionAlternateText"); }
            set { SetPropertyValue("RemoveFilterActionAlternateText", value); }
        }

        #endregion


        #region Actions
        /// <summary>
        /// A class reference built per family: Flat gets LanviRaButton_MainAction and Classic gets
        /// Button_Standard.
        /// </summary>
        [Category("Appearance")]
        [Description("Search Button Class")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public ClassType SearchButtonClass
        {
            // The default ClassType is constructed with the model returned by
            // ResolverHelper.GetModel for the property bag. The family that picks the class name
            // comes from this instance's Model.
            get { return GetPropertyValue<ClassType>("SearchButtonClass"); }
            set { SetPropertyValue("SearchButtonClass", value); }
        }


        [NodePropertyDefinition]
        [DefaultValue("K2BT_Search")]
        public string SearchButtonTooltip
        {
            // Has neither Category nor Description, like DescriptionsLayout. Its default reuses
            // K2BT_Search, the same identifier as the Search caption.
            get { return GetPropertyValue<string>("SearchButtonTooltip"); }
            set { SetPropertyValue("SearchButtonTooltip", value); }
        }

        /// <summary>
        /// This property has no Category attribute, so it sits outside the grouped categories.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(nameof(DesignSystemFamily))]
        [NodePropertyDefinition(Values = "{Left;Top}")]
        public string DescriptionsLayout
        {
            get { return GetPropertyValue<string>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [Category("Grid\\Tooltip")]
        [NodePropertyDefinition]
        [DefaultValue("K2BT_FirstPage")]
        public string FirstPageTooltip
        {
            get { return GetPropertyValue<string>("FirstPageTooltip"); }
            set { SetPropertyValue("FirstPageTooltip", value); }
        }

        [Category("Grid\\Tooltip")]
        [NodePropertyDefinition]
        [DefaultValue("K2BT_PreviousPage")]
        public string PreviousPageTooltip
        {
            get { return GetPropertyValue<string>("PreviousPageTooltip"); }
            set { SetPropertyValue("PreviousPageTooltip", value); }
        }

        [Category("Grid\\Tooltip")]
        [NodePropertyDefinition]
        [DefaultValue("K2BT_NextPage")]
        public string NextPageTooltip
        {
            get { return GetPropertyValue<string>("NextPageTooltip"); }
            set { SetPropertyValue("NextPageTooltip", value); }
        }

        [Category("Grid\\Tooltip")]
        [NodePropertyDefinition]
        [DefaultValue("K2BT_LastPage")]
        public string LastPageTooltip
        {
            get { return GetPropertyValue<string>("LastPageTooltip"); }
            set { SetPropertyValue("LastPageTooltip", value); }
        }

        [Category("Grid\\Orders")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool GenerateColumnHeaderSortingInServer
        {
            // Its default of true hides ActivateSortableGrids, because IsVisibleProperty shows
            // that property only when this one is false.
            get { return GetPropertyValue<bool>("GenerateColumnHeaderSortingInServer"); }
            set { SetPropertyValue("GenerateColumnHeaderSortingInServer", value); }
        }

        /// <summary>
        /// The default is the string "False" on a bool property. IsVisibleProperty shows this
        /// property only when server sorting is off, which is the inverse of the attribute's
        /// argument.
        /// </summary>
        [Category("Grid\\Orders")]
        [DefaultValue("False")]
        [Description("Activate Sortable Grids (Client Sorting)")]
        [BaseDesignerNodeVisibleResolver(nameof(GenerateColumnHeaderSortingInServer))]
        [NodePropertyDefinition]
        public bool ActivateSortableGrids
        {
            get { return GetPropertyValue<bool>("ActivateSortableGrids"); }
            set { SetPropertyValue("ActivateSortableGrids", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_NumericOrderAsc")]
        [NodePropertyDefinition]
        public string NumericAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("NumericAscendingOrderCaption"); }
            set { SetPropertyValue("NumericAscendingOrderCaption", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_NumericOrderDesc")]
        [NodePropertyDefinition]
        public string NumericDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("NumericDescendingOrderCaption"); }
            set { SetPropertyValue("NumericDescendingOrderCaption", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_CharacterOrderAsc")]
        [NodePropertyDefinition]
        public string CharacterAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("CharacterAscendingOrderCaption"); }
            set { SetPropertyValue("CharacterAscendingOrderCaption", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_CharacterOrderDesc")]
        [NodePropertyDefinition]
        public string CharacterDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("CharacterDescendingOrderCaption"); }
            set { SetPropertyValue("CharacterDescendingOrderCaption", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_DateOrderAsc")]
        [NodePropertyDefinition]
        public string DateAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("DateAscendingOrderCaption"); }
            set { SetPropertyValue("DateAscendingOrderCaption", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_DateOrderDesc")]
        [NodePropertyDefinition]
        public string DateDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("DateDescendingOrderCaption"); }
            set { SetPropertyValue("DateDescendingOrderCaption", value); }
        }

        /// <summary>
        /// Columns of other types reuse the numeric ascending and descending captions by default.
        /// </summary>
        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_NumericOrderAsc")]
        [NodePropertyDefinition]
        public string OtherTypeAscendingOrderCaption
        {
            get { return GetPropertyValue<string>("OtherTypeAscendingOrderCaption"); }
            set { SetPropertyValue("OtherTypeAscendingOrderCaption", value); }
        }

        [Category("Grid\\Orders\\Labels")]
        [DefaultValue("K2BT_NumericOrderDesc")]
        [NodePropertyDefinition]
        public string OtherTypeDescendingOrderCaption
        {
            get { return GetPropertyValue<string>("OtherTypeDescendingOrderCaption"); }
            set { SetPropertyValue("OtherTypeDescendingOrderCaption", value); }
        }

        [Category("Actions")]
        [DefaultValue("K2BT_MoreThanOneRowSelectedError")]
        [NodePropertyDefinition()]
        public string ErrorMoreThanOneRowSelected
        {
            get { return GetPropertyValue<string>("ErrorMoreThanOneRowSelected"); }
            set { SetPropertyValue("ErrorMoreThanOneRowSelected", value); }
        }

        /// <summary>
        /// Values are limited to OnlyVisibleRows or AllSelectedRows. For grid actions the default
        /// is all selected rows.
        /// </summary>
        [Category("Actions")]
        [DefaultValue("AllSelectedRows")]
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        public string RowSelectionScope
        {
            get { return GetPropertyValue<string>("RowSelectionScope"); }
            set { SetPropertyValue("RowSelectionScope", value); }
        }

        [Category("Actions")]
        [DefaultValue(true)]
        [NodePropertyDefinition()]
        public bool ExecuteComboActionOnClick
        {
            get { return GetPropertyValue<bool>("ExecuteComboActionOnClick"); }
            set { SetPropertyValue("ExecuteComboActionOnClick", value); }
        }

        [Category("Actions")]
        [DefaultValue("K2BT_NoRowsSelectedError")]
        [NodePropertyDefinition()]
        public string ErrorNoneRowsSelected
        {
            get { return GetPropertyValue<string>("ErrorNoneRowsSelected"); }
            set { SetPropertyValue("ErrorNoneRowsSelected", value); }
        }

        /// <summary>
        /// A GeneXus expression, not plain text. That is why the default keeps its own quotes
        /// around the message identifier.
        /// </summary>
        [Category("Actions")]
        [DefaultValue("\"K2BT_AreYouSure\"")]
        [Description("Confirm Message Expression")]
        [NodePropertyDefinition]
        public string ConfirmMessage
        {
            get { return GetPropertyValue<string>("ConfirmMessage"); }
            set { SetPropertyValue("ConfirmMessage", value); }
        }

        [Category("Actions")]
        [DefaultValue("K2BT_ConfirmOk")]
        [NodePropertyDefinition]
        public string ConfirmOK
        {
            get { return GetPropertyValue<string>("ConfirmOK"); }
            set { SetPropertyValue("ConfirmOK", value); }
        }

        [Category("Actions")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public string ConfirmOKClass
        {
            // Stored as a plain string class name, while SearchButtonClass stores a ClassType. Its
            // default comes from a string dictionary in GetDefaultValue with Flat and Classic
            // entries.
            get { return GetPropertyValue<string>("ConfirmOKClass"); }
            set { SetPropertyValue("ConfirmOKClass", value); }
        }

        [Category("Actions")]
        [DefaultValue("K2BT_ConfirmCancel")]
        [NodePropertyDefinition]
        public string ConfirmCancel
        {
            get { return GetPropertyValue<string>("ConfirmCancel"); }
            set { SetPropertyValue("ConfirmCancel", value); }
        }

        [Category("Actions")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition()]
        public string ConfirmCancelClass
        {
            get { return GetPropertyValue<string>("ConfirmCancelClass"); }
            // For Classic models the cancel default equals the OK default, Button_Confirm, so both
            // confirm buttons share one class unless either is changed.
            set { SetPropertyValue("ConfirmCancelClass", value); }
        }

        // Image (by name) of the button that accepts a conditional confirmation (classic web form's confirmation section).
        [Category("Actions")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string ConfirmYesImage
        {
            get { return GetPropertyValue<string>("ConfirmYesImage"); }
            set { SetPropertyValue("ConfirmYesImage", value); }
        }

        // Tooltip of the button that accepts a conditional confirmation (classic web form's confirmation section).
        [Category("Actions")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string ConfirmYesTooltip
        {
            get { return GetPropertyValue<string>("ConfirmYesTooltip"); }
            set { SetPropertyValue("ConfirmYesTooltip", value); }
        }

        // Image (by name) of the button that refuses a conditional confirmation (classic web form's confirmation section).
        [Category("Actions")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string ConfirmNoImage
        {
            get { return GetPropertyValue<string>("ConfirmNoImage"); }
            set { SetPropertyValue("ConfirmNoImage", value); }
        }

        // Tooltip of the button that refuses a conditional confirmation (classic web form's confirmation section).
        [Category("Actions")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string ConfirmNoTooltip
        {
            get { return GetPropertyValue<string>("ConfirmNoTooltip"); }
            set { SetPropertyValue("ConfirmNoTooltip", value); }
        }

        [Category("Actions\\Combo")]
        [DefaultValue("K2BT_SelectAnAction")]
        [NodePropertyDefinition]
        public string PleaseSelectItemMessage
        {
            get { return GetPropertyValue<string>("PleaseSelectItemMessage"); }
            set { SetPropertyValue("PleaseSelectItemMessage", value); }
        }

        /// <summary>
        /// Width of the combo action selector. The default is 90.
        /// </summary>
        [Category("Actions\\Combo")]
        [DefaultValue(90)]
        [NodePropertyDefinition]
        public int ComboSelectorWidth
        {
            get { return GetPropertyValue<int>("ComboSelectorWidth"); }
            set { SetPropertyValue("ComboSelectorWidth", value); }
        }

        [Category("Actions\\Combo")]
        [DefaultValue("K2BT_ComboActionSelector")]
        [NodePropertyDefinition]
        public string ComboSelectorCaption
        {
            get { return GetPropertyValue<string>("ComboSelectorCaption"); }
            set { SetPropertyValue("ComboSelectorCaption", value); }
        }

        [Category("Actions\\Combo")]
        [DefaultValue("K2BT_ComboActionSelectorTooltip")]
        [NodePropertyDefinition]
        public string ComboSelectorImageTooltip
        {
            get { return GetPropertyValue<string>("ComboSelectorImageTooltip"); }
            set { SetPropertyValue("ComboSelectorImageTooltip", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("")]
        [KBObjectReferenceSettings(typeof(Image))]
        [Category("Actions\\Combo")]
        [NodePropertyDefinition]
        public KBObjectReference ComboSelectorImage
        {
            // The default image, K2BActionAddAll, comes from GetDefaultValue.
            // ComboSelectorImageWidth is a separate fixed 17 and is not derived from the image.
            get { return GetPropertyValue<KBObjectReference>("ComboSelectorImage"); }
            set { SetPropertyValue("ComboSelectorImage", value); }
        }

        [Category("Actions\\Combo")]
        [DefaultValue(17)]
        [NodePropertyDefinition]
        public int ComboSelectorImageWidth
        {
            get { return GetPropertyValue<int>("ComboSelectorImageWidth"); }
            set { SetPropertyValue("ComboSelectorImageWidth", value); }
        }

        [Category("Actions\\Combo")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool AddStartEndCaptionInComboActions
        {
            get { return GetPropertyValue<bool>("AddStartEndCaptionInComboActions"); }
            set { SetPropertyValue("AddStartEndCaptionInComboActions", value); }
        }

        /// <summary>
        /// The top, bottom, left and right action containers all default to the same
        /// Table_ActionsContainer class. They are separate settings, so each position can be given
        /// its own class.
        /// </summary>
        [Category("Actions\\Appearance")]
        [DefaultValue("Table_ActionsContainer")]
        [NodePropertyDefinition]
        public string GridAssociatedTableActionsBottomTheme
        {
            get { return GetPropertyValue<string>("GridAssociatedTableActionsBottomTheme"); }
            set { SetPropertyValue("GridAssociatedTableActionsBottomTheme", value); }
        }

        [Category("Actions\\Appearance")]
        [DefaultValue("Table_ActionsContainer")]
        [NodePropertyDefinition]
        public string GridAssociatedTableActionsTopTheme
        {
            get { return GetPropertyValue<string>("GridAssociatedTableActionsTopTheme"); }
            set { SetPropertyValue("GridAssociatedTableActionsTopTheme", value); }
        }

        [Category("Actions\\Appearance")]
        [DefaultValue("Table_ActionsContainer")]
        [NodePropertyDefinition]
        public string GridAssociatedLeftActionsContainerTheme
        {
            get { return GetPropertyValue<string>("GridAssociatedLeftActionsContainerTheme"); }
            set { SetPropertyValue("GridAssociatedLeftActionsContainerTheme", value); }
        }

        [Category("Actions\\Appearance")]
        [DefaultValue("Table_ActionsContainer")]
        [NodePropertyDefinition]
        public string GridAssociatedRightActionsContainerTheme
        {
            get { return GetPropertyValue<string>("GridAssociatedRightActionsContainerTheme"); }
            set { SetPropertyValue("GridAssociatedRightActionsContainerTheme", value); }
        }

        [Category("Actions\\Appearance")]
        [DefaultValue("LanviRaTableCell_ActionContainer")]
        [NodePropertyDefinition]
        public string GridAssociatedActionCellClass
        {
            get { return GetPropertyValue<string>("GridAssociatedActionCellClass"); }
            set { SetPropertyValue("GridAssociatedActionCellClass", value); }
        }

        /// <summary>
        /// The resolver always returns 20 as a uint. An int would not convert to this property's
        /// type.
        /// </summary>
        [Category("Actions\\Appearance")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public uint ImageActionColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageActionColumnWidth"); }
            set { SetPropertyValue("ImageActionColumnWidth", value); }
        }

        #endregion

        #region Sections
        /// <summary>
        /// Resolved per family: Flat gets "LanviRaTable_ComponentContainer" and Classic gets an
        /// empty string.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver(nameof(DesignSystemFamily))]
        [NodePropertyDefinition()]
        public string AttributesSectionWithTitleDefaultClass
        {
            get { return GetPropertyValue<string>("AttributesSectionWithTitleDefaultClass"); }
            set { SetPropertyValue("AttributesSectionWithTitleDefaultClass", value); }
        }

        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver(nameof(DesignSystemFamily))]
        [NodePropertyDefinition()]
        public string AttributesSectionWithoutTitleDefaultClass
        {
            // Unlike the with-title variant, Orion has its own entry here,
            // LanviRaTable_ComponentWithoutTitleContainer. Flat gets the generic Table class and
            // Classic an empty string.
            get { return GetPropertyValue<string>("AttributesSectionWithoutTitleDefaultClass"); }
            set { SetPropertyValue("AttributesSectionWithoutTitleDefaultClass", value); }
        }
        

        /// <summary>
        /// The resolver always yields null, so no default image is set.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public KBObjectReference AttributesOpenImage
        {
            get { return GetPropertyValue<KBObjectReference>("AttributesOpenImage"); }
            set { SetPropertyValue("AttributesOpenImage", value); }
        }

        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public KBObjectReference AttributesCollapsedImage
        {
            // Shares one always-null case body with AttributesOpenImage through stacked labels.
            // Giving either image a default means splitting those labels.
            get { return GetPropertyValue<KBObjectReference>("AttributesCollapsedImage"); }
            set { SetPropertyValue("AttributesCollapsedImage", value); }
        }

        /// <summary>
        /// These container names are read-only in the designer. Generated layouts are located by
        /// these section names.
        /// </summary>
        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSectionFiltersContainer")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string FiltersContainer
        {
            get { return GetPropertyValue<string>("FiltersContainer"); }
            // ReadOnly(true) blocks editing in the property grid only. This setter still writes,
            // so code can change the container name.
            set { SetPropertyValue("FiltersContainer", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSectionGridContainer")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string GridColumnsContainer
        {
            get { return GetPropertyValue<string>("GridColumnsContainer"); }
            set { SetPropertyValue("GridColumnsContainer", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSectionOrderedByContainer")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string OrderByContainer
        {
            get { return GetPropertyValue<string>("OrderByContainer"); }
            set { SetPropertyValue("OrderByContainer", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSectionPagingPageCountContainer")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string PagingCaptionContainer
        {
            get { return GetPropertyValue<string>("PagingCaptionContainer"); }
            set { SetPropertyValue("PagingCaptionContainer", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSectionPagingLeftContainer")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string PagingLeftContainer
        {
            get { return GetPropertyValue<string>("PagingLeftContainer"); }
            set { SetPropertyValue("PagingLeftContainer", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSectionPagingRightContainer")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string PagingRightContainer
        {
            get { return GetPropertyValue<string>("PagingRightContainer"); }
            set { SetPropertyValue("PagingRightContainer", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSection_GridSummary")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string GridSummary
        {
            get { return GetPropertyValue<string>("GridSummary"); }
            set { SetPropertyValue("GridSummary", value); }
        }

        [Category("Layout\\GridLayout")]
        [DefaultValue("K2BSection_GridActions")]
        [NodePropertyDefinition(), ReadOnly(true)]
        public string GridActions
        {
            get { return GetPropertyValue<string>("GridActions"); }
            set { SetPropertyValue("GridActions", value); }
        }

        #endregion

        #region MultipleSelection

        [Category("MultipleSelection")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference AddImage
        {
            // Defaults to the K2BActionAdd image, and RemoveImage to K2BActionRemove. Both
            // resolver attributes take an empty string that GetDefaultValue does not read.
            get { return GetPropertyValue<KBObjectReference>("AddImage"); }
            set { SetPropertyValue("AddImage", value); }
        }

        [Category("MultipleSelection")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference RemoveImage
        {
            get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
            set { SetPropertyValue("RemoveImage", value); }
        }

        [Category("MultipleSelection")]
        [DefaultValue("K2BT_MultipleSelectionAdd")]
        [NodePropertyDefinition]
        public string AddImageToolTip
        {
            // Spelled ToolTip with a capital T, while RemoveImageTooltip uses Tooltip. Each key
            // string follows its own property's spelling exactly.
            get { return GetPropertyValue<string>("AddImageToolTip"); }
            set { SetPropertyValue("AddImageToolTip", value); }
        }

        [Category("MultipleSelection")]
        [DefaultValue("K2BT_MultipleSelectionRemove")]
        [NodePropertyDefinition]
        public string RemoveImageTooltip
        {
            get { return GetPropertyValue<string>("RemoveImageTooltip"); }
            set { SetPropertyValue("RemoveImageTooltip", value); }
        }

        /// <summary>
        /// The same values as RowSelectionScope, but the add action defaults to only the visible
        /// rows.
        /// </summary>
        [Category("MultipleSelection")]
        [DefaultValue("OnlyVisibleRows")]
        [NodePropertyDefinition(Values = "{OnlyVisibleRows;AllSelectedRows}")]
        public string AddActionRowSelectionScope
        {
            get { return GetPropertyValue<string>("AddActionRowSelectionScope"); }
            set { SetPropertyValue("AddActionRowSelectionScope", value); }
        }

        /// <summary>
        /// The default is the string "true" on a bool property.
        /// </summary>
        [Category("MultipleSelection")]
        [DefaultValue("true")]
        [NodePropertyDefinition()]
        public bool AllowDragAndDrop
        {
            get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
            set { SetPropertyValue("AllowDragAndDrop", value); }
        }

        [Category("MultipleSelection")]
        [DefaultValue("K2BT_MultipleSelectionContainer")]
        [NodePropertyDefinition]
        public string MultipleSelectionContainerTableClass
        {
            get { return GetPropertyValue<string>("MultipleSelectionContainerTableClass"); }
            set { SetPropertyValue("MultipleSelectionContainerTableClass", value); }
        }

        [Category("MultipleSelection")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string MultipleSelectionSelectedItemsContainerTableClass
        {
            get { return GetPropertyValue<string>("MultipleSelectionSelectedItemsContainerTableClass"); }
            set { SetPropertyValue("MultipleSelectionSelectedItemsContainerTableClass", value); }
        }

        [Category("MultipleSelection")]
        [DefaultValue("LanviRaMultipleSelectionButtons")]
        [NodePropertyDefinition]
        public string MultipleSelectionActionsContainerTableClass
        {
            get { return GetPropertyValue<string>("MultipleSelectionActionsContainerTableClass"); }
            set { SetPropertyValue("MultipleSelectionActionsContainerTableClass", value); }
        }
        #endregion

        #region Responsive Web Design

        [Category("Responsive Web Design")]
        [DefaultValue(NoSkipResponsiveSizesDefault_Enum.AlignFields)]
        [NodePropertyDefinition()]
        public NoSkipResponsiveSizesDefault_Enum NoSkipResponsiveSizesDefault
        {
            get { return GetPropertyValue<NoSkipResponsiveSizesDefault_Enum>("NoSkipResponsiveSizesDefault"); }
            set { SetPropertyValue("NoSkipResponsiveSizesDefault", value); }
        }
        #endregion

        // The form's Start event calls the start web panel's StartPage subroutine only when web
        // panels are opened in the same browser tab (OpenPage otherwise).
        [Category("User Interface")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool OpenWebPanelsInSameTab
        {
            get { return GetPropertyValue<bool>("OpenWebPanelsInSameTab"); }
            set { SetPropertyValue("OpenWebPanelsInSameTab", value); }
        }

        [Category("User Interface")]
        [NodePropertyDefinition] 
        [DefaultValue(FormDesignerPartPosition.Left)]
        public override FormDesignerPartPosition FormDesignerPartPosition
        {
            // Overrides the base member so the value is kept under the key
            // FormDesignerPartPosition in this class's property storage, with a Left default and
            // the User Interface category.
            get { return GetPropertyValue<FormDesignerPartPosition>("FormDesignerPartPosition"); }
            set { SetPropertyValue("FormDesignerPartPosition", value); }
        }


        /// <summary>
        /// Default is the WebPanelDesignerLayoutModern panel reference whatever the family, in
        /// contrast to ResponsiveLayoutObject, which picks a panel per family.
        /// </summary>
        [Category("Deprecated Web Form")]
        [BaseDesignerNodeDefaultValueResolver]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        [NodePropertyDefinition]
        public KBObjectReference LayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
            set { SetPropertyValue("LayoutObject", value); }
        }
        /// <summary>
        /// Resolves against the current model and is null when unset or when the reference is not a
        /// WebPanel.
        /// </summary>
        public WebPanel LayoutWebPanel
        {
            get { return LayoutObject?.GetKBObject(Context.Model) as WebPanel; }
            set { LayoutObject = new KBObjectReference(value); }
        }


        [BaseDesignerNodeDefaultValueResolver]
        [Category("Deprecated Web Form")]
        [KBObjectReferenceSettings(typeof(Theme))]
        [NodePropertyDefinition()]
        public KBObjectReference Theme
        {
            // Default comes from GetThemeDefaultValue, which tries the ModernThemes candidates in
            // order. Unlike ResponsiveTheme, it does not depend on the design system family.
            get { return GetPropertyValue<KBObjectReference>("Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true with a value when a default exists. Cases that end in break fall through to
        /// the final check, so a null value means no default. An unknown name throws, so each
        /// resolver-marked property needs a case here.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // value is an out parameter, so every case assigns it before returning or breaking.
            // The default branch throws instead and needs no assignment.
            switch (propertyName)
            {
                case nameof(SearchButtonClass):
                    // The dictionary holds factories, so only the class reference for the model's
                    // family is built.
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, Func<ClassType>>
                        {
                            { DesignSystemFamily.SELDAZOFlat, () => new ClassType(ResolverHelper.GetModel(properties), "LanviRaButton_MainAction") },
                            { DesignSystemFamily.Classic, () => new ClassType(ResolverHelper.GetModel(properties), "Button_Standard") }
                        });
                    return true;
                // The family is read from this instance's Model, and the property bag is not
                // consulted for this case. Orion and Aries have no entry, so their result is
                // whatever GetValueForModel gives for a family missing from the dictionary.
                case nameof(ShowActionsOnlyIfAvailable):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, bool>
                        {
                            { DesignSystemFamily.SELDAZOFlat, true },
                            { DesignSystemFamily.Classic, false }
                        });

                    return true;
                // The same Flat true and Classic false table as ShowActionsOnlyIfAvailable, kept
                // in its own dictionary.
                case nameof(UsePaginationBar):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, bool>
                        {
                            { DesignSystemFamily.SELDAZOFlat, true },
                            { DesignSystemFamily.Classic, false }
                        });
                    return true;
                // Returns true even when none of the candidate themes exists. In that case the
                // null from GetThemeDefaultValue is passed back as the reported default.
                case nameof(Theme):
                    value = GetThemeDefaultValue(properties);
                    return true;
                // Classic maps to a factory that returns null, and this case still returns true,
                // so a null theme is reported as the default for Classic models.
                case nameof(ResponsiveTheme):
                    value = GetResponsiveThemeDefaultValue(properties);
                    return true;
                // Delegates to a static helper that picks the family from the property bag's
                // model, whereas the inline family cases here pass this instance's Model.
                case nameof(NoResultsLabel):
                    value = GetNoResultsLabelDefaultValue(properties);
                    return true;
                // No per-family choice: the lookup runs in the property bag's model for one fixed
                // panel name.
                case nameof(LayoutObject):
                    value = KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(
                        ResolverHelper.GetModel(properties),
                        "WebPanelDesignerLayoutModern");
                    return true;
                // The Aries entry passes a dotted, namespaced object name, while the Orion and
                // Flat entries pass plain names. Each is handed to the lookup exactly as written,
                // and only the factory for the model's family is invoked.
                case nameof(ResponsiveLayoutObject):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                                                Model,
                                                new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
                                                {
                                                    { DesignSystemFamily.SELDAZOAries, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "LanviRa.DesignSystems.Aries.WebPanelDesignerLayout") },
                                                    { DesignSystemFamily.SELDAZOOrion, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "WebPanelDesignerLayoutOrion") },
                                                    { DesignSystemFamily.SELDAZOFlat, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "WebPanelDesignerLayoutFlat") },
                                                    { DesignSystemFamily.Classic, () => null }
                                                });
                    return true;
                // Mirrors the ResponsiveLayoutObject case with the WizardBasicLayout panels.
                // Classic again maps to null, and the case returns true regardless of what the
                // lookup yields.
                case nameof(WizardMainLayoutObject):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                                    Model,
                                    new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
                                    {
                                        { DesignSystemFamily.SELDAZOAries, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "LanviRa.DesignSystems.Aries.WizardBasicLayout") },
                                        { DesignSystemFamily.SELDAZOOrion, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "WizardBasicLayoutOrion") },
                                        { DesignSystemFamily.SELDAZOFlat, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(ResolverHelper.GetModel(properties), "WizardBasicLayoutFlat") },
                                        { DesignSystemFamily.Classic, () => null }
                                    });
                    return true;

                // Image and web panel lookups return null when the named object is absent from the
                // model. Cases that return true still report a default in that situation.
                case nameof(ComboSelectorImage):
                    value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BActionAddAll");
                    return true;
                case nameof(AddImage):
                    value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BActionAdd");
                    return true;
                case nameof(RemoveImage):
                    value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BActionRemove");
                    return true;
                case nameof(WizardIcon):
                    value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BWizardIcon");
                    return true;
                case nameof(SearchButtonResponsiveSizes):
                    // A new converter is created and the JSON string is parsed each time this
                    // default is requested. Nothing in this class caches the result.
                    ResponsiveSizesConverter responsiveSizesConverter = new ResponsiveSizesConverter();
                    // JSON layout: on the sm scale, one row with an empty first cell and a second
                    // cell of width 8.
                    value = responsiveSizesConverter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{},{\"width\":8}]]}]");
                    return true;
                case nameof(HideSearchButton):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                                                Model,
                                                new Dictionary<DesignSystemFamily, bool>
                                                {
                                                    { DesignSystemFamily.SELDAZOFlat, true },
                                                    { DesignSystemFamily.Classic, false }
                                                });
                    return true;

                // Copies the tooltip as currently stored, so the alternate text default follows
                // edits to the tooltip.
                case nameof(AddFilterActionAlternateText):
                    value = properties.GetPropertyValue<string>("AddFilterActionTooltip");
                    return true;
                case nameof(RemoveFilterActionImage):
                    // Unlike the tags remove image further down, this case returns true even when
                    // the K2BActionDelete lookup yields null.
                    value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BActionDelete");
                    return true;
                case nameof(RemoveFilterActionAlternateText):
                    // The tooltip is read from the property bag by its key string, so the
                    // alternate text default is whatever the bag holds for
                    // RemoveFilterActionTooltip when the default is resolved.
                    value = properties.GetPropertyValue<string>("RemoveFilterActionTooltip");
                    return true;

                case nameof(AddMultipleFilterTagsActionAlternateText):
                    value = properties.GetPropertyValue<string>("AddMultipleFilterTagsActionTooltip");
                    return true;
                case nameof(RemoveMultipleFilterTagsActionImage):
                    value = KBObjectReferenceHelpers.GetImageReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BActionTagRemove");
                    // Reports no default when the K2BActionTagRemove image does not exist.
                    return value != null;
                case nameof(RemoveMultipleFilterTagsActionCaption):
                    // An empty string is not null, so this case reports a default. The property
                    // itself carries no resolver attribute, only DefaultValue("").
                    value = "";
                    return true;
                case nameof(DefaultSemanticDateRanges):
                    // The helper reads the knowledge base language from the property bag's model.
                    // This case returns true for every language.
                    value = GetSemanticDateRangesDefaultValue(properties);
                    return true;
                case nameof(ConfirmOKClass):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                                        Model,
                                        new Dictionary<DesignSystemFamily, string>
                                        {
                                            { DesignSystemFamily.SELDAZOFlat, "LanviRaButton_MainAction_Confirm"},
                                            { DesignSystemFamily.Classic, "Button_Confirm"}
                                        });
                    return true;

                // Orion gets its own entry here, unlike ConfirmOKClass.
                case nameof(ConfirmCancelClass):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                                        Model,
                                        new Dictionary<DesignSystemFamily, string>
                                        {
                                            { DesignSystemFamily.SELDAZOOrion, "Button_Standard"},
                                            { DesignSystemFamily.SELDAZOFlat,  "LanviRaButton_GreyAction" },
                                            { DesignSystemFamily.Classic, "Button_Confirm" }
                                        });
                    return true;
                case nameof(DefaultSummaryGenerator):
                    value = KBObjectReferenceHelpers.GetProcedureReferenceIfItExists(ResolverHelper.GetModel(properties), "K2BGetFiltersSummary");
                    // Returns false when K2BGetFiltersSummary is missing, so no procedure is
                    // chosen by default.
                    return value != null;

                case nameof(ImageActionColumnWidth):
                    // Declared as uint so the boxed value is a uint, matching
                    // ImageActionColumnWidth. The literal 20 boxed directly would be an int.
                    uint iColumnWidth = 20;
                    value = iColumnWidth;
                    // A boxed uint is never null, so this always returns true with 20.
                    return value != null;
                // Both layouts share one mapping, so changing it affects descriptions and filter
                // descriptions alike.
                case nameof(DescriptionsLayout):
                case nameof(FilterDescriptionLayout):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, string>()
                        {
                            { DesignSystemFamily.SELDAZOOrion, "Top"},
                            { DesignSystemFamily.Classic, "Left"}
                        });
                    return true;
                case nameof(GridSettingsExpandSymbol):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, string>()
                        {
                            { DesignSystemFamily.SELDAZOOrion, ""},
                            { DesignSystemFamily.SELDAZOFlat, "&#x25BC"},
                            { DesignSystemFamily.Classic, ""}
                        });
                    return true;
                case nameof(GridSettingsLabel):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, string>()
                        {
                            { DesignSystemFamily.SELDAZOOrion, ""},
                            { DesignSystemFamily.SELDAZOFlat, "K2BT_GridSettingsLabel"},
                            { DesignSystemFamily.Classic, ""}
                        });
                    return true;
                // Only Flat and Classic are listed. Classic gets string.Empty, which still counts
                // as a default because the method checks only for null.
                case nameof(AttributesSectionWithTitleDefaultClass):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, string>()
                        {
                            { DesignSystemFamily.SELDAZOFlat, "LanviRaTable_ComponentContainer"},
                            { DesignSystemFamily.Classic, string.Empty}
                        });
                    return true;
                
                case nameof(AttributesSectionWithoutTitleDefaultClass):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                        Model,
                        new Dictionary<DesignSystemFamily, string>()
                        {
                            { DesignSystemFamily.SELDAZOOrion, "LanviRaTable_ComponentWithoutTitleContainer"},
                            { DesignSystemFamily.SELDAZOFlat, "Table"},
                            { DesignSystemFamily.Classic, string.Empty}
                        });
                    return true;
                // Uses this instance's Model both to pick the family and for the panel lookups,
                // whereas the other layout cases look panels up in the model from the property
                // bag.
                case nameof(GridWithSelectionSummaryDefaultLayout):
                    value = Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                                        Model,
                                        new Dictionary<DesignSystemFamily, Func<KBObjectReference>>
                                        {
                                            { DesignSystemFamily.SELDAZOAries, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(Model, "LanviRa.DesignSystems.Aries.PELRETECLayout_SelectionTab") },
                                            { DesignSystemFamily.SELDAZOOrion, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(Model, "PELRETECLayoutOrion_SelectionTab") },
                                            { DesignSystemFamily.SELDAZOFlat, () => KBObjectReferenceHelpers.GetWebPanelReferenceIfItExists(Model, "PELRETECLayoutFlat_SelectionTab") },
                                            { DesignSystemFamily.Classic, () => null }
                                        });
                    // Falls to the final null check, so Classic, which maps to null, or a missing
                    // layout panel gives no default.
                    break;
                case nameof(AttributesCollapsedImage):
                // Always null, so these images never get a default.
                case nameof(AttributesOpenImage):
                    value = null;
                    break;
                default:
                    // Reached for any property that has a default resolver attribute but no case
                    // above.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, string.Empty));
            }
            // Reached only by cases that end in break: the selection-tab layout and the two
            // attribute images. It reports a default exactly when value is non-null.
            return value != null;
        }

        /// <summary>
        /// Aries and Orion use the shared style references. Flat picks the first existing theme
        /// from the candidates, and Classic gets none.
        /// </summary>
        private static object GetResponsiveThemeDefaultValue(IPropertyBag properties)
        {
            // Takes the model from the property bag once and captures it in the factories, so the
            // family choice and every lookup in this method use that same model.
            KBModel model = ResolverHelper.GetModel(properties);
            // The dictionary's value type is ThemeWebReference, so the Aries and Orion style
            // references and the Flat theme reference all come back as that type, returned as
            // object.
            return Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                            model,
                            new Dictionary<DesignSystemFamily, Func<ThemeWebReference>>
                            {
                                { DesignSystemFamily.SELDAZOAries, () => StyleObject.GetDefaultAriesStyleReference(model) },
                                { DesignSystemFamily.SELDAZOOrion, () => StyleObject.GetDefaultOrionStyleReference(model) },
                                { DesignSystemFamily.SELDAZOFlat, () => GetThemeFromCandidates(properties, LanviRa.Utils.Constants.DefaultThemes.FlatThemes) },
                                { DesignSystemFamily.Classic, () => null }
                            });
        }
        
        /// <summary>
        /// Used only for the legacy Theme property. It ignores the family and searches the
        /// ModernThemes candidate list.
        /// </summary>
        private static ThemeWebReference GetThemeDefaultValue(IPropertyBag properties)
        {
            return GetThemeFromCandidates(properties, LanviRa.Utils.Constants.DefaultThemes.ModernThemes);
        }

        /// <summary>
        /// Candidates are tried in array order, and the first theme that exists in the model wins.
        /// Returns null when none exists or the array is empty.
        /// </summary>
        private static ThemeWebReference GetThemeFromCandidates(IPropertyBag properties,
            string[] candidates)
        {
            KBModel model = ResolverHelper.GetModel(properties);

            KBObject theme;
            // Stops at the first hit, so earlier names in the array win. For candidates A and B
            // where only B exists, the loop looks up A, gets null, then returns B's reference. A
            // null array would throw when the loop starts.
            foreach (string candidate in candidates)
            {
                // Searches only the Theme object class in the property bag's model, by qualified
                // name built from the candidate string.
                theme = KBObject.Get(model, ObjClass.Theme, new QualifiedName(candidate));
                if (theme != null)
                {
                    return new ThemeWebReference(theme);
                }
            }

            return null;
        }
        
        private static object GetNoResultsLabelDefaultValue(IPropertyBag properties)
        {
            return Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(
                            ResolverHelper.GetModel(properties),
                            new Dictionary<DesignSystemFamily, string>
                            {
                                { DesignSystemFamily.SELDAZOFlat, "K2BT_NoResultsFound" },
                                { DesignSystemFamily.Classic, string.Empty },
                            }
            );
        }

        /// <summary>
        /// Only Spanish and Portuguese get their own sets. Any other language, English included,
        /// falls back to the English set.
        /// </summary>
        private object GetSemanticDateRangesDefaultValue(IPropertyBag properties)
        {
            // Reads the knowledge base's translate-to language and compares its object name
            // exactly, matching case.
            string languageId = ResolverHelper.GetModel(properties).KB.Properties.GetPropertyValue<LanguageReference>("TranslateToLanguageId").ObjName;

            // If the TranslateToLanguageId read yields null, the .ObjName access above throws a
            // NullReferenceException before this comparison runs. The method relies on that
            // property being set.
            if (languageId == "Spanish")
                return Jalnora.SELDAZO.Common.Resources.DefaultDateRangeSetSpanish;
            else if (languageId == "Portuguese")
                return Jalnora.SELDAZO.Common.Resources.DefaultDateRangeSetPortuguese;
            else
                return Jalnora.SELDAZO.Common.Resources.DefaultDateRangeSetEnglish;
        }

        #endregion

        #region INodeIsVisibleProperty implementation

        /// <summary>
        /// Decides whether the designer shows a property. An unlisted name throws, so each property
        /// with a visible resolver attribute needs a case.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Most cases read the controlling property from the bag passed in by its key string.
            // ActivateSortableGrids and UseContextualTitleForDescriptions are the two that do not.
            switch (propertyName)
            {
                case nameof(AddFilterActionTooltip):
                case nameof(AddFilterActionAlternateText):
                    // Tooltip and alternate text only apply to an image action, so they stay
                    // hidden until an image is set.
                    return propertyBag.GetPropertyValue<KBObjectReference>("AddFilterActionImage") != null;
                // Only the reference is checked against null and it is not resolved, so a
                // reference to an image that no longer exists still counts as set and keeps these
                // properties visible.
                case nameof(RemoveFilterActionTooltip):
                case nameof(RemoveFilterActionAlternateText):
                    return propertyBag.GetPropertyValue<KBObjectReference>("RemoveFilterActionImage") != null;

                case nameof(AddMultipleFilterTagsActionTooltip):
                case nameof(AddMultipleFilterTagsActionAlternateText):
                    return propertyBag.GetPropertyValue<KBObjectReference>("AddMultipleFilterTagsActionImage") != null;
                case nameof(MultipleFilterGenerateClearSelectionActionAlternateText):
                case nameof(MultipleFilterGenerateClearSelectionActionTooltip):
                    return propertyBag.GetPropertyValue<KBObjectReference>("MultipleFiltersGenerateClearSelectionActionImage") != null;
                case nameof(RemoveMultipleFilterTagsActionTooltip):
                case nameof(RemoveMultipleFilterTagsActionAlternateText):
                    return propertyBag.GetPropertyValue<KBObjectReference>("RemoveMultipleFilterTagsActionImage") != null;
                case nameof(ActivateSortableGrids):
                    // Reads this instance's stored value instead of the property bag passed in.
                    return !GenerateColumnHeaderSortingInServer;
                // Returns the bag's stored flag directly, so the start state is shown exactly when
                // collapsible advanced filters are on.
                case nameof(CollapsibleAdvancedFiltersStartState):
                    return propertyBag.GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters");
                case nameof(UseContextualTitleForDescriptions):
                    // Always hidden, whatever the stored value.
                    return false;

                // The message receives the property name and an empty string as its two format
                // arguments.
                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, string.Empty));
            }
        }

        #endregion
    }
}
