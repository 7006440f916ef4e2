/*
 * Generates the text of a procedure that exports a grid to a spreadsheet. Each override appends
 * generated lines to a shared StringBuilder, and those lines write cells of an &ExcelDocument
 * variable at row &CellRow and column &FirstColumn plus an offset. InitializationCode opens the
 * output file and sets the start row and column that every later cell write depends on. The
 * header, filter, title and row methods then move &CellRow and &ColumnIndex forward.
 * CompletionCode saves and closes the document, and the 'CheckStatus' subroutine blanks the output
 * file name and stores the error description when the document reports a nonzero error code.
 * Export settings are read from the model's global settings on each access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Packages.Patterns;

namespace Jalnora.SELDAZO.Common.Report;

public class ExportToExcel : ReportBase
{
	/// <summary>
	/// Looks the settings up again from GlobalSettings for the current Model on every read, so the
	/// many members that use it always see the model's current export settings.
	/// </summary>
	public Jalnora.SELDAZO.Common.Entities.IExportToExcel ExportStandardAction
	{
		get
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetExportStandardAction(Model);
		}
	}

	public ExportToExcel(IGrid iGrid, IBaseReportHelper baseReportHelper, Artech.Architecture.Common.Objects.KBModel model) : base(iGrid, baseReportHelper, model)
	{
	}

	public override ReportTypes Id
	{
		get
		{
			return ReportTypes.Export;
		}
	}

	public override bool GenerateSecurityCode
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Returns the same settings object as ExportStandardAction, exposed through the broader action
	/// type.
	/// </summary>
	public override Jalnora.SELDAZO.Common.Entities.IExportAction ExportAction
	{
		get
		{
			return this.ExportStandardAction;
		}
	}

	/// <summary>
	/// Asks the grid's own export report helper, not this instance, whether the export is
	/// generated.
	/// </summary>
	public override bool ShouldBeGenerated
	{
		get
		{
			return Grid.GetReportHelper(ReportTypes.Export).ShouldBeGenerated;
		}
	}

	/// <summary>
	/// True only when the grid allows column selection and the export setting also enables it. For
	/// example, a grid that allows selection while the setting is off gives false.
	/// </summary>
	public override bool ShouldConsiderColumnVisibility
	{
		get
		{
			return Grid.AllowColumnSelection && this.ExportStandardAction.UseColumnSelectionInExport;
		}
	}

	/// <summary>
	/// Unlike ShouldConsiderColumnVisibility, column order depends on the export setting alone and
	/// ignores the grid's AllowColumnSelection.
	/// </summary>
	protected override bool SettingsSayColumnOrderShouldBeConsidered()
	{
		return this.ExportStandardAction.UseColumnSelectionInExport;
	}

	public override bool ColumnTitlesRow
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// The emitted line assigns a literal to the output file name variable inside the generated
	/// failure branch.
	/// </summary>
	public override void AddToSecurityFailedCode(StringBuilder sb)
	{
		sb.AppendLine(CollectionProcessingObject.Variables.OutFileName.Name + " = !\"\"");
	}

	/// <summary>
	/// The same ShowContextHeader flag makes StartPrintGridTitles skip three extra rows before the
	/// column titles.
	/// </summary>
	public override bool ShowReportHeader
	{
		get
		{
			return this.ExportStandardAction.ShowContextHeader;
		}
	}

	/// <summary>
	/// The title comes first because PrintMainTitle moves &amp;CellRow four rows down after writing
	/// it, and the fixed data rows start below that.
	/// </summary>
	public override void ReportHeaders(StringBuilder sb)
	{
		this.PrintMainTitle(sb);
		this.PrintFixedData(sb);
	}

	public override void FiltersHeaders(StringBuilder sb)
	{
		this.PrintFilters(sb);
	}

	public override Jalnora.SELDAZO.Common.Entities.IExportToExcel StandardActionSettings
	{
		get
		{
			return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetExportStandardAction(Model);
		}
	}

	public override void SetProperties(Artech.Architecture.Common.Objects.KBObject generatedObject)
	{
		generatedObject.ResetProperty("IsMain");
		generatedObject.ResetProperty("CALL_PROTOCOL");
	}

	/// <summary>
	/// The document is saved before it is closed so that CheckStatus can inspect the save's error
	/// code. On an error, the subroutine clears the output file name, copies the error description
	/// and closes the document before it returns.
	/// </summary>
	public override void CompletionCode(StringBuilder sb)
	{
		sb.AppendLine("&ExcelDocument.Save()");
		sb.AppendLine("Do 'CheckStatus'");
		sb.AppendLine("&ExcelDocument.Close()");
	}

	/// <summary>
	/// This subroutine is emitted ahead of the base subroutines. Both InitializationCode and
	/// CompletionCode call it through "Do 'CheckStatus'".
	/// </summary>
	public override void AddSubroutines(StringBuilder sb)
	{
		sb.AppendLine();
		sb.AppendLine("Sub 'CheckStatus'");
		sb.AppendLine("If (&ExcelDocument.ErrCode <> 0)");
		sb.AppendLine(CollectionProcessingObject.Variables.OutFileName.Name + " = \"\"");
		sb.AppendLine(CollectionProcessingObject.Variables.ErrorMessage.Name + " = &ExcelDocument.ErrDescription");
		sb.AppendLine("&ExcelDocument.Close()");
		sb.AppendLine("Return");
		sb.AppendLine("EndIf");
		sb.AppendLine("EndSub");
		base.AddSubroutines(sb);
	}

	public override void BeforeColumnTitles(StringBuilder sb)
	{
		this.StartPrintGridTitles(sb);
	}

	/// <summary>
	/// Each title cell is bold and holds the item's resolved description as a delimited literal.
	/// Incrementing &amp;ColumnIndex puts the next title one column to the right, starting from the
	/// 0 that StartPrintGridTitles sets.
	/// </summary>
	public override void ColumnTitle(IDataItem item, StringBuilder sb)
	{
		sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + &ColumnIndex).Bold = True");
		sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + &ColumnIndex).Text = " + LanviRa.Utils.Helpers.Strings.DelimitText(DescriptionValue(item)));
		sb.AppendLine("&ColumnIndex+=1");
	}

	/// <summary>
	/// Each data row moves down one row and restarts at offset 0. For example, titles on row 5 put
	/// the first data row on row 6.
	/// </summary>
	public override void BeforeRow(StringBuilder sb)
	{
		sb.AppendLine("&CellRow += 1");
		sb.AppendLine("&ColumnIndex = 0");
	}

	/// <summary>
	/// ColumnIndex is the constant "ColumnIndex", so the format produces "&amp;ColumnIndex", the
	/// same counter the titles use. The cell property comes from GetItemCellType, and the value
	/// comes from GetItemValue with enumerated-domain descriptions turned on.
	/// </summary>
	public override void ColumnValue(IDataItem item, StringBuilder sb)
	{
		sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + &{0}).{1} = {2}", ColumnIndex, GetItemCellType(item.GetTypeInfo()), GetItemValueExpression(item.ValueExpression, item.GetTypeInfo(), DataItemHelper.GetControlType(item))));
		sb.AppendLine("&ColumnIndex+=1");
	}

	/// <summary>
	/// Builds the expression that goes on the right-hand side of a cell assignment. A null type
	/// trims the field, and an expression from IsSpecialValue takes priority. Datetimes become text
	/// through Substr, times through ToFormattedString, and string types are trimmed at the end.
	/// Any other type, such as numeric or date, passes through unchanged. For example, a character
	/// field "&amp;Name" gives "&amp;Name.TrimEnd()".
	/// </summary>
	public string GetItemValue(string fieldName, Artech.Genexus.Common.ITypedObject type, Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum controlType, bool useEnumeratedDomainDescription)
	{
		if (type == null)
		{
			return fieldName + ".Trim()";
		}
		string text;
		if (IsSpecialValue(fieldName, type, controlType, useEnumeratedDomainDescription, out text))
		{
			return text;
		}
		switch (type.Type)
		{
		case Artech.Genexus.Common.eDBType.GX_DATE_TIME:
			return "Substr(" + fieldName + ", 1, 1000)";
		case Artech.Genexus.Common.eDBType.GX_TIME:
			return fieldName + ".ToFormattedString()";
		default:
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(type.Type))
			{
				return fieldName + ".TrimEnd()";
			}
			return fieldName;
		}
	}

	/// <summary>
	/// Always writes at offset 1, next to the bold label that PrintDescription puts at offset 0.
	/// </summary>
	private void AppendPlainItem(StringBuilder sb, IDataItem dataItem)
	{
		sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + 1).{0} = {1}", GetItemCellType(dataItem.GetTypeInfo()), GetItemValueExpression(dataItem.ValueExpression, dataItem.GetTypeInfo(), DataItemHelper.GetControlType(dataItem))));
	}

	/// <summary>
	/// Resolves the item's description against the model, so the output is the text that is shown
	/// rather than the raw description setting.
	/// </summary>
	private string DescriptionValue(IDataItem dataItem)
	{
		return LanviRa.Utils.DynamicDescriptionResolver.GetDescriptionValue(dataItem.Description, Model);
	}

	/// <summary>
	/// The three extra rows keep the titles clear of the context header. &amp;ColumnIndex is reset
	/// to 0 whether or not the header is shown.
	/// </summary>
	private void StartPrintGridTitles(StringBuilder sb)
	{
		if (this.ExportStandardAction.ShowContextHeader)
		{
			sb.AppendLine("&CellRow += 3");
		}
		sb.AppendLine("&ColumnIndex = 0");
	}

	/// <summary>
	/// Fixed-data variables are printed first: each valid one gets its assignment code followed by
	/// a label and value row. The attributes are printed after that, wrapped in the helper's start
	/// and end load code.
	/// </summary>
	private void PrintFixedData(StringBuilder sb)
	{
		if (base.BaseReportHelper.FixedDataVariablesToPrint() != null)
		{
			foreach (IDataItem iDataItem in base.BaseReportHelper.FixedDataVariablesToPrint())
			{
				if (this.ValidItem(iDataItem.GetTypeInfo()))
				{
					iDataItem.AppendAssignmentValueCode(sb);
					this.PrintFixedData(sb, iDataItem);
				}
			}
		}
		IEnumerable<IDataItem> enumerable = base.BaseReportHelper.FixedDataAttributesToPrint();
		// The load wrapper is emitted only when at least one attribute is a valid item, so an
		// empty or invalid set produces no empty load block.
		if (enumerable != null && this.AnyValidItemInCollection(enumerable))
		{
			base.BaseReportHelper.AppendStartLoadFixedData(sb);
			foreach (IDataItem dataItem in base.BaseReportHelper.FixedDataAttributesToPrint())
			{
				if (this.ValidItem(dataItem.GetTypeInfo()))
				{
					this.PrintFixedData(sb, dataItem);
				}
			}
			base.BaseReportHelper.AppendEndLoadFixedData(sb);
		}
	}

	/// <summary>
	/// Produces one label and value row per item. _Column is 0 for the bold label, and the value
	/// always lands at offset 1. &amp;CellRow then moves down one row so the next item does not
	/// overwrite this one.
	/// </summary>
	private void PrintFixedData(StringBuilder sb, IDataItem dataItem)
	{
		this._Column = 0;
		this.PrintDescription(this.DescriptionValue(dataItem), sb);
		this._Column++;
		this.AppendPlainItem(sb, dataItem);
		sb.AppendLine("&CellRow +=1");
	}

	/// <summary>
	/// A null or empty title emits nothing and leaves &amp;CellRow where it was. Otherwise the
	/// title is written at &amp;FirstColumn in size 15 bold. For example, a title on row 1 leaves
	/// the next content on row 5.
	/// </summary>
	public void PrintMainTitle(StringBuilder sb)
	{
		if (!string.IsNullOrEmpty(base.BaseReportHelper.ReportTitle))
		{
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn).Size = 15");
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn).Bold = True");
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn).Text = " + LanviRa.Utils.Helpers.Strings.DelimitText(base.BaseReportHelper.ReportTitle));
			sb.AppendLine("&CellRow += 4");
		}
	}

	/// <summary>
	/// Runs the base initialization first, then builds the output file name from the configured
	/// file type and opens the document. A template is assigned only when one is configured, and
	/// the document is cleared only when none is. CheckStatus runs right after the open so that a
	/// failed open stops before any cell is written.
	/// </summary>
	public override void InitializationCode(StringBuilder sb)
	{
		base.InitializationCode(sb);
		this.BuildOutputFileNameStatement(sb, CollectionProcessingObject.Variables.OutFileName.Name, this.ExportStandardAction.ExcelFileType);
		sb.AppendLine("&ExcelDocument.Open(" + CollectionProcessingObject.Variables.OutFileName.Name + ")");
		if (this.ExportStandardAction.Template != string.Empty)
		{
			sb.AppendLine("&ExcelDocument.Template = '" + this.ExportStandardAction.Template + "'");
		}
		sb.AppendLine("&ExcelDocument.AutoFit = 1");
		sb.AppendLine("Do 'CheckStatus'");
		if (this.ExportStandardAction.Template == string.Empty)
		{
			sb.AppendLine("&ExcelDocument.Clear()");
		}
		// An empty setting falls back to "1". The value is put into the generated code as written,
		// so a StartRow of "" produces "&CellRow = 1".
		this._StartRow = ((this.ExportStandardAction.StartRow != string.Empty) ? this.ExportStandardAction.StartRow : "1");
		this._StartColumn = ((this.ExportStandardAction.StartColumn != string.Empty) ? this.ExportStandardAction.StartColumn : "1");
		sb.AppendLine(string.Format("&CellRow = {0}", this._StartRow));
		sb.AppendLine(string.Format("&FirstColumn = {0}", this._StartColumn));
	}

	/// <summary>
	/// A null grid or null filters component counts as no generic filter. Detailed filters are
	/// printed only when the grid has at least one filter. For example, a grid with zero filters
	/// emits no detailed filter code.
	/// </summary>
	private void PrintFilters(StringBuilder sb)
	{
		bool? flag = Grid?.Filters?.IncludeGenericFilter;
		if (flag.GetValueOrDefault())
		{
			this.AppendGenericFiltersPrintCode(sb);
		}
		IGrid grid = Grid;
		bool num;
		if (grid == null)
		{
			num = false;
		}
		else
		{
			IFiltersComponent filters = grid.Filters;
			int? filterCount;
			if (filters == null)
			{
				filterCount = null;
			}
			else
			{
				filterCount = new int?(Enumerable.Count(filters.GetAllFilters()));
			}
			num = (filterCount.GetValueOrDefault() > 0 && filterCount != null);
		}
		if (num)
		{
			this.AppendDetailedFiltersPrintCode(sb);
		}
	}

	/// <summary>
	/// The generated IsEmpty guard keeps an empty search text from printing a row. The label comes
	/// from the general setting "GenericFilterReportLabel", and the typed text goes at offset 1.
	/// </summary>
	private void AppendGenericFiltersPrintCode(StringBuilder sb)
	{
		Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings k2BGeneralSettings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model);
		sb.AppendLine("If not &" + Grid?.Filters?.GenericFilterVariableName + ".IsEmpty()");
		sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Bold = True");
		sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Text = " + LanviRa.Utils.Helpers.Strings.DelimitText(k2BGeneralSettings.GetPropertyValue<string>("GenericFilterReportLabel")));
		sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 1).Text = &" + Grid?.Filters?.GenericFilterVariableName);
		sb.AppendLine("&CellRow += 1");
		sb.AppendLine("EndIf");
	}

	/// <summary>
	/// Visits only the visible filters and handles three cases: multiple-choice or collection
	/// filters, date or numeric ranges, and single filters that are valid items. Each printed
	/// filter adds one row only when the generated guard finds a value.
	/// </summary>
	private void AppendDetailedFiltersPrintCode(StringBuilder sb)
	{
		IGrid grid = Grid;
		IEnumerable<IFilterAttribute> enumerable;
		if (grid == null)
		{
			enumerable = null;
		}
		else
		{
			IFiltersComponent filters = grid.Filters;
			if (filters == null)
			{
				enumerable = null;
			}
			else
			{
				enumerable = Enumerable.Where<IFilterAttribute>(filters.GetAllFilters(), (IFilterAttribute item) => item.Visible);
			}
		}
		foreach (IFilterAttribute filterAttribute in enumerable)
		{
			// The selection is first loaded from its JSON variable. PrintFilter then builds the
			// joined display text, which is printed only when at least one item is selected.
			if (filterAttribute.IsCollection || filterAttribute.FilterType == FilterType.Multiple)
			{
				ExportToExcel.GenerateReportMultipleFilterVariableInitializationCode(sb, filterAttribute);
				sb.AppendLine("If &" + filterAttribute.GetMultipleFilterSelectedItemsCollectionVariableName() + ".Count > 0");
				sb.AppendLine(this.PrintFilter(filterAttribute));
				sb.AppendLine("EndIf");
			}
			else if (filterAttribute.FilterType == FilterType.DateRange || filterAttribute.FilterType == FilterType.NumericRange)
			{
				// A range row prints when either bound is set. The value reads "from", then the
				// configured separator text, then "to". For example, a separator of "to" gives
				// "&RangeFrom.ToString() + " to " + &RangeTo.ToString()" in the generated code.
				string propertyValue = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(Model).GetPropertyValue<string>("DateRangeSeparatorText");
				sb.AppendLine("If not &" + FilterHelper.GetRangeFromVariableName(filterAttribute.Name) + ".IsEmpty() or not &" + FilterHelper.GetRangeToVariableName(filterAttribute.Name) + ".IsEmpty()");
				sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Bold = True");
				sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Text = " + LanviRa.Utils.Helpers.Strings.DelimitText(FilterHelper.GetDescriptionValue(filterAttribute)));
				sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 1).Text = &" + FilterHelper.GetRangeFromVariableName(filterAttribute.Name) + ".ToString() + \" " + propertyValue + " \" + &" + FilterHelper.GetRangeToVariableName(filterAttribute.Name) + ".ToString()");
				sb.AppendLine("&CellRow += 1");
				sb.AppendLine("EndIf");
			}
			else if (this.ValidItem(filterAttribute.TypedObject))
			{
				sb.AppendLine("If not &" + filterAttribute.Name + ".IsEmpty()");
				sb.AppendLine(this.PrintFilter(filterAttribute));
				sb.AppendLine("EndIf");
			}
		}
	}

	/// <summary>
	/// Decides which generated variable holds the value to show and what type drives its cell.
	/// Multiple-choice or collection filters use the joined display variable with a null type,
	/// which yields a trimmed "Text" cell. Filters resolved through a lookup use
	/// &amp;Filter_&lt;Name&gt;, typed by the description attribute or by the data provider's
	/// output item. All other filters show &amp;&lt;Name&gt; directly, with enumerated descriptions
	/// on. The returned block is a label row that callers wrap in their own If guard.
	/// </summary>
	public string PrintFilter(IFilterAttribute filterItem)
	{
		StringBuilder stringBuilder = new StringBuilder();
		string text = "&" + filterItem.Name;
		Artech.Genexus.Common.ITypedObject typedObject = filterItem.TypedObject;
		bool flag = true;
		if (filterItem.FilterType == FilterType.Multiple || filterItem.IsCollection)
		{
			this.GenerateReportMultipleFilterVariableValueToShowCode(stringBuilder, filterItem);
			text = "&" + FilterHelper.MultipleFilterReportValueToShowVariable(filterItem.Name);
			typedObject = null;
			flag = false;
		}
		else if ((filterItem.GetItemValue() != null && filterItem.GetItemDescription() != null && filterItem.GetDataSourceFrom() != Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider) || filterItem.GetDataSourceFrom() == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider || filterItem.FilterHasControlInfoValues())
		{
			this.GetFilterDescriptionValue(filterItem, stringBuilder);
			text = "&Filter_" + filterItem.Name;
			flag = false;
			if (filterItem.GetDataSourceFrom() == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
			{
				Artech.Genexus.Common.Objects.DataProvider valuesDataProvider = filterItem.GetValuesDataProvider();
				typedObject = (valuesDataProvider.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(valuesDataProvider.Model) as Artech.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(filterItem.GetDataProviderItemDescription()) as Artech.Genexus.Common.Parts.SDT.SDTItem;
			}
			else
			{
				typedObject = filterItem.GetItemDescription();
			}
		}
		this._Column = 0;
		this.PrintDescription(FilterHelper.GetDescriptionValue(filterItem), stringBuilder);
		this._Column++;
		this.PrintFilter(stringBuilder, text, typedObject, flag, IVariableInWebFormHelpers.GetControlType(filterItem));
		stringBuilder.AppendLine("&CellRow +=1");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Writes at the current _Column offset, which callers set to 0 just before calling, so labels
	/// sit in &amp;FirstColumn.
	/// </summary>
	public void PrintDescription(string descriptioValue, StringBuilder sb)
	{
		sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + {0}).Bold = True", this._Column));
		sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + {0}).Text = {1}", this._Column, LanviRa.Utils.Helpers.Strings.DelimitText(descriptioValue)));
	}

	/// <summary>
	/// Emits code that turns the filter's stored value into display text. The first strategy that
	/// matches wins and returns: an attribute pair read with a For Each, a suggest control whose
	/// data provider takes suggest parameters, an extended-control data provider, a plain data
	/// provider loop, or a Do Case over fixed control values. If none matches, nothing is emitted.
	/// </summary>
	protected void GetFilterDescriptionValue(IFilterAttribute filterAttribute, StringBuilder result)
	{
		Artech.Genexus.Common.Objects.Attribute itemValue = filterAttribute.GetItemValue();
		Artech.Genexus.Common.Objects.Attribute itemDescription = filterAttribute.GetItemDescription();
		Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum dataSourceFrom = filterAttribute.GetDataSourceFrom();
		if (itemValue != null && itemDescription != null && dataSourceFrom != Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
		{
			result.AppendLine();
			result.AppendLine("For Each");
			Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendConditionsInForEach(result, Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetConditionList(filterAttribute.GetControlInfoConditionString()));
			result.AppendLine("where " + itemValue.Name + " = &" + filterAttribute.Name);
			// The "defined by" clause is added only when the instantiated attributes are non-blank
			// after trimming.
			if (filterAttribute.GetInstantiatedAttributes() != null && filterAttribute.GetInstantiatedAttributes().Trim() != "")
			{
				result.AppendLine("defined by " + filterAttribute.GetInstantiatedAttributes().Trim());
			}
			result.AppendLine("&Filter_" + filterAttribute.Name + " = " + itemDescription.Name);
			result.AppendLine("endfor");
			result.AppendLine();
			return;
		}
		if (filterAttribute.ControlInfo?.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.SuggestLanviRa)
		{
			if (Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(filterAttribute.ControlInfo?.ValuesDataProvider.GetKBObject(filterAttribute.Model) as Artech.Genexus.Common.Objects.DataProvider) && Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(filterAttribute.ControlInfo?.ValuesDataProvider.GetKBObject(filterAttribute.Model) as Artech.Genexus.Common.Objects.DataProvider))
			{
				Artech.Genexus.Common.Objects.DataProvider valuesDataProvider = filterAttribute.GetValuesDataProvider();
				// The pending-values collection is rebuilt holding only the current filter value,
				// so the data provider is called with that single value.
				result.AppendLine("&" + filterAttribute.GetSuggestPendingValuesVariableName() + " = new()");
				result.AppendLine("&" + filterAttribute.GetSuggestPendingValuesVariableName() + ".Add(&" + filterAttribute.Name + ")");
				result.AppendLine(string.Format("&{0} = {1}({2}.Udp({3}), &{4}.ToString())", new object[]
				{
					FilterEnumeratedVariablePrefix + filterAttribute.Name,
					"K2BT_GetValueFromExtendedControlValuesSDT",
					valuesDataProvider.QualifiedName,
					Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(valuesDataProvider, "\"\"", filterAttribute.GetSuggestPendingValuesVariableName(), "0"),
					filterAttribute.Name
				}));
				return;
			}
		}
		if (Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT(filterAttribute.ControlInfo?.ControlType) && Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(filterAttribute.GetValuesDataProvider()))
		{
			Artech.Genexus.Common.Objects.DataProvider valuesDataProvider = filterAttribute.GetValuesDataProvider();
			string text = ((filterAttribute != null) ? filterAttribute.GetDataProviderParameters()?.Trim() : null) ?? string.Empty;
			result.AppendLine(string.Format("&{0} = {1}({2}.Udp({3}), &{4}.ToString())", new object[]
			{
				FilterEnumeratedVariablePrefix + filterAttribute.Name,
				"K2BT_GetValueFromExtendedControlValuesSDT",
				valuesDataProvider.QualifiedName,
				text,
				filterAttribute.Name
			}));
			return;
		}
		if (filterAttribute.GetDataSourceFrom() == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
		{
			result.AppendLine();
			// The generated loop stops at the first data provider item whose value equals the
			// filter value, and that item's description becomes the display text.
			result.AppendLine(string.Format("For &{0} in {1}.Udp({2})", FilterHelper.GetDataProviderItemVariableName(filterAttribute.Name), filterAttribute.GetValuesDataProvider().QualifiedName, filterAttribute.GetDataProviderParameters()));
			result.AppendLine("If &" + FilterHelper.GetDataProviderItemVariableName(filterAttribute.Name) + "." + filterAttribute.GetDataProviderItemValue() + " = &" + filterAttribute.Name);
			result.AppendLine("&Filter_" + filterAttribute.Name + " = &" + FilterHelper.GetDataProviderItemVariableName(filterAttribute.Name) + "." + filterAttribute.GetDataProviderItemDescription());
			result.AppendLine("Exit");
			result.AppendLine("EndIf");
			result.AppendLine("EndFor");
			return;
		}
		if (filterAttribute.FilterHasControlInfoValues())
		{
			result.AppendLine("Do Case");
			using (IEnumerator<KeyValuePair<string, string>> enumerator = filterAttribute.CommonControlInfoValues.Data.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, string> keyValuePair = enumerator.Current;
					// String-typed filters get their compared values quoted. For a character
					// filter with the pair Key "Active" and Value "A", the output is "Case &Status
					// = "A"" followed by the assignment of "Active".
					string valueLiteral = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(filterAttribute.TypedObject) ? ("\"" + keyValuePair.Value + "\"") : keyValuePair.Value;
					result.AppendLine("Case &" + filterAttribute.Name + " = " + valueLiteral);
					result.AppendLine("&Filter_" + filterAttribute.Name + " = \"" + keyValuePair.Key + "\"");
				}
			}
			result.AppendLine("EndCase");
		}
	}

	/// <summary>
	/// The cell property and the value expression use the same enumerated-description flag, so a
	/// cell typed "Text" for an enumerated domain also gets a textual value.
	/// </summary>
	public void PrintFilter(StringBuilder sb, string name, Artech.Genexus.Common.ITypedObject type, bool showEnumeratedDomainsDescriptions, Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum controlType)
	{
		sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + {0}).{1} = {2}", this._Column, this.GetItemCellType(type, showEnumeratedDomainsDescriptions), this.GetItemValue(name, type, controlType, showEnumeratedDomainsDescriptions)));
	}

	public string GetItemCellType(Artech.Genexus.Common.ITypedObject type)
	{
		return this.GetItemCellType(type, true);
	}

	/// <summary>
	/// Maps a type to the spreadsheet cell property. A null type, or an enumerated domain with
	/// descriptions on, gives "Text". Character, varchar, longvarchar, datetime and time give
	/// "Text", which matches GetItemValue turning datetimes and times into strings. Numeric gives
	/// "Number", date gives "Date", and any other type throws a PatternApplicationException that
	/// stops generation. For example, a numeric enumerated domain with descriptions off gives
	/// "Number".
	/// </summary>
	public string GetItemCellType(Artech.Genexus.Common.ITypedObject type, bool showEnumeratedDomainsDescriptions)
	{
		if (type == null || (showEnumeratedDomainsDescriptions && Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(type)))
		{
			return "Text";
		}
		if (type.Type == Artech.Genexus.Common.eDBType.CHARACTER || type.Type == Artech.Genexus.Common.eDBType.VARCHAR || type.Type == Artech.Genexus.Common.eDBType.GX_DATE_TIME || type.Type == Artech.Genexus.Common.eDBType.GX_TIME || type.Type == Artech.Genexus.Common.eDBType.LONGVARCHAR)
		{
			return "Text";
		}
		if (type.Type == Artech.Genexus.Common.eDBType.NUMERIC)
		{
			return "Number";
		}
		if (type.Type == Artech.Genexus.Common.eDBType.DATE)
		{
			return "Date";
		}
		throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.K2BESWrongExcelTypeExceptionMessage, type));
	}

	public string GetItemValueExpression(string name, Artech.Genexus.Common.ITypedObject type, Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum controlType)
	{
		return this.GetItemValue(name, type, controlType, true);
	}

	/// <summary>
	/// The selection is deserialized and the display variable emptied before any display code runs.
	/// This lets the concatenation code treat the first selected item as the start of the text.
	/// </summary>
	public static void GenerateReportMultipleFilterVariableInitializationCode(StringBuilder sb, IFilterAttribute filterAttribute)
	{
		sb.AppendLine("&" + filterAttribute.GetMultipleFilterSelectedItemsCollectionVariableName() + ".FromJSon(&" + FilterHelper.MultipleFilterReportJSonCollectionVariable(filterAttribute.Name) + ")");
		sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filterAttribute.Name) + ".SetEmpty()");
	}

	/// <summary>
	/// Emits code that joins the descriptions of the selected items with ", ". For a data provider
	/// with an extended-control output, the results are loaded once and each selected id is looked
	/// up in them. For a plain data provider, a nested loop walks the provider items, so the text
	/// follows provider order rather than selection order. Without a data provider, each selected
	/// id is mapped through the enumerated or attribute-based code.
	/// </summary>
	public void GenerateReportMultipleFilterVariableValueToShowCode(StringBuilder sb, IFilterAttribute filter)
	{
		IControlInfo controlInfo = filter.ControlInfo;
		Artech.Architecture.Common.Objects.KBModel kbmodel = filter.Model;
		if (filter.GetDataSourceFrom() == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
		{
			string dataProviderItemVariableName = FilterHelper.GetDataProviderItemVariableName(filter.Name);
			string text = FilterHelper.GetDataProviderCollectionVariableName(filter.Name);
			string dataProviderItemValue = filter.GetDataProviderItemValue();
			string dataProviderItemDescription = filter.GetDataProviderItemDescription();
			Artech.Genexus.Common.Objects.DataProvider valuesDataProvider = filter.GetValuesDataProvider();
			string dataProviderParameters = filter.GetDataProviderParameters();
			// Null parameters become an empty argument list in the generated call.
			dataProviderParameters = ((dataProviderParameters != null) ? dataProviderParameters.Trim() : null) ?? string.Empty;
			if (Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.ControlTypeSupportsExtendedControlSDT((controlInfo != null) ? new Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum?(controlInfo.ControlType) : null) && Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DataProviderOutputIsExtendedControlSDT(((controlInfo != null) ? controlInfo.ValuesDataProvider.GetKBObject(kbmodel) : null) as Artech.Genexus.Common.Objects.DataProvider))
			{
				if (controlInfo != null && controlInfo.ControlType == Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.SuggestLanviRa && Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.DataProviderHasParametersForSuggestControlType(((controlInfo != null) ? controlInfo.ValuesDataProvider.GetKBObject(kbmodel) : null) as Artech.Genexus.Common.Objects.DataProvider))
				{
					// For suggest controls, the pending values are a clone of the whole selection,
					// and the parameter list is rebuilt around them.
					sb.AppendLine("&" + filter.GetSuggestPendingValuesVariableName() + " = &" + filter.Name + ".Clone()");
					dataProviderParameters = Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.GetDataProviderParametersForSuggestControlType(valuesDataProvider, "\"\"", filter.GetSuggestPendingValuesVariableName(), "0");
				}
				sb.AppendLine(string.Format("&{0} = {1}.Udp({2})", text, valuesDataProvider.QualifiedName, dataProviderParameters));
				string itemDescriptionExpression = "K2BT_GetValueFromExtendedControlValuesSDT(&" + text + ", &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + ".ToString())";
				sb.AppendLine("For &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + " in &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName());
				sb.AppendLine("If &" + FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name) + ".IsEmpty()");
				sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name) + " = " + itemDescriptionExpression);
				sb.AppendLine("Else");
				sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name) + " += !\", \" + " + itemDescriptionExpression);
				sb.AppendLine("EndIf");
				// The text is trimmed after each item is appended.
				sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name) + " = &" + FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name) + ".Trim()");
				sb.AppendLine("EndFor");
				return;
			}
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", dataProviderItemVariableName, valuesDataProvider.QualifiedName, dataProviderParameters));
			sb.AppendLine("For &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + " in &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName());
			sb.AppendLine(string.Concat(new string[]
			{
				"If &",
				dataProviderItemVariableName,
				".",
				dataProviderItemValue,
				".ToString().Trim() = &",
				filter.GetMultipleFilterGetItemDescriptionIdVariableName(),
				".ToString().Trim()"
			}));
			// When the selected ids 2 and 5 match provider items "Red" and "Blue", the display
			// text becomes "Red, Blue". "Exit" leaves the inner loop once a provider item has
			// matched.
			sb.AppendLine("If &" + FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name) + ".IsEmpty()");
			sb.AppendLine(string.Concat(new string[]
			{
				"&",
				FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name),
				" = &",
				dataProviderItemVariableName,
				".",
				dataProviderItemDescription,
				".ToString().Trim()"
			}));
			sb.AppendLine("Else");
			sb.AppendLine(string.Concat(new string[]
			{
				"&",
				FilterHelper.MultipleFilterReportValueToShowVariable(filter.Name),
				" += !\", \" + &",
				dataProviderItemVariableName,
				".",
				dataProviderItemDescription,
				".ToString().Trim()"
			}));
			sb.AppendLine("EndIf");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine("EndFor");
			return;
		}
		else
		{
			sb.AppendLine("For &" + filter.GetMultipleFilterGetItemDescriptionIdVariableName() + " in &" + filter.GetMultipleFilterSelectedItemsCollectionVariableName());
			if (FilterHelper.IsEnumDataType(filter))
			{
				this.GenerateReportMultipleFilterVariableValueToShowStaticCode(sb, filter);
			}
			else
			{
				this.GenerateReportMultipleFilterVariableValueToShowDynamicCode(sb, filter);
			}
			sb.AppendLine("EndFor");
			return;
		}
	}

	/// <summary>
	/// When the control info defines the enumeration, each selected id is mapped to its quoted key
	/// text through a Do Case. Otherwise the enumeration description of &amp;&lt;Name&gt; is
	/// appended.
	/// </summary>
	private void GenerateReportMultipleFilterVariableValueToShowStaticCode(StringBuilder sb, IFilterAttribute filterAttribute)
	{
		if (FilterHelper.HasEnumDefinedInControlInfoNode(filterAttribute))
		{
			sb.AppendLine("Do Case");
			using (IEnumerator<KeyValuePair<string, string>> enumerator = filterAttribute.CommonControlInfoValues.Data.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, string> keyValuePair = enumerator.Current;
					string text = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(filterAttribute.TypedObject) ? ("\"" + keyValuePair.Value + "\"") : keyValuePair.Value;
					sb.AppendLine("Case &" + filterAttribute.GetMultipleFilterGetItemDescriptionIdVariableName() + " = " + text);
					ExportToExcel.GenerateConcatMultipleFilterVariableValueToShowCode(sb, "\"" + keyValuePair.Key + "\"", filterAttribute);
				}
			}
			sb.AppendLine("EndCase");
			return;
		}
		ExportToExcel.GenerateConcatMultipleFilterVariableValueToShowCode(sb, "&" + filterAttribute.Name + ".EnumerationDescription()", filterAttribute);
	}

	/// <summary>
	/// When value and description attributes exist, a For Each finds the row whose value equals the
	/// selected id. Its description is converted to text if it is not already a string, then
	/// trimmed. Without the attribute pair, the id itself is shown, converted and trimmed the same
	/// way.
	/// </summary>
	private void GenerateReportMultipleFilterVariableValueToShowDynamicCode(StringBuilder sb, IFilterAttribute filterAttribute)
	{
		Artech.Genexus.Common.Objects.Attribute itemValue = filterAttribute.GetItemValue();
		Artech.Genexus.Common.Objects.Attribute itemDescription = filterAttribute.GetItemDescription();
		if (itemValue != null && itemDescription != null)
		{
			sb.AppendLine("For Each");
			sb.AppendLine("Where " + itemValue.Name + " = &" + filterAttribute.GetMultipleFilterGetItemDescriptionIdVariableName());
			string text = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescription.Type) ? "" : ".ToString()";
			string descriptionExpression = itemDescription.Name + text + ".Trim()";
			ExportToExcel.GenerateConcatMultipleFilterVariableValueToShowCode(sb, descriptionExpression, filterAttribute);
			sb.AppendLine("EndFor");
			return;
		}
		string idToString = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(filterAttribute.TypedObject.Type) ? "" : ".ToString()";
		string idExpression = "&" + filterAttribute.GetMultipleFilterGetItemDescriptionIdVariableName() + idToString + ".Trim()";
		ExportToExcel.GenerateConcatMultipleFilterVariableValueToShowCode(sb, idExpression, filterAttribute);
	}

	/// <summary>
	/// The first item is assigned and later items are appended after ", ". For example, "A"
	/// followed by "B" gives "A, B".
	/// </summary>
	public static void GenerateConcatMultipleFilterVariableValueToShowCode(StringBuilder sb, string expression, IFilterAttribute filterAttribute)
	{
		sb.AppendLine("If &" + FilterHelper.MultipleFilterReportValueToShowVariable(filterAttribute.Name) + ".IsEmpty()");
		sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filterAttribute.Name) + " = " + expression);
		sb.AppendLine("Else");
		sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filterAttribute.Name) + " += \", \" + " + expression);
		sb.AppendLine("EndIf");
	}

	/// <summary>
	/// Declares a single OUT parameter named after the output file name variable, so the caller
	/// receives the file name, or the blank name that CheckStatus sets after an error. A null name
	/// becomes "".
	/// </summary>
	public override IEnumerable<(LanviRa.Utils.ObjectParts.Rules.ParameterUsage, string, string)> ImplementationParameters
	{
		get
		{
			yield return (LanviRa.Utils.ObjectParts.Rules.ParameterUsage.OUT, CollectionProcessingObject.Variables.OutFileName.Name ?? "", CollectionProcessingObject.Variables.OutFileName.Name ?? "");
			yield break;
		}
	}

	/// <summary>
	/// Declares the four variables that the generated cell code relies on, then passes through the
	/// base declarations. &amp;CellRow and &amp;FirstColumn are numeric with length 8, and
	/// &amp;ColumnIndex is numeric with the default length.
	/// </summary>
	public override IEnumerable<LanviRa.Utils.VariableDefinition> ImplementationVariablesDefinition
	{
		get
		{
			yield return new LanviRa.Utils.VariableDefinition("ExcelDocument", LanviRa.Utils.FieldDefinition.DataTypes.ExcelDocument);
			yield return new LanviRa.Utils.VariableDefinition("CellRow", Artech.Genexus.Common.eDBType.NUMERIC, 8);
			yield return new LanviRa.Utils.VariableDefinition("FirstColumn", Artech.Genexus.Common.eDBType.NUMERIC, 8);
			yield return new LanviRa.Utils.VariableDefinition(ExportToExcel.ColumnIndex, Artech.Genexus.Common.eDBType.NUMERIC);
			foreach (LanviRa.Utils.VariableDefinition variableDefinition in base.ImplementationVariablesDefinition)
			{
				yield return variableDefinition;
			}
			yield break;
		}
	}

	public const string GridStatePartKey = "GridStateKey";

	/// <summary>
	/// Used both to declare the counter variable and to format it into ColumnValue, so the two stay
	/// in step.
	/// </summary>
	public const string ColumnIndex = "ColumnIndex";

	/// <summary>
	/// Column offset read by PrintDescription and by the PrintFilter overload that writes cells.
	/// PrintFixedData and PrintFilter set it to 0 for the label and then to 1 for the value.
	/// </summary>
	private int _Column;

	/// <summary>
	/// Set by InitializationCode from the export settings, with "1" when the setting is empty.
	/// </summary>
	private string _StartRow = "";

	private string _StartColumn = "";

	public static class VariableIds
	{
		public const string ExcelFileName = "ExcelFileName";

		public const string ExcelErrorMessage = "ErrorMesasge";
	}
}
