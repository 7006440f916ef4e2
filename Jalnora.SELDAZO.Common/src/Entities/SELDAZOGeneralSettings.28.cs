/*
 * Keeps one settings object per model, stored as a KB object under a fixed GUID, and declares the
 * long list of configurable properties it carries, with their categories, defaults, allowed values
 * and resolvers. Lookups go through a static SingleInstanceObject cache. Its private subclass
 * loads the stored object by that GUID, builds an unsaved new one when no object of the right type
 * is found, and re-stamps and saves one whose Guid differs unless the KB version is frozen. Five
 * of the six static properties read and write the cached Instance by property name;
 * DefaultUXConfiguration goes through a shared property object instead.
 * ExtendObjectPropertyDefinition runs the base registration first, then adds the definitions group
 * by group. Instance helpers report whether the web user experience is Smooth and attach an
 * image-only reference restriction to a definition.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{		
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
    [KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.UIPart | ObjectTypeFlags.CanManageLanguage | ObjectTypeFlags.CanBeLocalized)]
    public partial class SELDAZOGeneralSettings : KBObject
	{

		/// <summary>
		/// Fixed identity of the single settings object. Get looks the stored key up by this GUID
		/// and re-stamps any loaded object whose Guid differs from it. The field is static but not
		/// readonly, so assigning it would change which object every later lookup finds and which
		/// Guid is written back.
		/// </summary>
		static Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");

		/// <summary>
		/// Built once in the static initializer as the private nested settings subclass. Every
		/// lookup through this cache therefore reaches the overridden Get below, which loads,
		/// creates or realigns the object.
		/// </summary>
		private static SingleInstanceObject<SELDAZOGeneralSettings> instance = new settings();

		/// <summary>
		/// Exposes the same cache object that Instance and GetSELDAZOGeneralSettings use. Callers
		/// can reach Get(model) directly for a model other than the current one.
		/// </summary>
		public static SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			get { return instance; }
		}

		/// <summary>
		/// Returns whatever the cache's own Instance member holds. All six static properties below
		/// read and write through this getter, so they act on that object and never on a model
		/// passed in by the caller.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
			get { return instance.Instance; }
		}

		#region statics

		/// <summary>
		/// Chooses between the cached current-model object and a fresh lookup. When model ==
		/// Context.Model, the cached Instance is returned. Any other model goes to Get, and Get
		/// keeps no cache of its own, so each such call loads or builds the object again.
		/// </summary>
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// The test uses the == operator on KBModel. A different KBModel object for the same
			// knowledge base takes the Get path.
			if (model == Context.Model)
			{
				return Instance;
			}
			else
			{
				// For a model with no stored settings object, the result is a new object that has
				// not been saved. Changes made to it stay in memory until something saves it.
				return instance.Get(model);
			}
		}

		/// <summary>
		/// The override of Get below is the one point where the settings object is found, created
		/// or realigned for a model. Every cache lookup is routed through it.
		/// </summary>
		private class settings : SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Never returns null. A missing object, or a stored object of another type, yields a
			/// new SELDAZOGeneralSettings bound to the model. The new object is not saved here.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Stays null when no key exists for the fixed GUID or when the stored object is
				// not a SELDAZOGeneralSettings. Either case leads to a new object below.
				SELDAZOGeneralSettings object1 = null;

				// The first GetKey call only checks whether a key exists. The fetch below asks for
				// the key again, so two lookups run when an object is present.
				if (KBObject.GetKey(model, _GeneralSettingsObjectGUID) != null)
				{
					// The as cast turns a stored object of any other type into null instead of
					// throwing. That object is then ignored and replaced in memory by a new
					// instance.
					object1 = KBObject.Get(model, KBObject.GetKey(model, _GeneralSettingsObjectGUID)) as
						SELDAZOGeneralSettings;
				}

				// Read before branching, but used only in the realignment branch. It decides
				// whether the re-stamped object may be saved.
				bool isFrozen = model.KBVersion.IsFrozen;

				// For example, on a model whose KB holds no object under the fixed GUID, a new
				// settings object is created here. It is returned without Save, so it is not
				// persisted by this method.
				if (object1 == null)
				{
					// The new object comes from the model constructor. Its Guid is not set in this
					// method, so it ends up with whatever Guid that constructor gives it.
					object1 = new SELDAZOGeneralSettings(model);
				}
				else if (!object1.Guid.Equals(_GeneralSettingsObjectGUID))
				{
					//Align the object with the expected GUID
					object1.Guid = _GeneralSettingsObjectGUID;

					// Built in both cases but used only when the version is not frozen. ForceSave
					// is set so the Save call below goes ahead for the realigned object.
					KBObjectSavePreferences preferences = new KBObjectSavePreferences();
					// In a frozen version the Guid change stays in memory only. The next Get on
					// that model loads the object with its old Guid and re-stamps it again without
					// saving.
					if (!isFrozen)
					{
						preferences.ForceSave = true;

						// The save happens during a read. Any call to Get on an unfrozen version
						// can therefore write to the KB the first time it meets a mismatched Guid.
						object1.Save(preferences);
					}
				}

				// Never null: one of the three branches above always leaves an object in object1.
				return object1;
			}
		}
		#endregion

		#region Propiedades

		/// <summary>
		/// Unlike the five name-based accessors below, this one goes through the shared
		/// DefaultUxConfigurationProperty object. That object gets and sets the value on Instance,
		/// and its definition is added to this object's property list during registration.
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			// Reads from the current-model Instance. To read the value for another model, call
			// GetValue on the object that GetSELDAZOGeneralSettings returns.
			get	{ return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }	
			set { LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }	
		}

		/// <summary>
		/// The stored name is the plural TransactionDescriptionsLayout and must match the
		/// registered definition exactly. The value is kept as a string, so the getter converts the
		/// text back with Property&lt;T&gt;.ConvertTo.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			get
			{
				// If the stored text cannot be mapped to a DescriptionLayoutValue, the outcome
				// depends on ConvertTo. This getter adds no fallback of its own.
				return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout"));
			}
			set
			{
				// Writes the enum member's name as text. For example, a member named Top is stored
				// as "Top". The registered definition lists Left and Top as its allowed values, so
				// enum names and those strings need to agree.
				SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Same text round trip as the transaction layout, stored under the plural key
		/// FiltersDescriptionsLayout.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			get
			{
				// Read from the current-model Instance only, like every static accessor here.
				return Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout"));
			}
			set
			{
				// Stores the enum name as text, matching the Left/Top values registered for
				// FiltersDescriptionsLayout.
				SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString());
			}
		}

		/// <summary>
		/// Read through the IncludeGenericFilter definition, whose registered default is true.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			get
			{
				// Converts the stored value to bool with Property<bool>.ConvertTo.
				return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter"));
			}
			set
			{
				// Passes the bool itself rather than its text, unlike the two layout setters
				// above.
				SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value);
			}
		}

        /// <summary>
        /// The registered definition for this name has a null default and a
        /// GridActionsVisibilityResolver attached. What the getter returns when nothing has been
        /// set therefore depends on that definition and its resolver.
        /// </summary>
        public static GridActionsVisibility GridActionsVisibility
        {
            get
            {
                // Converted with Property<GridActionsVisibility>.ConvertTo from whatever the
                // property holds.
                return Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility"));
            }
            set
            {
                // Stores the enum value directly, not its name.
                SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value);
            }
        }

        /// <summary>
        /// Backed by the GenerateRecordCountTextblock definition, whose registered default is
        /// false.
        /// </summary>
        public static bool GenerateRecordCountTextblock
        {
            get
            {
                // Converts the stored value to bool on each read, so nothing is cached here.
                return Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock"));
            }
            set
            {
                // Writes into the current-model Instance, which is the cached object.
                SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the first AssemblyInformationalVersionAttribute on this class's assembly and
        /// parses its text as a System.Version. Index [0] throws when the attribute is missing. new
        /// Version throws FormatException on text that is not plain major.minor[.build[.revision]];
        /// for example, "1.2.3-beta" fails.
        /// </summary>
        private Version GetLanviRaVersion()
        {
            // The false argument means attributes are not looked up through inheritance. Only
            // attributes declared on the assembly itself count.
            AssemblyInformationalVersionAttribute attribute = (AssemblyInformationalVersionAttribute)(typeof(SELDAZOGeneralSettings).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false))[0];
            return new Version(attribute.InformationalVersion);
        }

        /// <summary>
        /// Registers every property this settings object carries. Each PropDefinition gets a name,
        /// a value type and a category path; most also get a description and a default value.
        /// Optional parts are a display name, a converter, resolvers and reference attributes. The
        /// name string is the key that GetPropertyValue, the static accessors and name-based
        /// resolvers use.
        /// </summary>
        protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
        {
            // Runs first so that the inherited definitions exist before the final step looks up
            // Name and Description and attaches resolvers to them.
            base.ExtendObjectPropertyDefinition(propDefinition);

            // Reused for every definition. Each block must call Add before the next new
            // PropDefinition, or the earlier definition is lost.
            PropDefinition def;
            // Reused for each object-reference restriction. A fresh attribute is created each
            // time, so no settings carry over between properties.
            KBObjectReferenceSettingsAttribute att;
            // Holds the category path shared by the two multiple-filter groups. It is set at the
            // start of each group and used by every definition in that group.
            string multipleFiltersPath;

            #region General

                // The first three definitions pass null as their category path, while the later
                // ones use paths under General or Grid.
                def = new PropDefinition("GeneratePanelTitles", typeof(bool), null, "GeneratePanelTitles", true);
                propDefinition.Add(def);

                def = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
                propDefinition.Add(def);

                // The default is null. This is the definition behind the static
                // GridActionsVisibility property, and its resolver is attached before the
                // definition is added.
                def = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
                def.Resolvers.Add(new GridActionsVisibilityResolver());
                propDefinition.Add(def);

            #endregion

            #region Transaction

                // Boolean definitions like this one pass a category path, a description text and a
                // default of true.
                def = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
                propDefinition.Add(def);

                // DisplayName overrides the label shown for the property. The internal name stays
                // GenerateAutoLinksInTransaction for lookups.
                def = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
                def.DisplayName = "Generate Autolinks In Transactions";
                propDefinition.Add(def);

                // No default is passed. The value set comes from the resolvers attached below, and
                // the static TransactionDescriptionLayout property reads this name.
                def = new PropDefinition("TransactionDescriptionsLayout", typeof(String), "General\\Transaction", "Descriptions Layout");
                def.DisplayName = "Descriptions Layout";
                // StandardValuesConverter and BasicValuesResolver are paired. The same pairing
                // appears on SearchButtonLayout, FiltersDescriptionsLayout and RowSelectionScope;
                // in each case the resolver lists the allowed strings.
                def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
                def.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
                // A second resolver on the same definition. Resolvers are added to a list, so both
                // are kept in this order.
                def.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
                propDefinition.Add(def);

            #endregion

            #region Images

                // Image reference with a null default. ImageRestriction below limits it to image
                // objects, and ImageResolver is given a name string.
                def = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
                def.DisplayName = "Collapsible Component Open Image";
                // ImageRestriction assigns a new Attributes array rather than appending. Any
                // attribute set on def before this call would be replaced.
                ImageRestriction(def);
                def.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
                propDefinition.Add(def);

                // Same shape as the open image above, paired with a different image name passed to
                // its resolver.
                def = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
                def.DisplayName = "Collapsible Component Collapse Image";
                ImageRestriction(def);
                def.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
                propDefinition.Add(def);     

            #endregion       
            
            #region Theme Classes

                // Theme class names are plain string defaults with no resolver. Changing the
                // default changes the class text offered for new settings.
                def = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
                def.DisplayName = "Component Icon Class";
                propDefinition.Add(def);

                // Another plain class-name default in the same appearance category.
                def = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
                def.DisplayName = "Component Container Class";
                propDefinition.Add(def);

                // Class text for the collapsed state of the same container.
                def = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
                def.DisplayName = "Component Container Collapsed Class";
                propDefinition.Add(def);

            #endregion

            #region Filters

                // Boolean filter switch, default true.
                def = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
                def.DisplayName = "Generate Date Filters";
                propDefinition.Add(def);

                // Same shape as GenerateDateFilters, for date-time filters.
                def = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
                def.DisplayName = "Generate DateTime Filters";
                propDefinition.Add(def);

                // No default is passed. The label text is left to LanguageStringResolver, which
                // receives one string per language in the same order as the
                // DefaultSemanticDateRanges resources: Spanish, English, Portuguese.
                def = new PropDefinition("LabelDateFrom", typeof(string), @"\General\Filters", "");
                def.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
                def.DisplayName = "Label Date From";
                propDefinition.Add(def);

                // Here the fourth argument holds a description text, and the language strings
                // again come from the resolver.
                def = new PropDefinition("LabelDateTo", typeof(string), @"\General\Filters", "Label Date To");
                def.DisplayName = "Label Date To";
                def.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
                propDefinition.Add(def);

                // The default is expression text stored as a plain string. Nothing in this class
                // evaluates it.
                def = new PropDefinition("DefaultDateFrom", typeof(string), @"\General\Filters", "", "ServerDate() - 30");
                def.DisplayName = "Default Date From";
                propDefinition.Add(def);

                // Companion to DefaultDateFrom, also stored as unevaluated expression text.
                def = new PropDefinition("DefaultDateTo", typeof(string), @"\General\Filters", "", "ServerDate()");
                def.DisplayName = "Default Date To";
                propDefinition.Add(def);

                // The default "Right" is one of the two values the resolver allows.
                def = new PropDefinition("SearchButtonLayout", typeof(string), @"\General\Filters", "Specifies search button layout", "Right");
                def.DisplayName = "Search Button Layout";
                def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
                def.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
                propDefinition.Add(def);

                // The default is a condition template holding the <attName> and &<varName>
                // placeholders. It is stored as one string, and no substitution happens here.
                def = new PropDefinition("StringSearch", typeof(string), @"\General\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
                def.DisplayName = "String Search";
                propDefinition.Add(def);

                // This is the definition read and written by the static FilterDescriptionLayout
                // property. It carries the same allowed values and the same two resolvers as the
                // transaction layout.
                def = new PropDefinition("FiltersDescriptionsLayout", typeof(string), @"\General\Filters", "Filters description layout");
                def.DisplayName = "Descriptions Layout";
                def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
                def.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
                def.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
                propDefinition.Add(def);

                // Procedure reference with a null default. DefaultSummaryGeneratorResolver is
                // attached before the reference settings are applied.
                def = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), @"\General\Filters", "Default Summary Generator", null);
                def.DisplayName = "Default Summary Generator";
                def.Resolvers.Add(new DefaultSummaryGeneratorResolver());
                // Restricts the reference to objects of the Procedure class.
                att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
                // default(ReferenceType) is the enum member whose value is zero. DataSelector and
                // image references use ToPublicPart instead.
                att.DeclareReferences = default(ReferenceType);
                // AllowNone is true here, so the reference may be left empty. The Theme reference
                // sets it to false.
                att.AllowNone = true;
                att.AllowMissingObject = false;
                // Assigns Attributes directly instead of calling ImageRestriction, because the
                // allowed class is Procedure.
                def.Attributes = new System.Attribute[] { att };
                propDefinition.Add(def);

                // Plain message-key default, with no resolver.
                def = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), @"\General\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
                def.DisplayName = "Filter Summary Empty State Message";
                propDefinition.Add(def);                

                // Backs the static IncludeGenericFilter accessor. The escaped quotes put literal
                // double quotes inside the description text.
                def = new PropDefinition("IncludeGenericFilter", typeof(bool), @"\General\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
                def.DisplayName = "Include Generic Filter";
                propDefinition.Add(def);

                // Default text for the invite message used by Filter nodes, per its description.
                def = new PropDefinition("GenericFilterInviteMessage", typeof(string), @"\General\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
                def.DisplayName = "Generic Filter Invite Message";
                propDefinition.Add(def);

                // Label text default for Report and Export objects, per its description.
                def = new PropDefinition("GenericFilterReportLabel", typeof(string), @"\General\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
                def.DisplayName = "Generic Filter Report Label";
                propDefinition.Add(def);

            #endregion

            #region Theme

                // A new empty KBObjectReference serves as the Theme default instead of null. A
                // fresh one is created each time this method runs.
                KBObjectReference theme = new KBObjectReference();
                // Theme reference. DefaultThemeResolver is attached, and the label reads WebTheme.
                def = new PropDefinition("Theme", typeof(KBObjectReference), @"\General\Theme", "Theme", theme);
                def.Resolvers.Add(new DefaultThemeResolver());
                def.DisplayName = "WebTheme";
                // Limits the reference to Theme objects. Because AllowNone is false below, an
                // empty choice is not offered.
                att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
                att.DeclareReferences = default(ReferenceType);
                att.AllowNone = false;
                att.AllowMissingObject = false;
                def.Attributes = new System.Attribute[] { att };
                propDefinition.Add(def);

                // These definitions are shared from LanviRa and added as they are, so their names
                // must not collide with properties registered here.
                propDefinition.Add(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

                // Boolean theme switch, default true.
                def = new PropDefinition("SetObjectTheme", typeof(bool), @"\General\Theme", "", true);
                def.DisplayName = "Set Object Theme";
                propDefinition.Add(def);

            #endregion

            #region UI Patterns

                // Adds the shared UX-configuration definition read by the static
                // DefaultUXConfiguration property. Several definitions below carry
                // UXConfigurationDefaultResolver.
                propDefinition.Add(LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

                // No default is passed, so the shown value rests on the type's default and
                // DefaultWebUserExperienceResolver. GetSmoothUXValue reads this name.
                def = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), @"\General\UX", "");
                def.DisplayName = "Web User Experience";
                def.Resolvers.Add(new DefaultWebUserExperienceResolver());
                propDefinition.Add(def);

            #endregion

            #region Labels

                // Label switch, default true.
                def = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
                def.DisplayName = "Use contextual title for descriptions";
                propDefinition.Add(def);

                // Label text default given as a message key.
                def = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
                def.DisplayName = "OrderedBy";
                propDefinition.Add(def);

                // Null default. The tooltip text comes from LanguageStringResolver, in the same
                // Spanish, English, Portuguese order.
                def = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
                def.DisplayName = "GridLevelHeaderTitle";
                def.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
                propDefinition.Add(def);

                // Same tooltip strings as the grid-level header, for free-style grids.
                def = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
                def.DisplayName = "FreeStyleLevelHeaderTitle";
                def.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
                propDefinition.Add(def);

            #endregion

            #region Actions

                // The three-argument constructor passes no description or default. The image
                // restriction is applied before the resolver.
                def = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), @"\General\Actions");
                def.DisplayName = "SelectActionInComboImage";
                ImageRestriction(def);
                def.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
                propDefinition.Add(def);

                // Tooltip key default, filed under the Actions\TooltipText category.
                def = new PropDefinition("SelectActionInComboTooltip", typeof(string), @"\General\Actions\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
                def.DisplayName = "SelectActionInComboTooltip";
                propDefinition.Add(def);

                // Default false. UXConfigurationDefaultResolver gets three bool values; unlike
                // most uses here, only the last one is true.
                def = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), @"\General\Actions\TooltipText", "", false);
                def.DisplayName = "Add Start/End Captions In Combo Actions";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
                propDefinition.Add(def);

                // The default "AllSelectedRows" is one of the two values the resolver allows, so a
                // fresh object starts on an allowed value.
                def = new PropDefinition("RowSelectionScope", typeof(string), @"\General\Actions", "Row Selection Scope", "AllSelectedRows");
                def.DisplayName = "RowSelectionScope";
                def.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
                def.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
                propDefinition.Add(def);

                // Error message key for more than one selected row.
                def = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), @"\General\Actions", "", "K2BT_MoreThanOneRowSelectedError");
                def.DisplayName = "ErrorMoreThanOneRowSelected";
                propDefinition.Add(def);                

                // Error message key for no selected rows.
                def = new PropDefinition("ErrorNoneRowsSelected", typeof(string), @"\General\Actions", "", "K2BT_NoRowsSelectedError");
                def.DisplayName = "ErrorNoneRowsSelected";
                propDefinition.Add(def);

                // Boolean default true for the refresh-in-grid action setting.
                def = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), @"\General\Actions", "", true);
                def.DisplayName = "Default Action Refresh Grid Value";
                propDefinition.Add(def);
                
                // The default itself contains double quote characters around the key. The escaped
                // quotes make them part of the stored value, unlike ConfirmOK and ConfirmCancel.
                def = new PropDefinition("ConfirmMessage", typeof(string), @"\General\Actions", "", "\"K2BT_AreYouSure\"");
                def.DisplayName = "ConfirmMessage";
                propDefinition.Add(def);
                
                // Plain message key for the OK caption.
                def = new PropDefinition("ConfirmOK", typeof(string), @"\General\Actions", "", "K2BT_ConfirmOk");
                def.DisplayName = "ConfirmOK";
                propDefinition.Add(def);

                // Null default. The class name comes from UXConfigurationDefaultResolver, which
                // receives three class-name strings.
                def = new PropDefinition("ConfirmOKClass", typeof(string), @"\General\Actions", "", null);
                def.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
                def.DisplayName = "ConfirmOKClass";
                propDefinition.Add(def);

                // Plain message key for the cancel caption.
                def = new PropDefinition("ConfirmCancel", typeof(string), @"\General\Actions", "", "K2BT_ConfirmCancel");
                def.DisplayName = "ConfirmCancel";
                propDefinition.Add(def);

                // Like ConfirmOKClass, the class is left to UXConfigurationDefaultResolver with
                // three candidate strings.
                def = new PropDefinition("ConfirmCancelClass", typeof(string), @"\General\Actions", "", null);
                def.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
                def.DisplayName = "ConfirmCancelClass";
                propDefinition.Add(def);  

                // No DisplayName is set, so the internal name is what the label shows.
                def = new PropDefinition("PopUpAutoresize", typeof(bool), @"\General\Actions", "", true);
                propDefinition.Add(def);

                // Integer defaults, 430 here and 650 for PopUpWidth. PopUpAutoresize is registered
                // as a separate boolean.
                def = new PropDefinition("PopUpHeight", typeof(int), @"\General\Actions", "", 430);
                def.DisplayName = "PopUpHeight";
                propDefinition.Add(def);

                def = new PropDefinition("PopUpWidth", typeof(int), @"\General\Actions", "", 650);
                def.DisplayName = "PopUpWidth";
                propDefinition.Add(def);

                // Default false, with a resolver given the values true, true, false.
                def = new PropDefinition("HideSearchButton", typeof(bool), @"\General\Actions", "Hide Search Button", false);
                def.DisplayName = "Hide Search Button";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
                propDefinition.Add(def);

                // Default true, with the same three resolver values as HideSearchButton.
                def = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), @"\General\Actions", "Execute Combo Action On Click", true);
                def.DisplayName = "Execute Combo Action On Click";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
                propDefinition.Add(def);

                // Integer default of 20 for the image action column width.
                def = new PropDefinition("ImageActionColumnWidth", typeof(int), @"\General\Actions", "", 20);
                def.DisplayName = "ImageActionColumnWidth";
                propDefinition.Add(def);

            #endregion

            #region Report

                // This overload also takes an editor type and a converter type. FontEditor and
                // FontConverter are the standard .NET designer types for picking a Font and
                // converting it to and from text. The default Font is built from the generic
                // monospace family at size 26, bold.
                def = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
                def.DisplayName = "Title Font";
                propDefinition.Add(def);

                // Same font overload, size 20, bold.
                def = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
                def.DisplayName = "NotAuthorized Font";
                propDefinition.Add(def);

                // Size 8, bold. The report fonts differ only in size and style.
                def = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
                def.DisplayName = "Filter Desc Font";
                propDefinition.Add(def);

                // Size 8 with no style argument, so the default is regular.
                def = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
                def.DisplayName = "Filter Field Font";
                propDefinition.Add(def);

                // Size 8, bold.
                def = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8, FontStyle.Bold), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
                def.DisplayName = "Columns Font";
                propDefinition.Add(def);

                // Size 8, regular.
                def = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8), typeof(System.Drawing.Design.FontEditor), typeof(FontConverter));
                def.DisplayName = "Row Field Font";
                propDefinition.Add(def);

                // Message key default, filed under the Report\Label category.
                def = new PropDefinition("NotAuthorizedToViewReport", typeof(string), @"\General\Report\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
                def.DisplayName = "NotAuthorizedToViewReport";
                propDefinition.Add(def);

                // Integer default of 2 for the space between columns.
                def = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 2);
                def.DisplayName = "SpaceBetweenColumns";
                propDefinition.Add(def);

            #endregion

            #region Security

            // Boolean security default true; its description gives the meaning.
            def = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), @"\General\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
            def.DisplayName = "SetPermissionPrefixInAllObjects";
            propDefinition.Add(def);

            // Companion security switch, also default true.
            def = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), @"\General\Security", "Use Entity Security Name as Permission Prefix", true);
            def.DisplayName = "EntitySecurityNameAsPermissionPrefix";
            propDefinition.Add(def);

            #endregion

            #region Grid

                // Boolean default true for base transaction use in grid objects.
                def = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
                def.DisplayName = "UseBaseTrn";
                propDefinition.Add(def);

                // Message key shown when a grid has no results.
                def = new PropDefinition("NoResultsLabel", typeof(string), @"\General\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
                def.DisplayName = "NoResultsLabel";
                propDefinition.Add(def);

                // The description comes from a resource string rather than a literal.
                def = new PropDefinition("RecordCountCaption", typeof(string), @"\General\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
                def.DisplayName = "RecordCountCaption";
                propDefinition.Add(def);

                // The allowed classes are kept as one comma-separated string. Nothing here splits
                // or validates the list, so added class names must follow the same comma format.
                def = new PropDefinition("AvailableConditionalClasses", typeof(string), @"\General\Grid", "List of classes that can be used as conditional classes in grids", @"Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
                def.DisplayName = "AvailableConditionalClasses";
                propDefinition.Add(def);

                // Boolean default true, with UXConfigurationDefaultResolver given true, true,
                // false.
                def = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), @"\General\Grid", "Show grid actions only if available in patterns", true);
                def.DisplayName = "ShowActionsOnlyIfAvailable";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
                propDefinition.Add(def);

                // Default false, with no resolver.
                def = new PropDefinition("UseGenexusPaging", typeof(bool), @"\General\Grid", "Use GX Paging in grids with automatic refresh", false);
                def.DisplayName = "UseGenexusPaging";
                propDefinition.Add(def);

                // DataSelector reference with no default, registered under the Filters category.
                def = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), @"\General\Filters");
                def.DisplayName = "UniversalDefaultDataSelector";
                att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
                // Unlike the Procedure and Theme references, this declares references to the
                // public part and excludes the object itself, matching ImageRestriction's
                // settings.
                att.DeclareReferences = ReferenceType.ToPublicPart;
                att.SelfExclude = true;
                att.AllowNone = false;
                att.AllowMissingObject = false;
                def.Attributes = new System.Attribute[] { att };
                propDefinition.Add(def);

                // Registered under the User Feedback category with default true.
                def = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), @"\General\User Feedback", "", true);
                def.DisplayName = "GenerateMessageQueueDisplayCode";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
                propDefinition.Add(def);

            #endregion

            #region Web UX

                // The label reads UsePaginationBar, but lookups must use the name
                // UseNewPagination.
                def = new PropDefinition("UseNewPagination", typeof(bool), @"\General\Responsive Web Design", "",true);
                def.DisplayName = "UsePaginationBar";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
                propDefinition.Add(def);

                // The default is the HTML entity text &laquo;, stored as a string. The resolver is
                // added before DisplayName here; the order of these two assignments makes no
                // difference.
                def = new PropDefinition("PageLastCaption", typeof(string), @"\General\Responsive Web Design", "", "&laquo;");
                def.Resolvers.Add(new PaginationBarVisibleResolver());
                def.DisplayName = "Page Previous Caption";
                propDefinition.Add(def);

                // Next-page caption default &raquo;, paired with the same resolver as
                // PageLastCaption.
                def = new PropDefinition("PageNextCaption", typeof(string), @"\General\Responsive Web Design", "", "&raquo;");
                def.DisplayName = "Page Next Caption";
                def.Resolvers.Add(new PaginationBarVisibleResolver());
                propDefinition.Add(def);

                // No DisplayName, so the internal name is shown.
                def = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), @"\General\Responsive Web Design", "", true);
                propDefinition.Add(def);

                // Caption key for the rows-per-page variable, under the Grid category.
                def = new PropDefinition("RowsPerPage", typeof(string), @"\General\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
                def.DisplayName = "RowsPerPage";
                propDefinition.Add(def);

                // This overload takes the display text twice before the bool default.
                def = new PropDefinition("PersistSelectedRows", typeof(bool), @"\General\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
                def.DisplayName = "PersistSelectedRows";
                propDefinition.Add(def);

                // Class name default for the checkbox column.
                def = new PropDefinition("CheckBoxColumnClass", typeof(string), @"\General\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
                def.DisplayName = "CheckBox Column Class";
                propDefinition.Add(def);

                // Class name default for the check-all control.
                def = new PropDefinition("GridCheckAllClass", typeof(string), @"\General\Grid", "Check All Class", @"LanviRa_CheckAllGrid");
                def.DisplayName = "Check All Class";
                propDefinition.Add(def);  

                // Class name default for the container holding check-all and the grid.
                def = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), @"\General\Grid", "Check All And Grid Container Class", @"LanviRaTable_GridContainer");
                def.DisplayName = "Check All And Grid Container Class";
                propDefinition.Add(def);         

            #endregion

            #region Grid Settings

                // The bool default is true, and the resolver gets true, true, false.
                def = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
                def.DisplayName = "GenerateGridSettings";
                def.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
                propDefinition.Add(def);

                // No default value is passed. GridSettingsLabelresolver, with that exact casing,
                // supplies or shapes the label.
                def = new PropDefinition("GridSettingsLabel", typeof(string), @"\General\Grid\GridSettings", @"Title used in grid settings generation");
                def.DisplayName = "GridSettingsLabel";
                def.Resolvers.Add(new GridSettingsLabelresolver());
                propDefinition.Add(def);

                // Save button caption key default.
                def = new PropDefinition("GridSettingsSaveLabel", typeof(string), @"\General\Grid\GridSettings", @"Caption used in save button generation", "K2BT_GridSettingsSaveLabel");
                def.DisplayName = "GridSettingsSaveLabel";
                propDefinition.Add(def);

                // No constructor default. The resolver gets an empty string, an HTML numeric
                // character reference text, and another empty string.
                def = new PropDefinition("GridSettingsExpandSymbol", typeof(string), @"\General\Grid\GridSettings", @"Symbol representing Grid Settings expanding");
                def.DisplayName = "GridSettingsExpandSymbol";
                def.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
                propDefinition.Add(def); 

                // Theme class default for the table containing the grid settings menu.
                def = new PropDefinition("GridSettingsContainerClass", typeof(string), @"\General\Grid\GridSettings", @"Theme class for the table containing the grid settings menu", @"LanviRaTable_GridSettingsContainer");
                def.DisplayName = "GridSettingsContainerClass";
                propDefinition.Add(def);                

                // Theme class default for the title control.
                def = new PropDefinition("GridSettingsTitleClass", typeof(string), @"\General\Grid\GridSettings", @"Theme class for the grid settings' title control (used to toggle the menu)", @"LanviRaTextBlock_GridSettingsTitle");
                def.DisplayName = "GridSettingsTitleClass";
                propDefinition.Add(def); 

                // Theme class default for the shown section.
                def = new PropDefinition("GridSettingsSectionClass", typeof(string), @"\General\Grid\GridSettings", @"Theme class used in the section displayed when grid settings are shown", @"LanviRaTable_GridSettings");
                def.DisplayName = "GridSettingsSectionClass";
                propDefinition.Add(def);

                // The doubled quotes inside the verbatim string produce literal quote characters
                // in the description.
                def = new PropDefinition("GridSettingsContentSectionClass", typeof(string), @"\General\Grid\GridSettings", @"Theme class containing the content for the grid settings menu (this section excludes the ""Save"" button", @"LanviRaTable_GridSettingsContent");
                def.DisplayName = "GridSettingsContentSectionClass";                        
                propDefinition.Add(def);
                
                // Both a constructor default and a UXConfigurationDefaultResolver with three class
                // names are given.
                def = new PropDefinition("GridSettingsSaveButtonClass", typeof(string), @"\General\Grid\GridSettings", @"Theme class used when generating the grid settings' control ""Save"" action.", @"LanviRaButton_MainAction");
                def.DisplayName = "GridSettingsSaveButtonClass";
                def.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MinimalAction", "LanviRaButton_MainAction", ""));
                propDefinition.Add(def);

                // The default is assigned through DefaultValue after construction instead of as a
                // constructor argument, which has the same effect as the other defaults here.
                def = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), @"\Responsive Web Design", "");
                def.DisplayName = "No Skip Responsive Sizes Default";
                def.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
                propDefinition.Add(def);                

            #endregion

            #region Advanced Filters

                // From here the categories sit under Grid instead of General.
                def = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), @"Grid\Advanced Filters", "Generate Collapsible Advanced Filters", false);
                def.DisplayName = "Generate Collapsible Advanced Filters";
                propDefinition.Add(def);

                // The default enum value is OpenIfInUse, with a resolver whose name ties it to
                // start-state visibility.
                def = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), @"Grid\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
                def.DisplayName = "Collapsible Advanced Filters Start State";
                def.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
                propDefinition.Add(def);

                // The description is null and the default is a message key.
                def = new PropDefinition("AdvancedFiltersTitle", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
                def.DisplayName = "Advanced Filters Title";
                propDefinition.Add(def);

                // Same shape, with the empty-state text key.
                def = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
                def.DisplayName = "Advanced Filters Empty State Text";
                propDefinition.Add(def);

                    // The class default is assigned through DefaultValue after construction.
                    def = new PropDefinition("AdvancedFilterGroupClass", typeof(string), @"Grid\Advanced Filters", "");
                    def.DefaultValue = "Group_AdvancedFilters";
                    propDefinition.Add(def);

                    // Same DefaultValue pattern for the empty-state class.
                    def = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), @"Grid\Advanced Filters", "");
                    def.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
                    propDefinition.Add(def);

                // Row class default assigned through DefaultValue.
                def = new PropDefinition("AdvancedFilterRowClass", typeof(string), @"Grid\Advanced Filters", "");
                def.DefaultValue = "LanviRa_AdvancedFilterRow";
                propDefinition.Add(def);

                // Combo class default assigned through DefaultValue.
                def = new PropDefinition("AdvancedFilterComboClass", typeof(string), @"Grid\Advanced Filters", "");
                def.DefaultValue = "LanviRa_FilterOptionCombo";
                propDefinition.Add(def);

                // Empty-item text key for the combo; no DisplayName is set.
                def = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
                propDefinition.Add(def);

                // Caption key for the add-filter action.
                def = new PropDefinition("AddFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
                propDefinition.Add(def);

                    // Image reference restricted to images, with no resolver and no default.
                    def = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
                    ImageRestriction(def);
                    propDefinition.Add(def);

                    // Button class default assigned through DefaultValue.
                    def = new PropDefinition("AddFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
                    def.DefaultValue = "LanviRaButton_FlatAction";
                    propDefinition.Add(def);

                    // Tooltip key, which is the same key as the caption.
                    def = new PropDefinition("AddFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
                    propDefinition.Add(def);

                    // Empty description and no default. The text is left to
                    // AddFilterActionAlternateTextResolver.
                    def = new PropDefinition("AddFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
                    def.Resolvers.Add(new AddFilterActionAlternateTextResolver());
                    propDefinition.Add(def);                    

                // Caption key for the remove-filter action.
                def = new PropDefinition("RemoveFilterActionCaption", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
                propDefinition.Add(def);

                    // Unlike the add image, this has a default resolver added after the image
                    // restriction.
                    def = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), @"Grid\Advanced Filters");
                    ImageRestriction(def);
                    def.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
                    propDefinition.Add(def);

                    // Image action class default assigned through DefaultValue.
                    def = new PropDefinition("RemoveFilterActionClass", typeof(string), @"Grid\Advanced Filters", "");
                    def.DefaultValue = "Image_Action";
                    propDefinition.Add(def);

                    // Tooltip key, the same as the remove caption.
                    def = new PropDefinition("RemoveFilterActionTooltip", typeof(string), @"Grid\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
                    propDefinition.Add(def);

                    // Alternate text left to its dedicated resolver.
                    def = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), @"Grid\Advanced Filters", "");
                    def.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
                    propDefinition.Add(def);                    

            #endregion

            #region Multiple Filters - Multiple Combo

                // Every definition until the next assignment goes under this multiple-combo
                // category.
                multipleFiltersPath = @"Grid\Filters\MultipleFilters\MultipleCombo";

                // Integer default of 3 for the summary's visible item count.
                def = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersPath, "", 3);
                def.DisplayName = "Summary Max Visible Items";
                propDefinition.Add(def);

                // Boolean default true for searching in the list.
                def = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersPath, "", true);
                def.DisplayName = "Allow Search In List";
                propDefinition.Add(def);

                // LanguageStringResolver gets three empty strings, so each language resolves to
                // empty text unless a value is set.
                def = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersPath, "");
                def.DisplayName = "Search In List Invite Message";
                def.Resolvers.Add(new LanguageStringResolver("", "", ""));
                propDefinition.Add(def);

                // Boolean default true for generating a clear-selection action.
                def = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersPath, "", true);
                def.DisplayName = "Generate Clear Selection Action";
                propDefinition.Add(def);

                // Caption key for the clear-selection action.
                def = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
                def.DisplayName = "Clear Selection Action Caption";
                propDefinition.Add(def);

                // This image's name is quoted as a literal string by the alternate-text resolver
                // below. Renaming either one without the other breaks that link.
                def = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersPath, "", null);
                def.DisplayName = "Clear Selection Action Image";
                ImageRestriction(def);
                propDefinition.Add(def);

                // The singular MultipleFilter prefix is part of the name and must be used as
                // written.
                def = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersPath, "", "LanviRaButton_FlatAction");
                def.DisplayName = "Clear Selection Action Class";
                propDefinition.Add(def);

                // Tooltip key, the same as the caption.
                def = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
                def.DisplayName = "Clear Selection Action Tooltip";
                propDefinition.Add(def);

                // ObjectReferenceNotNullVisibleResolver names the image property by string, and
                // the string must equal that definition's name exactly.
                def = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersPath, null, "K2BT_ClearMultipleFilterSelection");
                def.DisplayName = "Clear Selection Action Alternate Text";
                def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
                propDefinition.Add(def);

                // Expand label caption stored as text.
                def = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersPath, "", "&#x25BC");
                def.DisplayName = "Expand Label Caption";
                propDefinition.Add(def);

                // Class name default for the main table.
                def = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleComboMainTable");
                def.DisplayName = "Main Table Class";
                propDefinition.Add(def);

                // Class name default for the table container.
                def = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleComboContainer");
                def.DisplayName = "Table Container Class";
                propDefinition.Add(def);

                // Class name default for the filter title table.
                def = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersPath, "", "Table");
                def.DisplayName = "Table Filter Title Class";
                propDefinition.Add(def);

                // Class name default for the combo title.
                def = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersPath, "", "LanviRaTextBlock_MultipleComboTitle");
                def.DisplayName = "Combo Title Class";
                propDefinition.Add(def);

                // Class name default for the list container.
                def = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaMultipleFilterListContainer");
                def.DisplayName = "List Container Class";
                propDefinition.Add(def);

                // Class name default for the filter variable in the list.
                def = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersPath, "", "LanviRa_FilterAttributeInCombo");
                def.DisplayName = "List Filter Variable Class";
                propDefinition.Add(def);

                // Class name default for the combo's grid.
                def = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersPath, "", "FreeStyleGrid_WPB");
                def.DisplayName = "Grid Class";
                propDefinition.Add(def);

                // Class name default for the table of items to select.
                def = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersPath, "", "Table");
                def.DisplayName = "Table Items To Select Class";
                propDefinition.Add(def);

                // Class name default for each item label.
                def = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersPath, "", "AttributeInMultipleCombo_Filter");
                def.DisplayName = "Label Item To Select Class";
                propDefinition.Add(def);

            #endregion

            #region Multiple Filters - Tags Collection

                // Reassigns the shared path, so the tags-collection definitions below use their
                // own category.
                multipleFiltersPath = @"Grid\Filters\MultipleFilters\TagsCollection";

                // Invite message key, with a null description.
                def = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterSelect");
                def.DisplayName = "Filter Invite Message";
                propDefinition.Add(def);

                // Integer default of 2 for the tag column count.
                def = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersPath, "", 2);
                def.DisplayName = "Tags Columns";
                propDefinition.Add(def);

                // Caption key for the add-tag action.
                def = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterAdd");
                def.DisplayName = "Add Tag Action Caption";
                propDefinition.Add(def);

                    // Add-tag image reference, restricted to images and with a null default.
                    def = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPath, "", null);
                    def.DisplayName = "Add Tag Action Image";
                    ImageRestriction(def);
                    propDefinition.Add(def);

                    // Button class default for the add-tag action.
                    def = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersPath, "", "LanviRaButton_FlatAction");
                    def.DisplayName = "Add Tag Action Class";
                    propDefinition.Add(def);

                    // This is the four-argument form, so the key text sits in the description
                    // position and no default is passed.
                    def = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPath, "K2BT_MultipleFilterAdd");
                    def.DisplayName = "Add Tag Action Tooltip";
                    propDefinition.Add(def);

                    // The visibility resolver names AddMultipleFilterTagsActionImage by string, so
                    // the two names must stay identical.
                    def = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPath, "");
                    def.DisplayName = "Add Tag Action AlternateText";
                    def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
                    propDefinition.Add(def);

                // The default caption is an empty string.
                def = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersPath, "", "");
                def.DisplayName = "Remove Tag Action Caption";
                propDefinition.Add(def);

                    // The image restriction comes before DefaultImageResolver, which is given an
                    // image name.
                    def = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersPath, "", "");
                    def.DisplayName = "Remove Tag Action Image";
                    ImageRestriction(def);
                    def.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
                    propDefinition.Add(def);

                    // Class name default for the remove-tag action.
                    def = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersPath, "", "LanviRaTagAction_Remove");
                    def.DisplayName = "Remove Tag Action Class";
                    propDefinition.Add(def);

                    // Tooltip key for the remove-tag action.
                    def = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterRemove");
                    def.DisplayName = "Remove Tag Action Tooltip";
                    propDefinition.Add(def);

                    // Tied by name to RemoveMultipleFilterTagsActionImage through the visibility
                    // resolver.
                    def = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersPath, null, "K2BT_MultipleFilterRemove");
                    def.DisplayName = "Remove Tag Action AlternateText";
                    def.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
                    propDefinition.Add(def);

                // The default holds two class names separated by a space in one string.
                def = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
                def.DisplayName = "Table Container Class";
                propDefinition.Add(def);

                // Class name default for the grid container table.
                def = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersPath, "", "Table");
                def.DisplayName = "Table Grid Container Class";
                propDefinition.Add(def);

                // Class name default for the grid.
                def = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersPath, "", "FreeStyleGrid");
                def.DisplayName = "Grid Class";
                propDefinition.Add(def);

                // Class name default for the responsive table inside the grid.
                def = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersPath, "", "LanviRaTagsCollectionContainer");
                def.DisplayName = "Responsive Table Inside Grid Class";
                propDefinition.Add(def);

                // Class name default for the table of all items.
                def = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersPath, "", "Table");
                def.DisplayName = "Table All Items Class";
                propDefinition.Add(def);

                // Class name default for the selected-items container.
                def = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersPath, "", "LanviRaTable_FilterTag");
                def.DisplayName = "Table Selected Items Container Class";
                propDefinition.Add(def);

                // Class name default for the selected description variable.
                def = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_TagDescription");
                def.DisplayName = "Selected Description Variable Class";
                propDefinition.Add(def);

                // Class name default for the invisible selected value.
                def = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_Invisible");
                def.DisplayName = "Invisible Selected Value Class";
                propDefinition.Add(def);

                // Class name default for the items to select.
                def = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersPath, "", "Table");
                def.DisplayName = "Items To Select Class";
                propDefinition.Add(def);

                // Class name default for the tags variable.
                def = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersPath, "", "LanviRaAttribute_BorderlessFilter");
                def.DisplayName = "Tags Variable Class";
                propDefinition.Add(def);

            #endregion

            #region Date Range Filters

                // Date range filters use their own category, with a boolean default of true.
                def = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), @"Grid\Filters\DateRangeFilters", "", true);
                def.DisplayName = "Use Date Range Filters In Grid Generation";
                propDefinition.Add(def);

                // Collection-valued property with no constructor default. Its initial content
                // comes from the language resolver below.
                def = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), @"Grid\Filters\DateRangeFilters", "");
                def.DisplayName = "Default Semantic Date Ranges";
                // The editor is named by a string, so the compiler cannot check it. Renaming or
                // moving that editor class requires updating this text.
                def.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
                // The three resources are passed in Spanish, English, Portuguese order. Other
                // LanguageStringResolver uses in this method follow the same argument order.
                def.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
                propDefinition.Add(def);

                // Class name default for the main table.
                def = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", @"LanviRaTable_SideTextContainer");
                def.DisplayName = "Main Table Class";
                propDefinition.Add(def);

                // The default is an empty string, so no class is applied unless one is set.
                def = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "");
                def.DisplayName = "Manual Definition Table Class";
                propDefinition.Add(def);

                // Class name default for the separator.
                def = new PropDefinition("DateRangeSeparatorClass", typeof(string), @"Grid\Filters\DateRangeFilters", "", "SideLabel");
                def.DisplayName = "Separator Class";
                propDefinition.Add(def);

                // Separator text default of "-".
                def = new PropDefinition("DateRangeSeparatorText", typeof(string), @"Grid\Filters\DateRangeFilters", "", "-");
                def.DisplayName = "Separator Text";
                propDefinition.Add(def);

                // Option text key for defining a range by hand.
                def = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), @"Grid\Filters\DateRangeFilters", null, "K2BT_DateFilterOther");
                def.DisplayName = "Manual Definition Option Text";
                propDefinition.Add(def);

                // The default is expression text, stored unevaluated like DefaultDateFrom.
                def = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
                def.DisplayName = "Manual Definition Default Date From";
                propDefinition.Add(def);

                // Expression text default for the end date, also stored unevaluated.
                def = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), @"Grid\Filters\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
                def.DisplayName = "Manual Definition Default Date To";
                propDefinition.Add(def);

            #endregion

            #region Orders

                // Order settings use the Grid\Orders category, with this one defaulting to true.
                def = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
                def.DisplayName = "GenerateColumnHeaderSortingInServer";
                propDefinition.Add(def);

                // Default false, shown only by name and description.
                def = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), @"Grid\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
                def.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
                propDefinition.Add(def);

                // The name is spelled ActivateSortablePropery, and any lookup must use that
                // spelling. The label is set separately.
                def = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
                def.DisplayName = "Activate Sortable Grids (Client Sorting)";
                def.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
                propDefinition.Add(def);

                // Per its description, callers replace <AttDescription> in the caption. This class
                // stores the text unchanged.
                def = new PropDefinition("NumericAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
                propDefinition.Add(def);

                // Descending counterpart for numeric attributes.
                def = new PropDefinition("NumericDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
                propDefinition.Add(def);

                // Ascending caption for character attributes.
                def = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
                propDefinition.Add(def);

                // Descending caption for character attributes.
                def = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
                propDefinition.Add(def);

                // Ascending caption for date attributes.
                def = new PropDefinition("DateAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
                propDefinition.Add(def);

                // Descending caption for date attributes.
                def = new PropDefinition("DateDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
                propDefinition.Add(def);

                // Ascending caption for attributes of other types, with <AttDescription> handled
                // the same way.
                def = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
                propDefinition.Add(def);

                // Descending caption for attributes of other types.
                def = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), @"Grid\Orders\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
                propDefinition.Add(def);

            #endregion

            #region Misc

                // Empty category and description with no default. Everything beyond the bool
                // type's default comes from GenerateListProgramsResolver.
                def = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
                def.Resolvers.Add(new GenerateListProgramsResolver());
                propDefinition.Add(def);

                // This relies on Name and Description already being registered, which is why the
                // base method runs first. The InvisibleResolver is appended to their existing
                // resolver lists.
                propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
                propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());

            #endregion
        }

        /// <summary>
        /// Reads WebUserExperience from this object, not from the static Instance, so it works on a
        /// settings object obtained for any model. Only the Smooth value yields "SMOOTH"; every
        /// other value, including an unset one, yields "COMPATIBLE".
        /// </summary>
        public string GetSmoothUXValue()
        {
            if (GetPropertyValue<Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum>("WebUserExperience") == Jalnora.Genexus.Common.Properties.WBP.WebUserExperience_Enum.Smooth)
                return "SMOOTH";
            return "COMPATIBLE";
        }

        /// <summary>
        /// Compares the returned text rather than the enum, so it stays in step with
        /// GetSmoothUXValue's two strings.
        /// </summary>
        public bool HasSmoothUX()
        {
            return GetSmoothUXValue() == "SMOOTH";
        }

        /// <summary>
        /// Restricts the provided property to references to image objects
        /// </summary>
        /// <param name="definition">The property to restrict</param>
        public void ImageRestriction(PropDefinition definition)
        {
            // A new attribute is built on every call, so definitions never share one instance. It
            // allows only Image objects.
            KBObjectReferenceSettingsAttribute att = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
            // References are declared to the public part, as on the DataSelector reference.
            att.DeclareReferences = ReferenceType.ToPublicPart;
            // SelfExclude keeps the object itself out of the choices.
            att.SelfExclude = true;
            // An empty reference is not offered, and a reference to a missing object is not
            // accepted.
            att.AllowNone = false;
            att.AllowMissingObject = false;
            // Replaces the whole Attributes array. Call this before adding any other attribute to
            // the same definition, or that attribute is lost.
            definition.Attributes = new System.Attribute[] { att };
        }

        #endregion Methods
    }
}
