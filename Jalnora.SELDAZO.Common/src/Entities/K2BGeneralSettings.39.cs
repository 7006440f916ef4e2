/*
 * Defines the knowledge-base object that stores general settings for a model. It is a single
 * stored object found by a fixed GUID. ExtendObjectPropertyDefinition builds its property schema,
 * and static accessors read the values back. The nested settings class finds the object for a
 * model, or creates one, and a static SingleInstanceObject cache holds it. GetK2BGeneralSettings
 * goes straight to the cached Instance when asked for the current context model and runs the
 * lookup for any other model. Every static accessor reads and writes through Instance by the same
 * string keys that ExtendObjectPropertyDefinition registers, so a key can only be renamed by
 * changing both places together. The RWD helpers and ImageRestriction are instance methods;
 * ImageRestriction is applied while the schema is being built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.WBP;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
    {

        #region Constructor and Variables
        /// <summary>
        /// Fixed identity of the one stored settings object. Every lookup in settings.Get searches
        /// the model for this GUID, and the repair path stamps it onto any object it returns, so
        /// each model's settings are tied to this exact value.
        /// </summary>
        private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
         
        /// <summary>
        /// Loader plugged into the SingleInstanceObject cache. Its Get(model) is the only code that
        /// decides which object serves as the settings for a model: the stored object, or a fresh
        /// one.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Looks the object up by the fixed GUID and takes one of three paths: no object found,
            /// an object already carrying the GUID, or an object whose Guid needs repairing. The
            /// as-cast treats an object of another type under that key the same as a missing one.
            /// KBObject.GetKey is called twice, first as a null test and then to fetch, so a null
            /// key never reaches KBObject.Get.
            /// </summary>
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                K2BGeneralSettings settings = null;
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                    settings = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                // The frozen flag is read up front but only matters on the repair path below. A
                // frozen KB version must not be written to.
                bool isFrozen = model.KBVersion.IsFrozen;
                // No stored object: a new K2BGeneralSettings bound to the model is returned and
                // not saved here. Changes made to it persist only if something saves it later.
                if (settings == null)
                    return new K2BGeneralSettings(model);
                // Usual case: the stored object already has the fixed GUID, so it is returned with
                // no write at all.
                if (settings.Guid.Equals(_GeneralSettingsObjectGUID))
                    return settings;
                ((Entity)settings).Guid = _GeneralSettingsObjectGUID;
                // The Guid has just been overwritten in memory. It is saved with ForceSave only
                // when the KB version is not frozen. In a frozen version the corrected Guid exists
                // only on the returned object, and this repair is tried again on each call.
                KBObjectSavePreferences preferences = new KBObjectSavePreferences();
                if (!isFrozen)
                {
                    preferences.ForceSave = true;
                    settings.Save(preferences);
                }
                // Both outcomes of the repair path return the same object, whether or not it was
                // saved.
                return settings;
            }

        }

        /// <summary>
        /// One static cache for the whole AppDomain, shared across models. Its Instance property
        /// and its Get method are what GetK2BGeneralSettings and every static accessor below rely
        /// on.
        /// </summary>
        private static SingleInstanceObject<K2BGeneralSettings> instance = new settings();
        #endregion
        #region Methods

        /// <summary>
        /// Exposes the cache object itself. It is the same object whose Instance backs the static
        /// properties, so using it directly changes nothing about which settings they see.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache { get { return instance; } }

        /// <summary>
        /// Returns the settings for a given model. For the current context model it uses the cached
        /// Instance. For any other model it calls the cache's Get, which runs the GUID lookup every
        /// time and may repeat the repair save. Example: with model A current and model B also
        /// open, asking for A returns Instance; asking for B runs settings.Get each time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model) // Caching for the current model
                return Instance;
                
            return instance.Get(model);
        }


        /// <summary>
        /// Cached settings object held by the shared SingleInstanceObject. Every static property
        /// below reads and writes this object, never a model-specific one, so those accessors only
        /// reflect whichever model the cache serves.
        /// </summary>
        public static K2BGeneralSettings Instance { [MethodImpl(MethodImplOptions.NoInlining)]get { return instance.Instance; } }


        

        #region Agent


        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            // Typed read through the shared DefaultUxConfigurationProperty definition, the same
            // object registered in the UX section. It reads against the cached Instance viewed as
            // an IPropertyBag.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ((Property<DefaultUXConfiguration>)(DefaultUxConfigurationProperty.Instance)).GetValue((IPropertyBag)Instance);
            }
            // Sets the value on the cached Instance through the same typed definition. Nothing
            // here saves the object, so the change lives in memory until a save happens.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ((Property<DefaultUXConfiguration>)(DefaultUxConfigurationProperty.Instance)).SetValue((IPropertyBag)Instance, value);
            }
        }

        #region Transactions

        /// <summary>
        /// Backed by the string key TransactionDescriptionsLayout, with Descriptions in the plural
        /// unlike this accessor's name. The getter converts the stored text to
        /// DescriptionLayoutValue. The setter writes value.ToString(), so the text it produces must
        /// be one of the values registered for that key, Left or Top.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            // ToString is needed because the definition is typed string, not
            // DescriptionLayoutValue. The other accessors pass their value as is because their
            // definitions use the matching type.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Same text-backed pattern as TransactionDescriptionLayout, over the
        /// FiltersDescriptionsLayout key registered in the Filters section with the same allowed
        /// values.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Backed by the IncludeGenericFilter boolean in the Filters section, whose constructor
        /// default is true. The setter passes the bool directly, matching that definition's type.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<Boolean>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        #endregion

        #region Grids

        /// <summary>
        /// Backed by the GridActionsVisibility key, registered with that type and an explicit null
        /// default plus a GridActionsVisibilityResolver. The value is stored as that type, not as
        /// text.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Backed by the GenerateRecordCountTextblock boolean registered in the General section,
        /// whose constructor default is false.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        #endregion

        #region Other

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            return new Version((string)(typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Registers every property the settings object carries, on top of the base definitions.
        /// Nearly every entry has the same shape: a PropDefinition built from key, type, category
        /// path, help text and an optional default; then an optional display name, resolvers or
        /// reference attributes; then the add. The key string is what GetPropertyValue and
        /// SetPropertyValue use, so the static accessors above and every reader of these settings
        /// depend on it letter for letter. The order of the adds has no effect except where a
        /// shared prefix variable is reassigned partway through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Base definitions go in first. The Other section at the end looks up Name and
            // Description, which this method never adds itself.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable is reused for every definition. Each definition is added before the
            // variable is reassigned, so none is lost.
            PropDefinition property;

            #region General

            // The General entries pass a null category, while the sections below pass a
            // backslash-separated path.
            property = new PropDefinition("GeneratePanelTitles", typeof(bool), null, "GeneratePanelTitles", true);
            propDefinition.Add(property);

            property = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            propDefinition.Add(property);

            #endregion

            #region Grid

                // The (object)null cast selects the constructor overload that takes a default
                // value. The key is typed as the Entities.GridActionsVisibility type and gets a
                // GridActionsVisibilityResolver.
                property = new PropDefinition("GridActionsVisibility", typeof(Entities.GridActionsVisibility), null, "GridActionsVisibility", (object)null);
                property.Resolvers.Add(new GridActionsVisibilityResolver());
                propDefinition.Add(property);

            #endregion

            #region Transactions

            // This prefix has no leading backslash, while most later prefixes start with one. Each
            // string is passed exactly as written.
            string transactionPrefix = "General\\Transaction";

            property = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), transactionPrefix, "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(property);

            property = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), transactionPrefix, "GenerateAutoLinksInTransaction", true);
            // The display name reads Autolinks In Transactions, but code must use the key
            // GenerateAutoLinksInTransaction.
            property.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(property);

            // This call passes only four arguments, so no constructor default is given. The list
            // of values and the UX triple come from the resolvers added below.
            property = new PropDefinition("TransactionDescriptionsLayout", typeof(string), transactionPrefix, "Descriptions Layout");
            property.DisplayName = "Descriptions Layout";
            // The converter is named by its assembly-qualified type name string, so it is resolved
            // by name at run time. The BasicValuesResolver receives the two strings Left and Top.
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // UXConfigurationDefaultResolver takes three values: here Top, Left, Left.
            // FiltersDescriptionsLayout uses the same triple, so both layouts are configured
            // alike.
            property.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(property);

            #endregion

            #region Appearance

            string appearancePrefix = "General\\Appearance";

            // Image reference with a null default. ImageRestriction replaces the whole Attributes
            // array, so it runs before anything else touches this definition's attributes.
            property = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), appearancePrefix, "", null);
            property.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(property);
            // The resolver is given the image name LanviRaComponentOpen. The collapse image below
            // gets the matching LanviRaComponentCollapse.
            property.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(property);

            property = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), appearancePrefix, "", null);
            property.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(property);
            property.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(property);

            // The class-name defaults in this group are fixed strings with no resolver. Only the
            // two images get resolvers.
            property = new PropDefinition("ComponentIconClass", typeof(string), appearancePrefix, "", "LanviRaImage_ComponentIcon");
            property.DisplayName = "Component Icon Class";
            propDefinition.Add(property);

            property = new PropDefinition("ComponentContainerClass", typeof(string), appearancePrefix, "", "LanviRaTable_ComponentContainer");
            property.DisplayName = "Component Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), appearancePrefix, "", "LanviRaTable_CollapsedComponentContainer");
            property.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(property);

            #endregion

            #region Filters

            // Shared by all Filters entries after the first one, which writes its path inline
            // without the leading backslash.
            string filtersPrefix = "\\General\\Filters";

            property = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            property.DisplayName = "Generate Date Filters";
            propDefinition.Add(property);

            property = new PropDefinition("GenerateDateTimeFilters", typeof(bool), filtersPrefix, "Generate DateTime Filters", true);
            property.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(property);

            // LanguageStringResolver arguments follow the Spanish, English, Portuguese order that
            // the date-range resources below confirm. In this call the first and third words are
            // the same.
            property = new PropDefinition("LabelDateFrom", typeof(string), filtersPrefix, "");
            property.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            property.DisplayName = "Label Date From";
            propDefinition.Add(property);

            property = new PropDefinition("LabelDateTo", typeof(string), filtersPrefix, "Label Date To");
            property.DisplayName = "Label Date To";
            property.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(property);

            // The date defaults are expression text, not dates, and are stored exactly as written.
            // With these two defaults, the From expression is the To expression minus 30.
            property = new PropDefinition("DefaultDateFrom", typeof(string), filtersPrefix, "", "ServerDate() - 30");
            property.DisplayName = "Default Date From";
            propDefinition.Add(property);

            property = new PropDefinition("DefaultDateTo", typeof(string), filtersPrefix, "", "ServerDate()");
            property.DisplayName = "Default Date To";
            propDefinition.Add(property);

                // The default Right is one of the two values offered to BasicValuesResolver, Right
                // and Bottom.
                property = new PropDefinition("SearchButtonLayout", typeof(string), filtersPrefix, "Specifies search button layout", "Right");
                property.DisplayName = "Search Button Layout";
                property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
                property.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
                propDefinition.Add(property);

            // Template string holding the placeholders <attName> and <varName> in angle brackets.
            // It is stored as plain text.
            property = new PropDefinition("StringSearch", typeof(string), filtersPrefix, "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            property.DisplayName = "String Search";
            propDefinition.Add(property);

            // The key read by the static FilterDescriptionLayout accessor. It has the same allowed
            // values and the same resolver triple as the transaction layout.
            property = new PropDefinition("FiltersDescriptionsLayout", typeof(string), filtersPrefix, "Filters description layout");
            property.DisplayName = "Descriptions Layout";
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            property.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(property);

            // Reference whose default is null and whose value source is a
            // DefaultSummaryGeneratorResolver.
            property = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), filtersPrefix, "Default Summary Generator", null);
            property.DisplayName = "Default Summary Generator";
            property.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            // Restricted to Procedure objects. AllowNone is true here, unlike the theme and image
            // references, which set it false.
            KBObjectReferenceSettingsAttribute summaryGeneratorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            summaryGeneratorSettings.DeclareReferences = (ReferenceType)0;
            summaryGeneratorSettings.AllowNone = true;
            summaryGeneratorSettings.AllowMissingObject = false;
            // Assigning a one-element array replaces any attributes the definition had before.
            property.Attributes = new Attribute[] { summaryGeneratorSettings };
            propDefinition.Add(property);

            property = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), filtersPrefix, "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            property.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(property);

            property = new PropDefinition("IncludeGenericFilter", typeof(bool), filtersPrefix, "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            property.DisplayName = "Include Generic Filter";
            propDefinition.Add(property);

            property = new PropDefinition("GenericFilterInviteMessage", typeof(string), filtersPrefix, "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            property.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(property);

            property = new PropDefinition("GenericFilterReportLabel", typeof(string), filtersPrefix, "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            property.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(property);

            #endregion

            #region Theme

            // The default is a new, empty KBObjectReference instance rather than null. It is
            // created once per call of this method and held as this definition's default.
            KBObjectReference defaultTheme = new KBObjectReference();
            property = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
            property.Resolvers.Add(new DefaultThemeResolver());
            // Shown as WebTheme, but the key is Theme.
            property.DisplayName = "WebTheme";
            // Restricted to Theme objects with AllowNone false. The summary generator above allows
            // none.
            KBObjectReferenceSettingsAttribute themeSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themeSettings.DeclareReferences = (ReferenceType)0;
            themeSettings.AllowNone = false;
            themeSettings.AllowMissingObject = false;
            property.Attributes = new Attribute[] { themeSettings };
            propDefinition.Add(property);

            // A definition object owned by ResponsiveWebThemeProperty, added as is rather than
            // built here.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            // Uses the same literal category path as Theme, written out again rather than through
            // a variable.
            property = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            property.DisplayName = "Set Object Theme";
            propDefinition.Add(property);

            #endregion

            #region UX

            // The same definition the static DefaultUXConfiguration accessor reads through, so
            // that accessor and this registration refer to one property.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No constructor default; a DefaultWebUserExperienceResolver is attached.
            // GetSmoothUXValue reads this key.
            property = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            property.DisplayName = "Web User Experience";
            property.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(property);

            #endregion

            #region Labels

            // Labels entries use an inline category path; the tooltip titles go one level deeper,
            // under TooltipText.
            property = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            property.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(property);

            property = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            property.DisplayName = "OrderedBy";
            propDefinition.Add(property);

            // (object)null again selects the overload that takes a default. The resolver supplies
            // three language strings.
            property = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", (object)null);
            property.DisplayName = "GridLevelHeaderTitle";
            property.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(property);

            property = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", (object)null);
            property.DisplayName = "FreeStyleLevelHeaderTitle";
            property.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(property);

            #endregion

            #region Actions

            string actionsPrefix = "\\General\\Actions";

            // Only key, type and category are passed, with no help text or default.
            property = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), actionsPrefix);
            property.DisplayName = "SelectActionInComboImage";
            // Restricted to Image objects. These settings repeat the ones ImageRestriction
            // applies, written inline here and then followed by a resolver.
            KBObjectReferenceSettingsAttribute comboImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            comboImageSettings.DeclareReferences = (ReferenceType)1;
            comboImageSettings.SelfExclude = true;
            comboImageSettings.AllowNone = false;
            comboImageSettings.AllowMissingObject = false;
            property.Attributes = new Attribute[] { comboImageSettings };
            property.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(property);

            // Filed under Actions\TooltipText rather than directly under the Actions prefix.
            property = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            property.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(property);

            // The bool default is false, and the resolver triple is false, false, true.
            property = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            property.DisplayName = "Add Start/End Captions In Combo Actions";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(property);

            // The default AllSelectedRows is one of the two values listed for the resolver.
            property = new PropDefinition("RowSelectionScope", typeof(string), actionsPrefix, "Row Selection Scope", "AllSelectedRows");
            property.DisplayName = "RowSelectionScope";
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(property);

            property = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), actionsPrefix, "", "K2BT_MoreThanOneRowSelectedError");
            property.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(property);

            property = new PropDefinition("ErrorNoneRowsSelected", typeof(string), actionsPrefix, "", "K2BT_NoRowsSelectedError");
            property.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(property);

            property = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), actionsPrefix, "", true);
            property.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(property);

            // Unlike the other message keys in this section, this default includes its own double
            // quotes, so the stored text is the quoted literal.
            property = new PropDefinition("ConfirmMessage", typeof(string), actionsPrefix, "", "\"K2BT_AreYouSure\"");
            property.DisplayName = "ConfirmMessage";
            propDefinition.Add(property);

            property = new PropDefinition("ConfirmOK", typeof(string), actionsPrefix, "", "K2BT_ConfirmOk");
            property.DisplayName = "ConfirmOK";
            propDefinition.Add(property);

            // No constructor default. The resolver triple repeats LanviRaButton_MainAction_Confirm
            // in its first two slots and has Button_Confirm in the third.
            property = new PropDefinition("ConfirmOKClass", typeof(string), actionsPrefix, "", (object)null);
            property.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            property.DisplayName = "ConfirmOKClass";
            propDefinition.Add(property);

            property = new PropDefinition("ConfirmCancel", typeof(string), actionsPrefix, "", "K2BT_ConfirmCancel");
            property.DisplayName = "ConfirmCancel";
            propDefinition.Add(property);

            // The cancel class follows the same pattern with a different triple. Here only the
            // third slot matches the confirm triple.
            property = new PropDefinition("ConfirmCancelClass", typeof(string), actionsPrefix, "", (object)null);
            property.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            property.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(property);

            property = new PropDefinition("PopUpAutoresize", typeof(bool), actionsPrefix, "", true);
            propDefinition.Add(property);

            // Integer defaults: 430 for height and 650 for width.
            property = new PropDefinition("PopUpHeight", typeof(int), actionsPrefix, "", 430);
            property.DisplayName = "PopUpHeight";
            propDefinition.Add(property);

            property = new PropDefinition("PopUpWidth", typeof(int), actionsPrefix, "", 650);
            property.DisplayName = "PopUpWidth";
            propDefinition.Add(property);

            // Default false with the triple true, true, false. That triple is the reverse of the
            // one on AddStartEndCaptionInComboActions.
            property = new PropDefinition("HideSearchButton", typeof(bool), actionsPrefix, "Hide Search Button", false);
            property.DisplayName = "Hide Search Button";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // Default true with the same true, true, false triple as HideSearchButton.
            property = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), actionsPrefix, "Execute Combo Action On Click", true);
            property.DisplayName = "Execute Combo Action On Click";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // Integer default 20.
            property = new PropDefinition("ImageActionColumnWidth", typeof(int), actionsPrefix, "", 20);
            property.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(property);

            #endregion

            #region Reports

            string reportPrefix = "\\General\\Report";

            #region Fonts

            // The font defaults use FontFamily.GenericMonospace at point size: 26 bold for the
            // title, 20 bold for not-authorized, and 8 for the rest. Of the 8-point fonts, only
            // the filter description and columns fonts are bold. FontEditor and FontConverter are
            // passed as the editor and converter types. New Font objects are allocated on every
            // call of this method.
            property = new PropDefinition("FontTitle", typeof(Font), reportPrefix, "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            property.DisplayName = "Title Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontNotAuthorized", typeof(Font), reportPrefix, "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            property.DisplayName = "NotAuthorized Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontFilterDesc", typeof(Font), reportPrefix, "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            property.DisplayName = "Filter Desc Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontFilterField", typeof(Font), reportPrefix, "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            property.DisplayName = "Filter Field Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontColumns", typeof(Font), reportPrefix, "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            property.DisplayName = "Columns Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontRowField", typeof(Font), reportPrefix, "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            property.DisplayName = "Row Field Font";
            propDefinition.Add(property);

            #endregion

            // Category under a Label subpath of the report path, written as a literal.
            property = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            property.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(property);

            // Integer default 2.
            property = new PropDefinition("SpaceBetweenColumns", typeof(int), reportPrefix, "SpaceBetweenColumns", 2);
            property.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(property);

            #endregion

            #region Security

            // Both security flags default to true and share one literal category path.
            property = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            property.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(property);

            property = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            property.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(property);

            #endregion

            #region Grid settings

            string gridPrefix = "\\General\\Grid";

            property = new PropDefinition("UseBaseTrn", typeof(bool), gridPrefix, "Use base trn  in grid objects generation", true);
            property.DisplayName = "UseBaseTrn";
            propDefinition.Add(property);

            property = new PropDefinition("NoResultsLabel", typeof(string), gridPrefix, "Label shown when no results are available", "K2BT_NoResultsFound");
            property.DisplayName = "NoResultsLabel";
            propDefinition.Add(property);

            // The help text comes from the resource string RecordCountCaptionHelper instead of a
            // literal.
            property = new PropDefinition("RecordCountCaption", typeof(string), gridPrefix, LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            property.DisplayName = "RecordCountCaption";
            propDefinition.Add(property);

            // A comma-separated list with no spaces. Split on commas it yields ten names, from
            // Column_OK to Column_Yellow.
            property = new PropDefinition("AvailableConditionalClasses", typeof(string), gridPrefix, "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            property.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(property);

            // Default true with the triple true, true, false.
            property = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), gridPrefix, "Show grid actions only if available in patterns", true);
            property.DisplayName = "ShowActionsOnlyIfAvailable";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // Default false, with no resolver.
            property = new PropDefinition("UseGenexusPaging", typeof(bool), gridPrefix, "Use GX Paging in grids with automatic refresh", false);
            property.DisplayName = "UseGenexusPaging";
            propDefinition.Add(property);

            #endregion

            #region Data selector

            // Filed under filtersPrefix although its region is Data selector. It is restricted to
            // DataSelector objects with the same settings pattern as the image references.
            property = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), filtersPrefix);
            property.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute dataSelectorSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorSettings.DeclareReferences = (ReferenceType)1;
            dataSelectorSettings.SelfExclude = true;
            dataSelectorSettings.AllowNone = false;
            dataSelectorSettings.AllowMissingObject = false;
            property.Attributes = new Attribute[] { dataSelectorSettings };
            propDefinition.Add(property);

            #endregion

            #region Web User Feedback

            // The category path contains a space in User Feedback.
            property = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            property.DisplayName = "GenerateMessageQueueDisplayCode";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            #endregion

            #region Responsive Design

            string responsivePrefix = "\\General\\Responsive Web Design";

            // The key UseNewPagination is shown as UsePaginationBar. Each of the two caption
            // entries below attaches a PaginationBarVisibleResolver.
            property = new PropDefinition("UseNewPagination", typeof(bool), responsivePrefix, "", true);
            property.DisplayName = "UsePaginationBar";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // The key PageLastCaption is shown as Page Previous Caption. Its default is the HTML
            // entity &laquo;, kept as entity text.
            property = new PropDefinition("PageLastCaption", typeof(string), responsivePrefix, "", "&laquo;");
            property.Resolvers.Add(new PaginationBarVisibleResolver());
            property.DisplayName = "Page Previous Caption";
            propDefinition.Add(property);

            property = new PropDefinition("PageNextCaption", typeof(string), responsivePrefix, "", "&raquo;");
            property.DisplayName = "Page Next Caption";
            property.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(property);

            // Default true, with no display name set.
            property = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), responsivePrefix, "", true);
            propDefinition.Add(property);

            #endregion

            #region Selection

            // The selection entries reuse the grid prefix, so they share its category.
            property = new PropDefinition("RowsPerPage", typeof(string), gridPrefix, "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            property.DisplayName = "RowsPerPage";
            propDefinition.Add(property);

            property = new PropDefinition("PersistSelectedRows", typeof(bool), gridPrefix, "Persist Selected Rows", "Persist Selected Rows", true);
            property.DisplayName = "PersistSelectedRows";
            propDefinition.Add(property);

            // The class-name defaults for the selection column and check-all controls are fixed
            // strings.
            property = new PropDefinition("CheckBoxColumnClass", typeof(string), gridPrefix, "CheckBox Column Class", "LanviRaCheckBoxColumn");
            property.DisplayName = "CheckBox Column Class";
            propDefinition.Add(property);

            property = new PropDefinition("GridCheckAllClass", typeof(string), gridPrefix, "Check All Class", "LanviRa_CheckAllGrid");
            property.DisplayName = "Check All Class";
            propDefinition.Add(property);

            property = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), gridPrefix, "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            property.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(property);

            #endregion

            #region Grid settings control

            string gridSettingsPrefix = "\\General\\Grid\\GridSettings";

            // Default true with the triple true, true, false.
            property = new PropDefinition("GenerateGridSettings", typeof(bool), gridSettingsPrefix, "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            property.DisplayName = "GenerateGridSettings";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // No constructor default; a GridSettingsLabelresolver is attached.
            property = new PropDefinition("GridSettingsLabel", typeof(string), gridSettingsPrefix, "Title used in grid settings generation");
            property.DisplayName = "GridSettingsLabel";
            property.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsSaveLabel", typeof(string), gridSettingsPrefix, "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            property.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(property);

            // No constructor default. The resolver triple has empty strings in the first and third
            // slots and the only symbol in the middle slot.
            property = new PropDefinition("GridSettingsExpandSymbol", typeof(string), gridSettingsPrefix, "Symbol representing Grid Settings expanding");
            property.DisplayName = "GridSettingsExpandSymbol";
            property.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsContainerClass", typeof(string), gridSettingsPrefix, "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            property.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsTitleClass", typeof(string), gridSettingsPrefix, "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            property.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsSectionClass", typeof(string), gridSettingsPrefix, "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            property.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsContentSectionClass", typeof(string), gridSettingsPrefix, "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            property.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(property);

            // The constructor default equals the resolver triple's middle slot.
            property = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), gridSettingsPrefix, "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            property.DisplayName = "GridSettingsSaveButtonClass";
            property.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(property);

            #endregion

            #region Responsive sizes

            // Category at top level, not under General. The default
            // NoSkipResponsiveSizesDefault_Enum.AlignFields is assigned through DefaultValue after
            // construction.
            property = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            property.DisplayName = "No Skip Responsive Sizes Default";
            property.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(property);

            #endregion

            #region Advanced Filters

            // A path under Grid with no leading backslash and outside General.
            string advancedFiltersPrefix = "Grid\\Advanced Filters";

            // Default false. The start-state entry below defaults to OpenIfInUse and has its own
            // visibility resolver.
            property = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), advancedFiltersPrefix, "Generate Collapsible Advanced Filters", false);
            property.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(property);

            property = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), advancedFiltersPrefix, "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            property.DisplayName = "Collapsible Advanced Filters Start State";
            property.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(property);

            // Null help text with a default text key. The caption and tooltip keys that follow use
            // the same form.
            property = new PropDefinition("AdvancedFiltersTitle", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersTitle");
            property.DisplayName = "Advanced Filters Title";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersEmptyState");
            property.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(property);

            // The default is assigned through DefaultValue after construction rather than passed
            // to the constructor. The next three class entries do the same.
            property = new PropDefinition("AdvancedFilterGroupClass", typeof(string), advancedFiltersPrefix, "");
            property.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), advancedFiltersPrefix, "");
            property.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFilterRowClass", typeof(string), advancedFiltersPrefix, "");
            property.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFilterComboClass", typeof(string), advancedFiltersPrefix, "");
            property.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(property);

            property = new PropDefinition("AddFilterActionCaption", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(property);

            // Image restriction written inline, with no default and no resolver.
            property = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), advancedFiltersPrefix);
            KBObjectReferenceSettingsAttribute addFilterImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            addFilterImageSettings.DeclareReferences = (ReferenceType)1;
            addFilterImageSettings.SelfExclude = true;
            addFilterImageSettings.AllowNone = false;
            addFilterImageSettings.AllowMissingObject = false;
            property.Attributes = new Attribute[] { addFilterImageSettings };
            propDefinition.Add(property);

            property = new PropDefinition("AddFilterActionClass", typeof(string), advancedFiltersPrefix, "");
            property.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(property);

            property = new PropDefinition("AddFilterActionTooltip", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(property);

            // Only a resolver is attached; there is no default.
            property = new PropDefinition("AddFilterActionAlternateText", typeof(string), advancedFiltersPrefix, "");
            property.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionCaption", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(property);

            // Same inline image restriction, this time followed by a
            // RemoveFilterActionImageDefaultResolver.
            property = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), advancedFiltersPrefix);
            KBObjectReferenceSettingsAttribute removeFilterImageSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            removeFilterImageSettings.DeclareReferences = (ReferenceType)1;
            removeFilterImageSettings.SelfExclude = true;
            removeFilterImageSettings.AllowNone = false;
            removeFilterImageSettings.AllowMissingObject = false;
            property.Attributes = new Attribute[] { removeFilterImageSettings };
            property.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionClass", typeof(string), advancedFiltersPrefix, "");
            property.DefaultValue = "Image_Action";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionTooltip", typeof(string), advancedFiltersPrefix, null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(property);

            // Like the add variant, this entry attaches only a resolver.
            property = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), advancedFiltersPrefix, "");
            property.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(property);

            #endregion

            #region MultipleFilters

            // This variable is reassigned before the Tags group. Definitions from here up to that
            // point use the MultipleCombo path, and those after use TagsCollection, so moving a
            // definition across the reassignment changes its category.
            string multipleFiltersPrefix = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            #region Combo

            // Integer default 3.
            property = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersPrefix, "", 3);
            property.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersPrefix, "", true);
            property.DisplayName = "Allow Search In List";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersPrefix, "");
            property.DisplayName = "Search In List Invite Message";
            // The LanguageStringResolver is given three empty strings.
            property.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(property);

            #region Clear Selection

            property = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersPrefix, "", true);
            property.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersPrefix, null, "K2BT_ClearMultipleFilterSelection");
            property.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(property);

            // Image reference with a null default, restricted through ImageRestriction.
            property = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersPrefix, "", null);
            property.DisplayName = "Clear Selection Action Image";
            ImageRestriction(property);
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersPrefix, "", "LanviRaButton_FlatAction");
            property.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersPrefix, null, "K2BT_ClearMultipleFilterSelection");
            property.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersPrefix, null, "K2BT_ClearMultipleFilterSelection");
            property.DisplayName = "Clear Selection Action Alternate Text";
            // The resolver is given the key of the clear-selection image above as a string. It
            // must match that key exactly, so renaming the image key means updating this string
            // too.
            property.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(property);

            #endregion

            // The default is numeric entity text, stored exactly as written.
            property = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersPrefix, "", "&#x25BC");
            property.DisplayName = "Expand Label Caption";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTable_MultipleComboMainTable");
            property.DisplayName = "Main Table Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTable_MultipleComboContainer");
            property.DisplayName = "Table Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersPrefix, "", "Table");
            property.DisplayName = "Table Filter Title Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTextBlock_MultipleComboTitle");
            property.DisplayName = "Combo Title Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersPrefix, "", "LanviRaMultipleFilterListContainer");
            property.DisplayName = "List Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersPrefix, "", "LanviRa_FilterAttributeInCombo");
            property.DisplayName = "List Filter Variable Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersPrefix, "", "FreeStyleGrid_WPB");
            property.DisplayName = "Grid Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersPrefix, "", "Table");
            property.DisplayName = "Table Items To Select Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersPrefix, "", "AttributeInMultipleCombo_Filter");
            property.DisplayName = "Label Item To Select Class";
            propDefinition.Add(property);

            #endregion

            #region Tags

            // The reassignment described at the prefix's declaration. Every definition below it
            // through the end of the Tags group takes the TagsCollection path.
            multipleFiltersPrefix = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            property = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersPrefix, null, "K2BT_MultipleFilterSelect");
            property.DisplayName = "Filter Invite Message";
            propDefinition.Add(property);

            // Integer default 2.
            property = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersPrefix, "", 2);
            property.DisplayName = "Tags Columns";
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPrefix, null, "K2BT_MultipleFilterAdd");
            property.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(property);

            // Image reference with a null default, restricted through ImageRestriction.
            property = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPrefix, "", null);
            property.DisplayName = "Add Tag Action Image";
            ImageRestriction(property);
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersPrefix, "", "LanviRaButton_FlatAction");
            property.DisplayName = "Add Tag Action Class";
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPrefix, "K2BT_MultipleFilterAdd");
            property.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPrefix, "");
            property.DisplayName = "Add Tag Action AlternateText";
            // The resolver is given the key AddMultipleFilterTagsActionImage. That string has to
            // track the image key above.
            property.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPrefix, "", "");
            property.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPrefix, "", "");
            property.DisplayName = "Remove Tag Action Image";
            ImageRestriction(property);
            // The DefaultImageResolver is given the image name K2BActionTagRemove. It is added
            // after ImageRestriction, which sets attributes, not resolvers.
            property.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTagAction_Remove");
            property.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPrefix, null, "K2BT_MultipleFilterRemove");
            property.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPrefix, null, "K2BT_MultipleFilterRemove");
            property.DisplayName = "Remove Tag Action AlternateText";
            // Same pattern as the add variant, naming the remove image key.
            property.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(property);

            // The default holds two class names separated by a space.
            property = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            property.DisplayName = "Table Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersPrefix, "", "Table");
            property.DisplayName = "Table Grid Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersPrefix, "", "FreeStyleGrid");
            property.DisplayName = "Grid Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTagsCollectionContainer");
            property.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersPrefix, "", "Table");
            property.DisplayName = "Table All Items Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersPrefix, "", "LanviRaTable_FilterTag");
            property.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersPrefix, "", "LanviRaAttribute_TagDescription");
            property.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersPrefix, "", "LanviRaAttribute_Invisible");
            property.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersPrefix, "", "Table");
            property.DisplayName = "Items To Select Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersPrefix, "", "LanviRaAttribute_BorderlessFilter");
            property.DisplayName = "Tags Variable Class";
            propDefinition.Add(property);

            #endregion
            #endregion

            #region Date range filters

            string dateRangePrefix = "Grid\\Filters\\DateRangeFilters";

            property = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), dateRangePrefix, "", true);
            property.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(property);

            // The editor is named by a string type name, so it is found by name at run time and a
            // rename of it is not caught by the compiler. The resolver's three resource strings
            // are the Spanish, English and Portuguese sets, which confirms the argument order used
            // by every LanguageStringResolver in this method.
            property = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), dateRangePrefix, "");
            property.DisplayName = "Default Semantic Date Ranges";
            property.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            property.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), dateRangePrefix, "", "LanviRaTable_SideTextContainer");
            property.DisplayName = "Main Table Class";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), dateRangePrefix, "", "");
            property.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeSeparatorClass", typeof(string), dateRangePrefix, "", "SideLabel");
            property.DisplayName = "Separator Class";
            propDefinition.Add(property);

            // The default separator is a single hyphen.
            property = new PropDefinition("DateRangeSeparatorText", typeof(string), dateRangePrefix, "", "-");
            property.DisplayName = "Separator Text";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), dateRangePrefix, null, "K2BT_DateFilterOther");
            property.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(property);

            // Lower-case serverdate() - 30 and servernow() are stored as written. Their form
            // differs from the Filters date defaults.
            property = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), dateRangePrefix, "Manual Definition Default Date From", "serverdate() - 30");
            property.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), dateRangePrefix, "Manual Definition Default Date To", "servernow()");
            property.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(property);

            #endregion

            #region Orders

            // The label prefix is nested under the orders prefix, so the caption entries group
            // below the sorting flags.
            string ordersPrefix = "Grid\\Orders";
            string orderLabelsPrefix = "Grid\\Orders\\Labels";

            property = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), ordersPrefix, "Generate sorting associated with column headers in the server.", true);
            property.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(property);

            property = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), ordersPrefix, "Show the Order by combobox even when the grid has no compound orders.", false);
            property.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(property);

            // The key is ActivateSortablePropery exactly as written, and readers must use that
            // spelling. An ActivateSortablePropertyVisibleResolver is attached.
            property = new PropDefinition("ActivateSortablePropery", typeof(bool), ordersPrefix, "Activate the sortable property in grids generated using the pattern", false);
            property.DisplayName = "Activate Sortable Grids (Client Sorting)";
            property.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(property);

            // Each caption default is a text key. The pairs below cover numeric, character, date
            // and other attribute types.
            property = new PropDefinition("NumericAscendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("NumericDescendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(property);

            property = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(property);

            property = new PropDefinition("DateAscendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("DateDescendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(property);

            property = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), orderLabelsPrefix, "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(property);

            #endregion

            #region Other

            // Empty category and help text, no default; only a GenerateListProgramsResolver is
            // attached.
            property = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            property.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(property);

            // GetPropDefinition finds Name and Description from the base call at the top and
            // appends an InvisibleResolver to each. If the base call were moved after this point,
            // these lookups would run before those definitions exist.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());

            #endregion
        }

        #region RWD helpers

        /// <summary>
        /// Indicates the UX value, SMOOTH or COMPATIBLE, of the WebUserExperience attribute
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            // Reads the WebUserExperience key as WebUserExperience_Enum. Only SmoothUX maps to
            // SMOOTH; every other value maps to COMPATIBLE.
            if (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.SmoothUX)
                return "SMOOTH";
            return "COMPATIBLE";
        }

        /// <summary>
        /// Indicates if the default smooth web user experience attribute is set to SMOOTH
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            // A string comparison against GetSmoothUXValue's result, so it is true exactly when
            // the property equals SmoothUX.
            return GetSmoothUXValue() == "SMOOTH";
        }


        #region K2BGeneralSettings

        /// <summary>
        /// Restricts the property to references to image objects, excluding the object itself
        /// and allowing neither an empty nor a missing image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            // Replaces Attributes with a new one-element array, dropping any attribute array the
            // definition had. Every caller in ExtendObjectPropertyDefinition applies it before
            // adding resolvers and never assigns Attributes afterwards for that definition.
            KBObjectReferenceSettingsAttribute attribute = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            attribute.DeclareReferences = (ReferenceType)1;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            definition.Attributes = new Attribute[] { attribute };
        }

        #endregion
        #endregion
    }
}
