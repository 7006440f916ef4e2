/*
 * Builds two kinds of text for range and multi-value filters: procedural event code lines
 * (variable assignments, combo and list loading, a Do Case block that sets from/to values) and
 * abstract web form markup assembled from WebLayoutHelper sections, grids, variables, text blocks
 * and user controls. The Append* code methods write lines into a caller-supplied StringBuilder,
 * while the GetAbstractWebForm* methods pick a layout from the range type, the selector control
 * and the display location, then return a markup string. The init code loads a selector variable
 * and then calls the update sub. The Case block from GetUpdateDateRangeSubContent switches on that
 * same variable, so the option codes written by the init methods must equal the ones it tests.
 */
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Genexus.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using static LanviRa.Utils.Strings;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts.WebForm;
using System.ComponentModel;
using System.Linq;
using Artech.Genexus.Common.Properties;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.CommonGenerationHelpers
{
	/// <summary>
	/// Holds no state. Every member returns a new string or appends to the StringBuilder it
	/// receives, so the order of calls decides the order of the generated output.
	/// </summary>
	public static class Filters
	{
		/// <summary>
		/// Sentinel option codes for the empty item and the manual item. For dates, the init code
		/// adds these codes as selectable values, and the Case branches in
		/// GetUpdateDateRangeSubContent test against the same constants. Changing one value in only
		/// one of those places leaves the selection matching no Case branch.
		/// </summary>
		public static class Constants
		{
			public const string DateRangeManualValue = "LanviRaDateRangeManual";
			public const string NumericRangeManualValue = "LanviRaNumericRangeManual";
			public const string NumericRangeEmptyValue = "LanviRaNumericRangeEmpty";
			public const string DateRangeEmptyValue = "LanviRaDateRangeEmpty";
		}

		public const string TableDefaultClass = null;

		/// <summary>
		/// Emits init code for a numeric range filter. Manual ranges get optional default
		/// assignments and, for sliders, step/max/min assignments. Dynamic range sets get a
		/// selector loaded from a data provider loop. Any other range type appends nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendNumericRangeFilterInitializationCode(StringBuilder sb, NumericRangeType_Enum numericRangeType, string defaultFrom, string defaultTo, ManualInputType_Enum manualInputType, RangeSelectorControl_Enum rangeSelectorControl,
			string sliderStepExpression, bool numericRangeEmptyItem, string numericRangeEmptyItemText, string numericRangeSetDPName, bool numericIncludeManualOption, string sliderMaximumExpression, string sliderMinimumExpression, string manualDefinitionOptionText,
			string updateNumericRangeEventName, string sliderStepVariablename, string sliderMaximumVariableName, string sliderMinimumVariableName, string numericRangeSetItemVariableName, string rangeListVariableName, string rangeListItemVariableName, string numericRangeVariableName,
			string rangeFromVariableName, string rangeToVariableName)
		{
			// Each handled case returns right after appending, so the two branches never combine.
			switch (numericRangeType)
			{
				case NumericRangeType_Enum.Manual:

					// An empty or null default writes no assignment, so the generated variable
					// keeps its initial value. For example, defaultFrom "10" with
					// rangeFromVariableName "From" gives "&From = 10".
					if (!String.IsNullOrEmpty(defaultFrom))
					{
						sb.AppendLine("&" + rangeFromVariableName + " = " + defaultFrom);
					}
					if (!String.IsNullOrEmpty(defaultTo))
					{
						sb.AppendLine("&" + rangeToVariableName + " = " + defaultTo);
					}

					// The slider bounds are assigned only for slider input. The two-field input
					// has no slider control whose properties would read them.
					if (manualInputType == ManualInputType_Enum.Slider)
					{
						sb.AppendLine("&" + sliderStepVariablename + " = " + sliderStepExpression);
						sb.AppendLine("&" + sliderMaximumVariableName + " = " + sliderMaximumExpression);
						sb.AppendLine("&" + sliderMinimumVariableName + " = " + sliderMinimumExpression);
					}
					// Manual ranges never call the update event, unlike the dynamic set branch
					// below.
					return;
					
				// The selector is loaded from the data provider named by numericRangeSetDPName.
				// Each item's Code becomes the option value and its Description becomes the text.
				case NumericRangeType_Enum.DynamicRangeSet:

					// Combo selection fills the selector variable's own item list through
					// Clear/AddItem. Any other control instead builds a separate collection
					// variable from fresh item instances.
					if (rangeSelectorControl == RangeSelectorControl_Enum.Combo)
					{
						// Clear runs first so that running the init code again does not duplicate
						// options.
						sb.AppendLine("&" + numericRangeVariableName + ".Clear()");
						if (numericRangeEmptyItem)
						{
							// The empty option is added before the loop so it appears first. Its
							// value is the sentinel code, and its text is placed between double
							// quotes as given.
							sb.AppendLine("&" + numericRangeVariableName + ".AddItem(!\"" + Constants.NumericRangeEmptyValue + "\", \"" + numericRangeEmptyItemText + "\")");
						}

						// This emits a For ... in loop over the data provider's result, with a
						// matching EndFor below. Both lines must stay paired.
						sb.AppendLine("For &" + numericRangeSetItemVariableName + " in " + numericRangeSetDPName + "()");
						sb.AppendLine("&" + numericRangeVariableName + ".AddItem(&" + numericRangeSetItemVariableName + ".Code, &" + numericRangeSetItemVariableName + ".Description)");
						sb.AppendLine("EndFor");

						// The manual option is appended after the data provider items, so it is
						// the last choice in the combo.
						if (numericIncludeManualOption)
						{
							sb.AppendLine("&" + numericRangeVariableName + ".AddItem(!\"" + Constants.NumericRangeManualValue + "\", \"" + manualDefinitionOptionText + "\")");
						}
					}
					else
					{
						// In list mode the collection is cleared, and each option is a new item
						// with Value and Description set and then added. The empty-item text is
						// built through DelimitText here rather than placed between quotes
						// directly.
						sb.AppendLine("&" + rangeListVariableName + ".Clear()");
						if (numericRangeEmptyItem)
						{
							// "= new()" makes a new item instance before each Add. Reusing one
							// instance would put the same item into the collection repeatedly.
							sb.AppendLine("&" + rangeListItemVariableName + " = new()");
							sb.AppendLine("&" + rangeListItemVariableName + ".Value = !\"" + Constants.NumericRangeEmptyValue + "\"");
							sb.AppendLine("&" + rangeListItemVariableName + ".Description = " + LanviRa.Utils.Helpers.Strings.DelimitText(numericRangeEmptyItemText));
							sb.AppendLine("&" + rangeListVariableName + ".Add(&" + rangeListItemVariableName + ")");
						}

						// Same data provider loop as the combo branch, but each iteration builds a
						// list item instead of calling AddItem.
						sb.AppendLine("For &" + numericRangeSetItemVariableName + " in " + numericRangeSetDPName + "()");
						sb.AppendLine("&" + rangeListItemVariableName + " = new()");
						sb.AppendLine("&" + rangeListItemVariableName + ".Value = &" + numericRangeSetItemVariableName + ".Code");
						sb.AppendLine("&" + rangeListItemVariableName + ".Description = &" + numericRangeSetItemVariableName + ".Description");
						sb.AppendLine("&" + rangeListVariableName + ".Add(&" + rangeListItemVariableName + ")");
						sb.AppendLine("EndFor");
					}
					
					// Emitted after both selector branches, so the update event runs once the
					// options exist.
					sb.AppendLine("Do " + updateNumericRangeEventName);
					return;

				// Unhandled range types produce no code and raise no error. The web form method
				// below throws for the same values instead.
				default:
					return;
			}
		}

		/// <summary>
		/// Emits init code for a date range filter. For semantic ranges it loads the selector with
		/// an optional empty item, one item per semantic range and an optional manual item, then
		/// sets a default selection and calls the update sub. For any other date range type it only
		/// assigns manual defaults. Filter types other than DateRange produce nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendDateRangeFilterInitializationCode(StringBuilder sb, FilterType filterType, DateRangeType_Enum dateRangeType_Enum, RangeSelectorControl_Enum rangeSelectorControl,
			string dateRangeVariableName, bool dateRangeEmptyItem, string dateRangeEmptyItemText, IEnumerable<SemanticDateRange> semanticRanges, bool includeManualOption, string manualOptionText, string updateDateRangeEventName, string rangeListVariableName, 
			string rangeListItemVariableName, FilterSemanticDateSet filterSemanticDateSet, string defaultDateFrom, string dateFromVariableName, string defaultDateTo, string rangeToVariableName)
		{
			if (filterType == FilterType.DateRange)
			{
				// Every date range type other than Semantic takes the manual-defaults path in the
				// else branch.
				if (dateRangeType_Enum == DateRangeType_Enum.Semantic)
				{
					if (rangeSelectorControl == RangeSelectorControl_Enum.Combo)
					{
						sb.AppendLine("&" + dateRangeVariableName + ".Clear()");
						if (dateRangeEmptyItem)
						{
							// The empty item is added first. Its code is the shared
							// DateRangeEmptyValue sentinel that the update sub tests for.
							sb.AppendLine("&" + dateRangeVariableName + ".AddItem(!\"" + Constants.DateRangeEmptyValue + "\", \"" + dateRangeEmptyItemText + "\")");
						}
						// Each semantic range adds an option whose value is its InternalName and
						// whose text is its DescriptionExpression, emitted as an expression rather
						// than a quoted literal.
						foreach (SemanticDateRange semanticDateRange in semanticRanges)
						{
							sb.AppendLine("&" + dateRangeVariableName + ".AddItem(!\"" + semanticDateRange.InternalName + "\", " + semanticDateRange.DescriptionExpression + ")");
						}

						// The manual option goes last and uses the DateRangeManualValue sentinel,
						// which makes the manual definition table visible in the update sub.
						if (includeManualOption)
						{
							sb.AppendLine("&" + dateRangeVariableName + ".AddItem(!\"" + Constants.DateRangeManualValue + "\", \"" + manualOptionText + "\")");
						}

						// The default selection is assigned after the options are loaded and
						// before the update call. This lets the update sub's Case compute from/to
						// values for that default immediately.
						AppendLoadDefaultValueForSemanticDateRangeFilter(sb, filterSemanticDateSet, semanticRanges, dateRangeVariableName, dateRangeEmptyItem);
						sb.AppendLine("Do " + updateDateRangeEventName);
					}
					else
					{
						// In list mode the same options go into a separate collection of items,
						// while the default selection is still assigned to dateRangeVariableName.
						sb.AppendLine("&" + rangeListVariableName + ".Clear()");

						if (dateRangeEmptyItem)
						{
							sb.AppendLine("&" + rangeListItemVariableName + " = new()");
							sb.AppendLine("&" + rangeListItemVariableName + ".Value = !\"" + Constants.DateRangeEmptyValue + "\"");
							sb.AppendLine("&" + rangeListItemVariableName + ".Description = " + LanviRa.Utils.Helpers.Strings.DelimitText(dateRangeEmptyItemText));
							sb.AppendLine("&" + rangeListVariableName + ".Add(&" + rangeListItemVariableName + ")");
						}

						// The item order matches the combo branch: empty, then each semantic range
						// in sequence order, with no manual item added here.
						foreach (SemanticDateRange semanticDateRange in semanticRanges)
						{
							sb.AppendLine("&" + rangeListItemVariableName + " = new()");
							sb.AppendLine("&" + rangeListItemVariableName + ".Value = !\"" + semanticDateRange.InternalName + "\"");
							sb.AppendLine("&" + rangeListItemVariableName + ".Description = " + semanticDateRange.DescriptionExpression);
							sb.AppendLine("&" + rangeListVariableName + ".Add(&" + rangeListItemVariableName + ")");
						}

						// This is the same default-then-update sequence as in the combo branch, so
						// both controls start with identical from/to values.
						AppendLoadDefaultValueForSemanticDateRangeFilter(sb, filterSemanticDateSet, semanticRanges, dateRangeVariableName, dateRangeEmptyItem);
						sb.AppendLine("Do " + updateDateRangeEventName);
					}
				}
				else
				{
					// Non-semantic date ranges get only their default from/to assignments, with no
					// selector and no update call.
					AppendLoadDefaultValueForManualDateRangeFilter(sb, defaultDateFrom, dateFromVariableName, defaultDateTo, rangeToVariableName);
				}
			}
		}

		/// <summary>
		/// Assigns the initial value of the semantic selector variable. It uses the set's
		/// DefaultRangeName when one is given and there are ranges, otherwise the first range's
		/// InternalName, or the empty sentinel when an empty item is offered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendLoadDefaultValueForSemanticDateRangeFilter(StringBuilder sb, FilterSemanticDateSet semanticDateRangeSet, IEnumerable<SemanticDateRange> semanticDateRanges, string dateRangeVariableName, bool dateRangeEmptyItem)
		{
			// All three conditions must hold to use the configured default. A null set, an empty
			// range sequence or a blank DefaultRangeName each falls through to the next rule.
			if (semanticDateRangeSet != null && !semanticDateRanges.IsEmpty() && !String.IsNullOrEmpty(semanticDateRangeSet.DefaultRangeName))
			{
				sb.AppendLine("&" + dateRangeVariableName + " = \"" + semanticDateRangeSet.DefaultRangeName + "\"");
			}
			else if (!dateRangeEmptyItem)
			{
				// This branch requires at least one range. With an empty sequence and no empty
				// item, First throws InvalidOperationException. For example, ranges [Today,
				// LastWeek] with no empty item and no default give the value "Today".
				sb.AppendLine("&" + dateRangeVariableName + " = \"" + semanticDateRanges.First().InternalName + "\"");
			}
			else
			{
				// This is reached when an empty item is offered and no default applies, so the
				// filter starts on the empty option with both bounds cleared by the update sub.
				sb.AppendLine("&" + dateRangeVariableName + " = \"" + Constants.DateRangeEmptyValue + "\"");
			}
		}

		/// <summary>
		/// Writes plain assignments of the optional default from/to values. Each side is emitted
		/// only when its default is non-empty, so a filter can have just a lower or just an upper
		/// bound.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendLoadDefaultValueForManualDateRangeFilter(StringBuilder sb, string defaultValueFrom, string dateFromVariableName, string defaultDateTo, string dateToVariableName)
		{
			// The defaults are inserted verbatim as expressions, not quoted, so the caller must
			// pass valid expression text.
			if (!String.IsNullOrEmpty(defaultValueFrom))
			{
				sb.AppendLine("&" + dateFromVariableName + " = " + defaultValueFrom);
			}
			if (!String.IsNullOrEmpty(defaultDateTo))
			{
				sb.AppendLine("&" + dateToVariableName + " = " + defaultDateTo);
			}
		}

		/// <summary>
		/// Emits the body of the update sub. It loads the server date and time variables, then a Do
		/// Case on the selector variable that sets the from/to variables for each semantic range,
		/// the empty item and the manual item. In manual mode the Case also shows the manual
		/// definition table and marks the list's "other" text block as selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetUpdateDateRangeSubContent(StringBuilder sb, string serverDateVariable, string serverNowVariable, bool includeManualOption, string dateRangeManualDefinitionTable, IEnumerable<SemanticDateRange> semanticRanges,
			string dateRangeVariableName, string rangeFromVariableName, string rangeToVariableName, bool rangeEmptyItem, string otherOptionTextblock, RangeSelectorControl_Enum rangeSelectorControl)
		{
			// These are assigned before the Case, so every branch sees current server values.
			sb.AppendLine("&" + serverDateVariable + " = SELDAZOGetCurrentDate.Udp()");
			sb.AppendLine("&" + serverNowVariable + " = SELDAZOGetCurrentDateTime.Udp()");

			// The manual table is first hidden unconditionally. Only the manual Case branch makes
			// it visible again, so choosing any other option hides it.
			if (includeManualOption)
			{
				sb.AppendLine(dateRangeManualDefinitionTable + ".Visible = False");

				// In list mode the "other" text block is reset to its base class, removing any
				// selected class added by an earlier run of the manual branch.
				if (rangeSelectorControl == RangeSelectorControl_Enum.List)
				{
					sb.AppendLine(otherOptionTextblock + ".Class = ThemeClass:K2BT_RangeFilterListManual");
				}
			}

			// A Do Case header, closed by the EndCase at the end. Every branch added in between
			// becomes one Case of this block.
			sb.AppendLine("Do Case");
			foreach (SemanticDateRange semanticDateRange in semanticRanges)
			{
				// One Case per semantic range, matched on its InternalName. This order must agree
				// with the option values written by the init code.
				sb.AppendLine("Case &" + dateRangeVariableName + " = \"" + semanticDateRange.InternalName + "\"");

				// A missing bound expression becomes SetEmpty, so that side of the range is left
				// open. For example, a range with RangeFromExpression "&Today" and no
				// RangeToExpression emits "&From = &Today" and "&To.SetEmpty()".
				if (!String.IsNullOrEmpty(semanticDateRange.RangeFromExpression))
				{
					sb.AppendLine("&" + rangeFromVariableName + " = " + semanticDateRange.RangeFromExpression);
				}
				else
				{
					sb.AppendLine("&" + rangeFromVariableName + ".SetEmpty()");
				}

				if (!String.IsNullOrEmpty(semanticDateRange.RangeToExpression))
				{
					sb.AppendLine("&" + rangeToVariableName + " = " + semanticDateRange.RangeToExpression);
				}
				else
				{
					sb.AppendLine("&" + rangeToVariableName + ".SetEmpty()");
				}
			}

			// The empty option clears both bounds, which removes the filter entirely.
			if (rangeEmptyItem)
			{
				sb.AppendLine("Case &" + dateRangeVariableName + " = \"" + Constants.DateRangeEmptyValue + "\"");
				sb.AppendLine("&" + rangeFromVariableName + ".SetEmpty()");
				sb.AppendLine("&" + rangeToVariableName + ".SetEmpty()");
			}

			// The manual branch sets neither bound, so the from/to values keep whatever the user
			// types into the now visible table.
			if (includeManualOption)
			{
				sb.AppendLine("Case &" + dateRangeVariableName + " = !\"" + Constants.DateRangeManualValue + "\"");
				sb.AppendLine(dateRangeManualDefinitionTable + ".Visible = True");
				if (rangeSelectorControl == RangeSelectorControl_Enum.List)
				{
					// The class expression combines the base class with the list viewer's selected
					// class, separated by a space, so the "other" option looks selected.
					sb.AppendLine(otherOptionTextblock + ".Class = ThemeClass:K2BT_RangeFilterListManual + !\" \" + ThemeClass:K2BT_ListViewerItemSelected");
				}
			}

			// EndCase closes the block opened above. It is emitted even when the sequence is empty
			// and both flags are false, which leaves a Case block with no branches.
			sb.AppendLine("EndCase");
		}

		/// <summary>
		/// Returns className with LeftLabel added, in the form CssClasses produces for a web form
		/// property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetFieldSeparatorClasses(string className)
		{
			CssClasses rangeFilterMainTableClass = new CssClasses(className);
			rangeFilterMainTableClass.AddClass("LeftLabel");
			return rangeFilterMainTableClass.GetValueForWebFormProperty();
		}

		/// <summary>
		/// Chooses the abstract web form for a numeric range filter. Manual ranges use either two
		/// fields or the slider user control. Dynamic sets use the combined selector-plus-manual
		/// layout when a manual option exists, otherwise only the selector. Other range types
		/// throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormForNumericRangeFilter(KBModel model, Dictionary<string, object> properties, NumericRangeType_Enum numericRangeType, ManualInputType_Enum manualInputType,
			FilterDisplayIn_Enum displayIn, RangeSelectorControl_Enum rangeSelectorControl, bool numericRangeIncludeManualOption,
			string description, string dateRangeFilterMainTableControlName, string rangeSeparatorControlName, string rangeFromContainerControlName, 
			string rangeToContainerControlName, string dateRangeFilterManualDefinitionTable, string sliderUCControlName, string rangeFilterListUCControlName, string rangeFilterOtherTextblockControlName, 
			string rangeFromVariableName, string rangeToVariableName, string sliderMaximumVariableName, string sliderMinimumVariableName, string sliderStepVariableName, string numericRangeVariableName, string rangeListVariableName,
			string rangeFilterMainTableClass, string rangeSeparatorClass, string dateRangeFilterManualDefinitionTableClass, string rangeSeparatorText, string dateRangeManualdefinitionOptionText)
		{
			switch (numericRangeType)
			{
				case NumericRangeType_Enum.Manual:
					// Two-field input passes the caller's properties straight through.
					// GetAbstractWebFormForManualRangeFilter may write labelPosition into that
					// same dictionary.
					if (manualInputType == ManualInputType_Enum.TwoFields)
					{
						return GetAbstractWebFormForManualRangeFilter(dateRangeFilterMainTableControlName, rangeSeparatorControlName, rangeFromVariableName, rangeToVariableName, properties, displayIn, rangeFromContainerControlName, rangeToContainerControlName, rangeFilterMainTableClass, rangeSeparatorClass, rangeSeparatorText);
					}
					else
					{
						// Any manual input type other than TwoFields is rendered as the slider.
						// Its bound variables must be the ones assigned by the slider branch of
						// the init code.
						return GetSliderUCWebForm(sliderMaximumVariableName, sliderMinimumVariableName, sliderStepVariableName, rangeFromVariableName, rangeToVariableName, sliderUCControlName, model);
					}
				    
				case NumericRangeType_Enum.DynamicRangeSet:

					// With a manual option the selector and the manual from/to fields share one
					// combined layout.
					if (numericRangeIncludeManualOption)
					{
						return GetAbstractWebFormForCombinedRangeFilter(dateRangeFilterMainTableControlName, dateRangeFilterManualDefinitionTable, rangeSeparatorControlName, numericRangeVariableName,
							rangeFromVariableName, rangeToVariableName, properties, rangeSelectorControl, rangeFilterMainTableClass, 
							rangeSeparatorClass, rangeSeparatorText, rangeListVariableName, rangeFilterListUCControlName,
                            model, rangeFilterOtherTextblockControlName, dateRangeManualdefinitionOptionText, dateRangeFilterManualDefinitionTableClass, rangeFromContainerControlName, rangeToContainerControlName);
					}
					else
					{
						// Without a manual option only the selector is rendered, as a combo
						// variable or as the list user control.
						return GetAbstractWebFormForSemanticRangeFilter(numericRangeVariableName, properties, rangeSelectorControl, description, rangeListVariableName, rangeFilterListUCControlName, model);
					}

				// Unsupported types fail during generation with a formatted message naming the
				// type and the filter description.
				default:
					throw new NotImplementedException(String.Format(Messages.DateRangeTypeNotSupportedExceptionMessage, numericRangeType, description));
			}
		}

		/// <summary>
		/// Chooses the abstract web form for a date range filter from the date range type, whether
		/// a manual option exists and the manual input type. The choices are two date fields, the
		/// date range picker user control, a selector combined with either of those, or the
		/// selector alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormForDateRangeFilter(KBModel model, Dictionary<string, object> properties, FilterDisplayIn_Enum displayInValue, bool datePicker, bool displayFlat,
			RangeSelectorControl_Enum rangeSelectorControl, string description, bool includeManualOption, DateRangeManualInputType_Enum dateRangeManualInputType, DateRangeType_Enum dateRangeType,
			string rangePickerUCControlName, string rangeFilterMainTableControlName, string dateRangeFilterManualDefinitionTable, string dateRangeSeparatorControlName, string dateRangeFromContainerControlName,
			string dateRangeToContainerControlName, string rangeFilterListControlName, string rangeFilterOtherTextblockControlName, 
			string dateRangeVariableName, string rangeFromVariableName, string rangeToVariableName, string rangeListVariableName,
			string dateRangeFilterMainTableClass, string dateRangeSeparatorClass, string manualDefinitionTableClass, string dateRangeSeparatorText, string manualDefinitionOptionText)
		{
			switch (dateRangeType)
			{
				case DateRangeType_Enum.Manual:
					// Two-field date input builds its own properties dictionary holding only the
					// picker flags. The caller's properties are not used in this branch.
					if (dateRangeManualInputType == DateRangeManualInputType_Enum.TwoFields)
					{
						// A new dictionary is built per call, so the labelPosition written by the
						// layout method does not reach the caller.
						Dictionary<string, object> manualVariablesProperties = new Dictionary<string, object>();
						manualVariablesProperties["USE_DATEPICKER"] = datePicker;
						manualVariablesProperties["FLAT_DATEPICKER"] = displayFlat;

                        return GetAbstractWebFormForManualRangeFilter(rangeFilterMainTableControlName, dateRangeSeparatorControlName, rangeFromVariableName, rangeToVariableName, manualVariablesProperties, displayInValue,
                            dateRangeFromContainerControlName, dateRangeToContainerControlName, dateRangeFilterMainTableClass, dateRangeSeparatorClass, dateRangeSeparatorText);
					}
					else
					{
                        // Non-TwoFields manual input renders only the range picker user control,
                        // bound to the from/to variables.
                        StringBuilder sb = new StringBuilder();
                        AppendDateRangeUCWebForm(sb, rangeFromVariableName, rangeToVariableName, rangePickerUCControlName, model);
                        return sb.ToString();
					}

				case DateRangeType_Enum.Semantic:
                    
					// A semantic range without a manual option needs no manual input controls, so
					// only the selector is rendered.
					if (includeManualOption)
					{
						if (dateRangeManualInputType == DateRangeManualInputType_Enum.TwoFields)
						{
							Dictionary<string, object> manualVariablesProperties = new Dictionary<string, object>();
							manualVariablesProperties["USE_DATEPICKER"] = datePicker;
							manualVariablesProperties["FLAT_DATEPICKER"] = displayFlat;

							return GetAbstractWebFormForCombinedRangeFilter(rangeFilterMainTableControlName, dateRangeFilterManualDefinitionTable, dateRangeSeparatorControlName, dateRangeVariableName,
	                            rangeFromVariableName, rangeToVariableName, manualVariablesProperties, rangeSelectorControl, dateRangeFilterMainTableClass, dateRangeSeparatorClass, dateRangeSeparatorText,
								rangeListVariableName, rangeFilterListControlName, model, rangeFilterOtherTextblockControlName, manualDefinitionOptionText, manualDefinitionTableClass, dateRangeFromContainerControlName, dateRangeToContainerControlName);
                        }
						else
						{
							// The manual part here uses the range picker user control instead of
							// two fields, nested inside the manual definition table.
							return GetAbstractWebFormForCombinedDateRangeFilterWithPickerUserControl(model, dateRangeFilterMainTableClass, manualDefinitionTableClass,
								rangeFromVariableName, rangeToVariableName, rangePickerUCControlName, rangeFilterMainTableControlName,
								dateRangeVariableName, dateRangeFilterManualDefinitionTable);
						}
					}
					else
					{
						// This passes the caller's properties to the selector, unlike the manual
						// branches, which build their own.
						return GetAbstractWebFormForSemanticRangeFilter(dateRangeVariableName, properties, rangeSelectorControl, description, rangeListVariableName, rangeFilterListControlName, model);
					}

				// Any other date range type throws with the same formatted message used for
				// numeric filters.
				default:
					throw new NotImplementedException(String.Format(Messages.DateRangeTypeNotSupportedExceptionMessage, dateRangeType, description));
			}
		}

		/// <summary>
		/// Builds a main section holding the selector variable with no label and, below it, the
		/// manual definition table containing the range picker user control. The manual table's
		/// name must match dateRangeFilterManualDefinitionTable, which the update sub shows and
		/// hides.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormForCombinedDateRangeFilterWithPickerUserControl(KBModel model, string dateRangeFilterMainTableClass,
			string manualDefinitionTableClass, string rangeFromVariableName, string rangeToVariableName,
			string rangePickerUCControlName, string rangeFilterMainTableControlName, string dateRangeVariableName, string dateRangeFilterManualDefinitionTable)
		{
			// The selector combo is unlabeled inside the combined layout.
			Dictionary<string, object> comboVariableProperties = new Dictionary<string, object>();
			comboVariableProperties["labelPosition"] = "None";

			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginSection(rangeFilterMainTableControlName, dateRangeFilterMainTableClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.Variable(dateRangeVariableName, null, null, null, comboVariableProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The caller's manual table class is extended with K2BT_DRFMDT, giving the same
			// classes the two-field combined layout uses when its selector is a combo.
			CssClasses manualDefinitionClass = new CssClasses(manualDefinitionTableClass);
			manualDefinitionClass.AddClass("K2BT_DRFMDT");
			sb.Append(WebLayoutHelper.BeginSection(dateRangeFilterManualDefinitionTable, manualDefinitionClass.GetValueForWebFormProperty()));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The picker is appended straight into the open section item. Each Begin call here has
			// a matching End call in reverse order.
			AppendDateRangeUCWebForm(sb, rangeFromVariableName, rangeToVariableName, rangePickerUCControlName, model);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Returns the slider user control markup. Each property binds a control property to a
		/// variable by prefixing "&amp;" to its name, so "Max" becomes "&amp;Max".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSliderUCWebForm(string sliderMaximum, string sliderMinimim, string sliderStep, string rangeFrom, string rangetTo, string sliderUCControlName, KBModel model)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			// These bind to the same step, maximum and minimum variables that the init code
			// assigns for slider input.
			properties["MaximumValue"] = "&" + sliderMaximum;
			properties["MinimumValue"] = "&" + sliderMinimim;
			properties["Step"] = "&" + sliderStep;
			properties["ValueFrom"] = "&" + rangeFrom;
			properties["ValueTo"] = "&" + rangetTo;

			return WebLayoutHelper.UserControl(model, sliderUCControlName, "SELDAZORangeSlider", properties);
		}

		/// <summary>
		/// Returns the list viewer user control markup. It is bound to the collection built by the
		/// list branch of the init code and to the selector variable that receives the chosen
		/// item's value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetRangeListUserControl(string rangeSelectorVariable, string rangeListVariableName, string rangeListControlName, KBModel model)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["ListItems"] = "&" + rangeListVariableName;
			properties["SelectedItem"] = "&" + rangeSelectorVariable;
			return WebLayoutHelper.UserControl(model, rangeListControlName, "SELDAZOListViewer", properties);
		}

		/// <summary>
		/// Appends the date range picker user control markup, binding ValueFrom and ValueTo to the
		/// range variables with an "&amp;" prefix.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AppendDateRangeUCWebForm(StringBuilder sb, string rangeFromVariableName, string rangeToVariableName, string rangePickerControlName, KBModel model)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["ValueFrom"] = "&" + rangeFromVariableName;
			properties["ValueTo"] = "&" + rangeToVariableName;
			sb.Append(WebLayoutHelper.UserControl(model, rangePickerControlName, "SELDAZODateRangePicker", properties));
		}

		/// <summary>
		/// Renders just the range selector: a combo variable for Combo and the list viewer user
		/// control for List. Any other control value throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormForSemanticRangeFilter(string rangeVariableName, Dictionary<string, object> properties, RangeSelectorControl_Enum rangeSelectorControl, string description, string rangeListVariableName, string rangeFilterListUCControlName, KBModel model)
		{
			switch (rangeSelectorControl)
			{
				// Only the combo branch uses description and properties. The list branch ignores
				// both.
				case RangeSelectorControl_Enum.Combo:
					return WebLayoutHelper.Variable(rangeVariableName, null, description, null, properties);

				case RangeSelectorControl_Enum.List:
					return GetRangeListUserControl(rangeVariableName, rangeListVariableName, rangeFilterListUCControlName, model);

				// The message is fixed text and does not include the filter description.
				default:
					throw new NotImplementedException("Range Selector Control not supported");
			}
		}

		/// <summary>
		/// Builds the combined layout: a main section whose first item is the selector, then in
		/// list mode an "other" text block item, then a manual definition table with From, an
		/// optional separator and To. Combo mode hides field labels and shows a separator. List
		/// mode instead wraps each field with its label in a container section.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormForCombinedRangeFilter(string rangeFilterMainTable, string rangeManualDefinitionTable, string rangeSeparatorControlName, string rangeSelectorVariable, string rangeFromVariable, string rangeToVariable,
			Dictionary<string, object> rangeVariableProperties, RangeSelectorControl_Enum rangeSelectorControl, string mainTableClassForDetailedFilter, string rangeSeparatorClass, string rangeSeparatorText, 
			string rangeListVariableName, string rangeListControlName, KBModel model, string rangeFilterOtherTextblock, string rangeManualDefinitionOptionText, string rangeFilterManualDefinitionTableClass,
			string dateRangeFromContainer, string dateRangeToContainer)
		{
			// The selector combo gets its own unlabeled properties, separate from the From/To
			// properties.
			Dictionary<string, object> rangeSelectorVariableProperties = new Dictionary<string, object>();
			rangeSelectorVariableProperties["labelPosition"] = "None";

			StringBuilder sb = new StringBuilder();

			// The main table class depends on the control: the caller's class for Combo, and the
			// fixed list filter class for any other value.
			sb.Append(WebLayoutHelper.BeginSection(rangeFilterMainTable, (rangeSelectorControl == RangeSelectorControl_Enum.Combo) ? mainTableClassForDetailedFilter : "K2BT_SemanticRangeListFilter"));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// Any control other than Combo renders the list viewer here, even though later checks
			// test for List explicitly.
			if (rangeSelectorControl == RangeSelectorControl_Enum.Combo)
			{
				sb.Append(WebLayoutHelper.Variable(rangeSelectorVariable, null, null, null, rangeSelectorVariableProperties));
			}
			else
			{
				sb.Append(GetRangeListUserControl(rangeSelectorVariable, rangeListVariableName, rangeListControlName, model));
			}
			sb.Append(WebLayoutHelper.EndSectionItem());

			// The "other" text block shows the manual option text. Its class is the one the update
			// sub's list branches toggle.
			if (rangeSelectorControl == RangeSelectorControl_Enum.List)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock(rangeFilterOtherTextblock, "K2BT_RangeFilterListManual", rangeManualDefinitionOptionText));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// K2BT_DRFMDT is always present on the manual table. The second class is the caller's
			// for Combo and a fixed one otherwise.
			CssClasses manualDefinitionTableClass = new CssClasses("K2BT_DRFMDT");
			manualDefinitionTableClass.AddClass((rangeSelectorControl == RangeSelectorControl_Enum.Combo) ? rangeFilterManualDefinitionTableClass : "K2BT_SemanticRangeManualFilter");
			sb.Append(WebLayoutHelper.BeginSection(rangeManualDefinitionTable, manualDefinitionTableClass.GetValueForWebFormProperty()));

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// In list mode the From field is wrapped in its own container section so its label
			// sits with it. AppendLine is used for these wrapper calls, unlike the surrounding
			// Append calls.
			if (rangeSelectorControl == RangeSelectorControl_Enum.List)
			{
				// Create a container around the From field and label
				sb.AppendLine(WebLayoutHelper.BeginSection(dateRangeFromContainer, "LanviRaTable_TopAttributeContainer K2BT_NGA"));
				sb.AppendLine(WebLayoutHelper.BeginSectionItem());
			}
			else
			{
				// This writes into the caller's dictionary, so labelPosition "None" persists in
				// rangeVariableProperties after the call returns.
				rangeVariableProperties["labelPosition"] = "None";
			}
			// Each field gets a copy of the properties, so From and To do not share one dictionary
			// instance.
			sb.Append(WebLayoutHelper.Variable(rangeFromVariable, null, "K2BT_From", null, new Dictionary<string, object>(rangeVariableProperties)));
			if (rangeSelectorControl == RangeSelectorControl_Enum.List)
			{
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
			}
			sb.Append(WebLayoutHelper.EndSectionItem());

			// The separator text block appears only for Combo. The list layout relies on the field
			// labels instead.
			if (rangeSelectorControl == RangeSelectorControl_Enum.Combo)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.TextBlock(rangeSeparatorControlName, rangeSeparatorClass, rangeSeparatorText));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			// The To field mirrors the From field: a container in list mode, no label otherwise.
			sb.Append(WebLayoutHelper.BeginSectionItem());
			if (rangeSelectorControl == RangeSelectorControl_Enum.List)
			{
				// Create a container around the To field and label
				sb.AppendLine(WebLayoutHelper.BeginSection(dateRangeToContainer, "LanviRaTable_TopAttributeContainer K2BT_NGA"));
				sb.AppendLine(WebLayoutHelper.BeginSectionItem());
			}
			else
			{
				rangeVariableProperties["labelPosition"] = "None";
			}
			sb.Append(WebLayoutHelper.Variable(rangeToVariable, null, "K2BT_To", null, new Dictionary<string, object>(rangeVariableProperties)));
			if (rangeSelectorControl == RangeSelectorControl_Enum.List)
			{
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
			}
			sb.Append(WebLayoutHelper.EndSectionItem());

			// These three calls close the manual table section, its item and the main section,
			// balancing the Begin calls above.
			sb.Append(WebLayoutHelper.EndSection());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Lays out the From and To fields of a manual range. In Column display each field is
		/// wrapped in a container section with its label. Any other display hides labels. Only
		/// DetailedFiltersSection adds a separator text block and uses the caller's main table
		/// class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormForManualRangeFilter(string rangeFilterMainTable, string rangeSeparatorControlName, string rangeFromVariable, string rangeToVariable, Dictionary<string, object> variableProperties, FilterDisplayIn_Enum displayInValue,
			string dateRangeFromContainer, string dateRangeToContainer, string mainTableClassForDetailedFilter, string dateRangeSeparatorClass, string dateRangeSeparatorText)
		{
			// This mutates the caller's dictionary. For numeric filters that is the properties
			// dictionary passed into GetAbstractWebFormForNumericRangeFilter.
			if (displayInValue != FilterDisplayIn_Enum.Column)
			{
				variableProperties["labelPosition"] = "None";
			}

			StringBuilder sb = new StringBuilder();
			// Displays other than DetailedFiltersSection, including Column, use the fixed list
			// filter class on the main table.
			sb.Append(WebLayoutHelper.BeginSection(rangeFilterMainTable, ((displayInValue == FilterDisplayIn_Enum.DetailedFiltersSection) ? mainTableClassForDetailedFilter : "K2BT_SemanticRangeListFilter")));

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The Column wrapper sections are balanced by the End calls after the Variable call.
			// Removing one side breaks the nesting.
			if (displayInValue == FilterDisplayIn_Enum.Column)
			{
				// Create a container around the From field and label
				sb.AppendLine(WebLayoutHelper.BeginSection(dateRangeFromContainer, "LanviRaTable_TopAttributeContainer K2BT_NGA"));
				sb.AppendLine(WebLayoutHelper.BeginSectionItem());
			}
			sb.Append(WebLayoutHelper.Variable(rangeFromVariable, null, "K2BT_From", null, new Dictionary<string, object>(variableProperties)));
			if(displayInValue == FilterDisplayIn_Enum.Column)
			{
				// Close the Attribute Container that wraps the From field
				sb.AppendLine(WebLayoutHelper.EndSectionItem());
				sb.AppendLine(WebLayoutHelper.EndSection());
			}
			sb.Append(WebLayoutHelper.EndSectionItem());

			// A separator only makes sense when the fields sit side by side, so it is emitted only
			// for DetailedFiltersSection.
			if (displayInValue == FilterDisplayIn_Enum.DetailedFiltersSection)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.TextBlock(rangeSeparatorControlName, dateRangeSeparatorClass, dateRangeSeparatorText));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			// Same wrapping rule as for From, keyed on Column display.
			sb.Append(WebLayoutHelper.BeginSectionItem());
			if (displayInValue == FilterDisplayIn_Enum.Column)
			{
				// Create a container around the To field and label
				sb.AppendLine(WebLayoutHelper.BeginSection(dateRangeToContainer, "LanviRaTable_TopAttributeContainer K2BT_NGA"));
				sb.AppendLine(WebLayoutHelper.BeginSectionItem());
			}
			sb.Append(WebLayoutHelper.Variable(rangeToVariable, null, "K2BT_To", null, new Dictionary<string, object>(variableProperties)));
			if (displayInValue == FilterDisplayIn_Enum.Column)
			{
				// Close the Attribute Container that wraps the To field
				sb.AppendLine(WebLayoutHelper.EndSectionItem());
				sb.AppendLine(WebLayoutHelper.EndSection());
			}
			sb.Append(WebLayoutHelper.EndSectionItem());

			// Only one section is opened at the top of this layout, so one EndSection closes it.
			sb.Append(WebLayoutHelper.EndSection());
			return sb.ToString();
		}

		/// <summary>
		/// Appends a title section with two items: a label text block with empty text, and an
		/// expand text block showing expandCaption. The expand class always gets K2BT_MFCDA added
		/// through UniqueWordList.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void MultipleComboTitleAbstractForm(string sectionId, string sectionClass, string labelId, string labelClass, string expandId, string expandClass, 
			string expandCaption, Dictionary<string, object> labelProperties, Dictionary <string, object> expandProperties, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginSection(sectionId, sectionClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
            sb.Append(WebLayoutHelper.TextBlock(labelId, labelClass, "", labelProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// expandClass is the starting value, so a null or empty class leaves just the added
			// word.
			UniqueWordList textBlockExpandClass = new UniqueWordList(expandClass);
			textBlockExpandClass.AddUniqueWord("K2BT_MFCDA");
            sb.Append(WebLayoutHelper.TextBlock(expandId, textBlockExpandClass.Value, expandCaption, expandProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
		}

		#region AbstractWebFormForTagsCollectionFilter

		/// <summary>
		/// Control names, classes and properties for one tags collection filter, passed by value
		/// into the layout methods. Classes and properties may be null where WebLayoutHelper
		/// accepts them.
		/// </summary>
		public struct TagsCollectionAbstractFormData
        {
			public string containerId;
			public string containerClass;
			public string gridContainerId;
			public string gridContainerClall;
			public string gridId;
			public string gridClass;
			public Dictionary<string, object> gridProperties;
			public string responsiveTableId;
			public string responsiveTableClass;
			public string tagsCollectionId;
			public string tagsCollectionClass;
			public string tagsSelectedId;
			public string tagsSelectedClass;
			public string descVariableId;
            public string descVariableClass;
            public Dictionary<string, object> descVariableProperties;
			public string valueVariableId;
			public string valueVariableClass;
			public Dictionary<string, object> valueVariableProperties;
			public string itemsToSelectId;
			public string itemsToSelectClass;
			public string actualVariableId;
			public string actualVariableClass;
			public Dictionary<string, object> actualVariableProperties;
			public string removeItemId;
			/// <summary>
			/// When null, the remove action is rendered as a button. Otherwise it is rendered as an
			/// image bound to this object.
			/// </summary>
			public KBObjectReference removeItemImage;
			public string removeItemClass;
			public string removeItemCaption;
			public string removeItemAlternateText;
            public string removeItemEventName;
			public string addItemId;
			public KBObjectReference addItemImage;
			public string addItemClass;
			public string addItemCaption;
			public string addItemAlternateText;
			public string addItemTooltip;
			public string addItemEventName;
		}

		/// <summary>
		/// Returns the tags collection layout as a standalone string by running the append method
		/// on a new builder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormTagsCollectionFilter(TagsCollectionAbstractFormData data)
		{
			var sb = new StringBuilder();
			AppendTagsCollectionAbstractForm(data, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Builds a section holding a grid whose single responsive-table cell contains the tags
		/// collection section. Its first item holds the selected-tag row (remove action,
		/// description variable, value variable). Its second item holds the items-to-select row
		/// (actual variable, add action). The End calls close these in exact reverse order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AppendTagsCollectionAbstractForm(TagsCollectionAbstractFormData data, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginSection(data.containerId, data.containerClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The grid is passed data.gridProperties, while its empty-string arguments stay fixed.
			sb.Append(WebLayoutHelper.BeginGrid(data.gridId, data.gridClass, null, "", "", data.gridProperties));

			// The responsive table gives one row and one cell per grid row, so each selected tag
			// repeats this inner structure.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, data.responsiveTableId, data.responsiveTableClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.BeginSection(data.tagsCollectionId, data.tagsCollectionClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());

			// Selected-tag section: the remove action comes first, before the description and
			// value variables.
			sb.Append(WebLayoutHelper.BeginSection(data.tagsSelectedId, data.tagsSelectedClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The remove action receives removeItemAlternateText for both the alternate text and
			// the tooltip arguments.
			AppendActionAbstractWebForm(sb, data.removeItemId, data.removeItemImage, data.removeItemClass, data.removeItemCaption, data.removeItemAlternateText, data.removeItemAlternateText, data.removeItemEventName);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The description variable is given an empty string where the value variable below
			// gets null.
			sb.Append(WebLayoutHelper.Variable(data.descVariableId, data.descVariableClass, "", null, data.descVariableProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.Variable(data.valueVariableId, data.valueVariableClass, null, null, data.valueVariableProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());

			// Items-to-select section: the variable that picks a new item, followed by the add
			// action.
			sb.Append(WebLayoutHelper.BeginSection(data.itemsToSelectId, data.itemsToSelectClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.Variable(data.actualVariableId, data.actualVariableClass, null, null, data.actualVariableProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The add action receives its own tooltip, unlike the remove action above.
			AppendActionAbstractWebForm(sb, data.addItemId, data.addItemImage, data.addItemClass, data.addItemCaption, data.addItemAlternateText, data.addItemTooltip, data.addItemEventName);
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			// These close the cell, row, responsive table, grid, section item and container
			// section, in the reverse of their opening order.
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());

			sb.Append(WebLayoutHelper.EndGrid());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());
		}

		/// <summary>
		/// Renders an action as a button when no image is given, or as an image otherwise. Caption
		/// applies only to the button. Alternate text, tooltip and event go into image properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AppendActionAbstractWebForm(StringBuilder sb, string actionControl, KBObjectReference actionImage, string actionClass, string actionCaption,
			string actionAlternateText, string actionTooltip, string eventName)
		{
			// A null image selects the button. The button always receives eventName, even when it
			// is empty.
			if (actionImage == null)
			{
				sb.Append(WebLayoutHelper.Button(actionControl, actionClass, actionCaption, eventName));
			}
			else
			{
				// The image keys "alt" and "title" are always set, even to null, so the helper
				// receives both entries.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = actionAlternateText;
				properties["title"] = actionTooltip;
				// The event is attached to the image only when a name is present, so an image
				// without an event is not wired to any event.
				if (!String.IsNullOrEmpty(eventName))
				{
					properties["eventGX"] = eventName;
				}
				// The image is referenced through its entity key converted to a string.
				sb.Append(WebLayoutHelper.Image(actionControl, actionClass, actionImage.EntityKey.ToString(), properties));
			}
		}
		#endregion
		#region Multiple Combo/List Abstract Form

		/// <summary>
		/// Settings shared by the multiple combo and multiple list layouts: classes, control names,
		/// bound variables, feature flags and action and event names.
		/// </summary>
		public struct MultipleComboFilterData
		{
			public string ComboGridClass;
			public string ComboLabelItemToSelectClass;
			public string ComboTableItemsToSelectContainerClass;
			public string ComboListFilterVariableClass;
			public string GenerateClearSelectionActionClass;
			public string ComboTableListContainerClass;
			public string ComboMainTableClass;
			public string ComboTableContainerClass;
			public string ComboTitleClass;
			public string ComboTableFilterTitleClass;

			public string ComboMainTableControlName;
			public string ComboGridControlName;
			public string ComboTableListContainerControlName;
			public string ComboTableContainerControlName;
			public string ComboActionClearListControlName;
			public string ComboLabelItemToSelectControlName;
			public string ComboTableItemsToSelectContainerControlName;
			public string ComboTableFilterTitleControlName;
			public string ComboValuesLabelControlName;
			public string ComboExpandLabelControlName;
			public string itemContainerControlName;

			public string ComboSelectedItemVariable;
			public string variableName;
			public string ComboListFilterVariable;
			/// <summary>
			/// isMultipleCombo and isMultipleList choose the grid's base class. If both are true,
			/// isMultipleCombo takes priority.
			/// </summary>
			public bool isMultipleCombo;
			public bool isMultipleList;
			public bool shouldGenerateMultipleComboSearchInList;
			public bool FiltersComboGenerateClearSelectionAction;
			public KBObjectReference FiltersGenerateClearSelectionActionImage;

			public string ComboGenerateClearSelectionActionCaption;
			public string GenerateClearSelectionActionAlternateText;
			public string GenerateClearSelectionActionTooltip;
			public string ComboSearchInListInviteMessage;
			public string ComboExpandLabelCaption;

			public string ToggleListEventName;
			public string ClearListActionEventName;
		}

		/// <summary>
		/// The multiple list layout is just the list section, with no title row.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormMultipleListFilter(MultipleComboFilterData filterData)
		{
			var sb = new StringBuilder();
			GenerateMultipleComboFilterListAbstractForm(sb, filterData);
			return sb.ToString();
		}

		/// <summary>
		/// The multiple combo layout places the title row above the same list section used by the
		/// multiple list layout, inside a responsive table.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetAbstractWebFormMultipleComboFilter(MultipleComboFilterData filterData)
		{
			var sb = new StringBuilder();

			sb.Append(WebLayoutHelper.BeginSection(filterData.ComboMainTableControlName, filterData.ComboMainTableClass));
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// ControlBeautify_ParentCollapsableTable is always appended to the container class. A
			// null class gives " ControlBeautify_ParentCollapsableTable".
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, filterData.ComboTableContainerControlName, filterData.ComboTableContainerClass + " ControlBeautify_ParentCollapsableTable"));
			sb.Append(WebLayoutHelper.BeginTableRow());

			// First row: the title text blocks that raise the toggle event.
			sb.Append(WebLayoutHelper.BeginTableCell());
			GenerateMultipleComboFilterTitleAbstractForm(sb, filterData);
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.BeginTableRow());

			// Second row: the search box, clear action and item grid.
			sb.Append(WebLayoutHelper.BeginTableCell());
			GenerateMultipleComboFilterListAbstractForm(sb, filterData);
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndSectionItem());
			sb.Append(WebLayoutHelper.EndSection());

			return sb.ToString();
		}

		/// <summary>
		/// Builds the list container section with up to three items in fixed order: an optional
		/// search variable, an optional clear action and then the item grid, which is always
		/// present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void GenerateMultipleComboFilterListAbstractForm(StringBuilder sb, MultipleComboFilterData filterData)
		{
			sb.Append(WebLayoutHelper.BeginSection(filterData.ComboTableListContainerControlName, filterData.ComboTableListContainerClass));

			// The search variable is unlabeled and gets edit control properties, plus an invite
			// message when one is set.
			if (filterData.shouldGenerateMultipleComboSearchInList)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());

				var properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";
				// SetEditControlInfo uses Add, so it must run on a dictionary that does not yet
				// contain its keys. Otherwise Add throws ArgumentException.
				SetEditControlInfo(properties);
				// inviteMessage is set after the edit control keys and only for a non-empty
				// message.
				if (!String.IsNullOrEmpty(filterData.ComboSearchInListInviteMessage))
				{
					properties["inviteMessage"] = filterData.ComboSearchInListInviteMessage;
				}

				sb.Append(WebLayoutHelper.Variable(filterData.ComboListFilterVariable, filterData.ComboListFilterVariableClass, null, null, properties));
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			// The clear action appears between the search box and the grid only when enabled.
			if (filterData.FiltersComboGenerateClearSelectionAction)
			{
				sb.Append(WebLayoutHelper.BeginSectionItem());
				AppendAbstractClearAction(sb, filterData);
				sb.Append(WebLayoutHelper.EndSectionItem());
			}

			// The grid item is unconditional, so even a list with neither option has one item.
			sb.Append(WebLayoutHelper.BeginSectionItem());
			AppendMultipleComboOrListGrid(sb, filterData);
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());
		}

		/// <summary>
		/// Builds the title section. Both the values label and the expand text block raise
		/// ToggleListEventName, and both use ComboTitleClass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void GenerateMultipleComboFilterTitleAbstractForm(StringBuilder sb, MultipleComboFilterData filterData)
		{
			// The label only carries the event.
			Dictionary<string, object> labelProperties = new Dictionary<string, object>()
			{
				{"Event", filterData.ToggleListEventName}
			};
			// The expand text block also sets GxFormat to 1.
			Dictionary<string, object> expandProperties = new Dictionary<string, object>()
			{
				{"GxFormat", 1},
				{"Event", filterData.ToggleListEventName}
			};
			// ComboTitleClass is passed as both the label class and the expand base class.
			// MultipleComboTitleAbstractForm then adds its own word to the expand class.
			MultipleComboTitleAbstractForm(filterData.ComboTableFilterTitleControlName, filterData.ComboTableFilterTitleClass, filterData.ComboValuesLabelControlName,
				filterData.ComboTitleClass, filterData.ComboExpandLabelControlName, filterData.ComboTitleClass, filterData.ComboExpandLabelCaption, labelProperties, expandProperties, sb);
		}

		/// <summary>
		/// Builds the item grid. Each row holds a section with the selected-item variable labeled
		/// on the left, the value variable with no label and values input, and a text block for the
		/// item label.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AppendMultipleComboOrListGrid(StringBuilder sb, MultipleComboFilterData filterData)
		{
			var properties = new Dictionary<string, object>();
			properties["labelPosition"] = "Left";

			// Combines the base class with ComboGridClass. When neither flag is set the base is
			// null, so with ComboGridClass "X" the result is " X".
			string gridClass = GetMultipleFilterGridBaseClass(filterData) + " " + filterData.ComboGridClass;
			sb.Append(WebLayoutHelper.BeginGrid(filterData.ComboGridControlName, gridClass, null, "", ""));

			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, filterData.ComboTableItemsToSelectContainerControlName, filterData.ComboTableItemsToSelectContainerClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// Each item's controls are grouped in a section with the fixed class
			// K2BT_MultipleFilterItem.
			sb.Append(WebLayoutHelper.BeginSection(filterData.itemContainerControlName, "K2BT_MultipleFilterItem"));

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The selected-item variable uses the properties dictionary with labelPosition "Left".
			sb.Append(WebLayoutHelper.Variable(filterData.ComboSelectedItemVariable, null, null, null, properties));
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.BeginSectionItem());
			// The value variable gets its own dictionary: no label and InputType set to the Values
			// option of ATT.InputType_Enum.
			var variableProperties = new Dictionary<string, object>();
			variableProperties.Add("labelPosition", "None");
			variableProperties.Add("InputType", ATT.InputType_Enum.Values);
			sb.Append(WebLayoutHelper.Variable(filterData.variableName, null, null, null, variableProperties));
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(filterData.ComboLabelItemToSelectControlName, filterData.ComboLabelItemToSelectClass, ""));
			sb.Append(WebLayoutHelper.EndSectionItem());

			sb.Append(WebLayoutHelper.EndSection());

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndGrid());
		}

		/// <summary>
		/// Returns the base grid class for the multiple filter. The combo flag is checked before
		/// the list flag, and null is returned when neither is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetMultipleFilterGridBaseClass(MultipleComboFilterData filterData)
		{
			if (filterData.isMultipleCombo)
			{
				return "K2BT_MFCL";
			}
			else if (filterData.isMultipleList)
			{
				return "K2BT_MFLG";
			}
			else
			{
				// Null is concatenated as an empty string by the caller, leaving a leading space.
				return null;
			}
		}

		/// <summary>
		/// Renders the clear action through the shared action renderer, so it becomes a button when
		/// no image is set and an image otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AppendAbstractClearAction(StringBuilder sb, MultipleComboFilterData filterData)
		{
			AppendActionAbstractWebForm(sb, filterData.ComboActionClearListControlName, filterData.FiltersGenerateClearSelectionActionImage, filterData.GenerateClearSelectionActionClass,
				filterData.ComboGenerateClearSelectionActionCaption, filterData.GenerateClearSelectionActionAlternateText, filterData.GenerateClearSelectionActionTooltip, filterData.ClearListActionEventName);
		}

		/// <summary>
		/// Adds fixed edit control settings for the search variable. Add is used, so calling it
		/// twice on one dictionary, or on one that already holds these keys, throws
		/// ArgumentException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SetEditControlInfo(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", 2);
			properties.Add("EditAutocomplete", 0);
			properties.Add("InputType", 0);
		}
		#endregion
	}
}
