/*
 * Generates procedure source that writes a grid's rows to a CSV file through the DFW
 * delimited-file calls. The pieces depend on each other in order: InitializationCode sets the
 * delimiters, encoding and date formats and fills an empty file name; AfterInitializationCode
 * opens the file and returns early on failure; ColumnTitle and ColumnValue emit one write per
 * item, and AfterColumnTitles and AfterRow end each line; CompletionCode closes the file. Settings
 * come from the model's CSV export action, which is wrapped so it can also be read as Excel export
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using static LanviRa.Utils.ObjectParts.Rules;
using Strings = LanviRa.Utils.Helpers.Strings;

namespace Jalnora.SELDAZO.Common.Report
{
	public class ExportToCsv : ReportBase
	{
		/// <summary>
		/// Name of the generated numeric variable that receives the return code of every DFW call;
		/// ImplementationVariablesDefinition declares it with length 4.
		/// </summary>
		const string ResultVariable = "result";

		#region Properties

		/// <summary>
		/// Fetched from GlobalSettings on every access and not cached here.
		/// </summary>
		IExportToCsv ExportToCsvStandardAction => GlobalSettings.GetExportCsvStandardAction(Model);

		#endregion

		public ExportToCsv(IGrid iGrid, IBaseReportHelper exportObject, KBModel model) : base(iGrid, exportObject, model)
		{

		}		

		public override ReportTypes Id
		{
			get { return ReportTypes.ExportToCsv; }
		}

		public override bool GenerateSecurityCode
		{
			get { return false; }
		}

		public override IExportAction ExportAction
		{
			get { return ExportToCsvStandardAction; }
		}

		public override bool ShouldBeGenerated
		{
			get
			{
				return Grid.GetReportHelper(ReportTypes.ExportToCsv).ShouldBeGenerated;
			}
		}

		/// <summary>
		/// Column visibility counts only when the grid lets users pick columns and the CSV action
		/// exports selected columns only.
		/// </summary>
		public override bool ShouldConsiderColumnVisibility => Grid.AllowColumnSelection && ExportToCsvStandardAction.UseColumnSelectionInExport;

		protected override bool SettingsSayColumnOrderShouldBeConsidered()
		{
			return ExportToCsvStandardAction.UseColumnSelectionInExport;
		}

		public override bool ColumnTitlesRow
		{
			get
			{
				return ExportToCsvStandardAction.ColumnTitlesRow;
			}
		}

		public override IEnumerable<(ParameterUsage ParameterUsage, string VariableName, string DomainOrDataTypeName)> ImplementationParameters
		{
			get
			{
				// The output file name is passed INOUT so a caller may supply one; when it is
				// empty, InitializationCode builds it. The variable's name is used both as the
				// parameter name and as its type name.
				yield return (ParameterUsage.INOUT, CollectionProcessingObject.Variables.OutFileName.Name ?? "",CollectionProcessingObject.Variables.OutFileName.Name ?? "");
			}
		}

		public override void InitializationCode(StringBuilder sb)
		{
			base.InitializationCode(sb);

			// Fixed settings written into the generated code: comma between fields, double quote
			// around text, UTF-8 with BOM, and ymd dates using '-' and ':' as separators.
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.FieldDelimiter.Name + " = ','");
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.StringDelimiter.Name + " = '\"'");
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.Encoding.Name + " = Encoding.UTF_8_BOM");
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.DateFormat.Name + " = \"ymd\"");
			// %1 to %6 take year, month, day, hour, minute and second, and %8 and %9 take the date
			// and time separators, matching the argument order in GetItemValue's DATETIME case; %7
			// (milliseconds) is passed there but this format leaves it out.
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.DateTimeFormat.Name + " = \"%1%8%2%8%3 %4%9%5%9%6\" // ymd hms");
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.DateSeparator.Name + " = \"-\"");
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.TimeSeparator.Name + " = \":\"");
			sb.AppendLine();

			// Only a blank name is replaced; BuildOutputFileNameStatement emits the statement that
			// fills it, using csv as the extension.
			sb.AppendLine($"if {CollectionProcessingObject.Variables.OutFileName.Name}.isEmpty()");
			BuildOutputFileNameStatement(sb, CollectionProcessingObject.Variables.OutFileName.Name, "csv");
			sb.AppendLine("endif");
			sb.AppendLine();
		}

		public override void AfterInitializationCode(StringBuilder sb)
		{
			// The replacement is the string delimiter written twice, so a quote inside text
			// becomes two quotes in the file. GetItemValue's string case uses it, so it must be
			// set before any row is written.
			sb.AppendLine(CollectionProcessingObject.Variables.CSV.StringDelimiterReplacement.Name+" = "+CollectionProcessingObject.Variables.CSV.StringDelimiter.Name+"+"+ CollectionProcessingObject.Variables.CSV.StringDelimiter.Name);
			// A nonzero result means the open failed; the generated code then shows a message and
			// returns before writing anything.
			sb.AppendLine($"&{ResultVariable} = DFWOpen({CollectionProcessingObject.Variables.OutFileName.Name}, {CollectionProcessingObject.Variables.CSV.FieldDelimiter.Name}, {CollectionProcessingObject.Variables.CSV.StringDelimiter.Name}, 0, {CollectionProcessingObject.Variables.CSV.Encoding.Name})");
			sb.AppendLine($"if &{ResultVariable} <> 0");
			sb.AppendLine($"msg(Format(!\"%1: Problems opening file '%2'.\", &Pgmname, {CollectionProcessingObject.Variables.OutFileName.Name}), status)");
			sb.AppendLine("return");
			sb.AppendLine("endif");

			// The base code is emitted after the open check, so it runs only when the file opened.
			base.AfterInitializationCode(sb);
		}

		public override void CompletionCode(StringBuilder sb)
		{
			// Closes the file; the return code is stored but not tested.
			sb.AppendLine($"&{ResultVariable} = DFWClose()");
		}

		public override void ColumnTitle(IDataItem item, StringBuilder sb)
		{
			// The item's description is resolved against the model and emitted as a delimited
			// literal, then written as a text field.
			sb.AppendLine($"&{ResultVariable} = DFWPTxt({Strings.DelimitText(DynamicDescriptionResolver.GetDescriptionValue(item.Description, Model))})");
		}

		public override void AfterColumnTitles(StringBuilder sb)
		{
			// Ends the title line so that the first data row starts on a new line.
			sb.AppendLine($"&{ResultVariable} = DFWNext()");
		}

		public override void ColumnValue(IDataItem item, StringBuilder sb)
		{
			sb.AppendLine($"&{ResultVariable} = {GetItemValueExpression(item)}");
		}

		public override void AfterRow(StringBuilder sb)
		{
			// Ends the current row; each row's values stay on one line until this call.
			sb.AppendLine($"&{ResultVariable} = DFWNext()");
		}

		#region Code Parts

		public override IEnumerable<VariableDefinition> ImplementationVariablesDefinition
		{
			get
			{
				// The CSV variables are declared ahead of the base class's variables.
				yield return new VariableDefinition(ResultVariable, eDBType.NUMERIC, 4);
				yield return CollectionProcessingObject.Variables.CSV.FieldDelimiter;
				yield return CollectionProcessingObject.Variables.CSV.DateFormat;
				yield return CollectionProcessingObject.Variables.CSV.DateSeparator;
				yield return CollectionProcessingObject.Variables.CSV.TimeSeparator;
				yield return CollectionProcessingObject.Variables.CSV.StringDelimiter;
				yield return CollectionProcessingObject.Variables.CSV.StringDelimiterReplacement;
				yield return CollectionProcessingObject.Variables.CSV.Encoding;
				yield return CollectionProcessingObject.Variables.CSV.DateTimeFormat;
				foreach (var item in base.ImplementationVariablesDefinition)
				{
					yield return item;
				}
			}
		}

		#endregion

		#region IStandardActionSettings

		/// <summary>
		/// Created on the first read of StandardActionSettings and reused after that.
		/// </summary>
		ExportStandardAction m_standardActionSettings;

		public override IExportToExcel StandardActionSettings
		{
			get
			{
				if (m_standardActionSettings == null)
				{
					// Combines the general export action, which supplies the file path, with the
					// CSV action, which supplies the button and column options.
					m_standardActionSettings = new ExportStandardAction(GlobalSettings.GetExportStandardAction(Model), GlobalSettings.GetExportCsvStandardAction(Model));
				}
				return m_standardActionSettings;
			}
		}

		public override void SetProperties(KBObject generatedObject)
		{
			// Clears these properties on the generated object so they fall back to their defaults.
			generatedObject.ResetProperty("IsMain");
			generatedObject.ResetProperty("CALL_PROTOCOL");
		}

		/// <summary>
		/// Presents CSV settings through IExportToExcel. Excel-only options are fixed at neutral
		/// values (no template, file type or layout, no context header, start row and column "0"),
		/// the file path comes from the general export action, and everything else comes from the
		/// CSV action.
		/// </summary>
		private class ExportStandardAction : IExportToExcel
		{
			#region Properties

			private readonly IExportToExcel m_standardAction;
			private readonly IExportToCsv m_exportAction;

			#endregion
			
			public ExportStandardAction(IExportToExcel standardAction, IExportToCsv exportAction)
			{
				this.m_standardAction = standardAction;
				this.m_exportAction = exportAction;
			}
			
			public bool MainProgram => false;

			public string Template => null;

			public string StartRow => "0";

			public string StartColumn => "0";

			public string ExcelFileType => null;

			public string ExcelFilePath => m_standardAction.ExcelFilePath;

			public Artech.Genexus.Common.Objects.Procedure ExportLayout => null;

			public bool ShowContextHeader => false;

			/// <summary>
			/// Maps the CSV action's SelectedColumnsOnly flag.
			/// </summary>
			public bool UseColumnSelectionInExport => m_exportAction.SelectedColumnsOnly;

			public bool ColumnTitlesRow => m_exportAction.ColumnTitlesRow;

			public string GeneratedObjectNameFormat => m_exportAction.GeneratedObjectNameFormat;

			public Artech.Genexus.Common.Objects.Image Image => m_exportAction.Image;

			public Artech.Genexus.Common.Objects.Image DisabledImage => m_exportAction.DisabledImage;
			
			public string Caption => m_exportAction.Caption;

			public string Layout => m_exportAction.Layout;

			public string ImageClass => m_exportAction.ImageClass;

			public string AlternateText => m_exportAction.AlternateText;

			public string ButtonClass => m_exportAction.ButtonClass;

			public string Tooltip => m_exportAction.Tooltip;

			public bool ShowInExtraSmall => m_exportAction.ShowInExtraSmall;

			public bool ShowInSmall => m_exportAction.ShowInSmall;

			public bool ShowInMedium => m_exportAction.ShowInMedium;

			public bool ShowInLarge => m_exportAction.ShowInLarge;

			public bool DefaultMode => m_exportAction.DefaultMode;
		}

		#endregion

		/// <summary>
		/// Builds the DFW write call for a single field. Values that IsSpecialValue recognizes are
		/// written as their description text. Dates use DFWPDate with the configured format;
		/// datetimes are formatted into text; numeric types use DFWPNum with the type's decimal
		/// count; strings are trimmed at the end and have their quotes doubled; any other type is
		/// only trimmed. For example, a string field &amp;Name becomes
		/// DFWPTxt(&amp;Name.trimEnd().replace(delimiter, replacement)).
		/// </summary>
		public string GetItemValue(string fieldName, ITypedObject type, LanviRaControlType_Enum controlType, bool useEnumeratedDomainDescription)
		{
			string specialValueDescription;
			if (IsSpecialValue(fieldName, type, controlType, useEnumeratedDomainDescription, out specialValueDescription))
			{
				return $"DFWPTxt({specialValueDescription})";
			}
			switch (type.Type)
			{
				case eDBType.DATE:
					return $"DFWPDate({fieldName}, {CollectionProcessingObject.Variables.CSV.DateFormat.Name}, {CollectionProcessingObject.Variables.CSV.DateSeparator.Name})";
				case eDBType.DATETIME:
					// trimStart removes leading blanks from each number's text before it fills its
					// placeholder in the format.
					return $"DFWPTxt(format({CollectionProcessingObject.Variables.CSV.DateTimeFormat.Name}, {fieldName}.year().toString().trimStart(), {fieldName}.month().toString().trimStart(), {fieldName}.day().toString().trimStart(), {fieldName}.hour().toString().trimStart(), {fieldName}.minute().toString().trimStart(), {fieldName}.second().toString().trimStart(), {fieldName}.millisecond().toString().trimStart(), {CollectionProcessingObject.Variables.CSV.DateSeparator.Name}, {CollectionProcessingObject.Variables.CSV.TimeSeparator.Name}))";
				case eDBType.NUMERIC:
				case eDBType.DECIMAL:
				case eDBType.FLOAT:
					return string.Format("DFWPNum({0}, {1})", fieldName, type.Decimals);
				default:
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(type.Type))
					{
						return $"DFWPTxt({fieldName}.trimEnd().replace({CollectionProcessingObject.Variables.CSV.StringDelimiter.Name}, {CollectionProcessingObject.Variables.CSV.StringDelimiterReplacement.Name}))";
					}
					return $"DFWPTxt({fieldName}.trimEnd())";
			}
		}
		public string GetItemValueExpression(IDataItem item)
		{
			// Passing true asks for enumerated domain descriptions in place of raw codes.
			return GetItemValue(item.ValueExpression, item.GetTypeInfo(), DataItemHelper.GetControlType(item), true);
		}
	}
}
