/*
 * Defines the stored object that holds pattern-wide settings, one per model, identified by a fixed
 * object GUID. Callers reach it three ways: Instance goes through the nested settings helper, Get
 * goes through a per-model cache whose Create runs Load, and Load reads or creates the object on
 * the design model. Load repairs the stored GUID and compares the saved ObjectVersion with the
 * assembly version. When the saved version is older, it raises GeneralSettingsVersionChanged,
 * whose static handler fills in the design system family for objects saved before 14.2.
 * OnBeforeSaveKBObject stamps the newer version on save, and ExtendObjectPropertyDefinition
 * declares the properties, defaults and resolvers that the accessors read by name.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions.IntentbasedNavigation;
using LanviRa.Resources;
using Artech.Architecture.Common.Descriptors;
using static Artech.Genexus.Common.Properties.MODEL;
using Artech.Architecture.Common.Events;
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Linq;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Runtime.InteropServices;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common.Entities
{
    /// <summary>
    /// SELDAZOGeneralSettings Object class.
    /// </summary>
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", ".inc", ObjectType = Artech.Architecture.Common.ObjectTypeFlags.Publicable | Artech.Architecture.Common.ObjectTypeFlags.ModuleAssociation | Artech.Architecture.Common.ObjectTypeFlags.Referenceable | Artech.Architecture.Common.ObjectTypeFlags.Enabled, ModuleAssociation = Artech.Architecture.Common.ModuleAssociation.External, Description = "Settings")]
    public class SELDAZOGeneralSettings : KBObject
    {
        // The shared Instance, its cache and the static DefaultUXConfiguration that callers use.
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache => instance;

        /// <summary>
        /// Static field initializers run in textual order, so this helper is built before
        /// _GeneralSettingsObjectGUID and CurrentVersion below get their values. That order is
        /// harmless only because settings reads the GUID inside its Get, never while it is being
        /// constructed. The same object is exposed as InstanceCache and backs Instance.
        /// </summary>
        static readonly settings instance = new settings();

        /// <summary>
        /// Reads the inherited Instance member of the settings helper; settings.Get at the bottom
        /// of the class is the override that finds, creates or repairs the object for a given
        /// model.
        /// </summary>
        public static SELDAZOGeneralSettings Instance { get { return instance.Instance; } }

        /// <summary>
        /// Getter and setter both act on the shared Instance. Values for other models must be read
        /// from the object returned by GetSELDAZOGeneralSettings.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            // Both accessors go through DefaultUxConfigurationProperty with Instance as the
            // target, so each access resolves Instance again rather than holding on to one object
            // here.
            get { return DefaultUxConfigurationProperty.Instance.GetValue(Instance); }
            // The write lands on whichever object Instance returns at that moment; nothing on this
            // line saves it.
            set { DefaultUxConfigurationProperty.Instance.SetValue(Instance, value); }
        }

        /// <summary>
        /// Fixed identity of the single settings object in each model. The constructor assigns it,
        /// LoadByGuid and settings.Get look objects up by it, and both Load and settings.Get reset
        /// a differing Guid on the objects they load.
        /// </summary>
        public static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// The AssemblyVersion of this assembly, taken from its name and not from the informational
        /// version. Load compares the stored ObjectVersion against it and OnBeforeSaveKBObject
        /// stamps it. As a result, each Load of an object last saved by an older build raises
        /// GeneralSettingsVersionChanged until a save stamps the newer version.
        /// </summary>
        private static readonly Version CurrentVersion =
            System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Per-model cache behind Get. Its Create calls Load, it sets ResetWhenObjectSaved to true,
        /// and ResetCache clears its entry on request.
        /// </summary>
        private static readonly GeneralSettingsCache SettingsCache = new GeneralSettingsCache();

        private static readonly Version Version14_2 = new Version("14.2");

        /// <summary>
        /// Raised from Load, with a null sender, when a writable settings object's stored
        /// ObjectVersion is below CurrentVersion. Handlers run in subscription order, and the
        /// static constructor attaches the built-in handler first, so every later subscriber sees
        /// the object after that handler has run.
        /// </summary>
        public static event EventHandler<GeneralSettingsVersionChangedEventArgs> GeneralSettingsVersionChanged;

        static SELDAZOGeneralSettings()
        {
            // The static constructor runs before any static member or constructor of the class is
            // used, so the migration handler is attached before Load can raise the event or any
            // other code can add its own handler.
            GeneralSettingsVersionChanged += GeneralSettingsVersionChangedHandler;
        }

        /// <summary>
        /// Creates an unsaved settings object in the given model. The base receives the type GUID
        /// from the Guid attribute on the class, which is separate from the per-object GUID
        /// assigned below.
        /// </summary>
        public SELDAZOGeneralSettings(KBModel model)
            : base(model, typeof(SELDAZOGeneralSettings).GUID)
        {
            Name = "SELDAZOGeneralSettings";
            // Each new object gets the fixed object GUID so that LoadByGuid and settings.Get can
            // find it once it is saved.
            Guid = _GeneralSettingsObjectGUID;
        }

        /// <summary>
        /// True only when the model passed in already holds an object with the fixed GUID that is
        /// of this type. Unlike Load, it checks that model rather than the design model, and it
        /// never creates anything.
        /// </summary>
        public static bool IsSaved(KBModel model)
        {
            return LoadByGuid(model) != null;
        }

        private static SELDAZOGeneralSettings LoadByGuid(KBModel model)
        {
            // The as cast turns both cases into null: no object under this GUID, and an object of
            // another type under this GUID. Load treats null as missing and creates a new object.
            return model.GetKBObjectFromGUID(_GeneralSettingsObjectGUID) as SELDAZOGeneralSettings;
        }

        /// <summary>
        /// Returns the settings object of the model's KB, always taken from the design model
        /// whatever model is passed. A missing object is created and seeded. An existing writable
        /// object gets its GUID repaired and may trigger the version-upgrade event. Read-only
        /// objects are returned as found.
        /// </summary>
        public static SELDAZOGeneralSettings Load(KBModel model)
        {
            // The installation-status check a few lines below still reads the model passed in, not
            // this design model.
            var designModel = model.KB.DesignModel; // always write on design model.
            var settings = LoadByGuid(designModel);
            // When nothing is stored yet, the new object's design system family is seeded from the
            // design model's web form defaults. The object is then saved only if it is writable
            // and the passed model's installation status is Active. Otherwise an unsaved object is
            // returned, IsSaved stays false and the next Load creates one again.
            if (settings == null)
            {
                settings = new SELDAZOGeneralSettings(designModel);

                // Example: with ResponsiveWebDesign defaults and at least one of the listed flat
                // themes present, the family becomes SELDAZOFlat. With ResponsiveWebDesign but
                // none of those themes, the else-if below also fails and the family stays at its
                // property default. Any stops at the first theme that Theme.Get finds.
                if (WebFormDefaultsProperty.Instance.GetValue(designModel) == WebFormDefaults_Enum.ResponsiveWebDesign
                    && LanviRa.Utils.Constants.DefaultThemes.FlatThemes.Any(tn => Artech.Genexus.Common.Objects.Theme.Get(designModel, tn) != null))
                {
                    DesignSystemFamilyProperty.Instance.SetValue(settings, DesignSystemFamily.SELDAZOFlat);
                }
                else if (WebFormDefaultsProperty.Instance.GetValue(designModel) == WebFormDefaults_Enum.PreviousVersionsCompatible)
                {
                    // PreviousVersionsCompatible web forms set the family to Legacy; any other web
                    // form default reaching this point leaves DesignSystemFamily untouched.
                    DesignSystemFamilyProperty.Instance.SetValue(settings, DesignSystemFamily.Legacy);
                }
                //As the LanviRaGeneralSettings object is not defined, but a new object was created through the get properties by default, we have to save the changes:
                if (!settings.IsReadOnly && LanviRaInstallationStatusProperty.Instance.GetValue(model) == LanviRaStatus.Active)
                    settings.Save();

            }
            else
            {
                // Read-only objects skip both the GUID repair and the version check, so no upgrade
                // event fires for them and they are returned exactly as loaded.
                if (!settings.IsReadOnly)
                {
                    // The object was found through the fixed GUID, yet its Guid property is
                    // compared again; a differing value is overwritten and saved so that the
                    // property matches the GUID used for lookups.
                    if (!settings.Guid.Equals(_GeneralSettingsObjectGUID))
                    {
                        settings.Guid = _GeneralSettingsObjectGUID;
                        // Saved with ForceSave set in the save preferences, unlike the plain Save
                        // used for a freshly created object.
                        settings.Save(new Artech.Architecture.Common.Objects.KBObjectSavePreferences() { ForceSave = true });

                    }
                    // ObjectVersion holds the assembly version stamped by OnBeforeSaveKBObject on
                    // the last save that raised it.
                    var existingVersion = ObjectVersionProperty.Instance.GetValue(settings);
                    if (existingVersion < CurrentVersion)
                    {
                        // Load does not save after raising the event. The built-in handler only
                        // changes the object and sets Dirty, so its change persists only when
                        // something later saves the object. Until then, each Load of this object
                        // raises the event again, because ObjectVersion is still the old value.
                        GeneralSettingsVersionChanged?.Invoke(null, new GeneralSettingsVersionChangedEventArgs(settings, existingVersion, CurrentVersion));
                    }
                }
            }

            return settings;
        }        

        /// <summary>
        /// Cached access to the settings. GeneralSettingsCache.Create is wired to Load, so a value
        /// produced by the cache comes from the same find-or-create path, with its design-model
        /// rule and version check.
        /// </summary>
        public static SELDAZOGeneralSettings Get(KBModel model)
        {
            return SettingsCache.GetValue(model);
        }

        /// <summary>
        /// Only drops the cache entry for this model; the stored settings object itself is not
        /// touched or saved.
        /// </summary>
        public static void ResetCache(KBModel model)
        {
            SettingsCache.Reset(model);
        }

        protected override void OnBeforeSaveKBObject(KBObjectEventArgs args)
        {
            base.OnBeforeSaveKBObject(args);

            if (ObjectVersionProperty.Instance.GetValue(args.KBObject) < CurrentVersion)
            {
                // Stamping on each save that crosses a version is what stops Load from raising
                // GeneralSettingsVersionChanged for the same object once it has been saved by the
                // current build.
                ObjectVersionProperty.Instance.SetValue(args.KBObject, CurrentVersion);
                
            }
        }

        /// <summary>
        /// Payload of GeneralSettingsVersionChanged: the loaded object, the version it was last
        /// saved with and the assembly version now running. The fields are readonly, so handlers
        /// can change the object but cannot replace the reported versions.
        /// </summary>
        public class GeneralSettingsVersionChangedEventArgs : EventArgs
        {
            public readonly SELDAZOGeneralSettings GeneralSettings;
            /// <summary>
            /// When raised by Load, FromVersion is the stored ObjectVersion and is always lower
            /// than ToVersion.
            /// </summary>
            public readonly Version FromVersion;
            public readonly Version ToVersion;

            public GeneralSettingsVersionChangedEventArgs(SELDAZOGeneralSettings generalSettings, Version fromVersion, Version toVersion)
            {
                GeneralSettings = generalSettings;
                FromVersion = fromVersion;
                ToVersion = toVersion;
            }
        }

        /// <summary>
        /// Cache of loaded settings per model. Only the key, the reset flag and Create are defined
        /// here; storage and lookup come from CacheInModelProperty.
        /// </summary>
        private class GeneralSettingsCache : CacheInModelProperty<SELDAZOGeneralSettings>
        {
            public override string CacheKey => "LanviRaGeneralSettings";

            public override bool ResetWhenObjectSaved => true;

            public override SELDAZOGeneralSettings Create(KBModel model)
            {
                // Delegates to Load. A cache fill can therefore create and save a brand-new
                // settings object on the design model, and it can raise
                // GeneralSettingsVersionChanged.
                return Load(model);
            }
        }
        private static void GeneralSettingsVersionChangedHandler(object sender, GeneralSettingsVersionChangedEventArgs e)
        {
            if (e.FromVersion < Version14_2)
            {
                // A family that IsDefault does not report as default is kept as stored; only the
                // default one is replaced.
                if (DesignSystemFamilyProperty.Instance.IsDefault(e.GeneralSettings))
                {
                    // Unlike the seeding in Load, which also needs a flat theme to exist, this
                    // path picks SELDAZOFlat from responsiveness alone via
                    // WebFormDefaultsProperty.IsResponsive.
                    DesignSystemFamilyProperty.Instance.SetValue(e.GeneralSettings, WebFormDefaultsProperty.IsResponsive(e.GeneralSettings.Model) ? DesignSystemFamily.SELDAZOFlat : DesignSystemFamily.Legacy);
                    // Neither this handler nor Load saves the object, so the Dirty flag is what
                    // carries the new family to whichever save happens later.
                    e.GeneralSettings.Dirty = true;
                }
            }

        }

        /// <summary>
        /// The family stored here is the key that the DesignSystemFamilyBasedDefaultResolver maps
        /// in ExtendObjectPropertyDefinition are indexed by.
        /// </summary>
        public DesignSystemFamily DesignSystemFamily
        {
            get { return DesignSystemFamilyProperty.Instance.GetValue(this); }
            set { DesignSystemFamilyProperty.Instance.SetValue(this, value); }
        }

        /// <summary>
        /// The stored property is a string named TransactionDescriptionsLayout, not this member's
        /// name. The setter writes the enum member's name and the getter converts the string back,
        /// so renaming a DescriptionLayoutValue member would stop stored values and the
        /// BasicValuesResolver list from matching it. Example: setting Top stores "Top".
        /// </summary>
        public DescriptionLayoutValue TransactionDescriptionLayout
        {
            set { SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
            get { return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(GetPropertyValue("TransactionDescriptionsLayout"), "TransactionDescriptionsLayout"); }
        }

        /// <summary>
        /// Uses the same string-backed scheme as TransactionDescriptionLayout, under the stored
        /// name FiltersDescriptionsLayout.
        /// </summary>
        public DescriptionLayoutValue FilterDescriptionLayout
        {
            set { SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
            get { return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(GetPropertyValue("FiltersDescriptionsLayout"), "FiltersDescriptionsLayout"); }
        }

        /// <summary>
        /// Stored as a typed bool under the same name as this member; its definition below gives
        /// true as the constructor default.
        /// </summary>
        public bool IncludeGenericFilter
        {
            set { SetPropertyValue("IncludeGenericFilter", value); }
            get { return GetPropertyValue<bool>("IncludeGenericFilter"); }
        }


        /// <summary>
        /// //Gets or sets GridActionsVisibility Mechanism
        /// </summary>
        public GridActionsVisibility GridActionsVisibility
        {
            // Written and read under the literal key GridActionsVisibility. That key must match
            // the definition below, which has a null default and carries
            // GridActionsVisibilityResolver.
            set { SetPropertyValue("GridActionsVisibility", value); }
            get { return GetPropertyValue<GridActionsVisibility>("GridActionsVisibility"); }
        }

        /// <summary>
        /// //Gets or sets Overflow menu position 
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            // Reads and writes through OverflowMenuPositionProperty, whose definition is added
            // near the end of ExtendObjectPropertyDefinition.
            get { return OverflowMenuPositionProperty.Instance.GetValue(this); }
            set { OverflowMenuPositionProperty.Instance.SetValue(this, value); }
        }

        /// <summary>
        /// Gets or sets weather to Generate Grid Setting or not
        /// </summary>
        public bool GenerateGridSettings
        {
            // Bool under the key GenerateGridSettings. Its definition in the grid settings section
            // has true as the constructor default and a family map of SELDAZOFlat true and Legacy
            // false.
            get { return GetPropertyValue<bool>("GenerateGridSettings"); }
            set { SetPropertyValue("GenerateGridSettings", value); }
        }

        /// <summary>
        /// Gets or sets to Generate Record Count Textblock
        /// </summary>
        public bool GenerateRecordCountTextblock
        {
            // Uses the shared PropertyName constant, the same one the definition below is built
            // from, so the key cannot drift between this accessor and its definition.
            get { return GetPropertyValue<bool>(Jalnora.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty.PropertyName); }
            set { SetPropertyValue(Jalnora.SELDAZO.Common.PropertyDefinitions.GenerateRecordCountTextblockProperty.PropertyName, value); }
        }

        /// <summary>
        /// //Gets or sets  Generate Panel Titles
        /// </summary>
        public bool GeneratePanelTitles
        {
            // Goes through GeneratePanelTitlesProperty, the first definition that
            // ExtendObjectPropertyDefinition adds.
            get { return GeneratePanelTitlesProperty.Instance.GetValue(this); }
            set { GeneratePanelTitlesProperty.Instance.SetValue(this, value); }
        }

        /// <summary>
        /// Gets the collapsible open image.
        /// </summary>
        public KBObjectReference CollapsibleOpenImage
        {
            // Read-only here. The value is an Image reference limited by ImageRestriction, and its
            // definition carries an ImageResolver built with a default image name.
            get { return GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
        }

        /// <summary>
        /// Gets the collapsible collapse image.
        /// </summary>
        public KBObjectReference CollapsibleCollapseImage
        {
            // Same image rules as CollapsibleOpenImage, with a different image name passed to its
            // ImageResolver.
            get { return GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
        }

        /// <summary>
        /// Gets or sets the component container collapsed class.
        /// </summary>
        public string ComponentContainerCollapsedClass
        {
            // Plain string stored under its own name; the definition supplies a default class
            // name.
            get { return GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
            set { SetPropertyValue("ComponentContainerCollapsedClass", value); }
        }

        /// <summary>
        /// Gets or sets the component container class.
        /// </summary>
        public string ComponentContainerClass
        {
            get { return GetPropertyValue<string>("ComponentContainerClass"); }
            set { SetPropertyValue("ComponentContainerClass", value); }
        }

        /// <summary>
        /// Gets or sets the component icon class.
        /// </summary>
        public string ComponentIconClass
        {
            get { return GetPropertyValue<string>("ComponentIconClass"); }
            set { SetPropertyValue("ComponentIconClass", value); }
        }

        /// <summary>
        /// Property to get the component user control
        /// </summary>
        public KBObjectReference ComponentUserControl
        {
            // Read-only; ComponentUserControlName below turns this reference into a full qualified
            // name.
            get { return ComponentUserControlProperty.Instance.GetValue(this); }
        }

        /// <summary>
        /// Property to get the combo selector caption
        /// </summary>
        public string ComboSelectorCaption
        {
            get { return ComboSelectorCaptionProperty.Instance.GetValue(this); }
            set { ComboSelectorCaptionProperty.Instance.SetValue(this, value); }
        }

        /// <summary>
        /// Property to get the user control name
        /// </summary>
        public string ComponentUserControlName
        {
            // Computed on each read from ComponentUserControl, qualified against this object's own
            // model; nothing is cached.
            get { return ComponentUserControl.GetFullQualifiedName(this.Model); }
        }

        /// <summary>
        /// Property to get the paging bar user control
        /// </summary>
        public KBObjectReference PagingBarUserControl
        {
            // Read-only; its definition comes from PagingBarUserControlProperty and is added near
            // the end of ExtendObjectPropertyDefinition.
            get { return PagingBarUserControlProperty.Instance.GetValue(this); }
        }

        /// <summary>
        /// Parses the assembly's informational version into a Version. Index 0 is read directly, so
        /// the attribute must be present. Its text must be two to four dotted numbers, because the
        /// Version constructor throws on any other form, for example one with a text suffix. It
        /// differs from CurrentVersion, which uses the AssemblyVersion.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            var attribute =
                typeof(SELDAZOGeneralSettings).Assembly
                    .GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as
                    System.Reflection.AssemblyInformationalVersionAttribute;
            var version = new Version(attribute.InformationalVersion);
            return version;
        }

        /// <summary>
        /// Maps the WebUserExperience property to a text flag: Smooth gives "SMOOTH", and every
        /// other enum value gives "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            return GetPropertyValue<Artech.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Artech.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth ? "SMOOTH" : "COMPATIBLE";
        }

        /// <summary>
        /// Compares against the exact string that GetSmoothUXValue returns, so both must change
        /// together.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Replaces the definition's whole Attributes array with one reference setting. The setting
        /// allows only Image objects, declared as a self reference with self-exclusion, and allows
        /// neither a none choice nor a missing object. Any attributes set earlier on the definition
        /// are discarded.
        /// </summary>
        public void ImageRestriction(PropDefinition definition)
        {
            var refSetting = new KBObjectReferenceSettingsAttribute(ObjClass.Image)
            {
                DeclareReferences = Artech.Udm.Framework.References.ReferenceType.Self,
                SelfExclude = true,
                AllowNone = false,
                AllowMissingObject = false
            };
            definition.Attributes = new System.Attribute[] { refSetting };
        }

        /// <summary>
        /// Runs the base first, because the Name and Description definitions looked up near the end
        /// must already be in props by then. It then adds each setting with its category path,
        /// description, default and resolvers. The string names used here are the keys that the
        /// typed accessors above read, so renaming a definition requires renaming the matching key.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(Artech.Common.Properties.PropertiesDefinition props)
        {
            base.ExtendObjectPropertyDefinition(props);

            // Reuses the shared definition object and sets its Description from the resource class
            // before adding it.
            var propDefinition = GeneratePanelTitlesProperty.PropertyDefinition;
            propDefinition.Description = Messages.GeneratePanelTitlesPropertyDescription;
            props.Add(propDefinition);
            
            // Built with a null category and the property name in the description position, with
            // false as the default.
            propDefinition = new PropDefinition(GenerateRecordCountTextblockProperty.PropertyName, typeof(bool), null, GenerateRecordCountTextblockProperty.PropertyName, false) { Description = Messages.GenerateRecordCountTextblockPropertyDescription };
            props.Add(propDefinition);

            // Has no constructor default (null); GridActionsVisibilityResolver is attached before
            // the definition is added.
            propDefinition = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            propDefinition.Resolvers.Add(new GridActionsVisibilityResolver());
            propDefinition.Description = Messages.GridActionsVisibilityPropertyDescription;
            props.Add(propDefinition);

            // GenerateGridRowSettingsSlot and the autolinks flag below both default to true in the
            // Transaction group.
            propDefinition = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            props.Add(propDefinition);


            // The DisplayName differs from the stored name; code reading the value must use
            // GenerateAutoLinksInTransaction as the key.
            propDefinition = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true) { DisplayName = "Generate Autolinks In Transactions" };
            props.Add(propDefinition);


            // Declared as a string with StandardValuesConverter and a BasicValuesResolver offering
            // Left and Top. It has no constructor default, so the family map below is the only
            // source of a default.
            propDefinition = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout") { DisplayName = "Descriptions Layout", ConverterTypeName = typeof(Artech.Common.Properties.StandardValuesConverter).AssemblyQualifiedName };
            // The values are enum member names from ToString, which is exactly what the
            // TransactionDescriptionLayout setter stores.
            propDefinition.Resolvers.Add(new BasicValuesResolver(DescriptionLayoutValue.Left.ToString(),
                                                                 DescriptionLayoutValue.Top.ToString()));
            // Maps Bootstrap to Top and Legacy to Left; SELDAZOFlat has no entry in this map.
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<DesignSystemFamily, string>
                {
                    { DesignSystemFamily.Bootstrap, DescriptionLayoutValue.Top.ToString() },
                    { DesignSystemFamily.Legacy, DescriptionLayoutValue.Left.ToString() },
                }));
            props.Add(propDefinition);

            // Has an empty description and a null default; ImageRestriction replaces the
            // Attributes with the Image reference rules before the resolver is attached.
            propDefinition = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null) { DisplayName = "Collapsible Component Open Image" };
            ImageRestriction(propDefinition);
            propDefinition.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null) { DisplayName = "Collapsible Component Collapse Image" };
            ImageRestriction(propDefinition);
            propDefinition.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            props.Add(propDefinition);

            // Default class names for the collapsible component's icon and containers; the string
            // accessors above read them by these names.
            propDefinition = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon") { DisplayName = "Component Icon Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer") { DisplayName = "Component Container Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer") { DisplayName = "Component Container Collapsed Class" };
            props.Add(propDefinition);

            // The Date and the DateTime filter flags below both default to true.
            propDefinition = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true) { DisplayName = "Generate Date Filters" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true) { DisplayName = "Generate DateTime Filters" };
            props.Add(propDefinition);

            // The language strings are passed in Spanish, English, Portuguese order, the same
            // order as the date-range resources further down. LabelDateFrom has an empty
            // description and no default of its own.
            propDefinition = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "") { DisplayName = "Label Date From" };
            propDefinition.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            props.Add(propDefinition);

            // Here the text "Label Date To" sits in the description position; as with
            // LabelDateFrom, the value comes only through the resolver.
            propDefinition = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To") { DisplayName = "Label Date To" };
            propDefinition.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            props.Add(propDefinition);

            // These defaults are expression texts kept as plain strings; nothing here evaluates
            // them.
            propDefinition = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30") { DisplayName = "Default Date From" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()") { DisplayName = "Default Date To" };
            props.Add(propDefinition);

            // Defaults to "Right"; the BasicValuesResolver lists Right and Bottom.
            propDefinition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right") { DisplayName = "Search Button Layout", ConverterTypeName = typeof(Artech.Common.Properties.StandardValuesConverter).AssemblyQualifiedName };
            propDefinition.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
            props.Add(propDefinition);

            // The default is a condition template in which <attName> and <varName> are kept as
            // literal placeholder text; GenericFilterStringSearchTemplate near the end uses the
            // same placeholders.
            propDefinition = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>") { DisplayName = "String Search" };
            props.Add(propDefinition);

            // Filter counterpart of TransactionDescriptionsLayout, with the same value list and
            // family map; FilterDescriptionLayout reads it.
            propDefinition = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout") { DisplayName = "Descriptions Layout", ConverterTypeName = typeof(Artech.Common.Properties.StandardValuesConverter).AssemblyQualifiedName };
            propDefinition.Resolvers.Add(new BasicValuesResolver(DescriptionLayoutValue.Left.ToString(),
                                                                 DescriptionLayoutValue.Top.ToString()));
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(
                new Dictionary<DesignSystemFamily, string>
                {
                    { DesignSystemFamily.Bootstrap, DescriptionLayoutValue.Top.ToString() },
                    { DesignSystemFamily.Legacy, DescriptionLayoutValue.Left.ToString() },
                }));
            props.Add(propDefinition);

            // A Procedure reference that, unlike the image references, declares no references and
            // allows none. It has a null default and carries DefaultSummaryGeneratorResolver.
            propDefinition = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null) { DisplayName = "Default Summary Generator", Attributes = new System.Attribute[] { new Artech.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(ObjClass.Procedure) { DeclareReferences = Artech.Udm.Framework.References.ReferenceType.None, AllowNone = true, AllowMissingObject = false } } };
            propDefinition.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            props.Add(propDefinition);

            // Enum-typed, defaulting to Tags.
            propDefinition = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            props.Add(propDefinition);

            // Message defaults in this group are identifier strings stored exactly as given.
            propDefinition = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState") { DisplayName = "Filter Summary Empty State Message" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true) { DisplayName = "Include Generic Filter" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage") { DisplayName = "Generic Filter Invite Message" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel") { DisplayName = "Generic Filter Report Label" };
            props.Add(propDefinition);
            //*** Responsive ***
            props.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            // A bool defaulting to true under the Theme category. The shared ResponsiveWebTheme
            // definition is added just before it, and the shared design system family definition
            // just after.
            propDefinition = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true) { DisplayName = "Set Object Theme" };
            props.Add(propDefinition);
            //*** Flat ***
            props.Add(DesignSystemFamilyProperty.PropertyDefinition);

            // Has no default argument and carries DefaultWebUserExperienceResolver.
            // GetSmoothUXValue reads this property as WebUserExperience_Enum.
            propDefinition = new PropDefinition("WebUserExperience", typeof(Artech.Genexus.Common.Properties.WBP.WebUserExperience_Enum), "\\General\\UX", "") { DisplayName = "Web User Experience" };
            propDefinition.Resolvers.Add(new DefaultWebUserExperienceResolver());
            props.Add(propDefinition);

            // Defaults to true and carries InvisibleResolver, the same resolver attached near the
            // end to Name and Description.
            propDefinition = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true) { DisplayName = "Use contextual title for descriptions" };
            propDefinition.Resolvers.Add(new InvisibleResolver());
            props.Add(propDefinition);

            propDefinition = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy") { DisplayName = "OrderedBy" };
            props.Add(propDefinition);

            // The grid and the freestyle level header tooltips use the same three language
            // strings.
            propDefinition = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null) { DisplayName = "GridLevelHeaderTitle" };
            propDefinition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null) { DisplayName = "FreeStyleLevelHeaderTitle" };
            propDefinition.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            props.Add(propDefinition);

            // Image reference with the same rules that ImageRestriction applies, written inline
            // here, plus DefaultSelectActionInComboImageResolver.
            propDefinition = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions") { DisplayName = "SelectActionInComboImage", Attributes = new System.Attribute[] { new Artech.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(ObjClass.Image) { DeclareReferences = Artech.Udm.Framework.References.ReferenceType.Self, SelfExclude = true, AllowNone = false, AllowMissingObject = false } } };
            propDefinition.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            props.Add(propDefinition);

            propDefinition = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip") { DisplayName = "SelectActionInComboTooltip" };
            props.Add(propDefinition);

            // The constructor default is false, while the family map gives false for SELDAZOFlat
            // and true for Legacy.
            propDefinition = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false) { DisplayName = "Add Start/End Captions In Combo Actions" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.SELDAZOFlat, false }, { DesignSystemFamily.Legacy, true } }));
            props.Add(propDefinition);

            // A string choice between OnlyVisibleRows and AllSelectedRows, defaulting to
            // AllSelectedRows.
            propDefinition = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows") { DisplayName = "RowSelectionScope", ConverterTypeName = typeof(Artech.Common.Properties.StandardValuesConverter).AssemblyQualifiedName };
            propDefinition.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError") { DisplayName = "ErrorMoreThanOneRowSelected" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError") { DisplayName = "ErrorNoneRowsSelected" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true) { DisplayName = "Default Action Refresh Grid Value" };
            props.Add(propDefinition);
            // This default keeps its surrounding double quotes as part of the stored string,
            // unlike the neighbouring message defaults.
            propDefinition = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"") { DisplayName = "ConfirmMessage" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk") { DisplayName = "ConfirmOK" };
            props.Add(propDefinition);

            // Has a null default; the class comes from the family map, which covers SELDAZOFlat
            // and Legacy.
            propDefinition = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null) { DisplayName = "ConfirmOKClass" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.SELDAZOFlat, "LanviRaButton_MainAction_Confirm" }, { DesignSystemFamily.Legacy, "Button_Confirm" } }));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel") { DisplayName = "ConfirmCancel" };
            props.Add(propDefinition);

            // This map covers all three families: Bootstrap, SELDAZOFlat and Legacy.
            propDefinition = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null) { DisplayName = "ConfirmCancelClass" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string> { { DesignSystemFamily.Bootstrap, "Button_Standard" }, { DesignSystemFamily.SELDAZOFlat, "LanviRaButton_GreyAction" }, { DesignSystemFamily.Legacy, "Button_Confirm" } }));
            props.Add(propDefinition);

            // Bool defaulting to true, with no DisplayName set.
            propDefinition = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            props.Add(propDefinition);

            // Integer defaults: 430 for the height and 650 for the width below.
            propDefinition = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430) { DisplayName = "PopUpHeight" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650) { DisplayName = "PopUpWidth" };
            props.Add(propDefinition);

            // The constructor default is false; the map gives true for SELDAZOFlat and false for
            // Legacy.
            propDefinition = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false) { DisplayName = "Hide Search Button" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.SELDAZOFlat, true }, { DesignSystemFamily.Legacy, false } }));
            props.Add(propDefinition);

            // The constructor default is true; the map keeps true for SELDAZOFlat and gives false
            // for Legacy.
            propDefinition = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true) { DisplayName = "Execute Combo Action On Click" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.SELDAZOFlat, true }, { DesignSystemFamily.Legacy, false } }));
            props.Add(propDefinition);

            // Integer width defaulting to 20.
            propDefinition = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20) { DisplayName = "ImageActionColumnWidth" };
            props.Add(propDefinition);

            // Both security flags, this one and the next, default to true.
            propDefinition = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true) { DisplayName = "SetPermissionPrefixInAllObjects" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true) { DisplayName = "EntitySecurityNameAsPermissionPrefix" };
            props.Add(propDefinition);

            // The definition is owned by AllowRuntimeColumnReorderSettingsProperty and added as it
            // is.
            props.Add(AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            //*** Grid 
            propDefinition = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true) { DisplayName = "UseBaseTrn" };
            // UseBaseTrn defaults to true.
            props.Add(propDefinition);

            propDefinition = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound") { DisplayName = "NoResultsLabel" };
            props.Add(propDefinition);

            // The description of RecordCountCaption comes from the resource class rather than from
            // literal text.
            props.Add(new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption") { DisplayName = "RecordCountCaption" });
            // The default is one comma-separated string holding ten class names.
            props.Add(new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow") { DisplayName = "AvailableConditionalClasses" });
            // The constructor default is true; the map gives true for SELDAZOFlat and false for
            // Legacy.
            propDefinition = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true) { DisplayName = "ShowActionsOnlyIfAvailable" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.SELDAZOFlat, true }, { DesignSystemFamily.Legacy, false } }));
            props.Add(propDefinition);
            // UseGenexusPaging defaults to false.
            props.Add(new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false) { DisplayName = "UseGenexusPaging" });

            // A DataSelector reference with self declaration and self-exclusion that allows
            // neither none nor a missing object. It has no default argument and no resolver.
            propDefinition = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters") { DisplayName = "UniversalDefaultDataSelector", Attributes = new System.Attribute[] { new Artech.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(ObjClass.DataSelector) { DeclareReferences = Artech.Udm.Framework.References.ReferenceType.Self, SelfExclude = true, AllowNone = false, AllowMissingObject = false } } };
            props.Add(propDefinition);

            // Enum default of ResetFilters; the companion IncludeCleanFiltersAction defaults to
            // false.
            propDefinition = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters) { DisplayName = "CleanFiltersActionBehavior" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false) { DisplayName = "IncludeCleanFiltersAction" };
            props.Add(propDefinition);

            // The constructor default is true; the map gives true for SELDAZOFlat and false for
            // Legacy.
            propDefinition = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true) { DisplayName = "GenerateMessageQueueDisplayCode" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.SELDAZOFlat, true }, { DesignSystemFamily.Legacy, false } }));
            props.Add(propDefinition);

            // Stored as UseNewPagination but shown as UsePaginationBar. The constructor default is
            // true, and the map gives true for SELDAZOFlat and false for Legacy.
            propDefinition = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true) { DisplayName = "UsePaginationBar" };
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool> { { DesignSystemFamily.SELDAZOFlat, true }, { DesignSystemFamily.Legacy, false } }));
            props.Add(propDefinition);

            // PageLastCaption, whose display name is "Page Previous Caption", and PageNextCaption
            // both carry PaginationBarVisibleResolver. Their defaults are HTML entity texts stored
            // as given.
            propDefinition = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;") { DisplayName = "Page Previous Caption" };
            propDefinition.Resolvers.Add(new PaginationBarVisibleResolver());
            props.Add(propDefinition);

            propDefinition = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;") { DisplayName = "Page Next Caption" };
            propDefinition.Resolvers.Add(new PaginationBarVisibleResolver());
            props.Add(propDefinition);

            propDefinition = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true) { };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage") { DisplayName = "RowsPerPage" };
            props.Add(propDefinition);

            // Enum default of Runtime; the description text records the Never fallback used when
            // grid settings are not generated.
            props.Add(new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime) { DisplayName = "Freeze Column Titles" });
            // HorizontalScroll defaults to Unset.
            props.Add(new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset) { DisplayName = "Horizontal Scroll" });

            // Uses the six-argument constructor, with the text in two positions and true as the
            // last argument. DisplayName is assigned afterwards rather than in an initializer.
            propDefinition = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            propDefinition.DisplayName = "PersistSelectedRows";
            props.Add(propDefinition);

            // Default class names for the checkbox column, the check-all control and their shared
            // container.
            propDefinition = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            propDefinition.DisplayName = "CheckBox Column Class";
            props.Add(propDefinition);

            propDefinition = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            propDefinition.DisplayName = "Check All Class";
            props.Add(propDefinition);

            propDefinition = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            propDefinition.DisplayName = "Check All And Grid Container Class";
            props.Add(propDefinition);

            //*** Begin grid settings

            propDefinition = new PropDefinition("GenerateGridSettings", typeof(bool), @"\General\Grid\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            // The category above is a verbatim string, so @"\General\Grid\GridSettings" equals the
            // escaped form "\\General\\Grid\\GridSettings" used elsewhere. The constructor default
            // is true; the map gives true for SELDAZOFlat and false for Legacy.
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<bool>(new Dictionary<DesignSystemFamily, bool>
            {
                {DesignSystemFamily.SELDAZOFlat, true},
                {DesignSystemFamily.Legacy, false}
            }));
            propDefinition.DisplayName = "GenerateGridSettings";
            props.Add(propDefinition);

            // Has no default argument; GridSettingsLabelresolver is attached.
            propDefinition = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", "Title used in grid settings generation");
            propDefinition.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.DisplayName = "GridSettingsLabel";
            props.Add(propDefinition);

            propDefinition = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", "Symbol representing Grid Settings expanding");
            // Bootstrap and Legacy map to empty strings, and SELDAZOFlat maps to an HTML entity
            // text.
            propDefinition.Resolvers.Add(new DesignSystemFamilyBasedDefaultResolver<string>(new Dictionary<DesignSystemFamily, string>
            {
                {DesignSystemFamily.Bootstrap, "" },
                {DesignSystemFamily.SELDAZOFlat, "&#x25BC;"},
                {DesignSystemFamily.Legacy, ""}
            }));
            propDefinition.DisplayName = "GridSettingsExpandSymbol";
            props.Add(propDefinition);

            //*** End grid settings

            propDefinition = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "")
            {
                DisplayName = "No Skip Responsive Sizes Default",
                DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields
            };
            // Here the default AlignFields is set through the DefaultValue initializer instead of
            // a constructor argument. The category sits at the root, outside General.
            props.Add(propDefinition);

            // The advanced-filter group lives under Grid rather than General; collapsible
            // generation defaults to false.
            propDefinition = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false) { DisplayName = "Generate Collapsible Advanced Filters" };
            props.Add(propDefinition);

            // The start state defaults to OpenIfInUse, with
            // CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
            propDefinition = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse) { DisplayName = "Collapsible Advanced Filters Start State" };
            propDefinition.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            props.Add(propDefinition);

            // Null descriptions with identifier-style defaults, used for both the title and the
            // empty-state text.
            propDefinition = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle") { DisplayName = "Advanced Filters Title" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState") { DisplayName = "Advanced Filters Empty State Text" };
            props.Add(propDefinition);

            // Class-name defaults in this group are given through DefaultValue initializers.
            propDefinition = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "") { DefaultValue = "Group_AdvancedFilters" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "") { DefaultValue = "Textblock_AdvancedFiltersEmptyState" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "") { DefaultValue = "LanviRa_AdvancedFilterRow" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "") { DefaultValue = "LanviRa_FilterOptionCombo" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(propDefinition);

            // The add image uses the inline Image reference rules and has no resolver, whereas the
            // remove image below adds RemoveFilterActionImageDefaultResolver.
            propDefinition = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters") { Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(ObjClass.Image) { DeclareReferences = Artech.Udm.Framework.References.ReferenceType.Self, SelfExclude = true, AllowNone = false, AllowMissingObject = false } } };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "") { DefaultValue = "LanviRaButton_FlatAction" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            props.Add(propDefinition);

            // Has an empty description and no default; AddFilterActionAlternateTextResolver is
            // attached, as RemoveFilterActionAlternateTextResolver is for the remove action.
            propDefinition = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters") { Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(ObjClass.Image) { DeclareReferences = Artech.Udm.Framework.References.ReferenceType.Self, SelfExclude = true, AllowNone = false, AllowMissingObject = false } } };
            propDefinition.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "") { DefaultValue = "Image_Action" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            propDefinition.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            props.Add(propDefinition);


            // Multiple Filters Combo
            var multipleFiltersComboCategoryName = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // The combo definitions share the category path held in
            // multipleFiltersComboCategoryName. The summary shows at most 3 items by default.
            propDefinition = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersComboCategoryName, "", 3) { DisplayName = "Summary Max Visible Items" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersComboCategoryName, "", true) { DisplayName = "Allow Search In List" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersComboCategoryName, "") { DisplayName = "Search In List Invite Message" };
            // LanguageStringResolver receives three empty strings here.
            propDefinition.Resolvers.Add(new LanguageStringResolver("", "", ""));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersComboCategoryName, "", true) { DisplayName = "Generate Clear Selection Action" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersComboCategoryName, null, "K2BT_ClearMultipleFilterSelection") { DisplayName = "Clear Selection Action Caption" };
            props.Add(propDefinition);


            // Image reference with ImageRestriction and a null default.
            propDefinition = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersComboCategoryName, "", null) { DisplayName = "Clear Selection Action Image" };
            ImageRestriction(propDefinition);
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersComboCategoryName, "", "LanviRaButton_FlatAction") { DisplayName = "Clear Selection Action Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersComboCategoryName, null, "K2BT_ClearMultipleFilterSelection") { DisplayName = "Clear Selection Action Tooltip" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersComboCategoryName, null, "K2BT_ClearMultipleFilterSelection") { DisplayName = "Clear Selection Action Alternate Text" };
            // The resolver refers to MultipleFiltersGenerateClearSelectionActionImage, the image
            // definition above, by its exact string, so renaming that definition means updating
            // this argument.
            propDefinition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            props.Add(propDefinition);

            // The default expand caption is an HTML entity text stored as given.
            propDefinition = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersComboCategoryName, "", "&#x25BC") { DisplayName = "Expand Label Caption" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersComboCategoryName, "", "LanviRaTable_MultipleComboMainTable") { DisplayName = "Main Table Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersComboCategoryName, "", "LanviRaTable_MultipleComboContainer") { DisplayName = "Table Container Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersComboCategoryName, "", "K2BT_MultipleComboFilterContainer") { DisplayName = "Table Filter Title Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersComboCategoryName, "", "LanviRaTextBlock_MultipleComboTitle") { DisplayName = "Combo Title Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersComboCategoryName, "", "LanviRaMultipleFilterListContainer") { DisplayName = "List Container Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersComboCategoryName, "", "LanviRa_FilterAttributeInCombo") { DisplayName = "List Filter Variable Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersComboCategoryName, "", "FreeStyleGrid_WPB") { DisplayName = "Grid Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersComboCategoryName, "", null) { DisplayName = "Table Items To Select Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersComboCategoryName, "", "AttributeInMultipleCombo_Filter") { DisplayName = "Label Item To Select Class" };
            props.Add(propDefinition);

            // Multiple Filters Tags Collection
            var multipleFiltersTagsCategoryName = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            // The tags-collection definitions share the category path held in
            // multipleFiltersTagsCategoryName.
            propDefinition = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersTagsCategoryName, null, "K2BT_MultipleFilterSelect") { DisplayName = "Filter Invite Message" };
            props.Add(propDefinition);

            // Tags are laid out in 2 columns by default.
            propDefinition = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersTagsCategoryName, "", 2) { DisplayName = "Tags Columns" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersTagsCategoryName, null, "K2BT_MultipleFilterAdd") { DisplayName = "Add Tag Action Caption" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTagsCategoryName, "", null) { DisplayName = "Add Tag Action Image" };
            ImageRestriction(propDefinition);
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaButton_FlatAction") { DisplayName = "Add Tag Action Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersTagsCategoryName, "K2BT_MultipleFilterAdd") { DisplayName = "Add Tag Action Tooltip" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersTagsCategoryName, "") { DisplayName = "Add Tag Action AlternateText" };
            // Linked by name to AddMultipleFilterTagsActionImage, so both strings must change
            // together.
            propDefinition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersTagsCategoryName, "", "") { DisplayName = "Remove Tag Action Caption" };
            props.Add(propDefinition);

            // The remove tag image has ImageRestriction and a DefaultImageResolver with its image
            // name, while the add tag image above has no resolver.
            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersTagsCategoryName, "", "") { DisplayName = "Remove Tag Action Image" };
            ImageRestriction(propDefinition);
            propDefinition.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaTagAction_Remove") { DisplayName = "Remove Tag Action Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersTagsCategoryName, null, "K2BT_MultipleFilterRemove") { DisplayName = "Remove Tag Action Tooltip" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersTagsCategoryName, null, "K2BT_MultipleFilterRemove") { DisplayName = "Remove Tag Action AlternateText" };
            // Linked by name to RemoveMultipleFilterTagsActionImage, so both strings must change
            // together.
            propDefinition.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            props.Add(propDefinition);

            // The default holds two class names separated by a space.
            propDefinition = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder") { DisplayName = "Table Container Class" };
            props.Add(propDefinition); 

            propDefinition = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersTagsCategoryName, "", null) { DisplayName = "Table Grid Container Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersTagsCategoryName, "", "FreeStyleGrid") { DisplayName = "Grid Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaTagsCollectionContainer") { DisplayName = "Responsive Table Inside Grid Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersTagsCategoryName, "", null) { DisplayName = "Table All Items Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaTable_FilterTag") { DisplayName = "Table Selected Items Container Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaAttribute_TagDescription") { DisplayName = "Selected Description Variable Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaAttribute_Invisible") { DisplayName = "Invisible Selected Value Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersTagsCategoryName, "", "K2BT_TagsCollectionFilter_SelectContainer") { DisplayName = "Items To Select Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersTagsCategoryName, "", "LanviRaAttribute_BorderlessFilter") { DisplayName = "Tags Variable Class" };
            props.Add(propDefinition);

            // Date Range Filters

            var dateRangesFiltersCategoryName = "Grid\\Filters\\DateRangeFilters";

            // Date range filters share dateRangesFiltersCategoryName;
            // UseDateRangeFiltersInGridGeneration defaults to true.
            propDefinition = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), dateRangesFiltersCategoryName, "", true) { DisplayName = "Use Date Range Filters In Grid Generation" };
            props.Add(propDefinition);

            // A collection-valued property whose editor is named by its full type name string, so
            // that string must match the editor's namespace and class exactly. The per-language
            // values come from the three DefaultDateRangeSet resources.
            propDefinition = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), dateRangesFiltersCategoryName, "") { DisplayName = "Default Semantic Date Ranges", EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor" };
            propDefinition.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), dateRangesFiltersCategoryName, "", "LanviRaTable_SideTextContainer") { DisplayName = "Main Table Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), dateRangesFiltersCategoryName, "", "") { DisplayName = "Manual Definition Table Class" };
            props.Add(propDefinition);

            // The separator class defaults to SideLabel, and the separator text below defaults to
            // "-".
            propDefinition = new PropDefinition("DateRangeSeparatorClass", typeof(string), dateRangesFiltersCategoryName, "", "SideLabel") { DisplayName = "Separator Class" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateRangeSeparatorText", typeof(string), dateRangesFiltersCategoryName, "", "-") { DisplayName = "Separator Text" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), dateRangesFiltersCategoryName, null, "K2BT_DateFilterOther") { DisplayName = "Manual Definition Option Text" };
            props.Add(propDefinition);

            // The manual default expressions are stored as plain strings, "serverdate() - 30" and
            // "servernow()" below.
            propDefinition = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), dateRangesFiltersCategoryName, "Manual Definition Default Date From", "serverdate() - 30") { DisplayName = "Manual Definition Default Date From" };
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), dateRangesFiltersCategoryName, "Manual Definition Default Date To", "servernow()") { DisplayName = "Manual Definition Default Date To" };
            props.Add(propDefinition);


            // Repeats the category path as a literal instead of the local variable. The text is
            // identical, so the property lands in the same group. The enum default is OneField.
            propDefinition = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField) { DisplayName = "Manual Input Type", Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters."};
            props.Add(propDefinition);

            // Grid Orders

            propDefinition = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true) { DisplayName = "GenerateColumnHeaderSortingInServer" };
            // Grid orders: server-side header sorting defaults to true, and showing Order by for
            // simple orders defaults to false.
            props.Add(propDefinition);

            propDefinition = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false) { DisplayName = "ShowOrderByWhenOnlySimpleOrders" };
            props.Add(propDefinition);

            // Client sorting defaults to false and carries
            // ActivateSortablePropertyVisibleResolver. Code reading the value must use the literal
            // key written here, character for character.
            propDefinition = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false) { DisplayName = "Activate Sortable Grids (Client Sorting)" };
            propDefinition.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            props.Add(propDefinition);

            // The checked and unchecked descriptions sit in the root Labels category with
            // identifier defaults.
            propDefinition = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            props.Add(propDefinition);

            // Order caption defaults per attribute type, with <AttDescription> described as a
            // placeholder. The other-type pair reuses the numeric ascending and character
            // descending defaults.
            propDefinition = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            props.Add(propDefinition);

            propDefinition = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            props.Add(propDefinition);

            // Has an empty category and description and no default; GenerateListProgramsResolver
            // is attached.
            propDefinition = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            propDefinition.Resolvers.Add(new GenerateListProgramsResolver());
            props.Add(propDefinition);

            // Generic Filter Settings

            propDefinition = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            // The template just above, under the Filters category, wraps &<varName> in "%" on both
            // sides of a like condition.
            props.Add(propDefinition);

            // The remaining definitions come from property classes that expose a Definition.
            // ObjectVersion here is the value Load compares and OnBeforeSaveKBObject stamps.
            props.Add(OverflowMenuPositionProperty.Instance.Definition);

            props.Add(ObjectVersionProperty.Instance.Definition);
            props.Add(ComponentUserControlProperty.Instance.Definition);
            props.Add(ComboSelectorCaptionProperty.Instance.Definition);
            
            // Hide name and description from Properties
            props.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            // GetPropDefinition for Name and Description needs both definitions already in props,
            // which depends on base.ExtendObjectPropertyDefinition having run first.
            // InvisibleResolver is attached to both.
            props.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());

            // The Theme default is a new, empty KBObjectReference instance, not null. The
            // reference accepts the StyleObject types, declares no references, and allows neither
            // none nor a missing object.
            KBObjectReference kbObjectReference = new KBObjectReference();
            propDefinition = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Deprecated Web Form", "Theme", kbObjectReference) { DisplayName = "WebTheme", Attributes = new System.Attribute[] { new KBObjectReferenceSettingsAttribute(StyleObject.Types) { DeclareReferences = Artech.Udm.Framework.References.ReferenceType.None, AllowNone = false, AllowMissingObject = false } } };
            propDefinition.Resolvers.Add(new DefaultThemeResolver());
            props.Add(propDefinition);

            // The pill classes, column filter position and paging bar user control definitions
            // come from their property classes.
            props.Add(AvailablePillClassesProperty.Instance.Definition);
            props.Add(ColumnFiltersPositionProperty.Instance.Definition);
            props.Add(PagingBarUserControlProperty.Instance.Definition);


            // Intent navigation settings: the exposure flags, description templates for WorkWith
            // and for entity manager display, insert, update and delete, then the classification
            // and parameter extraction prompts.
            props.Add(ExposeWorkWithsAsIntentResolversProperty.Instance.Definition);
            props.Add(ExposeEntityManagersAsIntentResolversProperty.Instance.Definition);

            props.Add(WorkWithIntentResolverDescriptionTemplateProperty.Instance.Definition);
            props.Add(EntityManagerDisplayIntentResolverDescriptionTemplateProperty.Instance.Definition);
            props.Add(EntityManagerInsertIntentResolverDescriptionTemplateProperty.Instance.Definition);
            props.Add(EntityManagerUpdateIntentResolverDescriptionTemplateProperty.Instance.Definition);
            props.Add(EntityManagerDeleteIntentResolverDescriptionTemplateProperty.Instance.Definition);

            props.Add(IntentClassificationPromptProperty.Instance.Definition);
            props.Add(ParameterExtractionPromptProperty.Instance.Definition);
        }

        /// <summary>
        /// The resolver behind Instance. Unlike Load, it looks in the model it is given rather than
        /// the design model, never raises the version event and never saves a newly created object.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                SELDAZOGeneralSettings instance = null;
                // The key lookup may yield null for a GUID with no stored entity; only a non-null
                // key leads to KBObject.Get.
                Artech.Udm.Framework.EntityKey key = KBObject.GetKey(model, _GeneralSettingsObjectGUID);

                if (key != null)
                {
                    // The as cast again maps an object of another type to null.
                    instance = KBObject.Get(model, key) as SELDAZOGeneralSettings;
                }

                // A missing or mistyped object yields a fresh, unsaved settings object created in
                // the requested model.
                if (instance == null)
                {
                    instance = new SELDAZOGeneralSettings(model);
                    return instance;
                }

                Guid guid = instance.Guid;
                // When the GUID already matches, the loaded object is returned unchanged.
                if (guid.Equals(_GeneralSettingsObjectGUID))
                {
                    return instance;
                }

                // The Guid is corrected in memory before the frozen check, so even with a frozen
                // KB version the returned object carries the fixed GUID, just without being saved.
                instance.Guid = _GeneralSettingsObjectGUID;
                // Both the null check and the IsFrozen test read the design model's KBVersion,
                // even when model is a different model.
                if (model.KB.DesignModel.KBVersion != null && model.KB.DesignModel.KBVersion.IsFrozen)
                {
                    return instance;
                }
                // Otherwise the corrected GUID is saved with ForceSave, matching the repair that
                // Load performs.
                KBObjectSavePreferences saveOptions = new KBObjectSavePreferences();
                saveOptions.ForceSave = true;
                instance.Save(saveOptions);
                return instance;
            }
        }
    }
}
