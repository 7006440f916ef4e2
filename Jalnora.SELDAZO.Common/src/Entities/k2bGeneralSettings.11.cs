/*
 * Registers a single knowledge-base object that holds global defaults for generated screens:
 * transactions, filters, grids, actions, reports, security, themes and pagination. The nested
 * `settings` class finds the one stored object for a model by a fixed GUID. If none is found it
 * builds a new in-memory object, and if the loaded object's GUID differs it realigns the GUID. The
 * static `instance` wraps that lookup, and the static accessors read and write individual values
 * through `Instance` by string key or through typed property helpers.
 * `ExtendObjectPropertyDefinition` declares every key those accessors use, with its type,
 * category, default, resolvers and reference restrictions. `GetSmoothUXValue` and `HasSmoothUX`
 * derive a UX mode from the stored `WebUserExperience` value.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Jayrock.Json;
using Artech.Architecture.UI.Framework.ObjectProperties;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Udm.Framework.References;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using Artech.Common.Helpers.Errors;

namespace Jalnora.SELDAZO.Common.Entities
{
	[KBObjectDescriptor(K2BInstalledSoftware.SOFTWARE_GUID, "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public partial class K2BGeneralSettings : KBObject
    {
        /// <summary>
        /// The lookup strategy used by the shared `instance` field. Its `Get` override finds the
        /// stored settings object under the fixed GUID. When nothing usable is found it falls back
        /// to a fresh object, and it corrects the GUID of an object that was found but carries a
        /// different one.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                // The local deliberately has the same name as the enclosing nested class. It stays
                // null unless the key lookup below succeeds and the loaded object really is a
                // `K2BGeneralSettings`.
                K2BGeneralSettings settings = null;
                // `GetKey` is called twice, here and again on the next line, with the same model
                // and GUID. A null key means nothing is stored under the fixed GUID, so the code
                // skips loading and goes straight to creating a new object.
                if (Jalnora.Architecture.Common.Objects.KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    // The `as` cast turns an object of any other type into null. A key that
                    // resolves to a different object kind is therefore handled exactly like a
                    // missing key by the check below.
                    settings = Jalnora.Architecture.Common.Objects.KBObject.Get(model, Jalnora.Architecture.Common.Objects.KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }

                // Reached when there was no key, the load returned null, or the cast failed. The
                // new object is only constructed here and is not saved. It is returned at once, so
                // the GUID realignment below is never applied to it.
                if (settings == null)
                {
                    settings = new K2BGeneralSettings(model);
                    return settings;
                }

                // A loaded object whose `Guid` differs from the fixed value has its `Guid`
                // overwritten. From then on, callers holding this object see the expected
                // identity.
                Guid settingsGuid = settings.Guid;
                if (!settingsGuid.Equals(_GeneralSettingsObjectGUID))
                {
                    settings.Guid = _GeneralSettingsObjectGUID;
                    // The correction is persisted only when the design model has no KB version, or
                    // has one that is not frozen. Otherwise the new GUID lives only on the
                    // in-memory object returned below.
                    if (model.KB.DesignModel.KBVersion == null || !model.KB.DesignModel.KBVersion.IsFrozen)
                    {
                        // `ForceSave` is set on fresh save preferences before calling `Save`. No
                        // other preference is changed.
                        KBObjectSavePreferences saveOptions = new KBObjectSavePreferences();
                        saveOptions.ForceSave = true;
                        settings.Save(saveOptions);
                    }
                }

                // Both the unchanged and the realigned loaded object leave through here. A freshly
                // created object has already returned above.
                return settings;
            }
        }

        /// <summary>
        /// The fixed identity under which `Get` looks up the stored settings object. `Get` searches
        /// by no other value, so changing this would leave previously stored settings unreachable
        /// through the key lookup.
        /// </summary>
        static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
        /// <summary>
        /// One strategy object shared by every caller, created when the type is initialized. All
        /// static accessors below reach the settings object through it, via `Instance` or
        /// `Get(model)`.
        /// </summary>
        static SingleInstanceObject<K2BGeneralSettings> instance = new settings();

        /// <summary>
        /// Exposes the same shared `settings` strategy object held in `instance`. Callers that need
        /// the `SingleInstanceObject` itself, and not just the settings, can use this.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance; }
        }

        /// <summary>
        /// Delegates to the shared object's `Instance`. Every static setting in this class reads
        /// and writes through this property, so those accessors act on whatever object it yields
        /// and take no model argument.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance.Instance; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
            // When the requested model equals `LanviRa.Utils.Context.Model` under `==`, the method
            // returns the same object the static accessors use.
            if (model == LanviRa.Utils.Context.Model)
            {
                return Instance;
            }
            else
            {
                // For any other model the `Get` override above runs directly: GUID key lookup,
                // load, and fallback or realignment. This happens on every call.
                return instance.Get(model);
            }
        }

        /// <summary>
        /// Unlike most accessors here, this one goes through a typed property helper instead of a
        /// string key. The helper is passed `Instance`, so the value belongs to the shared settings
        /// object.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }

        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The key is stored as a string property, declared with `typeof(string)` in
                // `ExtendObjectPropertyDefinition`, and `ConvertTo` turns the stored text into the
                // enum. Note the key is `TransactionDescriptionsLayout`, plural, unlike the
                // accessor's name.
                return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
        }

        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same string-stored pattern as `TransactionDescriptionLayout`, but under the
                // `FiltersDescriptionsLayout` key declared in the filters category.
                return Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
        }

        public static bool IncludeGenericFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Declared as a bool defaulting to true in `ExtendObjectPropertyDefinition`.
                // `ConvertTo` turns the raw stored value into the bool.
                return Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("IncludeGenericFilter", value); }
        }

        public static GridActionsVisibility GridActionsVisibility
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Declared with the enum type itself, not as a string. So the setter below stores
                // the enum value directly, while this getter still converts the raw value with
                // `ConvertTo`.
                return Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GridActionsVisibility", value); }
        }

        /// <summary>
        /// An instance member, unlike the static accessors around it: it reads and writes `this`
        /// through the typed helper. Callers need a specific settings object, for example one
        /// returned by `GetK2BGeneralSettings(model)`.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
        }

        public static bool GenerateRecordCountTextblock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Declared as a bool defaulting to false. It is read through `ConvertTo` like the
                // other string-keyed flags.
                return Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
        }

        public static bool GeneratePanelTitles
        {
            // Uses the same typed helper whose `PropertyDefinition` is added, with its description
            // replaced, at the start of `ExtendObjectPropertyDefinition`.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GeneratePanelTitlesProperty.Instance.GetValue(Instance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { GeneratePanelTitlesProperty.Instance.SetValue(Instance, value); }
        }

        public static KBObjectReference CollapsibleOpenImage
        {
            // Returns the stored reference as is. When no value is stored, the definition adds an
            // `ImageResolver` to this property, and the reference is restricted to image objects
            // by `ImageRestriction`.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("CollapsibleOpenImage", value); }
        }

        public static string CollapsibleOpenImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Resolves the object behind the stored reference in the settings object's own
                // model and returns its `Name`. This runs a lookup on every read, and there is no
                // setter: the name always follows the reference.
                return Jalnora.Architecture.Common.Objects.KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey).Name;
            }
        }

        public static string ComponentContainerCollapsedClass
        {
            // Class-name strings: this one and the two below default to the fixed class names
            // given in the `General\Appearance` definitions.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        public static string ComponentContainerClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<string>("ComponentContainerClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("ComponentContainerClass", value); }
        }

        public static string ComponentIconClass
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<string>("ComponentIconClass"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("ComponentIconClass", value); }
        }

        public static KBObjectReference CollapsibleCollapseImage
        {
            // Counterpart of `CollapsibleOpenImage`: an image-restricted reference with its own
            // `ImageResolver` in the definition.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
        }

        public static string CollapsibleCollapseImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same per-read lookup as `CollapsibleOpenImageName`, applied to the collapse
                // image reference.
                return Jalnora.Architecture.Common.Objects.KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            // Reads the first `AssemblyInformationalVersionAttribute` of this type's assembly and
            // parses it with `System.Version`. The text must be two to four dot-separated numbers;
            // for example "3.1.0" yields major 3, minor 1, build 0.
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            // These locals are reused block after block. Each block reassigns `prop` before
            // touching it, and `referenceSettings` is rebuilt wherever reference restrictions are
            // applied.
            PropDefinition prop;
            KBObjectReferenceSettingsAttribute referenceSettings;
            string category;

            // The base definitions are added first. `Name` and `Description`, which are adjusted
            // at the very end, are not added in this method, so they must already be in `props` by
            // then.
            base.ExtendObjectPropertyDefinition(props);

            // Takes the definition from the typed `GeneratePanelTitlesProperty` helper and
            // overwrites its description with the localized message before adding it.
            prop = GeneratePanelTitlesProperty.PropertyDefinition;
            prop.Description = Messages.GeneratePanelTitlesPropertyDescription;
            props.Add(prop);

            prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            prop.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            props.Add(prop);

            // The default is null here; the value shown for this enum property comes through
            // `GridActionsVisibilityResolver`.
            prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            prop.Resolvers.Add(new GridActionsVisibilityResolver());
            prop.Description = Messages.GridActionsVisibilityPropertyDescription;
            props.Add(prop);

            // This key and the next are declared with true as their default. Neither has a typed
            // accessor in this class, so other code reads them by key.
            prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), @"General\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(prop);

            prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), @"General\Transaction", "GenerateAutoLinksInTransaction", true);
            prop.DisplayName = "Generate Autolinks In Transactions";
            props.Add(prop);

            // This overload passes no default. The value comes from the
            // `UXConfigurationDefaultResolver` below, which is given three candidate values. The
            // `StandardValuesConverter` is paired with a `BasicValuesResolver` listing "Left" and
            // "Top".
            prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), @"General\Transaction", "Descriptions Layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(prop);

            // `ImageRestriction` runs before the resolver is added. It replaces the `Attributes`
            // array, but resolvers are kept in a separate collection and are unaffected by it.
            prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            props.Add(prop);

            prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), @"General\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            props.Add(prop);

            // Three appearance class names, each with a fixed default string. They are exposed
            // through the static `Component*Class` accessors above.
            prop = new PropDefinition("ComponentIconClass", typeof(string), @"General\Appearance", "", "LanviRaImage_ComponentIcon");
            prop.DisplayName = "Component Icon Class";
            props.Add(prop);

            prop = new PropDefinition("ComponentContainerClass", typeof(string), @"General\Appearance", "", "LanviRaTable_ComponentContainer");
            prop.DisplayName = "Component Container Class";
            props.Add(prop);

            prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), @"General\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            prop.DisplayName = "Component Container Collapsed Class";
            props.Add(prop);

            // The two filter flags both default to true. Their category strings differ in form,
            // one with a leading backslash and one without, and are kept as written.
            prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            prop.DisplayName = "Generate Date Filters";
            props.Add(prop);

            prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), @"\General\Filters", "Generate DateTime Filters", true);
            prop.DisplayName = "Generate DateTime Filters";
            props.Add(prop);

            // `LanguageStringResolver` takes three strings. They follow the same order as the
            // Spanish, English and Portuguese resources passed to the resolver for
            // `DefaultSemanticDateRanges` further down.
            prop = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
            prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            prop.DisplayName = "Label Date From";
            props.Add(prop);

            prop = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
            prop.DisplayName = "Label Date To";
            prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(prop);

            // These defaults are expression text, not dates. "ServerDate() - 30" and
            // "ServerDate()" are stored as strings for the consumer to place as written.
            prop = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
            prop.DisplayName = "Default Date From";
            props.Add(prop);

            prop = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
            prop.DisplayName = "Default Date To";
            props.Add(prop);

            // A two-choice string, "Right" or "Bottom", defaulting to "Right", with the same
            // converter and resolver pairing as the description layouts.
            prop = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
            prop.DisplayName = "Search Button Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            props.Add(prop);

            // The default is a template that keeps `<attName>` and `<varName>` as literal
            // placeholders in the stored text.
            prop = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            prop.DisplayName = "String Search";
            props.Add(prop);

            prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            props.Add(prop);

            // A reference limited to procedure objects. `AllowNone` is true, so the property may
            // be left empty; this differs from the theme and image references below, which set it
            // to false.
            prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
            prop.DisplayName = "Default Summary Generator";
            prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Procedure });
            referenceSettings.DeclareReferences = (ReferenceType)0;
            referenceSettings.AllowNone = true;
            referenceSettings.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { referenceSettings };
            props.Add(prop);

            // An enum property defaulting to `FilterSummaryRender_Enum.Tags`.
            prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), @"\General\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(prop);

            prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            prop.DisplayName = "Filter Summary Empty State Message";
            props.Add(prop);

            // Read through the static `IncludeGenericFilter` accessor. The default of true applies
            // until a value is stored.
            prop = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);                  
            prop.DisplayName = "Include Generic Filter";
            props.Add(prop);

            prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            prop.DisplayName = "Generic Filter Invite Message";
            props.Add(prop);            
            
            prop = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            prop.DisplayName = "Generic Filter Report Label";
            props.Add(prop);

            // The default is a new, empty `KBObjectReference`, and `DefaultThemeResolver` is added
            // to this property. The reference is limited to `StyleObject.Types`, and `AllowNone`
            // is false.
            prop = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", new KBObjectReference());
            prop.Resolvers.Add(new DefaultThemeResolver());
            prop.DisplayName = "WebTheme";
            referenceSettings = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
            referenceSettings.DeclareReferences = (ReferenceType)0;
            referenceSettings.AllowNone = false;
            referenceSettings.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { referenceSettings };
            props.Add(prop);

            // Added from typed helpers whose definitions are built elsewhere. The
            // `DefaultUXConfiguration` accessor above reads through the second one.
            props.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            prop = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
            prop.DisplayName = "Set Object Theme";
            props.Add(prop);

            props.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // The stored value read by `GetSmoothUXValue`. It has no default in the constructor;
            // `DefaultWebUserExperienceResolver` is added to it.
            prop = new PropDefinition("WebUserExperience", typeof(Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
            prop.DisplayName = "Web User Experience";
            prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
            props.Add(prop);

            // The value defaults to true, and `InvisibleResolver` is added to it.
            prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), @"\General\Labels", "Use contextual title for descriptions", true);
            prop.Resolvers.Add(new InvisibleResolver());
            prop.DisplayName = "Use contextual title for descriptions";
            props.Add(prop);

            prop = new PropDefinition("OrderedBy", typeof(string), @"\General\Labels", "", "K2BT_OrderedBy");
            prop.DisplayName = "OrderedBy";
            props.Add(prop);

            // Both tooltip labels default to null and use `LanguageStringResolver` with the same
            // three texts.
            prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for Grid level header.", null);
            prop.DisplayName = "GridLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(prop);

            prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), @"\General\Labels\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            prop.DisplayName = "FreeStyleLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(prop);

            // An image-only reference built inline with the same settings `ImageRestriction`
            // applies. It also has `DefaultSelectActionInComboImageResolver`.
            prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            prop.DisplayName = "SelectActionInComboImage";
            referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
            referenceSettings.DeclareReferences = (ReferenceType)1;
            referenceSettings.SelfExclude = true;
            referenceSettings.AllowNone = false;
            referenceSettings.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { referenceSettings };
            prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            props.Add(prop);

            prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            prop.DisplayName = "SelectActionInComboTooltip";
            props.Add(prop);

            // The constructor default is false. `UXConfigurationDefaultResolver` is given false,
            // false and true as its three candidate values.
            prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
            prop.DisplayName = "Add Start/End Captions In Combo Actions";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            props.Add(prop);

            // A string restricted to two listed values, defaulting to "AllSelectedRows".
            prop = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
            prop.DisplayName = "RowSelectionScope";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            props.Add(prop);

            prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            prop.DisplayName = "ErrorMoreThanOneRowSelected";
            props.Add(prop);

            prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
            prop.DisplayName = "ErrorNoneRowsSelected";
            props.Add(prop);

            prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
            prop.DisplayName = "Default Action Refresh Grid Value";
            props.Add(prop);

            // This default keeps the double quotes inside the string, so the stored text is the
            // quoted literal "K2BT_AreYouSure". The other confirm defaults are stored without
            // quotes.
            prop = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
            prop.DisplayName = "ConfirmMessage";
            props.Add(prop);

            prop = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
            prop.DisplayName = "ConfirmOK";
            props.Add(prop);

            // A null default, with three candidate class names supplied through
            // `UXConfigurationDefaultResolver`. `ConfirmCancelClass` below follows the same
            // pattern.
            prop = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            prop.DisplayName = "ConfirmOKClass";
            props.Add(prop);

            prop = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
            prop.DisplayName = "ConfirmCancel";
            props.Add(prop);

            prop = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            prop.DisplayName = "ConfirmCancelClass";
            props.Add(prop);

            // Popup sizing. `PopUpAutoresize` defaults to true, and the integer defaults give a
            // popup 650 wide by 430 high.
            prop = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
            props.Add(prop);

            prop = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
            prop.DisplayName = "PopUpHeight";
            props.Add(prop);

            prop = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
            prop.DisplayName = "PopUpWidth";
            props.Add(prop);

            // The constructor default is false, and `UXConfigurationDefaultResolver` is given
            // true, true and false. `ExecuteComboActionOnClick` below has a constructor default of
            // true but the same resolver values.
            prop = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
            prop.DisplayName = "Hide Search Button";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
            prop.DisplayName = "Execute Combo Action On Click";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            prop.DisplayName = "ImageActionColumnWidth";
            props.Add(prop);

            // Report fonts are `Font` objects built on the generic monospace family, with
            // `FontEditor` and `FontConverter` types passed for editing. New `Font` instances are
            // created each time this method runs. Sizes are 26 bold for the title, 20 bold for
            // not-authorized, and 8 for the rest, bold only for filter descriptions and columns.
            prop = new PropDefinition("FontTitle", typeof(Font), @"\General\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Title Font";
            props.Add(prop);

            prop = new PropDefinition("FontNotAuthorized", typeof(Font), @"\General\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "NotAuthorized Font";
            props.Add(prop);

            prop = new PropDefinition("FontFilterDesc", typeof(Font), @"\General\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Desc Font";
            props.Add(prop);

            prop = new PropDefinition("FontFilterField", typeof(Font), @"\General\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Field Font";
            props.Add(prop);

            prop = new PropDefinition("FontColumns", typeof(Font), @"\General\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Columns Font";
            props.Add(prop);

            prop = new PropDefinition("FontRowField", typeof(Font), @"\General\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Row Field Font";
            props.Add(prop);

            prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            prop.DisplayName = "NotAuthorizedToViewReport";
            props.Add(prop);

            // An integer default of 8, in the report category.
            prop = new PropDefinition("SpaceBetweenColumns", typeof(int), @"\General\Report", "SpaceBetweenColumns", 8);
            prop.DisplayName = "SpaceBetweenColumns";
            props.Add(prop);

            // Two security flags, both defaulting to true.
            prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            prop.DisplayName = "SetPermissionPrefixInAllObjects";
            props.Add(prop);

            prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            props.Add(prop);

            // Added from the typed `AllowRuntimeColumnReorderSettingsProperty` helper's
            // definition.
            props.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            prop = new PropDefinition("UseBaseTrn", typeof(bool), @"\General\Grid", "Use base trn  in grid objects generation", true);
            prop.DisplayName = "UseBaseTrn";
            props.Add(prop);

            prop = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            prop.DisplayName = "NoResultsLabel";
            props.Add(prop);

            prop = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            prop.DisplayName = "RecordCountCaption";
            props.Add(prop);

            // The default is a single comma-separated string naming ten classes, from `Column_OK`
            // through `Column_Yellow`.
            prop = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            prop.DisplayName = "AvailableConditionalClasses";
            props.Add(prop);

            prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
            prop.DisplayName = "ShowActionsOnlyIfAvailable";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // Defaults to false; the description says it applies to grids with automatic refresh.
            prop = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
            prop.DisplayName = "UseGenexusPaging";
            props.Add(prop);

            // A reference limited to data selector objects, added to the `\General\Filters`
            // category. It has no constructor default and no resolver.
            prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
            prop.DisplayName = "UniversalDefaultDataSelector";
            referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.DataSelector });
            referenceSettings.DeclareReferences = (ReferenceType)1;
            referenceSettings.SelfExclude = true;
            referenceSettings.AllowNone = false;
            referenceSettings.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { referenceSettings };
            props.Add(prop);

            // The clean-filters behavior is an enum defaulting to `ResetFilters`. The flag below,
            // which decides whether the action is included, defaults to false.
            prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), @"\General\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            prop.DisplayName = "CleanFiltersActionBehavior";
            props.Add(prop);

            prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), @"\General\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            prop.DisplayName = "IncludeCleanFiltersAction";
            props.Add(prop);

            prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
            prop.DisplayName = "GenerateMessageQueueDisplayCode";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // The key is `UseNewPagination`, while the display name shown is "UsePaginationBar".
            // The two caption properties below have `PaginationBarVisibleResolver`.
            prop = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "", true);
            prop.DisplayName = "UsePaginationBar";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);

            // Caption defaults are HTML entity text, stored as strings.
            prop = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            prop.DisplayName = "Page Previous Caption";
            props.Add(prop);

            prop = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
            prop.DisplayName = "Page Next Caption";
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            props.Add(prop);

            prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
            props.Add(prop);

            prop = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            prop.DisplayName = "RowsPerPage";
            props.Add(prop);

            // An enum property defaulting to `FreezeColumnTitlesEnum.Runtime`.
            prop = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), @"\General\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            prop.DisplayName = "Freeze Column Titles";
            props.Add(prop);

            prop = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), @"\General\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            prop.DisplayName = "Horizontal Scroll";
            props.Add(prop);

            // This uses a six-argument constructor overload, unlike the five-argument calls around
            // it.
            prop = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            prop.DisplayName = "PersistSelectedRows";
            props.Add(prop);

            prop = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", @"CheckBox Column Class", "LanviRaCheckBoxColumn");
            prop.DisplayName = "CheckBox Column Class";
            props.Add(prop);

            prop = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            prop.DisplayName = "Check All Class";
            props.Add(prop);

            prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            prop.DisplayName = "Check All And Grid Container Class";
            props.Add(prop);

            // A grid-settings group: a flag with UX-dependent defaults, a label from
            // `GridSettingsLabelresolver`, and an expand symbol whose three candidate values come
            // through `UXConfigurationDefaultResolver`.
            prop = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            prop.DisplayName = "GenerateGridSettings";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            props.Add(prop);            

            prop = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            prop.DisplayName = "GridSettingsLabel";
            prop.Resolvers.Add(new GridSettingsLabelresolver());
            props.Add(prop);

            prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            prop.DisplayName = "GridSettingsExpandSymbol";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            props.Add(prop);

            // The default is assigned through `DefaultValue` after construction instead of through
            // the constructor. Several advanced-filter class names below use the same style.
            prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
            prop.DisplayName = "No Skip Responsive Sizes Default";
            prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            props.Add(prop);

            // Advanced-filter properties are all filed under `Grid\Advanced Filters`. The
            // start-state enum defaults to `OpenIfInUse` and has
            // `CollapsibleAdvancedFiltersStartStateVisibleResolver`.
            prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            prop.DisplayName = "Generate Collapsible Advanced Filters";
            props.Add(prop);

            prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            prop.DisplayName = "Collapsible Advanced Filters Start State";
            prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(prop);

            prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            prop.DisplayName = "Advanced Filters Title";
            props.Add(prop);

            prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            prop.DisplayName = "Advanced Filters Empty State Text";
            props.Add(prop);

            prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "Group_AdvancedFilters";
            props.Add(prop);

            prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            props.Add(prop);

            prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_AdvancedFilterRow";
            props.Add(prop);

            prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_FilterOptionCombo";
            props.Add(prop);

            prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(prop);

            prop = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(prop);

            // The add-filter image reference carries the same image-only settings inline, without
            // a resolver. The remove-filter image further down adds
            // `RemoveFilterActionImageDefaultResolver`.
            prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
            referenceSettings.DeclareReferences = (ReferenceType)1;
            referenceSettings.SelfExclude = true;
            referenceSettings.AllowNone = false;
            referenceSettings.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { referenceSettings };
            props.Add(prop);

            prop = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "LanviRaButton_FlatAction";
            props.Add(prop);

            prop = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(prop);

            // Both alternate-text properties get their own resolvers instead of constructor
            // defaults.
            prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            props.Add(prop);

            prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(prop);

            prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
            referenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
            referenceSettings.DeclareReferences = (ReferenceType)1;
            referenceSettings.SelfExclude = true;
            referenceSettings.AllowNone = false;
            referenceSettings.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { referenceSettings };
            prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            props.Add(prop);

            prop = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
            prop.DefaultValue = "Image_Action";
            props.Add(prop);

            prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(prop);

            prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
            prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            props.Add(prop);

            // `category` holds the shared path for the multiple-combo group and is reassigned for
            // the tags group. A property added with `category` between this line and that
            // reassignment lands in the multiple-combo group.
            category = @"Grid\Filters\MultipleFilters\MultipleCombo";

            prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), category, "", 3);
            prop.DisplayName = "Summary Max Visible Items";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), category, "", true);
            prop.DisplayName = "Allow Search In List";
            props.Add(prop);

            // The resolver is given three empty strings.
            prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), category, "");
            prop.DisplayName = "Search In List Invite Message";
            prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), category, "", true);
            prop.DisplayName = "Generate Clear Selection Action";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Caption";
            props.Add(prop);

            // An image reference restricted by `ImageRestriction`. Its key is referenced by name
            // from the alternate-text definition below, so the two strings must stay identical.
            prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), category, "", null);
            prop.DisplayName = "Clear Selection Action Image";
            ImageRestriction(prop);
            props.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Clear Selection Action Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Tooltip";
            props.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), category, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Alternate Text";
            // `ObjectReferenceNotNullVisibleResolver` receives the key of the image property
            // above. The link exists only through that string, so a rename there must be repeated
            // here.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), category, "", "&#x25BC");
            prop.DisplayName = "Expand Label Caption";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), category, "", "LanviRaTable_MultipleComboMainTable");
            prop.DisplayName = "Main Table Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleComboContainer");
            prop.DisplayName = "Table Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), category, "", "K2BT_MultipleComboFilterContainer");
            prop.DisplayName = "Table Filter Title Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), category, "", "LanviRaTextBlock_MultipleComboTitle");
            prop.DisplayName = "Combo Title Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), category, "", "LanviRaMultipleFilterListContainer");
            prop.DisplayName = "List Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), category, "", "LanviRa_FilterAttributeInCombo");
            prop.DisplayName = "List Filter Variable Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), category, "", "FreeStyleGrid_WPB");
            prop.DisplayName = "Grid Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), category, "", null);
            prop.DisplayName = "Table Items To Select Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), category, "", "AttributeInMultipleCombo_Filter");
            prop.DisplayName = "Label Item To Select Class";
            props.Add(prop);

            // From here, `category` points at the tags-collection group. Properties that belong to
            // the multiple-combo group must be added above this line.
            category = @"Grid\Filters\MultipleFilters\TagsCollection";

            prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), category, null, "K2BT_MultipleFilterSelect");
            prop.DisplayName = "Filter Invite Message";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), category, "", 2);
            prop.DisplayName = "Tags Columns";
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), category, null, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Caption";
            props.Add(prop);

            // The tag action images are restricted to images. Their alternate-text properties name
            // them by key through `ObjectReferenceNotNullVisibleResolver`, so the key strings must
            // match exactly.
            prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", null);
            prop.DisplayName = "Add Tag Action Image";
            ImageRestriction(prop);
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Add Tag Action Class";
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), category, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Tooltip";
            props.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), category, "");
            prop.DisplayName = "Add Tag Action AlternateText";
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), category, "", "");
            prop.DisplayName = "Remove Tag Action Caption";
            props.Add(prop);

            // Besides the image restriction, this reference gets `DefaultImageResolver`, which is
            // given its own name string.
            prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), category, "", "");
            prop.DisplayName = "Remove Tag Action Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new DefaultImageResolver("K2BActionTagRemove"));
            props.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), category, "", "LanviRaTagAction_Remove");
            prop.DisplayName = "Remove Tag Action Class";
            props.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action Tooltip";
            props.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), category, null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action AlternateText";
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), category, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            prop.DisplayName = "Table Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), category, "", null);
            prop.DisplayName = "Table Grid Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), category, "", "FreeStyleGrid");
            prop.DisplayName = "Grid Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), category, "", "LanviRaTagsCollectionContainer");
            prop.DisplayName = "Responsive Table Inside Grid Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), category, "", null);
            prop.DisplayName = "Table All Items Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), category, "", "LanviRaTable_FilterTag");
            prop.DisplayName = "Table Selected Items Container Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), category, "", "LanviRaAttribute_TagDescription");
            prop.DisplayName = "Selected Description Variable Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), category, "", "LanviRaAttribute_Invisible");
            prop.DisplayName = "Invisible Selected Value Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), category, "", "K2BT_TagsCollectionFilter_SelectContainer");
            prop.DisplayName = "Items To Select Class";
            props.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), category, "", "LanviRaAttribute_BorderlessFilter");
            prop.DisplayName = "Tags Variable Class";
            props.Add(prop);

            // The date-range filter group starts here, under `Grid\Filters\DateRangeFilters`.
            prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
            prop.DisplayName = "Use Date Range Filters In Grid Generation";
            props.Add(prop);            

            // The editor is named by a type-name string, not `typeof`, so a rename of that editor
            // type is not caught at compile time. The default comes from three language resources
            // through `LanguageStringResolver`.
            prop = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
            prop.DisplayName = "Default Semantic Date Ranges";
            prop.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese ));
            props.Add(prop);

            prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            prop.DisplayName = "Main Table Class";
            props.Add(prop);

            prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
            prop.DisplayName = "Manual Definition Table Class";
            props.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
            prop.DisplayName = "Separator Class";
            props.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
            prop.DisplayName = "Separator Text";
            props.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
            prop.DisplayName = "Manual Definition Option Text";
            props.Add(prop);

            // These manual-definition defaults are again expression text stored as strings,
            // "serverdate() - 30" and "servernow()".
            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            prop.DisplayName = "Manual Definition Default Date From";
            props.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            prop.DisplayName = "Manual Definition Default Date To";
            props.Add(prop);

            // Defaults to `OneField`. The long `Description` is set after construction.
            prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), @"Grid\Filters\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            prop.DisplayName = "Manual Input Type";
            prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            props.Add(prop);

            // Order-related flags under `Grid\Orders`. The third key is spelled
            // `ActivateSortablePropery` and must be read by that exact string; its display name
            // differs and it has `ActivateSortablePropertyVisibleResolver`.
            prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), @"Grid\Orders", "Generate sorting associated with column headers in the server.", true);
            prop.DisplayName = "GenerateColumnHeaderSortingInServer";
            props.Add(prop);

            prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            props.Add(prop);

            prop = new PropDefinition("ActivateSortablePropery", typeof(bool), @"Grid\Orders", "Activate the sortable property in grids generated using the pattern", false);
            prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
            prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            props.Add(prop);

            // Checkbox descriptions keep their keys exactly as written, including
            // `CheckBoxUnchedkedDescription`, because any reader must use the same string.
            prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(prop);

            prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(prop);

            // Each order-caption default is a message name. The `OtherType` pair reuses the
            // numeric ascending and character descending names.
            prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            props.Add(prop);

            prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(prop);

            prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            props.Add(prop);

            prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(prop);

            prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(prop);

            // Empty category and description strings; the value comes only through
            // `GenerateListProgramsResolver`.
            prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            prop.Resolvers.Add(new GenerateListProgramsResolver());
            props.Add(prop);

            // The default template wraps `&<varName>` between "%" literals. For `<attName>` = Name
            // and `<varName>` = Search, the text reads `Name like "%" + &Search + "%"`.
            prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            props.Add(prop);

            // The definition behind the instance `OverflowMenuPosition` accessor is added last
            // among the settings.
            props.Add(OverflowMenuPositionProperty.Instance.Definition);

            // `GetPropDefinition` must find `Name` and `Description` here, since the result is
            // used directly. `InvisibleResolver` is then added to both.
            props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            // The initial empty string is overwritten in both branches, so the method returns
            // either "SMOOTH" or "COMPATIBLE".
            string smoothUXValue = "";

            if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
                smoothUXValue = "SMOOTH";
            else
                smoothUXValue = "COMPATIBLE";

            return smoothUXValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute objectReferenceSettingsAttribute;
            objectReferenceSettingsAttribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Genexus.Common.ObjClass.Image });
            objectReferenceSettingsAttribute.DeclareReferences = (ReferenceType)1;
            objectReferenceSettingsAttribute.SelfExclude = true;
            objectReferenceSettingsAttribute.AllowNone = false;
            objectReferenceSettingsAttribute.AllowMissingObject = false;

            // Assigns a new one-element array, so any attributes set on the definition before this
            // call are replaced. Resolvers are a separate collection and are kept.
            definition.Attributes = new Attribute[] { objectReferenceSettingsAttribute };
        }
    }
}
