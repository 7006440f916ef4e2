/*
 * Defines the KB object that holds one model's SELDAZO general settings, the way to find or create
 * it, and the catalog of property definitions that gives each setting its category, default and
 * resolvers. A nested SingleInstanceObject subclass looks the object up by a fixed GUID. It
 * constructs a new object when none is found, and when a loaded object has the wrong Guid it
 * corrects the Guid and force-saves it unless the model version is frozen. The static accessors
 * read and write single settings through the shared Instance, using string keys that must equal
 * the names registered in ExtendObjectPropertyDefinition. That method extends the base definitions
 * first and hides the inherited Name and Description entries last.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using System;
using System.Drawing;
using System.Drawing.Design;
using SELDAZOUtils = LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Entities
{
	/// <summary>
	/// This class represents the KB object that stores the general settings for SELDAZO Tools.
	/// Only one instance per model is expected to exist.
	/// </summary>
	[KBObjectDescriptor("", "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", ObjectTypeFlags.ShowInMenu | ObjectTypeFlags.ShowInExplorer | ObjectTypeFlags.KB | ObjectTypeFlags.IsIndexed)]
	public partial class SELDAZOGeneralSettings : KBObject
	{
		#region Singleton Implementation
		/// <summary>
		/// Fixed identity of the settings object. Get resolves the stored object's key from this
		/// GUID and overwrites any loaded object's Guid with it. Changing the value would stop Get
		/// from finding a settings object stored under the old GUID.
		/// </summary>
		public static readonly Guid _GeneralSettingsObjectGUID = new Guid("bc393282-edd3-4c6d-af0b-ab8f4d28be42");
		/// <summary>
		/// Subclass of the utility SingleInstanceObject that supplies the per-model lookup. Only
		/// one instance of it exists, held in the static instance field, and every static accessor
		/// in this class reaches the settings through it.
		/// </summary>
		private class settings : SELDAZOUtils.SingleInstanceObject<SELDAZOGeneralSettings>
		{
			/// <summary>
			/// Loads or creates the settings for the given model in three steps. It resolves the
			/// key for the fixed GUID and loads the object behind it, reads whether the model's KB
			/// version is frozen, and then either constructs a new object when nothing was loaded
			/// or corrects a mismatched Guid. The result is never null, because the null case is
			/// replaced by a newly constructed object before returning.
			/// </summary>
			public override SELDAZOGeneralSettings Get(KBModel model)
			{
				// Stays null when the GUID has no key, and also when the loaded object is of
				// another type, because the as cast yields null. Both cases lead to a new object
				// being constructed below.
				SELDAZOGeneralSettings settings = null;
				// Starts as false, so a model without a KB version counts as writable and a Guid
				// correction is saved.
				bool isFrozen = false;

				// Get SELDAZOGeneralSettings object
				EntityKey key = KBObject.GetKey(model, SELDAZOGeneralSettings._GeneralSettingsObjectGUID);
				// The load is skipped when no key was found, so KBObject.Get is never called with
				// a null key.
				if (key != null)
				{
					settings = KBObject.Get(model, key) as SELDAZOGeneralSettings;
				}

				// Save refused in frozen model versions
				if (model.KBVersion != null)
				{
					// The flag is read before the Guid is compared, so the correction branch below
					// already knows whether it may persist the change.
					isFrozen = model.KBVersion.IsFrozen;
				}

				if (settings == null)
				{
					// Built against the model that was passed in, not the context model, so a
					// lookup for another model gets an object bound to that model. This method
					// does not call Save on the new object.
					settings = new SELDAZOGeneralSettings(model);
				}
				else if (!settings.Guid.Equals(SELDAZOGeneralSettings._GeneralSettingsObjectGUID))
				{
					// Guid doesn't match the expected one; set the right guid
					settings.Guid = SELDAZOGeneralSettings._GeneralSettingsObjectGUID;
					// The preferences object is created in both cases, but it is only used inside
					// the writable branch.
					var saveOptions = new KBObjectSavePreferences();
					if (!isFrozen)
					{
						// ForceSave is set before saving the object whose only change here is its
						// Guid. In a frozen version the Guid is still corrected in memory on the
						// returned object, but Save is not called, so the stored object keeps its
						// old Guid.
						saveOptions.ForceSave = true;
						settings.Save(saveOptions);
					}
				}

				// Returns the loaded object, possibly with a corrected Guid, or a new one. The
				// caller cannot tell which case happened.
				return settings;
			}
		}

		/// <summary>
		/// The single shared lookup object, created when the class is initialized. InstanceCache
		/// exposes it and Instance reads through it.
		/// </summary>
		private static settings instance = new settings();

		/// <summary>
		/// Get the cache that caches and returns the LanviRa.Utils.SingleInstanceObject instance corresponding to the SELDAZOGeneralSeetings object.
		/// </summary>
		public static SELDAZOUtils.SingleInstanceObject<SELDAZOGeneralSettings> InstanceCache
		{
			// Hands out the lookup object itself, so callers can reach SingleInstanceObject
			// members beyond Instance, including the public Get override for an arbitrary model.
			get { return instance; }
		}

		/// <summary>
		/// Get or create General Settings from the current model.
		/// </summary>
		public static SELDAZOGeneralSettings Instance
		{
			// Delegates to the inherited Instance member of SingleInstanceObject. Every static
			// setting property below resolves its target object through this getter, so each of
			// them acts on this one object.
			get { return instance.Instance; }
		}

		/// <summary>
		/// Get General Settings from a model.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static SELDAZOGeneralSettings GetSELDAZOGeneralSettings(KBModel model)
		{
			// For the context model the shared Instance is returned. For any other model,
			// settings.Get runs a fresh lookup on every call, including the Guid check, a possible
			// save, and possibly a new object. NoInlining stops the JIT from inlining this method
			// into its callers.
			if (model == LanviRa.Utils.Context.Model)
			{
				return SELDAZOGeneralSettings.Instance;
			}

			return instance.Get(model);
		}
		#endregion

		/// <summary>
		/// Get/set Default UX Configuration, that defines the defaults for Web UX settings
		/// </summary>
		public static LanviRa.Utils.PropertiesDefinition.DefaultUXConfiguration DefaultUXConfiguration
		{
			// Reads through the typed DefaultUxConfigurationProperty helper instead of a string
			// key. Its PropertyDefinition is the same one ExtendObjectPropertyDefinition adds to
			// this object, so the getter and the definition share one source.
			get { return LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
			// Writes to the shared Instance object in memory. Nothing in this setter saves the
			// object.
			set { LanviRa.Utils.PropertiesDefinition.DefaultUxConfigurationProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Get/set default description layout for all descriptions except the descriptions of filters to load.
		/// </summary>
		public static DescriptionLayoutValue TransactionDescriptionLayout
		{
			// The value is stored as a string under "TransactionDescriptionsLayout", the type
			// declared for that definition, and Property<T>.ConvertTo turns it back into a
			// DescriptionLayoutValue on every read. The key ends in "Descriptions", not the
			// property's own name, and must match the PropDefinition name exactly.
			get { return SELDAZOUtils.Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("TransactionDescriptionsLayout")); }
			// Stores the text of value.ToString(), which matches the definition's string type.
			// That definition's BasicValuesResolver lists "Left" and "Top".
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("TransactionDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Get/set default description layout associated with filters to load.
		/// </summary>
		public static DescriptionLayoutValue FilterDescriptionLayout
		{
			// The same string round trip as TransactionDescriptionLayout, but under the separate
			// key "FiltersDescriptionsLayout", so filter and transaction layouts are kept as two
			// independent values.
			get { return SELDAZOUtils.Property<DescriptionLayoutValue>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("FiltersDescriptionsLayout")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("FiltersDescriptionsLayout", value.ToString()); }
		}

		/// <summary>
		/// Get/set a boolean that determines the default value for property "IncludeGenericFilter" in instances of type Filter.
		/// </summary>
		public static bool IncludeGenericFilter
		{
			// The definition for this key is a bool with default true, so a fresh settings object
			// reads true here once ConvertTo has converted the stored value.
			get { return SELDAZOUtils.Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("IncludeGenericFilter")); }
			// Unlike the layout setters, the bool is passed as is and not converted to text,
			// matching the bool type of its definition.
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("IncludeGenericFilter", value); }
		}

		/// <summary>
		/// Get/set the default value for property "GridActionsVisibility".
		/// </summary>
		public static GridActionsVisibility GridActionsVisibility
		{
			// The "GridActionsVisibility" definition has a null default and a
			// GridActionsVisibilityResolver attached. ConvertTo converts whatever the property
			// returns into the GridActionsVisibility type.
			get { return SELDAZOUtils.Property<GridActionsVisibility>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GridActionsVisibility")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GridActionsVisibility", value); }
		}

		/// <summary>
		/// Indicates if TextBlocks for record count variables should be generated automatically.
		/// </summary>
		public static bool GenerateRecordCountTextblock
		{
			// The definition for this key is a bool with default false, so a fresh settings object
			// reads false until it is set.
			get { return SELDAZOUtils.Property<bool>.ConvertTo(SELDAZOGeneralSettings.Instance.GetPropertyValue("GenerateRecordCountTextblock")); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("GenerateRecordCountTextblock", value); }
		}

		/// <summary>
		/// Typed helper property like DefaultUXConfiguration. GeneratePanelTitlesProperty both
		/// reads and writes the value, and it supplies the PropDefinition that
		/// ExtendObjectPropertyDefinition registers first, with its Description replaced by the
		/// resource message.
		/// </summary>
		public static bool GeneratePanelTitles
		{
			get { return SELDAZOUtils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.GetValue(SELDAZOGeneralSettings.Instance); }
			set { SELDAZOUtils.PropertiesDefinition.GeneratePanelTitlesProperty.Instance.SetValue(SELDAZOGeneralSettings.Instance, value); }
		}

		/// <summary>
		/// Image reference; the definition defaults to null and takes its value from an
		/// ImageResolver for "LanviRaComponentOpen".
		/// </summary>
		public static KBObjectReference CollapsibleOpenImage
		{
			// Returns the stored reference as is, with no resolution to an object. The definition
			// limits the choice to Image objects through ImageRestriction.
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleOpenImage"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleOpenImage", value); }
		}

		/// <summary>
		/// Fetches the referenced object from the shared settings object's model by the reference's
		/// EntityKey and returns its Name. It depends on CollapsibleOpenImage holding a reference
		/// to an existing object, and it runs a KB lookup on every read.
		/// </summary>
		public static String CollapsibleOpenImageName
		{
			get { return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleOpenImage.EntityKey).Name; }
		}

		/// <summary>
		/// Key must match the "ComponentContainerCollapsedClass" PropDefinition; default
		/// "LanviRaTable_CollapsedComponentContainer".
		/// </summary>
		public static String ComponentContainerCollapsedClass
		{
			// Read with the generic GetPropertyValue<string> overload, not through ConvertTo,
			// since the definition's type is already string.
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerCollapsedClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerCollapsedClass", value); }
		}

		/// <summary>
		/// Key must match the "ComponentContainerClass" PropDefinition; default
		/// "LanviRaTable_ComponentContainer".
		/// </summary>
		public static String ComponentContainerClass
		{
			// The key "ComponentContainerClass" is registered in the Appearance region of
			// ExtendObjectPropertyDefinition. Its default there is the fifth constructor argument.
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentContainerClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentContainerClass", value); }
		}

		/// <summary>
		/// Key must match the "ComponentIconClass" PropDefinition; default
		/// "LanviRaImage_ComponentIcon".
		/// </summary>
		public static String ComponentIconClass
		{
			// Same pattern as the two container class settings. The key and the default come from
			// the componentIconClass definition.
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<string>("ComponentIconClass"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("ComponentIconClass", value); }
		}

		/// <summary>
		/// Image reference; the definition defaults to null and takes its value from an
		/// ImageResolver for "LanviRaComponentCollapse".
		/// </summary>
		public static KBObjectReference CollapsibleCollapseImage
		{
			// Counterpart of CollapsibleOpenImage for the collapse image. It has the same
			// Image-only restriction and its own ImageResolver.
			get { return SELDAZOGeneralSettings.Instance.GetPropertyValue<KBObjectReference>("CollapsibleCollapseImage"); }
			set { SELDAZOGeneralSettings.Instance.SetPropertyValue("CollapsibleCollapseImage", value); }
		}

		public static String CollapsibleCollapseImageName
		{
			// Same lookup as CollapsibleOpenImageName, done through CollapsibleCollapseImage's
			// EntityKey. It depends on that reference being set and pointing at an existing
			// object.
			get { return KBObject.Get(SELDAZOGeneralSettings.Instance.Model, CollapsibleCollapseImage.EntityKey).Name; }
		}

		/// <summary>
		/// Builds a Version from this assembly's AssemblyInformationalVersionAttribute. It takes
		/// the first attribute returned, casts it, and parses its text. The assembly must carry
		/// that attribute, and the text must be two to four dot-separated integers, the form the
		/// Version constructor accepts. A three-part text gives a Version whose Revision is -1.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Version GetLanviRaVersion()
		{
			return new Version(
				(typeof(SELDAZOGeneralSettings).Assembly.
				 GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)
				[0] as System.Reflection.AssemblyInformationalVersionAttribute).InformationalVersion);
		}

		/// <summary>
		/// Builds the full property catalog of the settings object. The base definitions are
		/// extended first. Then each setting is created, given a display name, description,
		/// resolvers or reference attributes, and added. Finally the inherited Name and Description
		/// entries are hidden. Each PropDefinition name is the key that GetPropertyValue and
		/// SetPropertyValue use elsewhere in this class, so renaming one breaks the matching
		/// accessor. Where a fifth constructor argument is present, it is the setting's default.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void ExtendObjectPropertyDefinition(Jalnora.Common.Properties.PropertiesDefinition propDefinition)
		{
			// All definitions are declared up front. Each is assigned once below, except
			// imageReferenceSettings, which gets a new attribute three times, and
			// multipleFiltersCategory, which changes between two categories.
			PropDefinition generateRecordCountTextblock;
			PropDefinition gridActionsVisibility;
			PropDefinition generateGridRowSettingsSlot;
			PropDefinition generateAutoLinksInTransaction;
			PropDefinition transactionDescriptionsLayout;
			PropDefinition openImage;
			PropDefinition collapseImage;
			PropDefinition componentIconClass;
			PropDefinition componentContainerClass;
			PropDefinition componentContainerCollapsedClass;
			PropDefinition generateDateFilters;
			PropDefinition generateDateTimeFilters;
			PropDefinition labelDateFrom;
			PropDefinition labelDateTo;
			PropDefinition defaultDateFrom;
			PropDefinition defaultDateTo;
			PropDefinition searchButtonPosition;
			PropDefinition stringSearch;
			PropDefinition filterDescriptionsLayout;
			PropDefinition defaultSummaryGenerator;
			PropDefinition filterSummaryRender;
			PropDefinition filterSummaryEmptyStateMessage;
			PropDefinition includeGenericFilter;
			PropDefinition genericFilterInviteMessage;
			PropDefinition genericFilterReportLabel;
			PropDefinition theme;
			PropDefinition setObjectTheme;
			PropDefinition webUserExperience;
			PropDefinition useContextualTitleForDescriptions;
			PropDefinition orderedBy;
			PropDefinition gridLevelHeaderTitle;
			PropDefinition freeStyleLevelHeaderTitle;
			PropDefinition selectActionInComboImage;
			PropDefinition selectActionInComboTooltip;
			PropDefinition addStartEndCaptionInComboActions;
			PropDefinition rowSelectionScope;
			PropDefinition errorMoreThanOneRowSelected;
			PropDefinition errorNoneRowsSelected;
			PropDefinition defaultActionRefreshInGridValue;
			PropDefinition confirmMessage;
			PropDefinition confirmOK;
			PropDefinition confirmOKClass;
			PropDefinition confirmCancel;
			PropDefinition confirmCancelClass;
			PropDefinition popUpAutoresize;
			PropDefinition popUpHeight;
			PropDefinition popUpWidth;
			PropDefinition hideSearchButton;
			PropDefinition executeComboActionOnClick;
			PropDefinition imageActionColumnWidth;
			PropDefinition fontTitle;
			PropDefinition fontNotAuthorized;
			PropDefinition fontFilterDesc;
			PropDefinition fontFilterField;
			PropDefinition fontColumns;
			PropDefinition fontRowField;
			PropDefinition notAuthorizedToViewReport;
			PropDefinition spaceBetweenColumns;
			PropDefinition setPermissionPrefixInAllObjects;
			PropDefinition entitySecurityNameAsPermissionPrefix;
			PropDefinition useBaseTrn;
			PropDefinition noResultsLabel;
			PropDefinition recordCountCaption;
			PropDefinition conditionalClassProperty;
			PropDefinition showActionsOnlyIfAvailable;
			PropDefinition useGenexusPaging;
			PropDefinition universalDefaultDataSelector;
			PropDefinition cleanFiltersActionBehavior;
			PropDefinition includeCleanFiltersAction;
			PropDefinition generateMessageQueueDisplayCode;
			PropDefinition useNewPagination;
			PropDefinition pageLastCaption;
			PropDefinition pageNextCaption;
			PropDefinition hidePagingBarIfOnePage;
			PropDefinition rowsPerPage;
			PropDefinition persistSelectedRows;
			PropDefinition checkBoxColumnClass;
			PropDefinition gridCheckAllClass;
			PropDefinition checkAllAndGridContainerClass;
			PropDefinition generateGridSettings;
			PropDefinition gridSettingsLabel;
			PropDefinition gridSettingsExpandSymbol;
			PropDefinition noSkipResponsiveSizesDefault;
			PropDefinition collapsibleAdvancedFilters;
			PropDefinition startState;
			PropDefinition advancedFiltersTitle;
			PropDefinition advancedFiltersEmptyStateText;
			PropDefinition advancedFilterGroupClass;
			PropDefinition advancedFiltersEmptyStateClass;
			PropDefinition advancedFilterRowClass;
			PropDefinition advancedFilterComboClass;
			PropDefinition advancedFilterComboEmptyItemText;
			PropDefinition addFilterActionCaption;
			PropDefinition addFilterActionImage;
			PropDefinition addFilterActionClass;
			PropDefinition addFilterActionTooltip;
			PropDefinition addFilterActionAlternateText;
			PropDefinition removeFilterActionCaption;
			PropDefinition removeFilterActionImage;
			PropDefinition removeFilterActionClass;
			PropDefinition removeFilterActionTooltip;
			PropDefinition removeFilterActionAlternateText;
			PropDefinition multipleFiltersComboSummaryMaxVisibleItems;
			PropDefinition multipleFiltersComboAllowSearchInList;
			PropDefinition multipleFiltersComboSearchInListInviteMessage;
			PropDefinition multipleFiltersComboGenerateClearSelectionAction;
			PropDefinition multipleFiltersComboGenerateClearSelectionActionCaption;
			PropDefinition multipleFiltersGenerateClearSelectionActionImage;
			PropDefinition multipleFilterGenerateClearSelectionActionClass;
			PropDefinition multipleFilterGenerateClearSelectionActionTooltip;
			PropDefinition multipleFilterGenerateClearSelectionActionAlternateText;
			PropDefinition multipleFiltersComboExpandLabelCaption;
			PropDefinition multipleFiltersComboMainTableClass;
			PropDefinition multipleFiltersComboTableContainerClass;
			PropDefinition multipleFiltersComboTableFilterTitleClass;
			PropDefinition multipleFiltersComboTitleClass;
			PropDefinition multipleFiltersComboListContainerClass;
			PropDefinition multipleFiltersComboListFilterVariableClass;
			PropDefinition multipleFiltersGridClass;
			PropDefinition multipleFiltersComboTableItemsToSelectContainerClass;
			PropDefinition multipleFiltersComboLabelItemToSelectClass;
			PropDefinition multipleFiltersTagsInviteMessage;
			PropDefinition multipleFiltersTagsColumns;
			PropDefinition addMultipleFilterTagsActionCaption;
			PropDefinition addMultipleFilterTagsActionImage;
			PropDefinition addMultipleFilterTagsActionClass;
			PropDefinition addMultipleFilterTagsActionTooltip;
			PropDefinition addMultipleFilterTagsActionAlternateText;
			PropDefinition removeMultipleFilterTagsActionCaption;
			PropDefinition removeMultipleFilterTagsActionImage;
			PropDefinition removeMultipleFilterTagsActionClass;
			PropDefinition removeMultipleFilterTagsActionTooltip;
			PropDefinition removeMultipleFilterTagsActionAlternateText;
			PropDefinition multipleFiltersTagsTableContainerClass;
			PropDefinition multipleFiltersTagsGridContainerClass;
			PropDefinition multipleFiltersTagsGridClass;
			PropDefinition multipleFiltersTagsResponsiveTableInsideGridClass;
			PropDefinition multipleFiltersTagsTableAllItemsClass;
			PropDefinition multipleFiltersTagsTableSelectedItemsContainerClass;
			PropDefinition multipleFiltersTagsSelectedDescriptionVariableClass;
			PropDefinition multipleFiltersTagsInvisibleSelectedValueClass;
			PropDefinition multipleFiltersTagsItemsToSelectClass;
			PropDefinition multipleFiltersTagsVariableClass;
			PropDefinition useDateRangeFiltersInGridGeneration;
			PropDefinition defaultDateRangeSetCollection;
			PropDefinition dateRangeFilterMainTableClass;
			PropDefinition dateRangeManualDefinitionTableClass;
			PropDefinition dateRangeSeparatorClass;
			PropDefinition dateRangeSeparatorText;
			PropDefinition dateRangeManualDefinitionOptionText;
			PropDefinition dateRangeManualDefinitionDefaultDateFrom;
			PropDefinition dateRangeManualDefinitionDefaultDateTo;
			PropDefinition dateRangeManualInputType;
			PropDefinition generateColumnHeaderSortingInServer;
			PropDefinition showOrderByWhenOnlySimpleOrders;
			PropDefinition activateSortablePropery;
			PropDefinition checkBoxCheckedDescription;
			PropDefinition checkBoxUnchedkedDescription;
			PropDefinition numericAscendingOrderCaption;
			PropDefinition numericDescendingOrderCaption;
			PropDefinition characterAscendingOrderCaption;
			PropDefinition characterDescendingOrderCaption;
			PropDefinition dateAscendingOrderCaption;
			PropDefinition dateDescendingOrderCaption;
			PropDefinition otherTypeAscendingOrderCaption;
			PropDefinition otherTypeDescendingOrderCaption;
			PropDefinition generateListPrograms;
			PropDefinition genericFilterStringSearchTemplate;
			KBObjectReference defaultTheme;
			KBObjectReferenceSettingsAttribute procedureReferenceSettings;
			KBObjectReferenceSettingsAttribute themeReferenceSettings;
			KBObjectReferenceSettingsAttribute imageReferenceSettings;
			KBObjectReferenceSettingsAttribute dataSelectorReferenceSettings;
			string multipleFiltersCategory;

			// Must run first, because the last two statements of this method fetch the "Name" and
			// "Description" definitions with GetPropDefinition, and this class does not add them
			// itself.
			base.ExtendObjectPropertyDefinition(propDefinition);

			// Reuses the shared definition from the utility library instead of building a new one,
			// so the static GeneratePanelTitles property and this catalog refer to the same
			// definition. Its Description is set before the definition is added.
			var generatePanelTitlesDefinition = SELDAZOUtils.PropertiesDefinition.GeneratePanelTitlesProperty.PropertyDefinition;
			generatePanelTitlesDefinition.Description = LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription;
			propDefinition.Add(generatePanelTitlesDefinition);

			// GenerateRecordCountTextblock and GridActionsVisibility are created with a null
			// category, unlike the grouped definitions below. The record count default is false
			// and its Description comes from the resource messages.
			generateRecordCountTextblock = new PropDefinition("GenerateRecordCountTextblock", typeof(bool), null, "GenerateRecordCountTextblock", false);
			generateRecordCountTextblock.Description = LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription;
			propDefinition.Add(generateRecordCountTextblock);

			// Null default. GridActionsVisibilityResolver is attached, and the static
			// GridActionsVisibility property converts the stored value to the
			// GridActionsVisibility type.
			gridActionsVisibility = new PropDefinition("GridActionsVisibility", typeof(GridActionsVisibility), null, "GridActionsVisibility", null);
			gridActionsVisibility.Resolvers.Add(new GridActionsVisibilityResolver());
			gridActionsVisibility.Description = LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription;
			propDefinition.Add(gridActionsVisibility);

			#region Transaction properties
			// Default true. Unlike its neighbour, it gets neither a DisplayName nor a Description.
			generateGridRowSettingsSlot = new PropDefinition("GenerateGridRowSettingsSlot", typeof(bool), "General\\Transaction", "GenerateGridRowSettingsSlot", true);
			propDefinition.Add(generateGridRowSettingsSlot);

			generateAutoLinksInTransaction = new PropDefinition("GenerateAutoLinksInTransaction", typeof(bool), "General\\Transaction", "GenerateAutoLinksInTransaction", true);
			generateAutoLinksInTransaction.DisplayName = "Generate Autolinks In Transactions";
			propDefinition.Add(generateAutoLinksInTransaction);

			// Four-argument form, so no default is given. Two resolvers are added in order: the
			// BasicValuesResolver with the list "Left" and "Top", used together with the
			// StandardValuesConverter named in ConverterTypeName, and then a
			// UXConfigurationDefaultResolver given ("Top", "Left", "Left"). The static
			// TransactionDescriptionLayout property reads this key.
			transactionDescriptionsLayout = new PropDefinition("TransactionDescriptionsLayout", typeof(string), "General\\Transaction", "Descriptions Layout");
			transactionDescriptionsLayout.DisplayName = "Descriptions Layout";
			transactionDescriptionsLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			transactionDescriptionsLayout.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			transactionDescriptionsLayout.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(transactionDescriptionsLayout);
			#endregion

			#region Appearance
			// Empty description and null default. ImageRestriction replaces the Attributes array
			// with an Image-only reference setting, and the ImageResolver is added after it. The
			// static CollapsibleOpenImage and CollapsibleOpenImageName read this key.
			openImage = new PropDefinition("CollapsibleOpenImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			openImage.DisplayName = "Collapsible Component Open Image";
			ImageRestriction(openImage);
			openImage.Resolvers.Add(new ImageResolver("LanviRaComponentOpen"));
			propDefinition.Add(openImage);

			collapseImage = new PropDefinition("CollapsibleCollapseImage", typeof(KBObjectReference), "General\\Appearance", "", null);
			collapseImage.DisplayName = "Collapsible Component Collapse Image";
			ImageRestriction(collapseImage);
			collapseImage.Resolvers.Add(new ImageResolver("LanviRaComponentCollapse"));
			propDefinition.Add(collapseImage);

			// Each of these three keys matches a static accessor above, which reads it with
			// GetPropertyValue<string>. The defaults are single class names kept as plain text.
			componentIconClass = new PropDefinition("ComponentIconClass", typeof(string), "General\\Appearance", "", "LanviRaImage_ComponentIcon");
			componentIconClass.DisplayName = "Component Icon Class";
			propDefinition.Add(componentIconClass);

			componentContainerClass = new PropDefinition("ComponentContainerClass", typeof(string), "General\\Appearance", "", "LanviRaTable_ComponentContainer");
			componentContainerClass.DisplayName = "Component Container Class";
			propDefinition.Add(componentContainerClass);

			componentContainerCollapsedClass = new PropDefinition("ComponentContainerCollapsedClass", typeof(string), "General\\Appearance", "", "LanviRaTable_CollapsedComponentContainer");
			componentContainerCollapsedClass.DisplayName = "Component Container Collapsed Class";
			propDefinition.Add(componentContainerCollapsedClass);
			#endregion

			#region Filters
			// GenerateDateFilters and GenerateDateTimeFilters both default to true. This class has
			// no static accessor for either of them.
			generateDateFilters = new PropDefinition("GenerateDateFilters", typeof(bool), "General\\Filters", "Generate Date Filters", true);
			generateDateFilters.DisplayName = "Generate Date Filters";
			propDefinition.Add(generateDateFilters);

			generateDateTimeFilters = new PropDefinition("GenerateDateTimeFilters", typeof(bool), "\\General\\Filters", "Generate DateTime Filters", true);
			generateDateTimeFilters.DisplayName = "Generate DateTime Filters";
			propDefinition.Add(generateDateTimeFilters);

			// No default is passed. LanguageStringResolver receives three strings, and LabelDateTo
			// below follows the same pattern with its own three strings.
			labelDateFrom = new PropDefinition("LabelDateFrom", typeof(string), "\\General\\Filters", "");
			labelDateFrom.Resolvers.Add(new LanguageStringResolver("Desde", "From", "Desde"));
			labelDateFrom.DisplayName = "Label Date From";
			propDefinition.Add(labelDateFrom);

			labelDateTo = new PropDefinition("LabelDateTo", typeof(string), "\\General\\Filters", "Label Date To");
			labelDateTo.DisplayName = "Label Date To";
			labelDateTo.Resolvers.Add(new LanguageStringResolver("Hasta", "To", "Até"));
			propDefinition.Add(labelDateTo);

			// The default is expression text kept as a string, such as "ServerDate() - 30". No
			// resolver or converter is attached here, so any text entered is stored as typed.
			defaultDateFrom = new PropDefinition("DefaultDateFrom", typeof(string), "\\General\\Filters", "", "ServerDate() - 30");
			defaultDateFrom.DisplayName = "Default Date From";
			propDefinition.Add(defaultDateFrom);

			defaultDateTo = new PropDefinition("DefaultDateTo", typeof(string), "\\General\\Filters", "", "ServerDate()");
			defaultDateTo.DisplayName = "Default Date To";
			propDefinition.Add(defaultDateTo);

			// The key "SearchButtonLayout" differs from the local name searchButtonPosition, and
			// lookups must use the key. The default "Right" is the first of the two values in its
			// BasicValuesResolver list.
			searchButtonPosition = new PropDefinition("SearchButtonLayout", typeof(string), "\\General\\Filters", "Specifies search button layout", "Right");
			searchButtonPosition.DisplayName = "Search Button Layout";
			searchButtonPosition.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			searchButtonPosition.Resolvers.Add(new BasicValuesResolver(new string[] { "Right", "Bottom" }));
			propDefinition.Add(searchButtonPosition);

			// The default is a condition template whose angle-bracket tokens are left as they are
			// and stored as text. GenericFilterStringSearchTemplate near the end is a separate
			// template that adds percent signs around the variable.
			stringSearch = new PropDefinition("StringSearch", typeof(string), "\\General\\Filters", "Default filter condition allows to search all string, you can change default search string", "<attName> like &<varName>");
			stringSearch.DisplayName = "String Search";
			propDefinition.Add(stringSearch);

			// A separate definition from TransactionDescriptionsLayout, with the same DisplayName,
			// value list and resolver inputs. The static FilterDescriptionLayout property reads it
			// by the key "FiltersDescriptionsLayout".
			filterDescriptionsLayout = new PropDefinition("FiltersDescriptionsLayout", typeof(string), "\\General\\Filters", "Filters description layout");
			filterDescriptionsLayout.DisplayName = "Descriptions Layout";
			filterDescriptionsLayout.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			filterDescriptionsLayout.Resolvers.Add(new BasicValuesResolver(new string[] { "Left", "Top" }));
			filterDescriptionsLayout.Resolvers.Add(new UXConfigurationDefaultResolver("Top", "Left", "Left"));
			propDefinition.Add(filterDescriptionsLayout);

			// Procedure reference with a null default and DefaultSummaryGeneratorResolver
			// attached. The reference settings accept only the Procedure class, allow choosing
			// none, and do not allow a reference to a missing object. DeclareReferences is left at
			// the enum's default value, not the ParentInputOutput used for the image references.
			defaultSummaryGenerator = new PropDefinition("DefaultSummaryGenerator", typeof(KBObjectReference), "\\General\\Filters", "Default Summary Generator", null);
			defaultSummaryGenerator.DisplayName = "Default Summary Generator";
			defaultSummaryGenerator.Resolvers.Add(new DefaultSummaryGeneratorResolver());
			procedureReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Procedure });
			procedureReferenceSettings.DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType);
			procedureReferenceSettings.AllowNone = true;
			procedureReferenceSettings.AllowMissingObject = false;
			defaultSummaryGenerator.Attributes = new System.Attribute[] { procedureReferenceSettings };
			propDefinition.Add(defaultSummaryGenerator);

			// The default is the enum member FilterSummaryRender_Enum.Tags. No DisplayName is set,
			// so the definition keeps whatever its constructor gives it.
			filterSummaryRender = new PropDefinition("FilterSummaryRender", typeof(FilterSummaryRender_Enum), "\\General\\Filters", "Filter Summary Render", FilterSummaryRender_Enum.Tags);
			propDefinition.Add(filterSummaryRender);

			// The default is a name-like message token stored as text. Many message settings below
			// follow the same pattern, with only the token changing.
			filterSummaryEmptyStateMessage = new PropDefinition("FilterSummaryEmptyStateMessage", typeof(string), "\\General\\Filters", "Message to show when the filter summary is empty", "K2BT_FilterSummaryEmptyState");
			filterSummaryEmptyStateMessage.DisplayName = "Filter Summary Empty State Message";
			propDefinition.Add(filterSummaryEmptyStateMessage);

			// The default true here is what the static IncludeGenericFilter getter returns on a
			// fresh object, since that getter reads this key.
			includeGenericFilter = new PropDefinition("IncludeGenericFilter", typeof(bool), "\\General\\Filters", "Determines the default value for the \"Include Generic Filter\" property in Filter nodes.", true);
			includeGenericFilter.DisplayName = "Include Generic Filter";
			propDefinition.Add(includeGenericFilter);

			genericFilterInviteMessage = new PropDefinition("GenericFilterInviteMessage", typeof(string), "\\General\\Filters", "Determines the default value for the \"Generic Filter Invite Message\" property in Filter nodes.", "K2BT_GenericFilterInviteMessage");
			genericFilterInviteMessage.DisplayName = "Generic Filter Invite Message";
			propDefinition.Add(genericFilterInviteMessage);

			genericFilterReportLabel = new PropDefinition("GenericFilterReportLabel", typeof(string), "\\General\\Filters", "Contains the text used as the generic filter's label in Report and Export objects.", "K2BT_GenericFilterReportLabel");
			genericFilterReportLabel.DisplayName = "Generic Filter Report Label";
			propDefinition.Add(genericFilterReportLabel);
			#endregion

			#region Theme and UX
			// The Theme default is the empty KBObjectReference created just above, not null. The
			// reference settings accept only Theme objects and, unlike the summary generator, do
			// not allow choosing none. DefaultThemeResolver is attached as well.
			defaultTheme = new KBObjectReference();
			theme = new PropDefinition("Theme", typeof(KBObjectReference), "\\General\\Theme", "Theme", defaultTheme);
			theme.Resolvers.Add(new DefaultThemeResolver());
			theme.DisplayName = "WebTheme";
			themeReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Theme });
			themeReferenceSettings.DeclareReferences = default(Jalnora.Udm.Framework.References.ReferenceType);
			themeReferenceSettings.AllowNone = false;
			themeReferenceSettings.AllowMissingObject = false;
			theme.Attributes = new System.Attribute[] { themeReferenceSettings };
			propDefinition.Add(theme);

			// Two shared definitions from the utility library are added in this region:
			// ResponsiveWebTheme here and DefaultUxConfiguration two statements later. The static
			// DefaultUXConfiguration property reads the second one.
			propDefinition.Add(SELDAZOUtils.PropertiesDefinition.ResponsiveWebThemeProperty.PropertyDefinition);

			setObjectTheme = new PropDefinition("SetObjectTheme", typeof(bool), "\\General\\Theme", "", true);
			setObjectTheme.DisplayName = "Set Object Theme";
			propDefinition.Add(setObjectTheme);

			propDefinition.Add(SELDAZOUtils.PropertiesDefinition.DefaultUxConfigurationProperty.PropertyDefinition);

			// WebUserExperience has no default and DefaultWebUserExperienceResolver is attached.
			// GetSmoothUXValue reads this key to choose between "SMOOTH" and "COMPATIBLE".
			webUserExperience = new PropDefinition("WebUserExperience", typeof(Jalnora.Genexus.Common.Properties.MODEL.WebUserExperience_Enum), "\\General\\UX", "");
			webUserExperience.DisplayName = "Web User Experience";
			webUserExperience.Resolvers.Add(new DefaultWebUserExperienceResolver());
			propDefinition.Add(webUserExperience);
			#endregion

			#region Labels
			// InvisibleResolver is attached here, the same resolver added to Name and Description
			// at the end of this method. The default is true.
			useContextualTitleForDescriptions = new PropDefinition("UseContextualTitleForDescriptions", typeof(bool), "\\General\\Labels", "Use contextual title for descriptions", true);
			useContextualTitleForDescriptions.Resolvers.Add(new InvisibleResolver());
			useContextualTitleForDescriptions.DisplayName = "Use contextual title for descriptions";
			propDefinition.Add(useContextualTitleForDescriptions);

			orderedBy = new PropDefinition("OrderedBy", typeof(string), "\\General\\Labels", "", "K2BT_OrderedBy");
			orderedBy.DisplayName = "OrderedBy";
			propDefinition.Add(orderedBy);

			// The category goes one level deeper, to "\\General\\Labels\\TooltipText". The default
			// is null with a LanguageStringResolver attached, and the FreeStyle variant below uses
			// the same three strings.
			gridLevelHeaderTitle = new PropDefinition("GridLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for Grid level header.", null);
			gridLevelHeaderTitle.DisplayName = "GridLevelHeaderTitle";
			gridLevelHeaderTitle.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(gridLevelHeaderTitle);

			freeStyleLevelHeaderTitle = new PropDefinition("FreeStyleLevelHeaderTitle", typeof(string), "\\General\\Labels\\TooltipText", "Tooltip for FreeStyle Grid level header.", null);
			freeStyleLevelHeaderTitle.DisplayName = "FreeStyleLevelHeaderTitle";
			freeStyleLevelHeaderTitle.Resolvers.Add(new LanguageStringResolver("Maximizar/Minimizar", "Maximize/Minimize", "Maximizar/Minimização"));
			propDefinition.Add(freeStyleLevelHeaderTitle);
			#endregion

			#region Actions
			// Image reference set up inline with the same four settings that ImageRestriction
			// applies: Image class only, self excluded, none not allowed, missing object not
			// allowed, and references declared as ParentInputOutput. Each time
			// imageReferenceSettings is assigned it gets a new attribute object, so no two
			// definitions share one instance.
			selectActionInComboImage = new PropDefinition("SelectActionInComboImage", typeof(KBObjectReference), "\\General\\Actions");
			selectActionInComboImage.DisplayName = "SelectActionInComboImage";
			imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.ParentInputOutput;
			imageReferenceSettings.SelfExclude = true;
			imageReferenceSettings.AllowNone = false;
			imageReferenceSettings.AllowMissingObject = false;
			selectActionInComboImage.Attributes = new System.Attribute[] { imageReferenceSettings };
			selectActionInComboImage.Resolvers.Add(new DefaultSelectActionInComboImageResolver());
			propDefinition.Add(selectActionInComboImage);

			selectActionInComboTooltip = new PropDefinition("SelectActionInComboTooltip", typeof(string), "\\General\\Actions\\TooltipText", "", "K2BT_ComboActionSelectorTooltip");
			selectActionInComboTooltip.DisplayName = "SelectActionInComboTooltip";
			propDefinition.Add(selectActionInComboTooltip);

			// Default false, with a UXConfigurationDefaultResolver given (false, false, true). Its
			// category is the TooltipText subfolder, not plain Actions.
			addStartEndCaptionInComboActions = new PropDefinition("AddStartEndCaptionInComboActions", typeof(bool), "\\General\\Actions\\TooltipText", "", false);
			addStartEndCaptionInComboActions.DisplayName = "Add Start/End Captions In Combo Actions";
			addStartEndCaptionInComboActions.Resolvers.Add(new UXConfigurationDefaultResolver(false, false, true));
			propDefinition.Add(addStartEndCaptionInComboActions);

			// The default "AllSelectedRows" is the second of the two values in the list.
			rowSelectionScope = new PropDefinition("RowSelectionScope", typeof(string), "\\General\\Actions", "Row Selection Scope", "AllSelectedRows");
			rowSelectionScope.DisplayName = "RowSelectionScope";
			rowSelectionScope.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			rowSelectionScope.Resolvers.Add(new BasicValuesResolver(new string[] { "OnlyVisibleRows", "AllSelectedRows" }));
			propDefinition.Add(rowSelectionScope);

			errorMoreThanOneRowSelected = new PropDefinition("ErrorMoreThanOneRowSelected", typeof(string), "\\General\\Actions", "", "K2BT_MoreThanOneRowSelectedError");
			errorMoreThanOneRowSelected.DisplayName = "ErrorMoreThanOneRowSelected";
			propDefinition.Add(errorMoreThanOneRowSelected);

			errorNoneRowsSelected = new PropDefinition("ErrorNoneRowsSelected", typeof(string), "\\General\\Actions", "", "K2BT_NoRowsSelectedError");
			errorNoneRowsSelected.DisplayName = "ErrorNoneRowsSelected";
			propDefinition.Add(errorNoneRowsSelected);

			defaultActionRefreshInGridValue = new PropDefinition("DefaultActionRefreshInGridValue", typeof(bool), "\\General\\Actions", "", true);
			defaultActionRefreshInGridValue.DisplayName = "Default Action Refresh Grid Value";
			propDefinition.Add(defaultActionRefreshInGridValue);

			// Unlike its neighbours, this default has double quote characters inside the string,
			// so the stored text includes the quotes around the token.
			confirmMessage = new PropDefinition("ConfirmMessage", typeof(string), "\\General\\Actions", "", "\"K2BT_AreYouSure\"");
			confirmMessage.DisplayName = "ConfirmMessage";
			propDefinition.Add(confirmMessage);

			confirmOK = new PropDefinition("ConfirmOK", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmOk");
			confirmOK.DisplayName = "ConfirmOK";
			propDefinition.Add(confirmOK);

			// Null default, with a UXConfigurationDefaultResolver given three class names.
			// ConfirmCancelClass below has the same shape with different names.
			confirmOKClass = new PropDefinition("ConfirmOKClass", typeof(string), "\\General\\Actions", "", null);
			confirmOKClass.Resolvers.Add(new UXConfigurationDefaultResolver("LanviRaButton_MainAction_Confirm", "LanviRaButton_MainAction_Confirm", "Button_Confirm"));
			confirmOKClass.DisplayName = "ConfirmOKClass";
			propDefinition.Add(confirmOKClass);

			confirmCancel = new PropDefinition("ConfirmCancel", typeof(string), "\\General\\Actions", "", "K2BT_ConfirmCancel");
			confirmCancel.DisplayName = "ConfirmCancel";
			propDefinition.Add(confirmCancel);

			confirmCancelClass = new PropDefinition("ConfirmCancelClass", typeof(string), "\\General\\Actions", "", null);
			confirmCancelClass.Resolvers.Add(new UXConfigurationDefaultResolver("Button_Standard", "LanviRaButton_GreyAction", "Button_Confirm"));
			confirmCancelClass.DisplayName = "ConfirmCancelClass";
			propDefinition.Add(confirmCancelClass);

			popUpAutoresize = new PropDefinition("PopUpAutoresize", typeof(bool), "\\General\\Actions", "", true);
			propDefinition.Add(popUpAutoresize);

			// Integer defaults: 430 for PopUpHeight and 650 for PopUpWidth. PopUpAutoresize above
			// defaults to true and gets no DisplayName.
			popUpHeight = new PropDefinition("PopUpHeight", typeof(int), "\\General\\Actions", "", 430);
			popUpHeight.DisplayName = "PopUpHeight";
			propDefinition.Add(popUpHeight);

			popUpWidth = new PropDefinition("PopUpWidth", typeof(int), "\\General\\Actions", "", 650);
			popUpWidth.DisplayName = "PopUpWidth";
			propDefinition.Add(popUpWidth);

			// HideSearchButton and ExecuteComboActionOnClick both attach
			// UXConfigurationDefaultResolver(true, true, false), although their own defaults
			// differ: false for the first and true for the second.
			hideSearchButton = new PropDefinition("HideSearchButton", typeof(bool), "\\General\\Actions", "Hide Search Button", false);
			hideSearchButton.DisplayName = "Hide Search Button";
			hideSearchButton.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(hideSearchButton);

			executeComboActionOnClick = new PropDefinition("ExecuteComboActionOnClick", typeof(bool), "\\General\\Actions", "Execute Combo Action On Click", true);
			executeComboActionOnClick.DisplayName = "Execute Combo Action On Click";
			executeComboActionOnClick.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(executeComboActionOnClick);

			// Integer default 20. No resolver or range restriction is attached in this definition.
			imageActionColumnWidth = new PropDefinition("ImageActionColumnWidth", typeof(int), "\\General\\Actions", "", 20);
			imageActionColumnWidth.DisplayName = "ImageActionColumnWidth";
			propDefinition.Add(imageActionColumnWidth);
			#endregion

			#region Report
			// The report fonts default to the generic monospace family. Titles are 26 point bold,
			// not-authorized text 20 bold, filter descriptions and columns 8 bold, and filter and
			// row fields 8 regular. FontEditor and FontConverter are passed as the editor and
			// converter types for the Font values. New Font objects are created each time this
			// method runs.
			fontTitle = new PropDefinition("FontTitle", typeof(Font), "\\General\\Report", "Title Font", new Font(FontFamily.GenericMonospace, 26f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			fontTitle.DisplayName = "Title Font";
			propDefinition.Add(fontTitle);

			fontNotAuthorized = new PropDefinition("FontNotAuthorized", typeof(Font), "\\General\\Report", "NotAuthorized Font", new Font(FontFamily.GenericMonospace, 20f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			fontNotAuthorized.DisplayName = "NotAuthorized Font";
			propDefinition.Add(fontNotAuthorized);

			fontFilterDesc = new PropDefinition("FontFilterDesc", typeof(Font), "\\General\\Report", "Filter Desc Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			fontFilterDesc.DisplayName = "Filter Desc Font";
			propDefinition.Add(fontFilterDesc);

			fontFilterField = new PropDefinition("FontFilterField", typeof(Font), "\\General\\Report", "Filter Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			fontFilterField.DisplayName = "Filter Field Font";
			propDefinition.Add(fontFilterField);

			fontColumns = new PropDefinition("FontColumns", typeof(Font), "\\General\\Report", "Columns Font", new Font(FontFamily.GenericMonospace, 8f, FontStyle.Bold), typeof(FontEditor), typeof(FontConverter));
			fontColumns.DisplayName = "Columns Font";
			propDefinition.Add(fontColumns);

			fontRowField = new PropDefinition("FontRowField", typeof(Font), "\\General\\Report", "Row Field Font", new Font(FontFamily.GenericMonospace, 8f), typeof(FontEditor), typeof(FontConverter));
			fontRowField.DisplayName = "Row Field Font";
			propDefinition.Add(fontRowField);

			// Its category nests one level below Report, in "\\General\\Report\\Label", and its
			// default is a message token.
			notAuthorizedToViewReport = new PropDefinition("NotAuthorizedToViewReport", typeof(string), "\\General\\Report\\Label", "NotAuthorizedToViewReport", "K2BT_NotAuthorizedToViewReport");
			notAuthorizedToViewReport.DisplayName = "NotAuthorizedToViewReport";
			propDefinition.Add(notAuthorizedToViewReport);

			// Integer default 8. It is the only setting in the Report region that is neither a
			// Font nor a label.
			spaceBetweenColumns = new PropDefinition("SpaceBetweenColumns", typeof(int), "\\General\\Report", "SpaceBetweenColumns", 8);
			spaceBetweenColumns.DisplayName = "SpaceBetweenColumns";
			propDefinition.Add(spaceBetweenColumns);
			#endregion

			#region Security
			// Both security flags default to true and are plain bools with no resolvers.
			setPermissionPrefixInAllObjects = new PropDefinition("SetPermissionPrefixInAllObjects", typeof(bool), "\\General\\Security", "Set the security prefix for all objects generated by SELDAZO Tools", true);
			setPermissionPrefixInAllObjects.DisplayName = "SetPermissionPrefixInAllObjects";
			propDefinition.Add(setPermissionPrefixInAllObjects);

			entitySecurityNameAsPermissionPrefix = new PropDefinition("EntitySecurityNameAsPermissionPrefix", typeof(bool), "\\General\\Security", "Use Entity Security Name as Permission Prefix", true);
			entitySecurityNameAsPermissionPrefix.DisplayName = "EntitySecurityNameAsPermissionPrefix";
			propDefinition.Add(entitySecurityNameAsPermissionPrefix);
			#endregion

			#region Grid Management properties
			useBaseTrn = new PropDefinition("UseBaseTrn", typeof(bool), "\\General\\Grid", "Use base trn  in grid objects generation", true);
			useBaseTrn.DisplayName = "UseBaseTrn";
			propDefinition.Add(useBaseTrn);

			noResultsLabel = new PropDefinition("NoResultsLabel", typeof(string), "\\General\\Grid", "Label shown when no results are available", "K2BT_NoResultsFound");
			noResultsLabel.DisplayName = "NoResultsLabel";
			propDefinition.Add(noResultsLabel);

			recordCountCaption = new PropDefinition("RecordCountCaption", typeof(string), "\\General\\Grid", LanviRa.Resources.Messages.RecordCountCaptionHelper, "K2BT_RecordCountCaption");
			recordCountCaption.DisplayName = "RecordCountCaption";
			propDefinition.Add(recordCountCaption);

			// The ten default class names form one comma-separated string, not a collection, so
			// the stored value is a single text and adding a class means editing that text.
			conditionalClassProperty = new PropDefinition("AvailableConditionalClasses", typeof(string), "\\General\\Grid", "List of classes that can be used as conditional classes in grids", "Column_OK,Column_NotOK,Column_GreenWithBackground,Column_RedWithBackground,Column_BlueWithBackground,Column_YellowWithBackground,Column_Green,Column_Red,Column_Blue,Column_Yellow");
			conditionalClassProperty.DisplayName = "AvailableConditionalClasses";
			propDefinition.Add(conditionalClassProperty);

			showActionsOnlyIfAvailable = new PropDefinition("ShowActionsOnlyIfAvailable", typeof(bool), "\\General\\Grid", "Show grid actions only if available in patterns", true);
			showActionsOnlyIfAvailable.DisplayName = "ShowActionsOnlyIfAvailable";
			showActionsOnlyIfAvailable.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(showActionsOnlyIfAvailable);

			useGenexusPaging = new PropDefinition("UseGenexusPaging", typeof(bool), "\\General\\Grid", "Use GX Paging in grids with automatic refresh", false);
			useGenexusPaging.DisplayName = "UseGenexusPaging";
			propDefinition.Add(useGenexusPaging);

			// Registered under "\\General\\Filters" although it sits among the grid settings. It
			// accepts only DataSelector references, with the same self-exclude and
			// ParentInputOutput settings as the image references, and it has no default.
			universalDefaultDataSelector = new PropDefinition("UniversalDefaultDataSelector", typeof(KBObjectReference), "\\General\\Filters");
			universalDefaultDataSelector.DisplayName = "UniversalDefaultDataSelector";
			dataSelectorReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.DataSelector });
			dataSelectorReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.ParentInputOutput;
			dataSelectorReferenceSettings.SelfExclude = true;
			dataSelectorReferenceSettings.AllowNone = false;
			dataSelectorReferenceSettings.AllowMissingObject = false;
			universalDefaultDataSelector.Attributes = new System.Attribute[] { dataSelectorReferenceSettings };
			propDefinition.Add(universalDefaultDataSelector);

			// The enum default is CleanFiltersActionBehavior_Enum.ResetFilters, while
			// IncludeCleanFiltersAction below defaults to false.
			cleanFiltersActionBehavior = new PropDefinition("CleanFiltersActionBehavior", typeof(CleanFiltersActionBehavior_Enum), "\\General\\Filters", "Determines how the \"Clean filters\" action should behave.", CleanFiltersActionBehavior_Enum.ResetFilters);
			cleanFiltersActionBehavior.DisplayName = "CleanFiltersActionBehavior";
			propDefinition.Add(cleanFiltersActionBehavior);

			includeCleanFiltersAction = new PropDefinition("IncludeCleanFiltersAction", typeof(bool), "\\General\\Filters", "Determines if the \"Clean filters\" should be generated.", false);
			includeCleanFiltersAction.DisplayName = "IncludeCleanFiltersAction";
			propDefinition.Add(includeCleanFiltersAction);

			generateMessageQueueDisplayCode = new PropDefinition("GenerateMessageQueueDisplayCode", typeof(bool), "\\General\\User Feedback", "", true);
			generateMessageQueueDisplayCode.DisplayName = "GenerateMessageQueueDisplayCode";
			generateMessageQueueDisplayCode.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(generateMessageQueueDisplayCode);
			#endregion

			#region Pagination
			// The key "UseNewPagination" is displayed as "UsePaginationBar". PageLastCaption and
			// PageNextCaption below each attach their own PaginationBarVisibleResolver, and their
			// defaults are HTML entity text stored as typed.
			useNewPagination = new PropDefinition("UseNewPagination", typeof(bool), "\\General\\Responsive Web Design", "", true);
			useNewPagination.DisplayName = "UsePaginationBar";
			useNewPagination.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(useNewPagination);

			pageLastCaption = new PropDefinition("PageLastCaption", typeof(string), "\\General\\Responsive Web Design", "", "&laquo;");
			pageLastCaption.Resolvers.Add(new PaginationBarVisibleResolver());
			pageLastCaption.DisplayName = "Page Previous Caption";
			propDefinition.Add(pageLastCaption);

			pageNextCaption = new PropDefinition("PageNextCaption", typeof(string), "\\General\\Responsive Web Design", "", "&raquo;");
			pageNextCaption.DisplayName = "Page Next Caption";
			pageNextCaption.Resolvers.Add(new PaginationBarVisibleResolver());
			propDefinition.Add(pageNextCaption);

			// Default true, with no display name or resolver.
			hidePagingBarIfOnePage = new PropDefinition("HidePagingBarIfOnePage", typeof(bool), "\\General\\Responsive Web Design", "", true);
			propDefinition.Add(hidePagingBarIfOnePage);
			#endregion

			#region Grid generation properties
			// Despite its name, RowsPerPage is a string setting whose default is a message token,
			// not a number.
			rowsPerPage = new PropDefinition("RowsPerPage", typeof(string), "\\General\\Grid", "Rows Per Page Variable Caption", "K2BT_RowsPerPage");
			rowsPerPage.DisplayName = "RowsPerPage";
			propDefinition.Add(rowsPerPage);

			persistSelectedRows = new PropDefinition("PersistSelectedRows", typeof(bool), "\\General\\Grid", "Persist Selected Rows", "Persist Selected Rows", true);
			persistSelectedRows.DisplayName = "PersistSelectedRows";
			propDefinition.Add(persistSelectedRows);

			checkBoxColumnClass = new PropDefinition("CheckBoxColumnClass", typeof(string), "\\General\\Grid", "CheckBox Column Class", "LanviRaCheckBoxColumn");
			checkBoxColumnClass.DisplayName = "CheckBox Column Class";
			propDefinition.Add(checkBoxColumnClass);

			gridCheckAllClass = new PropDefinition("GridCheckAllClass", typeof(string), "\\General\\Grid", "Check All Class", "LanviRa_CheckAllGrid");
			gridCheckAllClass.DisplayName = "Check All Class";
			propDefinition.Add(gridCheckAllClass);

			checkAllAndGridContainerClass = new PropDefinition("CheckAllAndGridContainerClass", typeof(string), "\\General\\Grid", "Check All And Grid Container Class", "LanviRaTable_GridContainer");
			checkAllAndGridContainerClass.DisplayName = "Check All And Grid Container Class";
			propDefinition.Add(checkAllAndGridContainerClass);

			// GenerateGridSettings defaults to true with a UX resolver given (true, true, false).
			// GridSettingsLabel gets its own GridSettingsLabelresolver and no default. The expand
			// symbol also has no default, and its UXConfigurationDefaultResolver has empty text in
			// the first and third positions.
			generateGridSettings = new PropDefinition("GenerateGridSettings", typeof(bool), "\\General\\Grid\\GridSettings", "Generate grid settings in SELDAZO Entity Services and SELDAZO Prompt", true);
			generateGridSettings.DisplayName = "GenerateGridSettings";
			generateGridSettings.Resolvers.Add(new UXConfigurationDefaultResolver(true, true, false));
			propDefinition.Add(generateGridSettings);

			gridSettingsLabel = new PropDefinition("GridSettingsLabel", typeof(string), "\\General\\Grid\\GridSettings", "Title used in grid settings generation");
			gridSettingsLabel.DisplayName = "GridSettingsLabel";
			gridSettingsLabel.Resolvers.Add(new Jalnora.SELDAZO.Common.Resolvers.GridSettingsLabelresolver());
			propDefinition.Add(gridSettingsLabel);

			gridSettingsExpandSymbol = new PropDefinition("GridSettingsExpandSymbol", typeof(string), "\\General\\Grid\\GridSettings", "Symbol representing Grid Settings expanding");
			gridSettingsExpandSymbol.DisplayName = "GridSettingsExpandSymbol";
			gridSettingsExpandSymbol.Resolvers.Add(new UXConfigurationDefaultResolver("", "&#x25BC;", ""));
			propDefinition.Add(gridSettingsExpandSymbol);

			// DefaultValue is set after construction to
			// NoSkipResponsiveSizesDefault_Enum.AlignFields. The category "\\Responsive Web
			// Design" sits outside General.
			noSkipResponsiveSizesDefault = new PropDefinition("NoSkipResponsiveSizesDefault", typeof(NoSkipResponsiveSizesDefault_Enum), "\\Responsive Web Design", "");
			noSkipResponsiveSizesDefault.DisplayName = "No Skip Responsive Sizes Default";
			noSkipResponsiveSizesDefault.DefaultValue = NoSkipResponsiveSizesDefault_Enum.AlignFields;
			propDefinition.Add(noSkipResponsiveSizesDefault);
			#endregion

			#region Collapsible Advanced filters
			// Collapsible advanced filters default to off. The start state defaults to OpenIfInUse
			// and has CollapsibleAdvancedFiltersStartStateVisibleResolver attached.
			collapsibleAdvancedFilters = new PropDefinition("GenerateCollapsibleAdvancedFilters", typeof(bool), "Grid\\Advanced Filters", "Generate Collapsible Advanced Filters", false);
			collapsibleAdvancedFilters.DisplayName = "Generate Collapsible Advanced Filters";
			propDefinition.Add(collapsibleAdvancedFilters);

			startState = new PropDefinition("CollapsibleAdvancedFiltersStartState", typeof(CollapsibleAdvancedFiltersStartState_Enum), "Grid\\Advanced Filters", "Collapsible Advanced Filters Start State", CollapsibleAdvancedFiltersStartState_Enum.OpenIfInUse);
			startState.DisplayName = "Collapsible Advanced Filters Start State";
			startState.Resolvers.Add(new CollapsibleAdvancedFiltersStartStateVisibleResolver());
			propDefinition.Add(startState);
			#endregion

			#region Advanced filters
			// The description argument is null here, where many other definitions pass an empty
			// string. The default is a message token.
			advancedFiltersTitle = new PropDefinition("AdvancedFiltersTitle", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersTitle");
			advancedFiltersTitle.DisplayName = "Advanced Filters Title";
			propDefinition.Add(advancedFiltersTitle);

			advancedFiltersEmptyStateText = new PropDefinition("AdvancedFiltersEmptyStateText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersEmptyState");
			advancedFiltersEmptyStateText.DisplayName = "Advanced Filters Empty State Text";
			propDefinition.Add(advancedFiltersEmptyStateText);

			// Several class name defaults in this region are set through DefaultValue after a
			// four-argument constructor, not through a fifth argument.
			advancedFilterGroupClass = new PropDefinition("AdvancedFilterGroupClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFilterGroupClass.DefaultValue = "Group_AdvancedFilters";
			propDefinition.Add(advancedFilterGroupClass);

			advancedFiltersEmptyStateClass = new PropDefinition("AdvancedFiltersEmptyStateClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFiltersEmptyStateClass.DefaultValue = "Textblock_AdvancedFiltersEmptyState";
			propDefinition.Add(advancedFiltersEmptyStateClass);

			advancedFilterRowClass = new PropDefinition("AdvancedFilterRowClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFilterRowClass.DefaultValue = "LanviRa_AdvancedFilterRow";
			propDefinition.Add(advancedFilterRowClass);

			advancedFilterComboClass = new PropDefinition("AdvancedFilterComboClass", typeof(string), "Grid\\Advanced Filters", "");
			advancedFilterComboClass.DefaultValue = "LanviRa_FilterOptionCombo";
			propDefinition.Add(advancedFilterComboClass);

			advancedFilterComboEmptyItemText = new PropDefinition("AdvancedFilterComboEmptyItemText", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersSelect");
			propDefinition.Add(advancedFilterComboEmptyItemText);

			addFilterActionCaption = new PropDefinition("AddFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(addFilterActionCaption);

			// Image reference built inline like SelectActionInComboImage, with no default and no
			// resolver. RemoveFilterActionImage below adds RemoveFilterActionImageDefaultResolver
			// to the same setup.
			addFilterActionImage = new PropDefinition("AddFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.ParentInputOutput;
			imageReferenceSettings.SelfExclude = true;
			imageReferenceSettings.AllowNone = false;
			imageReferenceSettings.AllowMissingObject = false;
			addFilterActionImage.Attributes = new System.Attribute[] { imageReferenceSettings };
			propDefinition.Add(addFilterActionImage);

			addFilterActionClass = new PropDefinition("AddFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			addFilterActionClass.DefaultValue = "LanviRaButton_FlatAction";
			propDefinition.Add(addFilterActionClass);

			addFilterActionTooltip = new PropDefinition("AddFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersAdd");
			propDefinition.Add(addFilterActionTooltip);

			addFilterActionAlternateText = new PropDefinition("AddFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			// The alternate text has no default and AddFilterActionAlternateTextResolver is
			// attached. The remove action's alternate text below pairs with its own resolver in
			// the same way.
			addFilterActionAlternateText.Resolvers.Add(new AddFilterActionAlternateTextResolver());
			propDefinition.Add(addFilterActionAlternateText);

			removeFilterActionCaption = new PropDefinition("RemoveFilterActionCaption", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(removeFilterActionCaption);

			removeFilterActionImage = new PropDefinition("RemoveFilterActionImage", typeof(KBObjectReference), "Grid\\Advanced Filters");
			imageReferenceSettings = new KBObjectReferenceSettingsAttribute(new Guid[] { ObjClass.Image });
			imageReferenceSettings.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.ParentInputOutput;
			imageReferenceSettings.SelfExclude = true;
			imageReferenceSettings.AllowNone = false;
			imageReferenceSettings.AllowMissingObject = false;
			removeFilterActionImage.Attributes = new System.Attribute[] { imageReferenceSettings };
			removeFilterActionImage.Resolvers.Add(new RemoveFilterActionImageDefaultResolver());
			propDefinition.Add(removeFilterActionImage);

			removeFilterActionClass = new PropDefinition("RemoveFilterActionClass", typeof(string), "Grid\\Advanced Filters", "");
			removeFilterActionClass.DefaultValue = "Image_Action";
			propDefinition.Add(removeFilterActionClass);

			removeFilterActionTooltip = new PropDefinition("RemoveFilterActionTooltip", typeof(string), "Grid\\Advanced Filters", null, "K2BT_AdvancedFiltersRemove");
			propDefinition.Add(removeFilterActionTooltip);

			removeFilterActionAlternateText = new PropDefinition("RemoveFilterActionAlternateText", typeof(string), "Grid\\Advanced Filters", "");
			removeFilterActionAlternateText.Resolvers.Add(new RemoveFilterActionAlternateTextResolver());
			propDefinition.Add(removeFilterActionAlternateText);
			#endregion

			#region Multiple combo filters
			// This category text is used by every definition until the variable is reassigned at
			// the start of the tags region. Moving a definition across that reassignment changes
			// its category.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\MultipleCombo";

			// Integer default 3. Nothing in this definition limits the range.
			multipleFiltersComboSummaryMaxVisibleItems = new PropDefinition("MultipleFiltersComboSummaryMaxVisibleItems", typeof(int), multipleFiltersCategory, "", 3);
			multipleFiltersComboSummaryMaxVisibleItems.DisplayName = "Summary Max Visible Items";
			propDefinition.Add(multipleFiltersComboSummaryMaxVisibleItems);

			multipleFiltersComboAllowSearchInList = new PropDefinition("MultipleFiltersComboAllowSearchInList", typeof(bool), multipleFiltersCategory, "", true);
			multipleFiltersComboAllowSearchInList.DisplayName = "Allow Search In List";
			propDefinition.Add(multipleFiltersComboAllowSearchInList);

			multipleFiltersComboSearchInListInviteMessage = new PropDefinition("MultipleFiltersComboSearchInListInviteMessage", typeof(string), multipleFiltersCategory, "");
			multipleFiltersComboSearchInListInviteMessage.DisplayName = "Search In List Invite Message";
			// LanguageStringResolver receives three empty strings and no default is passed.
			multipleFiltersComboSearchInListInviteMessage.Resolvers.Add(new LanguageStringResolver("", "", ""));
			propDefinition.Add(multipleFiltersComboSearchInListInviteMessage);

			multipleFiltersComboGenerateClearSelectionAction = new PropDefinition("MultipleFiltersComboGenerateClearSelectionAction", typeof(bool), multipleFiltersCategory, "", true);
			multipleFiltersComboGenerateClearSelectionAction.DisplayName = "Generate Clear Selection Action";
			propDefinition.Add(multipleFiltersComboGenerateClearSelectionAction);

			multipleFiltersComboGenerateClearSelectionActionCaption = new PropDefinition("MultipleFiltersComboGenerateClearSelectionActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			multipleFiltersComboGenerateClearSelectionActionCaption.DisplayName = "Clear Selection Action Caption";
			propDefinition.Add(multipleFiltersComboGenerateClearSelectionActionCaption);

			// Null default, limited to images through ImageRestriction. The alternate text
			// definition below names this key in its ObjectReferenceNotNullVisibleResolver, so
			// that string must stay equal to this definition's name.
			multipleFiltersGenerateClearSelectionActionImage = new PropDefinition("MultipleFiltersGenerateClearSelectionActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			multipleFiltersGenerateClearSelectionActionImage.DisplayName = "Clear Selection Action Image";
			ImageRestriction(multipleFiltersGenerateClearSelectionActionImage);
			propDefinition.Add(multipleFiltersGenerateClearSelectionActionImage);

			multipleFilterGenerateClearSelectionActionClass = new PropDefinition("MultipleFilterGenerateClearSelectionActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			multipleFilterGenerateClearSelectionActionClass.DisplayName = "Clear Selection Action Class";
			propDefinition.Add(multipleFilterGenerateClearSelectionActionClass);

			multipleFilterGenerateClearSelectionActionTooltip = new PropDefinition("MultipleFilterGenerateClearSelectionActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			multipleFilterGenerateClearSelectionActionTooltip.DisplayName = "Clear Selection Action Tooltip";
			propDefinition.Add(multipleFilterGenerateClearSelectionActionTooltip);

			multipleFilterGenerateClearSelectionActionAlternateText = new PropDefinition("MultipleFilterGenerateClearSelectionActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_ClearMultipleFilterSelection");
			multipleFilterGenerateClearSelectionActionAlternateText.DisplayName = "Clear Selection Action Alternate Text";
			multipleFilterGenerateClearSelectionActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("MultipleFiltersGenerateClearSelectionActionImage"));
			propDefinition.Add(multipleFilterGenerateClearSelectionActionAlternateText);

			multipleFiltersComboExpandLabelCaption = new PropDefinition("MultipleFiltersComboExpandLabelCaption", typeof(string), multipleFiltersCategory, "", "&#x25BC");
			multipleFiltersComboExpandLabelCaption.DisplayName = "Expand Label Caption";
			propDefinition.Add(multipleFiltersComboExpandLabelCaption);

			multipleFiltersComboMainTableClass = new PropDefinition("MultipleFiltersComboMainTableClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboMainTable");
			multipleFiltersComboMainTableClass.DisplayName = "Main Table Class";
			propDefinition.Add(multipleFiltersComboMainTableClass);

			multipleFiltersComboTableContainerClass = new PropDefinition("MultipleFiltersComboTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleComboContainer");
			multipleFiltersComboTableContainerClass.DisplayName = "Table Container Class";
			propDefinition.Add(multipleFiltersComboTableContainerClass);

			multipleFiltersComboTableFilterTitleClass = new PropDefinition("MultipleFiltersComboTableFilterTitleClass", typeof(string), multipleFiltersCategory, "", "K2BT_MultipleComboFilterContainer");
			multipleFiltersComboTableFilterTitleClass.DisplayName = "Table Filter Title Class";
			propDefinition.Add(multipleFiltersComboTableFilterTitleClass);

			multipleFiltersComboTitleClass = new PropDefinition("MultipleFiltersComboTitleClass", typeof(string), multipleFiltersCategory, "", "LanviRaTextBlock_MultipleComboTitle");
			multipleFiltersComboTitleClass.DisplayName = "Combo Title Class";
			propDefinition.Add(multipleFiltersComboTitleClass);

			multipleFiltersComboListContainerClass = new PropDefinition("MultipleFiltersComboListContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaMultipleFilterListContainer");
			multipleFiltersComboListContainerClass.DisplayName = "List Container Class";
			propDefinition.Add(multipleFiltersComboListContainerClass);

			multipleFiltersComboListFilterVariableClass = new PropDefinition("MultipleFiltersComboListFilterVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRa_FilterAttributeInCombo");
			multipleFiltersComboListFilterVariableClass.DisplayName = "List Filter Variable Class";
			propDefinition.Add(multipleFiltersComboListFilterVariableClass);

			multipleFiltersGridClass = new PropDefinition("MultipleFiltersComboGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid_WPB");
			multipleFiltersGridClass.DisplayName = "Grid Class";
			propDefinition.Add(multipleFiltersGridClass);

			// Null default, like the two other class settings in the tags region,
			// MultipleFiltersTagsGridContainerClass and MultipleFiltersTagsTableAllItemsClass.
			multipleFiltersComboTableItemsToSelectContainerClass = new PropDefinition("MultipleFiltersComboTableItemsToSelectContainerClass", typeof(string), multipleFiltersCategory, "", null);
			multipleFiltersComboTableItemsToSelectContainerClass.DisplayName = "Table Items To Select Class";
			propDefinition.Add(multipleFiltersComboTableItemsToSelectContainerClass);

			multipleFiltersComboLabelItemToSelectClass = new PropDefinition("MultipleFiltersComboLabelItemToSelectClass", typeof(string), multipleFiltersCategory, "", "AttributeInMultipleCombo_Filter");
			multipleFiltersComboLabelItemToSelectClass.DisplayName = "Label Item To Select Class";
			propDefinition.Add(multipleFiltersComboLabelItemToSelectClass);
			#endregion

			#region Tags collection filters
			// From here on the shared category variable points at the TagsCollection subtree, and
			// every remaining multiple filter definition uses it.
			multipleFiltersCategory = "Grid\\Filters\\MultipleFilters\\TagsCollection";

			multipleFiltersTagsInviteMessage = new PropDefinition("MultipleFiltersTagsInviteMessage", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterSelect");
			multipleFiltersTagsInviteMessage.DisplayName = "Filter Invite Message";
			propDefinition.Add(multipleFiltersTagsInviteMessage);

			// Integer default 2. No range is enforced in this definition.
			multipleFiltersTagsColumns = new PropDefinition("MultipleFiltersTagsColumns", typeof(int), multipleFiltersCategory, "", 2);
			multipleFiltersTagsColumns.DisplayName = "Tags Columns";
			propDefinition.Add(multipleFiltersTagsColumns);

			addMultipleFilterTagsActionCaption = new PropDefinition("AddMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterAdd");
			addMultipleFilterTagsActionCaption.DisplayName = "Add Tag Action Caption";
			propDefinition.Add(addMultipleFilterTagsActionCaption);

			// Null default, limited to images through ImageRestriction.
			// AddMultipleFilterTagsActionAlternateText below refers to it by this key.
			addMultipleFilterTagsActionImage = new PropDefinition("AddMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", null);
			addMultipleFilterTagsActionImage.DisplayName = "Add Tag Action Image";
			ImageRestriction(addMultipleFilterTagsActionImage);
			propDefinition.Add(addMultipleFilterTagsActionImage);

			addMultipleFilterTagsActionClass = new PropDefinition("AddMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaButton_FlatAction");
			addMultipleFilterTagsActionClass.DisplayName = "Add Tag Action Class";
			propDefinition.Add(addMultipleFilterTagsActionClass);

			addMultipleFilterTagsActionTooltip = new PropDefinition("AddMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, "K2BT_MultipleFilterAdd");
			addMultipleFilterTagsActionTooltip.DisplayName = "Add Tag Action Tooltip";
			propDefinition.Add(addMultipleFilterTagsActionTooltip);

			addMultipleFilterTagsActionAlternateText = new PropDefinition("AddMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, "");
			addMultipleFilterTagsActionAlternateText.DisplayName = "Add Tag Action AlternateText";
			addMultipleFilterTagsActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("AddMultipleFilterTagsActionImage"));
			propDefinition.Add(addMultipleFilterTagsActionAlternateText);

			removeMultipleFilterTagsActionCaption = new PropDefinition("RemoveMultipleFilterTagsActionCaption", typeof(string), multipleFiltersCategory, "", "");
			removeMultipleFilterTagsActionCaption.DisplayName = "Remove Tag Action Caption";
			propDefinition.Add(removeMultipleFilterTagsActionCaption);

			removeMultipleFilterTagsActionImage = new PropDefinition("RemoveMultipleFilterTagsActionImage", typeof(KBObjectReference), multipleFiltersCategory, "", "");
			removeMultipleFilterTagsActionImage.DisplayName = "Remove Tag Action Image";
			ImageRestriction(removeMultipleFilterTagsActionImage);
			// DefaultImageResolver provides the image named "SELDAZOActionTagRemove" when none is
			// set.
			removeMultipleFilterTagsActionImage.Resolvers.Add(new DefaultImageResolver("SELDAZOActionTagRemove"));
			propDefinition.Add(removeMultipleFilterTagsActionImage);

			removeMultipleFilterTagsActionClass = new PropDefinition("RemoveMultipleFilterTagsActionClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagAction_Remove");
			removeMultipleFilterTagsActionClass.DisplayName = "Remove Tag Action Class";
			propDefinition.Add(removeMultipleFilterTagsActionClass);

			removeMultipleFilterTagsActionTooltip = new PropDefinition("RemoveMultipleFilterTagsActionTooltip", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			removeMultipleFilterTagsActionTooltip.DisplayName = "Remove Tag Action Tooltip";
			propDefinition.Add(removeMultipleFilterTagsActionTooltip);

			// This alternate text also refers by key to its action's image definition,
			// "RemoveMultipleFilterTagsActionImage", through
			// ObjectReferenceNotNullVisibleResolver. Each of the three such resolvers in this
			// method names the image definition of its own action.
			removeMultipleFilterTagsActionAlternateText = new PropDefinition("RemoveMultipleFilterTagsActionAlternateText", typeof(string), multipleFiltersCategory, null, "K2BT_MultipleFilterRemove");
			removeMultipleFilterTagsActionAlternateText.DisplayName = "Remove Tag Action AlternateText";
			removeMultipleFilterTagsActionAlternateText.Resolvers.Add(new ObjectReferenceNotNullVisibleResolver("RemoveMultipleFilterTagsActionImage"));
			propDefinition.Add(removeMultipleFilterTagsActionAlternateText);

			// The default holds two space-separated class names in one string.
			multipleFiltersTagsTableContainerClass = new PropDefinition("MultipleFiltersTagsTableContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_MultipleFilterContainer LanviRaTable_FieldBorder");
			multipleFiltersTagsTableContainerClass.DisplayName = "Table Container Class";
			propDefinition.Add(multipleFiltersTagsTableContainerClass);

			multipleFiltersTagsGridContainerClass = new PropDefinition("MultipleFiltersTagsGridContainerClass", typeof(string), multipleFiltersCategory, "", null);
			multipleFiltersTagsGridContainerClass.DisplayName = "Table Grid Container Class";
			propDefinition.Add(multipleFiltersTagsGridContainerClass);

			multipleFiltersTagsGridClass = new PropDefinition("MultipleFiltersTagsGridClass", typeof(string), multipleFiltersCategory, "", "FreeStyleGrid");
			multipleFiltersTagsGridClass.DisplayName = "Grid Class";
			propDefinition.Add(multipleFiltersTagsGridClass);

			multipleFiltersTagsResponsiveTableInsideGridClass = new PropDefinition("MultipleFiltersTagsResponsiveTableInsideGridClass", typeof(string), multipleFiltersCategory, "", "LanviRaTagsCollectionContainer");
			multipleFiltersTagsResponsiveTableInsideGridClass.DisplayName = "Responsive Table Inside Grid Class";
			propDefinition.Add(multipleFiltersTagsResponsiveTableInsideGridClass);

			multipleFiltersTagsTableAllItemsClass = new PropDefinition("MultipleFiltersTagsTableAllItemsClass", typeof(string), multipleFiltersCategory, "", null);
			multipleFiltersTagsTableAllItemsClass.DisplayName = "Table All Items Class";
			propDefinition.Add(multipleFiltersTagsTableAllItemsClass);

			multipleFiltersTagsTableSelectedItemsContainerClass = new PropDefinition("MultipleFiltersTagsTableSelectedItemsContainerClass", typeof(string), multipleFiltersCategory, "", "LanviRaTable_FilterTag");
			multipleFiltersTagsTableSelectedItemsContainerClass.DisplayName = "Table Selected Items Container Class";
			propDefinition.Add(multipleFiltersTagsTableSelectedItemsContainerClass);

			multipleFiltersTagsSelectedDescriptionVariableClass = new PropDefinition("MultipleFiltersTagsSelectedDescriptionVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_TagDescription");
			multipleFiltersTagsSelectedDescriptionVariableClass.DisplayName = "Selected Description Variable Class";
			propDefinition.Add(multipleFiltersTagsSelectedDescriptionVariableClass);

			multipleFiltersTagsInvisibleSelectedValueClass = new PropDefinition("MultipleFiltersTagsInvisibleSelectedValueClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_Invisible");
			multipleFiltersTagsInvisibleSelectedValueClass.DisplayName = "Invisible Selected Value Class";
			propDefinition.Add(multipleFiltersTagsInvisibleSelectedValueClass);

			multipleFiltersTagsItemsToSelectClass = new PropDefinition("MultipleFiltersTagsItemsToSelectClass", typeof(string), multipleFiltersCategory, "", "K2BT_TagsCollectionFilter_SelectContainer");
			multipleFiltersTagsItemsToSelectClass.DisplayName = "Items To Select Class";
			propDefinition.Add(multipleFiltersTagsItemsToSelectClass);

			multipleFiltersTagsVariableClass = new PropDefinition("MultipleFiltersTagsVariableClass", typeof(string), multipleFiltersCategory, "", "LanviRaAttribute_BorderlessFilter");
			multipleFiltersTagsVariableClass.DisplayName = "Tags Variable Class";
			propDefinition.Add(multipleFiltersTagsVariableClass);
			#endregion

			#region Date range filters
			// Date range filters default to on for grid generation, as a plain bool.
			useDateRangeFiltersInGridGeneration = new PropDefinition("UseDateRangeFiltersInGridGeneration", typeof(bool), "Grid\\Filters\\DateRangeFilters", "", true);
			useDateRangeFiltersInGridGeneration.DisplayName = "Use Date Range Filters In Grid Generation";
			propDefinition.Add(useDateRangeFiltersInGridGeneration);

			// Collection-typed setting. Its editor is named by a type-name string, so the compiler
			// does not check that name. Its three language strings come from the Resources class,
			// not from literals.
			defaultDateRangeSetCollection = new PropDefinition("DefaultSemanticDateRanges", typeof(DefaultSemanticDateRangeSetCollection), "Grid\\Filters\\DateRangeFilters", "");
			defaultDateRangeSetCollection.DisplayName = "Default Semantic Date Ranges";
			defaultDateRangeSetCollection.EditorTypeName = "Artech.SELDAZO.ObjectDesigner.UI.Editors.DefaultSemanticDateRangeSetCollectionEditor";
			defaultDateRangeSetCollection.Resolvers.Add(new LanguageStringResolver(Resources.DefaultDateRangeSetSpanish, Resources.DefaultDateRangeSetEnglish, Resources.DefaultDateRangeSetPortuguese));
			propDefinition.Add(defaultDateRangeSetCollection);

			dateRangeFilterMainTableClass = new PropDefinition("DateRangeFilterMainTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "LanviRaTable_SideTextContainer");
			dateRangeFilterMainTableClass.DisplayName = "Main Table Class";
			propDefinition.Add(dateRangeFilterMainTableClass);

			dateRangeManualDefinitionTableClass = new PropDefinition("DateRangeFilterManualDefinitionTableClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "");
			dateRangeManualDefinitionTableClass.DisplayName = "Manual Definition Table Class";
			propDefinition.Add(dateRangeManualDefinitionTableClass);

			dateRangeSeparatorClass = new PropDefinition("DateRangeSeparatorClass", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "SideLabel");
			dateRangeSeparatorClass.DisplayName = "Separator Class";
			propDefinition.Add(dateRangeSeparatorClass);

			dateRangeSeparatorText = new PropDefinition("DateRangeSeparatorText", typeof(string), "Grid\\Filters\\DateRangeFilters", "", "-");
			dateRangeSeparatorText.DisplayName = "Separator Text";
			propDefinition.Add(dateRangeSeparatorText);

			dateRangeManualDefinitionOptionText = new PropDefinition("DateRangeManualDefinitionOptionText", typeof(string), "Grid\\Filters\\DateRangeFilters", null, "K2BT_DateFilterOther");
			dateRangeManualDefinitionOptionText.DisplayName = "Manual Definition Option Text";
			propDefinition.Add(dateRangeManualDefinitionOptionText);

			// The manual definition defaults are expression text, stored as strings in lower case,
			// like the DefaultDateFrom pair above.
			dateRangeManualDefinitionDefaultDateFrom = new PropDefinition("DateRangeManualDefinitionDefaultDateFrom", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date From", "serverdate() - 30");
			dateRangeManualDefinitionDefaultDateFrom.DisplayName = "Manual Definition Default Date From";
			propDefinition.Add(dateRangeManualDefinitionDefaultDateFrom);

			dateRangeManualDefinitionDefaultDateTo = new PropDefinition("DateRangeManualDefinitionDefaultDateTo", typeof(string), "Grid\\Filters\\DateRangeFilters", "Manual Definition Default Date To", "servernow()");
			dateRangeManualDefinitionDefaultDateTo.DisplayName = "Manual Definition Default Date To";
			propDefinition.Add(dateRangeManualDefinitionDefaultDateTo);

			// The default is DateRangeManualInputType_Enum.OneField. The long Description is
			// assigned after construction and replaces the short one passed to the constructor.
			dateRangeManualInputType = new PropDefinition("DateRangeManualInputType", typeof(DateRangeManualInputType_Enum), "Grid\\Filters\\DateRangeFilters", "Date Range Manual Input Type", DateRangeManualInputType_Enum.OneField);
			dateRangeManualInputType.DisplayName = "Manual Input Type";
			dateRangeManualInputType.Description = "This property provides the default value for the \"Manual Input Type\" property in date range filters. This value will be ignored in instances that where the \"OneField\" option is not recommended: DateTime filters or list filters.";
			propDefinition.Add(dateRangeManualInputType);
			#endregion

			#region Orders
			// Server-side header sorting defaults to true. Showing the order combobox for simple
			// orders and client sorting both default to false, and the client sorting option
			// attaches ActivateSortablePropertyVisibleResolver.
			generateColumnHeaderSortingInServer = new PropDefinition("GenerateColumnHeaderSortingInServer", typeof(bool), "Grid\\Orders", "Generate sorting associated with column headers in the server.", true);
			generateColumnHeaderSortingInServer.DisplayName = "GenerateColumnHeaderSortingInServer";
			propDefinition.Add(generateColumnHeaderSortingInServer);

			showOrderByWhenOnlySimpleOrders = new PropDefinition("ShowOrderByWhenOnlySimpleOrders", typeof(bool), "Grid\\Orders", "Show the Order by combobox even when the grid has no compound orders.", false);
			showOrderByWhenOnlySimpleOrders.DisplayName = "ShowOrderByWhenOnlySimpleOrders";
			propDefinition.Add(showOrderByWhenOnlySimpleOrders);

			activateSortablePropery = new PropDefinition("ActivateSortablePropery", typeof(bool), "Grid\\Orders", "Activate the sortable property in grids generated using the pattern", false);
			activateSortablePropery.DisplayName = "Activate Sortable Grids (Client Sorting)";
			activateSortablePropery.Resolvers.Add(new ActivateSortablePropertyVisibleResolver());
			propDefinition.Add(activateSortablePropery);

			// The two checkbox descriptions sit in the top-level "Labels" category and take
			// message tokens as defaults.
			checkBoxCheckedDescription = new PropDefinition("CheckBoxCheckedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is checked", "GXM_Yes");
			propDefinition.Add(checkBoxCheckedDescription);

			checkBoxUnchedkedDescription = new PropDefinition("CheckBoxUnchedkedDescription", typeof(string), "Labels", "Description to be shown in filter summary and reports when a variable or attribute with controltype=checkbox is unchecked", "GXM_No");
			propDefinition.Add(checkBoxUnchedkedDescription);

			// Eight order caption defaults follow, one ascending and one descending per attribute
			// type: numeric, character, date and other. Each default is a message token.
			numericAscendingOrderCaption = new PropDefinition("NumericAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(numericAscendingOrderCaption);

			numericDescendingOrderCaption = new PropDefinition("NumericDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on numeric attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderDesc");
			propDefinition.Add(numericDescendingOrderCaption);

			characterAscendingOrderCaption = new PropDefinition("CharacterAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderAsc");
			propDefinition.Add(characterAscendingOrderCaption);

			characterDescendingOrderCaption = new PropDefinition("CharacterDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on character attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(characterDescendingOrderCaption);

			dateAscendingOrderCaption = new PropDefinition("DateAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderAsc");
			propDefinition.Add(dateAscendingOrderCaption);

			dateDescendingOrderCaption = new PropDefinition("DateDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on date attributes. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_DateOrderDesc");
			propDefinition.Add(dateDescendingOrderCaption);

			otherTypeAscendingOrderCaption = new PropDefinition("OtherTypeAscendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Ascending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_NumericOrderAsc");
			propDefinition.Add(otherTypeAscendingOrderCaption);

			otherTypeDescendingOrderCaption = new PropDefinition("OtherTypeDescendingOrderCaption", typeof(string), "Grid\\Orders\\Labels", "Default \"Descending Caption\" value for orders based on attributes with other types. <AttDescription> will be replaced with the order's attribute's description.", "K2BT_CharacterOrderDesc");
			propDefinition.Add(otherTypeDescendingOrderCaption);
			#endregion

			// Empty category and description and no default. Only GenerateListProgramsResolver is
			// attached.
			generateListPrograms = new PropDefinition("GenerateListPrograms", typeof(bool), "", "");
			generateListPrograms.Resolvers.Add(new GenerateListProgramsResolver());
			propDefinition.Add(generateListPrograms);

			// The default template puts "%" literals around the variable, joined with +, unlike
			// the StringSearch default, which has no percent signs.
			genericFilterStringSearchTemplate = new PropDefinition("GenericFilterStringSearchTemplate", typeof(string), "Filters", "", "<attName> like \"%\" + &<varName> + \"%\"");
			propDefinition.Add(genericFilterStringSearchTemplate);

			// Runs last, after the base call has registered the inherited definitions, and adds an
			// InvisibleResolver to each of the two. GetPropDefinition's result is used without a
			// null check, so both names must already exist.
			propDefinition.GetPropDefinition("Name").Resolvers.Add(new InvisibleResolver());
			propDefinition.GetPropDefinition("Description").Resolvers.Add(new InvisibleResolver());
		}


		/// <summary>
		/// Get the general setting's smooth UX value.
		/// </summary>
		/// <returns>"SMOOTH" if Smooth UX, "COMPATIBLE" if Compatible UX</returns>
		public string GetSmoothUXValue()
		{
			// Reads the stored WebUserExperience and compares it with Smooth. Any other value
			// yields "COMPATIBLE".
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
		/// Determines if web UX is set to Smooth or Compatible.
		/// </summary>
		public bool HasSmoothUX()
		{
			// Builds on GetSmoothUXValue instead of reading the property again, so the two methods
			// always agree. This string.Equals overload compares ordinally and is case-sensitive.
			return string.Equals(GetSmoothUXValue(), "SMOOTH");
		}

		/// <summary>
		/// Replaces the definition's whole Attributes array with one Image-only reference setting,
		/// so any attribute assigned earlier is dropped. Callers add resolvers after calling it,
		/// and this method leaves resolvers alone. The setting excludes the object itself, allows
		/// neither none nor a missing object, and declares references as ParentInputOutput.
		/// </summary>
		public void ImageRestriction(PropDefinition definition)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute kbObjectReferenceSettingsAttribute = null;
			kbObjectReferenceSettingsAttribute = new Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(new Guid[] { Jalnora.Genexus.Common.ObjClass.Image });
			kbObjectReferenceSettingsAttribute.SelfExclude = true;
			kbObjectReferenceSettingsAttribute.AllowNone = false;
			kbObjectReferenceSettingsAttribute.AllowMissingObject = false;
			kbObjectReferenceSettingsAttribute.DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.ParentInputOutput;
			definition.Attributes = new System.Attribute[] { kbObjectReferenceSettingsAttribute };
		}
	}
}
