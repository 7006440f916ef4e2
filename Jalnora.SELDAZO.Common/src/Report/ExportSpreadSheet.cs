/*
 * Generates the source text of a procedure that writes one grid's data into a spreadsheet
 * document. It produces the event code, the parm rule and the variable definitions. GetEvents
 * appends its pieces in a fixed order: security check, start-up hooks, file set-up, context header
 * (title, fixed data, filters), grid titles, grid rows, save and response headers, then
 * subroutines. The pieces share the generated variables &ExcelDocument, &CellRow, &FirstColumn and
 * &ColumnIndex, which GetVariablesDefinition declares. An optional layout procedure adds its own
 * source and variables, and its named subroutines are called only where it defines them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using System.IO;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Report
{
	/// <summary>
	/// Holds the grid, security data and export settings for a single export object. The cursor
	/// fields below carry state between the Append methods during one GetEvents call.
	/// </summary>
	public class ExportSpreadSheet
	{
		/// <summary>
		/// The grid being exported; supplies the data loop, orders, filters, parameters and
		/// column-selection flags.
		/// </summary>
		readonly IGrid _iGrid;
		readonly ISecurity _iSecurity;
		readonly IExportStandardAction _exportStandardAction;
		/// <summary>
		/// Column offset used by PrintDescription and PrintFilter when writing header rows. It is
		/// set to 0 for a label and to 1 for the value beside it.
		/// </summary>
		private int _Column;
		/// <summary>
		/// Set by InitializeReport to the configured start row, or "1" when that setting is empty.
		/// </summary>
		private string _StartRow;
		private string _StartColumn;
		/// <summary>
		/// One-shot flag: the first grid cell written in a row emits "&amp;CellRow += 1", then this
		/// is cleared so later cells in the same loop body stay on that row.
		/// </summary>
		private bool _IncrementCellRow;
		/// <summary>
		/// One-shot flag like _IncrementCellRow: the first grid cell emits "&amp;ColumnIndex = 0"
		/// so each record starts again at the first column.
		/// </summary>
		private bool _RestartColumnIndex;

		private readonly KBModel _model;
		private readonly IBaseReportHelper _exportHelper;


		public const string GridStatePartKey = "GridStateKey";
		/// <summary>
		/// Name of the generated column-cursor variable. Title and row code both read and advance
		/// it.
		/// </summary>
		public const string ColumnIndex = "ColumnIndex";
		/// <summary>
		/// Prefix of the per-column visibility flag for an attribute;
		/// GetIsVisibleAttributeVariableName picks between this prefix and the one below.
		/// </summary>
		public const string GridColumnVisiblePrefix = "GridColumnVisible_";
		public const string GridColumnVisibleVariablePrefix = "GridColumnVisibleVar_";

		/// <summary>
		/// Export settings come from the model-wide global settings, and the helper is the grid's
		/// Export report helper. Both flags start true so the first grid cell resets the row and
		/// the column.
		/// </summary>
		public ExportSpreadSheet(IGrid iGrid, ISecurity security, KBModel model)
		{
			_StartColumn = "";
			_StartRow = "";
			_RestartColumnIndex = true;
			_iGrid = iGrid;
			_iSecurity = security;
			_exportStandardAction = (IExportStandardAction)GlobalSettings.GetExportStandardAction(model);
			_model = model;
			_exportHelper = _iGrid.GetReportHelper(ReportTypes.Export);
			_IncrementCellRow = true;
		}

		public IExportStandardAction ExportStandardAction { get { return _exportStandardAction; } }

		/// <summary>
		/// Asks the grid's export helper again on each call. When this is false, GetEvents returns
		/// empty text.
		/// </summary>
		public bool ShouldBeGenerated() { return _iGrid.GetReportHelper(ReportTypes.Export).ShouldBeGenerated; }

		/// <summary>
		/// Column selection is honoured only when the grid allows it and the export action enables
		/// it. This single test gates the visibility Ifs, the HideShowColumns and
		/// LoadAvailableColumns subroutines, and the extra variables.
		/// </summary>
		bool ShouldConsiderColumnSelection()
		{
			return _iGrid.AllowColumnSelection && _exportStandardAction.UseColumnSelectionInExport;
		}

		/// <summary>
		/// When the file is streamed over HTTP, the object gets the configured main-program flag
		/// and HTTP call protocol. Otherwise it is never main, and GetRules gives it out parameters
		/// for the file name and error message.
		/// </summary>
		public void SetProperties(KBObject generatedObject)
		{
			if (_exportStandardAction.IncludeInHttpResponse)
			{
				generatedObject.SetPropertyValue("IsMain", _exportStandardAction.MainProgram);
				generatedObject.SetPropertyValue("CALL_PROTOCOL", "HTTP");
			}
			else
				generatedObject.SetPropertyValue("IsMain", false);
		}

		/// <summary>
		/// The append order matters. The security check comes first so its early return runs before
		/// any file is opened, and the file must be opened before header or grid cells are written.
		/// The subroutines go last, after the code that calls them.
		/// </summary>
		public string GetEvents()
		{
			StringBuilder sb;
			if (ShouldBeGenerated())
			{
				sb = new StringBuilder();
				AppendSecurityCode(sb);
				AppendSubroutineCallIfPresentInLayout(sb, "'BeforeInitialization'");
				_exportHelper.AppendUserStartBeginCode(sb);
				Jalnora.SELDAZO.Common.Helpers.Helpers.ContextHelper.ContextLoadCode(sb, _model);
				AppendExportInitialization(sb);
				AppendHeaderInformation(sb);
				AppendGridData(sb);
				AppendExportSave(sb);
				AppendExportSubroutines(sb);
				// The pieces are appended without indentation, so the whole text is indented once
				// here.
				return Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(sb.ToString());
			}
			return "";
		}

		/// <summary>
		/// Saves, checks the status, then closes the document. In HTTP mode it then adds response
		/// headers and the file to the response, and submits removal of the file. The
		/// 'AfterResponse' hook is called in both modes.
		/// </summary>
		private void AppendExportSave(StringBuilder sb)
		{
			sb.AppendLine("&ExcelDocument.Save()");
			sb.AppendLine("Do 'CheckStatus'");
			sb.AppendLine("&ExcelDocument.Close()");
			if (IncludeInHttpResponse) //This is required in order to be shown in a browser
			{
				// Only the exact value "xlsx" gets the Open XML content type. Any other file type
				// value gets the older spreadsheet content type.
				if (_exportStandardAction.ExcelFileType == "xlsx")
					sb.AppendLine("&HttpResponse.AddHeader(!\"Content-Type\", !\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet\")");
				else
					sb.AppendLine("&HttpResponse.AddHeader(!\"Content-Type\", !\"application/vnd.ms-excel\")");
				// The download name is the object name plus the extension, not the randomised name
				// on disk. For example, an object ExportOrders with type xlsx is sent as
				// "ExportOrders.xlsx".
				sb.AppendLine("&httpResponse.AddHeader(!\"Content-Disposition\", !\"attachment;filename=" + _exportHelper.GeneratedObjectName + "." + _exportStandardAction.ExcelFileType + "\")");
				// The frame-options header is added only when the action's DenyXFrameOptions
				// setting is on. The nosniff header below is always added in HTTP mode.
				if (_exportStandardAction.DenyXFrameOptions)
					sb.AppendLine("&httpResponse.AddHeader(!\"X-Frame-Options\",!\"sameOrigin\")");
				sb.AppendLine("&httpResponse.AddHeader(!\"X-Content-Type-Options\",!\"nosniff\")");
				sb.AppendLine("&HttpResponse.AddFile(&fileName)");
				sb.AppendLine("K2BRemoveExcelDocument.Submit(, &Filename)");
			}
			AppendSubroutineCallIfPresentInLayout(sb, "'AfterResponse'");
		}

		/// <summary>
		/// CheckStatus is called after Open and after Save. On a non-zero error code it clears
		/// &amp;Filename and copies the error description. In HTTP mode it writes that description
		/// to the response; otherwise it closes the document. Then it runs Return.
		/// </summary>
		private void AppendExportSubroutines(StringBuilder sb)
		{
			sb.AppendLine("Sub 'CheckStatus'");
			sb.AppendLine("If (&ExcelDocument.ErrCode <> 0)");
			sb.AppendLine("&Filename = \"\"");
			sb.AppendLine("&ErrorMessage = &ExcelDocument.ErrDescription");
			if (IncludeInHttpResponse)
				sb.AppendLine("&HttpResponse.AddString(&ErrorMessage)");
			else
				sb.AppendLine("&ExcelDocument.Close()");
			sb.AppendLine("Return");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndSub");

			// These two subroutines exist only under the same condition that emits "Do
			// 'HideShowColumns'" during initialization.
			if (ShouldConsiderColumnSelection())
			{
				sb.AppendLine("Sub 'HideShowColumns'");
				_exportHelper.AppendHideShowColumnsCode(sb);
				sb.AppendLine("EndSub");

				sb.AppendLine("Sub 'LoadAvailableColumns'");
				_exportHelper.AppendLoadAvailableColumnsCode(sb);
				sb.AppendLine("EndSub");
			}
			_exportHelper.AppendUserAllSubroutines(sb);
			// The layout procedure's source is appended verbatim, which supplies the bodies of the
			// hook subroutines called earlier. When there is no layout, a null is passed, and
			// AppendLine then adds only a line break.
			sb.AppendLine(GetLayoutObjectSource());
		}

		/// <summary>
		/// Titles are written before the row loop on the current &amp;CellRow. Both steps emit
		/// nothing when no item has a printable type.
		/// </summary>
		private void AppendGridData(StringBuilder sb)
		{
			AppendSubroutineCallIfPresentInLayout(sb, "'BeforeGridTitles'");
			AppendPrintGridTitles(sb);
			AppendPrintGridAttributes(sb);
			AppendSubroutineCallIfPresentInLayout(sb, "'AfterGrid'");
		}

		/// <summary>
		/// Emits the per-record loop. It is either a For Each with optional base transaction,
		/// order, data selector and context conditions, or the helper's own load-loop start and
		/// end. Inside the loop come the assignments, an optional row condition, one cell per
		/// printable item, and the user and layout hooks.
		/// </summary>
		public void AppendPrintGridAttributes(StringBuilder sb)
		{
			string strParameters;
			// With no printable item, the whole loop is skipped, not just the cells.
			if (!CanPutAnyTypedItem(_exportHelper.ItemsToPrint()))
				return;

			// Resetting the flags here makes the first cell written below emit the row increment
			// and the column reset.
			StartPrintGridAttributes();

			if (_exportHelper.GenerateForEach())
			{
				if (_iGrid.ShouldUseBaseTrn())
				{
					// If GetBaseTrn returns null, the formatted name is empty and the line equals
					// the plain "For Each " of the else branch.
					sb.AppendLine(string.Format("For Each {0}", _iGrid.GetBaseTrn()?.QualifiedName.ToString()));
				}
				else
				{
					sb.AppendLine("For Each ");
				}

				if (_iGrid.HasOrders)
				{
					_iGrid.GenerateOrderExpressionForForEach(sb);
					sb.AppendLine();
				}

				if (_iGrid.FormDataSelector != null)
				{
					// Parameter values are joined with ", " into the data selector call, for
					// example "using DS(&A, &B)".
					strParameters = string.Join(", ", _iGrid.DataSelectorParameterValues);
					sb.AppendLine(string.Format("using {0}({1})", _iGrid.FormDataSelector.QualifiedName, strParameters));
				}

				// Each context condition becomes its own Where line, so all of them must hold.
				foreach (string parentCondition in _iGrid.AllContextConditions)
				{
					sb.AppendLine("Where " + parentCondition);
				}
			}
			else
			{
				_exportHelper.AppendStartLoadDataItemCode(sb);
			}

			AppendSubroutineCallIfPresentInLayout(sb, "'BeforeGridRow'");
			_exportHelper.AppendUserGridLoadBeginCode(sb);

			// Assignment code for every printable item is emitted before the row condition. Both
			// the condition and the cell writes then read values that are already assigned.
			foreach (IDataItem item in _exportHelper.ItemsToPrint())
			{
				if (CanPutITypedItem(item.GetTypeInfo()))
					item.AppendAssignmentValueCode(sb);
			}

			// The condition wraps the cell writes, the user end code and 'AfterGridRow'. Its EndIf
			// is emitted before the loop's end marker, so the If nests inside the loop.
			if (_exportHelper.GetLoadRowCondition() != null)
			{
				sb.AppendLine("If " + _exportHelper.GetLoadRowCondition());
			}

			// The same type filter is used here and in AppendPrintGridTitles, so titles and values
			// line up one for one.
			foreach (IDataItem dataItem in _exportHelper.ItemsToPrint())
			{
				if (!CanPutITypedItem(dataItem.GetTypeInfo()))
					continue;
				AppendPrintGridAttribute(sb, dataItem);
			}

			_exportHelper.AppendUserGridLoadEndCode(sb);
			AppendSubroutineCallIfPresentInLayout(sb, "'AfterGridRow'");

			if (_exportHelper.GetLoadRowCondition() != null)
			{
				sb.AppendLine("EndIf");
			}

			if (_exportHelper.GenerateForEach())
				sb.AppendLine("EndFor");
			else
				_exportHelper.AppendEndLoadDataItemCode(sb);
		}

		/// <summary>
		/// Writes to the fixed column &amp;FirstColumn + 1, beside the description that
		/// PrintDescription puts at offset 0 in fixed-data rows.
		/// </summary>
		private void AppendPlainItem(StringBuilder sb, IDataItem dataItem)
		{
			sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + 1).{0} = {1}", GetItemCellType(dataItem.GetTypeInfo()), GetItemValueExpression(dataItem.ValueExpression, dataItem.GetTypeInfo(), DataItemHelper.GetControlType(dataItem))));
		}

		/// <summary>
		/// Writes one cell at &amp;FirstColumn + &amp;ColumnIndex and then advances the index. When
		/// the column is user-selectable, both steps sit inside the visibility If, so hidden
		/// columns leave no gap. For example, with A visible, B hidden and C visible, A goes to
		/// offset 0 and C to offset 1. The title code follows the same rule.
		/// </summary>
		private void AppendPrintGridAttribute(StringBuilder sb, IDataItem gridItem)
		{
			bool usedInVisibilityCondition;

			if (ShouldConsiderColumnSelection())
			{
				usedInVisibilityCondition = gridItem.GetHasRunTimeColumnSelection();
			}
			else
			{
				usedInVisibilityCondition = false;
			}

			// Emitted once per loop body, so at run time each record moves one row down, below the
			// title row or the previous record.
			if (_IncrementCellRow)
			{
				_IncrementCellRow = false;
				sb.AppendLine("&CellRow += 1");
			}
			if (_RestartColumnIndex)
			{
				_RestartColumnIndex = false;
				sb.AppendLine(string.Format("&{0} = 0", ColumnIndex));
			}
			if (usedInVisibilityCondition)
			{
				sb.AppendLine(string.Format("If &{0} = true", GetIsVisibleAttributeVariableName(gridItem)));
			}
			sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + &{0}).{1} = {2}", ColumnIndex, GetItemCellType(gridItem.GetTypeInfo()), GetItemValueExpression(gridItem.ValueExpression, gridItem.GetTypeInfo(), DataItemHelper.GetControlType(gridItem))));
			sb.AppendLine(string.Format("&{0}+=1", ColumnIndex));

			if (usedInVisibilityCondition)
			{
				sb.AppendLine("EndIf");
			}
		}


		/// <summary>
		/// For field Total, a variable item yields "GridColumnVisibleVar_Total" and an attribute
		/// item yields "GridColumnVisible_Total". Title and row code both use this name, so they
		/// test the same flag.
		/// </summary>
		public string GetIsVisibleAttributeVariableName(IDataItem dataItem)
		{
			if (dataItem.IsVariable)
				return GridColumnVisibleVariablePrefix + dataItem.FieldName;
			return GridColumnVisiblePrefix + dataItem.FieldName;
		}

		/// <summary>
		/// Called once per grid before the row loop is emitted.
		/// </summary>
		private void StartPrintGridAttributes()
		{
			_Column = 0;
			_IncrementCellRow = true;
			_RestartColumnIndex = true;
		}

		/// <summary>
		/// Emits one bold title cell per printable item, in the same order and with the same
		/// visibility Ifs as the row cells.
		/// </summary>
		public void AppendPrintGridTitles(StringBuilder sb)
		{
			if (CanPutAnyTypedItem(_exportHelper.ItemsToPrint()))
			{
				StartPrintGridTitles(sb);
				foreach (IDataItem dataItem in _exportHelper.ItemsToPrint())
				{
					if (!CanPutITypedItem(dataItem.GetTypeInfo()))
						continue;
					AppendPrintAttributeTitle(sb, dataItem);
				}
			}
		}

		/// <summary>
		/// Descriptions are resolved against the model, so dynamic descriptions become their
		/// current text or expression.
		/// </summary>
		string DescriptionValue(IFilterAttribute filterAttribute)
		{
			return DynamicDescriptionResolver.GetDescriptionValue(filterAttribute.Description, _model);
		}

		string DescriptionValue(IDataItem dataItem)
		{
			return DynamicDescriptionResolver.GetDescriptionValue(dataItem.Description, _model);
		}

		/// <summary>
		/// DelimitText turns the description into a literal for the generated code.
		/// </summary>
		private string AppendPrintAttributeTitle(StringBuilder sb, IDataItem dataItem)
		{
			bool usedInVisibilityCondition;

			if (ShouldConsiderColumnSelection())
			{
				usedInVisibilityCondition = dataItem.GetHasRunTimeColumnSelection();
			}
			else
			{
				usedInVisibilityCondition = false;
			}

			if (usedInVisibilityCondition)
			{
				sb.AppendLine("If &" + GetIsVisibleAttributeVariableName(dataItem) + " = true");
			}
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + &ColumnIndex).Bold = True");
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + &ColumnIndex).Text = " + DescriptionValue(dataItem).DelimitText());
			sb.AppendLine("&ColumnIndex+=1");
			if (usedInVisibilityCondition)
			{
				sb.AppendLine("EndIf");
			}
			// The returned text is the whole builder so far, not just this title.
			return sb.ToString();
		}

		/// <summary>
		/// With the context header shown, the titles start three rows below the last header row;
		/// without it they start at the start row. The column cursor is reset for the titles.
		/// </summary>
		private void StartPrintGridTitles(StringBuilder sb)
		{
			if (_exportStandardAction.ShowContextHeader)
			{
				sb.AppendLine("&CellRow += 3");
			}
			sb.AppendLine("&ColumnIndex = 0");
		}

		/// <summary>
		/// The user start-end and refresh hooks are emitted in both branches and in the same
		/// relative order. Only the title, fixed data, filters and the two layout hooks depend on
		/// ShowContextHeader.
		/// </summary>
		private void AppendHeaderInformation(StringBuilder sb)
		{
			if (_exportStandardAction.ShowContextHeader)
			{
				AppendSubroutineCallIfPresentInLayout(sb, "'BeforeTitle'");
				PrintMainTitle(sb);
				PrintFixedData(sb);
				_exportHelper.AppendUserStartEndCode(sb);
				_exportHelper.AppendUserRefreshBeginCode(sb);
				AppendSubroutineCallIfPresentInLayout(sb, "'BeforeFilters'");
				PrintFilters(sb);
				_exportHelper.AppendUserRefreshEndCode(sb);
			}
			else
			{
				_exportHelper.AppendUserStartEndCode(sb);
				_exportHelper.AppendUserRefreshBeginCode(sb);
				_exportHelper.AppendUserRefreshEndCode(sb);
			}
		}

		/// <summary>
		/// Fixed variables are printed first, each with its assignment code. Attributes follow
		/// inside the helper's load start and end, emitted only when at least one of them has a
		/// printable type. A null collection from the helper means there are none of that kind.
		/// </summary>
		private void PrintFixedData(StringBuilder sb)
		{
			IEnumerable<IDataItem> attributesToPrint = null;

			if (_exportHelper.FixedDataVariablesToPrint() != null)
			{
				foreach (IDataItem dataItem in _exportHelper.FixedDataVariablesToPrint())
				{
					if (!CanPutITypedItem(dataItem.GetTypeInfo()))
						continue;
					dataItem.AppendAssignmentValueCode(sb);
					PrintFixedData(sb, dataItem);
				}
			}
			attributesToPrint = _exportHelper.FixedDataAttributesToPrint();

			if (attributesToPrint != null && CanPutAnyTypedItem(attributesToPrint))
			{
				_exportHelper.AppendStartLoadFixedData(sb);
				foreach (IDataItem dataItem in attributesToPrint)
				{
					if (!CanPutITypedItem(dataItem.GetTypeInfo()))
						continue;
					PrintFixedData(sb, dataItem);
				}
				_exportHelper.AppendEndLoadFixedData(sb);
			}
		}

		/// <summary>
		/// Each fixed item uses one row: a bold description at offset 0, the value at offset 1,
		/// then &amp;CellRow moves down one.
		/// </summary>
		private void PrintFixedData(StringBuilder sb, IDataItem dataItem)
		{
			_Column = 0;
			PrintDescription(DescriptionValue(dataItem), sb);
			_Column++;
			AppendPlainItem(sb, dataItem);
			sb.AppendLine("&CellRow +=1");
		}

		/// <summary>
		/// Writes the title in the first column at size 15, bold, then moves four rows down. A null
		/// or empty title emits nothing and leaves the row unchanged.
		/// </summary>
		public void PrintMainTitle(StringBuilder sb)
		{
			if (!string.IsNullOrEmpty(_exportHelper.ReportTitle))
			{
				sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn).Size = 15");
				sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn).Bold = True");
				sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn).Text = " + _exportHelper.ReportTitle.DelimitText());
				sb.AppendLine("&CellRow += 4");
			}
		}

		/// <summary>
		/// Builds &amp;Filename from the base path, the object name, "-", the trimmed random number
		/// and the extension. For example, object ExportOrders with random 4821 and type xlsx gives
		/// ".../ExportOrders-4821.xlsx". The HTTP mode uses ExcelFilePath and the other mode uses
		/// BaseLocation.
		/// </summary>
		private void AppendExportInitialization(StringBuilder sb)
		{
			sb.AppendLine("&Random = Random() * 10000");
			if (_exportStandardAction.IncludeInHttpResponse) // This is required in order to be shown in a browser
			{
				sb.AppendLine("&Filename = " + _exportStandardAction.ExcelFilePath + " + !\"" + _exportHelper.GeneratedObjectName + "-\" + &Random.ToString().Trim() + !\"." + _exportStandardAction.ExcelFileType + "\"");
			}
			else
			{
				sb.AppendLine("&Filename = " + _exportStandardAction.BaseLocation + " + !\"" + _exportHelper.GeneratedObjectName + "-\" + &Random.ToString().Trim() + !\"." + _exportStandardAction.ExcelFileType + "\"");
			}
			// The template is assigned before Open so the document is opened on it. Clear is
			// emitted only without a template, so template content is kept.
			if (_exportStandardAction.Template != string.Empty)
			{
				sb.AppendLine("&ExcelDocument.Template = '" + _exportStandardAction.Template + "'");
			}
			// HideShowColumns runs before any cell is written, so the visibility flags are set
			// before the titles and rows test them.
			if (ShouldConsiderColumnSelection())
			{
				sb.AppendLine("Do 'HideShowColumns'");
			}
			sb.AppendLine("&ExcelDocument.Open(&Filename)");
			sb.AppendLine("Do 'CheckStatus'");
			if (_exportStandardAction.Template == string.Empty)
				sb.AppendLine("&ExcelDocument.Clear()");
			sb.AppendLine("&ExcelDocument.AutoFit = 1");
			// Sets the start cell after the document is opened.
			sb.AppendLine(InitializeReport());
		}

		/// <summary>
		/// Empty settings fall back to "1", and the values are inserted as-is as expressions. For
		/// example, StartRow "3" and StartColumn "" give "&amp;CellRow = 3" and "&amp;FirstColumn =
		/// 1". The last line has no line break; the caller's AppendLine adds it.
		/// </summary>
		public string InitializeReport()
		{

			_StartRow = _exportStandardAction.StartRow != string.Empty ? _exportStandardAction.StartRow : "1";
			_StartColumn = _exportStandardAction.StartColumn != string.Empty ? _exportStandardAction.StartColumn : "1";
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&CellRow = " + _StartRow);
			sb.Append("&FirstColumn = " + _StartColumn);
			return sb.ToString();
		}

		/// <summary>
		/// Emitted only when the grid asks for security code and CallSecurityProcedure is true. On
		/// failure the generated code empties the file name, builds an error message naming the
		/// entity, transaction, activity and program, writes it to the response in HTTP mode, and
		/// returns before the document is opened.
		/// </summary>
		private void AppendSecurityCode(StringBuilder sb)
		{
			if (_iGrid.GenerateStandardActionsSecurity)
			{
				if (CallSecurityProcedure())
				{
					sb.AppendLine("If " + SecurityCondition() + " = False");
					sb.AppendLine("&Filename = !\"\"");
					sb.AppendLine("&ErrorMessage = !\"You are not authorized to do activity\"");
					sb.AppendLine("&ErrorMessage += !\"EntityName:\" + !\"" + _iSecurity.EntityName + "\"");
					sb.AppendLine("&ErrorMessage += !\"TransactionName:\" + !\"" + _iSecurity.TransactionName + "\"");
					sb.AppendLine("&ErrorMessage += !\"ActivityType:\" + !\"" + _iSecurity.UserActivity + "\"");
					sb.AppendLine("&ErrorMessage += !\"PgmName:\" + &PgmName");
					if (_exportStandardAction.IncludeInHttpResponse) // This is required in order to be shown in a browser
					{
						sb.AppendLine("&HttpResponse.AddString(&ErrorMessage)");
					}
					sb.AppendLine("return");
					sb.AppendLine("EndIf");
				}
			}
		}

		/// <summary>
		/// True when any one of the transaction name, entity name or user activity is non-null.
		/// With all three null, no security check is emitted.
		/// </summary>
		public bool CallSecurityProcedure()
		{
			if (_iSecurity.TransactionName != null)
				return true;
			if (_iSecurity.EntityName != null)
				return true;
			if (_iSecurity.UserActivity == null)
				return false;
			return true;
		}

		public string SecurityCondition()
		{
			return Security.CheckSecurityCode(_iSecurity);
		}

		private void AppendSubroutineCallIfPresentInLayout(StringBuilder sb, string subroutineName)
		{
			var subroutineCall = this.GetSubroutineCallIfPresentInLayout(subroutineName);
			if (subroutineCall != null)
			{
				sb.AppendLine(subroutineCall);
			}
		}

		/// <summary>
		/// Parses the layout procedure's source on each call and looks for a subroutine whose name
		/// matches exactly, quotes included. For example, "'BeforeTitle'" yields "Do
		/// 'BeforeTitle'". It returns null when there is no layout, the source is empty, or no
		/// subroutine matches.
		/// </summary>
		public string GetSubroutineCallIfPresentInLayout(string subroutineName)
		{
			var layoutReport = _exportHelper.LayoutProcedure;
			if (layoutReport != null)
			{
				string source = layoutReport.Parts
					.Get<ProcedurePart>()?.Source;
				if (!string.IsNullOrEmpty(source))
				{
					var methodCodes =
						CodeFragment
							.GetParsedEventLines(source)
							.Where(cf => cf is MethodCode)
							.Select(cf => cf as MethodCode);
					if (methodCodes
						.Any(m => m.Type == MethodType_Enum.Subroutine && m.Name == subroutineName))
					{
						return "Do " + subroutineName;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The generic filter row is printed first, then one row per detailed filter that has a
		/// value.
		/// </summary>
		private void PrintFilters(StringBuilder sb)
		{
			if (_iGrid.Filters.IncludeGenericFilter)
			{
				AppendGenericFiltersPrintCode(sb);
			}
			if (_iGrid.Filters.FilterAttributes != null && _iGrid.Filters.FilterAttributes.Count() > 0)
				AppendDetailedFiltersPrintCode(sb);
		}

		private void AppendGenericFiltersPrintCode(StringBuilder sb)
		{
			SELDAZOGeneralSettings properties = SELDAZOGeneralSettings.Get(_model);

			// The generic filter is printed only when its variable is not empty at run time: the
			// label from general settings at offset 0, the value at offset 1.
			sb.AppendLine("If not &" + _iGrid.Filters.GenericFilterVariableName + ".IsEmpty()");
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Bold = True");
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Text = " + properties.GetPropertyValue<string>("GenericFilterReportLabel").DelimitText());
			sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 1).Text = &" + _iGrid.Filters.GenericFilterVariableName);
			sb.AppendLine("&CellRow += 1");
			sb.AppendLine("EndIf");
		}

		private void AppendDetailedFiltersPrintCode(StringBuilder sb)
		{
			string delimiter;
			SELDAZOGeneralSettings properties;

			// Only visible filters are printed. Multiple filters are shown when at least one item
			// is selected. Range filters are shown when either bound is set. Other filters are
			// shown when their type is printable and their value is not empty.
			foreach (IFilterAttribute item in _iGrid.Filters.FilterAttributes.Where(item => item.Visible))
			{
				if (item.FilterType == FilterType.Multiple)
				{
					GenerateReportMultipleFilterVariableInicializationCode(sb, item);
					GenerateReportMultipleFilterVariableConditionCode(sb, item);
					sb.AppendLine(PrintFilter(item));
					sb.AppendLine("EndIf");
				}
				else if (item.FilterType == FilterType.DateRange || item.FilterType == FilterType.NumericRange)
				{
					properties = SELDAZOGeneralSettings.Get(_model);
					delimiter = properties.GetPropertyValue<string>("DateRangeSeparatorText");
					sb.AppendLine("If not &" + FilterHelper.GetRangeFromVariableName(item.Name) + ".IsEmpty() or not &" + FilterHelper.GetRangeToVariableName(item.Name) + ".IsEmpty()");
					sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Bold = True");
					sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 0).Text = " + DescriptionValue(item).DelimitText());
					// The value cell is the "from" value, a space, the configured separator, a
					// space and the "to" value. Both bounds are converted to text.
					sb.AppendLine("&ExcelDocument.Cells(&CellRow, &FirstColumn + 1).Text = &" + FilterHelper.GetRangeFromVariableName(item.Name) + ".ToString() + \" " + delimiter + " \" + &" + FilterHelper.GetRangeToVariableName(item.Name) + ".ToString()");
					sb.AppendLine("&CellRow += 1");
					sb.AppendLine("EndIf");
				}
				else if (CanPutITypedItem(item.TypedObject))
				{
					sb.AppendLine("If not &" + item.Name + ".IsEmpty()");
					sb.AppendLine(PrintFilter(item));
					sb.AppendLine("EndIf");
				}
			}
		}

		/// <summary>
		/// Chooses which variable to show. A multiple filter shows its value-to-show text, with a
		/// null type so the cell is text. A filter backed by lookup attributes, a data provider or
		/// control-info values shows Filter_&lt;name&gt;, filled by GetFilterDescriptionValue. Any
		/// other filter shows itself, with enumerated descriptions. It returns the generated code,
		/// with the label at offset 0 and the value at offset 1.
		/// </summary>
		public string PrintFilter(IFilterAttribute filterItem)
		{
			StringBuilder sb = new StringBuilder();
			string variableName = "&" + filterItem.Name;
			ITypedObject variableType = filterItem.TypedObject;
			bool showEnumeratedDomainsDescriptions = true;
			if (filterItem.FilterType == FilterType.Multiple)
			{
				GenerateReportMultipleFilterVariableValueToShowCode(sb, filterItem);
				variableName = "&" + FilterHelper.MultipleFilterReportValueToShowVariable(filterItem.Name);
				variableType = null;
				showEnumeratedDomainsDescriptions = false;
			}
			else if ((filterItem.GetItemValue() != null && filterItem.GetItemDescription() != null)
				|| filterItem.GetDataSourceFrom().ToString() == "DataProvider"
				|| filterItem.FilterHasControlInfoValues())
			{
				GetFilterDescriptionValue(filterItem, sb);
				variableName = "&Filter_" + filterItem.Name;
				showEnumeratedDomainsDescriptions = false;
				if (filterItem.GetDataSourceFrom().ToString() == "DataProvider")
				{
					DataProvider dataProviderItem = filterItem.GetValuesDataProvider();
					// The displayed type is the item of the data provider's output structure named
					// by the filter's description item.
					variableType = (dataProviderItem.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProviderItem.Model) as SDT).SDTStructure.Root.GetItem(filterItem.GetDataProviderItemDescription()) as SDTItem;
				}
				else
				{
					variableType = filterItem.GetItemDescription();
				}
			}
			_Column = 0;
			PrintDescription(DescriptionValue(filterItem), sb);
			_Column++;
			PrintFilter(sb, variableName, variableType, showEnumeratedDomainsDescriptions, filterItem.GetControlType());
			sb.AppendLine("&CellRow +=1");
			return sb.ToString();
		}
		/// <summary>
		/// Writes a bold label at the current _Column offset, so callers set _Column before
		/// calling.
		/// </summary>
		public void PrintDescription(string descriptioValue, StringBuilder sb)
		{
			sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + {0}).Bold = True", _Column));
			sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + {0}).Text = {1}", _Column, descriptioValue.DelimitText()));
		}

		/// <summary>
		/// Fills &amp;Filter_&lt;name&gt; with a readable text for the filter value. The first
		/// matching case wins: a For Each on value and description attributes, a dynamic-combo
		/// lookup call, a scan of data provider items, then a Do Case over control-info values.
		/// When no case matches, nothing is emitted.
		/// </summary>
		protected void GetFilterDescriptionValue(IFilterAttribute filterAttribute, StringBuilder result)
		{
			Attribute attribute = filterAttribute.GetItemValue();
			Attribute descriptionAttribute = filterAttribute.GetItemDescription();
			string dataSourceFrom = filterAttribute.GetDataSourceFrom().ToString();
			if (attribute != null && descriptionAttribute != null && dataSourceFrom != "DataProvider")
			{
				result.AppendLine();
				result.AppendLine("For Each");
				var conditionString = filterAttribute.GetControlInfoConditionString();
				if (conditionString != null && conditionString != "")
				{
					// Control-info conditions are separated by ';', and blank parts are skipped.
					// For example, "A > 0; ;B = 1" gives two where lines.
					string[] conditions = conditionString.Split(';');
					foreach (string condition in conditions)
					{
						string conditionValue = condition.Trim();
						if (!conditionValue.Equals(""))
						{
							result.AppendLine("where " + conditionValue);
						}
					}
				}
				result.AppendLine("where " + attribute.Name + " = &" + filterAttribute.Name);
				string instantiatedAttributes = filterAttribute.GetInstantiatedAttributes();
				if (instantiatedAttributes != null && instantiatedAttributes.Trim() != "")
				{
					result.AppendLine("defined by " + instantiatedAttributes.Trim());
				}
				result.AppendLine("&Filter_" + filterAttribute.Name + " = " + descriptionAttribute.Name);
				result.AppendLine("endfor");
				result.AppendLine();
				return;
			}
			if (filterAttribute.ControlInfo?.ControlType == LanviRaControlType_Enum.DynamicComboBoxLanviRa && LanviRaDynamicComboHelper.DataProviderOutputIsDynamicComboSDT(filterAttribute.GetValuesDataProvider()))
			{
				DataProvider dataProviderItem = filterAttribute.GetValuesDataProvider();
				string parameters = filterAttribute.GetDataProviderParameters()?.Trim() ?? string.Empty;
				result.AppendLine(string.Format("&{0} = {1}({2}.Udp({3}), &{4}.ToString())", "Filter_" + filterAttribute.Name, "K2BT_GetValueFromExtendedControlValuesSDT", dataProviderItem.QualifiedName, parameters, filterAttribute.Name));
				return;
			}
			if (filterAttribute.GetDataSourceFrom().ToString() == "DataProvider")
			{
				string itemVariableName = FilterHelper.GetDataProviderItemVariableName(filterAttribute.Name);
				result.AppendLine();
				result.AppendLine(string.Format("For &{0} in {1}.Udp({2})", itemVariableName, filterAttribute.GetValuesDataProvider().QualifiedName, filterAttribute.GetDataProviderParameters()));
				// The scan stops at the first data provider item whose value equals the filter.
				// When none matches, Filter_<name> keeps its previous value.
				result.AppendLine("If &" + itemVariableName + "." + filterAttribute.GetDataProviderItemValue() + " = &" + filterAttribute.Name);
				result.AppendLine("&Filter_" + filterAttribute.Name + " = &" + itemVariableName + "." + filterAttribute.GetDataProviderItemDescription());
				result.AppendLine("Exit");
				result.AppendLine("EndIf");
				result.AppendLine("EndFor");
				return;
			}
			if (filterAttribute.FilterHasControlInfoValues())
			{
				result.AppendLine("Do Case");

				// Each entry's Value is compared with the filter and its Key is the text shown.
				// The compared value is quoted only for string-typed filters.
				foreach (KeyValuePair<string, string> v in filterAttribute.CommonControlInfoValues.Data)
				{
					object valueParse = v.Value;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(filterAttribute.TypedObject))
					{
						valueParse = "\"" + v.Value + "\"";
					}
					result.AppendLine("Case &" + filterAttribute.Name + " = " + valueParse);
					result.AppendLine("&Filter_" + filterAttribute.Name + " = \"" + v.Key + "\"");
				}
				result.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Writes one cell at the current _Column offset, taking its cell type and expression from
		/// the same type and description flag.
		/// </summary>
		public void PrintFilter(StringBuilder sb, string name, ITypedObject type, bool showEnumeratedDomainsDescriptions, LanviRaControlType_Enum controlType)
		{
			sb.AppendLine(string.Format("&ExcelDocument.Cells(&CellRow, &FirstColumn + {0}).{1} = {2}", _Column, GetItemCellType(type, showEnumeratedDomainsDescriptions), GetItemValueExpression(name, type, showEnumeratedDomainsDescriptions, controlType)));
		}

		/// <summary>
		/// Accepts character, varchar, long varchar, numeric, boolean, date and datetime. Items of
		/// any other type are left out of titles, rows, fixed data and plain filters.
		/// </summary>
		public bool CanPutITypedItem(ITypedObject typedItem)
		{
			if (typedItem.Type == eDBType.CHARACTER ||
				typedItem.Type == eDBType.VARCHAR ||
				typedItem.Type == eDBType.LONGVARCHAR ||
				typedItem.Type == eDBType.NUMERIC ||
				typedItem.Type == eDBType.BOOLEAN ||
				typedItem.Type == eDBType.DATE ||
				typedItem.Type == eDBType.DATETIME
				)
				return true;
			return false;
		}

		/// <summary>
		/// A null collection counts as having nothing to print.
		/// </summary>
		public bool CanPutAnyTypedItem(IEnumerable<IDataItem> dataItemCollection)
		{
			return dataItemCollection != null && dataItemCollection.Any(item => CanPutITypedItem(item.GetTypeInfo()));
		}

		public string GetItemCellType(ITypedObject type)
		{
			return GetItemCellType(type, true);
		}

		/// <summary>
		/// A null type and an enumerated type shown by description are both Text. Datetime and
		/// boolean are Text because GetItemValueExpression turns them into strings. The seven types
		/// accepted by CanPutITypedItem each have a case, so the exception only arises for other
		/// types.
		/// </summary>
		public string GetItemCellType(ITypedObject type, bool showEnumeratedDomainsDescriptions)
		{
			if (type == null)
				return "Text";
			if (showEnumeratedDomainsDescriptions && BasedOnEnumeratedDomain(type))
				return "Text";
			switch (type.Type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
				case eDBType.DATETIME:
				case eDBType.BOOLEAN:
					return "Text";
				case eDBType.NUMERIC:
					return "Number";
				case eDBType.DATE:
					return "Date";
				default:
					throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.K2BESWrongExcelTypeExceptionMessage, type));
			}
		}

		/// <summary>
		/// Only an attribute with an enumerated base domain, or an enumerated domain itself,
		/// counts. Variables and structure items return false here.
		/// </summary>
		private bool BasedOnEnumeratedDomain(ITypedObject type)
		{
			if (type is Attribute)
			{
				Attribute attr = type as Attribute;
				return attr.DomainBasedOn != null && attr.DomainBasedOn.IsEnumerated;
			}
			else
			{
				if (type is Domain)
				{
					Domain dom = type as Domain;
					return dom.IsEnumerated;
				}
			}
			return false;
		}

		public string GetItemValueExpression(string name, ITypedObject type, LanviRaControlType_Enum controlType)
		{
			return GetItemValueExpression(name, type, true, controlType);
		}

		/// <summary>
		/// Returns the value expression that matches GetItemCellType's choice. Enumerated values
		/// use their description: "&amp;Status" gives "&amp;Status.EnumerationDescription()" and
		/// "Status" gives "att:Status.EnumerationDescription()". Strings are right-trimmed and
		/// datetimes are formatted. Checkbox booleans use the configured checked and unchecked
		/// texts, booleans with defined true and false values use those, and other booleans use
		/// ToString. Numbers and dates are used as they are.
		/// </summary>
		public string GetItemValueExpression(string name, ITypedObject type, bool showEnumeratedDomainsDescriptions, LanviRaControlType_Enum controlType)
		{
			string result;
			string trueValue;
			string falseValue;
			// A null type, as used for the multiple-filter text, is simply trimmed.
			if (type == null)
				return name + ".Trim()";
			if (showEnumeratedDomainsDescriptions && BasedOnEnumeratedDomain(type))
			{
				if (name.StartsWith("&"))
					return name + ".EnumerationDescription()";
				else
					return "att:" + name + ".EnumerationDescription()";
			}

			result = "";
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(type.Type))
			{
				result = name + ".TrimEnd()";
			}
			else if (type.Type == eDBType.DATETIME)
			{
				result = name + ".ToFormattedString()";
			}
			else if (type.Type == eDBType.BOOLEAN && controlType == LanviRaControlType_Enum.CheckBox)
			{
				SELDAZOGeneralSettings properties = SELDAZOGeneralSettings.Get(_model);
				result = "iif(" + name + ", \"" + properties.GetPropertyValue<string>("CheckBoxCheckedDescription") + "\", \"" + properties.GetPropertyValue<string>("CheckBoxUnchedkedDescription") + "\")";
			}
			else if (type.Type == eDBType.BOOLEAN && controlType == default(LanviRaControlType_Enum) && Jalnora.SELDAZO.Common.Helpers.Helpers.Item.HasTrueAndFalseValue(type, out trueValue, out falseValue))
			{
				result = "iif(" + name + ", \"" + trueValue + "\", \"" + falseValue + "\")";
			}
			else if (type.Type == eDBType.BOOLEAN)
			{
				result = name + ".ToString()";
			}
			else
			{
				result = name;
			}

			// Long varchar values are cut to their first 1000 characters after the conversion
			// above.
			if (type.Type == eDBType.LONGVARCHAR)
				return "Substr(" + result + ", 1, 1000)";
			return result;
		}

		/// <summary>
		/// Returns null when there is no helper, no layout procedure, or no procedure part.
		/// </summary>
		public string GetLayoutObjectSource()
		{
			IBaseReportHelper helper = _exportHelper;
			if (helper != null)
			{
				var layoutReport = helper.LayoutProcedure;
				if (layoutReport != null)
				{
					ProcedurePart procedurePart = layoutReport.Parts.Get<ProcedurePart>();
					if (procedurePart != null)
						return procedurePart.Source;
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the selected items from their JSON variable and empties the shown text, so each
		/// run builds the list from scratch.
		/// </summary>
		public static void GenerateReportMultipleFilterVariableInicializationCode(StringBuilder sb, IFilterAttribute filterAttribute)
		{
			sb.AppendLine("&" + FilterHelper.MultipleFilterSelectedItemsCollectionVariable(filterAttribute.Name) + ".FromJSon(&" + FilterHelper.MultipleFilterReportJSonCollectionVariable(filterAttribute.Name) + ")");
			sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(filterAttribute.Name) + ".SetEmpty()");
		}

		/// <summary>
		/// Opens an If that the caller closes with EndIf.
		/// </summary>
		public static void GenerateReportMultipleFilterVariableConditionCode(StringBuilder sb, IFilterAttribute filterAttribute)
		{
			sb.AppendLine("If &" + FilterHelper.MultipleFilterSelectedItemsCollectionVariable(filterAttribute.Name) + ".Count > 0");
		}
		/// <summary>
		/// With a data provider, the outer loop runs over its items and the inner loop over the
		/// selected values. A match appends the item's description and exits the inner loop, so
		/// descriptions follow the data provider's order. Otherwise the code loops over the
		/// selected values and uses static text for enumerated filters and dynamic text for the
		/// rest.
		/// </summary>
		public static void GenerateReportMultipleFilterVariableValueToShowCode(StringBuilder sb, IFilterAttribute f)
		{
			string arrayVariable;
			DataProvider dataProvider;
			string itemValue;
			string description;
			string parameters;

			if (f.GetDataSourceFrom().ToString() == "DataProvider")
			{
				arrayVariable = FilterHelper.GetDataProviderItemVariableName(f.Name);
				itemValue = f.GetDataProviderItemValue();
				description = f.GetDataProviderItemDescription();
				dataProvider = f.GetValuesDataProvider();
				parameters = f.GetDataProviderParameters();
				parameters = parameters != null ? parameters.Trim() : string.Empty;

				sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", arrayVariable, dataProvider.QualifiedName, parameters));
				sb.AppendLine("For &" + f.Name + " in &" + FilterHelper.MultipleFilterSelectedItemsCollectionVariable(f.Name));
				sb.AppendLine("If &" + arrayVariable + "." + itemValue + " = &" + f.Name);
				sb.AppendLine("If &" + FilterHelper.MultipleFilterReportValueToShowVariable(f.Name) + ".IsEmpty()");
				sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(f.Name) + " = &" + arrayVariable + "." + description + ".ToString().Trim()");
				sb.AppendLine("Else");
				sb.AppendLine("&" + FilterHelper.MultipleFilterReportValueToShowVariable(f.Name) + " += !\", \" + &" + arrayVariable + "." + description + ".ToString().Trim()");
				sb.AppendLine("EndIf");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndFor");
				return;
			}

			sb.AppendLine("For &" + f.Name + " in &" + FilterHelper.MultipleFilterSelectedItemsCollectionVariable(f.Name));
			if (FilterHelper.IsEnumDataType(f))
			{
				GenerateReportMultipleFilterVariableValueToShowStaticCode(sb, f);
			}
			else
			{
				GenerateReportMultipleFilterVariableValueToShowDynamicCode(sb, f);
			}
			sb.AppendLine("EndFor");
		}

		/// <summary>
		/// When the enumeration is defined in control info, a Do Case maps each value to its key
		/// text. Otherwise the domain's enumeration description is used.
		/// </summary>
		private static void GenerateReportMultipleFilterVariableValueToShowStaticCode(StringBuilder sb, IFilterAttribute filterAttribute)
		{
			if (FilterHelper.HasEnumDefinedInControlInfoNode(filterAttribute))
			{
				CT_GXTXVAL_type commonControlInfoValues = filterAttribute.CommonControlInfoValues;
				sb.AppendLine("Do Case");

				foreach (KeyValuePair<string, string> controlInfoValue in commonControlInfoValues.Data)
				{
					object valueParse = controlInfoValue.Value;
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(filterAttribute.TypedObject))
					{
						valueParse = "\"" + controlInfoValue.Value + "\"";
					}

					sb.AppendLine("Case &" + filterAttribute.Name + " = " + valueParse);
					GenerateConcatMultipleFilterVariableValueToShowCode(sb, "\"" + controlInfoValue.Key + "\"", filterAttribute);
				}

				sb.AppendLine("EndCase");
				return;
			}

			GenerateConcatMultipleFilterVariableValueToShowCode(sb, "&" + filterAttribute.Name + ".EnumerationDescription()", filterAttribute);
		}

		/// <summary>
		/// With value and description attributes, a For Each looks up the description and converts
		/// non-string types to text before trimming. Without them, the selected value itself is
		/// converted in the same way.
		/// </summary>
		private static void GenerateReportMultipleFilterVariableValueToShowDynamicCode(StringBuilder sb, IFilterAttribute filterAttribute)
		{
			string value;
			string expression;
			Attribute valueAttribute = filterAttribute.GetItemValue();
			Attribute descriptionAttribute = filterAttribute.GetItemDescription();
			if (valueAttribute != null && descriptionAttribute != null)
			{
				sb.AppendLine("For Each");
				sb.AppendLine("Where " + valueAttribute.Name + " = &" + filterAttribute.Name);
				value = Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type) ? "" : ".ToString()";
				expression = descriptionAttribute.Name + value + ".Trim()";
				GenerateConcatMultipleFilterVariableValueToShowCode(sb, expression, filterAttribute);
				sb.AppendLine("EndFor");
				return;
			}
			if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(filterAttribute.TypedObject.Type))
			{
				value = "";
			}
			else
			{
				value = ".ToString()";
			}
			expression = "&" + filterAttribute.Name + value + ".Trim()";
			GenerateConcatMultipleFilterVariableValueToShowCode(sb, expression, filterAttribute);
		}

		/// <summary>
		/// The first item is assigned and later ones are appended after ", ". For example, A, B and
		/// C give "A, B, C".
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
		/// Each grid parameter p becomes "In:p", followed by the filter parameters and, when the
		/// grid has orders with selection, the order variable with no prefix. Outside HTTP mode,
		/// the file name and error message are added as out parameters. With no parameters at all,
		/// no parm rule is produced.
		/// </summary>
		public string GetRules()
		{
			StringBuilder result;
			BaseCollection<string> parms = new BaseCollection<string>();
			foreach (string parm in _iGrid.GetParameters())
			{
				parms.Add("In:" + parm);
			}
			FilterHelper.AddFilterRelatedParameters(_iGrid, "In:", parms, true);
			if (_iGrid.HasOrders && _iGrid.HasOrderSelection)
			{
				parms.Add(_iGrid.OrderByVariableName ?? "");
			}
			if (!IncludeInHttpResponse)
			{
				parms.Add("out:&FileName");
				parms.Add("out:&ErrorMessage");
			}
			result = new StringBuilder();
			if (parms.Count > 0)
			{
				result.AppendLine("parm(" + string.Join(", ", parms.ToArray()) + ");");
			}
			return Jalnora.SELDAZO.Common.Helpers.EventCodeIndenter.IndentEventCode(result.ToString());
		}

		/// <summary>
		/// Serialises the layout procedure's variables to XML and adds one definition for each
		/// Variable element, keyed by its Name attribute. A null layout adds nothing.
		/// </summary>
		protected static void AddVariablesFromLayoutObject(IList<VariableDefinition> varDefinitions, Procedure layoutReport)
		{
			if (layoutReport == null)
				return;
			var varPart = layoutReport.Variables;
			var stringBuilder = new StringBuilder();
			using (TextWriter stringWriter = new StringWriter(stringBuilder))
			{
				varPart.Serialize(stringWriter);
			}
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringBuilder.ToString());
			foreach (XmlNode node in xmlDocument.SelectNodes("//Variable"))
			{
				string nodeVarName = node.Attributes["Name"].Value;
				varDefinitions.Add(VariableDefinition.CreateFromKWMDefAndITypedObject(node.Attributes["Name"].Value, node.OuterXml, layoutReport.Variables.GetVariable(nodeVarName)));
			}
		}

		public string GetVariables()
		{
			return VariableDefinitionHelper.ConvertVariableDefinitionToDKTString(GetVariablesDefinition());
		}

		/// <summary>
		/// Must declare every variable the generated events use. That covers the grid and filter
		/// variables, the spreadsheet cursor variables, the HTTP-only variables, the
		/// column-selection and filter-description variables, the layout and context variables,
		/// then the fixed-data and additional variables from the helper.
		/// </summary>
		public IEnumerable<VariableDefinition> GetVariablesDefinition()
		{
			var variables = new List<VariableDefinition>();
			_iGrid.DefineParameters(variables, _model);
			_iGrid.DefineGridViewVariables(variables);
			variables.AddRange(FilterHelper.DefineFiltersForReports(_iGrid.Filters, _model));
			if (_iGrid.HasOrders)
			{
				_iGrid.DefineOrderVariables(variables);
			}

			variables.Add(new VariableDefinition("ExcelDocument", VariableDefinition.DataTypes.ExcelDocument));
			variables.Add(new VariableDefinition("CellRow", eDBType.NUMERIC, 8));
			variables.Add(new VariableDefinition("FirstColumn", eDBType.NUMERIC, 8));
			variables.Add(new VariableDefinition("Random", eDBType.NUMERIC, 8));
			variables.Add(new VariableDefinition(ColumnIndex, eDBType.NUMERIC));
			// &Filename is typed by the model's URL domain.
			variables.Add(new VariableDefinition("Filename", Domain.Get(_model, new QualifiedName("GeneXus", "URL"))));
			variables.Add(new VariableDefinition("ErrorMessage", eDBType.VARCHAR, 512));
			if (IncludeInHttpResponse)
			{
				// Declared only in HTTP mode, matching the response code emitted in the save,
				// security and CheckStatus steps.
				variables.Add(new VariableDefinition("HttpResponse", VariableDefinition.DataTypes.HttpResponse));
				variables.Add(new VariableDefinition("File", VariableDefinition.DataTypes.BlobFile));
			}
			if (ShouldConsiderColumnSelection())
			{
				_exportHelper.AddRunTimeColumnSelectionVariables(variables);
			}



			DefineReportRelatedFilterVariables(variables);

			AddVariablesFromLayoutObject(variables, _exportHelper.LayoutProcedure);
			variables.AddRange(VariableDefinitionHelper.DefineContextVariables(_model));

			_exportHelper.DefineFixedDataVariables(variables, _model);
			_exportHelper.DefineAdditionalVariables(variables);

			return variables;
		}


		/// <summary>
		/// Returns the length of the longest non-null enumeration description. For example, "Open",
		/// "Closed" and "On hold" give 7. A domain with no values gives 0.
		/// </summary>
		public static int GetDomainDescriptionMaxLength(Domain d)
		{
			int maxLength = 0;
			foreach (EnumValue v in ((EnumValues)d.GetPropertyValue("IDEnumDefinedValues")).Values)
			{
				if ((v.Description == null) || (maxLength > v.Description.Length))
					continue;
				maxLength = v.Description.Length;
			}
			return maxLength;
		}

		/// <summary>
		/// Uses the keys, which are the texts shown for control-info values. For example, keys
		/// "Yes" and "No" give 3. Missing or empty data gives 0.
		/// </summary>
		private int GetControlInfoValuesDescriptionMaxLength(IControlInfo commonControlInfo)
		{
			IEnumerable<int> descriptions = null;
			if (commonControlInfo?.Values?.Data == null)
				return 0;
			descriptions = commonControlInfo?.Values?.Data.Select(v => v.Key.Length);
			if (descriptions.Count() > 0)
				return descriptions.Max();
			else
				return 0;
		}

		/// <summary>
		/// Covers both basic and advanced filters; Union drops repeated items. Multiple filters get
		/// a 1000-character shown-text variable. Filter_&lt;name&gt; is then typed by the first
		/// matching rule, mirroring the cases in GetFilterDescriptionValue: an enumerated domain
		/// sized to its longest description, the description attribute, the dynamic-combo
		/// description item, the data provider description item, or control-info text.
		/// </summary>
		public void DefineReportRelatedFilterVariables(IList<VariableDefinition> variables)
		{
			IEnumerable<IFilterAttribute> filterAttributes = null;
			if (_iGrid?.Filters.FilterAttributes != null && _iGrid?.Filters.AdvancedFilterAttributes != null)
				filterAttributes = _iGrid?.Filters.FilterAttributes.Union(_iGrid?.Filters.AdvancedFilterAttributes);
			else if (_iGrid?.Filters.FilterAttributes != null)
				filterAttributes = _iGrid?.Filters.FilterAttributes;
			else if (_iGrid?.Filters.AdvancedFilterAttributes != null)
				filterAttributes = _iGrid?.Filters.AdvancedFilterAttributes;

			if (filterAttributes != null)
			{
				foreach (IFilterAttribute item in filterAttributes)
				{
					Domain domainBasedOn = null;
					if (item.FilterType == FilterType.Multiple)
					{
						variables.Add(new VariableDefinition(FilterHelper.MultipleFilterReportValueToShowVariable(item.Name), eDBType.CHARACTER, 1000));
					}
					else if (item.BasedOn is Attribute)
					{
						domainBasedOn = (item.BasedOn as Attribute).DomainBasedOn;
					}
					else if (item.BasedOn is Domain)
					{
						domainBasedOn = item.BasedOn as Domain;
					}

					if (domainBasedOn != null && domainBasedOn.IsEnumerated)
					{
						variables.Add(new VariableDefinition("Filter_" + item.Name, eDBType.CHARACTER, GetDomainDescriptionMaxLength(domainBasedOn)));
					}
					else if (item.GetItemValue() != null && item.GetItemDescription() != null && item.GetDataSourceFrom().ToString() != "DataProvider")
					{
						variables.Add(new VariableDefinition("Filter_" + item.Name, item.GetItemDescription()));
					}
					else if (item.ControlInfo?.ControlType == LanviRaControlType_Enum.DynamicComboBoxLanviRa && LanviRaDynamicComboHelper.DataProviderOutputIsDynamicComboSDT(item.GetValuesDataProvider()))
					{
						DataProvider dataProviderItem = item.GetValuesDataProvider();
						// The dynamic-combo case takes the item named "description" from the data
						// provider's output structure.
						var sdtItem = ((dataProviderItem.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProviderItem.Model) as SDT).SDTStructure.Root.GetItem("description") as SDTItem);
						variables.Add(new VariableDefinition("Filter_" + item.Name, sdtItem));
					}
					else if (item.GetDataSourceFrom().ToString() == "DataProvider")
					{
						DataProvider dataProviderItem = item.GetValuesDataProvider();
						var sdtItem = ((dataProviderItem.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProviderItem.Model) as SDT).SDTStructure.Root.GetItem(item.GetDataProviderItemDescription()) as SDTItem);
						variables.Add(new VariableDefinition("Filter_" + item.Name, sdtItem));
					}
					else if (FilterHelper.HasEnumDefinedInControlInfoNode(item))
					{
						variables.Add(new VariableDefinition("Filter_" + item.Name, eDBType.CHARACTER, this.GetControlInfoValuesDescriptionMaxLength(item.ControlInfo)));
					}
				}
			}
		}

		#region IExportInfo members

		public string GetExportActionAbstractForm()
		{
			return "";
		}

		public string GetExportActionEventCode()
		{
			return "";
		}

		public string GetExportLayout()
		{
			return "";
		}

		/// <summary>
		/// Selects between streaming the file in the response and returning its name through out
		/// parameters. Rules, variables, initialization, security and save code all branch on this
		/// value.
		/// </summary>
		public bool IncludeInHttpResponse { get { return _exportStandardAction.IncludeInHttpResponse; } }
		#endregion
	}
}
