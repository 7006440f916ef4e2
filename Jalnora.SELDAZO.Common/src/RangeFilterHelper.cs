// Part 008's filters (CommonFilterAttribute) call it with themselves to have their range filters generated: it reads
// the filter (IFilterAttribute, which declares every value and name these need) and hands them on to the range filter
// generation of CommonGenerationHelpers.Filters.
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.Common
{
    public static class RangeFilterHelper
    {
        public static void AppendNumericRangeFilterInitializationCode(IFilterAttribute filter, KBModel model, StringBuilder sb)
        {
            Filters.AppendNumericRangeFilterInitializationCode(sb, filter.NumericRangeType, filter.NumericRangeDefaultFrom, filter.NumericRangeDefaultTo, filter.NumericRangeManualInputType,
                filter.RangeSelectorControl, sliderStepExpression: filter.NumericRangeSliderStep, numericRangeEmptyItem: filter.NumericRangeIncludeEmptyItem,
                numericRangeEmptyItemText: filter.NumericRangeEmptyItemText, numericRangeSetDPName: filter.NumericRangeSetProvider?.QualifiedNameString,
                numericIncludeManualOption: filter.NumericRangeIncludeManualOption, sliderMaximumExpression: filter.NumericRangeSliderMaximum,
                sliderMinimumExpression: filter.NumericRangeSliderMinimum, manualDefinitionOptionText: filter.GetDateRangeManualDefinitionOptionText(),
                updateNumericRangeEventName: filter.GetUpdateNumericRangeEventName(), sliderStepVariablename: filter.GetSliderStepVariableName(),
                sliderMaximumVariableName: filter.GetSliderMaximumVariableName(), sliderMinimumVariableName: filter.GetSliderMinimumVariableName(),
                numericRangeSetItemVariableName: filter.GetRangeSetItemVariableName(), rangeListVariableName: filter.GetRangeListVariableName(),
                rangeListItemVariableName: filter.GetRangeListItemVariableName(), numericRangeVariableName: filter.GetNumericRangeVariableName(),
                rangeFromVariableName: filter.GetRangeFromVariableName(), rangeToVariableName: filter.GetRangeToVariableName());
        }

        public static void AppendDateRangeFilterInitializationCode(IFilterAttribute filter, StringBuilder sb)
        {
            Filters.AppendDateRangeFilterInitializationCode(sb, filter.FilterType, filter.DateRangeType, filter.RangeSelectorControl, filter.GetDateRangeVariableName(),
                filter.DateRangeEmptyItem, filter.DateRangeEmptyItemText, filter.GetSemanticDateRanges(), filter.DateRangeIncludeManualOption,
                filter.GetDateRangeManualDefinitionOptionText(), filter.GetUpdateDateRangeEventName(), filter.GetRangeListVariableName(), filter.GetRangeListItemVariableName(),
                filter.SemanticDateRangeSet, filter.DateRangeDefaultDateFrom, filter.GetRangeFromVariableName(), filter.DateRangeDefaultDateTo, filter.GetRangeToVariableName());
        }

        /// <summary>The default of a date range chosen from a set: its semantic range.</summary>
        public static void AppendLoadDefaultValueForNonManualDateRangeFilter(IFilterAttribute filter, StringBuilder sb)
        {
            Filters.AppendLoadDefaultValueForSemanticDateRangeFilter(sb, filter.SemanticDateRangeSet, filter.GetSemanticDateRanges(), filter.GetDateRangeVariableName(), filter.DateRangeEmptyItem);
        }

        public static void AppendLoadDefaultValueForManualDateRangeFilter(IFilterAttribute filter, StringBuilder sb)
        {
            Filters.AppendLoadDefaultValueForManualDateRangeFilter(sb, filter.DateRangeDefaultDateFrom, filter.GetRangeFromVariableName(), filter.DateRangeDefaultDateTo, filter.GetRangeToVariableName());
        }

        public static void GetUpdateDateRangeSubContent(IFilterAttribute filter, StringBuilder sb)
        {
            Filters.GetUpdateDateRangeSubContent(sb, filter.GetServerDateVariableName(), filter.GeterverNowVariableName(), filter.DateRangeIncludeManualOption,
                filter.GetDateRangeManualDefinitionTableControlName(), filter.GetSemanticDateRanges(), filter.GetDateRangeVariableName(), filter.GetRangeFromVariableName(),
                filter.GetRangeToVariableName(), filter.DateRangeEmptyItem, filter.GetOtherOptionTextblockControlName(), filter.RangeSelectorControl);
        }

        public static string GetAbstractWebFormForNumericRangeFilter(IFilterAttribute filter, KBModel model, Dictionary<string, object> properties)
        {
            return Filters.GetAbstractWebFormForNumericRangeFilter(model, properties, filter.NumericRangeType, filter.NumericRangeManualInputType, filter.GetEffectiveDisplayInValue(),
                filter.RangeSelectorControl, filter.NumericRangeIncludeManualOption, filter.GetDescriptionValue(), filter.GetNumericRangeFilterMainTableControlName(),
                filter.GetNumericRangeSeparatorControlName(), filter.GetRangeFromContainerControlName(), filter.GetRangeToContainerControlName(),
                filter.GetNumericRangeFilterManualDefinitionTable(), filter.GetSliderUCControlName(), filter.GetRangeFilterListUCControlName(),
                filter.GetOtherOptionTextblockControlName(), filter.GetRangeFromVariableName(), filter.GetRangeToVariableName(), filter.GetSliderMaximumVariableName(),
                filter.GetSliderMinimumVariableName(), filter.GetSliderStepVariableName(), filter.GetNumericRangeVariableName(), filter.GetRangeListVariableName(),
                filter.GetDateRangeFilterMainTableClassName(), filter.GetDateRangeSeparatorClass(), filter.GetDateRangeFilterManualDefinitionTableClass(),
                filter.GetDateRangeSeparatorText(), filter.GetDateRangeManualDefinitionOptionText());
        }

        public static string GetAbstractWebFormForDateRangeFilter(IFilterAttribute filter, KBModel model, Dictionary<string, object> properties)
        {
            return Filters.GetAbstractWebFormForDateRangeFilter(model, properties, filter.GetEffectiveDisplayInValue(), filter.DatePicker, filter.DisplayFlat, filter.RangeSelectorControl,
                filter.GetDescriptionValue(), filter.DateRangeIncludeManualOption, filter.DateRangeManualInputType, filter.DateRangeType, filter.GetDateRangePickerUCControlName(),
                filter.GetDateRangeFilterMainTableControlName(), filter.GetDateRangeManualDefinitionTableControlName(), filter.GetDateRangeSeparatorControlName(),
                filter.GetRangeFromContainerControlName(), filter.GetRangeToContainerControlName(), filter.GetRangeFilterListUCControlName(),
                filter.GetOtherOptionTextblockControlName(), filter.GetDateRangeVariableName(), filter.GetRangeFromVariableName(), filter.GetRangeToVariableName(),
                filter.GetRangeListVariableName(), filter.GetDateRangeFilterMainTableClassName(), filter.GetDateRangeSeparatorClass(),
                filter.GetDateRangeFilterManualDefinitionTableClass(), filter.GetDateRangeSeparatorText(), filter.GetDateRangeManualDefinitionOptionText());
        }
    }
}
