/*
 * Defines a knowledge-base object type that holds the pattern's model-wide settings and makes them
 * reachable through a static holder. The nested settings holder looks up the stored object in a
 * model by a fixed GUID. If none is found, it builds a new one. If one is found but its own Guid
 * differs, it overwrites the Guid and saves it, unless the model's version is frozen. Static
 * properties read and write selected values on the resolved object by property name.
 * ExtendObjectPropertyDefinition declares every property the object carries, with its type,
 * category, default, attributes and resolvers. The names used by the static accessors and
 * GetSmoothUXValue must match the names declared there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;

using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Properties.WBP;

namespace Jalnora.SELDAZO.Common.Entities
{
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : KBObject
    {

        /// <summary>
        /// Assigns the fixed object GUID before creating the holder, so the value that settings.Get
        /// looks up and compares against is in place from the type's first use. NoInlining, used on
        /// every member of this class, keeps the JIT from inlining the member into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static K2BGeneralSettings()
        {
            // Both the key lookup in settings.Get and the Guid correction there use this one
            // value, so every settings object is found and stamped under it.
            _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42"); // General Settings
            // A static constructor runs once per AppDomain, so this single holder is what
            // InstanceCache and Instance hand out for the life of the process.
            instance = new settings();
        }

        #region Singleton

        /// <summary>
        /// Supplies the per-model lookup for the SingleInstanceObject&lt;K2BGeneralSettings&gt;
        /// base type; only Get is overridden here.
        /// </summary>
        private class settings : LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// Returns the settings object stored in model under the fixed GUID, or a newly
            /// constructed one that this method does not save. Worked case: a found object whose
            /// Guid differs comes back with its Guid replaced. It is force-saved only when
            /// model.KBVersion.IsFrozen is false; in a frozen version, the change stays in memory
            /// on the returned object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                // Stays null when the key lookup finds nothing, or when the found object is not a
                // K2BGeneralSettings (the as cast yields null); either case sends control to the
                // create branch below.
                K2BGeneralSettings instance = null;

                // Queries GetKey first, so KBObject.Get is only called once a key exists for the
                // GUID.
                if (Jalnora.Architecture.Common.Objects.KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    instance = Jalnora.Architecture.Common.Objects.KBObject.Get(model, Jalnora.Architecture.Common.Objects.KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }

                // Read once up front; it decides further down whether a Guid correction may be
                // persisted.
                bool isFrozen = model.KBVersion.IsFrozen;

                // A newly created object gets neither the Guid correction nor a save; it is
                // returned at once.
                if (instance == null)
                {
                    instance = new K2BGeneralSettings(model);
                    return instance;
                }

                // The object was reached through the key for _GeneralSettingsObjectGUID, yet its
                // own Guid property is still compared. When they differ, it is overwritten so
                // later reads of instance.Guid match the constant.
                if (instance.Guid.Equals(_GeneralSettingsObjectGUID) == false)
                {
                    instance.Guid = _GeneralSettingsObjectGUID;

                    Jalnora.Architecture.Common.Objects.KBObjectSavePreferences prefs = new Jalnora.Architecture.Common.Objects.KBObjectSavePreferences();
                    // In a frozen KB version the save is skipped, so the corrected Guid lives only
                    // on the object returned to this caller.
                    if (!isFrozen)
                    {
                        // ForceSave is set so that Save runs even though the only change made here
                        // is the Guid.
                        prefs.ForceSave = true;
                        instance.Save(prefs);
                    }
                }
                // Both remaining paths return the loaded object, whether or not its Guid was
                // corrected.
                return instance;
            }
        }

        /// <summary>
        /// Exposes the holder itself, for callers that need its SingleInstanceObject members rather
        /// than only the resolved settings object.
        /// </summary>
        public static LanviRa.Utils.SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Resolves through the holder's Instance member from SingleInstanceObject. Every static
        /// setting accessor below reads and writes on this object, never on one chosen by a model
        /// argument.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return instance.Instance;
            }
        }

        /// <summary>
        /// Picks the settings object for an explicit model. Worked case: when model compares equal
        /// to LanviRa.Utils.Context.Model, the call is routed through Instance. Any other model
        /// goes straight to settings.Get, which repeats the key lookup and the Guid check on every
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            if (model == LanviRa.Utils.Context.Model)
                return K2BGeneralSettings.Instance;

            return instance.Get(model);
        }

        #endregion

        #region General Properties

        /// <summary>
        /// Keeps the UX configuration through the DefaultUxConfigurationProperty helper.
        /// ExtendObjectPropertyDefinition registers that same helper's PropertyDefinition, so the
        /// name and type are defined in one place.
        /// </summary>
        public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Always targets K2BGeneralSettings.Instance, so a model passed to
                // GetK2BGeneralSettings elsewhere has no effect on this value.
                return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Writes through the same helper, so the value lands on the definition that the
                // helper registered.
                LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// Stored under the key TransactionDescriptionsLayout, which is declared as a string
        /// property. The getter turns that string back with
        /// Property&lt;DescriptionLayoutValue&gt;.ConvertTo, and the setter writes
        /// value.ToString(), so the text form is what the object holds.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Writing text keeps the stored value in line with the string type and the
                // Left/Top choices offered for this property.
                K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Uses the same string round trip as TransactionDescriptionLayout, under the key
        /// FiltersDescriptionsLayout declared in the Filters group.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Stored as a bool, so, unlike the description layouts, the setter passes the value
        /// through unchanged; the declared default is true.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
            }
        }

        /// <summary>
        /// Declared with its own enum type, a null default and a GridActionsVisibilityResolver. The
        /// getter converts whatever GetPropertyValue returns with
        /// Property&lt;GridActionsVisibility&gt;.ConvertTo.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }

        /// <summary>
        /// Read and written under the same name it is declared with in the General group, where its
        /// default is false.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Utils.Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        /// <summary>
        /// Like DefaultUXConfiguration, goes through a PropertiesDefinition helper. Its
        /// PropertyDefinition is the one added at the top of the General group, where only its
        /// description is replaced.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The helper reads from Instance as well, so this flag always reflects the
                // holder's object.
                return LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value);
            }
        }

        #endregion

        #region LanviRa Version

        /// <summary>
        /// Reads the informational version attribute of the assembly that defines this type and
        /// parses it with Version. Worked case: "3.2.1" gives major 3, minor 2, build 1. Text that
        /// is not two to four dot-separated numbers, such as a suffix after a hyphen, makes the
        /// Version constructor throw. An assembly without the attribute makes infoVersions[0] throw
        /// IndexOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            // Passing false skips inherited attributes; the returned array holds only
            // AssemblyInformationalVersionAttribute instances, so the cast below does not yield
            // null.
            var infoVersions = typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            // Uses the first attribute found; the type allows only one per assembly.
            return new Version((infoVersions[0] as AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Declares every property that a settings object carries, in groups that follow the
        /// regions below. Each block builds one PropDefinition, sets its display name, converter,
        /// attributes or resolvers, and then adds it to propDefinition. The locals property and
        /// attribute are reassigned per block, so a block must create its own instance before
        /// changing fields, or it would alter a definition already added. The string-keyed
        /// accessors in this class find properties by the names given here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
        {
            PropDefinition property = null;
            KBObjectReferenceSettingsAttribute attribute = null;
            KBObjectReference kbObjectRef = null;
            // Holds the category path shared by the multiple-filter properties; it is reassigned
            // when the tags group starts.
            String MultipleFilterPrefix = null;

            // Runs first, so the base class's definitions are present before this class adds its
            // own and before Name and Description are looked up at the end.
            base.ExtendObjectPropertyDefinition(propDefinition);

            #region General

            // Takes the shared definition from the helper used by GeneratePanelTitles, and only
            // swaps its description for a resource string.
            property = LanviRa.Utils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
            property.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(property);

            // null is passed as the category, and the default is false; the name matches the
            // GenerateRecordCountTextblock accessor key.
            property = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            property.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(property);

            // The default is null, so the value read back depends on GridActionsVisibilityResolver
            // and on how ConvertTo handles it in the static accessor.
            property = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            property.Resolvers.Add(new GridActionsVisibilityResolver());
            property.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(property);

            #endregion

            #region Transaction

            property = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(property);

            // The display name differs from the internal name; lookups by code must use
            // GenerateAutoLinksInTransaction.
            property = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            property.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(property);

            // No default argument is passed, and the name TransactionDescriptionsLayout is the one
            // the TransactionDescriptionLayout accessor uses.
            property = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            property.DisplayName = "Descriptions Layout";
            // Pairs the string type with a fixed list of choices, Left and Top, given by the
            // BasicValuesResolver below.
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // UXConfigurationDefaultResolver receives three values, here Top, Left and Left.
            // FiltersDescriptionsLayout gets the same triple, so both layouts follow the same
            // pattern.
            property.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(property);

            #endregion

            #region Components

            // An image reference with a null default. ImageRestriction limits it to image objects,
            // and ImageResolver is given the name LanviRaComponentOpen.
            property = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            property.DisplayName = "Collapsible Component Open Image";
            // Called before resolvers are added. It replaces Attributes outright, so any attribute
            // set earlier on this definition would be lost.
            ImageRestriction(property);
            property.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(property);

            property = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            property.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(property);
            property.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(property);

            // The three component class properties default to theme class names and have no
            // resolvers attached.
            property = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            property.DisplayName = "Component Icon Class";
            propDefinition.Add(property);

            property = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            property.DisplayName = "Component Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            property.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(property);

            #endregion

            #region Filters

            // GenerateDateFilters and GenerateDateTimeFilters both default to true, so both kinds
            // of filter are on unless turned off.
            property = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            property.DisplayName = "Generate Date Filters";
            propDefinition.Add(property);

            property = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            property.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(property);

            // Only LanguageStringResolver, with three strings, is attached here; the
            // PropDefinition itself gets no default value.
            property = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            property.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            property.DisplayName = "Label Date From";
            propDefinition.Add(property);

            property = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            property.DisplayName = "Label Date To";
            property.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(property);

            // The defaults ServerDate() - 30 and ServerDate() are stored as plain text; nothing in
            // this class evaluates them.
            property = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            property.DisplayName = "Default Date From";
            propDefinition.Add(property);

            property = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            property.DisplayName = "Default Date To";
            propDefinition.Add(property);

            // Offers Right and Bottom, with Right as the declared default, so the default is one
            // of the offered values.
            property = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            property.DisplayName = "Search Button Layout";
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(property);

            // The default is a condition template whose <attName> and &<varName> placeholders are
            // kept as literal text here.
            property = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            property.DisplayName = "String Search";
            propDefinition.Add(property);

            property = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            property.DisplayName = "Descriptions Layout";
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            property.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(property);

            // A reference restricted to Procedure objects. Unlike Theme, it allows none (AllowNone
            // true) and declares references with (ReferenceType)0. DefaultSummaryGeneratorResolver
            // is attached.
            property = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            property.DisplayName = "Default Summary Generator";
            property.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            // The attribute object is shared by reference with the Attributes array, which is why
            // each later reference property builds a new one instead of editing this one.
            attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.Procedure });
            attribute.DeclareReferences = (ReferenceType)0;
            attribute.AllowNone = true;
            attribute.AllowMissingObject = false;
            property.Attributes = new Attribute[] { attribute };
            propDefinition.Add(property);

            // Message defaults such as K2BT_FilterSummaryEmptyState are stored here as the literal
            // text shown.
            property = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            property.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(property);

            property = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            property.DisplayName = "Include Generic Filter";
            propDefinition.Add(property);

            property = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            property.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(property);

            property = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            property.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(property);

            #endregion

            #region User experience

            // A fresh, empty KBObjectReference serves as the Theme default, so the default is an
            // object rather than null, while AllowNone is false.
            kbObjectRef = new KBObjectReference();
            // DefaultThemeResolver is attached, and the property is shown as WebTheme.
            property = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", kbObjectRef);
            property.Resolvers.Add(new DefaultThemeResolver());
            property.DisplayName = "WebTheme";
            attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.Theme });
            attribute.DeclareReferences = (ReferenceType)0;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            property.Attributes = new Attribute[] { attribute };
            propDefinition.Add(property);

            // The responsive theme and UX configuration definitions come whole from the
            // PropertiesDefinition helpers and are added unchanged.
            propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

            property = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            property.DisplayName = "Set Object Theme";
            propDefinition.Add(property);

            propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

            // No default is passed, and DefaultWebUserExperienceResolver is attached.
            // GetSmoothUXValue reads this property by the name WebUserExperience, so renaming it
            // would also require a change there.
            property = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            property.DisplayName = "Web User Experience";
            property.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(property);

            #endregion

            #region Labels

            property = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            property.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(property);

            property = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            property.DisplayName = "OrderedBy";
            propDefinition.Add(property);

            // Both tooltip titles pass null as default and receive the same three strings through
            // LanguageStringResolver.
            property = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            property.DisplayName = "GridLevelHeaderTitle";
            property.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(property);

            property = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            property.DisplayName = "FreeStyleLevelHeaderTitle";
            property.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(property);

            #endregion

            #region Actions

            // An image reference whose attribute is built inline with the same settings
            // ImageRestriction applies: image class only, self excluded, no none, no missing
            // object and (ReferenceType)1.
            property = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            property.DisplayName = "SelectActionInComboImage";
            attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attribute.DeclareReferences = (ReferenceType)1;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            property.Attributes = new Attribute[] { attribute };
            property.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(property);

            property = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            property.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(property);

            // The declared default is false, while UXConfigurationDefaultResolver is given false,
            // false and true.
            property = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            property.DisplayName = "Add Start/End Captions In Combo Actions";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(property);

            // The choices are OnlyVisibleRows and AllSelectedRows, and the default AllSelectedRows
            // is one of them.
            property = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            property.DisplayName = "RowSelectionScope";
            property.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            property.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(property);

            property = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            property.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(property);

            property = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            property.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(property);

            property = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            property.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(property);

            // This default keeps its double quotes inside the string, unlike the other message
            // defaults in this group.
            property = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            property.DisplayName = "ConfirmMessage";
            propDefinition.Add(property);

            property = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            property.DisplayName = "ConfirmOK";
            propDefinition.Add(property);

            // No default is passed; the confirm button's class names are supplied only through the
            // three values given to UXConfigurationDefaultResolver.
            property = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            property.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            property.DisplayName = "ConfirmOKClass";
            propDefinition.Add(property);

            property = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            property.DisplayName = "ConfirmCancel";
            propDefinition.Add(property);

            property = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            property.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            property.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(property);

            property = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(property);

            // PopUpHeight defaults to 430 and PopUpWidth to 650, both as int, next to
            // PopUpAutoresize, which defaults to true.
            property = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            property.DisplayName = "PopUpHeight";
            propDefinition.Add(property);

            property = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            property.DisplayName = "PopUpWidth";
            propDefinition.Add(property);

            // HideSearchButton and ExecuteComboActionOnClick get the same resolver triple (true,
            // true, false) but different declared defaults, false and true.
            property = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            property.DisplayName = "Hide Search Button";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            property = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            property.DisplayName = "Execute Combo Action On Click";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            property = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            property.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(property);

            #endregion

            #region Report

            // Report fonts default to the generic monospace family: 26 and 20 point bold for the
            // title and not-authorized text, 8 point bold for filter descriptions and columns, and
            // 8 point regular for filter and row fields. FontEditor and FontConverter are passed
            // as the editor and converter types for the Font value.
            property = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            property.DisplayName = "Title Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            property.DisplayName = "NotAuthorized Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            property.DisplayName = "Filter Desc Font";
            propDefinition.Add(property);

            // Without a FontStyle argument, the Font constructor uses the regular style; the other
            // three 8 point fonts pass FontStyle.Bold.
            property = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            property.DisplayName = "Filter Field Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            property.DisplayName = "Columns Font";
            propDefinition.Add(property);

            property = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            property.DisplayName = "Row Field Font";
            propDefinition.Add(property);

            property = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            property.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(property);

            property = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 2);
            property.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(property);

            #endregion

            #region Security

            // Both security switches default to true.
            property = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            property.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(property);

            property = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            property.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(property);

            #endregion

            #region Grid

            property = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            property.DisplayName = "UseBaseTrn";
            propDefinition.Add(property);

            property = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            property.DisplayName = "NoResultsLabel";
            propDefinition.Add(property);

            // The description comes from a resource helper string instead of inline text; the
            // default is K2BT_RecordCountCaption.
            property = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            property.DisplayName = "RecordCountCaption";
            propDefinition.Add(property);

            // The default is a single comma-separated string of ten class names.
            property = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            property.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(property);

            // Gets the same resolver triple (true, true, false) as several other switches that
            // depend on the UX configuration.
            property = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            property.DisplayName = "ShowActionsOnlyIfAvailable";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            property = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            property.DisplayName = "UseGenexusPaging";
            propDefinition.Add(property);

            // Declared in the Grid region but under the \General\Filters category. It is a
            // DataSelector reference with the same inline attribute settings as the image
            // references, and no default or resolver.
            property = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            property.DisplayName = "UniversalDefaultDataSelector";
            attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.DataSelector });
            attribute.DeclareReferences = (ReferenceType)1;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            property.Attributes = new Attribute[] { attribute };
            propDefinition.Add(property);

            // Category \General\User Feedback; default true, with the true, true, false resolver
            // triple.
            property = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            property.DisplayName = "GenerateMessageQueueDisplayCode";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            #endregion

            #region PageWidth

            // The internal name UseNewPagination is shown as UsePaginationBar; lookups by code
            // must use the internal name.
            property = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            property.DisplayName = "UsePaginationBar";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // Both pagination captions default to HTML entity strings and carry
            // PaginationBarVisibleResolver.
            property = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            property.Resolvers.Add(new PaginationBarVisibleResolver());
            property.DisplayName = "Page Previous Caption";
            propDefinition.Add(property);

            property = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            property.DisplayName = "Page Next Caption";
            property.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(property);

            property = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(property);

            // Declared in the PageWidth region but under the \General\Grid category.
            property = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            property.DisplayName = "RowsPerPage";
            propDefinition.Add(property);

            // Uses a six-argument PropDefinition overload: the text Persist Selected Rows is
            // passed twice before the default true.
            property = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            property.DisplayName = "PersistSelectedRows";
            propDefinition.Add(property);

            property = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            property.DisplayName = "CheckBox Column Class";
            propDefinition.Add(property);

            property = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            property.DisplayName = "Check All Class";
            propDefinition.Add(property);

            property = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            property.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(property);

            #endregion

            #region Grid Settings

            // Defaults to true and carries the true, true, false resolver triple, like the other
            // UX-dependent switches.
            property = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            property.DisplayName = "GenerateGridSettings";
            property.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(property);

            // No default is passed; only a GridSettingsLabelresolver is attached.
            property = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            property.DisplayName = "GridSettingsLabel";
            property.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            property.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            property.DisplayName = "GridSettingsExpandSymbol";
            // The resolver gets an empty string, the HTML entity &#x25BC; and another empty
            // string, so only the middle of its three values carries a symbol.
            property.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            property.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            property.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            property.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            property.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(property);

            property = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            property.DisplayName = "GridSettingsSaveButtonClass";
            property.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(property);

            // Declared with no default argument; the enum default AlignFields is assigned through
            // DefaultValue afterwards.
            property = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            property.DisplayName = "No Skip Responsive Sizes Default";
            property.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(property);

            #endregion

            #region Advanced Filters

            // The advanced filter properties use the path Grid\Advanced Filters, without the
            // General prefix used by earlier groups.
            property = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            property.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(property);

            // Defaults to OpenIfInUse and carries
            // CollapsibleAdvancedFiltersStartStateVisibleResolver.
            property = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            property.DisplayName = "Collapsible Advanced Filters Start State";
            property.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            property.DisplayName = "Advanced Filters Title";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            property.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(property);

            // These class properties get their defaults through DefaultValue after a four-argument
            // constructor, rather than as a constructor argument.
            property = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            property.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            property.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            property.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(property);

            property = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            property.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(property);

            // Caption and tooltip properties here pass null as the description and a message text
            // as the default, with no display name set.
            property = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(property);

            property = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(property);

            // No default and no resolver; the inline attribute matches ImageRestriction's
            // settings.
            property = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attribute.DeclareReferences = (ReferenceType)1;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            property.Attributes = new Attribute[] { attribute };
            propDefinition.Add(property);

            property = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            property.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(property);

            property = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(property);

            // Only AddFilterActionAlternateTextResolver is attached, and no default is given.
            property = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            property.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(property);

            // Same attribute settings as AddFilterActionImage, plus
            // RemoveFilterActionImageDefaultResolver.
            property = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attribute.DeclareReferences = (ReferenceType)1;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            property.Attributes = new Attribute[] { attribute };
            property.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            property.DefaultValue = "Image_Action";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(property);

            property = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            property.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(property);

            #endregion

            #region Multiple Filter Combo

            // Every definition until the next reassignment uses this MultipleCombo path.
            MultipleFilterPrefix = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // An int default of 3 for the summary's visible item count.
            property = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), MultipleFilterPrefix, "", 3);
            property.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), MultipleFilterPrefix, "", true);
            property.DisplayName = "Allow Search In List";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), MultipleFilterPrefix, "");
            property.DisplayName = "Search In List Invite Message";
            property.Resolvers.Add(new LanguageStringResolver(LanviRa.Resources.Messages.MultipleFilterSelectEs, LanviRa.Resources.Messages.MultipleFilterSelectEn, LanviRa.Resources.Messages.MultipleFilterSelectPt));
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), MultipleFilterPrefix, "", true);
            property.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), MultipleFilterPrefix, null, "K2BT_ClearMultipleFilterSelection");
            property.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(property);

            // The default image is null, and ImageRestriction gives it the image-only attribute.
            // The alternate-text property below names this property in
            // ObjectReferenceNotNullVisibleResolver, so renaming one requires changing that string
            // argument.
            property = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), MultipleFilterPrefix, "", null);
            property.DisplayName = "Clear Selection Action Image";
            ImageRestriction(property);
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), MultipleFilterPrefix, "", "LanviRaButton_FlatAction");
            property.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), MultipleFilterPrefix, null, "K2BT_ClearMultipleFilterSelection");
            property.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), MultipleFilterPrefix, null, "K2BT_ClearMultipleFilterSelection");
            property.DisplayName = "Clear Selection Action Alternate Text";
            // Ties this property to MultipleFiltersGenerateClearSelectionActionImage by name; the
            // string must match that declaration exactly.
            property.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(property);

            // The default is the entity text &#x25BC without a trailing semicolon, stored as
            // written.
            property = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), MultipleFilterPrefix, "", "&#x25BC");
            property.DisplayName = "Expand Label Caption";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTable_MultipleComboMainTable");
            property.DisplayName = "Main Table Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTable_MultipleComboContainer");
            property.DisplayName = "Table Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), MultipleFilterPrefix, "", "Table");
            property.DisplayName = "Table Filter Title Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTextBlock_MultipleComboTitle");
            property.DisplayName = "Combo Title Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), MultipleFilterPrefix, "", "LanviRaMultipleFilterListContainer");
            property.DisplayName = "List Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), MultipleFilterPrefix, "", "LanviRa_FilterAttributeInCombo");
            property.DisplayName = "List Filter Variable Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), MultipleFilterPrefix, "", "FreeStyleGrid_WPB");
            property.DisplayName = "Grid Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), MultipleFilterPrefix, "", "Table");
            property.DisplayName = "Table Items To Select Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), MultipleFilterPrefix, "", "AttributeInMultipleCombo_Filter");
            property.DisplayName = "Label Item To Select Class";
            propDefinition.Add(property);

            #endregion

            #region Multiple Filter Tags

            // From here on, the tag-collection properties use the TagsCollection path.
            MultipleFilterPrefix = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            property = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), MultipleFilterPrefix, null, "K2BT_MultipleFilterSelect");
            property.DisplayName = "Filter Invite Message";
            propDefinition.Add(property);

            // The number of tag columns defaults to the int 2.
            property = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), MultipleFilterPrefix, "", 2);
            property.DisplayName = "Tags Columns";
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), MultipleFilterPrefix, null, "K2BT_MultipleFilterAdd");
            property.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(property);

            // AddMultipleFilterTagsActionAlternateText refers to this name through
            // ObjectReferenceNotNullVisibleResolver further down.
            property = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), MultipleFilterPrefix, "", null);
            property.DisplayName = "Add Tag Action Image";
            ImageRestriction(property);
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), MultipleFilterPrefix, "", "LanviRaButton_FlatAction");
            property.DisplayName = "Add Tag Action Class";
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), MultipleFilterPrefix, "K2BT_MultipleFilterAdd");
            property.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(property);

            property = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), MultipleFilterPrefix, "");
            property.DisplayName = "Add Tag Action AlternateText";
            property.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), MultipleFilterPrefix, "", "");
            property.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(property);

            // Declared with an empty-string default. It has ImageRestriction and a
            // DefaultImageResolver given K2BActionTagRemove, and
            // RemoveMultipleFilterTagsActionAlternateText refers to it by name.
            property = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), MultipleFilterPrefix, "", "");
            property.DisplayName = "Remove Tag Action Image";
            ImageRestriction(property);
            property.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTagAction_Remove");
            property.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), MultipleFilterPrefix, null, "K2BT_MultipleFilterRemove");
            property.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(property);

            property = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), MultipleFilterPrefix, null, "K2BT_MultipleFilterRemove");
            property.DisplayName = "Remove Tag Action AlternateText";
            property.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(property);

            // The default holds two class names separated by a space.
            property = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            property.DisplayName = "Table Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), MultipleFilterPrefix, "", "Table");
            property.DisplayName = "Table Grid Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), MultipleFilterPrefix, "", "FreeStyleGrid");
            property.DisplayName = "Grid Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTagsCollectionContainer");
            property.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), MultipleFilterPrefix, "", "Table");
            property.DisplayName = "Table All Items Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), MultipleFilterPrefix, "", "LanviRaTable_FilterTag");
            property.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), MultipleFilterPrefix, "", "LanviRaAttribute_TagDescription");
            property.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), MultipleFilterPrefix, "", "LanviRaAttribute_Invisible");
            property.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), MultipleFilterPrefix, "", "Table");
            property.DisplayName = "Items To Select Class";
            propDefinition.Add(property);

            property = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), MultipleFilterPrefix, "", "LanviRaAttribute_BorderlessFilter");
            property.DisplayName = "Tags Variable Class";
            propDefinition.Add(property);

            #endregion

            #region Date Range Filters

            property = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            property.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(property);

            // Typed as DefaultSemanticDateRangeSetCollection, with no default passed; three
            // resource values go through LanguageStringResolver.
            property = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            property.DisplayName = "Default Semantic Date Ranges";
            // EditorTypeName is a plain type-name string, not a Type reference, so a wrong name is
            // not caught at compile time.
            property.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            property.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            property.DisplayName = "Main Table Class";
            propDefinition.Add(property);

            // Its default is an empty string, so the manual definition table gets no class unless
            // one is set.
            property = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            property.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            property.DisplayName = "Separator Class";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            property.DisplayName = "Separator Text";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            property.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(property);

            // The defaults serverdate() - 30 and servernow() are stored as lowercase text, like
            // the Default Date From/To pair above.
            property = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            property.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(property);

            property = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            property.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(property);

            #endregion

            #region Orders

            property = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            property.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(property);

            property = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            property.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(property);

            // ActivateSortablePropery is the internal name that lookups must use; it carries
            // ActivateSortablePropertyVisibleResolver.
            property = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            property.DisplayName = "Activate Sortable Grids (Client Sorting)";
            property.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(property);

            // Order caption defaults are message texts. Each description says that
            // <AttDescription> is replaced with the attribute's description; this class stores the
            // text and does not do that replacement itself.
            property = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(property);

            property = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(property);

            property = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(property);

            property = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(property);

            property = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(property);

            #endregion

            // Category and description are empty strings; GenerateListProgramsResolver is the only
            // resolver attached.
            property = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            property.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(property);

            // Hides Name and Description by attaching InvisibleResolver. GetPropDefinition must
            // find both names in propDefinition, so these lines stay after the base call.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Maps this object's WebUserExperience value to a mode string. Worked case: Smooth yields
        /// SMOOTH, and any other enum value yields COMPATIBLE. It reads the instance it is called
        /// on, not the static Instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.Smooth)
                return "SMOOTH";

            return "COMPATIBLE";
        }

        /// <summary>
        /// True only when GetSmoothUXValue returns SMOOTH, so it follows the same
        /// Smooth-versus-everything-else rule.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Replaces definition.Attributes with a single reference-settings attribute limited to the
        /// Image class; the definition loses any attributes it had before.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            // A new attribute is built on every call, so definitions restricted here never share
            // an attribute object.
            KBObjectReferenceSettingsAttribute attribute = new KBObjectReferenceSettingsAttribute((IEnumerable<Guid>)new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attribute.SelfExclude = true;
            attribute.AllowMissingObject = false;
            attribute.AllowNone = false;
            attribute.DeclareReferences = (ReferenceType)1;
            definition.Attributes = new Attribute[] { attribute };
        }

        #endregion
    }
}
