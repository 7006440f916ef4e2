/*
 * Defines the knowledge-base object that holds the general settings, together with the property
 * schema it exposes. A nested single-instance loader finds the settings object in a model by a
 * fixed GUID. It creates an unsaved object when none is found, and re-stamps and force-saves a
 * loaded object whose Guid differs. The static constructor sets that GUID and the loader before
 * any lookup. Most static properties read and write one setting by string key through Instance, so
 * each key must match a definition registered in ExtendObjectPropertyDefinition, which declares
 * every setting's type, category, default and resolvers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Architecture.Common.Expressions;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.WebTheme;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.WPExtension;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Validators;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties.WBP;

using Entity = Artech.Architecture.Common.Objects.KBObject;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.DynamicForm;

namespace Jalnora.SELDAZO.Common.Entities
{
    [KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (Jalnora.Architecture.Common.ObjectTypeFlags)31)]
    public partial class K2BGeneralSettings : Entity
    {
        /// <summary>
        /// Loader behind both InstanceCache and Instance; GetK2BGeneralSettings also calls its Get
        /// directly for models other than Context.Model. It keeps no state of its own: every call
        /// goes back to the model through the fixed GUID field, so repeated calls on a model with
        /// no stored object each build a distinct new object.
        /// </summary>
        private class settings : SingleInstanceObject<K2BGeneralSettings>
        {
            /// <summary>
            /// NoInlining, placed on nearly every member of this class, stops the JIT from inlining
            /// the method into its callers, so each accessor stays a separate call frame.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override K2BGeneralSettings Get(KBModel model)
            {
                // Resolution runs in this order: look up the stored object by the fixed GUID,
                // create one when it is absent, and otherwise make sure the loaded object carries
                // that GUID. The 'as' cast yields null when the key points at an object of another
                // type, and that case also takes the create branch below.
                K2BGeneralSettings settingsObject = null;
                // GetKey is called twice, once as an existence test and again for the load. A null
                // key means the model holds nothing under the fixed GUID, and settingsObject stays
                // null.
                if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
                {
                    settingsObject = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as K2BGeneralSettings;
                }
                // Computed before any branch but only consulted in the save step. A null KBVersion
                // counts as not frozen; a frozen one still gets the object returned, but nothing
                // is written back.
                bool isFrozenKB = model.KBVersion != null && model.KBVersion.IsFrozen;
                if (settingsObject == null)
                {
                    // The new object is built for this model and returned without Save, so nothing
                    // is persisted on this path. A caller that changes it and wants to keep the
                    // change must save it. This path does not assign the fixed GUID itself.
                    settingsObject = new K2BGeneralSettings(model);
                    return settingsObject;
                }
                Guid currentGuid = settingsObject.Guid;
                // Usual case for a stored object: it already carries the fixed GUID, so it is
                // returned unchanged and nothing is saved.
                if (currentGuid.Equals(_GeneralSettingsObjectGUID))
                {
                    return settingsObject;
                }
                // The object receives the fixed GUID in memory before any save, so the caller gets
                // the expected Guid even when the save below is skipped.
                settingsObject.Guid = _GeneralSettingsObjectGUID;
                // ForceSave is turned on only when the version is not frozen. In a frozen version
                // the preferences object is built but never used, and the Guid change lives only
                // in memory for that returned object.
                KBObjectSavePreferences KBObjectSavePreferences = new KBObjectSavePreferences();
                if (!isFrozenKB)
                {
                    KBObjectSavePreferences.ForceSave = true;
                    settingsObject.Save(KBObjectSavePreferences);
                }
                // The same object is returned whether or not it was saved, so callers cannot tell
                // from the result which branch ran.
                return settingsObject;
            }
        }

        /// <summary>
        /// The GUID has to be set before Get can run, because every lookup keys on it. Building the
        /// loader here means InstanceCache and Instance are non-null from the first access to the
        /// type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static K2BGeneralSettings()
        {
            // Fixed identity of the single settings object in each model. The code only compares
            // this value and stamps it onto objects; it never generates one.
            _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
            instance = new settings();
        }

        /// <summary>
        /// Singleton that allows access in the default K2B Settings object, stored in the KB.
        /// </summary>
        public static SingleInstanceObject<K2BGeneralSettings> InstanceCache
        {
            // Returns the loader itself, not a settings object, so callers can use Get with an
            // explicit model or read its Instance member.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance; }
        }

        /// <summary>
        /// Singleton that allows access in the default K2B Settings object, stored in the KB.
        /// </summary>
        public static K2BGeneralSettings Instance
        {
            // Delegates to the loader's Instance member, and SingleInstanceObject decides which
            // model that resolves against. Every static setting property below reads and writes
            // through this getter, so they all act on that one object and never on a model a
            // caller may hold.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instance.Instance; }
        }

        /// <summary>
        /// Returns the settings object for a given model. For Context.Model it reuses Instance. For
        /// any other model it runs the loader's Get directly, which repeats the GUID lookup on
        /// every call and may force-save a re-stamped object each time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static K2BGeneralSettings GetK2BGeneralSettings(KBModel model)
        {
			if (model == Context.Model)
			{
				return K2BGeneralSettings.Instance;
			}
			return instance.Get(model);
        }	
                
		/// <summary>
		/// Typed wrapper over DefaultUxConfigurationProperty, whose definition is registered whole
		/// in ExtendObjectPropertyDefinition. Key naming and conversion live in that property
		/// class, not in a string key here.
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(K2BGeneralSettings.Instance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}
	
				/// <summary>
				/// Reads the text setting registered as 'TransactionDescriptionsLayout' (plural
				/// key, unlike this property's name) and converts it to DescriptionLayoutValue.
				/// </summary>
				public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}
	
				/// <summary>
				/// Same text-backed pattern as TransactionDescriptionLayout, over the
				/// 'FiltersDescriptionsLayout' key, which also offers only 'Left' and 'Top'.
				/// </summary>
				public static DescriptionLayoutValue FilterDescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<DescriptionLayoutValue>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}
	
				/// <summary>
				/// Boolean read through Property&lt;bool&gt;.ConvertTo. Its definition registers
				/// true as the default, and the setter passes the bool as is, matching the
				/// definition's type.
				/// </summary>
				public static bool IncludeGenericFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}
	
				/// <summary>
				/// Unlike the description layouts, the enum value is stored directly, because the
				/// definition's type is GridActionsVisibility itself. That definition registers
				/// null as its default and attaches GridActionsVisibilityResolver.
				/// </summary>
				public static GridActionsVisibility GridActionsVisibility
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<GridActionsVisibility>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}
	
				/// <summary>
				/// Backed by the 'GenerateRecordCountTextblock' definition, which registers false
				/// as its default and takes its description from Messages.
				/// </summary>
				public static bool GenerateRecordCountTextblock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Property<bool>.ConvertTo(K2BGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}
	
				/// <summary>
				/// Goes through GeneratePanelTitlesProperty, whose PropertyDefinition is the first
				/// entry added to the schema, so that class owns the key and type.
				/// </summary>
				public static bool GeneratePanelTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GeneratePanelTitlesProperty.Instance.GetValue(K2BGeneralSettings.Instance); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { GeneratePanelTitlesProperty.Instance.SetValue(K2BGeneralSettings.Instance, value); }
		}
	
				/// <summary>
				/// Image reference. Its definition applies ImageRestriction and attaches an
				/// ImageResolver given 'LanviRaComponentOpen', with null as the constructor
				/// default.
				/// </summary>
				public static KBObjectReference CollapsibleOpenImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}
	
				/// <summary>
				/// Read-only name of the referenced image, found by looking up the reference's
				/// EntityKey in the Instance model. It needs CollapsibleOpenImage to return a
				/// non-null reference whose key resolves to an object. There is no setter, so
				/// change the image through CollapsibleOpenImage.
				/// </summary>
				public static string CollapsibleOpenImageName 
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }		
		}
	
				/// <summary>
				/// The three component class properties are plain strings, each with a constant
				/// default in its definition; this one defaults to
				/// 'LanviRaTable_CollapsedComponentContainer'.
				/// </summary>
				public static string ComponentContainerCollapsedClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}
	
				/// <summary>
				/// Default registered in the schema is 'LanviRaTable_ComponentContainer'.
				/// </summary>
				public static string ComponentContainerClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}
	
				/// <summary>
				/// Default registered in the schema is 'LanviRaImage_ComponentIcon'.
				/// </summary>
				public static string ComponentIconClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}
	
				/// <summary>
				/// Counterpart of CollapsibleOpenImage for the collapse image. Its ImageResolver is
				/// given 'LanviRaComponentCollapse'.
				/// </summary>
				public static KBObjectReference CollapsibleCollapseImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return K2BGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }			
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { K2BGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}
	
				/// <summary>
				/// Same lookup as CollapsibleOpenImageName, run on the collapse image reference,
				/// and it needs that reference to resolve in the same way.
				/// </summary>
				public static string CollapsibleCollapseImageName 
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return KBObject.Get(K2BGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }		
		}
	
        /// <summary>
        /// Builds a System.Version from the informational version attribute of the assembly that
        /// contains this type. It takes the first attribute returned (inherit false), casts it and
        /// parses its text. Version's constructor accepts only two to four dot-separated integers:
        /// '4.2.10' parses, while text with a suffix such as '4.2.10-beta' throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Version GetLanviRaVersion()
        {
            return new Version((typeof(K2BGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
        }

        /// <summary>
        /// Declares the full property schema of the settings object. After the base definitions,
        /// each setting is built as a PropDefinition, given a display name, converter, resolvers or
        /// reference attributes as needed, and added. The last step attaches InvisibleResolver to
        /// the inherited Name and Description. The keys registered here are the exact strings that
        /// the static properties and GetSmoothUXValue read, so renaming a key breaks those lookups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
        {
            // Must run first, because it registers the inherited definitions, including Name and
            // Description, which the last two lines fetch.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Both locals are reused for every entry and reassigned before each use, so no display
            // name, resolver or attribute carries over from one setting to the next.
            PropDefinition pd;
            KBObjectReferenceSettingsAttribute kbObjectReferenceSettings;

            // Only this definition, among those supplied by property classes, has a field
            // overridden here: its description, taken from Messages.
            pd = GeneratePanelTitlesProperty.PropertyDefinition;
            pd.Description = Messages.GeneratePanelTitlesPropertyDescription;
            propDefinition.Add(pd);

            // As used throughout, the positional arguments are name, type, category path,
            // description and default. Here the category is null, and the description argument is
            // replaced on the next line.
            pd = new Jalnora.Common.Properties.PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
            pd.Description = Messages.GenerateRecordCountTextblockPropertyDescription;
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridActionsVisibilityResolver());
            pd.Description = Messages.GridActionsVisibilityPropertyDescription;
            propDefinition.Add(pd);

            // First of the 'General\\Transaction' entries. These category paths have no leading
            // backslash, while most later paths start with one; the text is passed on exactly as
            // written.
            pd = new Jalnora.Common.Properties.PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
            pd.DisplayName = "Generate Autolinks In Transactions";
            propDefinition.Add(pd);

            // Text setting with a closed set of values, built with StandardValuesConverter plus
            // BasicValuesResolver. The same pairing is used for FiltersDescriptionsLayout,
            // SearchButtonLayout and RowSelectionScope. No constant default is passed;
            // UXConfigurationDefaultResolver receives the three values 'Top', 'Left', 'Left'.
            pd = new Jalnora.Common.Properties.PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
            pd.DisplayName = "Descriptions Layout";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(pd);

            // Image reference setting. ImageRestriction replaces pd.Attributes with the image-only
            // reference settings, and an ImageResolver is then attached.
            pd = new Jalnora.Common.Properties.PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            pd.DisplayName = "Collapsible Component Open Image";
            ImageRestriction(pd);
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentOpen"));
            propDefinition.Add(pd);

            pd = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
            pd.DisplayName = "Collapsible Component Collapse Image";
            ImageRestriction(pd);
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.ImageResolver("LanviRaComponentCollapse"));
            propDefinition.Add(pd);

            // Plain string class names read by the static component class properties, each with an
            // empty description and a constant default.
            pd = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
            pd.DisplayName = "Component Icon Class";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
            pd.DisplayName = "Component Container Class";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
            pd.DisplayName = "Component Container Collapsed Class";
            propDefinition.Add(pd);

            // Date and DateTime filter generation are separate boolean keys, both true by default.
            // The DateTime path starts with a backslash while the Date path does not.
            pd = new Jalnora.Common.Properties.PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
            pd.DisplayName = "Generate Date Filters";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
            pd.DisplayName = "Generate DateTime Filters";
            propDefinition.Add(pd);
            
            // The label text comes from LanguageStringResolver. As the resource names passed to
            // the same resolver for DefaultSemanticDateRanges show, it takes its three strings in
            // the order Spanish, English, Portuguese.
            pd = new Jalnora.Common.Properties.PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
            pd.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
            pd.DisplayName = "Label Date From";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
            pd.DisplayName = "Label Date To";
            pd.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
            propDefinition.Add(pd);
            
            // The date defaults are stored as expression text, 'ServerDate() - 30' and
            // 'ServerDate()', and nothing here evaluates them.
            pd = new Jalnora.Common.Properties.PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
            pd.DisplayName = "Default Date From";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
            pd.DisplayName = "Default Date To";
            propDefinition.Add(pd);
            
            // Closed value set of 'Right' and 'Bottom', with 'Right' as the constant default.
            pd = new Jalnora.Common.Properties.PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
            pd.DisplayName = "Search Button Layout";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
            propDefinition.Add(pd);

            // Default search condition template containing the <attName> and <varName>
            // placeholders, kept verbatim. GenericFilterStringSearchTemplate near the end of the
            // method is a separate key whose default wraps the variable in '%' on both sides.
            pd = new Jalnora.Common.Properties.PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
            pd.DisplayName = "String Search";
            propDefinition.Add(pd);

            // Backs the static FilterDescriptionLayout property. Its resolvers match
            // TransactionDescriptionsLayout, with 'Left'/'Top' as the allowed values and the same
            // three UX defaults.
            pd = new Jalnora.Common.Properties.PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
            pd.DisplayName = "Descriptions Layout";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Top", "Left", "Left"));
            propDefinition.Add(pd);

            // Procedure reference with a null default and DefaultSummaryGeneratorResolver. This is
            // the only reference setting here with AllowNone set to true. DeclareReferences is
            // default(ReferenceType), the enum's zero value, whereas the image and data selector
            // settings use MustNone.
            pd = new Jalnora.Common.Properties.PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
            pd.DisplayName = "Default Summary Generator";
            pd.Resolvers.Add(new DefaultSummaryGeneratorResolver());
            kbObjectReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
            kbObjectReferenceSettings.DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType);
            kbObjectReferenceSettings.AllowNone = true;
            kbObjectReferenceSettings.AllowMissingObject = false;
            pd.Attributes = new System.Attribute[] { kbObjectReferenceSettings };
            propDefinition.Add(pd);

            // Enum setting whose constant default is FilterSummaryRender_Enum.Tags; no display
            // name is assigned.
            pd = new Jalnora.Common.Properties.PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
            propDefinition.Add(pd);

            // Many string defaults from here on are identifiers beginning 'K2BT_' rather than free
            // text, and they are stored exactly as given.
            pd = new Jalnora.Common.Properties.PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
            pd.DisplayName = "Filter Summary Empty State Message";
            propDefinition.Add(pd);

            // Backs the static IncludeGenericFilter property. Its description states that this
            // value seeds the same-named property in Filter nodes.
            pd = new Jalnora.Common.Properties.PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
            pd.DisplayName = "Include Generic Filter";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
            pd.DisplayName = "Generic Filter Invite Message";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
            pd.DisplayName = "Generic Filter Report Label";
            propDefinition.Add(pd);

            // Theme reference whose default is an empty KBObjectReference instead of null.
            // DefaultThemeResolver is attached, and the settings attribute allows only
            // ObjClass.Theme, with AllowNone and AllowMissingObject both false.
            pd = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultThemeResolver());
            pd.DisplayName = "WebTheme";
            kbObjectReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
            kbObjectReferenceSettings.DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType);
            kbObjectReferenceSettings.AllowNone = false;
            kbObjectReferenceSettings.AllowMissingObject = false;
            pd.Attributes = new System.Attribute[] { kbObjectReferenceSettings };
            propDefinition.Add(pd);

            // Added as supplied by ResponsiveWebThemeProperty, so this method sets none of its
            // fields.
            propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

            pd = new Jalnora.Common.Properties.PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
            pd.DisplayName = "Set Object Theme";
            propDefinition.Add(pd);

            // Definition owned by DefaultUxConfigurationProperty, which the static
            // DefaultUXConfiguration property reads through, so its key is defined in that class.
            propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

            // No constant default is passed; DefaultWebUserExperienceResolver is attached.
            // GetSmoothUXValue reads this key and compares it with SMOOTHUX.
            pd = new Jalnora.Common.Properties.PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
            pd.DisplayName = "Web User Experience";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultWebUserExperienceResolver());
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
            pd.DisplayName = "Use contextual title for descriptions";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
            pd.DisplayName = "OrderedBy";
            propDefinition.Add(pd);

            // The tooltip texts have null defaults and get their text only from
            // LanguageStringResolver. The grid and freestyle entries pass identical strings.
            pd = new Jalnora.Common.Properties.PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
            pd.DisplayName = "GridLevelHeaderTitle";
            pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
            pd.DisplayName = "FreeStyleLevelHeaderTitle";
            pd.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
            propDefinition.Add(pd);

            // Image reference whose settings attribute is built inline with the same values
            // ImageRestriction sets: ObjClass.Image only, MustNone, SelfExclude, AllowNone and
            // AllowMissingObject false. DefaultSelectActionInComboImageResolver is then attached.
            pd = new Jalnora.Common.Properties.PropDefinition("SelectActionInComboImage", typeof(Jalnora.Architecture.Common.Objects.KBObjectReference), "\\General\\Actions");
            pd.DisplayName = "SelectActionInComboImage";
            kbObjectReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            kbObjectReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.MustNone;
            kbObjectReferenceSettings.SelfExclude = true;
            kbObjectReferenceSettings.AllowNone = false;
            kbObjectReferenceSettings.AllowMissingObject = false;
            pd.Attributes = new System.Attribute[] { kbObjectReferenceSettings };
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultSelectActionInComboImageResolver());
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
            pd.DisplayName = "SelectActionInComboTooltip";
            propDefinition.Add(pd);

            // Constant default false, with UXConfigurationDefaultResolver(false, false, true).
            // HideSearchButton, ExecuteComboActionOnClick, ShowActionsOnlyIfAvailable,
            // GenerateMessageQueueDisplayCode, UseNewPagination and GenerateGridSettings below
            // pass (true, true, false) instead.
            pd = new Jalnora.Common.Properties.PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
            pd.DisplayName = "Add Start/End Captions In Combo Actions";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(false, false, true));
            propDefinition.Add(pd);

            // Closed set of 'OnlyVisibleRows' and 'AllSelectedRows', defaulting to
            // 'AllSelectedRows'.
            pd = new Jalnora.Common.Properties.PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
            pd.DisplayName = "RowSelectionScope";
            pd.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
            pd.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
            propDefinition.Add(pd);

            pd = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
            pd.DisplayName = "ErrorMoreThanOneRowSelected";
            propDefinition.Add(pd);

            pd = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
            pd.DisplayName = "ErrorNoneRowsSelected";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
            pd.DisplayName = "Default Action Refresh Grid Value";
            propDefinition.Add(pd);

            // Unlike its neighbours, this default includes its own double-quote characters, so the
            // stored text is the identifier wrapped in quotes.
            pd = new Jalnora.Common.Properties.PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
            pd.DisplayName = "ConfirmMessage";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
            pd.DisplayName = "ConfirmOK";
            propDefinition.Add(pd);

            // The constant default is null, and the class value comes only from the attached
            // UXConfigurationDefaultResolver. ConfirmCancelClass below follows the same pattern
            // with its own three values.
            pd = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
            pd.DisplayName = "ConfirmOKClass";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
            pd.DisplayName = "ConfirmCancel";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
            pd.DisplayName = "ConfirmCancelClass";
            propDefinition.Add(pd);

            // Has no display name, unlike the pop-up size entries after it.
            pd = new Jalnora.Common.Properties.PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
            propDefinition.Add(pd);

            // The pop-up size defaults are plain integers, 430 for height and 650 for width; no
            // unit appears in this code.
            pd = new Jalnora.Common.Properties.PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
            pd.DisplayName = "PopUpHeight";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
            pd.DisplayName = "PopUpWidth";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
            pd.DisplayName = "Hide Search Button";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
            pd.DisplayName = "Execute Combo Action On Click";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
            pd.DisplayName = "ImageActionColumnWidth";
            propDefinition.Add(pd);

            // Report fonts are typed System.Drawing.Font and passed FontEditor and FontConverter
            // as editor and converter types. Their defaults use the generic monospace family with
            // sizes in points, the unit of the Font(FontFamily, float, FontStyle) constructor: 26
            // bold for the title, 20 bold for not-authorized text and 8 for the filter, column and
            // row fonts. A new Font is created each time this method runs.
            pd = new Jalnora.Common.Properties.PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Title Font";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "NotAuthorized Font";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Filter Desc Font";
            propDefinition.Add(pd);

            // Same size as FontFilterDesc but built with the two-argument style overload, so it is
            // regular rather than bold; FontRowField below is also regular.
            pd = new Jalnora.Common.Properties.PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Filter Field Font";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
            pd.DisplayName = "Columns Font";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
            pd.DisplayName = "Row Field Font";
            propDefinition.Add(pd);

            // Goes under the deeper 'Report\\Label' category, while the other report entries sit
            // directly in '\\General\\Report'.
            pd = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
            pd.DisplayName = "NotAuthorizedToViewReport";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
            pd.DisplayName = "SpaceBetweenColumns";
            propDefinition.Add(pd);
            
            // Security switches, both true by default.
            pd = new Jalnora.Common.Properties.PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by K2B Tools", true);
            pd.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
            pd.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
            pd.DisplayName = "UseBaseTrn";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
            pd.DisplayName = "NoResultsLabel";
            propDefinition.Add(pd);

            // This description comes from Messages.RecordCountCaptionHelper rather than a literal.
            pd = new Jalnora.Common.Properties.PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
            pd.DisplayName = "RecordCountCaption";
            propDefinition.Add(pd);

            // The default is a single comma-separated string of ten class names with no spaces.
            pd = new Jalnora.Common.Properties.PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
            pd.DisplayName = "AvailableConditionalClasses";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
            pd.DisplayName = "ShowActionsOnlyIfAvailable";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            // UseGenexusPaging defaults to false, while UseNewPagination later defaults to true;
            // they are separate keys.
            pd = new Jalnora.Common.Properties.PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
            pd.DisplayName = "UseGenexusPaging";
            propDefinition.Add(pd);

            // Data selector reference with no constant default and no resolver. Its inline
            // settings mirror ImageRestriction but allow ObjClass.DataSelector.
            pd = new Jalnora.Common.Properties.PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
            pd.DisplayName = "UniversalDefaultDataSelector";
            kbObjectReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
            kbObjectReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.MustNone;
            kbObjectReferenceSettings.SelfExclude = true;
            kbObjectReferenceSettings.AllowNone = false;
            kbObjectReferenceSettings.AllowMissingObject = false;
            pd.Attributes = new System.Attribute[] { kbObjectReferenceSettings };
            propDefinition.Add(pd);

            // Enum default ResetFilters. The separate IncludeCleanFiltersAction switch below
            // defaults to false.
            pd = new Jalnora.Common.Properties.PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
            pd.DisplayName = "CleanFiltersActionBehavior";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
            pd.DisplayName = "IncludeCleanFiltersAction";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
            pd.DisplayName = "GenerateMessageQueueDisplayCode";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            // Stored under 'UseNewPagination' but displayed as 'UsePaginationBar', so code has to
            // read the key, not the display name.
            pd = new Jalnora.Common.Properties.PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
            pd.DisplayName = "UsePaginationBar";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            // The key 'PageLastCaption' is displayed as 'Page Previous Caption'. Defaults are the
            // literal HTML entity texts '&laquo;' and '&raquo;', kept as written, and both caption
            // entries attach PaginationBarVisibleResolver.
            pd = new Jalnora.Common.Properties.PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            pd.DisplayName = "Page Previous Caption";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
            pd.DisplayName = "Page Next Caption";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.PaginationBarVisibleResolver());
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
            pd.DisplayName = "RowsPerPage";
            propDefinition.Add(pd);

            // Uses the six-argument overload, passing the description text twice before the
            // boolean default true.
            pd = new Jalnora.Common.Properties.PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
            pd.DisplayName = "PersistSelectedRows";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
            pd.DisplayName = "CheckBox Column Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
            pd.DisplayName = "Check All Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
            pd.DisplayName = "Check All And Grid Container Class";
            propDefinition.Add(pd);

            // Start of the 'Grid\\GridSettings' subcategory, in which the remaining entries hold
            // labels, a symbol and theme class names.
            pd = new Jalnora.Common.Properties.PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in K2B Entity Services and K2B Prompt", true);
            pd.DisplayName = "GenerateGridSettings";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver(true, true, false));
            propDefinition.Add(pd);

            // No constant default; only GridSettingsLabelresolver is attached, with the key
            // spelled as written there.
            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
            pd.DisplayName = "GridSettingsLabel";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsSaveLabel", typeof(string), "\\General\\Grid\\GridSettings", "Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
            pd.DisplayName = "GridSettingsSaveLabel";
            propDefinition.Add(pd);

            // No constant default. The three resolver values are an empty string, the numeric
            // character reference '&#x25BC;' and another empty string, all kept as literal text.
            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
            pd.DisplayName = "GridSettingsExpandSymbol";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("", "&#x25BC;", ""));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsContainerClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the table containing the grid settings menu", "LanviRaTable_GridSettingsContainer");
            pd.DisplayName = "GridSettingsContainerClass";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsTitleClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class for the grid settings' title control (used to toggle the menu)", "LanviRaTextBlock_GridSettingsTitle");
            pd.DisplayName = "GridSettingsTitleClass";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used in the section displayed when grid settings are shown", "LanviRaTable_GridSettings");
            pd.DisplayName = "GridSettingsSectionClass";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsContentSectionClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class containing the content for the grid settings menu (this section excludes the \"Save\" button", "LanviRaTable_GridSettingsContent");
            pd.DisplayName = "GridSettingsContentSectionClass";
            propDefinition.Add(pd);

            // Constant default 'LanviRaButton_MainAction', plus
            // UXConfigurationDefaultResolver('LanviRaButton_MinimalAction',
            // 'LanviRaButton_MainAction', '').
            pd = new Jalnora.Common.Properties.PropDefinition("GridSettingsSaveButtonClass", typeof(string), "\\General\\Grid\\GridSettings", "Theme class used when generating the grid settings' control \"Save\" action.", "LanviRaButton_MainAction");
            pd.DisplayName = "GridSettingsSaveButtonClass";
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
            propDefinition.Add(pd);

            // The default is assigned through DefaultValue after construction, not passed as a
            // constructor argument; several advanced filter classes below do the same.
            pd = new Jalnora.Common.Properties.PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
            pd.DisplayName = "No Skip Responsive Sizes Default";
            pd.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
            propDefinition.Add(pd);

            // The advanced filter entries sit under 'Grid\\Advanced Filters', outside the
            // 'General' tree used above. The start state below defaults to OpenIfInUse and
            // attaches CollapsibleAdvancedFiltersStartStateVisibleResolver.
            pd = new Jalnora.Common.Properties.PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
            pd.DisplayName = "Generate Collapsible Advanced Filters";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
            pd.DisplayName = "Collapsible Advanced Filters Start State";
            pd.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
            propDefinition.Add(pd);

            pd = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
            pd.DisplayName = "Advanced Filters Title";
            propDefinition.Add(pd);

            pd = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
            pd.DisplayName = "Advanced Filters Empty State Text";
            propDefinition.Add(pd);

            // Four class defaults set through DefaultValue, with empty descriptions.
            pd = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Group_AdvancedFilters";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRa_AdvancedFilterRow";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRa_FilterOptionCombo";
            propDefinition.Add(pd);

            pd = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
            propDefinition.Add(pd);

            pd = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(pd);

            // Image reference with inline settings equal to ImageRestriction's and no resolver
            // attached. The remove-filter image further down adds
            // RemoveFilterActionImageDefaultResolver.
            pd = new Jalnora.Common.Properties.PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            kbObjectReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            kbObjectReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.MustNone;
            kbObjectReferenceSettings.SelfExclude = true;
            kbObjectReferenceSettings.AllowNone = false;
            kbObjectReferenceSettings.AllowMissingObject = false;
            pd.Attributes = new System.Attribute[] { kbObjectReferenceSettings };
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "LanviRaButton_FlatAction";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
            propDefinition.Add(pd);

            // No constant default; only AddFilterActionAlternateTextResolver is attached.
            // RemoveFilterActionAlternateText below follows the same pattern with its own
            // resolver.
            pd = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");            
            pd.Resolvers.Add(new AddFilterActionAlternateTextResolver());
            propDefinition.Add(pd);            

            pd = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
            kbObjectReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            kbObjectReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.MustNone;
            kbObjectReferenceSettings.SelfExclude = true;
            kbObjectReferenceSettings.AllowNone = false;
            kbObjectReferenceSettings.AllowMissingObject = false;
            pd.Attributes = new System.Attribute[] { kbObjectReferenceSettings };
            pd.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
            pd.DefaultValue = "Image_Action";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
            pd.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
            propDefinition.Add(pd);

            // MultipleCombo settings begin here: an integer default of 3 for summary items, and
            // search in list enabled by default.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
            pd.DisplayName = "Summary Max Visible Items";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            pd.DisplayName = "Allow Search In List";
            propDefinition.Add(pd);

            // LanguageStringResolver receives three empty strings, so all of its values are empty
            // text.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
            pd.DisplayName = "Search In List Invite Message";
            pd.Resolvers.Add(new LanguageStringResolver("", "", ""));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
            pd.DisplayName = "Generate Clear Selection Action";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Caption";
            propDefinition.Add(pd);

            // ImageRestriction with a null default and no resolver. The alternate-text entry
            // further down passes this exact key to ObjectReferenceNotNullVisibleResolver, so the
            // two strings must stay identical.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);            
            pd.DisplayName = "Clear Selection Action Image";
            ImageRestriction(pd);
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
            pd.DisplayName = "Clear Selection Action Class";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Tooltip";
            propDefinition.Add(pd);

            // ObjectReferenceNotNullVisibleResolver is given the key of the image setting above.
            // The add-tag and remove-tag alternate texts do the same with their own image keys.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
            pd.DisplayName = "Clear Selection Action Alternate Text";
            pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
            pd.DisplayName = "Expand Label Caption";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
            pd.DisplayName = "Main Table Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
            pd.DisplayName = "Table Container Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
            pd.DisplayName = "Table Filter Title Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
            pd.DisplayName = "Combo Title Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
            pd.DisplayName = "List Container Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
            pd.DisplayName = "List Filter Variable Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
            pd.DisplayName = "Grid Class";
			propDefinition.Add(pd);

            // Null default, so no class is registered for this table.
            // MultipleFiltersTagsGridContainerClass and MultipleFiltersTagsTableAllItemsClass
            // below are also null.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
            pd.DisplayName = "Table Items To Select Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
            pd.DisplayName = "Label Item To Select Class";
            propDefinition.Add(pd);

            // The TagsCollection subcategory begins here: invite message, column count (integer
            // default 2), add and remove tag actions, then class names.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
            pd.DisplayName = "Filter Invite Message";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
            pd.DisplayName = "Tags Columns";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");            
            pd.DisplayName = "Add Tag Action Caption";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            pd.DisplayName = "Add Tag Action Image";
            ImageRestriction(pd);
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
            pd.DisplayName = "Add Tag Action Class";
            propDefinition.Add(pd);

            // Four-argument form: the identifier here is in the description position, and no
            // constant default is passed.
            pd = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
            pd.DisplayName = "Add Tag Action Tooltip";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
            pd.DisplayName = "Add Tag Action AlternateText";
            pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
            propDefinition.Add(pd);

            // The remove-tag caption defaults to empty text. The remove-tag image applies
            // ImageRestriction and then attaches DefaultImageResolver('K2BActionTagRemove').
            pd = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            pd.DisplayName = "Remove Tag Action Caption";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
            pd.DisplayName = "Remove Tag Action Image";
            ImageRestriction(pd);
            pd.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.DefaultImageResolver("K2BActionTagRemove"));
            propDefinition.Add(pd);

            pd = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
            pd.DisplayName = "Remove Tag Action Class";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            pd.DisplayName = "Remove Tag Action Tooltip";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
            pd.DisplayName = "Remove Tag Action AlternateText";
            pd.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
            propDefinition.Add(pd);

            // The default holds two class names separated by a space, stored as one string.
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
            pd.DisplayName = "Table Container Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            pd.DisplayName = "Table Grid Container Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
            pd.DisplayName = "Grid Class";
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
            pd.DisplayName = "Responsive Table Inside Grid Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
            pd.DisplayName = "Table All Items Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
            pd.DisplayName = "Table Selected Items Container Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
            pd.DisplayName = "Selected Description Variable Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
            pd.DisplayName = "Invisible Selected Value Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
            pd.DisplayName = "Items To Select Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
            pd.DisplayName = "Tags Variable Class";
            propDefinition.Add(pd);
            
            // Date range filters begin here, with their use in grid generation enabled by default.
            pd = new Jalnora.Common.Properties.PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
            pd.DisplayName = "Use Date Range Filters In Grid Generation";
            propDefinition.Add(pd);

            // Collection-typed setting edited through the editor named by EditorTypeName, given as
            // a string type name. Its default text comes from resources, passed in the order
            // Spanish, English, Portuguese.
            pd = new Jalnora.Common.Properties.PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
            pd.DisplayName = "Default Semantic Date Ranges";
            pd.EditorTypeName = "Artech.K2B.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
            pd.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
            pd.DisplayName = "Main Table Class";
            propDefinition.Add(pd);

            // Empty string default, unlike the null defaults used by other unset class settings.
            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
            pd.DisplayName = "Manual Definition Table Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
            pd.DisplayName = "Separator Class";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
            pd.DisplayName = "Separator Text";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
            pd.DisplayName = "Manual Definition Option Text";
            propDefinition.Add(pd);

            // Expression text in lower case ('serverdate() - 30', 'servernow()'), stored verbatim
            // like the General filter dates.
            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
            pd.DisplayName = "Manual Definition Default Date From";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
            pd.DisplayName = "Manual Definition Default Date To";
            propDefinition.Add(pd);

			// Order settings: server-side header sorting is on by default, and the order-by combo
			// for simple orders is off.
			pd = new Jalnora.Common.Properties.PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
            pd.DisplayName = "GenerateColumnHeaderSortingInServer";
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
            pd.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
            propDefinition.Add(pd);

            // Client sorting is off by default and attaches
            // ActivateSortablePropertyVisibleResolver. Reads must use the key
            // 'ActivateSortablePropery' exactly as spelled.
            pd = new Jalnora.Common.Properties.PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);            
            pd.DisplayName = "Activate Sortable Grids (Client Sorting)";
            pd.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
            propDefinition.Add(pd);

            // Caption defaults are given per attribute type. Each description says that
            // <AttDescription> in the caption is replaced with the attribute's description.
            pd = new Jalnora.Common.Properties.PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(pd);

            pd = new Jalnora.Common.Properties.PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
            propDefinition.Add(pd);
            
            // The other-type captions reuse the numeric ascending and character descending
            // identifiers as defaults, so those identifiers serve both pairs.
            pd = new Jalnora.Common.Properties.PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
            propDefinition.Add(pd);
            
            pd = new Jalnora.Common.Properties.PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
            propDefinition.Add(pd);

            // Empty category and description with no constant default; only
            // GenerateListProgramsResolver is attached.
            pd = new Jalnora.Common.Properties.PropDefinition("GenerateListPrograms", typeof(bool), "", "");
            pd.Resolvers.Add(new GenerateListProgramsResolver());
            propDefinition.Add(pd);

            // The category 'Filters' stands alone, outside the 'General' and 'Grid' trees. The
            // default wraps &<varName> in '%' on each side and uses escaped double quotes for the
            // literal pieces.
            pd = new Jalnora.Common.Properties.PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
            propDefinition.Add(pd);

            // Fetches the inherited Name and Description definitions, which exist only because the
            // base call ran first, and attaches InvisibleResolver to each.
            propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
            propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
        }

        /// <summary>
        /// Maps the stored WebUserExperience value to a two-way string: only SMOOTHUX yields
        /// 'SMOOTH', and any other value gives 'COMPATIBLE'. It reads this instance's property,
        /// unlike the static accessors, which go through Instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSmoothUXValue()
        {
            return GetPropertyValue<WebUserExperience_Enum>("WebUserExperience") == WebUserExperience_Enum.SMOOTHUX ? "SMOOTH" : "COMPATIBLE";
        }

        /// <summary>
        /// String.Equals here is an ordinal, case-sensitive comparison against the exact text
        /// GetSmoothUXValue returns, so the two methods must keep the same literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue().Equals("SMOOTH");
        }

        /// <summary>
        /// Replaces the definition's Attributes array with a single reference-settings attribute
        /// limited to image objects: DeclareReferences MustNone, SelfExclude true, AllowNone and
        /// AllowMissingObject false. Any attributes set earlier on that definition are dropped, so
        /// apply it before adding others; resolvers are untouched, which is why callers add them
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImageRestriction(PropDefinition definition)
        {
            KBObjectReferenceSettingsAttribute attribute;
            attribute = new KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
            attribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.MustNone;
            attribute.SelfExclude = true;
            attribute.AllowNone = false;
            attribute.AllowMissingObject = false;
            definition.Attributes = new System.Attribute[] { attribute };
        }
    }
}
