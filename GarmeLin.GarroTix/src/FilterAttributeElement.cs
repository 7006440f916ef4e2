/*
 * Holds the settings of one attribute filter inside a pattern instance tree. Each setting is
 * stored as a value plus a flag that records whether it still holds its initial value. LoadFrom
 * fills the fields and the optional controlInfo and prompt children from a PatternInstanceElement
 * of type FilterAttribute. SaveTo writes back only the settings whose flag is cleared and whose
 * value is not null. The CommonFilterAttribute getters are answered from these properties, and the
 * string-valued choices are turned into enums with Enum.Parse. References to knowledge-base
 * objects are resolved lazily through Instance.Model, which is reached through Parent, so Parent
 * must be set before those getters run on an unresolved reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;

namespace GarmeLin.GarroTix
{
  /// <summary>
  /// Keeps a value and an is-default flag per setting, and links itself into the element tree
  /// through Parent, ControlInfo and Prompt.
  /// </summary>
  public class FilterAttributeElement : CommonFilterAttribute, IGarroTixInstanceElement
	{
		/// <summary>
		/// String values used for the DateRangeManualInputType setting. GetDateRangeManualInputType
		/// passes the stored string to Enum.Parse without ignoreCase, so the string must name an
		/// enum member with the same exact casing.
		/// </summary>
		public static class DateRangeManualInputTypeValue
		{
			#region Possible Values Definition

			/// <summary>
			/// OneField, not TwoFields, is the value Initialize assigns to
			/// m_DateRangeManualInputType.
			/// </summary>
			public const string TwoFields = "TwoFields";
			public const string OneField = "OneField";

			#endregion
		}

		/// <summary>
		/// Values for DateRangeType. GetDateRangeType parses the stored string into
		/// DateRangeType_Enum, so a value outside the enum's member names throws when that getter
		/// runs.
		/// </summary>
		public static class DateRangeTypeValue
		{
			#region Possible Values Definition

			/// <summary>
			/// Manual is the initial DateRangeType set by Initialize.
			/// </summary>
			public const string Manual = "Manual";
			public const string Semantic = "Semantic";
			public const string DynamicRangeSet = "DynamicRangeSet";

			#endregion
		}

		/// <summary>
		/// Values for DateTimeFilterGranularity, parsed by GetDateTimeFilterGranularity into
		/// DateTimeFilterGranularity_Enum.
		/// </summary>
		public static class DateTimeFilterGranularityValue
		{
			#region Possible Values Definition

			public const string Date = "Date";
			/// <summary>
			/// DateTime, not Date, is the initial granularity set by Initialize.
			/// </summary>
			public const string DateTime = "DateTime";

			#endregion
		}

		/// <summary>
		/// Values for FilterType. GetFilterType parses the stored string into the FilterType enum.
		/// The property named FilterType shadows the enum name inside this class, which is why
		/// GetFilterType uses the type in typeof and the cast while passing the property as the
		/// string.
		/// </summary>
		public static class FilterTypeValue
		{
			#region Possible Values Definition

			/// <summary>
			/// Standard is the initial FilterType set by Initialize.
			/// </summary>
			public const string Standard = "Standard";
			public const string StringSearch = "StringSearch";
			public const string Multiple = "Multiple";
			public const string DateRange = "DateRange";
			public const string NumericRange = "NumericRange";

			#endregion
		}

		/// <summary>
		/// Values for MultipleFilterType, parsed by GetMultipleFilterType into the
		/// MultipleFilterType enum.
		/// </summary>
		public static class MultipleFilterTypeValue
		{
			#region Possible Values Definition

			/// <summary>
			/// MultipleCombo is the initial MultipleFilterType set by Initialize.
			/// </summary>
			public const string MultipleCombo = "MultipleCombo";
			public const string TagsCollection = "TagsCollection";
			public const string MultipleList = "MultipleList";

			#endregion
		}

		/// <summary>
		/// Values for NumericRangeManualInputType. GetNumericRangeManualInputType parses them into
		/// ManualInputType_Enum, not a numeric-range-specific enum.
		/// </summary>
		public static class NumericRangeManualInputTypeValue
		{
			#region Possible Values Definition

			/// <summary>
			/// TwoFields is the initial numeric manual input type. This differs from the date
			/// range, which starts at OneField.
			/// </summary>
			public const string TwoFields = "TwoFields";
			public const string Slider = "Slider";

			#endregion
		}

		/// <summary>
		/// Values for NumericRangeType, parsed by GetNumericRangeType into NumericRangeType_Enum.
		/// </summary>
		public static class NumericRangeTypeValue
		{
			#region Possible Values Definition

			/// <summary>
			/// Manual is the initial NumericRangeType set by Initialize.
			/// </summary>
			public const string Manual = "Manual";
			public const string DynamicRangeSet = "DynamicRangeSet";

			#endregion
		}

		//==========================================================================
		// 																																			 Implementation

		protected string m_ElementName;
		/// <summary>
		/// Every setting field below comes paired with an m_Is...Default flag. Initialize sets the
		/// flag to true, any public setter clears it, and LoadFrom copies it from the element.
		/// SaveTo writes the value only while the flag is false.
		/// </summary>
		private string m_Name;
		private bool m_IsNameDefault;
		/// <summary>
		/// Cached resolved object. It is filled on first read of BasedOn from m_BasedOnReference,
		/// and it is what LoadFrom clears through Initialize.
		/// </summary>
		private KBObject m_BasedOn;
		/// <summary>
		/// Persisted form of BasedOn. SaveTo writes this reference, not the object, and the getter
		/// resolves it against Instance.Model.
		/// </summary>
		private KBObjectReference m_BasedOnReference;
		private bool m_IsBasedOnDefault;
		private string m_Description;
		private bool m_IsDescriptionDefault;
		private string m_FilterType;
		private bool m_IsFilterTypeDefault;
		private string m_MultipleFilterType;
		private bool m_IsMultipleFilterTypeDefault;
		private int m_MultipleFiltersComboSummaryMaxVisibleItems;
		private bool m_IsMultipleFiltersComboSummaryMaxVisibleItemsDefault;
		private string m_MultipleFiltersNoItemsSelectedLabel;
		private bool m_IsMultipleFiltersNoItemsSelectedLabelDefault;
		private bool m_MultipleFiltersComboAllowSearchInList;
		private bool m_IsMultipleFiltersComboAllowSearchInListDefault;
		private string m_MultipleFiltersComboSearchInListCondition;
		private bool m_IsMultipleFiltersComboSearchInListConditionDefault;
		private string m_MultipleFiltersComboSearchInListInviteMessage;
		private bool m_IsMultipleFiltersComboSearchInListInviteMessageDefault;
		private bool m_MultipleFiltersComboGenerateClearSelectionAction;
		private bool m_IsMultipleFiltersComboGenerateClearSelectionActionDefault;
		private string m_MultipleFilterDefaultValue;
		private bool m_IsMultipleFilterDefaultValueDefault;
		/// <summary>
		/// Same cache-plus-reference scheme as BasedOn. The getter casts the resolved object to
		/// Procedure.
		/// </summary>
		private Procedure m_MultipleFilterDefaultProvider;
		private KBObjectReference m_MultipleFilterDefaultProviderReference;
		private bool m_IsMultipleFilterDefaultProviderDefault;
		private string m_Condition;
		private bool m_IsConditionDefault;
		private string m_DateRangeType;
		private bool m_IsDateRangeTypeDefault;
		private bool m_IncludeManualOption;
		private bool m_IsIncludeManualOptionDefault;
		private bool m_DateRangeEmptyItem;
		private bool m_IsDateRangeEmptyItemDefault;
		private string m_DateRangeEmptyItemText;
		private bool m_IsDateRangeEmptyItemTextDefault;
		private string m_DateRangeManualInputType;
		private bool m_IsDateRangeManualInputTypeDefault;
		private string m_DateRangeDefaultDateFrom;
		private bool m_IsDateRangeDefaultDateFromDefault;
		private string m_DateRangeDefaultDateTo;
		private bool m_IsDateRangeDefaultDateToDefault;
		private string m_NumericRangeType;
		private bool m_IsNumericRangeTypeDefault;
		/// <summary>
		/// Same cache-plus-reference scheme. The getter casts the resolved object to DataProvider.
		/// </summary>
		private DataProvider m_NumericRangeSetProvider;
		private KBObjectReference m_NumericRangeSetProviderReference;
		private bool m_IsNumericRangeSetProviderDefault;
		private bool m_NumericRangeIncludeManualOption;
		private bool m_IsNumericRangeIncludeManualOptionDefault;
		private bool m_NumericRangeIncludeEmptyItem;
		private bool m_IsNumericRangeIncludeEmptyItemDefault;
		private string m_NumericRangeEmptyItemText;
		private bool m_IsNumericRangeEmptyItemTextDefault;
		private string m_NumericRangeManualInputType;
		private bool m_IsNumericRangeManualInputTypeDefault;
		private string m_NumericRangeSliderMinimum;
		private bool m_IsNumericRangeSliderMinimumDefault;
		private string m_NumericRangeSliderMaximum;
		private bool m_IsNumericRangeSliderMaximumDefault;
		private string m_NumericRangeSliderStep;
		private bool m_IsNumericRangeSliderStepDefault;
		private string m_NumericRangeDefaultFrom;
		private bool m_IsNumericRangeDefaultFromDefault;
		private string m_NumericRangeDefaultTo;
		private bool m_IsNumericRangeDefaultToDefault;
		private bool m_Visible;
		private bool m_IsVisibleDefault;
		private bool m_ReadOnly;
		private bool m_IsReadOnlyDefault;
		private string m_InviteMessage;
		private bool m_IsInviteMessageDefault;
		private string m_Tooltip;
		private bool m_IsTooltipDefault;
		private string m_LeftText;
		private bool m_IsLeftTextDefault;
		private string m_RightText;
		private bool m_IsRightTextDefault;
		private string m_ContextualHelpValue;
		private bool m_IsContextualHelpValueDefault;
		private int m_MaxNumbersOfLines;
		private bool m_IsMaxNumbersOfLinesDefault;
		private string m_Default;
		private bool m_IsDefaultDefault;
		private bool m_AllValue;
		private bool m_IsAllValueDefault;
		private bool m_SaveState;
		private bool m_IsSaveStateDefault;
		private bool m_DatePicker;
		private bool m_IsDatePickerDefault;
		private bool m_DisplayFlat;
		private bool m_IsDisplayFlatDefault;
		private string m_DateTimeFilterGranularity;
		private bool m_IsDateTimeFilterGranularityDefault;
		private string m_ThemeClass;
		private bool m_IsThemeClassDefault;
		private string m_DescriptionThemeClass;
		private bool m_IsDescriptionThemeClassDefault;
		/// <summary>
		/// Optional child element. It is saved and loaded as a child named controlInfo. Its Parent
		/// is pointed at this element by the ControlInfo setter.
		/// </summary>
		private ControlInfoElement m_ControlInfo;
		/// <summary>
		/// Optional child element, saved and loaded under the child name prompt, with its Parent
		/// linked by the Prompt setter.
		/// </summary>
		private PromptInItemElement m_Prompt;

		/// <summary>
		/// Owner in the element tree. Instance, DescriptionLayout, GetRelatedFilterContainer and
		/// IsAdvancedFilter all walk through it.
		/// </summary>
		private IGarroTixInstanceElement m_Parent;
		/// <summary>
		/// Path of the element this object was last loaded from or saved to. It is copied from
		/// element.InternalPath in LoadFrom and SaveTo, and Clone does not copy it.
		/// </summary>
		private string m_InternalPath;
		
		//==========================================================================

		public FilterAttributeElement()
		{
			// Initialize sets every value and flag, so a new object starts with all flags true and
			// saves nothing until a property is set.
			Initialize();
		}

		public FilterAttributeElement(string name)
		{
			// Initialize must run before Name is assigned, because it resets m_Name and
			// m_IsNameDefault; the reverse order would lose the name.
			Initialize();
			// Going through the setter clears m_IsNameDefault, so a name passed here is written by
			// SaveTo.
			Name = name;
		}

		//==========================================================================
		
		public void Initialize()
		{
			// Placeholder element name. It stays until LoadFrom copies element.Name.
			m_ElementName = "<Unknown>";
	
			m_Name = "";
			m_IsNameDefault = true;

			// Clearing both the cached object and the reference means BasedOn returns null until
			// it is set or loaded.
			m_BasedOn = null;
			m_BasedOnReference = null;
			m_IsBasedOnDefault = true;
	
			m_Description = "";
			m_IsDescriptionDefault = true;

			m_FilterType = FilterAttributeElement.FilterTypeValue.Standard;
			m_IsFilterTypeDefault = true;

			m_MultipleFilterType = FilterAttributeElement.MultipleFilterTypeValue.MultipleCombo;
			m_IsMultipleFilterTypeDefault = true;

			m_MultipleFiltersComboSummaryMaxVisibleItems = 0;
			m_IsMultipleFiltersComboSummaryMaxVisibleItemsDefault = true;

			// The same initial label is used for DateRangeEmptyItemText and
			// NumericRangeEmptyItemText.
			m_MultipleFiltersNoItemsSelectedLabel = "GX_AllItems";
			m_IsMultipleFiltersNoItemsSelectedLabelDefault = true;

			m_MultipleFiltersComboAllowSearchInList = false;
			m_IsMultipleFiltersComboAllowSearchInListDefault = true;

			m_MultipleFiltersComboSearchInListCondition = "";
			m_IsMultipleFiltersComboSearchInListConditionDefault = true;

			m_MultipleFiltersComboSearchInListInviteMessage = "";
			m_IsMultipleFiltersComboSearchInListInviteMessageDefault = true;

			m_MultipleFiltersComboGenerateClearSelectionAction = false;
			m_IsMultipleFiltersComboGenerateClearSelectionActionDefault = true;

			m_MultipleFilterDefaultValue = "";
			m_IsMultipleFilterDefaultValueDefault = true;

			m_MultipleFilterDefaultProvider = null;
			m_MultipleFilterDefaultProviderReference = null;
			m_IsMultipleFilterDefaultProviderDefault = true;

			m_Condition = "";
			m_IsConditionDefault = true;

			m_DateRangeType = FilterAttributeElement.DateRangeTypeValue.Manual;
			m_IsDateRangeTypeDefault = true;

			// The date range manual option and empty item start false, while the numeric range
			// counterparts below start true.
			m_IncludeManualOption = false;
			m_IsIncludeManualOptionDefault = true;

			m_DateRangeEmptyItem = false;
			m_IsDateRangeEmptyItemDefault = true;

			m_DateRangeEmptyItemText = "GX_AllItems";
			m_IsDateRangeEmptyItemTextDefault = true;

			m_DateRangeManualInputType = FilterAttributeElement.DateRangeManualInputTypeValue.OneField;
			m_IsDateRangeManualInputTypeDefault = true;

			m_DateRangeDefaultDateFrom = "";
			m_IsDateRangeDefaultDateFromDefault = true;

			m_DateRangeDefaultDateTo = "";
			m_IsDateRangeDefaultDateToDefault = true;

			m_NumericRangeType = FilterAttributeElement.NumericRangeTypeValue.Manual;
			m_IsNumericRangeTypeDefault = true;

			m_NumericRangeSetProvider = null;
			m_NumericRangeSetProviderReference = null;
			m_IsNumericRangeSetProviderDefault = true;

			// Starts true, unlike IncludeManualOption for date ranges.
			m_NumericRangeIncludeManualOption = true;
			m_IsNumericRangeIncludeManualOptionDefault = true;

			m_NumericRangeIncludeEmptyItem = true;
			m_IsNumericRangeIncludeEmptyItemDefault = true;

			m_NumericRangeEmptyItemText = "GX_AllItems";
			m_IsNumericRangeEmptyItemTextDefault = true;

			m_NumericRangeManualInputType = FilterAttributeElement.NumericRangeManualInputTypeValue.TwoFields;
			m_IsNumericRangeManualInputTypeDefault = true;

			m_NumericRangeSliderMinimum = "";
			m_IsNumericRangeSliderMinimumDefault = true;

			m_NumericRangeSliderMaximum = "";
			m_IsNumericRangeSliderMaximumDefault = true;

			m_NumericRangeSliderStep = "";
			m_IsNumericRangeSliderStepDefault = true;

			m_NumericRangeDefaultFrom = "";
			m_IsNumericRangeDefaultFromDefault = true;

			m_NumericRangeDefaultTo = "";
			m_IsNumericRangeDefaultToDefault = true;

			// Visible starts true and ReadOnly false. Because the flags start true, SaveTo omits
			// both until one is set explicitly.
			m_Visible = true;
			m_IsVisibleDefault = true;

			m_ReadOnly = false;
			m_IsReadOnlyDefault = true;

			m_InviteMessage = "";
			m_IsInviteMessageDefault = true;

			m_Tooltip = "";
			m_IsTooltipDefault = true;

			m_LeftText = "";
			m_IsLeftTextDefault = true;

			m_RightText = "";
			m_IsRightTextDefault = true;

			m_ContextualHelpValue = "";
			m_IsContextualHelpValueDefault = true;

			m_MaxNumbersOfLines = 0;
			m_IsMaxNumbersOfLinesDefault = true;

			m_Default = "";
			m_IsDefaultDefault = true;

			m_AllValue = false;
			m_IsAllValueDefault = true;

			// SaveState starts true.
			m_SaveState = true;
			m_IsSaveStateDefault = true;

			m_DatePicker = false;
			m_IsDatePickerDefault = true;

			m_DisplayFlat = false;
			m_IsDisplayFlatDefault = true;

			m_DateTimeFilterGranularity = FilterAttributeElement.DateTimeFilterGranularityValue.DateTime;
			m_IsDateTimeFilterGranularityDefault = true;

			m_ThemeClass = "";
			m_IsThemeClassDefault = true;

			m_DescriptionThemeClass = "";
			m_IsDescriptionThemeClassDefault = true;

			// No children by default. SaveTo writes a child only when the matching field is
			// non-null.
			m_ControlInfo = null;
			m_Prompt = null;
		}
		
		//==========================================================================

		public GarroTixInstance Instance
		{
			// Follows Parent, so reading Instance with no Parent set throws
			// NullReferenceException. The lazy reference getters and DescriptionLayout depend on
			// this.
			get { return Parent.Instance; }
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			// Explicit interface version. It uses a null-conditional read, so a missing Parent
			// yields null instead of throwing. It reads the parent's IK2BInstanceElement.Instance
			// rather than this class's GarroTixInstance property.
			get { return ((IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// The cast goes through object, so a TData that is not compatible with
		/// GarroTixInstance fails at run time, not at compile time.
		/// </summary>
		public TData GetInstance<TData>() where TData : class { return (TData)(object)Instance; }

		/// <summary>
		/// The setter is internal, so outside this assembly the tree link is set only indirectly,
		/// as the ControlInfo and Prompt setters do for children.
		/// </summary>
		public IGarroTixInstanceElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		/// <summary>
		/// Explicit interface members forward to the public Parent and Clone, so callers holding
		/// either interface get the same object and the same copy logic.
		/// </summary>
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent => Parent;

		IK2BInstanceElement IK2BInstanceElement.Parent => Parent;
		IK2BInstanceElement IK2BInstanceElement.Clone() => Clone();

		/// <summary>
		/// Exposes the element name captured at load time. It is "&lt;Unknown&gt;" for objects that
		/// were never loaded.
		/// </summary>
		internal string ElementName { get { return m_ElementName; } }
		
		// Properties
	
		public string Name
		{
			get { return m_Name; }
			// Each setter below follows one rule: store the value and clear its default flag, even
			// when the new value equals the initial one. For example, setting Visible to true
			// still makes SaveTo write visible.
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public KBObject BasedOn
		{
			get
			{
				// Resolves only when nothing is cached and a reference exists. If GetKBObject
				// returns null, the cache stays null and the lookup is retried on the next read.
				if (m_BasedOn == null && m_BasedOnReference != null)
				{
					// Needs Instance.Model, so this branch throws when Parent is not set.
					m_BasedOn = m_BasedOnReference.GetKBObject(Instance.Model);
				}

				return m_BasedOn;
			}

			set
			{
				m_BasedOn = value;
				// Keeps the reference in step with the object, so SaveTo, which writes only the
				// reference, persists the new value. Setting null clears both.
				m_BasedOnReference = ((value != null) ? new KBObjectReference(value) : null);
				m_IsBasedOnDefault = false;
			}
		}

		public string BasedOnName
		{
			// Reading the name goes through the BasedOn getter, so it can trigger the lazy lookup.
			// It returns null when nothing is referenced.
			get { return (BasedOn != null) ? BasedOn.Name : null; }
		}

		public string Description
		{
			get { return m_Description; }
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

    public string FilterType
    {
      get { return m_FilterType; }
      set
      {
        m_FilterType = value;
        m_IsFilterTypeDefault = false;
      }
    }

    public string MultipleFilterType
    {
      get { return m_MultipleFilterType; }
      set
      {
        m_MultipleFilterType = value;
        m_IsMultipleFilterTypeDefault = false;
      }
    }

    public int MultipleFiltersComboSummaryMaxVisibleItems
    {
      get { return m_MultipleFiltersComboSummaryMaxVisibleItems; }
      set
      {
        m_MultipleFiltersComboSummaryMaxVisibleItems = value;
        m_IsMultipleFiltersComboSummaryMaxVisibleItemsDefault = false;
      }
    }

    public string MultipleFiltersNoItemsSelectedLabel
    {
      get { return m_MultipleFiltersNoItemsSelectedLabel; }
      set
      {
        m_MultipleFiltersNoItemsSelectedLabel = value;
        m_IsMultipleFiltersNoItemsSelectedLabelDefault = false;
      }
    }

    public bool MultipleFiltersComboAllowSearchInList
    {
      get { return m_MultipleFiltersComboAllowSearchInList; }
      set
      {
        m_MultipleFiltersComboAllowSearchInList = value;
        m_IsMultipleFiltersComboAllowSearchInListDefault = false;
      }
    }

    public string MultipleFiltersComboSearchInListCondition
    {
      get { return m_MultipleFiltersComboSearchInListCondition; }
      set
      {
        m_MultipleFiltersComboSearchInListCondition = value;
        m_IsMultipleFiltersComboSearchInListConditionDefault = false;
      }
    }

    public string MultipleFiltersComboSearchInListInviteMessage
    {
      get { return m_MultipleFiltersComboSearchInListInviteMessage; }
      set
      {
        m_MultipleFiltersComboSearchInListInviteMessage = value;
        m_IsMultipleFiltersComboSearchInListInviteMessageDefault = false;
      }
    }

    public bool MultipleFiltersComboGenerateClearSelectionAction
    {
      get { return m_MultipleFiltersComboGenerateClearSelectionAction; }
      set
      {
        m_MultipleFiltersComboGenerateClearSelectionAction = value;
        m_IsMultipleFiltersComboGenerateClearSelectionActionDefault = false;
      }
    }

    public string MultipleFilterDefaultValue
    {
      get { return m_MultipleFilterDefaultValue; }
      set
      {
        m_MultipleFilterDefaultValue = value;
        m_IsMultipleFilterDefaultValueDefault = false;
      }
    }

    public Procedure MultipleFilterDefaultProvider
    {
      get
      {
        // Same lazy lookup as BasedOn, retried while the lookup yields null.
        if (m_MultipleFilterDefaultProvider == null && m_MultipleFilterDefaultProviderReference != null)
        {
          // A direct cast, so a reference to an object that is not a Procedure throws
          // InvalidCastException here instead of returning null.
          m_MultipleFilterDefaultProvider = (Procedure) m_MultipleFilterDefaultProviderReference.GetKBObject(Instance.Model);
        }

        return m_MultipleFilterDefaultProvider;
      }

      set
      {
        m_MultipleFilterDefaultProvider = value;
        // Replaces the stored reference so that SaveTo writes the new provider. Setting null
        // removes both.
        m_MultipleFilterDefaultProviderReference = ((value != null) ? new KBObjectReference(value) : null);
        m_IsMultipleFilterDefaultProviderDefault = false;
      }
    }

    public string MultipleFilterDefaultProviderName
    {
      // The getter is evaluated twice, but after the first successful lookup the second read uses
      // the cache.
      get { return (MultipleFilterDefaultProvider != null) ? MultipleFilterDefaultProvider.Name : null; }
    }

    public string Condition
    {
      get { return m_Condition; }
      set
      {
        m_Condition = value;
        m_IsConditionDefault = false;
      }
    }

    public string DateRangeType
    {
      get { return m_DateRangeType; }
      set
      {
        m_DateRangeType = value;
        m_IsDateRangeTypeDefault = false;
      }
    }

    public bool IncludeManualOption
    {
      get { return m_IncludeManualOption; }
      set
      {
        m_IncludeManualOption = value;
        m_IsIncludeManualOptionDefault = false;
      }
    }

    public bool DateRangeEmptyItem
    {
      get { return m_DateRangeEmptyItem; }
      set
      {
        m_DateRangeEmptyItem = value;
        m_IsDateRangeEmptyItemDefault = false;
      }
    }

    public string DateRangeEmptyItemText
    {
      get { return m_DateRangeEmptyItemText; }
      set
      {
        m_DateRangeEmptyItemText = value;
        m_IsDateRangeEmptyItemTextDefault = false;
      }
    }

    public string DateRangeManualInputType
    {
      get { return m_DateRangeManualInputType; }
      set
      {
        m_DateRangeManualInputType = value;
        m_IsDateRangeManualInputTypeDefault = false;
      }
    }

    public string DateRangeDefaultDateFrom
    {
      get { return m_DateRangeDefaultDateFrom; }
      set
      {
        m_DateRangeDefaultDateFrom = value;
        m_IsDateRangeDefaultDateFromDefault = false;
      }
    }

    public string DateRangeDefaultDateTo
    {
      get { return m_DateRangeDefaultDateTo; }
      set
      {
        m_DateRangeDefaultDateTo = value;
        m_IsDateRangeDefaultDateToDefault = false;
      }
    }

    public string NumericRangeType
    {
      get { return m_NumericRangeType; }
      set
      {
        m_NumericRangeType = value;
        m_IsNumericRangeTypeDefault = false;
      }
    }

    public DataProvider NumericRangeSetProvider
    {
      get
      {
        if (m_NumericRangeSetProvider == null && m_NumericRangeSetProviderReference != null)
        {
          // A direct cast to DataProvider, so a reference to another object kind throws
          // InvalidCastException on first access.
          m_NumericRangeSetProvider = (DataProvider) m_NumericRangeSetProviderReference.GetKBObject(Instance.Model);
        }

        return m_NumericRangeSetProvider;
      }

      set
      {
        m_NumericRangeSetProvider = value;
        // Keeps the persisted reference in step with the object, as for the other references.
        m_NumericRangeSetProviderReference = ((value != null) ? new KBObjectReference(value) : null);
        m_IsNumericRangeSetProviderDefault = false;
      }
    }

    public string NumericRangeSetProviderName
    {
      // Returns null when no data provider is set or when the reference cannot be resolved.
      get { return (NumericRangeSetProvider != null) ? NumericRangeSetProvider.Name : null; }
    }

    public bool NumericRangeIncludeManualOption
    {
      get { return m_NumericRangeIncludeManualOption; }
      set
      {
        m_NumericRangeIncludeManualOption = value;
        m_IsNumericRangeIncludeManualOptionDefault = false;
      }
    }

    public bool NumericRangeIncludeEmptyItem
    {
      get { return m_NumericRangeIncludeEmptyItem; }
      set
      {
        m_NumericRangeIncludeEmptyItem = value;
        m_IsNumericRangeIncludeEmptyItemDefault = false;
      }
    }

    public string NumericRangeEmptyItemText
    {
      get { return m_NumericRangeEmptyItemText; }
      set
      {
        m_NumericRangeEmptyItemText = value;
        m_IsNumericRangeEmptyItemTextDefault = false;
      }
    }

    public string NumericRangeManualInputType
    {
      get { return m_NumericRangeManualInputType; }
      set
      {
        m_NumericRangeManualInputType = value;
        m_IsNumericRangeManualInputTypeDefault = false;
      }
    }

    public string NumericRangeSliderMinimum
    {
      get { return m_NumericRangeSliderMinimum; }
      set
      {
        m_NumericRangeSliderMinimum = value;
        m_IsNumericRangeSliderMinimumDefault = false;
      }
    }

    public string NumericRangeSliderMaximum
    {
      get { return m_NumericRangeSliderMaximum; }
      set
      {
        m_NumericRangeSliderMaximum = value;
        m_IsNumericRangeSliderMaximumDefault = false;
      }
    }

    public string NumericRangeSliderStep
    {
      get { return m_NumericRangeSliderStep; }
      set
      {
        m_NumericRangeSliderStep = value;
        m_IsNumericRangeSliderStepDefault = false;
      }
    }

    public string NumericRangeDefaultFrom
    {
      get { return m_NumericRangeDefaultFrom; }
      set
      {
        m_NumericRangeDefaultFrom = value;
        m_IsNumericRangeDefaultFromDefault = false;
      }
    }

    public string NumericRangeDefaultTo
    {
      get { return m_NumericRangeDefaultTo; }
      set
      {
        m_NumericRangeDefaultTo = value;
        m_IsNumericRangeDefaultToDefault = false;
      }
    }

    public bool Visible
    {
      get { return m_Visible; }
      set
      {
        m_Visible = value;
        m_IsVisibleDefault = false;
      }
    }

    public bool ReadOnly
    {
      get { return m_ReadOnly; }
      set
      {
        m_ReadOnly = value;
        m_IsReadOnlyDefault = false;
      }
    }

    public string InviteMessage
    {
      get { return m_InviteMessage; }
      set
      {
        m_InviteMessage = value;
        m_IsInviteMessageDefault = false;
      }
    }

    public string Tooltip
    {
      get { return m_Tooltip; }
      set
      {
        m_Tooltip = value;
        m_IsTooltipDefault = false;
      }
    }

    public string LeftText
    {
      get { return m_LeftText; }
      set
      {
        m_LeftText = value;
        m_IsLeftTextDefault = false;
      }
    }

    public string RightText
    {
      get { return m_RightText; }
      set
      {
        m_RightText = value;
        m_IsRightTextDefault = false;
      }
    }

    public string ContextualHelpValue
    {
      get { return m_ContextualHelpValue; }
      set
      {
        m_ContextualHelpValue = value;
        m_IsContextualHelpValueDefault = false;
      }
    }

    /// <summary>
    /// The initial value is 0, and like the other value-type settings it is never null, so only its
    /// flag decides whether SaveTo writes it.
    /// </summary>
    public int MaxNumbersOfLines
    {
      get { return m_MaxNumbersOfLines; }
      set
      {
        m_MaxNumbersOfLines = value;
        m_IsMaxNumbersOfLinesDefault = false;
      }
    }

    public string Default
    {
      get { return m_Default; }
      set
      {
        m_Default = value;
        m_IsDefaultDefault = false;
      }
    }

    public bool AllValue
    {
      get { return m_AllValue; }
      set
      {
        m_AllValue = value;
        m_IsAllValueDefault = false;
      }
    }

    public bool SaveState
    {
      get { return m_SaveState; }
      set
      {
        m_SaveState = value;
        m_IsSaveStateDefault = false;
      }
    }

    public bool DatePicker
    {
      get { return m_DatePicker; }
      set
      {
        m_DatePicker = value;
        m_IsDatePickerDefault = false;
      }
    }

    public bool DisplayFlat
    {
      get { return m_DisplayFlat; }
      set
      {
        m_DisplayFlat = value;
        m_IsDisplayFlatDefault = false;
      }
    }

    public string DateTimeFilterGranularity
    {
      get { return m_DateTimeFilterGranularity; }
      set
      {
        m_DateTimeFilterGranularity = value;
        m_IsDateTimeFilterGranularityDefault = false;
      }
    }

    public string ThemeClass
    {
      get { return m_ThemeClass; }
      set
      {
        m_ThemeClass = value;
        m_IsThemeClassDefault = false;
      }
    }

    public string DescriptionThemeClass
    {
      get { return m_DescriptionThemeClass; }
      set
      {
        m_DescriptionThemeClass = value;
        m_IsDescriptionThemeClassDefault = false;
      }
    }

    public ControlInfoElement ControlInfo
    {
      get { return m_ControlInfo; }
      set
      {
        m_ControlInfo = value;
        // Links the child back to this element. Assigning null leaves the old child's Parent
        // unchanged.
        if (m_ControlInfo != null) m_ControlInfo.Parent = this;
      }
    }

    public PromptInItemElement Prompt
    {
      get { return m_Prompt; }
      set
      {
        m_Prompt = value;
        // Links the prompt child back to this element, the same way as ControlInfo.
        if (m_Prompt != null) m_Prompt.Parent = this;
      }
    }

    public string InternalPath
    {
      get { return m_InternalPath; }
      // Set only by LoadFrom and SaveTo, from the element they were given.
      internal set { m_InternalPath = value; }
    }

    //==========================================================================

    internal void LoadFrom(PatternInstanceElement element)
    {
	    InternalPath = element.InternalPath;
	
			// Validations
			
			if (element == null) throw new System.ArgumentNullException("element");
			
			// Only elements whose Type is FilterAttribute are accepted. Any other type throws
			// PatternInstanceException before any field changes.
			if (element.Type != "FilterAttribute")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",GetType().FullName,"FilterAttribute" ));
			}

			// Resets all fields first. This clears the cached BasedOn and provider objects, so
			// they resolve from the newly read references, and it leaves the children null when
			// the element has none.
			Initialize();
			
		  // Records the element's own name; this is separate from the name attribute read on the
		  // next line.
		  m_ElementName = element.Name;
		
			// Each setting is read as a pair: the value comes from GetPropertyValue under the
			// attribute key, and the flag comes from IsPropertyDefault under the same key.
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			// The reference is read from basedOnReference, but its default flag comes from
			// basedOn. The two provider references below use the same split between the
			// ...Reference key and the plain key.
			m_BasedOnReference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
			m_IsBasedOnDefault = element.Attributes.IsPropertyDefault("basedOn");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_FilterType = element.Attributes.GetPropertyValue<string>("filterType");
			m_IsFilterTypeDefault = element.Attributes.IsPropertyDefault("filterType");
			m_MultipleFilterType = element.Attributes.GetPropertyValue<string>("multipleFilterType");
			m_IsMultipleFilterTypeDefault = element.Attributes.IsPropertyDefault("multipleFilterType");
			m_MultipleFiltersComboSummaryMaxVisibleItems = element.Attributes.GetPropertyValue<int>("multipleFiltersComboSummaryMaxVisibleItems");
			m_IsMultipleFiltersComboSummaryMaxVisibleItemsDefault = element.Attributes.IsPropertyDefault("multipleFiltersComboSummaryMaxVisibleItems");
			m_MultipleFiltersNoItemsSelectedLabel = element.Attributes.GetPropertyValue<string>("multipleFiltersNoItemsSelectedLabel");
			m_IsMultipleFiltersNoItemsSelectedLabelDefault = element.Attributes.IsPropertyDefault("multipleFiltersNoItemsSelectedLabel");
			m_MultipleFiltersComboAllowSearchInList = element.Attributes.GetPropertyValue<bool>("multipleFiltersComboAllowSearchInList");
			m_IsMultipleFiltersComboAllowSearchInListDefault = element.Attributes.IsPropertyDefault("multipleFiltersComboAllowSearchInList");
			m_MultipleFiltersComboSearchInListCondition = element.Attributes.GetPropertyValue<string>("multipleFiltersComboSearchInListCondition");
			m_IsMultipleFiltersComboSearchInListConditionDefault = element.Attributes.IsPropertyDefault("multipleFiltersComboSearchInListCondition");
			m_MultipleFiltersComboSearchInListInviteMessage = element.Attributes.GetPropertyValue<string>("multipleFiltersComboSearchInListInviteMessage");
			m_IsMultipleFiltersComboSearchInListInviteMessageDefault = element.Attributes.IsPropertyDefault("multipleFiltersComboSearchInListInviteMessage");
			m_MultipleFiltersComboGenerateClearSelectionAction = element.Attributes.GetPropertyValue<bool>("multipleFiltersComboGenerateClearSelectionAction");
			m_IsMultipleFiltersComboGenerateClearSelectionActionDefault = element.Attributes.IsPropertyDefault("multipleFiltersComboGenerateClearSelectionAction");
			m_MultipleFilterDefaultValue = element.Attributes.GetPropertyValue<string>("multipleFilterDefaultValue");
			m_IsMultipleFilterDefaultValueDefault = element.Attributes.IsPropertyDefault("multipleFilterDefaultValue");
			// Only the reference is loaded; the Procedure itself is resolved later, on the first
			// read of MultipleFilterDefaultProvider.
			m_MultipleFilterDefaultProviderReference = element.Attributes.GetPropertyValue<KBObjectReference>("multipleFilterDefaultProviderReference");
			m_IsMultipleFilterDefaultProviderDefault = element.Attributes.IsPropertyDefault("multipleFilterDefaultProvider");
			m_Condition = element.Attributes.GetPropertyValue<string>("condition");
			m_IsConditionDefault = element.Attributes.IsPropertyDefault("condition");
			m_DateRangeType = element.Attributes.GetPropertyValue<string>("dateRangeType");
			m_IsDateRangeTypeDefault = element.Attributes.IsPropertyDefault("dateRangeType");
			m_IncludeManualOption = element.Attributes.GetPropertyValue<bool>("includeManualOption");
			m_IsIncludeManualOptionDefault = element.Attributes.IsPropertyDefault("includeManualOption");
			m_DateRangeEmptyItem = element.Attributes.GetPropertyValue<bool>("dateRangeEmptyItem");
			m_IsDateRangeEmptyItemDefault = element.Attributes.IsPropertyDefault("dateRangeEmptyItem");
			m_DateRangeEmptyItemText = element.Attributes.GetPropertyValue<string>("dateRangeEmptyItemText");
			m_IsDateRangeEmptyItemTextDefault = element.Attributes.IsPropertyDefault("dateRangeEmptyItemText");
			m_DateRangeManualInputType = element.Attributes.GetPropertyValue<string>("dateRangeManualInputType");
			m_IsDateRangeManualInputTypeDefault = element.Attributes.IsPropertyDefault("dateRangeManualInputType");
			m_DateRangeDefaultDateFrom = element.Attributes.GetPropertyValue<string>("dateRangeDefaultDateFrom");
			m_IsDateRangeDefaultDateFromDefault = element.Attributes.IsPropertyDefault("dateRangeDefaultDateFrom");
			m_DateRangeDefaultDateTo = element.Attributes.GetPropertyValue<string>("dateRangeDefaultDateTo");
			m_IsDateRangeDefaultDateToDefault = element.Attributes.IsPropertyDefault("dateRangeDefaultDateTo");
			m_NumericRangeType = element.Attributes.GetPropertyValue<string>("numericRangeType");
			m_IsNumericRangeTypeDefault = element.Attributes.IsPropertyDefault("numericRangeType");
			// Only the reference is loaded; the DataProvider is looked up on the first read of
			// NumericRangeSetProvider.
			m_NumericRangeSetProviderReference = element.Attributes.GetPropertyValue<KBObjectReference>("numericRangeSetProviderReference");
			m_IsNumericRangeSetProviderDefault = element.Attributes.IsPropertyDefault("numericRangeSetProvider");
			m_NumericRangeIncludeManualOption = element.Attributes.GetPropertyValue<bool>("numericRangeIncludeManualOption");
			m_IsNumericRangeIncludeManualOptionDefault = element.Attributes.IsPropertyDefault("numericRangeIncludeManualOption");
			m_NumericRangeIncludeEmptyItem = element.Attributes.GetPropertyValue<bool>("numericRangeIncludeEmptyItem");
			m_IsNumericRangeIncludeEmptyItemDefault = element.Attributes.IsPropertyDefault("numericRangeIncludeEmptyItem");
			m_NumericRangeEmptyItemText = element.Attributes.GetPropertyValue<string>("numericRangeEmptyItemText");
			m_IsNumericRangeEmptyItemTextDefault = element.Attributes.IsPropertyDefault("numericRangeEmptyItemText");
			m_NumericRangeManualInputType = element.Attributes.GetPropertyValue<string>("numericRangeManualInputType");
			m_IsNumericRangeManualInputTypeDefault = element.Attributes.IsPropertyDefault("numericRangeManualInputType");
			m_NumericRangeSliderMinimum = element.Attributes.GetPropertyValue<string>("numericRangeSliderMinimum");
			m_IsNumericRangeSliderMinimumDefault = element.Attributes.IsPropertyDefault("numericRangeSliderMinimum");
			m_NumericRangeSliderMaximum = element.Attributes.GetPropertyValue<string>("numericRangeSliderMaximum");
			m_IsNumericRangeSliderMaximumDefault = element.Attributes.IsPropertyDefault("numericRangeSliderMaximum");
			m_NumericRangeSliderStep = element.Attributes.GetPropertyValue<string>("numericRangeSliderStep");
			m_IsNumericRangeSliderStepDefault = element.Attributes.IsPropertyDefault("numericRangeSliderStep");
			m_NumericRangeDefaultFrom = element.Attributes.GetPropertyValue<string>("numericRangeDefaultFrom");
			m_IsNumericRangeDefaultFromDefault = element.Attributes.IsPropertyDefault("numericRangeDefaultFrom");
			m_NumericRangeDefaultTo = element.Attributes.GetPropertyValue<string>("numericRangeDefaultTo");
			m_IsNumericRangeDefaultToDefault = element.Attributes.IsPropertyDefault("numericRangeDefaultTo");
			m_Visible = element.Attributes.GetPropertyValue<bool>("visible");
			m_IsVisibleDefault = element.Attributes.IsPropertyDefault("visible");
			m_ReadOnly = element.Attributes.GetPropertyValue<bool>("readOnly");
			m_IsReadOnlyDefault = element.Attributes.IsPropertyDefault("readOnly");
			m_InviteMessage = element.Attributes.GetPropertyValue<string>("inviteMessage");
			m_IsInviteMessageDefault = element.Attributes.IsPropertyDefault("inviteMessage");
			m_Tooltip = element.Attributes.GetPropertyValue<string>("tooltip");
			m_IsTooltipDefault = element.Attributes.IsPropertyDefault("tooltip");
			m_LeftText = element.Attributes.GetPropertyValue<string>("leftText");
			m_IsLeftTextDefault = element.Attributes.IsPropertyDefault("leftText");
			m_RightText = element.Attributes.GetPropertyValue<string>("rightText");
			m_IsRightTextDefault = element.Attributes.IsPropertyDefault("rightText");
			m_ContextualHelpValue = element.Attributes.GetPropertyValue<string>("contextualHelpValue");
			m_IsContextualHelpValueDefault = element.Attributes.IsPropertyDefault("contextualHelpValue");
			m_MaxNumbersOfLines = element.Attributes.GetPropertyValue<int>("maxNumbersOfLines");
			m_IsMaxNumbersOfLinesDefault = element.Attributes.IsPropertyDefault("maxNumbersOfLines");
			m_Default = element.Attributes.GetPropertyValue<string>("default");
			m_IsDefaultDefault = element.Attributes.IsPropertyDefault("default");
			m_AllValue = element.Attributes.GetPropertyValue<bool>("allValue");
			m_IsAllValueDefault = element.Attributes.IsPropertyDefault("allValue");
			m_SaveState = element.Attributes.GetPropertyValue<bool>("saveState");
			m_IsSaveStateDefault = element.Attributes.IsPropertyDefault("saveState");
			m_DatePicker = element.Attributes.GetPropertyValue<bool>("datePicker");
			m_IsDatePickerDefault = element.Attributes.IsPropertyDefault("datePicker");
			m_DisplayFlat = element.Attributes.GetPropertyValue<bool>("displayFlat");
			m_IsDisplayFlatDefault = element.Attributes.IsPropertyDefault("displayFlat");
			m_DateTimeFilterGranularity = element.Attributes.GetPropertyValue<string>("dateTimeFilterGranularity");
			m_IsDateTimeFilterGranularityDefault = element.Attributes.IsPropertyDefault("dateTimeFilterGranularity");
			m_ThemeClass = element.Attributes.GetPropertyValue<string>("themeClass");
			m_IsThemeClassDefault = element.Attributes.IsPropertyDefault("themeClass");
			m_DescriptionThemeClass = element.Attributes.GetPropertyValue<string>("descriptionThemeClass");
			m_IsDescriptionThemeClassDefault = element.Attributes.IsPropertyDefault("descriptionThemeClass");

			// Children are matched by name. Names other than controlInfo and prompt are ignored.
			// If a name repeats, the later child replaces the earlier one.
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
				case "controlInfo":
					var newControlInfo = new ControlInfoElement();
				    // The child is fully loaded before it is attached. The setter then sets its
				    // Parent to this element.
				    newControlInfo.LoadFrom(child);
					ControlInfo = newControlInfo;
					break;
				case "prompt":
					var newPrompt = new PromptInItemElement();
				    newPrompt.LoadFrom(child);
					Prompt = newPrompt;
					break;
				default:
					break;
				}
			}

			// Runs last, after every field and child has been loaded from the element.
			OnLoadedFrom(element);
    }

    private void OnLoadedFrom(PatternInstanceElement element)
    {
      // Forwards the same element to LoadPropertiesFromElement.
      LoadPropertiesFromElement(element);
    }

    internal void SaveTo(PatternInstanceElement element)
    {
	    // Validations
	    
	    if (element == null) throw new System.ArgumentNullException("element");

			// Saving is limited to FilterAttribute elements, the same type that LoadFrom accepts.
			if (element.Type != "FilterAttribute")
			{
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "FilterAttribute" ));
			}

			// element.Initialize is called on the target before any attribute is written. Then the
			// PatternInstanceElementIsSerializing marker is set silently, and it is reset at the
			// end of the method.
			element.Initialize();
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
      // Each line hands a value and its flag to SaveAttribute, which skips default or null values.
      // The two provider lines below write references, not the resolved objects.
      SaveAttribute(element,"name",(m_Name),m_IsNameDefault);
      // The reference is written under basedOnReference, the same key LoadFrom reads the value
      // from.
      SaveAttribute(element,"basedOnReference",(m_BasedOnReference),m_IsBasedOnDefault);
      SaveAttribute(element,"description",(m_Description),m_IsDescriptionDefault);
      SaveAttribute(element,"filterType",(m_FilterType),m_IsFilterTypeDefault);
      SaveAttribute(element,"multipleFilterType",(m_MultipleFilterType),m_IsMultipleFilterTypeDefault);
      SaveAttribute(element,"multipleFiltersComboSummaryMaxVisibleItems",(m_MultipleFiltersComboSummaryMaxVisibleItems),m_IsMultipleFiltersComboSummaryMaxVisibleItemsDefault);
      SaveAttribute(element,"multipleFiltersNoItemsSelectedLabel",(m_MultipleFiltersNoItemsSelectedLabel),m_IsMultipleFiltersNoItemsSelectedLabelDefault);
      SaveAttribute(element,"multipleFiltersComboAllowSearchInList",(m_MultipleFiltersComboAllowSearchInList),m_IsMultipleFiltersComboAllowSearchInListDefault);
      SaveAttribute(element,"multipleFiltersComboSearchInListCondition",(m_MultipleFiltersComboSearchInListCondition),m_IsMultipleFiltersComboSearchInListConditionDefault);
      SaveAttribute(element,"multipleFiltersComboSearchInListInviteMessage",(m_MultipleFiltersComboSearchInListInviteMessage),m_IsMultipleFiltersComboSearchInListInviteMessageDefault);
      SaveAttribute(element,"multipleFiltersComboGenerateClearSelectionAction",(m_MultipleFiltersComboGenerateClearSelectionAction),m_IsMultipleFiltersComboGenerateClearSelectionActionDefault);
      SaveAttribute(element,"multipleFilterDefaultValue",(m_MultipleFilterDefaultValue),m_IsMultipleFilterDefaultValueDefault);
      SaveAttribute(element,"multipleFilterDefaultProviderReference",(m_MultipleFilterDefaultProviderReference),m_IsMultipleFilterDefaultProviderDefault);
      SaveAttribute(element,"condition",(m_Condition),m_IsConditionDefault);
      SaveAttribute(element,"dateRangeType",(m_DateRangeType),m_IsDateRangeTypeDefault);
      SaveAttribute(element,"includeManualOption",(m_IncludeManualOption),m_IsIncludeManualOptionDefault);
      SaveAttribute(element,"dateRangeEmptyItem",(m_DateRangeEmptyItem),m_IsDateRangeEmptyItemDefault);
      SaveAttribute(element,"dateRangeEmptyItemText",(m_DateRangeEmptyItemText),m_IsDateRangeEmptyItemTextDefault);
      SaveAttribute(element,"dateRangeManualInputType",(m_DateRangeManualInputType),m_IsDateRangeManualInputTypeDefault);
      SaveAttribute(element,"dateRangeDefaultDateFrom",(m_DateRangeDefaultDateFrom),m_IsDateRangeDefaultDateFromDefault);
      SaveAttribute(element,"dateRangeDefaultDateTo",(m_DateRangeDefaultDateTo),m_IsDateRangeDefaultDateToDefault);
      SaveAttribute(element,"numericRangeType",(m_NumericRangeType),m_IsNumericRangeTypeDefault);
      SaveAttribute(element,"numericRangeSetProviderReference",(m_NumericRangeSetProviderReference),m_IsNumericRangeSetProviderDefault);
      SaveAttribute(element,"numericRangeIncludeManualOption",(m_NumericRangeIncludeManualOption),m_IsNumericRangeIncludeManualOptionDefault);
      SaveAttribute(element,"numericRangeIncludeEmptyItem",(m_NumericRangeIncludeEmptyItem),m_IsNumericRangeIncludeEmptyItemDefault);
      SaveAttribute(element,"numericRangeEmptyItemText",(m_NumericRangeEmptyItemText),m_IsNumericRangeEmptyItemTextDefault);
      SaveAttribute(element,"numericRangeManualInputType",(m_NumericRangeManualInputType),m_IsNumericRangeManualInputTypeDefault);
      SaveAttribute(element,"numericRangeSliderMinimum",(m_NumericRangeSliderMinimum),m_IsNumericRangeSliderMinimumDefault);
      SaveAttribute(element,"numericRangeSliderMaximum",(m_NumericRangeSliderMaximum),m_IsNumericRangeSliderMaximumDefault);
      SaveAttribute(element,"numericRangeSliderStep",(m_NumericRangeSliderStep),m_IsNumericRangeSliderStepDefault);
      SaveAttribute(element,"numericRangeDefaultFrom",(m_NumericRangeDefaultFrom),m_IsNumericRangeDefaultFromDefault);
      SaveAttribute(element,"numericRangeDefaultTo",(m_NumericRangeDefaultTo),m_IsNumericRangeDefaultToDefault);
      SaveAttribute(element,"visible",(m_Visible),m_IsVisibleDefault);
      SaveAttribute(element,"readOnly",(m_ReadOnly),m_IsReadOnlyDefault);
      SaveAttribute(element,"inviteMessage",(m_InviteMessage),m_IsInviteMessageDefault);
      SaveAttribute(element,"tooltip",(m_Tooltip),m_IsTooltipDefault);
      SaveAttribute(element,"leftText",(m_LeftText),m_IsLeftTextDefault);
      SaveAttribute(element,"rightText",(m_RightText),m_IsRightTextDefault);
      SaveAttribute(element,"contextualHelpValue",(m_ContextualHelpValue),m_IsContextualHelpValueDefault);
      SaveAttribute(element,"maxNumbersOfLines",(m_MaxNumbersOfLines),m_IsMaxNumbersOfLinesDefault);
      SaveAttribute(element,"default",(m_Default),m_IsDefaultDefault);
      SaveAttribute(element,"allValue",(m_AllValue),m_IsAllValueDefault);
      SaveAttribute(element,"saveState",(m_SaveState),m_IsSaveStateDefault);
      SaveAttribute(element,"datePicker",(m_DatePicker),m_IsDatePickerDefault);
      SaveAttribute(element,"displayFlat",(m_DisplayFlat),m_IsDisplayFlatDefault);
      SaveAttribute(element,"dateTimeFilterGranularity",(m_DateTimeFilterGranularity),m_IsDateTimeFilterGranularityDefault);
      SaveAttribute(element,"themeClass",(m_ThemeClass),m_IsThemeClassDefault);
      SaveAttribute(element,"descriptionThemeClass",(m_DescriptionThemeClass),m_IsDescriptionThemeClassDefault);

      // Children are added only when present. LoadFrom finds them again by the names controlInfo
      // and prompt.
      if (m_ControlInfo != null)
      {
	      PatternInstanceElement childElement = element.Children.AddNewElement("controlInfo");
	      m_ControlInfo.SaveTo(childElement);
			}

      if (m_Prompt != null)
      {
	      PatternInstanceElement childElement = element.Children.AddNewElement("prompt");
	      m_Prompt.SaveTo(childElement);
			}

			// InternalPath is taken from the element after it has been written.
			InternalPath = element.InternalPath;
			// Clears the marker set at the start of saving.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
    }
    
    private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
    {
			// Writes only explicitly set, non-null values. For example, after Description is set
			// to null the attribute is still skipped, and an untouched Visible is omitted even
			// though its value is true. Boxed bools and ints are never null, so for those types
			// only the flag decides.
			if (!isAttDefault && attValue!=null) 
			{
			  element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
    }

    public FilterAttributeElement Clone()
    {
      // Builds the copy through the public setters. Every default flag on the copy is therefore
      // cleared, and SaveTo on the clone writes every non-null setting, including ones the source
      // never set.
      FilterAttributeElement result = new FilterAttributeElement();
      result.Name = Name;
			// Reading BasedOn on the source may resolve its reference, which needs the source's
			// Parent. The copy receives the resolved object, and a fresh reference is created from
			// it.
			result.BasedOn = BasedOn;
			result.Description = Description;
			result.FilterType = FilterType;
			result.MultipleFilterType = MultipleFilterType;
			result.MultipleFiltersComboSummaryMaxVisibleItems = MultipleFiltersComboSummaryMaxVisibleItems;
			result.MultipleFiltersNoItemsSelectedLabel = MultipleFiltersNoItemsSelectedLabel;
			result.MultipleFiltersComboAllowSearchInList = MultipleFiltersComboAllowSearchInList;
			result.MultipleFiltersComboSearchInListCondition = MultipleFiltersComboSearchInListCondition;
			result.MultipleFiltersComboSearchInListInviteMessage = MultipleFiltersComboSearchInListInviteMessage;
			result.MultipleFiltersComboGenerateClearSelectionAction = MultipleFiltersComboGenerateClearSelectionAction;
			result.MultipleFilterDefaultValue = MultipleFilterDefaultValue;
			// The provider getters resolve on the source in the same way. An unresolvable
			// reference becomes null on the copy.
			result.MultipleFilterDefaultProvider = MultipleFilterDefaultProvider;
			result.Condition = Condition;
			result.DateRangeType = DateRangeType;
			result.IncludeManualOption = IncludeManualOption;
			result.DateRangeEmptyItem = DateRangeEmptyItem;
			result.DateRangeEmptyItemText = DateRangeEmptyItemText;
			result.DateRangeManualInputType = DateRangeManualInputType;
			result.DateRangeDefaultDateFrom = DateRangeDefaultDateFrom;
			result.DateRangeDefaultDateTo = DateRangeDefaultDateTo;
			result.NumericRangeType = NumericRangeType;
			result.NumericRangeSetProvider = NumericRangeSetProvider;
			result.NumericRangeIncludeManualOption = NumericRangeIncludeManualOption;
			result.NumericRangeIncludeEmptyItem = NumericRangeIncludeEmptyItem;
			result.NumericRangeEmptyItemText = NumericRangeEmptyItemText;
			result.NumericRangeManualInputType = NumericRangeManualInputType;
			result.NumericRangeSliderMinimum = NumericRangeSliderMinimum;
			result.NumericRangeSliderMaximum = NumericRangeSliderMaximum;
			result.NumericRangeSliderStep = NumericRangeSliderStep;
			result.NumericRangeDefaultFrom = NumericRangeDefaultFrom;
			result.NumericRangeDefaultTo = NumericRangeDefaultTo;
			result.Visible = Visible;
			result.ReadOnly = ReadOnly;
			result.InviteMessage = InviteMessage;
			result.Tooltip = Tooltip;
			result.LeftText = LeftText;
			result.RightText = RightText;
			result.ContextualHelpValue = ContextualHelpValue;
			result.MaxNumbersOfLines = MaxNumbersOfLines;
			result.Default = Default;
			result.AllValue = AllValue;
			result.SaveState = SaveState;
			result.DatePicker = DatePicker;
			result.DisplayFlat = DisplayFlat;
			result.DateTimeFilterGranularity = DateTimeFilterGranularity;
			result.ThemeClass = ThemeClass;
			result.DescriptionThemeClass = DescriptionThemeClass;
      // Children are cloned, not shared. The setters make the clones point at the new object. The
      // copy itself gets no Parent and no InternalPath.
      if (ControlInfo != null) result.ControlInfo = ControlInfo.Clone();
      if (Prompt != null) result.Prompt = Prompt.Clone();
			return result;
    }
    IGarroTixInstanceElement IGarroTixInstanceElement.Clone() => Clone();

    /// <summary>
    /// Walks a child path one segment at a time. The list is consumed: the first segment is removed
    /// before recursing, so the caller's list is changed.
    /// </summary>
    internal object GetElement(List<string> path)
    {
      // An empty path means the path ends here. For example, for ["controlInfo"], the first call
      // removes the segment and calls ControlInfo.GetElement with an empty list, which returns the
      // ControlInfo element.
      if (path.Count == 0)
      {
        return this;
      }
      else
      {
        string elementName;
        int i;
        // ParseChildPath splits the segment into a name and an index. Only the name is used here,
        // because each child kind occurs at most once.
        GarroTixInstance.ParseChildPath(path[0], out elementName, out i);
        path.RemoveAt(0);
        switch (elementName)
        {
				case "controlInfo":
          // A known child name with no child present falls through to return null instead of
          // throwing.
          if (ControlInfo != null) return ControlInfo.GetElement(path);
					break;
				case "prompt":
          if (Prompt != null) return Prompt.GetElement(path);
					break;
				default:
					// An unknown child name throws PatternInstanceException naming the segment and
					// this type.
					throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", elementName, GetType()));

        }

        return null;
      }
    }

    public override string ToString()
    {
      // Displays the filter by its Name. An unset filter shows an empty string.
      return String.Format(CultureInfo.CurrentCulture, "{0}", Name);
    }

		/// <summary>
		/// The CommonFilterAttribute overrides below answer from the properties of this class, so
		/// they see explicit values and initial values alike.
		/// </summary>
		public override string GetName() { return Name; }
		public override KBObject GetBasedOn() { return BasedOn; }
		public override string GetBasedOnName() { return BasedOnName; }
		public override bool GetReadOnly() { return ReadOnly; }
		public override string GetDescriptionThemeClass() { return DescriptionThemeClass; }
		public override string GetDefault() { return Default; }
		public override bool GetAllValue() { return AllValue; }
		public override bool GetSaveState() { return SaveState; }
		/// <summary>
		/// Returns the PromptInItemElement child as CommonPromptInItem. It is null when no prompt
		/// child exists.
		/// </summary>
		public override CommonPromptInItem GetPrompt() { return Prompt; }
		public override bool GetDatePicker() { return DatePicker; }
		public override bool GetDisplayFlat() { return DisplayFlat; }
		public override string GetInviteMessage() { return InviteMessage; }
		public override int GetMaxNumberOfLines() { return MaxNumbersOfLines; }
		public override string GetTooltip() { return Tooltip; }
		public override string GetCondition() { return Condition; }
		public override string GetLeftText() { return LeftText; }
		public override string GetRightText() { return RightText; }
		public override string GetId() { return Id; }
		public override string GetBaseItemName() { return BaseItemName; }
		public override ITypedObject GetTypeInfo() { return TypeInfo; }
		public override string GetDescription() { return Description; }
		public override bool GetVisible() { return Visible; }
		public override string GetThemeClass() { return ThemeClass; }
		public override string GetContextualHelpValue() { return ContextualHelpValue; }
		/// <summary>
		/// Returns the ControlInfoElement child, or null when there is none.
		/// </summary>
		public override CommonControlInfo GetControlInfo() { return ControlInfo; }
		public override ElementRelativePositionEnum GetElementRelativePosition() { return ElementRelativePosition; }
		/// <summary>
		/// Takes DescriptionsLayout from the nearest FilterElement ancestor and the
		/// FiltersDescriptionsLayout general setting of Instance.Model. It passes both to
		/// ValidValue and converts the result. Both a FilterElement ancestor and a reachable
		/// Instance are required.
		/// </summary>
		public override DescriptionLayoutValue DescriptionLayout() { return Helper.ToDescriptionLayoutValue(Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(FindParent(this).DescriptionsLayout, SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("FiltersDescriptionsLayout")));}
		public override IK2BInstanceElementContainer GetElementContainer()
		{
			// Returns null when the direct parent does not implement IK2BInstanceElementContainer.
			return Parent as IK2BInstanceElementContainer;
		}

		public override CommonFilter GetRelatedFilterContainer()
		{
			// Walks up through Parent until a FilterElement is found. If none exists, the loop
			// ends at null and the method returns null instead of throwing, unlike FindParent.
			IGarroTixInstanceElement parent = Parent;
			while (parent != null && !(parent is FilterElement))
			{
				parent = parent.Parent;
			}
			return parent as CommonFilter;
		}

		public override FilterType GetFilterType()
		{
			// Enum.Parse is case-sensitive here. A stored string that names no member throws
			// ArgumentException, and a null string throws ArgumentNullException. The other enum
			// getters below follow the same rule.
			return (FilterType)Enum.Parse(typeof(FilterType), FilterType);
		}

		public override MultipleFilterType GetMultipleFilterType()
		{
			return (MultipleFilterType)Enum.Parse(typeof(MultipleFilterType), MultipleFilterType);
		}

		public override bool GetMultipleFiltersComboAllowSearchInList() { return MultipleFiltersComboAllowSearchInList; }
		public override bool GetMultipleFiltersComboGenerateClearSelectionAction() { return MultipleFiltersComboGenerateClearSelectionAction; }
		public override string GetMultipleFiltersComboSearchInListInviteMessage() { return MultipleFiltersComboSearchInListInviteMessage; }
		public override string GetMultipleFiltersComboSearchInListCondition() { return MultipleFiltersComboSearchInListCondition; }
		public override string GetMultipleFiltersNoItemsSelectedLabel() { return MultipleFiltersNoItemsSelectedLabel; }
		public override int GetMultipleFiltersComboSummaryMaxVisibleItems() { return MultipleFiltersComboSummaryMaxVisibleItems; }

		public override DateRangeType_Enum GetDateRangeType()
		{
			// For example, the initial value "Manual" is parsed into the DateRangeType_Enum member
			// of that name.
			return (DateRangeType_Enum)Enum.Parse(typeof(DateRangeType_Enum), DateRangeType);
		}

		public override bool GetIncludeManualOption() { return IncludeManualOption; }

		public override DateRangeManualInputType_Enum GetDateRangeManualInputType()
		{
			return (DateRangeManualInputType_Enum)Enum.Parse(typeof(DateRangeManualInputType_Enum), DateRangeManualInputType);
		}

		public override string GetDateRangeDefaultDateFrom() { return DateRangeDefaultDateFrom; }
		public override string GetDateRangeDefaultDateTo() { return DateRangeDefaultDateTo; }
		public override bool GetDateRangeEmptyItem() { return DateRangeEmptyItem; }
		public override string GetDateRangeEmptyItemText() { return DateRangeEmptyItemText; }

		public override DateTimeFilterGranularity_Enum GetDateTimeFilterGranularity()
		{
			return (DateTimeFilterGranularity_Enum)Enum.Parse(typeof(DateTimeFilterGranularity_Enum), DateTimeFilterGranularity);
		}

		public override Procedure GetMultipleFilterDefaultProvider() { return MultipleFilterDefaultProvider; }
		public override string GetMultipleFilterDefaultValue() { return MultipleFilterDefaultValue; }

		public override NumericRangeType_Enum GetNumericRangeType()
		{
			return (NumericRangeType_Enum)Enum.Parse(typeof(NumericRangeType_Enum), NumericRangeType);
		}

		public override DataProvider GetNumericRangeSetProvider() { return NumericRangeSetProvider; }
		public override bool GetNumericRangeIncludeManualOption() { return NumericRangeIncludeManualOption; }
		public override bool GetNumericRangeIncludeEmptyItem() { return NumericRangeIncludeEmptyItem; }
		public override string GetNumericRangeEmptyItemText() { return NumericRangeEmptyItemText; }
		public override string GetNumericRangeDefaultFrom() { return NumericRangeDefaultFrom; }
		public override string GetNumericRangeDefaultTo() { return NumericRangeDefaultTo; }

		public override ManualInputType_Enum GetNumericRangeManualInputType()
		{
			// Numeric manual input types are parsed into ManualInputType_Enum, so "TwoFields" and
			// "Slider" must be members of that enum.
			return (ManualInputType_Enum)Enum.Parse(typeof(ManualInputType_Enum), NumericRangeManualInputType);
		}

		public override string GetNumericRangeSliderMaximum() { return NumericRangeSliderMaximum; }
		public override string GetNumericRangeSliderMinimum() { return NumericRangeSliderMinimum; }
		public override string GetNumericRangeSliderStep() { return NumericRangeSliderStep; }

		#region Helper Methods

		/// <summary>
		/// Recurses through Parent until it finds a FilterElement. There is no null check, so with
		/// no such ancestor the recursion reaches a null parent and throws NullReferenceException.
		/// </summary>
		public FilterElement FindParent(IK2BInstanceElement item)
		{
			if (item.Parent is FilterElement)
				return item.Parent as FilterElement;
			else
				return FindParent(item.Parent);
		}

		#endregion

		public override bool IsAdvancedFilter
		{
			// Checks only the direct parent. A filter nested deeper under an
			// AdvancedFiltersElement reports false.
			get { return Parent is AdvancedFiltersElement; }
		}
	}
}
