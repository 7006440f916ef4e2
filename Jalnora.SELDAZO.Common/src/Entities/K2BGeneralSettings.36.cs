/*
 * Defines a single settings object that stores the defaults used when generating grids, filters,
 * actions, reports, themes and pagination. The nested settings class finds the stored object in a
 * model by a fixed GUID, or returns a new unsaved one, and that object is reached through the
 * static Instance and GetK2BGeneralSettings members. The static typed properties read and write a
 * handful of values on the context model's object, converting between enums or booleans and the
 * stored property values. ExtendObjectPropertyDefinition registers the object's properties, each
 * with its category path, default value, resolvers and reference restrictions. ImageRestriction is
 * the shared helper that confines image-reference properties to Image objects.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Properties.MODEL;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties.WBP;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Finds the settings object for a given model. The static instance field below holds one
        /// of these, so the static members can reach the context model's settings through it.
        /// </summary>
        class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// If no object is found, a new one is instantiated, but won't be saved.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                // Looks the object up by the fixed GUID. GetKey is checked first, so KBObject.Get
                // is only called when a key exists. If the stored object is not a
                // K2BGeneralSettings, the as-cast leaves kc null, and that case takes the same
                // new-object branch below as a missing key.
                K2BGeneralSettings kc = null;
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                    kc = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                // Read before any branching. A frozen version can still have a loaded object's
                // Guid corrected in memory, but the object is never saved in that case.
                bool isFrozen = model.KBVersion.IsFrozen;
                // When nothing usable was found, the object returned is built for this model but
                // not saved. Values set on it therefore stay in memory unless something saves the
                // object later.
                if (kc == null)
                    return new K2BGeneralSettings(model);
                // If the loaded object's own Guid differs from the GUID it was found under, it is
                // overwritten with the fixed value. The object is saved only when the version is
                // not frozen.
                if (!kc.Guid.Equals(_GeneralSettingsObjectGUID))
                {
                    kc.Guid = _GeneralSettingsObjectGUID;
                    // The preferences object is always created, but ForceSave is only set, and
                    // Save only called, inside the not-frozen branch. On a frozen version the
                    // preferences go unused and the changed Guid is not saved.
                    KBObjectSavePreferences saveParameters = new KBObjectSavePreferences();
                    if (!isFrozen)
                    {
                        saveParameters.ForceSave = true;
                        kc.Save(saveParameters);
                    }
                }
                // Reached only when a K2BGeneralSettings was loaded. It is returned whether or not
                // its Guid had to be rewritten above.
                return kc;
            }
        }

        /// <summary>
        /// Identity of the settings object in every model. Get looks objects up by it and also
        /// rewrites a loaded object's Guid to this value when the two differ.
        /// </summary>
        private static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        #region INSTANCE

        /// <summary>
        /// Created once when the type is initialized. It is the only instance of the nested helper
        /// and is shared by Instance, InstanceCache and GetK2BGeneralSettings.
        /// </summary>
        private static settings instance = new settings();
        /// <summary>
        /// Returns the same helper as instance, typed as its SingleInstanceObject base, for callers
        /// that work with that type rather than the nested class.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance; }
        }

        /// <summary>
        /// Settings object for the context model, as returned by the helper's Instance property.
        /// All of the static convenience properties below read and write through this object, never
        /// through a model passed in by the caller.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return instance.Instance;
            }
        }
        #endregion INSTANCE
        /// <summary>
        /// Chooses the path by model. When model equals Context.Model the call goes through
        /// Instance; any other model goes straight to settings.Get, which loads that model's stored
        /// object or returns a new unsaved one. Example: passing a second, non-context model
        /// returns that model's own object, while the static properties of this class still act on
        /// the context model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            return model == Context.Model ? K2BGeneralSettings.Instance : instance.Get(model);
        }		
		
        /// <summary>
        /// Delegates to the shared DefaultUxConfigurationProperty helper. Its PropertyDefinition is
        /// the same one registered in ExtendObjectPropertyDefinition, so reads and writes use that
        /// property's own conversion and always target the context model's object.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }
        /// <summary>
        /// Backed by the string property TransactionDescriptionsLayout. The setter stores the
        /// enum's name as text and the getter converts the stored text back with
        /// Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The enum names therefore have to line
        /// up with the Left and Top values offered for that property. The C# property name ends in
        /// DescriptionLayout, but the stored key ends in DescriptionsLayout.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }
        /// <summary>
        /// Same pattern as TransactionDescriptionLayout, but over FiltersDescriptionsLayout, a
        /// separate stored value with its own Left and Top choices and its own resolver.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Stores the bool itself rather than its text, and Property&lt;bool&gt;.ConvertTo turns
        /// the stored value back into a bool on read. The definition registered for this key
        /// defaults to true.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }
		
        /// <summary>
        /// Stores the enum value directly, unlike the description layout properties, which store
        /// its name. The matching definition has no fixed default; it carries a
        /// GridActionsVisibilityResolver instead.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Reads and writes the GenerateRecordCountTextblock key on the context model's object. The
        /// registered default is false.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Goes through GeneratePanelTitlesProperty. ExtendObjectPropertyDefinition registers that
        /// helper's own definition, adding only a description, so this property and the designer
        /// entry use the same definition source.
        /// </summary>
        public static Boolean GeneratePanelTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
        }

        /// <summary>
        /// Takes the informational version attribute of the assembly that contains this type and
        /// parses its text with Version. Index [0] throws if the attribute is absent. The Version
        /// constructor throws on text it cannot parse, such as a single number or a trailing
        /// suffix. Example: 3.1.0 parses to major 3, minor 1, build 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false)[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        /// <summary>
        /// Builds this object's property list in three stages: the base definitions first, then one
        /// PropDefinition per setting grouped by category path, and finally the framework entries
        /// that hide Name and Description. Each block fully configures prop and adds it before prop
        /// is reassigned. Any setting added after a block's Add call would therefore land on the
        /// next definition instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Runs before anything is added here. The Name and Description definitions changed at
            // the end are not added by this method, so those lookups rely on this call having
            // already placed them in propDefinition.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Scratch variables that are reused throughout. prop is reassigned by each block;
            // category is set only for the combo and tags sections and passed to every definition
            // in them.
            PropDefinition prop;
            string category;

            #region GENERAL
            // Keeps the definition supplied by GeneratePanelTitlesProperty, the same helper the
            // static GeneratePanelTitles property uses, and only sets its description from
            // Messages before adding it.
            prop = GeneratePanelTitlesProperty.PropertyDefinition;
            prop.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(prop);

            // The general entries pass null as the category, unlike the later blocks, which give a
            // path such as General\Transaction. The default here is false, which matches what the
            // static GenerateRecordCountTextblock property reads when nothing is stored.
            prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            prop.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(prop);

            // No fixed default is given. The value is typed as the GridActionsVisibility enum, and
            // GridActionsVisibilityResolver is attached before the description is set.
            prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            prop.Resolvers.Add(new GridActionsVisibilityResolver());
            prop.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(prop);
            #endregion

            #region TRANSACTION
            // Both transaction flags default to true; only the autolinks entry sets its own
            // DisplayName.
            prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            prop.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(prop);

            // A string with no default argument. StandardValuesConverter together with
            // BasicValuesResolver restricts the choices to Left and Top.
            // UXConfigurationDefaultResolver receives three candidate values, and the choice among
            // them is made inside that resolver. Whatever text ends up stored is what the static
            // TransactionDescriptionLayout property converts into its enum.
            prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(prop);
            #endregion

            #region VISUAL IDENTITY
            // An image reference with no default object. ImageRestriction sets the reference
            // attributes, and ImageResolver is given the image name it works from. The collapse
            // image below follows the same steps with its own name.
            prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(prop);

            prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(prop);
            #endregion

            #region CLASSES
            // Plain string theme-class names with fixed defaults. No resolver or converter is
            // attached to any of the three, so whatever text is entered is what is stored.
            prop = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
            prop.DisplayName = "Component Icon Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
            prop.DisplayName = "Component Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            prop.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(prop);
            #endregion

            #region FILTERS
            // Date and date-time filter generation both default to true. The second passes its
            // category with a leading backslash; these paths are used exactly as written.
            prop = new PropDefinition("GenerateDateFilters", typeof(bool), @"General\Filters", "Generate Date Filters", true);
            prop.DisplayName = "Generate Date Filters";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            prop.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(prop);

            // No default argument. LanguageStringResolver is given one text per language, in the
            // Spanish, English, Portuguese order used by the resource-based call in the date range
            // section. LabelDateTo below follows the same pattern.
            prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            prop.DisplayName = "Label Date From";
            propDefinition.Add(prop);

            prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            prop.DisplayName = "Label Date To";
            prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(prop);

            // The default is an expression kept as text and is not evaluated in this class.
            // Together with DefaultDateTo, it describes a range from 30 days before the server
            // date up to the server date.
            prop = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            prop.DisplayName = "Default Date From";
            propDefinition.Add(prop);

            prop = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            prop.DisplayName = "Default Date To";
            propDefinition.Add(prop);

            // The default Right must stay one of the two values BasicValuesResolver offers, Right
            // or Bottom, because the standard-values converter presents only those.
            prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            prop.DisplayName = "Search Button Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(prop);

            // The default is a condition template whose <attName> and <varName> placeholders are
            // stored literally as part of the text.
            prop = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", @"<attName> like &<varName>");
            prop.DisplayName = "String Search";
            propDefinition.Add(prop);

            // Copies the Left/Top choices and resolver setup of TransactionDescriptionsLayout but
            // is a separate stored value. The static FilterDescriptionLayout property reads it.
            prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(prop);

            // A procedure reference with a null default and DefaultSummaryGeneratorResolver. Its
            // settings attribute lists only the Procedure class and sets AllowNone to true,
            // whereas the theme reference and ImageRestriction set it to false. Assigning
            // Attributes replaces any attribute array prop already had.
            prop = new PropDefinition("DefaultSummaryGenerator", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            prop.DisplayName = "Default Summary Generator";
            prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            KBObjectReferenceSettingsAttribute procedureReferenceRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            procedureReferenceRestriction.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)0;
            procedureReferenceRestriction.AllowNone = true;
            procedureReferenceRestriction.AllowMissingObject = false;
            prop.Attributes = new System.Attribute[] { procedureReferenceRestriction };
            propDefinition.Add(prop);

            // The empty-state message default is a message key kept as text, like the other K2BT_
            // defaults in this method.
            prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            prop.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(prop);

            // Defaults to true. The static IncludeGenericFilter property reads and writes this
            // same key, so renaming it here would break that property.
            prop = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            prop.DisplayName = "Include Generic Filter";
            propDefinition.Add(prop);

            // The invite message and report label both store message keys as their defaults. Each
            // description states which node-level property it feeds.
            prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            prop.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            prop.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(prop);
            #endregion

            #region THEME
            // Unlike most reference properties, the default is a new, empty KBObjectReference
            // rather than null, and DefaultThemeResolver is attached. The restriction lists only
            // the Theme class and sets both AllowNone and AllowMissingObject to false.
            prop = new PropDefinition("Theme", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Theme", "Theme", new Jalnora.Architecture.Common.Objects.KBObjectReference());
            prop.Resolvers.Add(new DefaultThemeResolver());
            prop.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute themeReferenceRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themeReferenceRestriction.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)0;
            themeReferenceRestriction.AllowNone = false;
            themeReferenceRestriction.AllowMissingObject = false;
            prop.Attributes = new System.Attribute[] { themeReferenceRestriction };
            propDefinition.Add(prop);

            // Added as the ready-made definition from ResponsiveWebThemeProperty, with no display
            // name, resolver or default set here.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            prop = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            prop.DisplayName = "Set Object Theme";
            propDefinition.Add(prop);

            // The definition shared with the static DefaultUXConfiguration property, added as
            // supplied.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No default argument; DefaultWebUserExperienceResolver is attached. GetSmoothUXValue
            // reads this key, so its stored value decides what HasSmoothUX returns.
            prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            prop.DisplayName = "Web User Experience";
            prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(prop);
            #endregion

            #region LABELS
            // Defaults to true, with identical key, description and display name text.
            prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            prop.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(prop);

            prop = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            prop.DisplayName = "OrderedBy";
            propDefinition.Add(prop);

            // The default is null, and LanguageStringResolver holds three language texts. The
            // FreeStyle tooltip below is set up the same way with the same texts.
            prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            prop.DisplayName = "GridLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(prop);

            prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            prop.DisplayName = "FreeStyleLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(prop);
            #endregion

            #region ACTIONS
            // An image reference with no category description or default. ImageRestriction sets
            // its attributes and DefaultSelectActionInComboImageResolver is added. The two calls
            // change different members of prop, so neither undoes the other.
            prop = new PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Actions");
            prop.DisplayName = "SelectActionInComboImage";
            ImageRestriction(prop);
            prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            prop.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(prop);

            // Defaults to false, and the resolver values are false, false, true. Only the third of
            // the three resolver values differs from the plain default.
            prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            prop.DisplayName = "Add Start/End Captions In Combo Actions";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(prop);

            // The default AllSelectedRows is one of the two values BasicValuesResolver offers, so
            // the converter shows it as a valid choice.
            prop = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            prop.DisplayName = "RowSelectionScope";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(prop);

            prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            prop.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(prop);

            prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            prop.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(prop);

            prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            prop.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(prop);

            // This default includes the surrounding double-quote characters in the stored text,
            // unlike ConfirmOK and ConfirmCancel, whose defaults are bare keys.
            prop = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            prop.DisplayName = "ConfirmMessage";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            prop.DisplayName = "ConfirmOK";
            propDefinition.Add(prop);

            // Null default, with UXConfigurationDefaultResolver holding three class names.
            // ConfirmCancelClass below follows the same pattern with different names.
            prop = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            prop.DisplayName = "ConfirmOKClass";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            prop.DisplayName = "ConfirmCancel";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            prop.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(prop);

            // Defaults to true and sets no DisplayName; it is followed by the popup size settings.
            prop = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            propDefinition.Add(prop);

            // The popup size defaults are the ints 430 for height and 650 for width.
            prop = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            prop.DisplayName = "PopUpHeight";
            propDefinition.Add(prop);

            prop = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            prop.DisplayName = "PopUpWidth";
            propDefinition.Add(prop);

            // HideSearchButton and ExecuteComboActionOnClick share the resolver values true, true,
            // false, but their plain defaults differ: false for the first, true for the second.
            prop = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            prop.DisplayName = "Hide Search Button";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            prop.DisplayName = "Execute Combo Action On Click";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            // Written with the fully qualified PropDefinition type name; the default column width
            // is the int 20.
            prop = new Jalnora.Common.Properties.PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
            prop.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(prop);
            #endregion

            #region FONTS
            // Each report font default is a new Font in the generic monospace family: size 26 bold
            // for the title, 20 bold for the not-authorized text, and 8 for the rest, bold or
            // regular. FontEditor and FontConverter are passed for editing. New Font objects are
            // created every time this method runs.
            prop = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Title Font";
            propDefinition.Add(prop);
            prop = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "NotAuthorized Font";
            propDefinition.Add(prop);
            prop = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Desc Font";
            propDefinition.Add(prop);
            prop = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Field Font";
            propDefinition.Add(prop);
            prop = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Columns Font";
            propDefinition.Add(prop);
            prop = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Row Field Font";
            propDefinition.Add(prop);
            #endregion

            #region REPORT
            // A label default stored as a message key under the Report\Label path.
            prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            prop.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(prop);

            // Int default 2 for the spacing between report columns.
            prop = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 2);
            prop.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(prop);
            #endregion

            #region SECURITY
            // Both security flags default to true.
            prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            prop.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(prop);

            prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(prop);
            #endregion

            #region GRID
            // Defaults to true; its description carries a double space, which is kept as written.
            prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            prop.DisplayName = "UseBaseTrn";
            propDefinition.Add(prop);

            prop = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            prop.DisplayName = "NoResultsLabel";
            propDefinition.Add(prop);

            // The description comes from Messages rather than a literal. The default is a message
            // key.
            prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            prop.DisplayName = "RecordCountCaption";
            propDefinition.Add(prop);

            // The default is one comma-separated string holding ten class names. It is stored as a
            // single text value and is not split in this class.
            prop = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            prop.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(prop);

            // Defaults to true, with the resolver values true, true, false that several other
            // flags in this method also use.
            prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            prop.DisplayName = "ShowActionsOnlyIfAvailable";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            // Defaults to false.
            prop = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            prop.DisplayName = "UseGenexusPaging";
            propDefinition.Add(prop);

            // A data selector reference listed under the Filters path although it sits in the grid
            // region. Its restriction settings match those set by ImageRestriction except for the
            // allowed class, DataSelector.
            prop = new PropDefinition("UniversalDefaultDataSelector", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"\General\Filters");
            prop.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute dataSelectorReferenceRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorReferenceRestriction.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
            dataSelectorReferenceRestriction.SelfExclude = true;
            dataSelectorReferenceRestriction.AllowNone = false;
            dataSelectorReferenceRestriction.AllowMissingObject = false;
            prop.Attributes = new System.Attribute[] { dataSelectorReferenceRestriction };
            propDefinition.Add(prop);

            // Sits in the User Feedback category and shares the true, true, false resolver values.
            prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            prop.DisplayName = "GenerateMessageQueueDisplayCode";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);
            #endregion

            #region RECORD COUNT
            // The key UseNewPagination is shown under the display name UsePaginationBar. The two
            // caption properties that follow each carry PaginationBarVisibleResolver.
            prop = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            prop.DisplayName = "UsePaginationBar";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            // The caption defaults are HTML character entities for angle quotes, stored as literal
            // text.
            prop = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            prop.DisplayName = "Page Previous Caption";
            propDefinition.Add(prop);

            prop = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            prop.DisplayName = "Page Next Caption";
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(prop);

            // No DisplayName is set; defaults to true.
            prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(prop);

            // A rows-per-page caption default stored as a message key under the Grid path.
            prop = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            prop.DisplayName = "RowsPerPage";
            propDefinition.Add(prop);
            #endregion

            #region CHECK_ALL
            prop = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            prop.DisplayName = "PersistSelectedRows";
            propDefinition.Add(prop);

            // CheckBox, check-all and container class names all use fixed string defaults under
            // the Grid path.
            prop = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            prop.DisplayName = "CheckBox Column Class";
            propDefinition.Add(prop);

			prop = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            prop.DisplayName = "Check All Class";
            propDefinition.Add(prop);
			
			prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            prop.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(prop);
			#endregion

            #region GRID SETTINGS
            // Grid settings section. GenerateGridSettings defaults to true and shares the true,
            // true, false resolver values.
            prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            prop.DisplayName = "GenerateGridSettings";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            // No default argument; GridSettingsLabelresolver is attached instead.
            prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            prop.DisplayName = "GridSettingsLabel";
            prop.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            prop.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(prop);

            // No default argument. Of the resolver's three candidates, two are empty strings and
            // one is an HTML character reference.
            prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            prop.DisplayName = "GridSettingsExpandSymbol";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            prop.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            prop.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            prop.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            prop.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(prop);

            // The default LanviRaButton_MainAction is also the second of the three resolver
            // candidates.
            prop = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            prop.DisplayName = "GridSettingsSaveButtonClass";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(prop);
            #endregion

            #region RWD
            // The default is assigned through DefaultValue after construction, as the enum value
            // NoSkipResponsiveSizesDefault_Enum.AlignFields.
            prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            prop.DisplayName = "No Skip Responsive Sizes Default";
            prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(prop);
            #endregion

            #region ADVANCED_FILTERS
            // Advanced filter paths are rooted at Grid rather than General. The collapsible flag
            // defaults to false, and the start state that follows defaults to OpenIfInUse and has
            // its own visibility resolver.
            prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            prop.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(prop);

            prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            prop.DisplayName = "Collapsible Advanced Filters Start State";
            prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            prop.DisplayName = "Advanced Filters Title";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            prop.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(prop);

            // Several class properties in this section pass an empty description and set
            // DefaultValue on the next line instead of in the constructor.
            prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(prop);

            // No DisplayName is set for the combo empty-item text or for the add action entries
            // that follow.
            prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(prop);

            #region ADD_ACTION
            prop = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(prop);

            // An image reference with ImageRestriction and no default or resolver. The alternate
            // text below gets AddFilterActionAlternateTextResolver.
            prop = new PropDefinition("AddFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"Grid\Advanced Filters");
            ImageRestriction(prop);
            propDefinition.Add(prop);

            prop = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(prop);

            prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(prop);
            #endregion

            #region REMOVE_ACTION
            prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(prop);

            // Unlike the add action image, this image also gets
            // RemoveFilterActionImageDefaultResolver after ImageRestriction.
            prop = new PropDefinition("RemoveFilterActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), @"Grid\Advanced Filters");
            ImageRestriction(prop);
            prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "Image_Action";
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(prop);
            #endregion
            #endregion

            #region COMBO
            // category holds the combo path for every definition until it is reassigned at the
            // start of the tags section. Moving a definition across that point changes its
            // category.
            category = @"Grid\Filters\MultipleFilters\MultipleCombo";

            // Int default 3 for the number of items shown in the combo summary.
            prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            prop.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            prop.DisplayName = "Allow Search In List";
            propDefinition.Add(prop);

            // LanguageStringResolver is given three empty strings, so each language variant is
            // empty.
            prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            prop.DisplayName = "Search In List Invite Message";
            prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(prop);

            #region CLEAR_SELECTION_ACTION
            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            prop.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(prop);

            // ObjectReferenceNotNullVisibleResolver on the alternate text definition below names
            // this key as a string. Renaming this key means updating that string too.
            prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), category, "", null);
            prop.DisplayName = "Clear Selection Action Image";
            ImageRestriction(prop);
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(prop);

            // Linked to MultipleFiltersGenerateClearSelectionActionImage by its exact key through
            // ObjectReferenceNotNullVisibleResolver.
            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Alternate Text";
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(prop);
            #endregion

            #region RUNTIME_CLASSES
            prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            prop.DisplayName = "Expand Label Caption";
            propDefinition.Add(prop);

            // Runtime class names for the combo, each a fixed string default with its own display
            // name.
            prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            prop.DisplayName = "Main Table Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            prop.DisplayName = "Table Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "Table");
            prop.DisplayName = "Table Filter Title Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            prop.DisplayName = "Combo Title Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            prop.DisplayName = "List Container Class";
            propDefinition.Add(prop);
            #endregion

            #region VARIABLE_CLASSES
            // Variable class names for the combo. Several entries in both sections share the plain
            // default Table.
            prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            prop.DisplayName = "List Filter Variable Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            prop.DisplayName = "Grid Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", "Table");
            prop.DisplayName = "Table Items To Select Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            prop.DisplayName = "Label Item To Select Class";
            propDefinition.Add(prop);
            #endregion
            #endregion

            #region TAGS
            // From here on, category holds the tags path for the rest of this section.
            category = @"Grid\Filters\MultipleFilters\TagsCollection";

            prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            prop.DisplayName = "Filter Invite Message";
            propDefinition.Add(prop);

            // Int default 2 for the number of tag columns.
            prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            prop.DisplayName = "Tags Columns";
            propDefinition.Add(prop);

            #region ADD_ACTION
            prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(prop);

            // An image reference without a default. The alternate text definition below refers to
            // it by key through ObjectReferenceNotNullVisibleResolver.
            prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), category, "", null);
            prop.DisplayName = "Add Tag Action Image";
            ImageRestriction(prop);
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Add Tag Action Class";
            propDefinition.Add(prop);

            // This call passes three strings after the type, with no separate default argument.
            prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            prop.DisplayName = "Add Tag Action AlternateText";
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(prop);
            #endregion

            #region REMOVE_ACTION
            prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            prop.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(prop);

            // The default is an empty string rather than null, and DefaultImageResolver is
            // attached with an image name after ImageRestriction.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), category, "", "");
            prop.DisplayName = "Remove Tag Action Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            prop.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(prop);

            // Linked by key to RemoveMultipleFilterTagsActionImage through
            // ObjectReferenceNotNullVisibleResolver.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action AlternateText";
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(prop);
            #endregion

            #region RUNTIME_CLASSES
            // The default holds two space-separated class names in one string.
            prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            prop.DisplayName = "Table Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", "Table");
            prop.DisplayName = "Table Grid Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            prop.DisplayName = "Grid Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            prop.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", "Table");
            prop.DisplayName = "Table All Items Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            prop.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(prop);
            #endregion

            #region VARIABLE_CLASSES
            // Variable class names for the tags collection, each with a fixed string default.
            prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            prop.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            prop.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "Table");
            prop.DisplayName = "Items To Select Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            prop.DisplayName = "Tags Variable Class";
            propDefinition.Add(prop);
            #endregion
            #endregion

            #region DATE_RANGE_FILTERS
            // The date range section goes back to literal category strings, so category is not
            // used after the tags section.
            prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            prop.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(prop);

            // Typed as a collection. The editor is named by a string in EditorTypeName, so that
            // type is not referenced at compile time here. The resolver gets three resource texts
            // in Spanish, English, Portuguese order.
            prop = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            prop.DisplayName = "Default Semantic Date Ranges";
            prop.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            prop.DisplayName = "Main Table Class";
            propDefinition.Add(prop);

            // The manual definition class defaults to an empty string.
            prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            prop.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            prop.DisplayName = "Separator Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            prop.DisplayName = "Separator Text";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            prop.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(prop);

            // The defaults are lower-case expressions kept as text, like DefaultDateFrom in the
            // filters section, and are not evaluated here.
            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            prop.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            prop.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(prop);
            #endregion

            #region ORDERS
            // Sorting settings. Server sorting defaults to true; the order-by combo for simple
            // orders defaults to false.
            prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            prop.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(prop);

            prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(prop);

            // Defaults to false with ActivateSortablePropertyVisibleResolver. The stored key is
            // spelled ActivateSortablePropery, and callers must use that exact spelling.
            prop = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
            prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(prop);
            #endregion

            #region ORDERS_LABEL
            // Each caption default is a message key. The <AttDescription> placeholder mentioned in
            // the descriptions is not processed in this class.
            prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(prop);

            prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(prop);

            prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(prop);

            // The other-types captions use the numeric ascending key and the character descending
            // key as their defaults.
            prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(prop);
            #endregion

            #region FRAMEWORK
            // Empty category and description with no default; only GenerateListProgramsResolver is
            // attached.
            prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            prop.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(prop);

            // Name and Description are not added in this method; they are looked up from what the
            // base call placed in propDefinition, and InvisibleResolver is attached to each.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
            #endregion
        }
        /// <summary>
        /// Maps WebUserExperience to a two-state string: SMOOTH only when the stored value equals
        /// Smooth, and COMPATIBLE for any other value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
        }

        /// <summary>
        /// Compares the string from GetSmoothUXValue, so it is true exactly when WebUserExperience
        /// is Smooth. The ordinal Equals matches the upper-case literal that method returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return this.GetSmoothUXValue().Equals("SMOOTH");
        }

        /// <summary>
        /// Called for each image reference property above. It lists only the Image class, sets
        /// DeclareReferences and SelfExclude, and sets AllowNone and AllowMissingObject to false.
        /// It replaces definition.Attributes outright, so an attribute set before the call is
        /// discarded, and one assigned afterwards would discard this restriction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imageReferenceRestriction = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imageReferenceRestriction.DeclareReferences = (Jalnora.Udm.Framework.References.ReferenceType)1;
            imageReferenceRestriction.SelfExclude = true;
            imageReferenceRestriction.AllowNone = false;
            imageReferenceRestriction.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { imageReferenceRestriction };
        }
    }
}
