/*
 * Writes generated event and subroutine source text into a caller-supplied StringBuilder for
 * extended list-style user controls (combo, list box, toggle, suggest) and a few other controls.
 * The main path is AppendSetValuesSubroutine. It picks a loader by data source (attributes, data
 * provider or enumerated domain), and each loader fills a values collection item by item before
 * handing it to the control's SetValues. Separate helpers write modal "create item" handling,
 * control initialization lines and collection user-control markup.
 * GetExtendedControlValuesVariableDefinitions yields the variables the generated text refers to,
 * so callers must pass it the same variable names they pass to the code writers. No state is kept
 * between calls; output order is the call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.Helpers
{
	/// <summary>
	/// Stateless holder of name constants and code writers. Every writer only appends lines to the
	/// StringBuilder it receives, so the caller controls where the text lands and what encloses it.
	/// </summary>
	public static class LanviRaExtendedControlsHelper
	{
		/// <summary>
		/// Procedure names referenced by generated code. The add-range name also appears as a
		/// literal in the Suggest data provider filtering loop, so renaming it means changing both
		/// places.
		/// </summary>
		public static class ProcedureNames
		{
			public const string GetColorDescriptionProcedureName = "LanviRa.ControlTypes.ColorOptionPicker.GetColorDescription";
			public const string GetDescriptionFromValueProcedureName = "K2BT_GetValueFromExtendedControlValuesSDT";
			public const string GetDescriptionCollectionFromValueCollectionProcedureName = "K2BT_GetCollectionDescriptionsFromExtendedControlValuesSDT";
			public const string K2BT_ExtendedControlValuesAddRange = "K2BT_ExtendedControlValuesAddRange";
		}
		/// <summary>
		/// Structure and field names for the values collection. The "value" and "description"
		/// fields match the members assigned in the generated loaders. The values structure name is
		/// also written as a literal in DataProviderOutputIsExtendedControlSDT and
		/// GetExtendedControlValuesVariableDefinitions.
		/// </summary>
		public static class SDTNames
		{
			public const string ValuesSDTName = "K2BT_ExtendedControlValues";
			public const string ValuesSDTCollectionItemName = "Item";
			public const string DescriptionField = "description";
			public const string ValueField = "value";
			public const string ImageRegionsDefinitionSDTName = "K2BT_ImageRegionsDefinition";
			public const string ColorOptionPickerSDTName = "LanviRa.ControlTypes.ColorOptionPicker.ColorOptions";
			public const string K2BDatetimeRangeSet = "K2BDatetimeRangeSet";
		}

		/// <summary>
		/// User control type names, plus the property, method and event keys those controls accept.
		/// The collection names are what AppendCollectionVariableWebForm selects per control type,
		/// and the property names become keys of the dictionary passed to
		/// WebLayoutHelper.UserControl.
		/// </summary>
		public static class UserControlConstants
		{
			public const string K2BExtendedComboUCDescription = "Dynamic Combo Box LanviRa (UC 1.0)";
			public const string K2BToggleBarUCDescription = "Toggle Bar LanviRa (UC 1.0)";
			public const string K2BSuggestUCDescription = "Suggest LanviRa (UC 1.0)";
			public const string K2BExtendedComboCollection = "K2BExtendedComboCollection";
			public const string K2BToggleCollection = "K2BToggleBarCollection";
			public const string K2BImageRegionSelectorCollection = "K2BImageRegionSelectorCollection";
			public const string SuggestLanviRaCollection = "K2BExtendedSuggestCollection";
			public const string K2BColorOptionPicker = "K2BColorOptionPicker";
			public const string K2BColorOptionPickerCollection = "K2BColorOptionPickerCollection";

			public const string IncludeSearchProperty = "IncludeSearch";
			public const string EnableAddItemProperty = "EnableAddItem";
			public const string IncludeEmptyItemProperty = "IncludeEmptyItem";
			public const string EmptyItemTextProperty = "EmptyItemText";
			public const string NoResultsFoundTextProperty = "NoResultsFoundText";
			public const string SearchFieldPlaceHolder = "SearchFieldPlaceholder";
			public const string AddItemCaption = "AddItemCaption";
			public const string EnableClearSelectionAction = "EnableClearSelectionAction";
			public const string ClearSelectionActionCaption = "ClearSelectionActionCaption";
			public const string EnableSelectAllAction = "EnableSelectAllAction";
			public const string SelectAllActionCaption = "SelectAllActionCaption";
			public const string SuggestMaxItems = "SuggestMaxItems";
			public const string ToggleStyle = "ToggleStyle";
			public const string CreateItemEvent = "CreateItem";
			/// <summary>
			/// The two older event names that MigrationHelper.MigrateOldEventNames rewrites to
			/// ControlValueChanged in existing event code.
			/// </summary>
			public const string ComboboxValueChangedEvent = "ComboboxValueChanged";
			public const string ToggleValueChanged = "ToggleValueChanged";
			public const string SeekSuggestValues = "SeekSuggestValues";
			public const string SuggestPrefix = "Prefix";
			public const string Enabled = "Enabled";

			public const string K2BMaskedInputUCDescription = "Masked Input LanviRa (UC 1.0)";
			public const string FCKHtmlEditor = "FCK Html Editor";
			public const string SplitDatepickerLanviRa = "Split Date Picker (UC 1.0)";
			public const string K2BNumericInputUCDescription = "Numeric Input LanviRa (UC 1.0)";
			public const string K2BImageRegionSelectorUCDescription = "K2BImageRegionSelector";
			public const string NumericSliderUCDescription = "Numeric Slider LanviRa (UC 1.0)";
			public const string EditLanviRaCollection = "K2BEditCollection";
			public const string K2BPhoneInput = "K2BPhoneInput";

			public static class NumericInputProperties
			{
				public const string AttributeClass = "Class";
				public const string DecimalSeparatorInputProperty = "DecimalSeparatorInput";
				public const string IntegerDigitsProperty = "Integers";
				public const string DecimalDigitsProperty = "Decimals";
				public const string ThousandsSeparatorProperty = "ThousandsSeparator";
				public const string SignedProperty = "Signed";
				public const string PrefixProperty = "Prefix";
				public const string LeftFillProperty = "LeftFill";
				public const string LeftFillProperty_Zero = "Zero";
				public const string LeftFillProperty_Blank = "Blank";
			}

			/// <summary>
			/// AppendCollectionVariableWebForm uses this key for both the color option picker and
			/// the image region selector. The text is the same as
			/// ImageRegionSelectorProperties.MaxSelectionSize.
			/// </summary>
			public static class ColorOptionPickerProperties
			{
				public const string MaxSelectionSize = "MaxSelectionSize";
			}

			/// <summary>
			/// Method name written by AppendColorOptionPickerInitialization, which passes the data
			/// provider result as its argument.
			/// </summary>
			public static class ColorOptionPickerMethods
			{
				public const string SetOptions = "SetOptions";
			}

			public static class EnhancedDynamicComboProperties
			{
				public const string ShowSelectionAsTags = "ShowSelectionAsTags";
				public const string HeaderMaxVisibleItems = "HeaderMaxVisibleItems";
				public const string DisplayAsList = "DisplayAsList";
			}

			/// <summary>
			/// Method name written by AppendImageRegionSelectorInitialization.
			/// </summary>
			public static class ImageRegionSelectorMethods
			{
				public const string SetImageDefinition = "SetImageDefinition";
			}

			public static class ImageRegionSelectorProperties
			{
				public const string MaxSelectionSize = "MaxSelectionSize";
			}

			public static class FCKEditorProperties
			{
				public const string FCKEditorWidth = "Width";
				public const string FCKEditorHeight = "Height";
				public const string FCKEditorToolbar = "Toolbar";
				public const string FCKEditorToolbarCanCollapse = "ToolbarCanCollapse";
				public const string FCKEditorToolbarExpanded = "ToolbarExpanded";
			}

			public static class EditLanviRaCollectionProperties
			{
				public const string Class = "Class";
				public const string Datatype = "Datatype";
				public const string Datatype_Numeric = "NUMERIC";
				public const string Datatype_Char = "CHAR";
				public const string Length = "Length";
				public const string Integers = "Integers";
				public const string Decimals = "Decimals";
				public const string InviteMessage = "InviteMessage";
			}

			public static class MaskedInputProperties
			{
				public const string AttributeClass = "Class";
				public const string Mask = "Mask";
				public const string IsNumericMask = "IsNumericMask";
				public const string OutputValue = "OutputValue";
				public const string Casing = "Casing";
			}

			public static class K2BPhoneInputProperties
			{
				public const string NationalMode = "NationalMode";
				public const string AutoPlaceholder = "AutoPlaceholder";
				public const string PlaceholderNumberType = "PlaceholderNumberType";
			}

			public static class NumericSliderProperties
			{
				public const string NumberVisible = "NumberVisible";
				public const string NumberReadonly = "NumberReadonly";
				public const string NumberClass = "NumberClass";
			}

			/// <summary>
			/// These match the SetMin, SetMax and SetStep calls AppendNumericSliderInitialization
			/// writes as literals, in that order.
			/// </summary>
			public static class NumericSliderMethod
			{
				public const string SetMin = "SetMin";
				public const string SetMax = "SetMax";
				public const string SetStep = "SetStep";
			}

			/// <summary>
			/// AppendSplitDatepickerInitialization writes MinimumDate, MaximumDate, StartHour,
			/// EndHour and MinuteStep assignments as literals with the same text as these
			/// constants.
			/// </summary>
			public static class SplitDatepickerProperties
			{
				public const string MinimumDate = "MinimumDate";
				public const string MaximumDate = "MaximumDate";
				public const string ShowMonthAs = "ShowMonthAs";
				public const string FieldControlType = "FieldControlType";
				public const string DayInviteMessage = "DayInviteMessage";
				public const string MonthInviteMessage = "MonthInviteMessage";
				public const string YearInviteMessage = "YearInviteMessage";
				public const string HourInviteMessage = "HourInviteMessage";
				public const string MinuteInviteMessage = "MinuteInviteMessage";
				public const string FieldOrder = "FieldOrder";
				public const string ShowTimePart = "ShowTimePart";
				public const string HourFormat = "HourFormat";
				public const string StartHour = "StartHour";
				public const string EndHour = "EndHour";
				public const string MinuteStep = "MinuteStep";
			}
		}

		/// <summary>
		/// Parameter names a data provider must declare to receive Suggest filtering inputs.
		/// GetDataProviderParametersForSuggestControlType maps them by name. SelectedValues is also
		/// the user control property that binds a collection variable in
		/// AppendCollectionVariableWebForm.
		/// </summary>
		private const string PrefixParameterName = "Prefix";
		private const string SelectedValuesParameterName = "SelectedValues";
		private const string CountParameterName = "Count";

		/// <summary>
		/// Writes one Case branch, so the caller must already have opened the enclosing Do Case and
		/// must close it. Example: origin variable "Origin", value "Ctl1" and component X give
		/// "Case &amp;Origin = !"Ctl1"", then "If &amp;ProgramName = !"X"" around the modal close
		/// code. The branch only acts when the cancelled modal was opened by this control and held
		/// this component.
		/// </summary>
		public static void AppendModalCancelledCode(StringBuilder sb, string programNameVariableName, string createItemOriginVariableName, KBObject newItemComponent, string modalWindowControlName, string webComponentControlName, string createItemOriginValue)
		{
			sb.AppendLine("Case &" + createItemOriginVariableName + " = !\"" + createItemOriginValue + "\"");
			sb.AppendLine("If &" + programNameVariableName + " = !\"" + newItemComponent.QualifiedName + "\"");

			ModalWindowHelper.AppendCloseModalCode(sb, modalWindowControlName, webComponentControlName);

			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Writes the Case branch run when the new-item modal returns. It checks that this control
		/// opened the modal and the component matches, then acts only if at least one key came
		/// back. Only Item(1) of the key collection is used. The modal-close code sits outside the
		/// count check, so the modal closes even when no key was returned.
		/// </summary>
		public static void AppendModalConfirmedCode(StringBuilder sb, LanviRaControlType_Enum controlType, bool isCollection, string programNameVariableName, string primaryKeyCollectionVariableName, string createItemOriginVariableName,
			KBObject newItemComponent, string setValuesSubroutine, string modalWindowControlName, string webComponentControlName, string fieldName, string itemVariableName, string controlName, string createItemOriginValue)
		{
			sb.AppendLine("Case &" + createItemOriginVariableName + " = !\"" + createItemOriginValue + "\"");
			sb.AppendLine("If &" + programNameVariableName + " = !\"" + newItemComponent.QualifiedName + "\"");
			sb.AppendLine("If &" + primaryKeyCollectionVariableName + ".Count > 0");

			// Only a Suggest control bound to a variable (a name starting with "&") gets the new
			// key assigned here. An attribute field is left unchanged. The assignment comes before
			// "Do setValuesSubroutine", so the refreshed list is built with the new value already
			// in the variable.
			if (controlType == LanviRaControlType_Enum.SuggestLanviRa && fieldName.StartsWith("&"))
			{
				if (!isCollection)
				{
					sb.AppendLine(fieldName + ".FromString(&" + primaryKeyCollectionVariableName + ".Item(1).AttributeValue.ToString().Trim())");
				}
				else
				{
					// For a collection the key text is first parsed into the typed item variable
					// and then added, because the collection holds typed items, not strings.
					sb.AppendLine("&" + itemVariableName + ".FromString(&" + primaryKeyCollectionVariableName + ".Item(1).AttributeValue.ToString().Trim())");
					sb.AppendLine(fieldName + ".Add(&" + itemVariableName + ")");
				}
			}

			sb.AppendLine("Do " + setValuesSubroutine);
			// After the list is reloaded, the control is also told the new key text directly, so
			// the newly created item becomes the selection.
			sb.AppendLine(controlName + ".SetValue(&" + primaryKeyCollectionVariableName + ".Item(1).AttributeValue.ToString().Trim())");
			sb.AppendLine("EndIf");

			ModalWindowHelper.AppendCloseModalCode(sb, modalWindowControlName, webComponentControlName);
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Inputs for AppendCreateItemCode. WebComponentParameters is replaced when the component
		/// is a transaction with an EntityServices pattern instance. The contextual default fields
		/// are only read in that case, and only when SetAsContextualDefaultForAttribute is
		/// non-null.
		/// </summary>
		public struct CreateItemCodeParameters
		{
			public string createItemOriginVariableName;
			public string createItemOriginValue;
			public string modalWindowControlName;
			public string modalWebComponentControlName;
			public KBObject WebComponent;
			public string WebComponentParameters;
			public Attribute SetAsContextualDefaultForAttribute;
			public string ContextualValueExpression;
			public string ModalWindowTitle;
		}

		/// <summary>
		/// Writes the code that opens the modal for adding an item. For a transaction with an
		/// EntityServices pattern instance, it first loads the transaction context, marks the
		/// return mode as modal, optionally stores a default value for an attribute, then saves the
		/// context. Get comes first and Set last so the changes are stored before the modal opens.
		/// </summary>
		public static void AppendCreateItemCode(CreateItemCodeParameters createItemCodeParameters, StringBuilder sb)
		{
			string webComponentParameters = createItemCodeParameters.WebComponentParameters;
			if (createItemCodeParameters.WebComponent is Transaction transaction && PatternInstance.Get(createItemCodeParameters.WebComponent, K2BPattern.EntityServices.Guid) != null)
			{
				// Builds arguments from the transaction's first signature, so the caller's
				// parameter string is ignored here. Example: (Mode, Id numeric, Code char) becomes
				// "K2BTrnMode.Insert, 0, !""". First() throws if the transaction has no signature.
				webComponentParameters = string.Join(", ",
					transaction.GetSignatures().First().Parameters.Select(p => p.Name == "Mode" ? "K2BTrnMode.Insert" : p.Object.Type == eDBType.NUMERIC ? "0" : "!\"\"")
				);

				sb.AppendLine("K2BGetTrnContextByName(!\"" + transaction.QualifiedNameString + "\", " + StandardVariables.TrnContext.Name + ")");

				sb.AppendLine(StandardVariables.TrnContext.Name + ".ReturnMode = K2BTrnReturnMode.Modal");

				if (createItemCodeParameters.SetAsContextualDefaultForAttribute != null)
				{
					ContextualDefault.SetAttributeDefaultValueInContext(sb, createItemCodeParameters.SetAsContextualDefaultForAttribute.QualifiedNameString, createItemCodeParameters.ContextualValueExpression); ;
				}

				sb.AppendLine("K2BSetTrnContextByName(!\"" + transaction.QualifiedNameString + "\", " + StandardVariables.TrnContext.Name + ")");
			}

			ModalWindowHelper.AppendOpenModalEventCode(sb, createItemCodeParameters.createItemOriginVariableName, createItemCodeParameters.createItemOriginValue, createItemCodeParameters.modalWindowControlName, createItemCodeParameters.modalWebComponentControlName, createItemCodeParameters.WebComponent, webComponentParameters, createItemCodeParameters.ModalWindowTitle);
		}

		/// <summary>
		/// Nullable input: null matches none of the four types and returns false.
		/// </summary>
		public static bool ControlTypeSupportsExtendedControlSDT(LanviRaControlType_Enum? c)
		{
			return c == LanviRaControlType_Enum.DynamicComboBoxLanviRa
				|| c == LanviRaControlType_Enum.DynamicListBoxLanviRa
				|| c == LanviRaControlType_Enum.ToggleLanviRa
				|| c == LanviRaControlType_Enum.SuggestLanviRa;
		}

		/// <summary>
		/// A null data provider, or one with no OutputSDT reference, yields false because the
		/// null-conditional chain produces null. The check compares the SDT's Name, not its
		/// qualified name.
		/// </summary>
		public static bool DataProviderOutputIsExtendedControlSDT(DataProvider dp)
		{
			return dp?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model).Name == "K2BT_ExtendedControlValues";
		}

		/// <summary>
		/// Requires exactly four parameters in the first signature, and Prefix, SelectedValues and
		/// Count must each be In parameters. The fourth parameter is not checked. A provider with
		/// no signature fails the count test.
		/// </summary>
		public static bool DataProviderHasParametersForSuggestControlType(DataProvider dp)
		{
			if (dp != null)
			{
				return dp.Rules.Signatures?.FirstOrDefault()?.Parameters?.Count() == 4
					&& DataProviderHasInParameter(dp, PrefixParameterName)
					&& DataProviderHasInParameter(dp, SelectedValuesParameterName)
					&& DataProviderHasInParameter(dp, CountParameterName);
			}
			return false;
		}

		/// <summary>
		/// Looks only at the first signature. Missing signatures or parameters give false through
		/// the null-coalescing fallback.
		/// </summary>
		static bool DataProviderHasInParameter(DataProvider dp, string parameter)
		{
			return dp.Rules.Signatures?.FirstOrDefault()?.Parameters?.Any(p => p.Name == parameter && p.Accessor == RuleDefinition.ParameterAccess.In) ?? false;
		}

		/// <summary>
		/// Order is description, value, image, detail, trailing text, and null entries are dropped.
		/// The result feeds the "Defined by" clause of the category loop.
		/// </summary>
		public static IEnumerable<Attribute> GetAttributesForDefinedByClause(Attribute itemDescriptions, Attribute itemValues, Attribute itemImages, Attribute itemDetails, Attribute itemTrailingText)
		{
			return new Attribute[] { itemDescriptions, itemValues, itemImages, itemDetails, itemTrailingText }.Where(a => a != null);
		}

		/// <summary>
		/// Writes a set-values subroutine that reads the item attributes with For Each. For
		/// non-Suggest types with a category attribute, an outer loop creates one category item per
		/// group and the inner loop fills that item's items collection. Suggest adds prefix
		/// filtering, a record limit and, for collections, a second pass that loads selected values
		/// the first pass missed. The Suggest paths use the value and description attribute names
		/// directly, so both must resolve.
		/// </summary>
		public static void GenerateSetValuesSubroutineForDatasourceAttributes(StringBuilder sb, IControlInfoProperties ci, string dynamicComboValues, string dynamicComboCategoryValue, string dynamicComboValue, string attVarControlName,
			string pendingValuesVariableName, bool isCollection)
		{
			// Each reference resolves to null when unset or when it is not an attribute. Later
			// steps skip null attributes, except the Suggest paths noted above.
			Attribute dynamicComboCategory = ci.ItemCategory?.GetKBObject(ci.Model) as Attribute;
			Attribute dynamicComboDescriptions = ci.ItemDescriptions?.GetKBObject(ci.Model) as Attribute;
			Attribute dynamicComboValues_ = ci.ItemValues?.GetKBObject(ci.Model) as Attribute;
			Attribute dynamicComboDetails = ci.ItemDetails?.GetKBObject(ci.Model) as Attribute;
			Attribute dynamicComboImages = ci.ItemImages?.GetKBObject(ci.Model) as Attribute;
			Attribute dynamicComboTrailingText = ci.ItemTrailingText?.GetKBObject(ci.Model) as Attribute;
			IEnumerable<string> dynamicComboConditions = ConditionsHelper.GetConditionList(ci.Conditions?.Data);

			if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				if (!isCollection)
				{
					// For a single-value Suggest control, the two added conditions are mutually
					// exclusive. When the control is empty, records are filtered by prefix. When
					// it holds a value, only the record with that value is loaded. Example:
					// control holding 7 loads just record 7, while an empty control with prefix
					// "ab" loads the matching descriptions.
					dynamicComboConditions = dynamicComboConditions.Append(
						GetSuggestTextSearchCondition(dynamicComboDescriptions, dynamicComboValues_, attVarControlName, ci.FilterOperator, ci.CaseSensitive, false))
						.Append(dynamicComboValues_.Name + " = " + attVarControlName + " When not " + attVarControlName + ".IsEmpty()");
				}
				else
				{
					// For a collection there is no When guard, because the selected values are
					// restored by the second pass further down.
					dynamicComboConditions = dynamicComboConditions.Append(GetSuggestTextSearchCondition(dynamicComboDescriptions, dynamicComboValues_, attVarControlName, ci.FilterOperator, ci.CaseSensitive, true));
				}
			}

			if (isCollection && ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				// Copies the selected values. Each record found in the main loop is removed from
				// the copy, so what remains is the set of selected values that did not match the
				// prefix or were cut off by Count.
				sb.AppendLine("&" + pendingValuesVariableName + " = &" + attVarControlName + ".Clone()");
			}

			// Resets the values collection so a repeated call does not keep items from an earlier
			// run.
			sb.AppendLine("&" + dynamicComboValues + " = new()");

			string itemCollection;

			if (ControlTypeSupportsCategories(ci.ControlType) && dynamicComboCategory != null)
			{
				// Items go into the category item's items member instead of the top-level
				// collection.
				itemCollection = dynamicComboCategoryValue + ".items";

				sb.AppendLine("For Each");
				sb.AppendLine("Order " + dynamicComboCategory.Name);
				sb.AppendLine("Defined by " + string.Join(" ", GetAttributesForDefinedByClause(dynamicComboDescriptions, dynamicComboValues_, dynamicComboImages, dynamicComboDetails, dynamicComboTrailingText).Select(a => a.Name)));

				sb.AppendLine("&" + dynamicComboCategoryValue + " = new()");
				sb.AppendLine("&" + dynamicComboCategoryValue + ".description = " + dynamicComboCategory.Name + ".ToString().Trim()");
			}
			else
			{
				itemCollection = dynamicComboValues;
			}

			sb.AppendLine("For Each");

			if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				// Limits the records read to SuggestMaxItems, which caps the list before the
				// selected values are added back.
				sb.AppendLine(string.Format("Count {0}", ci.SuggestMaxItems));
			}

			// Orders by description only when sorting is requested and a description attribute
			// exists; otherwise the order is whatever the loop produces.
			if (ci.SortDescriptions && dynamicComboDescriptions != null)
			{
				sb.AppendLine("order " + dynamicComboDescriptions.Name);
			}

			ConditionsHelper.AppendConditionsInForEach(sb, dynamicComboConditions);

			AppendLoadControlInfoValueFromAttributes(sb, dynamicComboValue, dynamicComboDescriptions, dynamicComboValues_, dynamicComboDetails, dynamicComboImages, dynamicComboTrailingText, itemCollection);

			if (isCollection && ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				// IndexOf returns a 1-based position, or 0 when the value is absent, so "> 0"
				// means the record is one of the selected values.
				sb.AppendLine("If &" + pendingValuesVariableName + ".IndexOf(" + dynamicComboValues_.Name + ") > 0");
				sb.AppendLine("&" + pendingValuesVariableName + ".Remove(&" + pendingValuesVariableName + ".IndexOf(" + dynamicComboValues_.Name + "))");
				sb.AppendLine("EndIf");
			}

			sb.AppendLine("EndFor");

			// Second pass for collection Suggest. Example: selected {3, 7} and prefix "ab"
			// matching records 1 and 3 leave {7} pending, so this loop loads record 7 and it stays
			// visible as selected.
			if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa & isCollection)
			{

				sb.AppendLine("If &" + pendingValuesVariableName + ".Count > 0");
				sb.AppendLine("For Each");
				sb.AppendLine("Where " + dynamicComboValues_.Name + " in &" + pendingValuesVariableName);
				AppendLoadControlInfoValueFromAttributes(sb, dynamicComboValue, dynamicComboDescriptions, dynamicComboValues_, dynamicComboDetails, dynamicComboImages, dynamicComboTrailingText, itemCollection);
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");
			}

			// Closes the outer category loop after adding the finished group, so each category
			// item holds its own children.
			if (ControlTypeSupportsCategories(ci.ControlType) && dynamicComboCategory != null)
			{
				sb.AppendLine("&" + dynamicComboValues + ".Add(&" + dynamicComboCategoryValue + ")");
				sb.AppendLine("EndFor");
			}

			sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
		}

		/// <summary>
		/// Writes the lines that build one item from the current record and append it to
		/// itemCollection, which is either the top-level list or a category's items. Description
		/// falls back to the value attribute when none is set. Image attributes of image type
		/// contribute their ImageURI, and any other type contributes its text.
		/// </summary>
		private static void AppendLoadControlInfoValueFromAttributes(StringBuilder sb, string dynamicComboValue, Attribute itemDescriptions, Attribute itemValues, Attribute itemDetails, Attribute itemImages, Attribute itemTrailingText, string itemCollection)
		{
			sb.AppendLine("&" + dynamicComboValue + " = new()");

			if (itemValues != null)
			{
				sb.AppendLine("&" + dynamicComboValue + ".value = " + itemValues.Name + ".ToString().Trim()");
			}

			if (itemDescriptions != null)
			{
				sb.AppendLine("&" + dynamicComboValue + ".description = " + itemDescriptions.Name + ".ToString().Trim()");
			}
			else if (itemValues != null)
			{
				sb.AppendLine("&" + dynamicComboValue + ".description = " + itemValues.Name + ".ToString().Trim()");
			}

			if (itemDetails != null)
			{
				sb.AppendLine("&" + dynamicComboValue + ".detail = " + itemDetails.Name + ".ToString().Trim()");
			}

			if (itemTrailingText != null)
			{
				sb.AppendLine("&" + dynamicComboValue + ".trailingText = " + itemTrailingText.Name + ".ToString().Trim()");
			}

			if (itemImages != null)
			{
				if (EDBTypeHelper.IsImageDataType(itemImages.Type))
				{
					sb.AppendLine("&" + dynamicComboValue + ".imageUrl = " + itemImages.Name + ".ImageURI");
				}
				else
				{
					sb.AppendLine("&" + dynamicComboValue + ".imageUrl = " + itemImages.Name + ".ToString().Trim()");
				}
			}

			sb.AppendLine("&" + itemCollection + ".Add(&" + dynamicComboValue + ")");
		}

		/// <summary>
		/// Suggest is the only type shown here that never groups by category.
		/// </summary>
		private static bool ControlTypeSupportsCategories(LanviRaControlType_Enum controlType)
		{
			return controlType != LanviRaControlType_Enum.SuggestLanviRa;
		}

		/// <summary>
		/// Builds a "like" condition on the description attribute against the control's Prefix.
		/// When not case sensitive, both sides are lowercased. Example: description D, control Ctl,
		/// Contains, case insensitive, single value gives "D.ToLower() like !"%" +
		/// Lower(Ctl.Prefix) + !"%" When Ctl.IsEmpty()". StartWith drops the leading wildcard. The
		/// itemValues argument is not used in building the condition.
		/// </summary>
		private static string GetSuggestTextSearchCondition(Attribute itemDescriptions, Attribute itemValues, string attVarControlName, ATT.FilterOperator_Enum filterOperator, bool caseSensitive, bool isCollection)
		{
			string search = itemDescriptions.Name;
			string prefix = attVarControlName + ".Prefix";

			if (!caseSensitive)
			{
				search += ".ToLower()";
				prefix = "Lower(" + prefix + ")";
			}

			// The single-value form is guarded by the control being empty, matching the
			// value-equality condition the caller adds for the non-empty case.
			if (!isCollection)
			{
				if (filterOperator == ATT.FilterOperator_Enum.StartWith)
				{
					return search + " like " + prefix + " + !\"%\" When " + attVarControlName + ".IsEmpty()";
				}
				else
				{
					return search + " like !\"%\" + " + prefix + " + !\"%\" When " + attVarControlName + ".IsEmpty()";
				}
			}
			else
			{
				if (filterOperator == ATT.FilterOperator_Enum.StartWith)
				{
					return search + " like " + prefix + " + !\"%\"";
				}
				else
				{
					return search + " like !\"%\" + " + prefix + " + !\"%\"";
				}
			}
		}

		/// <summary>
		/// Dispatches on the data source. Attributes and Domain each have one writer, and
		/// DataProvider splits on Suggest versus the others. A Domain source whose typed object is
		/// not based on an enumerated domain throws. Any other enum value writes nothing.
		/// </summary>
		public static void AppendSetValuesSubroutine(
			StringBuilder sb
			, KBModel model
			, ControlDataSourceFrom_Enum dataSourceFrom
			, IControlInfoProperties ci
			, string dynamicComboValues
			, string dynamicComboCategoryValue
			, string dynamicComboValue
			, string pendingValuesVariableName
			, string dataProviderOutputItemVariableName
			, string controlName
			, bool isCollection
			, ITypedObject typedObject
			, string domainElementVariableName
			, string collectionItemVariableName
			, string matchCountVariableName
			, string iteratorVariableName
			)
		{
			switch (dataSourceFrom)
			{
				case ControlDataSourceFrom_Enum.Attributes:
					GenerateSetValuesSubroutineForDatasourceAttributes(sb, ci, dynamicComboValues, dynamicComboCategoryValue, dynamicComboValue, controlName, pendingValuesVariableName, isCollection);
					break;
				case ControlDataSourceFrom_Enum.DataProvider:
					if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
					{
						GenerateSetValuesSubroutineForDatasourceDataProviderAndSuggest(sb, ci, isCollection, dynamicComboValues, dynamicComboValue, controlName, dataProviderOutputItemVariableName,
							pendingValuesVariableName, collectionItemVariableName, matchCountVariableName, iteratorVariableName);
					}
					else
					{
						GenerateSetValuesSubroutineForDatasourceDataProvider(sb, ci, dynamicComboValues, dynamicComboValue, controlName, dataProviderOutputItemVariableName, isCollection);
					}
					break;
				case ControlDataSourceFrom_Enum.Domain:
					if (EDBTypeHelper.IsBasedOnEnumeratedDomain(typedObject, out Domain dom))
					{
						GenerateSetValuesSubroutineForDatasourceDomain(sb, dynamicComboValues, dynamicComboValue, controlName, domainElementVariableName, dom, model);
					}
					else
					{
						throw new Exception("Datasource From = Domain is only available when variable is based on an enumerated domain");
					}
					break;
			}
		}

		/// <summary>
		/// Writes Suggest loading from a data provider, with three cases. If the output is the
		/// values structure and the provider takes Prefix, SelectedValues and Count, the provider
		/// does the filtering. If the output is the values structure but that signature is missing,
		/// the generated loop filters the output. For any other output structure,
		/// AppendExtendedControlSDTLoadFromDataprovider maps and filters fields.
		/// </summary>
		private static void GenerateSetValuesSubroutineForDatasourceDataProviderAndSuggest(StringBuilder sb, IControlInfoProperties ci, bool isCollection, string dynamicComboValues, string dynamicComboValue,
			string attVarControlName, string dataProviderOutputItemVariableName, string pendingValuesVariableName, string collectionItemVariableName, string matchCountVariableName, string iteratorVariableName)
		{
			DataProvider dp = ci.DataProvider?.GetKBObject(ci.Model) as DataProvider;

			string parameters = ci.Parameters?.Data;

			// Builds the pending set of selected values. A collection is cloned, and a single
			// value becomes a one-item collection. Filtering removes each selected value once it
			// is kept, so the set tracks selections not yet seen.
			if (isCollection)
			{
				sb.AppendLine("&" + pendingValuesVariableName + " = &" + attVarControlName + ".Clone()");
			}
			else
			{
				sb.AppendLine("&" + pendingValuesVariableName + " = new()");
				sb.AppendLine("&" + pendingValuesVariableName + ".Add(" + attVarControlName + ")");
			}

			if (DataProviderOutputIsExtendedControlSDT(dp))
			{
				if (DataProviderHasParametersForSuggestControlType(dp))
				{
					// Passes the control prefix, the pending collection and SuggestMaxItems to the
					// matching parameters by name.
					string dpParameters = GetDataProviderParametersForSuggestControlType(dp, attVarControlName + ".Prefix", pendingValuesVariableName, ci.SuggestMaxItems.ToString());
					sb.AppendLine("&" + dynamicComboValues + " = " + dp.QualifiedNameString + ".Udp(" + dpParameters + ")");
					sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
				}
				else
				{
					// Parameters come from the control info text as written, trimmed. Null is
					// treated as empty.
					sb.AppendLine("&" + dynamicComboValues + " = " + dp.QualifiedNameString + ".Udp(" + (parameters ?? String.Empty).ToString().Trim() + ")");
					// matchCount is the remaining budget of prefix matches, and the iterator is a
					// 1-based position in the output list.
					sb.AppendLine(string.Format("&{0} = {1}", matchCountVariableName, ci.SuggestMaxItems));
					sb.AppendLine("&" + iteratorVariableName + " = 1");
					// The loop runs until the item list is exhausted, so every item in the
					// provider output is either kept or removed.
					sb.AppendLine("Do While &" + iteratorVariableName + " <= &" + dynamicComboValues + ".Count");
					sb.AppendLine("&" + dynamicComboValue + " = &" + dynamicComboValues + ".Item(&" + iteratorVariableName + ")");
					// An item with children is removed and its children are appended at the end,
					// which flattens groups. The iterator does not advance because the next item
					// has shifted into the current position.
					sb.AppendLine("If &" + dynamicComboValue + ".items.Count <> 0");
					sb.AppendLine("&" + dynamicComboValues + ".Remove(&" + iteratorVariableName + ")");
					sb.AppendLine("K2BT_ExtendedControlValuesAddRange(&" + dynamicComboValues + ", &" + dynamicComboValue + ".items)");
					sb.AppendLine("Else");
					if (isCollection)
					{
						// The item's value text is parsed into the typed collection item so it can
						// be found in the pending collection.
						sb.AppendLine("&" + collectionItemVariableName + ".FromString(&" + dynamicComboValue + ".value)");
					}
					// An item is kept if it is a selected value or its description matches the
					// prefix while budget remains. Example: budget 2, prefix "ab", nothing
					// selected, items abc, abd, abe: the first two are kept and the budget drops
					// to 0, then abe fails "matchCount > 0" and is removed.
					string pendingValueCondition = isCollection ? "&" + pendingValuesVariableName + ".IndexOf(&" + collectionItemVariableName + ") <> 0" : attVarControlName + ".ToString().Trim() = &" + dynamicComboValue + ".value.Trim()";
					string caseSensitiveCast = ci.CaseSensitive ? "" : ".ToLower()";
					string filterCheck = ci.FilterOperator == ATT.FilterOperator_Enum.StartWith ? "StartsWith" : "Contains";
					// The description and the prefix are both lowercased only when not case
					// sensitive. StartWith uses StartsWith, and every other operator uses
					// Contains.
					string prefixMatchCondition = "&" + matchCountVariableName + " > 0 and &" + dynamicComboValue + ".description" + caseSensitiveCast + "." + filterCheck + "(" + (ci.CaseSensitive ? attVarControlName + ".Prefix" : "lower(" + attVarControlName + ".Prefix)") + ")";
					sb.AppendLine("If (" + pendingValueCondition + ") or (" + prefixMatchCondition + ")");
					// Only a kept item advances the iterator. A removed item lets the next one
					// shift into the same position.
					sb.AppendLine("&" + iteratorVariableName + " += 1");
					sb.AppendLine("If (" + pendingValueCondition + ")");
					if (isCollection)
					{
						sb.AppendLine("&" + pendingValuesVariableName + ".Remove(&" + pendingValuesVariableName + ".IndexOf(&" + collectionItemVariableName + "))");
					}
					else
					{
						sb.AppendLine("&" + pendingValuesVariableName + ".Remove(&" + pendingValuesVariableName + ".IndexOf(" + attVarControlName + "))");
					}
					sb.AppendLine("EndIf");
					// The budget drops only for prefix matches, so selected values shown
					// regardless of prefix do not use up SuggestMaxItems.
					sb.AppendLine("If " + prefixMatchCondition);
					sb.AppendLine("&" + matchCountVariableName + " -= 1");
					sb.AppendLine("EndIf");
					sb.AppendLine("Else");
					sb.AppendLine("&" + dynamicComboValues + ".Remove(&" + iteratorVariableName + ")");
					sb.AppendLine("EndIf");
					sb.AppendLine("EndIf");
					sb.AppendLine("EndDo");
					sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
				}
			}
			else
			{
				AppendExtendedControlSDTLoadFromDataprovider(sb, ci, dynamicComboValues, dynamicComboValue, dataProviderOutputItemVariableName, dp, parameters, matchCountVariableName, pendingValuesVariableName, isCollection, attVarControlName);
				sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
			}
		}

		/// <summary>
		/// Builds the argument list in the order of the first signature's parameters. Each known
		/// name maps to its value, and unknown names map to null and are dropped by
		/// OfType&lt;string&gt;. Example: (Prefix, SelectedValues, Count, Out) gives "Ctl.Prefix,
		/// &amp;Pending, 10". First() throws when there is no signature.
		/// </summary>
		public static string GetDataProviderParametersForSuggestControlType(DataProvider dp, string currentValue, string pendingValuesVariableName, string itemCountValue)
		{
			return string.Join(", ", dp.Rules.Signatures.First().Parameters.Select(p =>
			{
				return p.Name switch
				{
					PrefixParameterName => currentValue,
					SelectedValuesParameterName => "&" + pendingValuesVariableName,
					CountParameterName => itemCountValue,
					_ => null,
				};
			}).OfType<string>());
		}

		/// <summary>
		/// Non-Suggest data provider loading. Output that is already the values structure is
		/// assigned directly. Any other output structure is mapped field by field, with null for
		/// the Suggest-only variable names because they are not used in that case.
		/// </summary>
		public static void GenerateSetValuesSubroutineForDatasourceDataProvider(StringBuilder sb, IControlInfoProperties ci, string dynamicComboValues, string dynamicComboValue, string attVarControlName, string dataProviderOutputItemVariableName,
			bool isCollection)
		{
			DataProvider dp = ci.DataProvider?.GetKBObject(ci.Model) as DataProvider;
			string parameters = ci.Parameters?.Data;

			if (DataProviderOutputIsExtendedControlSDT(dp))
			{
				sb.AppendLine("&" + dynamicComboValues + " = " + dp.QualifiedNameString + ".Udp(" + (parameters ?? String.Empty).ToString().Trim() + ")");
				sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
			}
			else
			{
				AppendExtendedControlSDTLoadFromDataprovider(sb, ci, dynamicComboValues, dynamicComboValue, dataProviderOutputItemVariableName, dp, parameters, null, null, isCollection, attVarControlName);
				sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
			}
		}

		/// <summary>
		/// Writes a For loop over the provider output that copies the configured output fields into
		/// a new values item. Field names come from control info, and empty names are skipped. For
		/// Suggest, each item is kept only if it is selected or matches the prefix within budget.
		/// The loop exits early once the budget is used and no selected values remain, so Suggest
		/// callers must supply the match-count and pending variable names.
		/// </summary>
		private static void AppendExtendedControlSDTLoadFromDataprovider(StringBuilder sb, IControlInfoProperties ci, string dynamicComboValues, string dynamicComboValue, string dataProviderOutputItemVariableName, DataProvider dp, string parameters, string matchCountVariableName,
			string pendingValuesVariableName, bool isCollection, string attVarControlName)
		{
			string itemValues = ci.DataProviderItemValues;
			string itemDescriptions = ci.DataProviderItemDescriptions;
			string itemDetails = ci.DataProviderItemDetails;
			string itemTrailingText = ci.DataProviderItemTrailingText;
			string itemImages = ci.DataProviderItemImages;
			// The output structure is read here to check field types. This path assumes the
			// provider has an OutputSDT reference that resolves to an SDT.
			SDT dpOutputSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(ci.Model) as SDT;

			sb.AppendLine($"&{dynamicComboValues} = new()");
			if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				// Starts the prefix-match budget at SuggestMaxItems before the loop.
				sb.AppendLine(string.Format("&{0} = {1}", matchCountVariableName, ci.SuggestMaxItems));
			}
			sb.AppendLine($"For &{dataProviderOutputItemVariableName} in {dp.QualifiedName}.Udp({(parameters ?? String.Empty).ToString().Trim()})");
			if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				string pendingValueCondition;
				pendingValueCondition = "&" + pendingValuesVariableName + ".IndexOf(&" + dataProviderOutputItemVariableName + "." + itemValues + ") <> 0";
				// A string description is trimmed directly, while other types are converted with
				// ToString() first. A description field not found in the structure is treated as
				// numeric, so it also gets ToString().
				string trimCondition = (EDBTypeHelper.IsStringDataType(((dpOutputSDT.SDTStructure.Root.GetItem(itemDescriptions) as SDTItem)?.Type ?? eDBType.NUMERIC))) ? String.Empty : ".ToString()";
				string caseSensitiveCast = ci.CaseSensitive ? String.Empty : ".ToLower()";
				string filterCheck = ci.FilterOperator == ATT.FilterOperator_Enum.StartWith ? "StartsWith" : "Contains";
				// The prefix side is always written as lower(trim(prefix)). The description side
				// is lowercased only when not case sensitive.
				string prefixMatchCondition = "&" + matchCountVariableName + " > 0 and &" + dataProviderOutputItemVariableName + "." + itemDescriptions + trimCondition + ".Trim()" + caseSensitiveCast + "." + filterCheck + "(lower(trim(" + attVarControlName + ".Prefix)))";
				sb.AppendLine("If (" + pendingValueCondition + ") or (" + prefixMatchCondition + ")");
				// The budget is decremented before the pending check, so one item can both use
				// budget and be removed from the pending selected values.
				sb.AppendLine("If (" + prefixMatchCondition + ")");
				sb.AppendLine("&" + matchCountVariableName + " -= 1");
				sb.AppendLine("EndIf");
				sb.AppendLine("If (" + pendingValueCondition + ")");
				sb.AppendLine("&" + pendingValuesVariableName + ".Remove(&" + pendingValuesVariableName + ".IndexOf(&" + dataProviderOutputItemVariableName + "." + itemValues + "))");
				sb.AppendLine("EndIf");
			}
			sb.AppendLine("&" + dynamicComboValue + " = new()");
			if (!String.IsNullOrEmpty(itemValues))
			{
				sb.AppendLine("&" + dynamicComboValue + ".value = &" + dataProviderOutputItemVariableName + "." + itemValues + ".ToString().Trim()");
			}
			if (!String.IsNullOrEmpty(itemDescriptions))
			{
				sb.AppendLine("&" + dynamicComboValue + ".description = &" + dataProviderOutputItemVariableName + "." + itemDescriptions + ".ToString().Trim()");
			}
			if (!String.IsNullOrEmpty(itemDetails))
			{
				sb.AppendLine("&" + dynamicComboValue + ".detail = &" + dataProviderOutputItemVariableName + "." + itemDetails + ".ToString().Trim()");
			}
			if (!String.IsNullOrEmpty(itemTrailingText))
			{
				sb.AppendLine("&" + dynamicComboValue + ".trailingText = &" + dataProviderOutputItemVariableName + "." + itemTrailingText + ".ToString().Trim()");
			}
			if (!String.IsNullOrEmpty(itemImages))
			{
				// The image field's type is looked up in the output structure. Image types
				// contribute ImageURI, and any other type contributes its trimmed text.
				if (EDBTypeHelper.IsImageDataType((dpOutputSDT.SDTStructure.Root.GetItem(itemImages) as SDTItem).Type))
				{
					sb.AppendLine("&" + dynamicComboValue + ".imageUrl = &" + dataProviderOutputItemVariableName + "." + itemImages + ".ImageURI");
				}
				else
				{
					sb.AppendLine("&" + dynamicComboValue + ".imageUrl = &" + dataProviderOutputItemVariableName + "." + itemImages + ".ToString().Trim()");
				}
			}
			sb.AppendLine("&" + dynamicComboValues + ".Add(&" + dynamicComboValue + ")");
			if (ci.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				sb.AppendLine("EndIf");
				// Stops reading output once nothing more can be added. Example: budget 3 already
				// consumed and every selected value seen means the remaining output is skipped.
				sb.AppendLine("If &" + matchCountVariableName + " = 0 and &" + pendingValuesVariableName + ".Count = 0");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
			}
			sb.AppendLine("EndFor");
		}

		/// <summary>
		/// Writes one item per element of the enumerated domain. The value is the element itself
		/// for string domains, or its ToString() otherwise, and the description is the element's
		/// enumeration description. The filled collection is then passed to the control.
		/// </summary>
		public static void GenerateSetValuesSubroutineForDatasourceDomain(StringBuilder sb, string dynamicComboValues, string dynamicComboValue, string attVarControlName, string domainElementVariableName, Domain domain, KBModel model)
		{
			bool varIsString = EDBTypeHelper.IsStringDataType(domain.Type);

			sb.AppendLine("&" + dynamicComboValues + " = new()");
			sb.AppendLine("For &" + domainElementVariableName + " in " + domain.Name + ".Elements()");
			sb.AppendLine("&" + dynamicComboValue + " = new()");
			sb.AppendLine("&" + dynamicComboValue + ".value = &" + domainElementVariableName + (!varIsString ? ".ToString()" : ""));
			sb.AppendLine("&" + dynamicComboValue + ".description = &" + domainElementVariableName + ".EnumerationDescription()");
			sb.AppendLine("&" + dynamicComboValues + ".Add(&" + dynamicComboValue + ")");
			sb.AppendLine("EndFor");
			sb.AppendLine(attVarControlName + ".SetValues(&" + dynamicComboValues + ")");
		}

		/// <summary>
		/// Writes the control's text properties and then calls the set-values subroutine. This
		/// order means the texts are already in place before the first values load. Each text is
		/// placed between double quotes as given. NoResultsFoundText is set for every type.
		/// EmptyItemText is set for list box, combo, toggle and suggest. AddItemCaption is set for
		/// list box, combo and suggest. SearchFieldPlaceholder is set only for list box and combo.
		/// </summary>
		public static void AppendLanviRaExtendedControlInitialization(StringBuilder sb, LanviRaControlType_Enum controlType, string setValuesSubName, string attVarControlName, string emptyItemText, string noResultsFoundText, string addItemCaption, string searchFieldPlaceholder)
		{
			sb.AppendLine(attVarControlName + ".NoResultsFoundText = \"" + noResultsFoundText + "\"");

			if (controlType == LanviRaControlType_Enum.DynamicListBoxLanviRa || controlType == LanviRaControlType_Enum.DynamicComboBoxLanviRa || controlType == LanviRaControlType_Enum.ToggleLanviRa || controlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				sb.AppendLine(attVarControlName + ".EmptyItemText = \"" + emptyItemText + "\"");
			}

			if (controlType == LanviRaControlType_Enum.DynamicListBoxLanviRa || controlType == LanviRaControlType_Enum.DynamicComboBoxLanviRa || controlType == LanviRaControlType_Enum.SuggestLanviRa)
			{
				sb.AppendLine(attVarControlName + ".AddItemCaption = \"" + addItemCaption + "\"");
			}

			if (controlType == LanviRaControlType_Enum.DynamicListBoxLanviRa || controlType == LanviRaControlType_Enum.DynamicComboBoxLanviRa)
			{
				sb.AppendLine(attVarControlName + ".SearchFieldPlaceholder = \"" + searchFieldPlaceholder + "\"");
			}
			sb.AppendLine("Do " + setValuesSubName);
		}

		public static class MigrationHelper
		{
			/// <summary>
			/// Rewrites old event names in event source. Multiline makes ^ match at each line
			/// start, so every line of the form "Event &lt;name&gt;.ComboboxValueChanged" or
			/// "...ToggleValueChanged" is changed while $1 keeps the leading whitespace, "Event"
			/// and the control name. Example: "  Event Ctl1.ToggleValueChanged" becomes "  Event
			/// Ctl1.ControlValueChanged". Control names containing characters outside letters,
			/// digits and underscore are not matched.
			/// </summary>
			public static string MigrateOldEventNames(string eventCode)
			{
				string migratedCode = eventCode;
				migratedCode = Regex.Replace(migratedCode, @"^(\s*Event\s*[A-Za-z0-9_]*\.)(ComboboxValueChanged|ToggleValueChanged)", "$1ControlValueChanged", RegexOptions.Multiline);

				return migratedCode;
			}
		}

		/// <summary>
		/// Each assignment is written only when its expression is non-blank. Date limits are
		/// wrapped in the ISO 8601 formatting procedure, while hours and minute step are inserted
		/// as raw expressions.
		/// </summary>
		public static void AppendSplitDatepickerInitialization(StringBuilder sb, string controlName, IControlInfoProperties controlInfo)
		{
			if (!string.IsNullOrWhiteSpace(controlInfo.MinimumDateExpression))
			{
				sb.AppendLine(controlName + ".MinimumDate = LanviRa.Utils.Date.GetDatetimeISO8601Format(" + controlInfo.MinimumDateExpression + ")");
			}

			if (!string.IsNullOrWhiteSpace(controlInfo.MaximumDateExpression))
			{
				sb.AppendLine(controlName + ".MaximumDate = LanviRa.Utils.Date.GetDatetimeISO8601Format(" + controlInfo.MaximumDateExpression + ")");
			}

			if (!string.IsNullOrWhiteSpace(controlInfo.StartHourExpression))
			{
				sb.AppendLine(controlName + ".StartHour = " + controlInfo.StartHourExpression);
			}

			if (!string.IsNullOrWhiteSpace(controlInfo.EndHourExpression))
			{
				sb.AppendLine(controlName + ".EndHour = " + controlInfo.EndHourExpression);
			}

			if (!string.IsNullOrWhiteSpace(controlInfo.MinuteStepExpression))
			{
				sb.AppendLine(controlName + ".MinuteStep = " + controlInfo.MinuteStepExpression);
			}
		}

		/// <summary>
		/// Writes SetMin, SetMax and SetStep calls with the given expressions inserted as written.
		/// The two boolean arguments are not used in the output.
		/// </summary>
		public static void AppendNumericSliderInitialization(StringBuilder sb, string controlName, string numericControlTypeMinValue, string numericControlTypeMaxValue, string numericControlTypeStep, bool numericSliderNumberVisible, bool numericSliderNumberReadonly)
		{
			sb.AppendLine(controlName + ".SetMin(" + numericControlTypeMinValue + ")");
			sb.AppendLine(controlName + ".SetMax(" + numericControlTypeMaxValue + ")");
			sb.AppendLine(controlName + ".SetStep(" + numericControlTypeStep + ")");
		}

		/// <summary>
		/// Calls the data provider directly with the given parameter text and passes its result to
		/// SetImageDefinition. Example: control Ctl and provider P with "&amp;A" give
		/// "Ctl.SetImageDefinition(P(&amp;A))".
		/// </summary>
		public static void AppendImageRegionSelectorInitialization(StringBuilder sb, string controlName, DataProvider dp, string parameters)
		{
			sb.AppendLine($"{controlName}.{UserControlConstants.ImageRegionSelectorMethods.SetImageDefinition}({dp.QualifiedName}({parameters}))");
		}

		/// <summary>
		/// Same pattern as the image region selector, but the result goes to the color picker's
		/// SetOptions.
		/// </summary>
		public static void AppendColorOptionPickerInitialization(StringBuilder sb, string controlName, DataProvider dp, string parameters)
		{
			sb.AppendLine($"{controlName}.{UserControlConstants.ColorOptionPickerMethods.SetOptions}({dp.QualifiedName}({parameters}))");
		}

		/// <summary>
		/// Lazily yields the variables the generated code needs. Nothing runs until enumeration, so
		/// exceptions surface only when the sequence is read. The values and value variables are
		/// always yielded. A category item is yielded only for attribute sources with a category,
		/// and a domain element only for domain sources. The iterator and match-count variables
		/// (numeric, length 10) are yielded when control info asks for them.
		/// </summary>
		public static IEnumerable<VariableDefinition> GetExtendedControlValuesVariableDefinitions(KBModel model,IControlInfoProperties ci,
			string valueVariableName, string valuesVariableName, string categoryValueVariableName, string sourceDPItemVariablename, string domainElementVariableName, ControlDataSourceFrom_Enum dataSourceFrom,
			string controlInfoCategory, Domain dom, DataProvider dp, string matchCountVariableName, string iteratorVariableName)
		{
			yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(valuesVariableName) { SdtType = "K2BT_ExtendedControlValues" });
			yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(valueVariableName) { SdtType = "K2BT_ExtendedControlValues.Item" });
			switch (dataSourceFrom)
			{
				case ControlDataSourceFrom_Enum.Attributes:
					if (controlInfoCategory != null)
					{
						yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(categoryValueVariableName) { SdtType = "K2BT_ExtendedControlValues.Item" });
					}
					break;
				case ControlDataSourceFrom_Enum.DataProvider:
					// An output item variable is needed only when the provider returns a structure
					// other than the values one. A collection structure uses its root level as the
					// item type, and a non-collection uses the SDT itself.
					SDT dpOutputSDT = dp?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model) as SDT;
					if (dpOutputSDT != null && dpOutputSDT.QualifiedNameString != "K2BT_ExtendedControlValues")
					{
						if (!dpOutputSDT.SDTStructure.Root.IsCollection)
						{
							yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(sourceDPItemVariablename, dpOutputSDT));
						}
						else
						{
							yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(sourceDPItemVariablename, dpOutputSDT.SDTStructure.Root));
						}
					}
					break;
				case ControlDataSourceFrom_Enum.Domain:
					yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(domainElementVariableName, dom));
					break;
			}
			if (ci.ShouldGenerateIteratorVariable())
			{
				yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(iteratorVariableName, eDBType.NUMERIC, 10));
			}
			if (ci.ShouldGenerateMatchCountVariable())
			{
				yield return LanviRa.Utils.Variables.SetDefaultDescription(new VariableDefinition(matchCountVariableName, eDBType.NUMERIC, 10));
			}
		}

		/// <summary>
		/// Extension that writes the user control markup for a collection variable. Every type
		/// binds SelectedValues to the variable and Enabled to editability, then adds type-specific
		/// keys and chooses the collection control name. An unlisted control type throws. Each case
		/// adds distinct keys, because a duplicate Dictionary.Add would throw.
		/// </summary>
		public static void AppendCollectionVariableWebForm(this IVariableInWebForm variable, StringBuilder sb)
		{
			IControlInfoProperties ci = variable?.GetControlInfoProperties();

			string uc;
			Dictionary<string, object> UCProperties = new Dictionary<string, object>();
			UCProperties.Add(SelectedValuesParameterName, "&" + variable.Name);
			UCProperties.Add(UserControlConstants.Enabled, ci.FieldIsEditable);

			switch (ci.ControlType)
			{
				case LanviRaControlType_Enum.DynamicComboBoxLanviRa:
				case LanviRaControlType_Enum.DynamicListBoxLanviRa:
					uc = UserControlConstants.K2BExtendedComboCollection;
					UCProperties.Add(UserControlConstants.EnhancedDynamicComboProperties.ShowSelectionAsTags, ci.ShowSelectionAsTags);
					UCProperties.Add(UserControlConstants.EnhancedDynamicComboProperties.HeaderMaxVisibleItems, ci.HeaderMaxVisibleItems);
					UCProperties.Add(UserControlConstants.IncludeSearchProperty, ci.IncludeSearch);
					UCProperties.Add(UserControlConstants.EnableAddItemProperty, ci.GetEnableAddItemEffectiveValue());
					UCProperties.Add(UserControlConstants.EmptyItemTextProperty, ci.EmptyItemText);
					UCProperties.Add(UserControlConstants.NoResultsFoundTextProperty, ci.NoResultsFoundText);
					UCProperties.Add(UserControlConstants.AddItemCaption, ci.AddItemCaption);
					UCProperties.Add(UserControlConstants.SearchFieldPlaceHolder, ci.SearchFieldInviteMessage);
					UCProperties.Add(UserControlConstants.EnableClearSelectionAction, ci.EnableClearSelectionAction);
					UCProperties.Add(UserControlConstants.ClearSelectionActionCaption, ci.ClearSelectionActionCaption);
					UCProperties.Add(UserControlConstants.EnableSelectAllAction, ci.EnableSelectAllAction);
					UCProperties.Add(UserControlConstants.SelectAllActionCaption, ci.SelectAllCaption);
					// DisplayAsList is true only for the list box, and the combo uses the same
					// collection control with it false.
					UCProperties.Add(UserControlConstants.EnhancedDynamicComboProperties.DisplayAsList, ci.ControlType == LanviRaControlType_Enum.DynamicListBoxLanviRa);
					break;
				case LanviRaControlType_Enum.ToggleLanviRa:
					UCProperties.Add(UserControlConstants.IncludeEmptyItemProperty, ci.EmptyItem);
					UCProperties.Add(UserControlConstants.EmptyItemTextProperty, ci.EmptyItemText);
					UCProperties.Add(UserControlConstants.NoResultsFoundTextProperty, ci.NoResultsFoundText);
					UCProperties.Add(UserControlConstants.ToggleStyle, ci.ToggleStyle.ToString());
					uc = UserControlConstants.K2BToggleCollection;
					break;
				case LanviRaControlType_Enum.ImageRegionSelectorLanviRa:
					UCProperties.Add(UserControlConstants.ColorOptionPickerProperties.MaxSelectionSize, ci.MaxSelectionSize);
					uc = UserControlConstants.K2BImageRegionSelectorCollection;
					break;
				case LanviRaControlType_Enum.ColorOptionPickerLanviRa:
					UCProperties.Add(UserControlConstants.ColorOptionPickerProperties.MaxSelectionSize, ci.MaxSelectionSize);
					uc = UserControlConstants.K2BColorOptionPickerCollection;
					break;
				case LanviRaControlType_Enum.SuggestLanviRa:
					uc = UserControlConstants.SuggestLanviRaCollection;
					UCProperties.Add(UserControlConstants.SuggestMaxItems, variable.GetControlInfoProperties().SuggestMaxItems);
					break;
				case LanviRaControlType_Enum.EditLanviRa:
					uc = UserControlConstants.EditLanviRaCollection;
					UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.Class, variable.Class);
					if (!string.IsNullOrEmpty(variable.InviteMessage))
						UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.InviteMessage, variable.InviteMessage);
					ITypedObject typedVariable = variable.BasedOn as ITypedObject;
					if (typedVariable != null &&
						(typedVariable.Type == eDBType.NUMERIC))
					{
						// Numeric variables are described by total length and decimals. Integers
						// is the difference, so length 10 with 2 decimals gives 8 integer digits.
						UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.Datatype, UserControlConstants.EditLanviRaCollectionProperties.Datatype_Numeric);
						UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.Decimals, typedVariable.Decimals);
						UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.Integers, typedVariable.Length - typedVariable.Decimals);
					}
					else
					{
						// Anything not numeric, including a variable with no typed base, is sent
						// as CHAR. Length is added only when the type is known.
						UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.Datatype, UserControlConstants.EditLanviRaCollectionProperties.Datatype_Char);
						if (typedVariable != null)
							UCProperties.Add(UserControlConstants.EditLanviRaCollectionProperties.Length, typedVariable.Length);
					}
					break;
				default:
					throw new Exception();
			}

			// The collection user control name comes from the variable itself, and the control
			// type and properties come from the switch above.
			sb.Append(WebLayoutHelper.UserControl(variable.Model, variable.CollectionUserControlName, uc, UCProperties));
		}

		/// <summary>
		/// A collection variable may not share its name with an attribute in the model. In that
		/// case an error at the given position is added and false is returned. Non-collection
		/// variables always pass.
		/// </summary>
		public static bool ValidateVariableName(string variableName, bool isCollection, KBModel model, IPosition position, OutputMessages output)
		{
			if (isCollection && Attribute.Get(model, variableName) != null)
			{
				output.Add(new OutputError(String.Format(Messages.CollectionVariableMustNotBeNamedAsAttribute, variableName), MessageLevel.Error, position));
				return false;
			}

			return true;
		}
	}
}
