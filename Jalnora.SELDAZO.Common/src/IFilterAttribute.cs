/*
 * Declares the members of one filter: its FilterType, field, typed object and condition,
 * numeric-range and date-range settings, multiple-value and control-info options, and many
 * parameterless string getters. It extends IVariableInWebForm, so each filter also carries that
 * interface's members. A filter reaches its view through BusinessAnalysisView and its sibling
 * filters through GetFilterContext().Filters, where IFiltersComponent lists FilterAttributes and
 * AdvancedFilterAttributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Core;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public interface IFilterAttribute : IVariableInWebForm
	{
		/// <summary>
		/// Back reference to the view whose filter context returns the IFiltersComponent holding
		/// filter lists.
		/// </summary>
		IBusinessAnalysisView BusinessAnalysisView { get; }
		FilterType FilterType { get; }
		string FieldName { get; }
		ITypedObject TypedObject { get; }
		string Condition { get; }
		/// <summary>
		/// Numeric-range settings follow; defaults, slider step, maximum and minimum are strings,
		/// not numbers, and NumericRangeSetProvider is a DataProvider object.
		/// </summary>
		NumericRangeType_Enum NumericRangeType { get; }
		RangeSelectorControl_Enum RangeSelectorControl { get; }
		string NumericRangeEmptyItemText { get; }
		/// <summary>
		/// Uses DateRangeManualInputType_Enum (TwoFields, OneField, Calendar, Slider); the numeric
		/// counterpart below uses ManualInputType_Enum instead.
		/// </summary>
		DateRangeManualInputType_Enum DateRangeManualInputType { get; }
		ManualInputType_Enum NumericRangeManualInputType { get; }
		bool NumericRangeIncludeEmptyItem { get; }
		string NumericRangeDefaultFrom { get; }
		string NumericRangeDefaultTo { get; }
		string NumericRangeSliderStep { get; }
		string NumericRangeSliderMaximum { get; }
		string NumericRangeSliderMinimum { get; }
		DataProvider NumericRangeSetProvider { get; }
		bool NumericRangeIncludeManualOption { get; }
		/// <summary>
		/// Date-range settings follow; DateRangeDefaultDateFrom and DateRangeDefaultDateTo are
		/// strings.
		/// </summary>
		DateRangeType_Enum DateRangeType { get; }
		bool DateRangeEmptyItem { get; }
		DateTimeFilterGranularity_Enum DateTimeFilterGranularity { get; }
		FilterSemanticDateSet SemanticDateRangeSet { get; }
		bool IsDynamicControlInfo { get; }
		string DateRangeEmptyItemText { get; }
		bool DateRangeIncludeManualOption { get; }
		string GetDateRangeManualDefinitionOptionText();
		string DateRangeDefaultDateFrom { get; }
		string DateRangeDefaultDateTo { get; }
		MultipleFilterType MultipleFilterType { get; }
		bool MultipleFiltersComboAllowSearchInList { get; }
		CT_GXTXVAL_type CommonControlInfoValues { get; }
		/// <summary>
		/// A method, unlike the plain properties around it; it returns one of the eighteen
		/// FilterDisplayIn_Enum members.
		/// </summary>
		FilterDisplayIn_Enum GetEffectiveDisplayInValue();
		bool DatePicker { get; }
		bool DisplayFlat { get; }
		PropertyDefinitions.FilterAttribute.IncludeInFilterSummary IncludeInFilterSummary { get; }
		AttributeReferenceList ConditionAttributes { get; }
		/// <summary>
		/// Held as a KBObjectReference, unlike NumericRangeSetProvider, which is a DataProvider.
		/// </summary>
		KBObjectReference DateRangeSetProvider { get; }
		/// <summary>
		/// GetItemValue and GetItemDescription return Attribute objects, while
		/// GetDataProviderItemValue and GetDataProviderItemDescription return strings.
		/// </summary>
		Artech.Genexus.Common.Objects.Attribute GetItemValue();
		Artech.Genexus.Common.Objects.Attribute GetItemDescription();
		ControlDataSourceFrom_Enum GetDataSourceFrom();
		bool FilterHasControlInfoValues();
		string GetControlInfoConditionString();
		string GetInstantiatedAttributes();
		Artech.Genexus.Common.Objects.DataProvider GetValuesDataProvider();
		string GetDataProviderParameters();
		string GetDataProviderItemValue();
		string GetDataProviderItemDescription();
		/// <summary>
		/// From here to GetSuggestPendingValuesVariableName, most members are parameterless getters
		/// returning strings, mostly ending in VariableName or ControlName; each implementation
		/// computes its own text.
		/// </summary>
		string GetUpdateNumericRangeEventName();
		string GetSliderStepVariableName();
		string GetSliderMaximumVariableName();
		string GetSliderMinimumVariableName();
		string GetRangeSetItemVariableName();
		string GetRangeListVariableName();
		string GetRangeListItemVariableName();
		string GetNumericRangeVariableName();
		string GetRangeFromVariableName();
		string GetRangeToVariableName();
		string GetDateRangeVariableName();
		IEnumerable<SemanticDateRange> GetSemanticDateRanges();
		string GetUpdateDateRangeEventName();
		string GetServerDateVariableName();
		string GeterverNowVariableName();
		string GetDateRangeManualDefinitionTableControlName();
		string GetOtherOptionTextblockControlName();
		string GetDateRangeFilterMainTableClassName();
		string GetRangeFromContainerControlName();
		string GetRangeToContainerControlName();
		string GetDateRangeSeparatorText();
		string GetSliderUCControlName();
		string GetNumericRangeFilterMainTableControlName();
		string GetNumericRangeSeparatorControlName();
		string GetDateRangeSeparatorClass();
		string GetDateRangeFilterMainTableControlName();
		string GetDateRangeSeparatorControlName();
		string GetDateRangePickerUCControlName();
		string GetNumericRangeFilterManualDefinitionTable();
		string GetRangeFilterListUCControlName();
		string GetDateRangeFilterManualDefinitionTableClass();
		string GetSELDAZOFilterValuesSDTVariableName();
		string GetSELDAZOFilterValuesSDTItem();
		string GetControlInfoDataProviderItemVariableName();
		/// <summary>
		/// A property, unlike the Get methods around it.
		/// </summary>
		string CheckControlValueVariableName { get; }
		/// <summary>
		/// Returns the same enum type as the DateTimeFilterGranularity property; the interface
		/// leaves any difference between the two to implementations.
		/// </summary>
		DateTimeFilterGranularity_Enum GetEffectiveDateTimeFilterGranularity();
		string GetMultipleFilterItemVariableName();
		string GetMultipleFilterSelectedItemsCollectionVariableName();
		string GetMultipleFilterGetItemDescriptionIdVariableName();
		string GetRangeSetDefinitionVariableName();
		string GetSuggestPendingValuesVariableName();
		string CaptionControlName { get; }
		string CaptionExpression { get; }
		/// <summary>
		/// Per-filter flag; IFiltersComponent also lists AdvancedFilterAttributes as its own
		/// sequence.
		/// </summary>
		bool IsAdvancedFilter { get; }
		/// <summary>
		/// Pairs a DataProvider with a parameter string, like GetValuesDataProvider and
		/// GetDataProviderParameters above.
		/// </summary>
		Artech.Genexus.Common.Objects.DataProvider GetColorOptionsDefinitionDataprovider();
		string GetColorOptionsDefinitionDataproviderParameters();
		KBObjectReference SetAsContextualDefaultFor { get; }

        /// <summary>
        /// Two more parameterless string getters, for a single value and a collection.
        /// </summary>
        string GetAuxVariableForValidationVariableName();
		string GetAuxVariableForCollectionValidationVariableName();


    }
}
