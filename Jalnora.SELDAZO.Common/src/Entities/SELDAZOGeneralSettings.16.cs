/*
 * Holds the single settings object of a knowledge base model and exposes its values as static
 * properties. The nested settings class finds that object by a fixed Guid, builds a new one when
 * the lookup finds nothing, and gives a found object the fixed Guid when its own differs. The
 * static accessors all work through Instance, so they read and write the settings of the context
 * model, never of a model the caller picks. ExtendObjectPropertyDefinition builds the property
 * table behind those accessors, and every string key they use is registered there with its type,
 * category path, default and resolvers. GetSmoothUXValue and HasSmoothUX reduce the
 * WebUserExperience value of the object they are called on to a two-way answer.
 */
using System;
using System.Drawing;
using System.Reflection;
using LanviRa.Resources;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Properties.MODEL;



namespace Jalnora.SELDAZO.Common.Entities
{

	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.Settings | SELDAZOObjectTypes.LanviRa)]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		/// <summary>
		/// Lookup strategy handed to SingleInstanceObject: its Get override finds or builds the
		/// settings object of one model. The static field below holds the single instance of this
		/// class that both InstanceCache and Instance expose.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Returns a settings object for the model and never returns null. Three outcomes are
			/// possible: a stored object with the fixed Guid is returned as found; a stored object
			/// whose Guid differs is given the fixed Guid and, when the version is not frozen,
			/// saved; and when nothing is found a new object is built.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				SELDAZOGeneralSettings instance = null;

				// The key is looked up twice, once for the null test and once for the fetch. When
				// the key is absent, instance stays null and the creation branch below runs. The
				// as-cast also gives null when the stored object belongs to another class, which
				// leads to the same branch.
				if (Jalnora.Architecture.Common.Objects.KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					instance = Jalnora.Architecture.Common.Objects.KBObject.Get(model, Jalnora.Architecture.Common.Objects.KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as SELDAZOGeneralSettings;
				}

				// Worked out before the branches so the Guid repair can skip the save on a frozen
				// version. A model with no KBVersion counts as not frozen and is saved.
				bool isFrozen = model.KBVersion != null && model.KBVersion.IsFrozen;

				if (instance == null)
				{
					// The object is built for this model here, and nothing in this branch saves
					// it.
					instance = new SELDAZOGeneralSettings(model);
				}
				else if (!instance.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					// The Guid is changed on the returned object before the frozen check. On a
					// frozen version the caller still sees the fixed Guid, but the change exists
					// only in memory.
					instance.Guid = _GeneralSettingsObjectGUID;

					Jalnora.Architecture.Common.Objects.KBObjectSavePreferences prefs = new Jalnora.Architecture.Common.Objects.KBObjectSavePreferences();
					if (!isFrozen)
					{
						// The save happens only when the version is not frozen, with ForceSave set
						// on the preferences passed to Save.
						prefs.ForceSave = true;
						instance.Save(prefs);
					}
				}

				return instance;
			}
		}

		/// <summary>
		/// Fixed identity of the settings object. Get uses it both for the lookup and to rewrite a
		/// mismatched object, so changing this value means stored objects under the old Guid are no
		/// longer found, and a new object is built instead.
		/// </summary>
		private static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Built once when the class is initialized and shared by every caller; InstanceCache
		/// returns it and Instance reads its Instance property.
		/// </summary>
		private static readonly settings instance = new settings();

		/// <summary>
		/// Hands out the private lookup object typed as its base class, so callers outside can use
		/// SingleInstanceObject members without seeing the nested type.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return instance; }
		}



		/// <summary>
		/// The settings object supplied by the base class of the lookup object.
		/// GetSELDAZOGeneralSettings returns it without a lookup when the requested model is the
		/// context model. Each static property below reads and writes through this object.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return instance.Instance; }
		}

		// Load general settings object
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// Two paths. For the context model, the shared Instance is returned. For any other
			// model, Get runs the full Guid lookup each time and may build or re-save an object,
			// because that override keeps no result between calls.
			if (model == LanviRa.Utils.Context.Model)
			{
				return Instance;
			}
			return instance.Get(model);
		}
		#region "Properties"
		#region "Properties - UX"

        /// <summary>
        /// Storage and conversion belong to DefaultUxConfigurationProperty, whose
        /// PropertyDefinition is registered in ExtendObjectPropertyDefinition. Both get and set act
        /// on the context model's settings object.
        /// </summary>
        public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value);                
            }
        }

		#endregion

		#region "Properties - Transaction"

		/// <summary>
		/// Stored as text because the definition under this key declares the type string. The
		/// setter writes value.ToString(), and the getter turns the stored text back into the value
		/// through Property&lt;DescriptionLayoutValue&gt;.ConvertTo. The key
		/// TransactionDescriptionsLayout, with the plural, must stay identical to the registered
		/// name.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				Instance.SetPropertyValue(
                    "TransactionDescriptionsLayout",
                    value.ToString()
                );
			}
		}

		#endregion
		#region "Properties - Filters"

		/// <summary>
		/// Same text round trip as TransactionDescriptionLayout, under the key
		/// FiltersDescriptionsLayout. That key is also declared as string, with Left and Top handed
		/// to its BasicValuesResolver.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
                return LanviRa.Utils.Property<DescriptionLayoutValue>.ConvertTo(Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue(
                    "FiltersDescriptionsLayout",
                    value.ToString()
                );
			}
		}

		/// <summary>
		/// Unlike the layout properties, the bool is stored as is, which matches the bool type of
		/// its definition, registered with a default of true. The getter still routes the stored
		/// value through Property&lt;bool&gt;.ConvertTo.
		/// </summary>
		public static bool IncludeGenericFilter
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
                return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("IncludeGenericFilter"));
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue(
                    "IncludeGenericFilter",
                    value
                );
			}
		}


		#endregion
        #region "Properties - Actions"

		/// <summary>
		/// Stores the typed value without turning it into text, because its definition declares the
		/// GridActionsVisibility type itself. That definition passes null as its default and
		/// attaches a GridActionsVisibilityResolver.
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
                return LanviRa.Utils.Property<GridActionsVisibility>.ConvertTo(Instance.GetPropertyValue("GridActionsVisibility"));
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
                Instance.SetPropertyValue(
                    "GridActionsVisibility", 
                    value
                );
			}
		}
		#endregion
		#region "Properties - Grid"

		/// <summary>
		/// Backed by a bool definition registered with false as its last constructor argument. The
		/// getter converts the stored value with Property&lt;bool&gt;.ConvertTo, like
		/// IncludeGenericFilter.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
                return LanviRa.Utils.Property<bool>.ConvertTo(Instance.GetPropertyValue("GenerateRecordCountTextblock"));
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue(
                    "GenerateRecordCountTextblock", 
                    value
                );
			}
		}
		#endregion
		#region "Properties - Report"

		/// <summary>
		/// Goes through GeneratePanelTitlesProperty rather than a string key. The
		/// PropertyDefinition of that helper is the first entry ExtendObjectPropertyDefinition
		/// adds, with a description taken from the resource messages.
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

		#endregion
		#region "Properties - Responsive Web Design"
        #region "Properties - Responsive Collapsible Component"

		/// <summary>
		/// Holds a reference to an image object. The definition of this property is limited to
		/// images by ImageRestriction and has an ImageResolver built from a fixed name attached.
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage");
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue("CollapsibleOpenImage", value);
			}
		}

		/// <summary>
		/// Turns the stored reference into the object's name. The reference's EntityKey is looked
		/// up in the model of the context settings object, and this lookup runs again on every
		/// read.
		/// </summary>
		public static string CollapsibleOpenImageName
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (KBObject.Get(Instance.Model, CollapsibleOpenImage.EntityKey)).Name;
			}
		}

		/// <summary>
		/// String class names read and written by key on the context model's settings object.
		/// ComponentContainerClass and ComponentIconClass below follow the same pattern, each with
		/// its own registered default.
		/// </summary>
		public static string ComponentContainerCollapsedClass
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			    // Default is "LanviRaTable_CollapsedComponentContainer" from the definition.
			    return Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass");
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue("ComponentContainerCollapsedClass", (string)value);
			}
		}

		public static string ComponentContainerClass
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			    // Default is "LanviRaTable_ComponentContainer" from the definition.
			    return Instance.GetPropertyValue<string>("ComponentContainerClass");
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue("ComponentContainerClass", (string)value);
			}
		}

		public static string ComponentIconClass
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			    // Default is "LanviRaImage_ComponentIcon" from the definition.
			    return Instance.GetPropertyValue<string>("ComponentIconClass");
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue("ComponentIconClass", (string)value);
			}
		}

		/// <summary>
		/// Paired with CollapsibleOpenImage. Its definition differs only in display name and in the
		/// fixed name given to its ImageResolver.
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage");
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
                Instance.SetPropertyValue("CollapsibleCollapseImage", value);
			}
		}

		/// <summary>
		/// Same object lookup as CollapsibleOpenImageName, applied to the collapse image reference.
		/// </summary>
		public static string CollapsibleCollapseImageName
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (KBObject.Get(Instance.Model, CollapsibleCollapseImage.EntityKey)).Name;
			}
		}
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Reads the informational version of the assembly that declares this class and parses it
        /// into a Version.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version(((typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false))[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}

        /// <summary>
        /// Builds the property table one definition at a time through a single reused prop
        /// variable. Each block creates or fetches a PropDefinition, sets its display name,
        /// description, resolvers or attributes, and adds it before the variable is reassigned.
        /// Constructor arguments follow the order name, type, category path, description and
        /// default; the font entries add an editor type and a converter type after these.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(PropertiesDefinition propDefinition)
		{
			// Runs before any addition, so the base definitions are already in the table. Name and
			// Description, which are fetched at the end of this method, are not added anywhere in
			// it.
			base.ExtendObjectPropertyDefinition(propDefinition);

			PropDefinition prop;

			// Taken from the helper that also backs the GeneratePanelTitles accessor, then given
			// its description from the resource messages before it is added.
			prop = GeneratePanelTitlesProperty.PropertyDefinition;
			prop.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(prop);

			// The description slot repeats the name here, and false is the default that the
			// GenerateRecordCountTextblock accessor falls back on.
			prop = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			prop.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(prop);

			// Registered with null as the default and a GridActionsVisibilityResolver attached.
			// The static GridActionsVisibility accessor stores the typed value under this name.
			prop = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			prop.Resolvers.Add(new GridActionsVisibilityResolver());
			prop.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(prop);

			// Category paths are separated by backslashes, so this entry sits under General, then
			// Transaction. Some later entries start the path with a backslash and others start at
			// Grid, Labels or Filters.
			prop = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			prop.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(prop);

            // Declared as string, although its accessor works with DescriptionLayoutValue. The
            // accessor bridges the two through ToString and ConvertTo, so the string type here
            // must stay.
            prop = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			prop.DisplayName = "Descriptions Layout";
			// The converter is given as an assembly-qualified type name string, so it is found by
			// name rather than passed as a Type object. SearchButtonLayout,
			// FiltersDescriptionsLayout and RowSelectionScope use the same form.
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			// Two resolvers are attached in this order: BasicValuesResolver with Left and Top,
			// then UXConfigurationDefaultResolver with the three values Top, Left and Left.
			prop.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// Image references are registered with a null default. ImageRestriction must run
			// before any other assignment to Attributes, because it replaces the whole Attributes
			// array.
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

			prop = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			prop.DisplayName = "Component Icon Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			prop.DisplayName = "Component Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			prop.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			prop.DisplayName = "Generate Date Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			prop.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			prop.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			prop.DisplayName = "Label Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			prop.DisplayName = "Label Date To";
			prop.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(prop);

			// The default is stored as expression text, not as a date. This method never evaluates
			// it, and DefaultDateTo and the date range defaults further down keep the same form.
			prop = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			prop.DisplayName = "Default Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			prop.DisplayName = "Default Date To";
			propDefinition.Add(prop);

			prop = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			prop.DisplayName = "Search Button Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("Right", "Bottom"));
			propDefinition.Add(prop);

			// The default is a template with angle-bracket placeholders for the attribute and
			// variable names. GenericFilterStringSearchTemplate, at the end of the method, holds a
			// second template of the same kind.
			prop = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			prop.DisplayName = "String Search";
			propDefinition.Add(prop);

			prop = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			prop.DisplayName = "Descriptions Layout";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("Left", "Top"));
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(prop);

			// A reference limited to procedure objects by the attribute below, with AllowNone set
			// to true. It is the only reference here that accepts no selection; the theme and
			// image references set AllowNone to false.
			prop = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			prop.DisplayName = "Default Summary Generator";
			prop.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			KBObjectReferenceSettingsAttribute defaultSummaryGeneratorRef = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Procedure,
			});
			// Declared as a hard reference, like the theme reference. The image and data selector
			// references in this method use WeakExternal.
			defaultSummaryGeneratorRef.DeclareReferences = ReferenceType.Hard;
			defaultSummaryGeneratorRef.AllowNone = true;
			defaultSummaryGeneratorRef.AllowMissingObject = false;
			// Attributes is replaced by a one-element array holding only this settings attribute,
			// so nothing else may be assigned to Attributes after this point for this definition.
			prop.Attributes = new Attribute[] { defaultSummaryGeneratorRef };
			propDefinition.Add(prop);

			// An enum-typed property with Tags as its default. It is stored with the enum type
			// rather than as text.
			prop = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(prop);

			prop = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			prop.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(prop);

			// Default true. The IncludeGenericFilter accessor reads and writes this bool directly
			// under the same key.
			prop = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			prop.DisplayName = "Include Generic Filter";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			prop.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(prop);

			prop = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			prop.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(prop);

            // The default is a new, empty KBObjectReference rather than null, and the attribute
            // below sets AllowNone to false. Theme objects are the only class allowed.
            prop = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", new KBObjectReference());
			prop.Resolvers.Add(new DefaultThemeResolver());
			prop.DisplayName = "WebTheme";
			KBObjectReferenceSettingsAttribute themeAttr = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Theme, 
			});
			themeAttr.DeclareReferences = ReferenceType.Hard;
			themeAttr.AllowNone = false;
			themeAttr.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { themeAttr };
			propDefinition.Add(prop);

			// A definition supplied by a helper and added without local changes.
			propDefinition.Add(ResponsiveWebThemeProperty.PropertyDefinition);

			prop = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			prop.DisplayName = "Set Object Theme";
			propDefinition.Add(prop);

			// Backs the DefaultUXConfiguration accessor through DefaultUxConfigurationProperty.
			propDefinition.Add(DefaultUxConfigurationProperty.PropertyDefinition);

			// Registered without a default argument and with DefaultWebUserExperienceResolver
			// attached. GetSmoothUXValue reads this property by the same name, so renaming it here
			// breaks that method.
			prop = new PropDefinition("WebUserExperience", typeof(WebUserExperience_Enum), "\\General\\UX", "");
			prop.DisplayName = "Web User Experience";
			prop.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			// InvisibleResolver is attached here as well as to Name and Description at the end of
			// the method, while the declared default stays true.
			prop.Resolvers.Add(new InvisibleResolver());
			prop.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(prop);

			prop = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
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

			prop = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			prop.DisplayName = "SelectActionInComboImage";
			// Image reference settings written out inline. WeakExternal, SelfExclude, no none and
			// no missing object are the same four settings that ImageRestriction applies, and they
			// are repeated by hand for the advanced filter images below.
			KBObjectReferenceSettingsAttribute selectActionInComboImageRef = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image,
			});
			selectActionInComboImageRef.DeclareReferences = ReferenceType.WeakExternal;
			selectActionInComboImageRef.SelfExclude = true;
			selectActionInComboImageRef.AllowNone = false;
			selectActionInComboImageRef.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { selectActionInComboImageRef };
			prop.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			prop.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			prop.DisplayName = "Add Start/End Captions In Combo Actions";
			// The resolver values here are bools (false, false, true), while the declared default
			// is false. The later boolean definitions with this resolver pass true, true, false.
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(prop);

			// A string chosen from two values, with AllSelectedRows as the default. The default
			// must be spelled exactly as one of the values handed to BasicValuesResolver.
			prop = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			prop.DisplayName = "RowSelectionScope";
			prop.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			prop.Resolvers.Add(new BasicValuesResolver("OnlyVisibleRows", "AllSelectedRows"));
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

			// This default carries literal double quotes around the message name, unlike the
			// neighbouring ConfirmOK and ConfirmCancel defaults.
			prop = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			prop.DisplayName = "ConfirmMessage";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			prop.DisplayName = "ConfirmOK";
			propDefinition.Add(prop);

			// Registered with a null default, and the class name comes among the three strings
			// given to UXConfigurationDefaultResolver. ConfirmCancelClass below does the same with
			// its own three class names.
			prop = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			prop.DisplayName = "ConfirmOKClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			prop.DisplayName = "ConfirmCancel";
			propDefinition.Add(prop);

			prop = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			prop.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(prop);

			prop = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(prop);

			// Plain int defaults for the pop-up size: 430 for the height here and 650 for the
			// width next. PopUpAutoresize, registered just before, defaults to true.
			prop = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			prop.DisplayName = "PopUpHeight";
			propDefinition.Add(prop);

			prop = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			prop.DisplayName = "PopUpWidth";
			propDefinition.Add(prop);

			prop = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			prop.DisplayName = "Hide Search Button";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			prop.DisplayName = "Execute Combo Action On Click";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			prop.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(prop);

			// Font properties pass FontEditor and FontConverter as extra arguments, the standard
			// designer types for editing a Font and converting it to and from text. The default
			// here is a bold, generic monospace font of size 26.
			prop = new PropDefinition("FontTitle", typeof(System.Drawing.Font), "\\General\\Report", "Title Font", new Font(System.Drawing.FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Title Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontNotAuthorized", typeof(System.Drawing.Font), "\\General\\Report", "NotAuthorized Font", new Font(System.Drawing.FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "NotAuthorized Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontFilterDesc", typeof(System.Drawing.Font), "\\General\\Report", "Filter Desc Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Desc Font";
			propDefinition.Add(prop);

			// Field fonts leave out the FontStyle argument, so their default is the regular style
			// at size 8. The description, column and title fonts are bold.
			prop = new PropDefinition("FontFilterField", typeof(System.Drawing.Font), "\\General\\Report", "Filter Field Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Filter Field Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontColumns", typeof(System.Drawing.Font), "\\General\\Report", "Columns Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Columns Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("FontRowField", typeof(System.Drawing.Font), "\\General\\Report", "Row Field Font", new Font(System.Drawing.FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(System.Drawing.FontConverter));
			prop.DisplayName = "Row Field Font";
			propDefinition.Add(prop);

			prop = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			prop.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(prop);

			prop = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			prop.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(prop);

			prop = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			prop.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(prop);

			prop = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			prop.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(prop);

			prop = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			prop.DisplayName = "UseBaseTrn";
			propDefinition.Add(prop);

			prop = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			prop.DisplayName = "NoResultsLabel";
			propDefinition.Add(prop);

			prop = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			prop.DisplayName = "RecordCountCaption";
			propDefinition.Add(prop);

			// The default is one comma-separated string of ten class names, kept as a single
			// string value rather than a list.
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
			KBObjectReferenceSettingsAttribute universalDrOKBObjectRef = new KBObjectReferenceSettingsAttribute(new System.Guid[]
			{
				ObjClass.DataSelector,
			});
			universalDrOKBObjectRef.DeclareReferences = ReferenceType.WeakExternal;
			universalDrOKBObjectRef.SelfExclude = true;
			universalDrOKBObjectRef.AllowNone = false;
			universalDrOKBObjectRef.AllowMissingObject = false;
			prop.Attributes = new Attribute[] { universalDrOKBObjectRef };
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

			prop = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "",  true);
			prop.DisplayName = "UsePaginationBar";
			prop.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(prop);

			prop = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			// Shares PaginationBarVisibleResolver with PageNextCaption, so both captions are
			// governed by the same resolver.
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			prop.DisplayName = "Page Previous Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			prop.DisplayName = "Page Next Caption";
			prop.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(prop);

			prop = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			prop.DisplayName = "RowsPerPage";
			propDefinition.Add(prop);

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
			prop.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(prop);

			// Created without a default argument and then given AlignFields through DefaultValue.
			// Several advanced filter class definitions below set their default the same way.
			prop = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			prop.DisplayName = "No Skip Responsive Sizes Default";
			prop.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(prop);

			// The category starts at Grid rather than General, so the advanced filter and later
			// grid definitions sit outside the General tree used above.
			prop = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			prop.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(prop);

			prop = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			prop.DisplayName = "Collapsible Advanced Filters Start State";
			// The start state defaults to OpenIfInUse and carries its own visibility resolver.
			prop.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			prop.DisplayName = "Advanced Filters Title";
			propDefinition.Add(prop);

			prop = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			prop.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(prop);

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

			prop = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			KBObjectReferenceSettingsAttribute addFilterActionImageRef = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image,
			});
			addFilterActionImageRef.DeclareReferences = ReferenceType.WeakExternal;
			addFilterActionImageRef.SelfExclude = true;
			addFilterActionImageRef.AllowNone = false;
			addFilterActionImageRef.AllowMissingObject = false;
			// Same image reference settings as ImageRestriction, written inline and assigned as
			// the only attribute.
			prop.Attributes = new Attribute[]{ addFilterActionImageRef };
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			prop.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(prop);

			prop = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			prop.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			KBObjectReferenceSettingsAttribute removeFilterActionImageRef = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image,
			});
			removeFilterActionImageRef.DeclareReferences = ReferenceType.WeakExternal;
			removeFilterActionImageRef.SelfExclude = true;
			removeFilterActionImageRef.AllowNone = false;
			removeFilterActionImageRef.AllowMissingObject = false;
			prop.Attributes = new Attribute[]{ removeFilterActionImageRef };
			// Unlike AddFilterActionImage, this image reference also gets a default resolver,
			// added after Attributes is set.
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

			// An integer default of 3, shown under the display name Summary Max Visible Items.
			prop = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", 3);
			prop.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
			prop.DisplayName = "Allow Search In List";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "");
			prop.DisplayName = "Search In List Invite Message";
			prop.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", true);
			prop.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(prop);

			// ImageRestriction limits this reference to images. No resolver is added, so the null
			// default stands.
			prop = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			prop.DisplayName = "Clear Selection Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", null, "K2BT_ClearMultipleFilterSelection");
			prop.DisplayName = "Clear Selection Action Alternate Text";
			// Visibility is tied by name to MultipleFiltersGenerateClearSelectionActionImage
			// through ObjectReferenceNotNullVisibleResolver. Renaming that property means changing
			// this string as well.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "&#x25BC");
			prop.DisplayName = "Expand Label Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboMainTable");
			prop.DisplayName = "Main Table Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTable_MultipleComboContainer");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "K2BT_MultipleComboFilterContainer");
			prop.DisplayName = "Table Filter Title Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaTextBlock_MultipleComboTitle");
			prop.DisplayName = "Combo Title Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRaMultipleFilterListContainer");
			prop.DisplayName = "List Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "LanviRa_FilterAttributeInCombo");
			prop.DisplayName = "List Filter Variable Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "FreeStyleGrid_WPB");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", null);
			prop.DisplayName = "Table Items To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\MultipleCombo", "", "AttributeInMultipleCombo_Filter");
			prop.DisplayName = "Label Item To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterSelect");
			prop.DisplayName = "Filter Invite Message";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", 2);
			prop.DisplayName = "Tags Columns";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			prop.DisplayName = "Add Tag Action Image";
			ImageRestriction(prop);
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaButton_FlatAction");
			prop.DisplayName = "Add Tag Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "K2BT_MultipleFilterAdd");
			prop.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "");
			prop.DisplayName = "Add Tag Action AlternateText";
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			prop.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(prop);

			// ImageRestriction runs before the resolver is added. Resolvers are a separate list
			// from Attributes, so replacing Attributes leaves DefaultImageResolver in place.
			prop = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "");
			prop.DisplayName = "Remove Tag Action Image";
			ImageRestriction(prop);
			prop.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagAction_Remove");
			prop.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(prop);

			prop = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", null, "K2BT_MultipleFilterRemove");
			prop.DisplayName = "Remove Tag Action AlternateText";
			// Same name-linked resolver pattern, pointing at RemoveMultipleFilterTagsActionImage.
			// AddMultipleFilterTagsActionAlternateText above points at its own image property.
			prop.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			prop.DisplayName = "Table Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			prop.DisplayName = "Table Grid Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "FreeStyleGrid");
			prop.DisplayName = "Grid Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTagsCollectionContainer");
			prop.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", null);
			prop.DisplayName = "Table All Items Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaTable_FilterTag");
			prop.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_TagDescription");
			prop.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_Invisible");
			prop.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "K2BT_TagsCollectionFilter_SelectContainer");
			prop.DisplayName = "Items To Select Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), "Grid\\Filters\\MultipleFilters\\TagsCollection", "", "LanviRaAttribute_BorderlessFilter");
			prop.DisplayName = "Tags Variable Class";
			propDefinition.Add(prop);

			prop = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			prop.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(prop);

			// A collection-typed property whose editor is named by a full type name string. The
			// editor class is therefore found by name and not referenced from this assembly.
			prop = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			prop.DisplayName = "Default Semantic Date Ranges";
			prop.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			// The default sets come from three resource strings passed to LanguageStringResolver
			// in the same order as the literal strings the other language resolvers receive.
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

			// Expression text again, stored as given and handed on unchanged, like
			// DefaultDateFrom.
			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			prop.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(prop);

			prop = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			prop.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(prop);

			// Default OneField. The description on the next lines states when instances ignore it,
			// which is decided outside this method.
			prop = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			prop.DisplayName = "Manual Input Type";
			prop.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(prop);

			// Order-related switches. Server-side header sorting defaults to true, while showing
			// the order combo for simple orders and client sorting both default to false.
			prop = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			prop.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(prop);

			prop = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			prop.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(prop);

			prop = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			prop.DisplayName = "Activate Sortable Grids (Client Sorting)";
			prop.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(prop);

			// The category Labels has no parent path. The defaults for the checked and unchecked
			// descriptions are message names stored as given.
			prop = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(prop);

			prop = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(prop);

			// The description text spans two source lines but is one string argument. The default
			// is a message name, not a text containing the placeholder.
			prop = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
				"Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", 
				"Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
				"Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", 
				"Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
				"Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
				"Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(prop);

			prop = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
				"Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(prop);

			prop = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels",
				"Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(prop);

			// Empty category and description with no default argument; only
			// GenerateListProgramsResolver is attached.
			prop = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			prop.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(prop);

			// A template written with escaped quotes inside the C# string, so the stored value
			// contains literal double quotes around each percent sign.
			prop = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(prop);

			// Fetches the Name and Description definitions that already exist in the table and
			// attaches an InvisibleResolver to each. GetPropDefinition must find both names, which
			// the base call at the start of the method is expected to have added.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}

        /// <summary>
        /// Maps WebUserExperience to SMOOTH when it equals Smooth, and to COMPATIBLE for any other
        /// value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetSmoothUXValue()
		{
			// Reads from this object rather than the static Instance, so calling it on the
			// settings object of another model gives that model's answer.
			if (this.GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
			{
				return "SMOOTH";
			}
			return "COMPATIBLE";
		}
        /// <summary>
        /// True exactly when GetSmoothUXValue returns SMOOTH. Both methods depend on the same
        /// literal string, so changing one string without the other makes this always false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasSmoothUX()
		{
			return GetSmoothUXValue() == "SMOOTH";
		}

        /// <summary>
        /// Limits a reference property to image objects: weak external references, self excluded,
        /// no none and no missing object allowed. It replaces the definition's Attributes array
        /// with a one-element array, so any attribute set on the definition earlier is dropped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ImageRestriction(PropDefinition definition)
		{
			KBObjectReferenceSettingsAttribute imageRestrictionRef = new KBObjectReferenceSettingsAttribute(new Guid[]
			{
				ObjClass.Image, 
			});
			imageRestrictionRef.AllowMissingObject = false;
			imageRestrictionRef.DeclareReferences = ReferenceType.WeakExternal;
			imageRestrictionRef.SelfExclude = true;
			imageRestrictionRef.AllowNone = false;
			definition.Attributes = new Attribute[]{ imageRestrictionRef };
		}
	}
}
