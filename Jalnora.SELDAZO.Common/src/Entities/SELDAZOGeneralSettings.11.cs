/*
 * Defines a knowledge-base object that holds one model's general generator settings as a flat set
 * of named, typed properties, found in a model by a fixed object GUID. A nested
 * SingleInstanceObject subclass finds, repairs or creates that object for a model. The static
 * members route through its cached Instance, so every static getter and setter acts on the current
 * context model's settings. GetSELDAZOGeneralSettings and the instance members can work on another
 * model's object. ExtendObjectPropertyDefinition registers each setting's name, value type, group
 * path, default and resolvers, and the accessors read those same entries back by string key or
 * through shared property holder classes, so a name changed in one place must change in the other.
 * GetSmoothUXValue and HasSmoothUX derive a two-way UX flag from the stored WebUserExperience
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using System.Reflection;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Categories;
using LanviRa.Utils;
using Jalnora.Architecture.UI.Framework.Services;
using LanviRa.Services;
using Jalnora.Udm.Framework;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.UI.Framework.Composition;
using LanviRa.Utils.Interfaces;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Resolvers;

using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Entities
{
    /// <summary>
    /// The Guid attribute below identifies the class type and is a different value from
    /// _GeneralSettingsObjectGUID, which identifies the settings object stored inside a model; the
    /// two are not interchangeable. The descriptor combines the ReplicableUser and
    /// IsVisibleInExplorer flags with a bitwise OR, so both apply to this object type.
    /// </summary>
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.ReplicableUser | ObjectTypeFlags.IsVisibleInExplorer)]
    [Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    public class SELDAZOGeneralSettings : KBObject
    {
        /// <summary>
        /// Lookup strategy held by the static instance field: given a model it returns that model's
        /// settings object, repairing its Guid or creating a new one in memory when none is found.
        /// This method does not save a newly created object.
        /// </summary>
        private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
        {
            /// <summary>
            /// Every member in this class carries NoInlining, so the JIT keeps each one as its own
            /// call instead of folding it into its callers.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override SELDAZOGeneralSettings Get(KBModel model)
            {
                // Stays null when the key lookup finds nothing or when the object found is not a
                // SELDAZOGeneralSettings, and a null here sends control into the creation branch
                // below.
                SELDAZOGeneralSettings settings = null;
                // The key is resolved from the fixed object GUID and the given model alone, so the
                // lookup does not depend on the object's name.
                EntityKey key = KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID);
                // A null key means the model holds no object under that GUID, and KBObject.Get is
                // then skipped entirely.
                if (key != null)
                {
                    // The as-cast yields null instead of throwing when the stored object has some
                    // other type, which again leads to the creation branch.
                    settings = KBObject.Get(model, key) as SELDAZOGeneralSettings;
                }
                if ((settings == null))
                {
                    // Created for this model only; the returned object has not been saved by this
                    // method, so it persists only if something saves it later.
                    settings = new SELDAZOGeneralSettings(model);
                }
                else if (!settings.Guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
                {
                    // Reached only when an object was found but its Guid differs from the fixed
                    // value; the Guid is overwritten so the returned object carries the same
                    // identity that was used to look it up.
                    settings.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
                    KBVersion version = model.KB.DesignModel.KBVersion;
                    // The realigned Guid is written back only when the design model has no KB
                    // version or its version is not frozen; with a frozen version the change stays
                    // in memory and the object is returned unsaved.
                    if (version == null || !version.IsFrozen)
                    {
                        // A fresh preferences object is built for this single save, with ForceSave
                        // turned on before Save is called.
                        KBObjectSavePreferences savePreferences = new KBObjectSavePreferences();
                        savePreferences.ForceSave = true;
                        settings.Save(savePreferences);
                    }
                }
                // Every path above either finds, repairs or creates an object, so the result is
                // non-null unless construction or saving throws.
                return settings;
            }
        }

        #region Public Static Properties

        /// <summary>
        /// One cache shared by all static members of this class, built by the static initializer
        /// from the nested lookup class; every static setting accessor below ends at this object's
        /// Instance property.
        /// </summary>
        private static SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

        /// <summary>
        /// Object identity inside a model: Get uses it both as the key for the lookup and as the
        /// value forced onto a found object's Guid, so any change here changes which stored object
        /// Get finds.
        /// </summary>
        static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

        /// <summary>
        /// Exposes the cache itself, for callers that need its Get(model) lookup rather than only
        /// the current model's object.
        /// </summary>
        public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return SELDAZOGeneralSettings.instance; }
        }

        /// <summary>
        /// Returns the cache's Instance; GetSELDAZOGeneralSettings treats this as the settings of
        /// the current Context.Model, and every static accessor reads and writes through it.
        /// </summary>
        public static SELDAZOGeneralSettings Instance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return SELDAZOGeneralSettings.instance.Instance; }
        }

        /// <summary>
        /// Returns the settings for a given model: when the model is the current Context.Model it
        /// reuses the cached Instance, otherwise it runs settings.Get, which repeats the key search
        /// and may create or repair an object on each call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
        {
            if (Context.Model == model)
            {
                // The as-cast applies to a value already typed SELDAZOGeneralSettings, so it never
                // changes the result.
                return SELDAZOGeneralSettings.Instance as SELDAZOGeneralSettings;
            }
            else
            {
                return SELDAZOGeneralSettings.instance.Get(model);
            }
        }

        /// <summary>
        /// Typed accessor through the DefaultUxConfigurationProperty holder, whose definition is
        /// added in ExtendObjectPropertyDefinition, so key and type are defined in one place rather
        /// than by a string here.
        /// </summary>
        public static DefaultUXConfiguration DefaultUXConfiguration
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Like every static setter in this class, this changes the current model's
                // settings object in memory only; nothing in the setter saves it.
                DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// The key string is "TransactionDescriptionsLayout", with a plural that this property's
        /// name lacks; the key must match the registered definition's name, not the C# name.
        /// </summary>
        public static DescriptionLayoutValue TransactionDescriptionLayout
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The definition stores this setting as a String limited to "Left" or "Top", and
                // Property<DescriptionLayoutValue>.ConvertTo is used to turn that text into the
                // enum on every read.
                return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Writes the enum's ToString name, so a value round-trips through the getter only
                // while the enum names match the choices the definition offers.
                SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Same string-backed pattern as the transaction layout, keyed by
        /// "FiltersDescriptionsLayout", which is registered with the same two choices and the same
        /// three UX alternatives.
        /// </summary>
        public static DescriptionLayoutValue FilterDescriptionLayout
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
            }
        }

        /// <summary>
        /// Bool-typed definition with a default of true; unlike the layout setters, the setter here
        /// passes the bool itself rather than a string.
        /// </summary>
        public static bool IncludeGenericFilter
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
            }
        }

        /// <summary>
        /// Its definition has a null default and a GridActionsVisibilityResolver attached, and the
        /// getter converts whatever value the property yields to the enum.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }

        /// <summary>
        /// This is an instance property, unlike its static neighbours. It reads and writes the
        /// object it is called on, so it also works on settings obtained for another model through
        /// GetSELDAZOGeneralSettings.
        /// </summary>
        public OverflowMenuPositionEnum OverflowMenuPosition
        {
            // Reads through the same holder whose Definition is added at the end of
            // ExtendObjectPropertyDefinition, so the key and type of this entry come from a single
            // source.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return OverflowMenuPositionProperty.Instance.GetValue(this);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                OverflowMenuPositionProperty.Instance.SetValue(this, value);
            }
        }

        /// <summary>
        /// Registered as a bool with a default of false; the getter converts the stored object with
        /// Property&lt;bool&gt;.ConvertTo, and the setter stores the bool directly.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        /// <summary>
        /// Goes through the GeneratePanelTitlesProperty holder, the same one whose definition is
        /// registered first in ExtendObjectPropertyDefinition with a resource description.
        /// </summary>
        public static bool GeneratePanelTitles
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);
            }
        }

        /// <summary>
        /// Stored as a KBObjectReference with a null default; its definition allows only Image
        /// objects through ImageRestriction and gives ImageResolver a default image name.
        /// </summary>
        public static KBObjectReference CollapsibleOpenImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value);
            }
        }

        public static string CollapsibleOpenImageName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Precondition: CollapsibleOpenImage must be non-null, since its EntityKey is read
                // directly; the referenced object is then looked up in the current settings' Model
                // and its Name returned.
                return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name;
            }
        }

        /// <summary>
        /// Plain string setting whose default class name is given in
        /// ExtendObjectPropertyDefinition; the getter returns the string the property yields for
        /// the current settings object.
        /// </summary>
        public static string ComponentContainerCollapsedClass
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value);
            }
        }

        /// <summary>
        /// Same string pattern as ComponentContainerCollapsedClass, keyed by
        /// "ComponentContainerClass" with its own default class name.
        /// </summary>
        public static string ComponentContainerClass
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass");
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value);
            }
        }

        /// <summary>
        /// String setting keyed by "ComponentIconClass"; its default class name is set where the
        /// definition is registered, not here.
        /// </summary>
        public static string ComponentIconClass
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass");
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value);
            }
        }

        /// <summary>
        /// Image reference with a null default, restricted to Image objects and given its own
        /// ImageResolver default name, mirroring CollapsibleOpenImage.
        /// </summary>
        public static KBObjectReference CollapsibleCollapseImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value);
            }
        }

        public static string CollapsibleCollapseImageName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Precondition: CollapsibleCollapseImage must be non-null, because its EntityKey
                // is read without a check before the lookup in the current settings' Model.
                return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name;
            }
        }

        #endregion

        #region Version related

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            return new Version(((AssemblyInformationalVersionAttribute)(typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false))[0]).InformationalVersion);
        }

        #endregion

        #region CTor

        /// <summary>
        /// Builds the property set for this object: each setting is added with a name, value type,
        /// group path, optional description and default, plus resolvers and object-reference rules
        /// where needed. The names added here are the exact keys the static accessors read and
        /// write by string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // The base definitions go in first; Name and Description are never added in this
            // method, yet they are looked up at its end, so they must already be present in
            // propDefinition by then.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // These locals are reused for every entry: each definition is fully configured before
            // its Add call, and a new object is assigned to prop before the next entry.
            PropDefinition prop;
            KBObjectReferenceSettingsAttribute imageTypesAttribute, imagesAttribute;
            KBObjectReferenceSettingsAttribute proceduresAttribute;
            KBObjectReferenceSettingsAttribute selectorsAttribute;
            string filtersOptionsDefinitionTabGroupName;

            // The Description is set on the definition object returned by the holder before it is
            // added, and the typed GeneratePanelTitles accessor reads through that same holder.
            prop = (PropDefinition)GeneratePanelTitlesProperty.PropertyDefinition;
            prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(prop);

            // Registered under the same key the static GenerateRecordCountTextblock accessor uses,
            // with false as the default value.
            prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(prop);

            // Default null; the attached GridActionsVisibilityResolver is the only other source of
            // a value given for this entry.
            prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            prop.Resolvers.Add(new GridActionsVisibilityResolver());
            prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(prop);

            // Bool entries in the "General\\Transaction" group both default to true and have no
            // resolvers attached.
            prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            prop.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(prop);

            // Typed as String rather than as the DescriptionLayoutValue enum, which is why the
            // static accessor converts on read and writes ToString on write.
            prop = new PropDefinition("TransactionDescriptionsLayout", typeof(String), "General\\Transaction", "Descriptions Layout");
            prop.DisplayName = "Descriptions Layout";
            // StandardValuesConverter is set by its assembly-qualified name and pairs with the
            // BasicValuesResolver below, which is given the two allowed values.
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            // No default argument is passed for this entry, so the three alternatives handed to
            // UXConfigurationDefaultResolver ("Top", "Left", "Left") are the only default values
            // attached to it.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(prop);

            // Default null; ImageRestriction replaces the Attributes array with an Image-only
            // reference rule, and ImageResolver receives a default image name for this entry.
            prop = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(prop);

            prop = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            prop.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(prop);
            prop.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(prop);

            // Class-name strings in this group are plain defaults that the static
            // ComponentIconClass, ComponentContainerClass and ComponentContainerCollapsedClass
            // accessors read back.
            prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            prop.DisplayName = "Component Icon Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            prop.DisplayName = "Component Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            prop.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(prop);

            // GenerateDateFilters and GenerateDateTimeFilters each default to true independently;
            // neither entry refers to the other.
            prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            prop.DisplayName = "Generate Date Filters";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            prop.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(prop);

            prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            // LanguageStringResolver takes Spanish, English and Portuguese texts in that order, as
            // the resource names passed for DefaultSemanticDateRanges show; this entry passes no
            // default argument.
            prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            prop.DisplayName = "Label Date From";
            propDefinition.Add(prop);

            prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            prop.DisplayName = "Label Date To";
            prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(prop);

            // Stored as expression text, for example "ServerDate() - 30"; nothing in this class
            // evaluates or checks it.
            prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            prop.DisplayName = "Default Date From";
            propDefinition.Add(prop);

            prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            prop.DisplayName = "Default Date To";
            propDefinition.Add(prop);

            // Choices are limited through the resolver to "Right" and "Bottom", with "Right" as
            // the default value.
            prop = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            prop.DisplayName = "Search Button Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(prop);

            // The <attName> and <varName> placeholders are part of the stored default text; no
            // substitution happens in this class.
            prop = new PropDefinition("StringSearch", typeof(String), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            prop.DisplayName = "String Search";
            propDefinition.Add(prop);

            prop = new PropDefinition("FiltersDescriptionsLayout", typeof(String), "\\General\\Filters", "Filters description layout");
            prop.DisplayName = "Descriptions Layout";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(prop);

            // Reference to a Procedure: proceduresAttribute allows an empty choice (AllowNone
            // true), declares no references and rejects a missing object, and
            // DefaultSummaryGeneratorResolver is attached alongside.
            prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            prop.DisplayName = "Default Summary Generator";
            prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            proceduresAttribute = new KBObjectReferenceSettingsAttribute(Jalnora.Genexus.Common.ObjClass.Procedure);
            proceduresAttribute.DeclareReferences = ReferenceType.None;
            proceduresAttribute.AllowNone = true;
            proceduresAttribute.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { proceduresAttribute };
            propDefinition.Add(prop);

            // Enum value stored directly with Tags as its default, without the string converter
            // used by the pick lists above.
            prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(prop);

            prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(String), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            prop.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(prop);

            prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            prop.DisplayName = "Include Generic Filter";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenericFilterInviteMessage", typeof(String), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            prop.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenericFilterReportLabel", typeof(String), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            prop.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(prop);

            // Theme accepts any of StyleObject.Types, must be chosen (AllowNone false), declares
            // no references and starts from an empty KBObjectReference instead of null;
            // DefaultThemeResolver is also attached.
            prop = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            prop.Resolvers.Add(new DefaultThemeResolver());
            prop.DisplayName = "WebTheme";
            imageTypesAttribute = new KBObjectReferenceSettingsAttribute(StyleObject.Types);
            imageTypesAttribute.DeclareReferences = ReferenceType.None;
            imageTypesAttribute.AllowNone = false;
            imageTypesAttribute.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { imageTypesAttribute };
            propDefinition.Add(prop);

            // Definitions taken from holder classes, here and for DefaultUxConfigurationProperty
            // below, are added as provided, with no local changes.
            propDefinition.Add((PropDefinition)ResponsiveWebThemeProperty.PropertyDefinition);

            prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            prop.DisplayName = "Set Object Theme";
            propDefinition.Add(prop);

            propDefinition.Add((PropDefinition)DefaultUxConfigurationProperty.PropertyDefinition);

            // This is the entry GetSmoothUXValue reads; no default argument is passed, and
            // DefaultWebUserExperienceResolver is attached.
            prop = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            prop.DisplayName = "Web User Experience";
            prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
            propDefinition.Add(prop);

            // Default true, with an InvisibleResolver attached, the same resolver given to Name
            // and Description at the end of this method.
            prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            prop.Resolvers.Add(new InvisibleResolver());
            prop.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(prop);

            prop = new PropDefinition("OrderedBy", typeof(String), "\\General\\Labels", "", "K2BT_OrderedBy");
            prop.DisplayName = "OrderedBy";
            propDefinition.Add(prop);

            prop = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            prop.DisplayName = "GridLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(prop);

            prop = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            prop.DisplayName = "FreeStyleLevelHeaderTitle";
            prop.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(prop);

            // The inline image rule here matches ImageRestriction's settings (Image class,
            // DependsOn, SelfExclude, no empty choice, no missing object) and then adds
            // DefaultSelectActionInComboImageResolver.
            prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
            prop.DisplayName = "SelectActionInComboImage";
            imagesAttribute = new KBObjectReferenceSettingsAttribute(Jalnora.Genexus.Common.ObjClass.Image);
            imagesAttribute.DeclareReferences = ReferenceType.DependsOn;
            imagesAttribute.SelfExclude = true;
            imagesAttribute.AllowNone = false;
            imagesAttribute.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { imagesAttribute };
            prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("SelectActionInComboTooltip", typeof(String), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            prop.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(prop);

            // Fixed default false, plus three UX alternatives (false, false, true) given to the
            // resolver.
            prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            prop.DisplayName = "Add Start/End Captions In Combo Actions";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(prop);

            // Two allowed values, "OnlyVisibleRows" and "AllSelectedRows", with the latter as the
            // default.
            prop = new PropDefinition("RowSelectionScope", typeof(String), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            prop.DisplayName = "RowSelectionScope";
            prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            prop.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(prop);

            prop = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            prop.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(prop);

            prop = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            prop.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(prop);

            prop = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            prop.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(prop);

            // The default text includes the surrounding double quotes as part of the string
            // itself.
            prop = new PropDefinition("ConfirmMessage", typeof(String), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            prop.DisplayName = "ConfirmMessage";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmOK", typeof(String), "\\General\\Actions", "", "K2BT_ConfirmOk");
            prop.DisplayName = "ConfirmOK";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmOKClass", typeof(String), "\\General\\Actions", "", null);
            // No fixed default; the class name comes with three UX alternatives, the first two
            // identical.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            prop.DisplayName = "ConfirmOKClass";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmCancel", typeof(String), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            prop.DisplayName = "ConfirmCancel";
            propDefinition.Add(prop);

            prop = new PropDefinition("ConfirmCancelClass", typeof(String), "\\General\\Actions", "", null);
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            prop.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(prop);

            prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(prop);

            // Integer defaults: 430 for the height and 650 for the width, next to PopUpAutoresize,
            // which defaults to true.
            prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            prop.DisplayName = "PopUpHeight";
            propDefinition.Add(prop);

            prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            prop.DisplayName = "PopUpWidth";
            propDefinition.Add(prop);

            prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            prop.DisplayName = "Hide Search Button";
            // Fixed default false, while the resolver is given the alternatives (true, true,
            // false).
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            prop.DisplayName = "Execute Combo Action On Click";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            prop.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(prop);

            // Report fonts default to the generic monospace family, bold at 26 points for the
            // title, with FontEditor and FontConverter passed as the editor and converter types
            // for a Font value.
            prop = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new System.Drawing.Font(FontFamily.GenericMonospace, 26f, System.Drawing.FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Title Font";
            propDefinition.Add(prop);

            prop = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new System.Drawing.Font(FontFamily.GenericMonospace, 20f, System.Drawing.FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "NotAuthorized Font";
            propDefinition.Add(prop);

            prop = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8f, System.Drawing.FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Desc Font";
            propDefinition.Add(prop);

            // FontFilterField and FontRowField are the two 8-point defaults created without a bold
            // style.
            prop = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Filter Field Font";
            propDefinition.Add(prop);

            prop = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8f, System.Drawing.FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Columns Font";
            propDefinition.Add(prop);

            prop = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new System.Drawing.Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
            prop.DisplayName = "Row Field Font";
            propDefinition.Add(prop);

            prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            prop.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(prop);

            // Integer default 8 for the report column spacing.
            prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            prop.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(prop);

            prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            prop.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(prop);

            prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(prop);

            // Added from its holder's Definition as provided, without a local description or
            // resolver.
            propDefinition.Add(Jalnora.SELDAZO.Common.PropertyDefinitions.AllowRuntimeColumnReorderSettingsProperty.Instance.Definition);

            prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            prop.DisplayName = "UseBaseTrn";
            propDefinition.Add(prop);

            prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            prop.DisplayName = "NoResultsLabel";
            propDefinition.Add(prop);

            // The description text comes from a resource string rather than a literal.
            prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            prop.DisplayName = "RecordCountCaption";
            propDefinition.Add(prop);

            // Default is one comma-separated string of ten class names; nothing in this class
            // splits or validates the list.
            prop = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            prop.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(prop);

            prop = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            prop.DisplayName = "ShowActionsOnlyIfAvailable";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            prop.DisplayName = "UseGenexusPaging";
            propDefinition.Add(prop);

            prop = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            prop.DisplayName = "UniversalDefaultDataSelector";
            selectorsAttribute = new KBObjectReferenceSettingsAttribute(Jalnora.Genexus.Common.ObjClass.DataSelector);
            selectorsAttribute.DeclareReferences = ReferenceType.DependsOn;
            selectorsAttribute.SelfExclude = true;
            selectorsAttribute.AllowNone = false;
            selectorsAttribute.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { selectorsAttribute };
            propDefinition.Add(prop);

            prop = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            prop.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(prop);

            prop = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            prop.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            prop.DisplayName = "GenerateMessageQueueDisplayCode";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            prop.DisplayName = "UsePaginationBar";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            prop.DisplayName = "Page Previous Caption";
            propDefinition.Add(prop);

            prop = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            prop.DisplayName = "Page Next Caption";
            prop.Resolvers.Add(new PaginationBarVisibleResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(prop);

            prop = new PropDefinition("RowsPerPage", typeof(String), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            prop.DisplayName = "RowsPerPage";
            propDefinition.Add(prop);

            prop = new PropDefinition("FreezeColumnTitles", typeof(FreezeColumnTitlesEnum), "\\General\\Grid", "Default value for the Freeze Column Titles property in grids. If set to 'Runtime' and the grid has Generate Grid Settings = False, the 'Never' value will be used instead", FreezeColumnTitlesEnum.Runtime);
            prop.DisplayName = "Freeze Column Titles";
            propDefinition.Add(prop);

            prop = new PropDefinition("HorizontalScroll", typeof(HorizontalScrollEnum), "\\General\\Grid", "Horizontal Scroll", HorizontalScrollEnum.Unset);
            prop.DisplayName = "Horizontal Scroll";
            propDefinition.Add(prop);

            // Uses the six-argument constructor, with the same text passed twice before the true
            // default.
            prop = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            prop.DisplayName = "PersistSelectedRows";
            propDefinition.Add(prop);

            prop = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            prop.DisplayName = "CheckBox Column Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            prop.DisplayName = "Check All Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            prop.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(prop);

            // Fixed default true, with UX alternatives (true, true, false) attached.
            prop = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
            prop.DisplayName = "GenerateGridSettings";
            prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            prop.DisplayName = "GridSettingsLabel";
            prop.Resolvers.Add(new GridSettingsLabelresolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            prop.DisplayName = "GridSettingsExpandSymbol";
            // No fixed default; the three texts given to the resolver are stored as written.
            prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(prop);

            // No default argument; DefaultValue is assigned afterwards instead, to AlignFields.
            prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            prop.DisplayName = "No Skip Responsive Sizes Default";
            prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            prop.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(prop);

            // Start state defaults to OpenIfInUse, and
            // CollapsibleAdvancedFiltersStartStateVisibleResolver is attached.
            prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            prop.DisplayName = "Collapsible Advanced Filters Start State";
            prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            prop.DisplayName = "Advanced Filters Title";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            prop.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(prop);

            // These Advanced Filters class entries set DefaultValue after construction instead of
            // passing it as a constructor argument.
            prop = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(prop);

            prop = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(prop);

            prop = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(prop);

            // Same image rule as ImageRestriction, written inline, with no resolver and no
            // default.
            prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imagesAttribute = new KBObjectReferenceSettingsAttribute(Jalnora.Genexus.Common.ObjClass.Image);
            imagesAttribute.DeclareReferences = ReferenceType.DependsOn;
            imagesAttribute.SelfExclude = true;
            imagesAttribute.AllowNone = false;
            imagesAttribute.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { imagesAttribute };
            propDefinition.Add(prop);

            prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(prop);

            // No default argument is passed; AddFilterActionAlternateTextResolver is the only
            // value source attached.
            prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(prop);

            // Image rule written inline, followed by RemoveFilterActionImageDefaultResolver for
            // the default.
            prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            imagesAttribute = new KBObjectReferenceSettingsAttribute(Jalnora.Genexus.Common.ObjClass.Image);
            imagesAttribute.DeclareReferences = ReferenceType.DependsOn;
            imagesAttribute.SelfExclude = true;
            imagesAttribute.AllowNone = false;
            imagesAttribute.AllowMissingObject = false;
            prop.Attributes = new Attribute[] { imagesAttribute };
            prop.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            prop.DefaultValue = "Image_Action";
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            prop.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(prop);

            // Group path for the entries that follow; it is reassigned to the TagsCollection path
            // further down, so an entry moved across that reassignment changes group.
            filtersOptionsDefinitionTabGroupName = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

            // Integer default 3.
            prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), filtersOptionsDefinitionTabGroupName, "", 3);
            prop.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), filtersOptionsDefinitionTabGroupName, "", true);
            prop.DisplayName = "Allow Search In List";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), filtersOptionsDefinitionTabGroupName, "");
            prop.DisplayName = "Search In List Invite Message";
            // All three language texts passed here are empty strings.
            prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), filtersOptionsDefinitionTabGroupName, "", true);
            prop.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(prop);

            // This name is the one the alternate-text entry below refers to by string.
            prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), filtersOptionsDefinitionTabGroupName, "", null);
            prop.DisplayName = "Clear Selection Action Image";
            ImageRestriction(prop);
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_ClearMultipleFilterSelection");
            prop.DisplayName = "Clear Selection Action Alternate Text";
            // The string must match the image entry's name exactly; renaming either without the
            // other breaks the link, and the compiler cannot catch it.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), filtersOptionsDefinitionTabGroupName, "", "&#x25BC");
            prop.DisplayName = "Expand Label Caption";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTable_MultipleComboMainTable");
            prop.DisplayName = "Main Table Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTable_MultipleComboContainer");
            prop.DisplayName = "Table Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "K2BT_MultipleComboFilterContainer");
            prop.DisplayName = "Table Filter Title Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTextBlock_MultipleComboTitle");
            prop.DisplayName = "Combo Title Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaMultipleFilterListContainer");
            prop.DisplayName = "List Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRa_FilterAttributeInCombo");
            prop.DisplayName = "List Filter Variable Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "FreeStyleGrid_WPB");
            prop.DisplayName = "Grid Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", null);
            prop.DisplayName = "Table Items To Select Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "AttributeInMultipleCombo_Filter");
            prop.DisplayName = "Label Item To Select Class";
            propDefinition.Add(prop);

            // From here on, entries fall under the TagsCollection group path.
            filtersOptionsDefinitionTabGroupName = "Grid\\Filters\\MultipleFilters\\TagsCollection";

            prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_MultipleFilterSelect");
            prop.DisplayName = "Filter Invite Message";
            propDefinition.Add(prop);

            // Integer default 2.
            prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), filtersOptionsDefinitionTabGroupName, "", 2);
            prop.DisplayName = "Tags Columns";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), filtersOptionsDefinitionTabGroupName, "", null);
            prop.DisplayName = "Add Tag Action Image";
            ImageRestriction(prop);
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaButton_FlatAction");
            prop.DisplayName = "Add Tag Action Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), filtersOptionsDefinitionTabGroupName, "K2BT_MultipleFilterAdd");
            prop.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(prop);

            prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), filtersOptionsDefinitionTabGroupName, "");
            prop.DisplayName = "Add Tag Action AlternateText";
            // Linked by name to "AddMultipleFilterTagsActionImage"; the same rename rule applies
            // as for the clear-selection image.
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), filtersOptionsDefinitionTabGroupName, "", "");
            prop.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), filtersOptionsDefinitionTabGroupName, "", "");
            prop.DisplayName = "Remove Tag Action Image";
            ImageRestriction(prop);
            // DefaultImageResolver is given an image name after ImageRestriction has set the
            // Image-only rule.
            prop.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTagAction_Remove");
            prop.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(prop);

            prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), filtersOptionsDefinitionTabGroupName, null, "K2BT_MultipleFilterRemove");
            prop.DisplayName = "Remove Tag Action AlternateText";
            // Linked by name to "RemoveMultipleFilterTagsActionImage".
            prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(prop);

            // The default holds two space-separated class names in a single string.
            prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            prop.DisplayName = "Table Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", null);
            prop.DisplayName = "Table Grid Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "FreeStyleGrid");
            prop.DisplayName = "Grid Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTagsCollectionContainer");
            prop.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", null);
            prop.DisplayName = "Table All Items Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaTable_FilterTag");
            prop.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaAttribute_TagDescription");
            prop.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaAttribute_Invisible");
            prop.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "K2BT_TagsCollectionFilter_SelectContainer");
            prop.DisplayName = "Items To Select Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), filtersOptionsDefinitionTabGroupName, "", "LanviRaAttribute_BorderlessFilter");
            prop.DisplayName = "Tags Variable Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            prop.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(prop);

            // The editor is named by a type-name string rather than a Type, so renaming or moving
            // that editor class is not checked at compile time; the default set comes from three
            // resource texts through LanguageStringResolver.
            prop = new PropDefinition("DefaultSemanticDateRanges", typeof(Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            prop.DisplayName = "Default Semantic Date Ranges";
            prop.EditorTypeName = "Jalnora.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            prop.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            prop.DisplayName = "Main Table Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            prop.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            prop.DisplayName = "Separator Class";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            prop.DisplayName = "Separator Text";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            prop.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(prop);

            // Expression strings "serverdate() - 30" and "servernow()" are stored as text for the
            // manual range defaults.
            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            prop.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            prop.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(prop);

            prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
            prop.DisplayName = "Manual Input Type";
            prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
            propDefinition.Add(prop);

            prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            prop.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(prop);

            prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(prop);

            // Default false, with ActivateSortablePropertyVisibleResolver attached.
            prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
            prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
            prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(prop);

            prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
            propDefinition.Add(prop);

            prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
            propDefinition.Add(prop);

            prop = new PropDefinition("NumericAscendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("NumericDescendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(prop);

            prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(prop);

            prop = new PropDefinition("DateAscendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("DateDescendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(prop);

            prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(prop);

            prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(String), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(prop);

            // Empty group path and description with no default; GenerateListProgramsResolver is
            // the only value source attached.
            prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            prop.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(prop);

            // Template with the same placeholders as StringSearch but different surrounding text;
            // it is stored without substitution.
            prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(prop);

            // Registered from the same holder the OverflowMenuPosition instance property reads and
            // writes.
            propDefinition.Add(OverflowMenuPositionProperty.Instance.Definition);

            // Runs after all additions; because Name and Description are not added in this method,
            // the call relies on them already being in propDefinition when it runs.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }
        #endregion

        /// <summary>
        /// Maps the stored WebUserExperience to one of two strings: "SMOOTH" only when it equals
        /// Smooth, and "COMPATIBLE" for any other value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            // Reads from this object rather than the static Instance, so it answers for whichever
            // model's settings it is called on.
            if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
            {
                return "SMOOTH";
            }
            else
            {
                return "COMPATIBLE";
            }
        }

        /// <summary>
        /// True exactly when GetSmoothUXValue returns "SMOOTH", so both methods follow one rule.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {

            return GetSmoothUXValue() == "SMOOTH";

        }

        /// <summary>
        /// Gives a KBObjectReference definition an Image-only reference rule: DependsOn references,
        /// SelfExclude, no empty choice and no missing object. It replaces any Attributes already
        /// set, so a definition that needs other attributes must add them after this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute imagesAttribute;
            imagesAttribute = new KBObjectReferenceSettingsAttribute(Jalnora.Genexus.Common.ObjClass.Image);
            // The attribute is configured after being placed in the array; this works because the
            // array holds that same attribute object.
            definition.Attributes = new Attribute[] { imagesAttribute };
            imagesAttribute.DeclareReferences = ReferenceType.DependsOn;
            imagesAttribute.SelfExclude = true;
            imagesAttribute.AllowNone = false;
            imagesAttribute.AllowMissingObject = false;
        }
    }


}
