/*
 * Defines the knowledge-base object that holds one set of general pattern settings per model,
 * along with the property definitions that make up its editable property grid. Static accessors
 * reach the object for the current model through a nested single-instance helper. That helper's
 * Get looks the object up by a fixed GUID, writes the GUID onto a found object that lacks it, and
 * force-saves it unless the model's version is frozen; when no object exists it builds a new one.
 * ExtendObjectPropertyDefinition registers the settings with their categories, defaults,
 * restrictions and resolvers. The static properties, GetSmoothUXValue and HasSmoothUX then read
 * and write those values by the same string names, so renaming a key means changing both sides.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using LanviRa.Utils;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.Common.Entities
{
    /// <summary>
    /// A singleton object that contains all of LanviRa' default settings.
    /// </summary>
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", ObjectTypeFlags.ObjectWithoutDirectAccess | ObjectTypeFlags.ExcludeFromProjectsUsage | ObjectTypeFlags.Visible)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// Fixed identity of the single stored settings object in a model. settings.Get looks the
        /// object up by this value and writes it onto a found object whose Guid differs. It is a
        /// separate value from the Guid attribute on the class declaration, which belongs to the
        /// type rather than to the stored instance.
        /// </summary>
        public static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// Exposes the private nested helper through its public SingleInstanceObject base type, so
        /// callers can use its members without seeing the settings class itself.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            get { return instance; }
        }

        /// <summary>
        /// Every static settings property below reads and writes through this object. They
        /// therefore act on whatever the helper's Instance member returns, not on the settings of
        /// an arbitrary model.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            get { return instance.Instance; }
        }
        /// <summary>
        /// The single helper shared by all static members, created once during type initialization.
        /// </summary>
        private static settings instance = new settings();

        /// <summary>
        /// Chooses a path by model. For the model held in Context.Model, it returns the same object
        /// the static properties use. For any other model, it calls settings.Get directly, so each
        /// call repeats the key lookup and may save the object again.
        /// </summary>
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == Context.Model)
                return Instance;

            return instance.Get(model);
        }

        /// <summary>
        /// Delegates to a typed property helper whose PropertyDefinition is also registered in
        /// ExtendObjectPropertyDefinition. The property grid entry and this accessor therefore
        /// share one definition of the name and type.
        /// </summary>
        public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
        {
            get { return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            set { LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }

        /// <summary>
        /// The backing key is "TransactionDescriptionsLayout", with plural Descriptions, not the
        /// property's own name. The stored value is a string limited to "Left" or "Top", so the
        /// getter converts it with Property&lt;T&gt;.ConvertTo and the setter writes
        /// value.ToString(). Changing the key here or in ExtendObjectPropertyDefinition alone
        /// breaks the link between them.
        /// </summary>
        public static Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue TransactionDescriptionLayout
        {
            get { return Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// Uses the same string-backed scheme as TransactionDescriptionLayout, but over the
        /// "FiltersDescriptionsLayout" key. That definition sits under the Filters category with
        /// the same "Left"/"Top" choices and the same resolver arguments.
        /// </summary>
        public static Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue FilterDescriptionLayout
        {
            get { return Property<Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        /// <summary>
        /// The definition type here is bool, unlike the layout keys. The setter therefore stores
        /// the value as it is, and the getter converts the stored object back to bool. The
        /// registered default is true.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter")); }
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        /// <summary>
        /// Stores the enum value directly. Its definition is registered with a null default and a
        /// GridActionsVisibilityResolver attached, and the getter converts whatever
        /// GetPropertyValue returns to the enum.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get { return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility")); }
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// Backed by a bool definition registered with false as its default value.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get { return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        /// <summary>
        /// Goes through a typed helper, like DefaultUXConfiguration. ExtendObjectPropertyDefinition
        /// sets that helper definition's description from the message resources before adding it.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            get { return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
            set { LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
        }

        #region Objects

        /// <summary>
        /// Nested helper that finds, repairs or creates the stored settings object for a model.
        /// Both Instance and GetK2BGeneralSettings lead to its Get.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// First it gets the entity key for the fixed GUID, loads the object behind that key
            /// and casts it to this type. If nothing usable is found, it returns a new instance. If
            /// the found object already carries the fixed GUID, it returns that object unchanged.
            /// Otherwise it overwrites the object's Guid and, only when the model's version is not
            /// frozen, force-saves it before returning it.
            /// </summary>
            public override K2BGeneralSettings Get(KBModel model)
            {
                // Stays null when the key is missing or when the loaded object is not a
                // K2BGeneralSettings. The single null check below covers both cases.
                K2BGeneralSettings generalSettings = null;
                EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);
                if (key != null)
                    generalSettings = KBObject.Get(model, key) as K2BGeneralSettings;

                // Read before the branches, but it only matters on the path that rewrites the
                // Guid.
                bool isFrozen = model.KBVersion.IsFrozen;

                // The new object is built for this model and returned without any save call in
                // this method.
                if (generalSettings == null)
                    return new K2BGeneralSettings(model);

                // Common case: the stored object already has the fixed GUID, so nothing is
                // written.
                if (generalSettings.Guid.Equals(_GeneralSettingsObjectGUID))
                    return generalSettings;

                // This changes only the loaded object in memory. On a frozen version, the
                // corrected Guid exists only on the returned object.
                generalSettings.Guid = _GeneralSettingsObjectGUID;

                // The preferences are created on both paths but are only used inside the branch
                // below.
                KBObjectSavePreferences prefs = new KBObjectSavePreferences();

                // Saving is skipped entirely when the model's version is frozen. The branch sets
                // ForceSave on the preferences before calling Save.
                if (!isFrozen)
                {
                    prefs.ForceSave = true;
                    generalSettings.Save(prefs);
                }

                return generalSettings;
            }
        }

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Reads the assembly's informational version attribute and parses it with the Version
        /// constructor, which accepts two to four dot-separated numeric parts. For example, "3.2.1"
        /// gives major 3, minor 2 and build 1, while "3.2.1-beta" makes the constructor throw
        /// FormatException. Indexing element zero requires the attribute to be present; an assembly
        /// without it throws IndexOutOfRangeException.
        /// </summary>
        private System.Version GetLanviRaVersion()
        {
            AssemblyInformationalVersionAttribute attribute = (typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false))[0] as AssemblyInformationalVersionAttribute;
            return new Version(attribute.InformationalVersion);
        }

        /// <summary>
        /// Builds the property grid for the settings object. It starts with the base definitions,
        /// then adds one PropDefinition per setting with a name, value type, category path,
        /// description and optional default. Display names, converters, editors, reference
        /// restrictions and resolvers are added where needed. Finally, the base Name and
        /// Description entries get an InvisibleResolver. The string names registered here are the
        /// keys the static properties pass to GetPropertyValue and SetPropertyValue.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Must come first, because the last two statements look up "Name" and "Description"
            // and expect the base definition to have registered them.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // One variable is reused for every definition. Each assignment points it at a new or
            // helper-supplied object before Add, so nothing set on one definition carries into the
            // next.
            PropDefinition def;

            // Takes the helper's own definition object and sets its Description from the message
            // resources before registering it.
            def = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
            def.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(def);

            // The arguments, as used throughout this method, are the name, the value type, a
            // category path, a description and a default value. Here the category is null and the
            // default is false.
            def = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            def.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(def);

            // Registered with a null default and a GridActionsVisibilityResolver. The static
            // GridActionsVisibility property converts the resulting value to the enum.
            def = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridActionsVisibilityResolver());
            def.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(def);

            // Transaction
            def = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(def);

            def = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            // The display name differs from the key, so code must read this value by
            // "GenerateAutoLinksInTransaction".
            def.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(def);

            // No default value is passed. StandardValuesConverter together with
            // BasicValuesResolver limits the string to "Left" or "Top", and
            // UXConfigurationDefaultResolver receives the three values "Top", "Left" and "Left".
            // The static TransactionDescriptionLayout property reads this key.
            def = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            def.DisplayName = "Descriptions Layout";
            def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            def.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(def);

            // Appearance
            def = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", default(KBObjectReference));
            def.DisplayName = "Collapsible Component Open Image";
            // ImageRestriction replaces def.Attributes with a new single-element array. Any
            // attribute assigned to this definition before the call would be lost, so other
            // attributes must not be set first.
            ImageRestriction(def);
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(def);

            // Set up the same way as the open image, but ImageResolver receives
            // "LanviRaComponentCollapse".
            def = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", default(KBObjectReference));
            def.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(def);
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(def);

            // Theme class names for components are plain string defaults. No converter or resolver
            // limits them, so any text typed in the grid is kept.
            def = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            def.DisplayName = "Component Icon Class";
            propDefinition.Add(def);

            def = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            def.DisplayName = "Component Container Class";
            propDefinition.Add(def);

            def = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            def.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(def);

            // Filters
            def = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            def.DisplayName = "Generate Date Filters";
            propDefinition.Add(def);

            def = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            def.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(def);

            // No default is passed; a LanguageStringResolver receives three localized strings
            // instead. Their order matches the Spanish, English and Portuguese resources passed
            // for DefaultSemanticDateRanges.
            def = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Desde", "From", "Desde"));
            def.DisplayName = "Label Date From";
            propDefinition.Add(def);

            // Same scheme as LabelDateFrom. Here the description argument also carries the label
            // text.
            def = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            def.DisplayName = "Label Date To";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(def);

            // The defaults are expression text, not date values: the From default is "ServerDate()
            // - 30" and the To default is "ServerDate()". That makes the default range start 30
            // days before the To value.
            def = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            def.DisplayName = "Default Date From";
            propDefinition.Add(def);

            def = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            def.DisplayName = "Default Date To";
            propDefinition.Add(def);

            // Limited to "Right" or "Bottom", with "Right" as the default. It uses the same
            // converter-plus-values pattern as the layout settings.
            def = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            def.DisplayName = "Search Button Layout";
            def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            def.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(def);

            // The default is a template containing the placeholders <attName> and <varName>. It is
            // stored verbatim here; any substitution happens wherever the value is read.
            def = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            def.DisplayName = "String Search";
            propDefinition.Add(def);

            // Backs the static FilterDescriptionLayout property. It has the same choices and
            // resolver arguments as the transaction layout, under the Filters category.
            def = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            def.DisplayName = "Descriptions Layout";
            def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            def.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(def);

            // Optional procedure reference. AllowNone is true, so it may be left empty; the
            // reference is declared Hard, and a missing target object is not allowed. A
            // DefaultSummaryGeneratorResolver is attached.
            def = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            def.DisplayName = "Default Summary Generator";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSummaryGeneratorResolver());
            // Only objects of the procedure class can be selected for this property.
            KBObjectReferenceSettingsAttribute proceduresObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            proceduresObjRefAttr.DeclareReferences = ReferenceType.Hard;
            proceduresObjRefAttr.AllowNone = true;
            proceduresObjRefAttr.AllowMissingObject = false;
            def.Attributes = new Attribute[] { proceduresObjRefAttr };
            propDefinition.Add(def);

            def = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            def.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(def);

            // Backs the static IncludeGenericFilter property with a default of true. Per its
            // description, it supplies the default for the property of the same name in Filter
            // nodes.
            def = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters",
                "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            def.DisplayName = "Include Generic Filter";
            propDefinition.Add(def);

            // String default passed as an identifier-like message name; no resolver or converter
            // is attached.
            def = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters",
                "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            def.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(def);

            def = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters",
                "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            def.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(def);

            // Theme
            KBObjectReference emptyThemeReference = new KBObjectReference();
            // The default is a newly constructed empty KBObjectReference. AllowNone is false, the
            // reference is declared Hard, only theme objects are accepted, and a
            // DefaultThemeResolver is attached.
            def = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", emptyThemeReference);
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
            def.DisplayName = "WebTheme";
            KBObjectReferenceSettingsAttribute themesObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            themesObjRefAttr.DeclareReferences = ReferenceType.Hard;
            themesObjRefAttr.AllowNone = false;
            themesObjRefAttr.AllowMissingObject = false;
            def.Attributes = new Attribute[] { themesObjRefAttr };
            propDefinition.Add(def);

            // Added exactly as the helper supplies it, without changing its description.
            propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

            // Defaults to true.
            def = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            def.DisplayName = "Set Object Theme";
            propDefinition.Add(def);

            // UX
            propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

            // Typed as the MODEL WebUserExperience_Enum, with no default passed and a
            // DefaultWebUserExperienceResolver attached. GetSmoothUXValue reads this same key.
            def = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            def.DisplayName = "Web User Experience";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
            propDefinition.Add(def);

            // Labels
            def = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            def.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(def);

            // Key and display name are both "OrderedBy"; the default is a message identifier
            // string.
            def = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            def.DisplayName = "OrderedBy";
            propDefinition.Add(def);

            // Grid Level Header Tooltip
            def = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            def.DisplayName = "GridLevelHeaderTitle";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(def);

            // FreeStyle Grid Level Header Tooltip
            def = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            def.DisplayName = "FreeStyleLevelHeaderTitle";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(def);

            // Actions
            def = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            def.DisplayName = "SelectActionInComboImage";
            KBObjectReferenceSettingsAttribute imagesObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imagesObjRefAttr.DeclareReferences = ReferenceType.Weak;
            imagesObjRefAttr.SelfExclude = true;
            imagesObjRefAttr.AllowNone = false;
            imagesObjRefAttr.AllowMissingObject = false;
            def.Attributes = new Attribute[] { imagesObjRefAttr };
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSelectActionInComboImageResolver());
            propDefinition.Add(def);

            def = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            def.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(def);

            // The constructor default is false, and UXConfigurationDefaultResolver receives false,
            // false and true.
            def = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            def.DisplayName = "Add Start/End Captions In Combo Actions";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(def);

            // Limited to "OnlyVisibleRows" or "AllSelectedRows", with "AllSelectedRows" as the
            // default.
            def = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            def.DisplayName = "RowSelectionScope";
            def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            def.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(def);

            def = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            def.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(def);

            def = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            def.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(def);

            // The bool default of true is given directly, with no resolver attached.
            def = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            def.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(def);

            // The default includes the surrounding double-quote characters, so the stored text is
            // a quoted literal. The other message defaults in this group are bare identifiers.
            def = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            def.DisplayName = "ConfirmMessage";
            propDefinition.Add(def);

            def = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            def.DisplayName = "ConfirmOK";
            propDefinition.Add(def);

            // The default is default(string), which is null for a string. The class names are
            // instead supplied as the three arguments to UXConfigurationDefaultResolver.
            def = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", default(string));
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            def.DisplayName = "ConfirmOKClass";
            propDefinition.Add(def);

            def = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            def.DisplayName = "ConfirmCancel";
            propDefinition.Add(def);

            // Same pattern as ConfirmOKClass, but with three different class names passed to the
            // resolver.
            def = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", default(string));
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            def.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(def);

            // No display name is set, so the grid shows the definition as it stands.
            def = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(def);

            // Integer popup size defaults: 430 for height and 650 for width. No unit is stated
            // here.
            def = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            def.DisplayName = "PopUpHeight";
            propDefinition.Add(def);

            def = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            def.DisplayName = "PopUpWidth";
            propDefinition.Add(def);

            // The constructor default is false, and UXConfigurationDefaultResolver receives true,
            // true and false.
            def = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            def.DisplayName = "Hide Search Button";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(def);

            // The constructor default is true, and the resolver receives true, true and false.
            def = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            def.DisplayName = "Execute Combo Action On Click";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(def);

            // Integer default of 20, with no resolver or range check.
            def = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            def.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(def);

            // Report
            def = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            def.DisplayName = "Title Font";
            propDefinition.Add(def);

            def = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            def.DisplayName = "NotAuthorized Font";
            propDefinition.Add(def);

            def = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            def.DisplayName = "Filter Desc Font";
            propDefinition.Add(def);

            def = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            def.DisplayName = "Filter Field Font";
            propDefinition.Add(def);

            def = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            def.DisplayName = "Columns Font";
            propDefinition.Add(def);

            def = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            def.DisplayName = "Row Field Font";
            propDefinition.Add(def);

            // Placed under a deeper Label subcategory of Report, with a message identifier as its
            // default.
            def = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            def.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(def);

            // Integer default of 2.
            def = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 2);
            def.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(def);

            // Security
            def = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            def.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(def);

            def = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            def.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(def);

            // Grid
            def = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            def.DisplayName = "UseBaseTrn";
            propDefinition.Add(def);

            def = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            def.DisplayName = "NoResultsLabel";
            propDefinition.Add(def);

            // The description comes from the message resources rather than a literal.
            def = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            def.DisplayName = "RecordCountCaption";
            propDefinition.Add(def);

            // A single comma-separated string holding ten class names. Adding a class means
            // appending it to this one string.
            def = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            def.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(def);

            // The constructor default is true, and the resolver receives true, true and false.
            def = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            def.DisplayName = "ShowActionsOnlyIfAvailable";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(def);

            // Defaults to false and has no resolver.
            def = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            def.DisplayName = "UseGenexusPaging";
            propDefinition.Add(def);

            // Accepts only data selector objects, with the same Weak, self-excluding, non-empty
            // and no-missing-object settings used for the image references.
            def = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            def.DisplayName = "UniversalDefaultDataSelector";
            KBObjectReferenceSettingsAttribute dataSelectorsObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            dataSelectorsObjRefAttr.DeclareReferences = ReferenceType.Weak;
            dataSelectorsObjRefAttr.SelfExclude = true;
            dataSelectorsObjRefAttr.AllowNone = false;
            dataSelectorsObjRefAttr.AllowMissingObject = false;
            def.Attributes = new Attribute[] { dataSelectorsObjRefAttr };
            propDefinition.Add(def);

            // Placed under the User Feedback category. The resolver receives true, true and false.
            def = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            def.DisplayName = "GenerateMessageQueueDisplayCode";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(def);

            // Responsive Web Design
            def = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            def.DisplayName = "UsePaginationBar";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(def);

            // The default is the HTML named entity text "&laquo;", stored as written.
            // PaginationBarVisibleResolver is attached, as it is for PageNextCaption.
            def = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            def.DisplayName = "Page Previous Caption";
            propDefinition.Add(def);

            // The default is the HTML named entity text "&raquo;", with the same resolver as the
            // previous caption.
            def = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            def.DisplayName = "Page Next Caption";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            propDefinition.Add(def);

            // Defaults to true and has no display name.
            def = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            propDefinition.Add(def);

            // Registered under the Grid category even though it sits among the Responsive Web
            // Design settings.
            def = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            def.DisplayName = "RowsPerPage";
            propDefinition.Add(def);

            // Uses a six-argument constructor overload. Both string arguments after the category
            // are "Persist Selected Rows", and the last argument is true.
            def = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            def.DisplayName = "PersistSelectedRows";
            propDefinition.Add(def);

            def = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            def.DisplayName = "CheckBox Column Class";
            propDefinition.Add(def);

            def = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            def.DisplayName = "Check All Class";
            propDefinition.Add(def);

            def = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            def.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(def);

            // Grid Settings
            def = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            def.DisplayName = "GenerateGridSettings";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(def);

            // No default is passed; the value is supplied through GridSettingsLabelresolver.
            def = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            def.DisplayName = "GridSettingsLabel";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
            propDefinition.Add(def);

            def = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            def.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(def);

            // No default is passed. The resolver receives "", "&#x25BC;" and "", and only the
            // second of these is non-empty.
            def = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            def.DisplayName = "GridSettingsExpandSymbol";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(def);

            def = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            def.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(def);

            def = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            def.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(def);

            def = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            def.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(def);

            def = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            def.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(def);

            // The constructor default is "LanviRaButton_MainAction". The resolver receives three
            // values, one of which is empty.
            def = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            def.DisplayName = "GridSettingsSaveButtonClass";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(def);

            // The default is assigned through DefaultValue after construction, to the AlignFields
            // member. The category path here does not start under General.
            def = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            def.DisplayName = "No Skip Responsive Sizes Default";
            def.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(def);

            // Advanced filters
            def = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            def.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(def);

            // Defaults to OpenIfInUse and has a
            // CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
            def = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            def.DisplayName = "Collapsible Advanced Filters Start State";
            def.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(def);

            // Passes null as the description and a message identifier as the default.
            def = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            def.DisplayName = "Advanced Filters Title";
            propDefinition.Add(def);

            def = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            def.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(def);

            // This and the next three class settings pass an empty description and set
            // DefaultValue after construction instead of through the constructor.
            def = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            def.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(def);

            def = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            def.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(def);

            def = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            def.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(def);

            def = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            def.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(def);

            // No display name is set; the default is a message identifier.
            def = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(def);

            def = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(def);

            // A fresh attribute instance is created and stored in the reused variable, so each
            // image definition gets its own settings object rather than sharing one.
            def = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imagesObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imagesObjRefAttr.DeclareReferences = ReferenceType.Weak;
            imagesObjRefAttr.SelfExclude = true;
            imagesObjRefAttr.AllowNone = false;
            imagesObjRefAttr.AllowMissingObject = false;
            def.Attributes = new Attribute[] { imagesObjRefAttr };
            propDefinition.Add(def);

            def = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            def.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(def);

            def = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(def);

            // No default is passed; the value comes through AddFilterActionAlternateTextResolver.
            def = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            def.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(def);

            def = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(def);

            // Same inline image restriction as AddFilterActionImage, plus a
            // RemoveFilterActionImageDefaultResolver.
            def = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imagesObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            imagesObjRefAttr.DeclareReferences = ReferenceType.Weak;
            imagesObjRefAttr.SelfExclude = true;
            imagesObjRefAttr.AllowNone = false;
            imagesObjRefAttr.AllowMissingObject = false;
            def.Attributes = new Attribute[] { imagesObjRefAttr };
            def.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(def);

            // Default class "Image_Action", assigned after construction.
            def = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            def.DefaultValue = "Image_Action";
            propDefinition.Add(def);

            def = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(def);

            // No default is passed; a RemoveFilterActionAlternateTextResolver supplies the value.
            def = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            def.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(def);

            // Table Combo
            string multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // The local category string is shared by every combo setting that follows and is
            // reassigned before the tags settings. By default, the summary shows at most 3 items.
            def = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
            def.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(def);

            // Searching in the list is enabled by default.
            def = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
            def.DisplayName = "Allow Search In List";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
            def.DisplayName = "Search In List Invite Message";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver("", "", ""));
            propDefinition.Add(def);

            // The clear-selection action is generated by default.
            def = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
            def.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            def.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(def);

            // Image reference limited to images through ImageRestriction, with no resolver
            // attached.
            def = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", default(KBObjectReference));
            def.DisplayName = "Clear Selection Action Image";
            ImageRestriction(def);
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            def.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            def.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(def);

            // ObjectReferenceNotNullVisibleResolver is given the key of the clear-selection image
            // definition. That string must match the key exactly, so renaming the image setting
            // also means changing this argument.
            def = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
            def.DisplayName = "Clear Selection Action Alternate Text";
            def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(def);

            // Default caption text is stored verbatim as the given character reference string.
            def = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
            def.DisplayName = "Expand Label Caption";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
            def.DisplayName = "Main Table Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
            def.DisplayName = "Table Container Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "Table");
            def.DisplayName = "Table Filter Title Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
            def.DisplayName = "Combo Title Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
            def.DisplayName = "List Container Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
            def.DisplayName = "List Filter Variable Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
            def.DisplayName = "Grid Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", "Table");
            def.DisplayName = "Table Items To Select Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
            def.DisplayName = "Label Item To Select Class";
            propDefinition.Add(def);

            // Multiple Filter Tags
            multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            def = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
            def.DisplayName = "Filter Invite Message";
            propDefinition.Add(def);

            // Tags are laid out in 2 columns by default.
            def = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
            def.DisplayName = "Tags Columns";
            propDefinition.Add(def);

            def = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
            def.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(def);

            // Image reference limited to images through ImageRestriction, with
            // default(KBObjectReference) as its default.
            def = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", default(KBObjectReference));
            def.DisplayName = "Add Tag Action Image";
            ImageRestriction(def);
            propDefinition.Add(def);

            def = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
            def.DisplayName = "Add Tag Action Class";
            propDefinition.Add(def);

            def = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
            def.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(def);

            // No default is passed. The resolver is tied to the AddMultipleFilterTagsActionImage
            // key.
            def = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
            def.DisplayName = "Add Tag Action AlternateText";
            def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(def);

            def = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
            def.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(def);

            // Limited to images through ImageRestriction. A DefaultImageResolver receives the
            // image name "K2BActionTagRemove".
            def = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
            def.DisplayName = "Remove Tag Action Image";
            ImageRestriction(def);
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(def);

            def = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
            def.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(def);

            def = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            def.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(def);

            // The resolver is tied to the RemoveMultipleFilterTagsActionImage key, which must
            // match that definition's name.
            def = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
            def.DisplayName = "Remove Tag Action AlternateText";
            def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(def);

            // The default holds two class names separated by a space.
            def = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            def.DisplayName = "Table Container Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", "Table");
            def.DisplayName = "Table Grid Container Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
            def.DisplayName = "Grid Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
            def.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", "Table");
            def.DisplayName = "Table All Items Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
            def.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
            def.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
            def.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "Table");
            def.DisplayName = "Items To Select Class";
            propDefinition.Add(def);

            def = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
            def.DisplayName = "Tags Variable Class";
            propDefinition.Add(def);

            // Date Range
            def = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            def.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(def);

            // Collection-typed setting. EditorTypeName names the editor as a string rather than a
            // Type, so the editor type is found by that name. A LanguageStringResolver receives
            // the Spanish, English and Portuguese default range resources.
            def = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            def.DisplayName = "Default Semantic Date Ranges";
            def.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            def.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(def);

            def = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            def.DisplayName = "Main Table Class";
            propDefinition.Add(def);

            // The default is an empty class name.
            def = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            def.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(def);

            def = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            def.DisplayName = "Separator Class";
            propDefinition.Add(def);

            // The separator text defaults to "-".
            def = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            def.DisplayName = "Separator Text";
            propDefinition.Add(def);

            def = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            def.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(def);

            // Lowercase expression text: "serverdate() - 30" for the From value and "servernow()"
            // for the To value.
            def = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            def.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(def);

            def = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            def.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(def);

            // Orders
            def = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            def.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(def);

            // Defaults to false, so the Order by combo is shown only when the grid has compound
            // orders, according to its description.
            def = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            def.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(def);

            // The key is spelled "ActivateSortablePropery", and any read must use exactly that
            // spelling. An ActivateSortablePropertyVisibleResolver is attached.
            def = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            def.DisplayName = "Activate Sortable Grids (Client Sorting)";
            def.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(def);

            // Each order caption's description says that <AttDescription> is replaced with the
            // attribute's description. The default values themselves are message identifiers.
            def = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(def);

            def = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(def);

            def = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(def);

            def = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(def);

            def = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(def);

            def = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(def);

            def = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(def);

            def = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(def);

            // Passes empty category and description strings and no default. The value comes only
            // from GenerateListProgramsResolver.
            def = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            def.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(def);

            // Hides the base Name and Description entries in the grid by attaching an
            // InvisibleResolver to each.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Maps the stored WebUserExperience value to one of two strings. Smooth gives "SMOOTH",
        /// and every other value, including an unset one that reads as another member, gives
        /// "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            return GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns "SMOOTH", which happens only for the Smooth
        /// member.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Replaces the definition's whole Attributes array with a single reference setting that
        /// accepts only image objects. References are declared Weak, SelfExclude is on, an empty
        /// value is not allowed, and a missing object is not allowed. Because it overwrites the
        /// array, it should be the only source of attributes for the definition it is given.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imagesObjRefAttr = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });

            imagesObjRefAttr.DeclareReferences = ReferenceType.Weak;
            imagesObjRefAttr.SelfExclude = true;
            imagesObjRefAttr.AllowNone = false;
            imagesObjRefAttr.AllowMissingObject = false;

            definition.Attributes = new Attribute[] { imagesObjRefAttr };
        }

        #endregion
    }
}
